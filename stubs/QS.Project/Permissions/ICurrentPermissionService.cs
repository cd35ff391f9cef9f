// Stand-in for QS.Permissions: nothing is asked of it; never registered, so journals get null.
namespace QS.Permissions
{
	public interface ICurrentPermissionService { }
}
