/*
 * Builds carrier orders from a batch of source logistics orders, lets the user bulk-edit the
 * declared product data, and posts each order to the carrier as XML over HTTP. The static
 * ShowDialog opens the window on the UI thread. The constructor creates the nested ViewModels,
 * which wraps every LogisticsOrder2 in a ValtenexOrder and hooks Loaded so that shipping channels
 * are fetched through ThreadProxy and mapped onto each order. The submit buttons run
 * ViewModels.Submit through ThreadProxy, and DefaultCallback then offers to remove submitted
 * orders. The window and its handlers share the ViewModels instance, mainly its Orders collection;
 * the window closes with true once that collection is emptied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Web;

namespace JSON.GTA.Logistics.Valtenex
{
    using Lang = Properties.Resources;
    

    /// <summary>
    /// 创建订单窗口
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// Single view model, also set as DataContext; every button and menu handler works on its
        /// Orders collection.
        /// </summary>
        private ViewModels _viewModels; // 视图模型

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="datas">原订单信息</param>
        /// <param name="type">来源类型</param>
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();

            // The view model subscribes to this window's Loaded event in its constructor, so it
            // must be created before the window is shown.
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <param name="datas">原订单信息</param>
        /// <param name="type">来源类型</param>
        /// <returns>用户是否执行成功</returns>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // On the UI thread the window is built and shown modally; a null DialogResult, such as
            // after Close without setting it, counts as false.
            if (Application.Current.IsUIThread())
            {
                var window = new CreateOrder(datas, type);
                return window.ShowDialog() ?? false;
            }

            // From any other thread the same method is called again through the dispatcher, so
            // window creation always happens on the UI thread and the caller blocks until the
            // dialog closes.
            return (bool)Application.Current.Dispatcher.Invoke(
                new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        /// <summary>
        /// 提交一个订单处理程序
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // Each submit is gated on a valid login before any confirmation is shown.
            if (!Helper.ValidationLogin()) return;

            // The button's Tag carries the row's ValtenexOrder; Submit runs through ThreadProxy
            // and its bool result goes to DefaultCallback.
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
                ThreadProxy.Execute(_viewModels.Submit, (ValtenexOrder)((Button)sender).Tag, DefaultCallback);
        }

        /// <summary>
        /// 配置发件人信息
        /// </summary>
        /// <returns>操作是否成功</returns>
        private bool ConfigAddress()
        {
            // After the sender editor closes, the address is read again and validated, so
            // GetAddress and ConfigAddress can alternate until the address is valid or the user
            // declines.
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        /// <summary>
        /// 获取发件人信息
        /// </summary>
        /// <returns>是否获取成功</returns>
        private bool GetAddress()
        {
            // 获取发件人信息
            _viewModels.GetAddress();
            // The view model rebuilds Address from the current shop's default address, and a blank
            // Error is treated as a valid sender.
            string error = _viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // 验证通过
                return true;
            }

            // Declining returns false; accepting reopens the sender editor and the address is
            // validated again.
            if (MessageBoxHelper.ConfirmYesNo(
                    string.Format(Lang.WarehouseOrderSenderInvalidIsConfig, error), this))
                return ConfigAddress();

            return false;
        }

        /// <summary>
        /// 默认回调方法
        /// </summary>
        /// <param name="obj">线程代理回调结果</param>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Result is the bool returned by Submit; for a batch it is the result of the last
            // order in the array, so a false there skips the removal prompt.
            if ((bool)obj.Result)
                RemoveSubmit();
        }

        /// <summary>
        /// 移除已提交的订单
        /// </summary>
        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first because removing from an ObservableCollection
                // while enumerating it would throw.
                foreach (ValtenexOrder order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }

                // Setting DialogResult closes the modal window, and the static ShowDialog returns
                // true once every order is gone.
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// 重置一个订单
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                // The button's Tag holds the order of its own row.
                ValtenexOrder order = (ValtenexOrder)((Button)sender).Tag;
                order.reset();
            }
        }

        /// <summary>
        /// 删除一个订单
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                ValtenexOrder order = (ValtenexOrder)((Button)sender).Tag;
                // Removes only the order from this window's list; the LogisticsOrder2 it wraps
                // stays in the view model's Source.
                _viewModels.Orders.Remove(order);

                // 如果没有订单则退出
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// 配置源账户处理程序
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Opens the login window so the account used by submit can be entered.
            LoginWindow.ShowWindow();
        }

        /// <summary>
        /// 选择运输渠道
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Reapplies the channel mapping to every order, which needs the channel list from the
            // load step to be present.
            _viewModels.MappingWays();
        }

        /// <summary>
        /// 重置所有订单
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                // Calls the order's own reset on each order in turn, with no confirmation per
                // item.
                foreach (ValtenexOrder order in _viewModels.Orders)
                {
                    order.reset();
                }
            }
        }

        /// <summary>
        /// 提交所有订单
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (!Helper.ValidationLogin()) return;

            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                ThreadProxy.Execute(_viewModels.Submit,
                    _viewModels.Orders.ToArray(), DefaultCallback);
        }

        /// <summary>
        /// 退出提交处理程序
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 批量修改订单英文名
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Tag on the clicked menu item selects the mode: "Replace" sets one value everywhere,
            // anything else opens a find-and-replace dialog.
            MenuItem mi = (MenuItem)e.OriginalSource;

            // 直接替换
            if (mi.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                // value starts empty and is passed by ref, so the dialog opens blank and on OK
                // writes the entered text back.
                if (InputDialog.ShowInputDialog(JSON.GTA.Logistics.Valtenex.Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (ValtenexOrder order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            // Every product of every order gets the same English declared name,
                            // including an empty one if nothing was typed.
                            product.Name = value;
                        }
                    }
                }
            }
            else
            {
                // 判断是否修改
                FindAndReplace fr = new FindAndReplace();
                fr.Owner = this;
                // Only an accepted dialog changes names; fr.Executed applies the dialog's find and
                // replace to each existing name.
                if (fr.ShowDialog() ?? false)
                {
                    foreach (ValtenexOrder order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.Name = fr.Executed(product.Name);
                        }
                    }
                }
                fr = null;
            }
        }

        /// <summary>
        /// 批量修改订单中文名
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)e.OriginalSource;

            // 直接替换
            if (mi.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                // Same flow as the English name handler, but writes the Chinese declared name.
                if (InputDialog.ShowInputDialog(JSON.GTA.Logistics.Valtenex.Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (ValtenexOrder order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.CnName = value;
                        }
                    }
                }
            }
            else
            {
                // 判断是否修改
                FindAndReplace fr = new FindAndReplace();
                fr.Owner = this;
                // Each product's Chinese name is passed through the find and replace chosen in the
                // dialog.
                if (fr.ShowDialog() ?? false)
                {
                    foreach (ValtenexOrder order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.CnName = fr.Executed(product.CnName);
                        }
                    }
                }
                fr = null;
            }
        }

        /// <summary>
        /// 批量修改订单中的重量
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double weight = 0;
            // The entered weight replaces the weight of every product outright; there is no add or
            // multiply mode here.
            if (InputDialog.ShowInputDialog(JSON.GTA.Logistics.Valtenex.Properties.Resources.WeightSetAsTitle, ref weight))
            {
                foreach (ValtenexOrder order in _viewModels.Orders)
                {
                    foreach (OrderProduct product in order.ContainProduct)
                    {
                        product.Weight = weight;
                    }
                }
            }
        }

        /// <summary>
        /// 批量修改订单中件数
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The menu Tag names the operation (Add, Subtract, Multiply, Divide, Replace), which
            // both labels the dialog and drives Calc.
            string type = ((MenuItem)e.OriginalSource).Tag as string;

            int value = 0;
            // Converter turns the operation into a localized word that is inserted into the dialog
            // title.
            if (InputDialog.ShowInputDialog(
                string.Format(JSON.GTA.Logistics.Valtenex.Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref value))
            {
                foreach (ValtenexOrder order in _viewModels.Orders)
                {
                    foreach (OrderProduct product in order.ContainProduct)
                    {
                        // Integer Calc; for example Divide 7 by 2 gives 3, and dividing by 0
                        // leaves the count unchanged.
                        int result = Calc(product.Count, value, type);

                        // Counts are kept at least 1: a count of 2 with Subtract 5 gives -3, which
                        // is stored as 1.
                        if (result < 1)
                        {
                            product.Count = 1;
                        }
                        else
                        {
                            product.Count = result;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 批量修改订单中总价
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件参数</param>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            string type = ((MenuItem)e.OriginalSource).Tag as string;

            double value = 0;
            // Uses the double overload of Calc, so the result is rounded to two decimals.
            if (InputDialog.ShowInputDialog(
                string.Format(JSON.GTA.Logistics.Valtenex.Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (ValtenexOrder order in _viewModels.Orders)
                {
                    foreach (OrderProduct product in order.ContainProduct)
                    {
                        // Example: an amount of 10 with Divide 3 becomes 3.33; Replace stores the
                        // entered value without rounding.
                        product.Amount = Calc(product.Amount, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// 计算批量统一值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private int Calc(int source, int value, string type)
        {
            // Applies one operation to the current value; an unknown type or null returns the
            // source unchanged.
            switch (type)
            {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    // Integer division truncates toward zero, and a zero divisor throws
                    // DivideByZeroException, which is caught so the source value is kept.
                    try
                    {
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                // Replace ignores the current value and returns the entered one.
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// 计算批量统一值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            // Same operations as the integer overload, but Add, Subtract, Multiply and Divide
            // round to disits decimals, two by default.
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                // The catch returns the source value only if the division or rounding throws.
                case "Divide":
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                // Replace returns the value exactly as entered, without rounding.
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// 计算方式转换
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string Converter(string type)
        {
            // Maps an operation name to its localized title for use in dialog prompts.
            switch (type)
            {
                case "Add":
                    return Lang.AddTitle;
                case "Subtract":
                    return Lang.SubtractTitle;
                case "Multiply":
                    return Lang.MultiplyTitle;
                case "Divide":
                    return Lang.DivideTitle;
                case "Replace":
                    return Lang.ReplaceTitle;
            }
            // Any other type yields null, which string.Format inserts as an empty string.
            return null;
        }

        /// <summary>
        /// 视图模型
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// Window this model drives; used to hook Loaded and to close the dialog through
            /// DialogResult.
            /// </summary>
            private readonly CreateOrder _owner;
            private ReadOnlyCollection<Channels> _channels;  // 运输方式列表

            #region <INotifyPropertyChanged>

            /// <summary>
            /// Explicit backing delegate for PropertyChanged, marked NonSerialized so subscribers
            /// are not serialized with the model.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 属性值更改事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 触发属性值更改
            /// </summary>
            /// <param name="propertyName">属性名称</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // No event is raised when nothing is subscribed.
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            #region Notification Properties

            private bool _isWaiting;  // 是否等待
            private string _waitMessage;  // 等待消息

            /// <summary>
            /// 是否等待
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    // Notifies only on a real change, so setting the same value twice raises no
                    // event.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// 等待过程当中显示的消息
            /// </summary>
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    // Same rule as IsWaiting: PropertyChanged fires only when the text actually
                    // changes.
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            #endregion

            /// <summary>
            /// 发件人信息
            /// </summary>
            public SendAddressInfo Sender { get; private set; }

            /// <summary>
            /// 那个店面创建的订单调用
            /// </summary>
            public ShopType ShopType { get; private set; }

            /// <summary>
            /// 原订单源
            /// </summary>
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            /// <summary>
            /// 要进行提交的订单集合
            /// </summary>
            public ObservableCollection<ValtenexOrder> Orders { get; private set; }

            /// <summary>
            /// 订单来源类型
            /// </summary>
            public ShopType Type { get; private set; }

            /// <summary>
            /// 发件人信息
            /// </summary>
            public SendAddressInfo Address { get; private set; }

            /// <summary>
            /// 转换地址信息
            /// </summary>
            public void GetAddress()
            {
                // Reads the default sender address of the shop in AppContext.CurrentShop.
                var shopaddress = BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
                Address = new SendAddressInfo();
                // With no default address, Address stays a freshly created SendAddressInfo with
                // its fields unset.
                if (shopaddress != null)
                {
                    Address.SendCity = shopaddress.City;
                    // The full address is province, city and street joined with no separator
                    // between them.
                    Address.SendAddress = shopaddress.Province + shopaddress.City + shopaddress.Address;
                    Address.SendContact = shopaddress.Name;
                    Address.SendCountry = shopaddress.Country;
                    Address.SendPostCode = shopaddress.Zip;
                    Address.SendProvince = shopaddress.Province;
                    Address.SendTel = shopaddress.Tel;
                    Address.SendMobile = shopaddress.Mobile;
                }
            }

            /// <summary>
            /// 全部国家见表
            /// </summary>
            public IList<Country2> Countrys
            {
                get
                {
                    // The country list is loaded lazily from Country2Collection.Current on first
                    // read and then cached.
                    if (_countrys == null)
                    {
                        _countrys = Country2Collection.Current;
                    }

                    return _countrys;
                }
            }
            private IList<Country2> _countrys;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="owner"></param>
            /// <param name="datas"></param>
            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                this._owner = owner;
                this.ShopType = type;
                this.Source = datas;
                // Each source order is wrapped in its own ValtenexOrder in the original order; an
                // empty input gives an empty Orders collection.
                List<ValtenexOrder> collections = new List<ValtenexOrder>();
                foreach (LogisticsOrder2 item in datas)
                {
                    collections.Add(new ValtenexOrder(item));
                }
                Orders = new ObservableCollection<ValtenexOrder>(collections);

                // 加入事件
                _owner.Loaded += _owner_Loaded;
            }

            /// <summary>
            /// When the window has loaded, the channel list is fetched through ThreadProxy and
            /// handed to GetLogisticsWayCallback.
            /// </summary>
            private void _owner_Loaded(object sender, RoutedEventArgs e)
            {
                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
            }

            /// <summary>
            /// Handles the channel fetch: on an error or an empty result the dialog is closed with
            /// false; otherwise channels are stored and mapped.
            /// </summary>
            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                // An UnlicensedException gets a chance to log in again; any other error shows its
                // message and closes the window.
                if (obj.HasError)
                {
                    // 如果是授权码异常
                    if (obj.Error is UnlicensedException)
                    {
                        // On a successful login the fetch is started again with this same
                        // callback, so the prompt can repeat until login succeeds or the user
                        // gives up.
                        if (MessageBoxHelper.ConfirmYesNo("用户编号或授权码错误，是否重新输入？"))
                        {
                            LoginWindow loginWindow = new LoginWindow();
                            if (loginWindow.ShowDialog() ?? false)
                            {
                                // 再次获取
                                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
                            }
                            else
                            {
                                // DialogResult is set only while the window is still open.
                                if (_owner.IsOpen())
                                    // 窗口退出
                                    _owner.DialogResult = false;
                            }
                        }
                        else
                        {
                            if (_owner.IsOpen())
                                // 窗口退出
                                _owner.DialogResult = false;
                        }
                    }
                    else
                    {
                        // Shows the error text, then closes the dialog with false.
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                        _owner.DialogResult = false;
                    }
                }
                else
                {
                    Channels[] items = (Channels[])obj.Result;
                    // GetLogisticsWays returns null when login validation fails, so that case also
                    // closes the window here.
                    if (items == null || items.Length <= 0)
                    {
                        _owner.DialogResult = false;
                    }
                    else
                    {
                        // Stores the channels, which raises PropertyChanged for binding, before
                        // mapping shipping ways onto them.
                        Channelss = new ReadOnlyCollection<Channels>(items);
                        MappingWays();
                    }
                }
            }

            /// <summary>
            /// 送货方式
            /// </summary>
            public void MappingWays()
            {
                // Maps source shipping-way names to carrier channel names and assigns each order
                // the channel whose Name matches.
                LogisticsHelper helper = new LogisticsHelper();
                // Passes each distinct shipping way of the source orders once, together with all
                // channel names; the result is indexed by shipping way and yields a channel name.
                var result = helper.Mapping(ShopType, LogisticsCompany.VALTENEX,
                    Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(),
                    Channelss.Select(c => c.Name).ToArray(), true);

                // A null result leaves every order's channel unchanged.
                if (result != null)
                {
                    foreach (ValtenexOrder order in Orders)
                    {
                        // First throws if no channel has the mapped name, and the indexer needs
                        // every order's shipping way to be present in the result.
                        order.Channelid = Channelss.First(p => p.Name == result[order.Source.OldLogistics.ShippingWay]);
                    }
                }
            }

            /// <summary>
            /// 运输方式列表
            /// </summary>
            public ReadOnlyCollection<Channels> Channelss
            {
                get
                {
                    return _channels;
                }
                set
                {
                    // Notifies only when a different collection instance is assigned.
                    if (_channels != value)
                    {
                        _channels = value;
                        OnPropertyChanged("Channelss");
                    }
                }
            }

            /// <summary>
            /// 获取金大运输方式
            /// </summary>
            /// <returns>运输方式</returns>
            private Channels[] GetLogisticsWays()
            {
                // IsWaiting and WaitMessage drive the wait display while channels are fetched.
                IsWaiting = true;
                WaitMessage = JSON.GTA.Lang.LoadingShippingWays;
                try
                {
                    // Without a valid login null is returned, which the callback treats as an
                    // empty list.
                    if (Helper.ValidationLogin())
                    {
                        // The stored account values are turned into the login XML that
                        // GetChannelsByXml uses to load the channels.
                        string[] CusPas = Helper.GetCusPas();
                        string xml = Helper.GetLoginXml(CusPas);
                        return Channels.GetChannelsByXml(xml).ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                {
                    // The finally block clears the wait state even when the fetch throws.
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            #region 功能

            /// <summary>
            /// 提交一个订单
            /// </summary>
            /// <param name="order">要提交的订单</param>
            public bool Submit(ValtenexOrder order)
            {
                // Wraps a single submit in the wait state; the result is submit's true or false.
                bool result = false;

                IsWaiting = true;

                result = submit(order);

                IsWaiting = false;

                return result;
            }

            /// <summary>
            /// 提交订单
            /// </summary>
            /// <param name="orders">要进行提交的订单集合</param>
            public bool Submit(ValtenexOrder[] orders)
            {
                bool result = false;

                IsWaiting = true;

                // Orders are sent one at a time in array order; each result overwrites the
                // previous one.
                foreach (ValtenexOrder order in orders)
                {
                    result = submit(order);
                }

                IsWaiting = false;

                // Returns the last order's result, which DefaultCallback uses to decide whether to
                // offer removal of submitted orders.
                return result;
            }

            /// <summary>
            /// Submits one order and records the outcome on it: true when it is already submitted
            /// or the carrier accepts it, false otherwise, with ErrorMessage set.
            /// </summary>
            private bool submit(ValtenexOrder order)
            {
                // An already submitted order is not sent again and counts as success.
                if (!order.IsSubmitted)
                {
                    // The order's own validation text must be blank before anything is sent.
                    string error = order.Error;
                    if (string.IsNullOrWhiteSpace(error))
                    {
                        try
                        {
                            // The stored account must have exactly two non-blank entries; the
                            // first is sent as clientid and the second as authtoken.
                            string[] accounts = LogisticsClientHelper.Read(LogisticsCompany.Valtenex);
                            if (accounts != null && accounts.Length == 2 &&
                                !string.IsNullOrWhiteSpace(accounts[0]) && !string.IsNullOrWhiteSpace(accounts[1]))
                            {
                                // The XML is sent as the form field "xml"; each field value inside
                                // it was already escaped and URL-encoded in GetOrderData.
                                string post ="xml="+ GetOrderData(order, Sender, accounts[0], accounts[1]);
                                byte[] postData = Encoding.UTF8.GetBytes(post);

                                string strMsg = null;
                                try
                                {
                                    // Form-encoded POST to Helper.addDJCCorder with keep-alive and
                                    // automatic redirects turned off.
                                    HttpWebRequest request = WebRequest.Create(Helper.addDJCCorder) as HttpWebRequest;
                                    request.Method = "post";
                                    request.KeepAlive = false;
                                    request.AllowAutoRedirect = false;
                                    request.ContentType = "application/x-www-form-urlencoded";
                                    request.ContentLength = postData.Length;
                                    Stream requestStream = request.GetRequestStream();
                                    requestStream.Write(postData, 0, postData.Length);
                                    requestStream.Flush();
                                    requestStream.Close();

                                    // The response charset decides decoding: a ContentType
                                    // containing "gbk" is read with Encoding.Default, anything
                                    // else as UTF-8.
                                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                                    string contentType = response.Headers[HttpResponseHeader.ContentType];
                                    StreamReader reader = null;
                                    if (contentType.Contains("gbk"))
                                        reader = new StreamReader(response.GetResponseStream(), Encoding.Default);
                                    else
                                        reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                                    strMsg = reader.ReadToEnd();
                                    reader.Close();
                                    response.Close();
                                }
                                catch
                                {
                                    // Any failure in the HTTP exchange is replaced by
                                    // NotFoundServiceException, whose message the outer catch
                                    // stores on the order.
                                    throw new NotFoundServiceException();
                                }
                                // XmlResolver is set to null, so no external resources are
                                // resolved while the reply is parsed.
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                try
                                {
                                    // A reply that is not XML is turned into an exception whose
                                    // message is the raw reply, which then becomes the order's
                                    // error text.
                                    doc.LoadXml(strMsg); 
                                }
                                catch
                                {
                                    // 如果提交失败直接显示详细信息
                                    throw new Exception(strMsg);
                                }

                                // Success requires the Ack element's text to equal the success
                                // string exactly; any other text is a failure.
                                if (string.Compare(doc.GetElementInnerText("Ack"), "执行成功！") == 0)
                                {
                                    // 提交成功
                                    string code = doc.GetElementInnerText("billid");
                                    // The tracking value joins corpbillid and channelid with "&".
                                    string logis =
                                        doc.GetElementInnerText("corpbillid") + "&" + doc.GetElementInnerText("channelid");

                                    // Totals are summed per unit times count; for example 3.5 × 2
                                    // plus 1.0 × 1 gives an amount of 8.0.
                                    double amount = 0;
                                    double weight = 0;
                                    foreach (OrderProduct pro in order.ContainProduct)
                                    {
                                        amount += pro.Amount * pro.Count;
                                        weight += pro.Weight * pro.Count;
                                    }
                                    // A non-blank billid is stored as the code of the new
                                    // logistics result; otherwise the code is null and a notice is
                                    // shown.
                                    if (!string.IsNullOrWhiteSpace(code))
                                    {
                                        order.Source.NewLogistics = new LogisticsResult2(
                                            code, order.Channelid.Name, amount, weight, logis, null, null, null);
                                    }
                                    else
                                    {
                                        order.Source.NewLogistics = new LogisticsResult2(
                                            null, order.Channelid.Name, amount, weight, logis, null, null, null);
                                        UserInterfaceFactory.Message.ShowMessage("提示", "待后续从6LS更新到物流信息！");
                                    }

                                    // Clears the earlier error and marks the order submitted, so
                                    // later batch submits skip it and RemoveSubmit can remove it.
                                    order.ErrorMessage = string.Empty;
                                    order.IsSubmitted = true;
                                    return true;
                                }
                                else
                                {
                                    // 显示返回的错误信息
                                    error = doc.GetElementInnerText("DefineMessage") + doc.GetElementInnerText("Error");
                                    // The error text is Ack alone, or Ack, a line break, then
                                    // DefineMessage followed by Error when those are non-blank.
                                    if (string.IsNullOrWhiteSpace(error))
                                        order.ErrorMessage = doc.GetElementInnerText("Ack");
                                    else
                                        order.ErrorMessage = doc.GetElementInnerText("Ack") + "\r\n" + error;
                                }
                            }
                            else
                            {
                                // Account problems are reported through the same catch, so the
                                // message lands in the order's ErrorMessage.
                                throw new Exception("账号和授权码不能为空！");
                            }
                        }
                        catch (Exception ex)
                        {
                            // 显示错误代码
                            order.ErrorMessage = ex.Message;
                        }
                    }
                    else
                    {
                        // 输入的信息有误
                        order.ErrorMessage = "有必填字段未输入，请输入后再试！";
                    }

                    return false;
                }

                return true;
            }


            /// <summary>
            /// Writes an Orders/Order/OrderId document for the given id and returns it as text
            /// without the leading byte-order mark.
            /// </summary>
            private string GetStrs(string p)
            {
                MemoryStream stream = new MemoryStream();
                var settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(true);
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("Orders");

                    writer.WriteStartElement("Order");

                    CreateXmlElement(writer, "OrderId", p);

                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }

                string result = Encoding.UTF8.GetString(stream.ToArray());

                // 去除开头的不需要的字符串
                return result.Substring(result.IndexOf('<'));
            }

            /// <summary>
            /// Writes a Request/OrderId document for the given id; a blank id leaves Request empty.
            /// </summary>
            private string GetStrs1(string p)
            {
                MemoryStream stream = new MemoryStream();
                var settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(true);
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("Request");

                    CreateXmlElement(writer, "OrderId", p);

                    writer.WriteEndElement();
                }

                string result = Encoding.UTF8.GetString(stream.ToArray());

                // 去除开头的不需要的字符串
                return result.Substring(result.IndexOf('<'));
            }

            /// <summary>
            /// 将订单量转换为XML格式
            /// </summary>
            /// <param name="order">要转换的订单</param>
            /// <param name="Sender">发件人信息</param>
            /// <param name="CustId"></param>
            /// <param name="token"></param>
            /// <returns>XMl格式字符串</returns>
            private string GetOrderData(ValtenexOrder order, SendAddressInfo Sender, string CustId, string token)
            {
                // Serializes one order into the carrier's create request: auth fields at the root,
                // then one request with recipient fields and one DeclareInvoice per product.
                MemoryStream stream = new MemoryStream();
                var settings = new XmlWriterSettings();
                // UTF8Encoding(true) writes a byte-order mark, which later becomes a leading
                // character in the decoded string.
                settings.Encoding = new UTF8Encoding(true);
                settings.Indent = true;

                // The writer is disposed before the stream is read, which flushes everything
                // written into it.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    // xml文件默认根节点
                    writer.WriteStartElement("CreateAndPreAlertOrderService");

                    // CreateXmlElement omits blank values, so a missing token or client id leaves
                    // that element out instead of writing it empty.
                    CreateXmlElement(writer, "authtoken", token);
                    CreateXmlElement(writer, "clientid", CustId);

                    writer.WriteStartElement("CreateAndPreAlertOrderRequestArray");

                    //订单XML转换开始
                    writer.WriteStartElement("CreateAndPreAlertOrderRequest");

                    // Text fields are JavaScript-escaped and then URL-encoded before the XmlWriter
                    // adds its own XML escaping.
                    CreateXmlElement(writer, "billid", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Billid)));
                    CreateXmlElement(writer, "refernumb", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Refernumb)));
                    CreateXmlElement(writer, "channelid", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Channelid.Code)));

                    CreateXmlElement(writer, "recname", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.ReName)));

                    // Windows line breaks in the recipient address become spaces so the address is
                    // sent as one line.
                    string recaddress = order.Recaddr.Replace("\r\n", " ");
                    CreateXmlElement(writer, "recaddr", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(recaddress)));
                    CreateXmlElement(writer, "rectel", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Rectel)));

                    // The country code is first translated by GetCountryCode.
                    string country = GetCountryCode(order.Country);
                    CreateXmlElement(writer, "country", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(country)));

                    CreateXmlElement(writer, "reccorp", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Reccorp)));
                    CreateXmlElement(writer, "recprovince", System.Web.HttpUtility.UrlDecode(HttpUtility.JavaScriptStringEncode(order.ReProvince)));
                    CreateXmlElement(writer, "reccity", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.ReCity)));
                    CreateXmlElement(writer, "recpost", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.RecPost)));
                    CreateXmlElement(writer, "recemail", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.RecEmail)));

                    writer.WriteStartElement("DeclareInvoiceArray");

                    foreach (OrderProduct pro in order.ContainProduct)
                    {
                        writer.WriteStartElement("DeclareInvoice");

                        CreateXmlElement(writer, "itemphnote", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(pro.Remark)));  // 品牌
                        CreateXmlElement(writer, "itempeihuo", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(pro.Remark)));  // 配货信息
                        CreateXmlElement(writer, "itemcont", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(pro.CnName)));  // 申报中文品名
                        CreateXmlElement(writer, "itemcustoms", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(pro.Name)));  // 申报英文品名
                        // Item value is unit amount times count; for example 2.5 × 4 is written as
                        // 10.
                        CreateXmlElement(writer, "itemvalue", (pro.Amount * pro.Count).ToString());
                        CreateXmlElement(writer, "itemnum", pro.Count.ToString());  // 总件数
                        CreateXmlElement(writer, "itemunit", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode( pro.Unit.ToString())));  // 单位
                        CreateXmlElement(writer, "itemsbprice", pro.Amount.ToString());  // 单价（申报价格）
                        CreateXmlElement(writer, "itemimgurl", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(pro.ItemImgUrl.ToString())));  // 商品图片URL

                        writer.WriteEndElement();
                    }

                    // These four end calls close DeclareInvoiceArray, the request, the request
                    // array and the root, in that order.
                    writer.WriteEndElement();

                    writer.WriteEndElement();

                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    //订单XML转换结束
                }

                // Decoding keeps the byte-order mark as the first character; cutting at the first
                // '<' removes it and keeps the XML declaration.
                string result = Encoding.UTF8.GetString(stream.ToArray());

                // 去除开头的不需要的字符串
                return result.Substring(result.IndexOf('<'));
            }

            /// <summary>
            /// 将国家代码转换为金大的编码
            /// </summary>
            /// <param name="country"></param>
            /// <returns></returns>
            public static string GetCountryCode(Country2 country)
            {
                // Five listed codes are replaced by the carrier's codes; every other code is
                // returned unchanged.
                switch (country.Code)
                {
                    case "SRB":
                        return "RS";
                    case "MNE":
                        return "ME";
                    case "PS":
                        return "BL";
                    case "GGY":
                        return "GG";
                    case "BLM":
                        return "XY";
                    default:
                        return country.Code;
                }
            }

            /// <summary>
            /// 创建XML节点
            /// </summary>
            /// <param name="writer">xml编码器</param>
            /// <param name="name">节点名称</param>
            /// <param name="value">节点值</param>
            private void CreateXmlElement(XmlWriter writer, string name, string value)
            {
                // Null, empty or whitespace values produce no element at all.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    writer.WriteElementString(name, value);
                }
            }
        }
        #endregion
    }


}
