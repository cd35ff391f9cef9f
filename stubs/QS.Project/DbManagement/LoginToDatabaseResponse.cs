// Stand-in for QS.DbManagement.Responces: what the launcher's sign-in hands to the program.
using System.Collections.Generic;

namespace QS.DbManagement.Responces
{
	public class LoginToDatabaseResponse
	{
		public string ConnectionString { get; set; }
		public string Login { get; set; }
		/// <summary>Holds "SessionId" and "BaseTitle".</summary>
		public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
	}
}
