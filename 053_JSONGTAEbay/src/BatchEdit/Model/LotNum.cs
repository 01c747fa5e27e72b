using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑数量字段
    /// </summary>
    internal class LotNum : NumberModelBase
    {
        #region IModel 成员

        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.LotNum; } }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override double GetValue(EbayItemBusinessProduct product)
        {
            // The value is widened to double so that the shared number processors can work on it.
            return product.LotSize;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, double value)
        {
            // The cast truncates toward zero, so any fraction a processor leaves is dropped, e.g.
            // 2.9 becomes 2. Values outside the int range do not throw here unless checked
            // arithmetic is on.
            product.LotSize = (int)value;
        }
        #endregion
        /// <summary>
        /// 初始化 JSON.GTA.Ebay.BatchEdit.Model.LotNum 类的新实例.
        /// </summary>
        public LotNum() : base() { }
    }
}
