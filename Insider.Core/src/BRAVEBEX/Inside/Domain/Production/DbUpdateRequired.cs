using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Production
{
	/// <summary>
	/// Stored by name in product_versions.db_update.
	/// </summary>
	public enum DbUpdateRequired
	{
		[Display (Name = "Не требуется")]
		None,
		[Display (Name = "Требуется")]
		Required,
		[Display (Name = "Критическое")]
		Critical
	}
}
