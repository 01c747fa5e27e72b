using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 属性的父级类型
    /// </summary>
    public enum ParentType
    {
        /// <summary>
        /// 表示父级为类别
        /// </summary>
        Category=0,

        /// <summary>
        /// 表示父级为属性值
        /// </summary>
        Value=1
    }

    /// <summary>
    /// Numbering starts at 1 and is offset from MsgSources, so one must not be cast to the other.
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// 会员
        /// </summary>
        Member=1,
        /// <summary>
        /// 订单
        /// </summary>
        Order=2,

        /// <summary>
        /// 店铺
        /// </summary>
        Store=3

    }
}
