/*
 * Builds one editable WishMailOrder row for each incoming order that has a receiver with a
 * country. Single rows, or all unsubmitted rows, are submitted on a background thread through
 * WishMailLogistics.Submit. The sender address starts from the current shop's default address and
 * is asked for by dialog when missing; every submission uses that one sender. After a run in which
 * at least one order succeeds, the user may drop the submitted rows, and the window closes once no
 * rows remain.
 */
namespace JSON.GTA.Logistics.WishMail
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 提交到Wish邮：每个订单一行(渠道、仓库、揽收、报关信息)，发货地址为店铺的默认发货地址
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // 渠道为066 WishMailBLL的渠道
            if (WishMailOrder.Otypes == null)
            {
                // The channel list is static and filled only the first time, so later windows
                // reuse it without another call.
                WishMailOrder.Otypes = new WishMailBLL().GetChannels().Select(c => new MyTypes { Name = c.Name, Value = c.Value }).ToList();
            }
            // One entry per WarehousesType value: the enum name for display and its integer as a
            // string for the value.
            Warehouses = Enum.GetValues(typeof(WarehousesType)).Cast<WarehousesType>().Select(w => new MyTypes { Name = w.ToString(), Value = ((int)w).ToString() }).ToList();
            Orders = new ObservableCollection<WishMailOrder>(datas.Where(d => d.Receiver != null && d.Receiver.Country != null).Select(d => new WishMailOrder(d)));
            var address = AddresserBLL.EnsureInstance().GetShopDefaultAddress(JSON.GTA.AppContext.CurrentShop);
            if (address != null)
            {
                Sender = new SendAddressInfo { SendContact = address.Name, SendCountry = address.Country, SendProvince = address.Province, SendCity = address.City, SendAddress = address.Address, SendPostCode = address.Zip, SendTel = address.Tel, SendMobile = address.Mobile };
            }
            InitializeComponent();
            DataContext = this;
        }

        public ObservableCollection<WishMailOrder> Orders { get; private set; }

        public List<MyTypes> Warehouses { get; private set; }

        public SendAddressInfo Sender { get; private set; }

        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread()) return new CreateOrder(datas, type).ShowDialog() == true;
            // Off the UI thread, the same method is re-invoked through the dispatcher, so the
            // window is built and shown on the UI thread.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void Submit(WishMailOrder[] orders)
        {
            if (Sender == null && !SetSender()) return;
            // Copying to a local gives the background work a single sender, even if Sender is
            // replaced while it runs.
            var sender = Sender;
            // ToArray forces every order to be submitted before Any is checked; without it Any
            // would stop after the first success and skip the rest.
            ThreadProxy.Execute(() => orders.Select(o => WishMailLogistics.Submit(o, sender)).ToArray().Any(r => r), DefaultCallback);
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result && MessageBoxHelper.Confirm("是否移除已提交的订单?"))
            {
                // The snapshot avoids changing Orders while it is being enumerated.
                foreach (var order in Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    Orders.Remove(order);
                }
                if (Orders.Count == 0) DialogResult = true;
            }
        }

        private bool SetSender()
        {
            var sender = Sender ?? new SendAddressInfo();
            if (AddressInfo.ShowDialog(sender, this, "发货地址") == true)
            {
                Sender = sender;
                return true;
            }
            return false;
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin()) Submit(new[] { (WishMailOrder)((Button)sender).Tag });
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Rows already marked submitted are left out, so repeating the action does not resend
            // them.
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm("确定要提交全部订单?")) Submit(Orders.Where(o => !o.IsSubmitted).ToArray());
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            ((WishMailOrder)((Button)sender).Tag).Reset();
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            Orders.Remove((WishMailOrder)((Button)sender).Tag);
            if (Orders.Count == 0) DialogResult = true;
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            WishAuthorization.ShowWindow();
        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            SetSender();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
