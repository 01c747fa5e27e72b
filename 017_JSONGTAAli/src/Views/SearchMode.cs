/*
 * Search by one value (0) or by several (1).
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	public enum SearchMode
	{
		[Display(Name = "单个")]
		Singlie = 0,

		[Display(Name = "多个")]
		Multi = 1
	}
}
