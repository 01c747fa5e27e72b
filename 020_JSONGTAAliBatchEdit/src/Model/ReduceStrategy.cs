/*
 * Batch-edit model for a product's stock reduction strategy, chosen from a combo list. The value
 * is read from and written to AliProduct.ReduceStrategy, and the items come from
 * Product.ReduceStrategyList. The compare delegate finds the product's current value in that list.
 */
using System;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Charging;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Adorners;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.BatchEditBase;
using System.Windows;
using System.Windows.Controls;
using Window = System.Windows.Window;
using System.Security.Permissions;
using System.Collections.Generic;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 库存扣减策略
    /// </summary>
    class ReduceStrategy : ComboModelBase<AliReduceStrategy>
    {
        #region 数值处理接口实现

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return "库存扣减策略"; }
        }

        /// <summary>
        /// 取值。实现此方法，用于反射
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <returns>取到的值</returns>
        protected override AliReduceStrategy GetValue(AliProduct product)
        {
            return product.ReduceStrategy;
        }

        /// <summary>
        /// 设置值。实现此方法，用于反射
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <param name="value">面板确认后的值</param>
        protected override void SetValue(ref AliProduct product, AliReduceStrategy value)
        {
            product.ReduceStrategy = value;
        }

        #endregion 数值处理接口实现

        #region ComboModelBase成员

        /// <summary>
        /// 生成用于值比较的委托
        /// </summary>
        /// <remarks>
        /// 用于ItemSource中查找匹配值
        /// </remarks>
        /// <returns>委托实例</returns>
        protected override Func<AliReduceStrategy, AliReduceStrategy, bool> CreateCompareMethod()
        {
            // Matching uses the == operator of AliReduceStrategy, so the current value is found in
            // the list only when that operator treats the two as equal.
            return (arg1, arg2) => (arg1 == arg2);
        }

        /// <summary>
        /// 生成用于读取ItemSource的委托
        /// </summary>
        /// <returns>委托实例</returns>
        protected override Func<IEnumerable<AliReduceStrategy>> CreateReadItemsMethod()
        {
            // Reading and refreshing both evaluate Product.ReduceStrategyList each time they are
            // called, so both give whatever that property returns at that moment.
            return () => Product.ReduceStrategyList;
        }

        /// <summary>
        /// 生成用于刷新ItemSource的委托
        /// </summary>
        /// <returns>委托实例</returns>
        protected override Func<IEnumerable<AliReduceStrategy>> CreateRefreshItemsMethod()
        {
            return () => Product.ReduceStrategyList;
        }

        #endregion ComboModelBase成员
    }
}
