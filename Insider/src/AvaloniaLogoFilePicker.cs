using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using global::Insider.Tools.Logo;
namespace Insider
{
	public class AvaloniaLogoFilePicker : ILogoFilePicker
	{
		public async Task<string> PickImageAsync(string title) {
			// Returns null when there is no classic desktop lifetime or no main window yet, so
			// callers must treat null as "nothing picked".
			if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow is not { } window) {
				return null;
			}
			IStorageProvider storageProvider = window.StorageProvider;
			IReadOnlyList<IStorageFile> readOnlyList = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions {
				Title = title,
				AllowMultiple = false,
				FileTypeFilter = new FilePickerFileType[1] {
					new FilePickerFileType("Изображения") {
						Patterns = new string[4] { "*.png", "*.jpg", "*.jpeg", "*.webp" }
					}
				}
			});
			// A cancelled picker yields an empty list; this returns null too.
			if (readOnlyList.Count <= 0) {
				return null;
			}
			// TryGetLocalPath can give null for files that are not on the local file system.
			string result = readOnlyList[0].TryGetLocalPath();
			return result;
		}
	}
}
