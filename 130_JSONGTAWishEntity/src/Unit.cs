namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 计量单位（产品编辑的单位下拉框，按 CategoryName 分组；产品的 Unit 保存 Value）
    /// </summary>
    public class Unit
    {
        public Unit(string displayName, string value, string abbreviation, string categoryName)
        {
            DisplayName = displayName;
            Value = value;
            Abbreviation = abbreviation;
            CategoryName = categoryName;
        }

        /// <summary>
        /// 中文名称，如 盎司
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// 接口的单位名称，如 ounce
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// 缩写，如 oz
        /// </summary>
        public string Abbreviation { get; private set; }

        /// <summary>
        /// 分组：重量、体积、长度、区域、每单位
        /// </summary>
        public string CategoryName { get; private set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
