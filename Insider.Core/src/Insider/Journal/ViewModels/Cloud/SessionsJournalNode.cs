/*
 * Holds one row of the session journal, filled by AliasToBean from the session query's projection
 * aliases.
 */
using System;
using QS.DomainModel.Entity;
using BRAVEBEX.Inside.Domain.Bug;

namespace Insider.Journal.ViewModels.Cloud
{
	public class SessionsJournalNode
	{
        public int Id { get; set; }
        public string UserName { get; set; }
        public bool Closed { get; set; }
        public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
        public string Database { get; set; }
        public string Account { get; set; }

        /// <summary>
        /// "g" gives the short date and short time in the current culture. EndTimeText formats
        /// EndTime the same way.
        /// </summary>
        public string StartTimeText => StartTime.ToString("g");
		public string EndTimeText => EndTime.ToString("g");
    }
}
