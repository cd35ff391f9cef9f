// Stand-in for QS.Project.Services' deletion service contract.
namespace QS.Project.Services
{
	public interface IDeleteEntityService
	{
		/// <summary>Asks the user (listing the dependent rows that go too) and deletes the entity with its dependents
		/// in one transaction. Returns true when deleted, false when declined or not found.</summary>
		bool DeleteEntity<TEntity>(int id);
	}
}
