/*
 * Describes one node of a category tree, with sub-categories in Child and the parent referenced by
 * ParentId, plus helpers to show a node, compare two nodes by id and test a node against search
 * text.
 */
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 所有类目
    /// </summary>
    public class ProductCategory : NotifyPropertyBase, IFilter
    {
        /// <summary>
        /// 平台类目
        /// </summary>
        public long CategoryId { get; set; }
        /// <summary>
        /// 父级ID
        /// </summary>
        public long ParentId { get; set; }
        /// <summary>
        /// 平台类目名
        /// </summary>
        public string CategroyName { get; set; }
        /// <summary>
        /// 是否叶子类目
        /// </summary>
        public Boolean IsLeaf { get; set; }


        private String _displayName;
        /// <summary>
        /// 展现名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Built from name and id on every read, so name "Shoes" with id 42 shows
                // "Shoes(42)".
                return String.Format("{0}({1})", this.CategroyName,this.CategoryId);
            }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    this.OnPropertyChanged(nameof(DisplayName));
                }

            }
        }

        /// <summary>
        /// 子级类目
        /// </summary>
        public ProductCategory[] Child { get; set; }
        public override string ToString()
        {
            // A null name gives an empty string.
            return CategroyName ?? "";
        }
        /// <summary>
        /// 类目
        /// </summary>
        /// <param name="category1"></param>
        /// <param name="category2"></param>
        /// <returns></returns>

        public static Boolean Compare(ProductCategory category1, ProductCategory category2)
        {
            // Two categories are equal when their ids match; a null on either side is never equal,
            // even when both are null.
            if (category1 == null || category2 == null) return false;
            return category1.CategoryId == category2.CategoryId;
        }

        public bool IsMatch(string searchText)
        {
            // Case-insensitive substring test under the current culture: "sho" matches "Shoes",
            // and an empty search text matches every name.
            return this.CategroyName.IndexOf(searchText, 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
