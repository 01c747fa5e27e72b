/*
 * Holds one marketplace product category: its ids, its place in the category tree, and names keyed
 * by language code, from which the Chinese, English and display names are read. Names is kept
 * non-null so every name lookup can go straight to the dictionary, and Compare treats two
 * categories as the same by ID alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品类目（多语言名称，键为 zh、en 等语种）
    /// </summary>
    public class AliProductCategory
    {
        private Dictionary<string, string> _names = new Dictionary<string, string>();

        /// <summary>
        /// 未同步的类目所用的名称
        /// </summary>
        public static Dictionary<string, string> UnkownNames
        {
            // Builds a new dictionary on each read, so a caller that edits the result does not
            // change what the next caller gets.
            get { return new Dictionary<string, string> { { "zh", "未知类目" }, { "en", "Unknown category" } }; }
        }

        /// <summary>
        /// 两个类目是否为同一类目（ID 相同）
        /// </summary>
        public static bool Compare(AliProductCategory x, AliProductCategory y)
        {
            // Two nulls count as the same category, and one null against an object does not;
            // otherwise only ID is compared, so names and children are ignored.
            if (x == null || y == null)
                return ReferenceEquals(x, y);
            return x.ID == y.ID;
        }

        public long ID { get; set; }

        public long ParentCategoryId { get; set; }

        /// <summary>
        /// 是否叶子类目（只有叶子类目可发布商品）
        /// </summary>
        public bool Isleaf { get; set; }

        /// <summary>
        /// 层级（一级类目为 1）
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 类目特性
        /// </summary>
        public string Features { get; set; }

        public Dictionary<string, string> Names
        {
            get { return this._names; }
            // Assigning null stores an empty dictionary instead, which keeps GetName free of null
            // checks.
            set { this._names = value ?? new Dictionary<string, string>(); }
        }

        public string CnName
        {
            get { return this.GetName("zh"); }
        }

        public string EnName
        {
            get { return this.GetName("en"); }
        }

        /// <summary>
        /// 显示名称（中文名，没有时为英文名）
        /// </summary>
        public string DisplayName
        {
            // Falls back when the Chinese name is missing or only whitespace: with Names {"en":
            // "Shoes"} the result is "Shoes", and with neither key it is null.
            get { return string.IsNullOrWhiteSpace(this.CnName) ? this.EnName : this.CnName; }
        }

        /// <summary>
        /// 子类目
        /// </summary>
        public AliProductCategory[] ChildCategories { get; set; }

        /// <summary>
        /// 类目属性的缓存文件
        /// </summary>
        public string GetCategoryAttributeFile(OnlineShop shop)
        {
            // Builds the shop type's data path plus CategoryAttributes/<ID>.json, so category 123
            // maps to a file named 123.json.
            return Path.Combine(OnlineShop.GetPlatformDataPath(shop.ShopType), "CategoryAttributes", this.ID + ".json");
        }

        private string GetName(string language)
        {
            string name;
            return this._names.TryGetValue(language, out name) ? name : null;
        }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
