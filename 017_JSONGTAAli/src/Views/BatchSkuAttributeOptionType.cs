/*
 * SKU attribute kinds for batch edits: system, custom or invalid, numbered 0 to 2.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	public enum BatchSkuAttributeOptionType
	{
		[Display(Name = "系统属性")]
		System,

		[Display(Name = "自定义属性")]
		Custom,

		[Display(Name = "无效属性")]
		Invalid
	}
}
