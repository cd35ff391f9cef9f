using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using NLog.Targets;

namespace BRAVEBEX.ErrorReporting
{
	/// <summary>Reads the program's own log: the file of the first file target of NLog's configuration.</summary>
	public class LogService : ILogService
	{
		/// <summary>The last rowCount lines (all of them when null); null when there is no log file.</summary>
		public string GetLog(int? rowCount = null)
		{
			var target = LogManager.Configuration?.AllTargets.OfType<FileTarget>().FirstOrDefault();
			string path = target?.FileName.Render(LogEventInfo.CreateNullEvent());
			if(path == null || !File.Exists(path))
				return null;
			var lines = new Queue<string>();
			using(var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))) {
				string line;
				while((line = reader.ReadLine()) != null) {
					lines.Enqueue(line);
					if(lines.Count > rowCount)
						lines.Dequeue();
				}
			}
			return string.Join("\n", lines);
		}
	}
}
