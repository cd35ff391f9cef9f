/*
 * A database of a signed-in server, with that server's address.
 */
namespace BRAVEBEX.DbManagement
{
	public class DbInfo
	{
		public string Name { get; set; }
		public string Address { get; set; }
	}
}
