/*
 * Represents a named online service template that can be found by a case-insensitive substring
 * search of its name.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
	public class AliPromiseTemplate : IFilter
	{
		public const long DefaultId = 0;

		#region 属性

		/// <summary>
		/// 获取或设置线上标识。
		/// </summary>
		public long OnineID { get; set; }


		/// <summary>
		/// 获取或设置服务名。
		/// </summary>
		public string Name { get; set; }

		#endregion

		#region IFilter

		public bool IsMatch(string searchText)
		{
			return Name.IndexOf(searchText, 0, System.StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		#endregion
	}
}
