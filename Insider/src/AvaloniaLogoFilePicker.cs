/*
 * Lets the user pick one image file through the desktop main window's storage picker and returns
 * its local path, or null when there is no desktop main window or no file was chosen.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Insider.Tools.Logo;
namespace Insider
{
	public class AvaloniaLogoFilePicker : ILogoFilePicker
	{
		public async Task<string> PickImageAsync(string title) {
			if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow is not { } window) {
				return null;
			}
			IReadOnlyList<IStorageFile> files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions {
				Title = title,
				AllowMultiple = false,
				FileTypeFilter = new[] {
					new FilePickerFileType("Изображения") {
						Patterns = new[] { "*.png", "*.jpg", "*.jpeg", "*.webp" }
					}
				}
			});
			if (files.Count <= 0) {
				return null;
			}
			// TryGetLocalPath can also return null, for a file with no local file-system path.
			return files[0].TryGetLocalPath();
		}
	}
}
