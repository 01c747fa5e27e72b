using System;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通运费模板。
    /// </summary>
    public class AliFreightTemplate:IFilter
    {
        /// <summary>
        /// 默认运费模板的编号。
        /// </summary>
        public const Int64 DefaultId = 1000L;
        /// <summary>
        /// 模板ID
        /// </summary>
        public Int64 ID { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// 是否为默认运费模板。
        /// </summary>
        public Boolean IsDefault { get; set; }

        /// <summary>
        /// 判断当前对象是否与查询字符串匹配。
        /// </summary>
        /// <param name="searchText">需要查询的字符串</param>
        /// <returns>如果匹配则返回True否者返回False</returns>
        public bool IsMatch(string searchText)
        {
            // Current-culture, case-insensitive substring match. Name and searchText must not be
            // null. An empty searchText matches every template, because IndexOf returns 0 for it.
            return this.Name.IndexOf(searchText, 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// 返回表示当前对象的字符串。
        /// </summary>
        /// <returns>Name</returns>
        public override string ToString()
        {
            // Returns Name, so list controls and text boxes show the template name.
            return this.Name;
        }

    }
}
