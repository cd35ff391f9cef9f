using System;
using QS.DbManagement.Responces;

namespace BRAVEBEX.Launcher.AppRunner
{
	/// <summary>Runs the program in this process: the launcher hands it a successful sign-in through OnLogin.</summary>
	public class InProcessRunner
	{
		public Action<LoginToDatabaseResponse> OnLogin { get; set; }
	}
}
