/*
 * Gives GenerateRemark a lang object whose read-only properties return the fixed field names that
 * can be inserted into a remark format.
 */
namespace JSON.GTA.ControlLibrary
{
    public partial class GenerateRemark
    {
        /// <summary>
        /// 备注格式中可插入的字段名（菜单标题由 Root.lang 绑定）
        /// </summary>
        public RemarkFields lang { get; } = new RemarkFields();

        /// <summary>
        /// 备注字段名
        /// </summary>
        public class RemarkFields
        {
            /// <summary>
            /// Each getter returns a constant literal, so these labels never change while the
            /// program runs.
            /// </summary>
            public string productName { get { return "产品名称"; } }

            public string sku { get { return "SKU"; } }

            public string productType { get { return "产品属性"; } }

            public string productQuantity { get { return "产品数量"; } }
        }
    }
}
