using System;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BRAVEBEX.Cloud;

namespace BRAVEBEX.Updates
{
	[JsonConverter(typeof(JsonStringEnumConverter<DbUpdateKind>))]
	public enum DbUpdateKind { None, Required, Critical }

	/// <summary>A release of the product as the update server answers it.</summary>
	public class ReleaseInfo
	{
		public Version Version { get; set; }
		public DateTime Date { get; set; }
		public string Changes { get; set; }
		public string NewsLink { get; set; }
		public string InstallerLink { get; set; }
		public DbUpdateKind DbUpdate { get; set; }
		public string Comment { get; set; }

		/// <summary>The releases of the product on the channel newer than the version, newest first.</summary>
		public static async Task<ReleaseInfo[]> LoadAsync(string product, string channel, Version version)
		{
			using var client = CloudSettings.CreateHttpClient();
			return await client.GetFromJsonAsync<ReleaseInfo[]>(
				$"/api/releases?product={Uri.EscapeDataString(product)}&channel={Uri.EscapeDataString(channel)}&version={version}",
				JsonSerializerOptions.Web);
		}
	}
}
