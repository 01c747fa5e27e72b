/*
 * Edits a product's scheduled publish time as a nullable DateTime, using one processor with no
 * arguments; GetValue and SetValue copy ScheduleTime out and back, so a null result is written to
 * the product as null.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑发布计时
    /// </summary>
    internal class Reservation : SimpleModelBase<DateTime?>
    {

        /// <summary> 
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.Reservation; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // A single processor, so 0 is the only valid selection index.
            return new IProcessor[] { new AlterReservationProcessor() };
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override DateTime? GetValue(EbayItemBusinessProduct product)
        {
            return product.ScheduleTime;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, DateTime? value)
        {
            // Written as returned by the processor, including null.
            product.ScheduleTime = value;
        }
    }
}
