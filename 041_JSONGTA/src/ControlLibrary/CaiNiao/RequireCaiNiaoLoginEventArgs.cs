/*
 * Carries the print order that needs Cainiao authorization to the event's handler; the order is
 * set once in the constructor and can't be replaced afterwards.
 */
using System;
using JSON.GTA.Entity.CaiNiao;

namespace JSON.GTA.ControlLibrary.CaiNiao
{
    /// <summary>
    /// 需要菜鸟授权时的触发参数：要打印的订单（其店铺名称、店铺），CaiNiaoLoginWindow 据此显示标题
    /// </summary>
    public class RequireCaiNiaoLoginEventArgs : EventArgs
    {
        public RequireCaiNiaoLoginEventArgs(CaiNiaoPrintOrder caiNiaoInfo)
        {
            this.CaiNiaoInfo = caiNiaoInfo;
        }

        /// <summary>
        /// 需要授权的打印订单
        /// </summary>
        public CaiNiaoPrintOrder CaiNiaoInfo { get; private set; }
    }
}
