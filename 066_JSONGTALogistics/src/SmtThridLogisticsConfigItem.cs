/*
 * Immutable entry of the carrier configuration. Value is the key that saved and passed lists are
 * matched on. Name is used as both DisplayName and the ToString text.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 线上发货可提交到的第三方物流(常用物流配置中的一项)
    /// </summary>
    public class SmtThridLogisticsConfigItem
    {
        public SmtThridLogisticsConfigItem(string value, string name, bool isNew)
        {
            Value = value;
            Name = name;
            IsNew = isNew;
        }

        /// <summary>
        /// 物流公司(LogisticsCompany的名称)
        /// </summary>
        public string Value { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// 按钮的显示名
        /// </summary>
        public string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// 是否新功能
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// Returning Name lets lists and combo boxes show the item without a template.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
