// Stand-in for QS.ViewModels: the base of every view model the program resolves.
using System.Reflection;
using QS.DomainModel.Entity;

namespace QS.ViewModels
{
	/// <summary>Base of every resolvable view model: the program registers ViewModelBase-derived "*ViewModel" types.</summary>
	public abstract class ViewModelBase : PropertyChangedBase
	{
		/// <summary>The entity's Title property, else ToString().</summary>
		internal static string TitleOf(object entity)
		{
			if(entity == null)
				return null;
			return entity.GetType().GetProperty("Title")?.GetValue(entity)?.ToString() ?? entity.ToString();
		}

		internal static AppellativeAttribute AppellativeOf(System.Type type) => type.GetCustomAttribute<AppellativeAttribute>();
	}

	/// <summary>Registered by the program; nothing reads it yet.</summary>
	public class StatusBarViewModel : ViewModelBase { }
}
