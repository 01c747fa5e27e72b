/*
 * Purchase window that reuses ModuleDetails with a fixed title and, when allowed, shows the paid
 * button once the QR code exists.
 */
using System;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 按量付费模块（如高级翻译）的购买窗口；canConfirmPaid 为真时，付款二维码生成后显示“已完成付款”，
    /// 点击后窗口返回 true，调用者据此重新读取余额并继续
    /// </summary>
    public class ModuleByPay : ModuleDetails
    {
        private readonly bool _canConfirmPaid;

        public ModuleByPay(Guid moduleId, bool canConfirmPaid)
            : base(moduleId, "购买服务")
        {
            _canConfirmPaid = canConfirmPaid;
        }

        /// <summary>
        /// Runs when the pay object's QrCode changes; without the flag the button's visibility is
        /// left as it was.
        /// </summary>
        protected override void OnQrCodeCreated()
        {
            if (_canConfirmPaid)
            {
                paidButton.Visibility = Visibility.Visible;
            }
        }
    }
}
