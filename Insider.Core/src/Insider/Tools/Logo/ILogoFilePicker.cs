using System.Threading.Tasks;

namespace Insider.Tools.Logo
{
	/// <summary>
	/// Lets the user pick an image file for a database logo.
	/// </summary>
	public interface ILogoFilePicker
	{
		/// <returns>The chosen file's path, or null when nothing was picked.</returns>
		Task<string> PickImageAsync(string title);
	}
}
