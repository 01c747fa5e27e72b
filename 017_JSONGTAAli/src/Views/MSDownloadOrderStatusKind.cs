using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	/// <summary>
	/// Values are fixed explicitly, so the order of the members does not affect them.
	/// </summary>
	public enum MSDownloadOrderStatusKind
	{
		[Display(ResourceType = typeof(Lang.Keywords), Name = "StatusKindForAll")]
		All = 0,

		[Display(ResourceType = typeof(Lang.Keywords), Name = "StatusKindForAssign")]
		Assign = 1
	}
}
