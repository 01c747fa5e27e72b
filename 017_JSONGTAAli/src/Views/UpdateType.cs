/*
 * Marketing-image action: 0 adds images, 1 clears them.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	public enum UpdateType
	{
		[Display(Name = "添加营销图")]
		Update = 0,

		[Display(Name = "清空营销图")]
		Remove = 1
	}
}
