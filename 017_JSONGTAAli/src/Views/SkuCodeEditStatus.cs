/*
 * SKU code edit state: unmodified, modified or unsaved, with values 0 to 2.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	public enum SkuCodeEditStatus
	{
		[Display(Name = "未修改")]
		UnModified = 0,

		[Display(Name = "修改过")]
		TheModified = 1,

		[Display(Name = "未保存")]
		NotSaved = 2
	}
}
