// Stand-in for QS.Project.Versioning: product name, title, code, modification and version of the running program.
using System;
using System.Linq;
using System.Reflection;

namespace QS.Project.Versioning
{
	public interface IApplicationInfo
	{
		string ProductName { get; }
		string ProductTitle { get; }
		int ProductCode { get; }
		string Modification { get; }
		Version Version { get; }
	}

	/// <summary>Read from the entry assembly: AssemblyProduct, AssemblyTitle, version; [AssemblyMetadata("ProductCode"/"Modification")] or 0/empty.</summary>
	public class ApplicationVersionInfo : IApplicationInfo
	{
		public ApplicationVersionInfo()
		{
			var assembly = Assembly.GetEntryAssembly();
			ProductName = assembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
			ProductTitle = assembly?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? ProductName;
			Version = assembly?.GetName().Version;
			var metadata = assembly?.GetCustomAttributes<AssemblyMetadataAttribute>().ToArray() ?? new AssemblyMetadataAttribute[0];
			int.TryParse(metadata.FirstOrDefault(m => m.Key == "ProductCode")?.Value, out int code);
			ProductCode = code;
			Modification = metadata.FirstOrDefault(m => m.Key == "Modification")?.Value ?? String.Empty;
		}

		public string ProductName { get; }
		public string ProductTitle { get; }
		public int ProductCode { get; }
		public string Modification { get; }
		public Version Version { get; }
	}
}
