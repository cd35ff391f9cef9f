// Stand-in for QS.Utilities*: Russian plurals, version text, enum titles, phone format, opening links.
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace QS.Utilities
{
	public static class NumberToTextRus
	{
		/// <summary>Picks the Russian plural form for n (1 ошибку, 3 ошибки, 5 ошибок) and formats n into its {0}.</summary>
		public static string FormatCase(int n, string one, string few, string many)
		{
			int tens = Math.Abs(n) % 100, units = Math.Abs(n) % 10;
			string form = tens >= 11 && tens <= 14 ? many : units == 1 ? one : units >= 2 && units <= 4 ? few : many;
			return String.Format(form, n);
		}
	}
}

namespace QS.Utilities.Text
{
	public static class VersionHelper
	{
		/// <summary>Major.Minor, then .Build when Build+Revision ≠ 0, then .Revision when Revision ≠ 0.</summary>
		public static string VersionToShortString(uint major, uint minor, uint build, uint revision)
		{
			var text = $"{major}.{minor}";
			if(build + revision != 0)
				text += $".{build}";
			if(revision != 0)
				text += $".{revision}";
			return text;
		}

		public static string VersionToShortString(Version version)
			=> VersionToShortString((uint)version.Major, (uint)version.Minor, (uint)Math.Max(version.Build, 0), (uint)Math.Max(version.Revision, 0));

		/// <summary>The text unchanged when it is not a version.</summary>
		public static string VersionToShortString(this string version)
			=> Version.TryParse(version, out var v) ? VersionToShortString(v) : version;
	}
}

namespace QS.Utilities.Enums
{
	public static class EnumHelper
	{
		/// <summary>[Display(ShortName)] of the member, else its [Display(Name)], else its name.</summary>
		public static string GetEnumShortTitle(Enum value)
		{
			var display = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
			return display?.GetShortName() ?? display?.GetName() ?? value.ToString();
		}
	}
}

namespace QS.Utilities.Numeric
{
	public enum PhoneFormat { RussiaOnly }

	public class PhoneFormatter
	{
		readonly PhoneFormat format;
		public PhoneFormatter(PhoneFormat format) { this.format = format; }

		/// <summary>Digits as +7 (XXX) XXX-XX-XX, as far as they go (a leading 7 or 8 is the country code); text without digits unchanged.</summary>
		public string FormatString(string phone)
		{
			var digits = new string((phone ?? String.Empty).Where(char.IsDigit).ToArray());
			if(digits.Length == 0)
				return phone;
			if(digits[0] == '7' || digits[0] == '8')
				digits = digits.Substring(1);
			var result = "+7";
			for(int i = 0; i < digits.Length && i < 10; i++)
				result += (i == 0 ? " (" : i == 3 ? ") " : i == 6 || i == 8 ? "-" : "") + digits[i];
			return result;
		}
	}
}

namespace QS.Utilities.Processes
{
	public static class OpenHelper
	{
		/// <summary>Opens the link with the desktop's opener (xdg-open on Linux).</summary>
		public static void OpenUrl(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
	}
}
