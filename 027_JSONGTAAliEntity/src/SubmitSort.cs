using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    ///     提交排序
    /// </summary>
    public enum SubmitSort : byte
    {
        /// <summary>
        ///     先出库(不验证)
        /// </summary>
        [Display(Name = "先出库(不验证库存)")]
        DeliveryFirst = 0,


        /// <summary>
        ///     先出库(验证)
        /// </summary>
        [Display(Name = "先出库(验证库存)")]
        DeliveryFirsCheck = 1,

        /// <summary>
        ///     先提交(不验证)
        /// </summary>
        [Display(Name = "先提交(提交速卖通成功再出库(不验证库存))")]
        SubmitSmtFirst = 2
    }
}
