using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑物流宽度字段
    /// </summary>
    internal class PackageWidth : NumberModelBase
    {
        #region IModel 成员

        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.PackageWide; } }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override double GetValue(EbayItemBusinessProduct product)
        {
            // The decimal is converted to double for processing and back to decimal when saved.
            return (double)product.ShippingPackageDetails.PackageWidth;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, double value)
        {
            // Both detail objects are updated, matching the other package size fields.
            product.ShippingPackageDetails.PackageWidth = (decimal)value;
            product.ShippingDetails.PackageWidth = (decimal)value;
        }
        #endregion
        /// <summary>
        /// 初始化 JSON.GTA.Ebay.BatchEdit.Model.PackageWidth 类的新实例.
        /// </summary>
        public PackageWidth() : base() { }
    }
}
