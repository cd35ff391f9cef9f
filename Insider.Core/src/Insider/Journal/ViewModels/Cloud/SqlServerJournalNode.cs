/*
 * Holds one row of the SQL server journal. Title shows the address.
 */
using QS.DomainModel.Entity;
using BRAVEBEX.Inside.Domain.Bug;

namespace Insider.Journal.ViewModels.Cloud
{
	public class SqlServerJournalNode
	{
        public int Id { get; set; }
        public string Address { get; set; }
        public string Comment { get; set; }

        public string Title => Address; 
    }
}
