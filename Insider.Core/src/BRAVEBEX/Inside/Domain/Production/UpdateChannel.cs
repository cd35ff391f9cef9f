using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Production
{
	/// <summary>
	/// Stored by name in product_versions.channel; the journal shows the ShortName.
	/// </summary>
	public enum UpdateChannel
	{
		[Display (Name = "Стабильный", ShortName = "Стаб.")]
		Stable,
		[Display (Name = "Бета", ShortName = "Бета")]
		Beta
	}
}
