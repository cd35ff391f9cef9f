/*
 * Splits bug-report text into styled segments for display: FormatStackTrace marks exception type
 * names, and FormatLog picks one of three line formats and styles the parts of each line.
 * FormatLog checks the formats in a fixed order: journald first, then the server format, then the
 * pipe-separated application format as the fallback. Each call builds a new list. The regexes and
 * level tables are static and read-only, so the class keeps no state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Insider.ViewModels.Bug
{
	/// <summary>
	/// Сегмент текста с одинаковым стилем отображения в окне создания баг-репорта.
	/// </summary>
	public class BugTextSegment
	{
		public BugTextSegment(string text, BugTextStyle style = BugTextStyle.Normal)
		{
			Text = text;
			Style = style;
		}

		public string Text { get; }
		public BugTextStyle Style { get; }
	}

	/// <summary>
	/// Разбиение текста баг-репорта на сегменты со стилями.
	/// </summary>
	public static class BugReportTextFormatter
	{
		/// <summary>
		/// Matches a run of letters, digits, underscores and dots that ends in "Exception:", such
		/// as "System.IO.IOException:" with its colon; the run has no spaces, so only the qualified
		/// type name is captured.
		/// </summary>
		static readonly Regex exceptionRegex = new Regex(@"[\w\d.]+Exception:");
		/// <summary>
		/// Each entry must equal a BugTextStyle member name, because FormatApplicationLog turns a
		/// matching node into a style with Enum.Parse.
		/// </summary>
		static readonly string[] levels = new string [] { "Fatal", "Error", "Warn", "Info", "Debug", "Trace" };

		//Уровни логов systemd/journald (systemctl status), 4 символа после пробела.
		static readonly Dictionary<string, BugTextStyle> journaldLevels = new Dictionary<string, BugTextStyle>
		{
			{ "crit", BugTextStyle.Fatal },
			{ "fail", BugTextStyle.Error },
			{ "warn", BugTextStyle.Warn },
			{ "info", BugTextStyle.Info },
			{ "dbug", BugTextStyle.Debug },
			{ "trce", BugTextStyle.Trace }
		};
		//Уровни логов серверного приложения (Microsoft.Extensions.Logging).
		static readonly Dictionary<string, BugTextStyle> serverLevels = new Dictionary<string, BugTextStyle>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ "Critical", BugTextStyle.Fatal },
			{ "Fatal", BugTextStyle.Fatal },
			{ "Error", BugTextStyle.Error },
			{ "Warning", BugTextStyle.Warn },
			{ "Warn", BugTextStyle.Warn },
			{ "Information", BugTextStyle.Info },
			{ "Info", BugTextStyle.Info },
			{ "Debug", BugTextStyle.Debug },
			{ "Trace", BugTextStyle.Trace }
		};
		// Пример: Aug 31 13:34:58 SERVER qsservices[7152]: info [30m[1]]
		static readonly Regex journaldLineRegex = new Regex (@"^(\w{3} \d+ \d+:\d+:\d+ )(.* )(.*\[\d+\]:)(.*)");
		//Пример: 2026-05-26 16:56:23.8128 +08:00 Information QS.Project.JournalsUpdateService[0]:
		static readonly Regex serverLineRegex = new Regex(@"^(?<date>\d{4}-\d{2}-\d{2}\s+\d{2}:\d{2}:\d{2}\.\d+(?:\s+[+-]\d{2}:\d{2})?)\s+(?<level>\w+)\s+(?<sender>.+?)(?<event>\[\d+(?::[^\]]+)?\]:)(?<message>.*)$");
		//Признак лога серверного приложения: таймстамп с дробной частью и затем уровень логирования.
		static readonly Regex serverLogDetectRegex = new Regex(@"^\d{4}-\d{2}-\d{2}\s+\d{2}:\d{2}:\d{2}\.\d+(?:\s+[+-]\d{2}:\d{2})?\s+[A-Za-z]+\s+", RegexOptions.Multiline);

		/// <summary>
		/// Разбивка трейса ошибки на сегменты, имена исключений отмечаются отдельным стилем.
		/// </summary>
		public static IReadOnlyList<BugTextSegment> FormatStackTrace(string stackTrace)
		{
			// Null or empty input gives an empty list.
			var result = new List<BugTextSegment>();
			if(string.IsNullOrEmpty(stackTrace))
				return result;

			int pos = 0;
			// The text before each match and after the last match becomes Normal segments, so
			// joining all segment texts gives back the input unchanged. Example: "at
			// A\nSystem.IO.IOException: bad" gives "at A\n" (Normal), "System.IO.IOException:"
			// (Exception) and " bad" (Normal).
			foreach(Match match in exceptionRegex.Matches(stackTrace))
			{
				if(match.Index > pos)
					result.Add(new BugTextSegment(stackTrace.Substring(pos, match.Index - pos), BugTextStyle.Normal));

				result.Add(new BugTextSegment(match.Value, BugTextStyle.Exception));
				pos = match.Index + match.Length;
			}

			if(pos < stackTrace.Length)
				result.Add(new BugTextSegment(stackTrace.Substring(pos), BugTextStyle.Normal));

			return result;
		}

		/// <summary>
		/// Разбивка логов на сегменты со стилями. Поддерживаются форматы systemd/journald,
		/// логи серверного приложения (Microsoft.Extensions.Logging:
		/// таймстамп, уровень, имя отправителя и номер события в [скобках]) и логи десктопного приложения,
		/// где уровень отделяется от имени отправителя символом вертикальной черты.
		/// </summary>
		public static IReadOnlyList<BugTextSegment> FormatLog(string log)
		{
			if(string.IsNullOrEmpty(log))
				return new List<BugTextSegment>();

			// The journald check looks only at the very start of the text, while the Multiline
			// server check accepts a matching line anywhere; checking journald first keeps a
			// journald dump out of the server formatter.
			if(log.StartsWith("-- Logs begin"))
				return FormatJournaldLog(log);

			if(serverLogDetectRegex.IsMatch(log))
				return FormatServerLog(log);

			return FormatApplicationLog(log);
		}

		static IReadOnlyList<BugTextSegment> FormatApplicationLog(string log)
		{
			var result = new List<BugTextSegment>();

			// Each '|' is replaced by a single-space segment, so the output keeps the log's length
			// and never keeps the '|' itself.
			bool first = true;
			bool nextBracketSender = false;
			foreach(string node in log.Split('|'))
			{
				if(first)
					first = false;
				else
					result.Add(new BugTextSegment(" ", BugTextStyle.Normal));

				// A node counts as a level only when it equals an entry exactly, with no
				// surrounding spaces, and the node after it is styled Sender. Example:
				// "12:00|Info|Main|started" gives "12:00", " ", "Info" (Info), " ", "Main"
				// (Sender), " ", "started" (Normal).
				if(levels.Contains(node))
				{
					result.Add(new BugTextSegment(node, (BugTextStyle)System.Enum.Parse(typeof(BugTextStyle), node)));
					nextBracketSender = true;
				}
				else if(nextBracketSender)
				{
					result.Add(new BugTextSegment(node, BugTextStyle.Sender));
					nextBracketSender = false;
				}
				else
					result.Add(new BugTextSegment(node, BugTextStyle.Normal));
			}

			return result;
		}

		static IReadOnlyList<BugTextSegment> FormatJournaldLog(string log)
		{
			var informations = new List<BugTextSegment>();
			// Every line is followed by a "\n" segment, the last line included, so the output ends
			// with one more newline than the input.
			var logs = log.Split('\n');
			foreach (string node in logs)
			{
				var match = journaldLineRegex.Match(node);
				if (match.Success)
				{
					// Groups 1 and 2 keep their trailing spaces, so the date, host and process
					// segments together reproduce the start of the line.
					informations.Add(new BugTextSegment(match.Groups[1].Value, BugTextStyle.DateTime));
					informations.Add(new BugTextSegment(match.Groups[2].Value, BugTextStyle.Machine));
					informations.Add(new BugTextSegment(match.Groups[3].Value, BugTextStyle.Process));
					string level = match.Groups[4].Value;
					// Group 4 starts with the space after the colon, so characters 1 to 4 are the
					// level code: for " info [30m[1]]" that is "info", which maps to Info. A
					// remainder of 6 characters or fewer, or an unknown code, stays Normal.
					if (level.Length > 6 && journaldLevels.TryGetValue(level.Substring(1, 4), out var style))
						informations.Add(new BugTextSegment(level, style));
					else
						informations.Add(new BugTextSegment(level, BugTextStyle.Normal));
				}
				else
					informations.Add(new BugTextSegment(node, BugTextStyle.Normal));
				informations.Add(new BugTextSegment("\n", BugTextStyle.Normal));
			}
			return informations;
		}

		static IReadOnlyList<BugTextSegment> FormatServerLog(string log)
		{
			var informations = new List<BugTextSegment>();
			var logs = log.Split('\n');
			foreach(string node in logs)
			{
				var match = serverLineRegex.Match(node);
				// A line is split only when the regex matches and its level is in serverLevels,
				// compared without regard to case; any other line becomes one Normal segment.
				if(match.Success && serverLevels.TryGetValue(match.Groups["level"].Value, out var style)) {
					informations.Add(new BugTextSegment(match.Groups["date"].Value, BugTextStyle.DateTime));
					// The whitespace between date, level and sender is rebuilt as single spaces,
					// so tabs or repeated spaces are not kept. The sample line above gives the
					// date "2026-05-26 16:56:23.8128 +08:00", "Information" (Info), the sender
					// "QS.Project.JournalsUpdateService" (the lazy match stops at the first
					// "[digits]:"), and "[0]:" with an empty message.
					informations.Add(new BugTextSegment(" ", BugTextStyle.Normal));
					informations.Add(new BugTextSegment(match.Groups["level"].Value, style));
					informations.Add(new BugTextSegment(" ", BugTextStyle.Normal));
					informations.Add(new BugTextSegment(match.Groups["sender"].Value, BugTextStyle.Sender));
					informations.Add(new BugTextSegment($"{match.Groups["event"].Value}{match.Groups["message"].Value}", BugTextStyle.Normal));
				}
				else
					informations.Add(new BugTextSegment(node, BugTextStyle.Normal));
				informations.Add(new BugTextSegment("\n", BugTextStyle.Normal));
			}
			return informations;
		}
	}
}
