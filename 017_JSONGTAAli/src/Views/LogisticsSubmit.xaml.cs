/*
 * Window that submits prepared packages to one logistics company account, taking the account list
 * from LogisticsBLL. Submit hands the chosen packages that have no Result to NewLogisticsManager
 * in the background, together with ResolveReceiver. ResolveReceiver fills in plain receiver
 * details for packages that carry only an OAID. Refresh passes the selection back through the
 * opener's callback. With no row selected, both buttons act on every package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 合并收件人电话与手机（021 MSOrderBLL.getCallAndPhone：按订单所在店铺的设置）
    /// </summary>
    public delegate void CallAndPhoneHandler(ref string phone, ref string mobile, AliOrder order);

    /// <summary>
    /// 把订单页准备好的包裹（MSOrderBLL.SubmitLogistics）提交给选中的物流商账号（LogisticsNew LogisticsBLL.NewSubmit）：
    /// 收件人只带 OAID 的包裹先按 OAID 取回明文收件人（电话与手机按店铺设置合并），成功的包裹得到 Result
    /// （订单页关闭后读取），失败的原因写在提示里；“重新优选”把选中的包裹交回订单页重新优选渠道。
    /// </summary>
    public partial class LogisticsSubmit : BaseWindow
    {
        private readonly List<LogisticsOrderInfo> _packages;
        private readonly Action<LogisticsOrderInfo[], bool> _refresh;
        /// <summary>
        /// Given the package's shop, its OAID and the trade order id, returns the plain receiver
        /// address or null.
        /// </summary>
        private readonly Func<OnlineShop, string, long, AliOrderReceiveInfo> _getOaidAddress;
        private readonly CallAndPhoneHandler _getCallAndPhone;

        public LogisticsSubmit(List<LogisticsOrderInfo> packages, ShopType shopType, Action<LogisticsOrderInfo[], bool> refresh,
            Func<OnlineShop, string, long, AliOrderReceiveInfo> getOaidAddress, CallAndPhoneHandler getCallAndPhone)
        {
            InitializeComponent();
            // A null list becomes empty, and Submit then only reports that nothing is waiting.
            _packages = packages ?? new List<LogisticsOrderInfo>();
            _refresh = refresh;
            _getOaidAddress = getOaidAddress;
            _getCallAndPhone = getCallAndPhone;
            ShopType = shopType;
            cmbAccount.ItemsSource = LogisticsNew.BLL.LogisticsBLL.CreateInstance().Accounts;
            // The first account is preselected. With no accounts the selection stays empty and
            // Submit asks for one.
            cmbAccount.SelectedIndex = 0;
            listView.ItemsSource = _packages;
        }

        public ShopType ShopType { get; private set; }

        private LogisticsOrderInfo[] Selected
        {
            get
            {
                var selected = listView.SelectedItems.Cast<LogisticsOrderInfo>().ToArray();
                return selected.Length == 0 ? _packages.ToArray() : selected;
            }
        }

        /// <summary>
        /// 收件人只带 OAID 时按 OAID 取回明文的姓名、街道与电话（同 MSOrderBLL.SubmitLogistics 的 isOaId），
        /// 之后不再带 OAID 提交。
        /// </summary>
        private void ResolveReceiver(LogisticsOrderInfo package)
        {
            var packet = package.Source as OrderPacketInfo;
            // Packages not built from an order packet, packages without an OAID and calls without
            // a lookup function are left unchanged.
            if (packet == null || package.Receiver == null || string.IsNullOrWhiteSpace(package.Receiver.Oaid) || _getOaidAddress == null)
                return;
            AliOrderReceiveInfo address = _getOaidAddress(packet.ShipOrder.CurrentShop, package.Receiver.Oaid, package.TradeOrderId);
            // Nothing changes when the lookup finds no address, so the OAID stays on the package.
            if (address == null)
                return;
            package.Receiver.Name = address.ContactPerson;
            package.Receiver.StreetAddress = address.DetailAddress;
            package.Receiver.StreetAddress2 = address.Address2;
            // The trimmed mobile is prefixed with the receiver's country code and a space; for
            // example, code 44 and mobile " 7700 " give "44 7700". A missing mobile leaves only
            // the code and a space.
            string mobile = package.Receiver.PhoneCountry + " " + address.MobileNo?.Trim();
            string phone = address.PhoneNumber;
            // The shop-setting handler may rewrite both numbers through ref before they are
            // stored; without a handler they are kept as built.
            _getCallAndPhone?.Invoke(ref phone, ref mobile, packet.ShipOrder);
            package.Receiver.Mobile = mobile;
            package.Receiver.Phone = phone;
            package.Receiver.Oaid = null;
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            var account = cmbAccount.SelectedItem as LogisticsCompanyAccount;
            if (account == null)
            {
                MessageBoxHelper.ShowMessage("请选择物流商账号");
                return;
            }
            // Packages that already have a Result are skipped, so a repeated submit sends only
            // those without one.
            var packages = Selected.Where(p => p.Result == null).ToArray();
            if (packages.Length == 0)
            {
                MessageBoxHelper.ShowMessage("没有待提交的包裹");
                return;
            }
            // The button is disabled here, and SubmitInBackground receives the button and the
            // message box to report the outcome.
            btnSubmit.IsEnabled = false;
            txtMessage.Text = "正在提交，请稍后...";
            NewLogisticsManager.SubmitInBackground(() => NewLogisticsManager.Submit(packages, (LogisticsCompanyEnum)account.LogisticsCompanyId, account.SeqId, ResolveReceiver),
                packages.Length, btnSubmit, listView, txtMessage);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            NewLogisticsManager.RefreshInBackground(_refresh, Selected, listView);
        }
    }
}
