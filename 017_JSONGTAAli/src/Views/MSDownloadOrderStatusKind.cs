/*
 * Order download status scope, all or assigned, with display names taken from the Keywords
 * resource.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	public enum MSDownloadOrderStatusKind
	{
		[Display(ResourceType = typeof(Keywords), Name = "StatusKindForAll")]
		All = 0,

		[Display(ResourceType = typeof(Keywords), Name = "StatusKindForAssign")]
		Assign = 1
	}
}
