/*
 * Holds one row of the database journal. AliasToBean fills it from the journal's projection,
 * matching the projection aliases to these property names, so renaming a property here breaks that
 * mapping.
 */
using System;
using QS.DomainModel.Entity;
using BRAVEBEX.Inside.Domain.Bug;

namespace Insider.Journal.ViewModels.Cloud
{
	public class DatabaseJournalNode
	{
        public int Id { get; set; }
        public string Account { get; set; }
        public string BaseTitle { get; set; }
        public string BaseName { get; set; }
        public string RealName { get; set; }
        public string Server { get; set; }
        public Guid? Guid { get; set; }

        /// <summary>
        /// Joins the real name and the server address with the Russian word "на". For example,
        /// "db1" and "srv01" give "db1 на srv01".
        /// </summary>
        public virtual string Title => RealName + " на " + Server; 
    }
}
