/*
 * Title-setting sources with fixed values 0 to 3: brand, trending search terms, rising terms and
 * product attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Controls
{
	public enum SubjectSettingType
	{
		[Display(Name = "品牌")]
		Brand = 0,

		[Display(Name = "热搜词")]
		TrendingSearch = 1,

		[Display(Name = "飙升词")]
		InWord = 2,

		[Display(Name = "产品属性")]
		ProductAttribute = 3
	}
}
