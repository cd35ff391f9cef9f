// Stand-in for QS.Project.Converters: the value converters the program's XAML uses.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using QS.Controls;

namespace QS.Project.Converters
{
	public class EnumTitleConverter : IValueConverter
	{
		public static readonly EnumTitleConverter Instance = new EnumTitleConverter();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Enum ? EnumCheckList.GetTitle(value) : value;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
	}

	public class NullToEmptyStringConverter : IValueConverter
	{
		public static readonly NullToEmptyStringConverter Instance = new NullToEmptyStringConverter();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value ?? String.Empty;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value as string == String.Empty ? null : value;
	}

	public class GuidToStringConverter : IValueConverter
	{
		public static readonly GuidToStringConverter Instance = new GuidToStringConverter();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString() ?? String.Empty;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(String.IsNullOrWhiteSpace(value as string))
				return null;
			if(Guid.TryParse((string)value, out var guid))
				return guid;
			return new BindingNotification(new DataValidationException("Неверный формат Guid."), BindingErrorType.DataValidationError);
		}
	}

	/// <summary>Shows null as 0 and stores 0 back as null.</summary>
	public class NullToZeroConverter : IValueConverter
	{
		public static readonly NullToZeroConverter Instance = new NullToZeroConverter();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ChangeType(value ?? 0, targetType, culture);
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			value == null || System.Convert.ToDecimal(value, culture) == 0 ? null : ChangeType(value, targetType, culture);

		static object ChangeType(object value, Type targetType, CultureInfo culture)
		{
			var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
			return type == typeof(object) ? value : System.Convert.ChangeType(value, type, culture);
		}
	}

	/// <summary>Text that does not match Pattern is refused with ErrorMessage.</summary>
	public class RegexStringConverter : IValueConverter
	{
		public string Pattern { get; set; }
		public string ErrorMessage { get; set; }
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(Regex.IsMatch(value as string ?? String.Empty, Pattern ?? String.Empty))
				return value;
			return new BindingNotification(new DataValidationException(ErrorMessage), BindingErrorType.DataValidationError);
		}
	}

	public class NumericIsNotZeroConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null && System.Convert.ToDecimal(value, culture) != 0;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
	}

	public class ByteArrayToBitmapConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is byte[] bytes && bytes.Length > 0 ? new Bitmap(new MemoryStream(bytes)) : null;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
	}
}
