// Stand-in for QS.BaseParameters: the name/str_value pairs of the base_parameters table.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Dapper;

namespace QS.BaseParameters
{
	public class ParametersService
	{
		readonly Func<DbConnection> openConnection;

		/// <param name="openConnection">Opens a new connection on each call; it is closed after reading.</param>
		public ParametersService(Func<DbConnection> openConnection)
		{
			this.openConnection = openConnection;
			ReloadParameters();
		}

		class Row { public string Name { get; set; } public string Value { get; set; } }

		public Dictionary<string, string> All { get; private set; }

		public void ReloadParameters()
		{
			using(var connection = openConnection())
				All = connection.Query<Row>("SELECT name AS Name, str_value AS Value FROM base_parameters").ToDictionary(x => x.Name, x => x.Value);
		}
	}
}
