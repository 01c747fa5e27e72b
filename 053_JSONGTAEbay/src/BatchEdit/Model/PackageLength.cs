using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑物流长度字段
    /// </summary>
    internal class PackageLength : NumberModelBase
    {

        #region IModel 成员

        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.PackageLength; } }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override double GetValue(EbayItemBusinessProduct product)
        {
            // The decimal is converted to double for processing. Very precise decimals can lose
            // digits on the way.
            return (double)product.ShippingPackageDetails.PackageLength;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, double value)
        {
            // The value is written to both detail objects so they stay in step.
            product.ShippingPackageDetails.PackageLength = (decimal)value;
            product.ShippingDetails.PackageLength = (decimal)value;
        }
        #endregion
        /// <summary>
        /// 初始化 JSON.GTA.Ebay.BatchEdit.Model.PackageLength 类的新实例.
        /// </summary>
        public PackageLength() : base() { }
    }
}
