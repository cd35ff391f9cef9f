// Stand-in for QS.Configuration: marker of a settings object that can be changed and reloaded; no member is called.
namespace QS.Configuration
{
	public interface IChangeableConfiguration { }
}
