using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Bug
{
	/// <summary>
	/// Stored by name in bug_reports.status.
	/// </summary>
	public enum BugStatus
	{
		[Display (Name = "Новая")]
		New,
		[Display (Name = "В работе")]
		InWork,
		[Display (Name = "Исправлена")]
		Fixed,
		[Display (Name = "Отклонена")]
		Rejected
	}
}
