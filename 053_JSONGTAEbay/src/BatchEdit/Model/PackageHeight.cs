using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑物流高度字段
    /// </summary>
    internal class PackageHeight : NumberModelBase
    {

        #region IModel 成员

        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.PackageHigh ; } }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override double GetValue(EbayItemBusinessProduct product)
        {
            // Height is read from PackageDepth, so this field and a depth field would edit the
            // same value.
            return (double)product.ShippingPackageDetails.PackageDepth;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, double value)
        {
            // Both the package details and the shipping details receive the value, keeping the two
            // copies equal. Reading uses only ShippingPackageDetails.
            product.ShippingPackageDetails.PackageDepth = (decimal)value;
            product.ShippingDetails.PackageDepth = (decimal)value;
        }
        #endregion

        /// <summary>
        /// 初始化 JSON.GTA.Ebay.BatchEdit.Model.PackageHeight 类的新实例.
        /// </summary>
        public PackageHeight() : base() { }
    }
}
