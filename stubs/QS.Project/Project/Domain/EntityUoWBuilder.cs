// Stand-in for QS.Project.Domain's dialog opening argument: a new entity or an existing one by id.
namespace QS.Project.Domain
{
	public interface IEntityUoWBuilder
	{
		bool IsNewEntity { get; }
		/// <summary>Id of the entity to open; 0 for a new one.</summary>
		int EntityOpenId { get; }
	}

	public class EntityUoWBuilder : IEntityUoWBuilder
	{
		EntityUoWBuilder(int id) { EntityOpenId = id; }

		public bool IsNewEntity => EntityOpenId == 0;
		public int EntityOpenId { get; }

		public static IEntityUoWBuilder ForCreate() => new EntityUoWBuilder(0);
		public static IEntityUoWBuilder ForOpen(int id) => new EntityUoWBuilder(id);
	}
}
