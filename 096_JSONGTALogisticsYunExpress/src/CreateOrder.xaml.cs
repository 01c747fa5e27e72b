/*
 * Turns a batch of shop orders into carrier order rows, lets the user edit them one by one or in
 * bulk, and posts each row to the carrier's web API. The window's constructor builds a ViewModels
 * instance. That instance loads the rows on a worker thread (LoadDatas), then fetches shipping
 * channels (GetLogisticsWays), then fills in countries and shipping methods (MatchCountry,
 * MappingWays). Submitting checks the login, then the sender address, then asks for confirmation,
 * and runs Submit in the background. The callback offers to drop the rows that were sent, and the
 * window closes with a true result once no rows remain. GetAddress must run before any submit,
 * because GetOrderData reads the Address it loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.YunExpress.Properties;
using JSON.GTA.Utilities;
using BaseWindow = JSON.GTA.ControlLibrary.BaseWindow;
using Types = JSON.GTA.Logistics.YunExpress.Types;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    ///     CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// Also set as DataContext, so the bindings and these click handlers work on the same
        /// Orders collection.
        /// </summary>
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The ViewModels constructor starts the data load on a worker thread, so Orders stays
            // null until LoadDatas finishes.
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        ///     订单申报范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationTypes_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem) sender;
            // The menu item's Tag holds the option's numeric ID as text; int.Parse throws if it is
            // not a number.
            var id = int.Parse(item.Tag.ToString());
            foreach (var order in _viewModels.Orders)
            {
                // First throws InvalidOperationException when no option has that ID; the same
                // option object is given to every order.
                order.ApplicationType = YunExpressOrders.ApplicationTypes.Where(p => p.ID == id).Select(s => s).First();
            }
        }
        /// <summary>
        /// 物品类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoodsType_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var id = int.Parse(item.Tag.ToString());
            foreach (var order in _viewModels.Orders)
            {
                // Matches on both ID and the menu header text, so goods types that share an ID are
                // told apart by their shown name. Reading GoodsTypes the first time makes an API
                // call.
                order.SensitiveTypeId = _viewModels.GoodsTypes.Where(p => p.ID == id && p.Name == item.Header.ToString()).Select(s => s).First();
            }
        }
        /// <summary>
        ///     退件方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsReturn_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem) sender;
            var id = int.Parse(item.Tag.ToString());
            foreach (var order in _viewModels.Orders)
            {
                // Same pattern as ApplicationTypes_Click: one return option is looked up by ID and
                // set on all orders.
                order.IsReturn = YunExpressOrders.IsReturns.Where(p => p.ID == id).Select(s => s).First();
            }
        }

        /// <summary>
        ///     投保类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsuranceTypes_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem) sender;
            var id = int.Parse(item.Tag.ToString());
            foreach (var order in _viewModels.Orders)
            {
                // Same pattern for the insurance option, applied to every order.
                order.InsuranceType = YunExpressOrders.InsuranceTypes.Where(p => p.ID == id).Select(s => s).First();
            }
        }

        private void InsurValueSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Reads e.OriginalSource, not sender, so the Tag of the clicked child item decides;
            // only the "Replace" Tag does anything here.
            var tag = (MenuItem) e.OriginalSource;
            var type = tag.Tag as string;
            if (type == "Replace")
            {
                // Starts as NaN. Casting NaN, or a value beyond decimal's range, to decimal throws
                // OverflowException, and the catch then stores zero for that order.
                var value = double.NaN;
                if (InputDialog.ShowInputDialog(Properties.Resources.InsurValueSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        try
                        {
                            order.InsureAmount = (decimal)value;
                        }
                        catch
                        {
                            order.InsureAmount =Decimal.Zero;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the sender editor and then validates again. ConfigAddress and GetAddress call each
        /// other, so the user is asked again and again until the address is valid or they answer
        /// No.
        /// </summary>
        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private bool GetAddress()
        {
            _viewModels.GetAddress();
            // Address.Error is empty or whitespace when the sender address is usable; any other
            // text is shown in the prompt.
            var error = _viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                return true;
            }
            // Answering Yes opens the editor through ConfigAddress, which calls back here;
            // answering No returns false and stops the submit.
            return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this) &&
                ConfigAddress();
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // Short-circuit order matters: the login is checked first, then the sender address
            // (which may open dialogs), and only then is the user asked to confirm.
            if (!(Helper.ValidationLogin() && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem)))
            {
                return;
            }
            // Each row's button carries its own order in Tag.
            var order = (YunExpressOrders) ((Button) sender).Tag;
            // Runs the single-order Submit overload in the background and passes its bool result
            // to DefaultCallback.
            ThreadProxy.Execute<YunExpressOrders, bool>(_viewModels.Submit, order, DefaultCallback);
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // False means no order reported success, so nothing is offered for removal.
            if (!(bool) obj.Result)
            {
                return;
            }
            // Submit also returns true for rows that were already sent, so the removal prompt can
            // appear even when nothing new was posted.
            RemoveSubmit();
        }

        private void RemoveSubmit()
        {
            if (!MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                return;
            }
            // ToArray takes a snapshot first; removing items from the ObservableCollection while
            // the Where query is still reading it would throw.
            foreach (var o in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
            {
                _viewModels.Orders.Remove(o);
            }
            if (_viewModels.Orders.Count == 0)
            {
                // Setting DialogResult closes the modal window and makes the static ShowDialog
                // return true.
                DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                return;
            }
            var order = (YunExpressOrders)((Button)sender).Tag;
            // Calls the row's own reset method; this handler only asks for confirmation first.
            order.reset();
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                return;
            }
            var order = (YunExpressOrders)((Button)sender).Tag;
            // Removes the row from the list only; nothing is sent to the API.
            _viewModels.Orders.Remove(order);
            if (_viewModels.Orders.Count == 0)
            {
                // As in RemoveSubmit, an empty list closes the window with a true result.
                DialogResult = true;
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Runs the shipping-way mapping again on demand, for example after the user changes a
            // mapping.
            _viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                return;
            }
            foreach (var o in _viewModels.Orders)
            {
                // Resets every row, with one confirmation for the whole list.
                o.reset();
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (!(Helper.ValidationLogin() && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems)))
            {
                return;
            }
            // Passes a snapshot array, so type inference picks the batch Submit overload and later
            // changes to the list cannot affect the running batch.
            ThreadProxy.Execute(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     商品重量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the price and count handlers, weight supports only a plain replace: every
            // product in every order gets this exact value.
            var value = 0.0d;
            if (!InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref value))
            {
                return;
            }
            foreach (var order in _viewModels.Orders)
            {
                foreach (var p in order.ContainProduct)
                {
                    p.Weight = value;
                }
            }
        }

        /// <summary>
        ///     英文品名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The "Replace" Tag sets every English product name to the typed text. Any other Tag
            // opens the find-and-replace dialog, and dialog.Executed rewrites each name.
            if (((MenuItem) e.OriginalSource).Tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.ContainProduct)
                        {
                            p.Name = value;
                        }
                    }
                }
            }
            else
            {
                var dialog = new FindAndReplace { Owner = this };
                if (dialog.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.ContainProduct)
                        {
                            // Each name is passed through the dialog's Executed result one product
                            // at a time.
                            p.Name = dialog.Executed(p.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     声明数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the arithmetic operation ("Add", "Subtract", "Multiply", "Divide" or
            // "Replace"); Converter turns it into the label used in the prompt.
            var type = ((MenuItem) e.OriginalSource).Tag as string;
            var value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.ContainProduct)
                    {
                        // Integer arithmetic through the int Calc overload. With count 3: Subtract
                        // 5 gives -2, Divide 2 gives 1, and Divide 0 keeps 3.
                        var v = Calc(p.Count, value, type);
                        // Counts are kept at 1 or more; any result of 0 or less becomes 1.
                        if (v < 1)
                        {
                            p.Count = 1;
                        }
                        else
                        {
                            p.Count = v;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     单价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var value = 0.0d;
            if (InputDialog.ShowInputDialog(
                string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.ContainProduct)
                    {
                        // The double Calc overload rounds to two decimals. No lower bound is
                        // applied here, unlike for counts.
                        p.Amount = Calc(p.Amount, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the named operation to an int. An unknown or null type returns source unchanged,
        /// and Replace returns value whatever source is.
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    try
                    {
                        // Integer division truncates toward zero (7 / 2 gives 3). Dividing by zero
                        // throws DivideByZeroException, which the catch turns into the unchanged
                        // source.
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
            }
            return source;
        }

        /// <summary>
        /// Double version of Calc. Results are rounded to disits decimal places, using Math.Round's
        /// default banker's rounding. For example, 10 Multiply 1.333 gives 13.33, while Replace
        /// returns value without rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
            }
            return source;
        }

        /// <summary>
        /// Maps an operation Tag to its localized label for the input prompt. An unknown Tag
        /// returns null, which string.Format renders as empty text.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return Properties.Resources.AddTitle;
                case "Subtract":
                    return Properties.Resources.SubtractTitle;
                case "Multiply":
                    return Properties.Resources.MultiplyTitle;
                case "Divide":
                    return Properties.Resources.DivideTitle;
                case "Replace":
                    return Properties.Resources.ReplaceTitle;
            }
            return null;
        }

        /// <summary>
        /// Can be called from any thread. On the UI thread it shows the window directly; otherwise
        /// it calls itself through the dispatcher with a blocking Invoke. It returns true only when
        /// the window ended with DialogResult true.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            return (bool) Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void MatchCountry_Click(object sender, RoutedEventArgs e)
        {
            // Passes true so the user gets a message even when every country already matched.
            _viewModels.MatchCountry(true);
        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user edit the sender address without submitting; the result of the check is
            // ignored here.
            ConfigAddress();
        }

        private void DeclareNameCNSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Chinese-name version of DeclareNameSetAs_Click: the "Replace" Tag sets CnName
            // outright, and any other Tag runs find-and-replace on it.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog("统一设置中文品名为：", ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.ContainProduct)
                        {
                            p.CnName = value;
                        }
                    }
                }
            }
            else
            {
                var dialog = new FindAndReplace { Owner = this };
                if (dialog.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.ContainProduct)
                        {
                            p.CnName = dialog.Executed(p.CnName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The window's binding source. It holds the order rows, the busy state, lookup lists
        /// cached after their first read, the loaded channels and sender address, and the code that
        /// builds and posts each order.
        /// </summary>
        public class ViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// Used as the owner of child dialogs and to close the window through DialogResult.
            /// </summary>
            private readonly CreateOrder _owner;
            /// <summary>
            /// Filled on first read of Countrys with a list fetched from the API; null until then.
            /// </summary>
            private List<Country> _countrys;
            /// <summary>
            /// Backing delegate for the PropertyChanged event, which uses explicit add and remove
            /// accessors below.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private bool _isWaiting;
            private string _waitMessage;
            private ReadOnlyCollection<Channels> _channels;
            private List<Types> _applicationType;
            private List<Types> _isReturn;
            private List<Types> _insuranceType;
            private List<Types> _tariffPrepays;
            private List<Types> _orderExtras;
            private List<Types> _goodsTypes;
            private ObservableCollection<YunExpressOrders> _orders;

            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                ShopType = type;
                Source = datas;
                // Starts the load chain: LoadDatas runs in the background and GetOrdersWayCallback
                // decides what happens next.
                ThreadProxy.Execute(LoadDatas, datas, GetOrdersWayCallback);
            }

            private void LoadDatas(ReadOnlyCollection<LogisticsOrder2> datas)
            {
                // IsWaiting and WaitMessage raise PropertyChanged for the busy indicator. The
                // finally block clears them even when loading throws.
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                try
                {
                    if (Helper.ValidationLogin())
                    {
                        var list = new List<YunExpressOrders>();
                        foreach (var o in datas)
                        {
                            var yunEorderModel = new YunExpressOrders(o, ShopType);
                            // The first read of Countrys makes the API call, here on the worker
                            // thread. Each order's receiver country code is looked up in that
                            // list.
                            yunEorderModel.CountryCode =
                                Countrys.Where(p => p.CountryCode == o.Receiver.Country.Code).Select(s => s).FirstOrDefault();
                            if (yunEorderModel.CountryCode == null)
                            {
                                // When the code is not in the carrier's list, a Country is built
                                // from the order's own receiver data. MatchCountry later finds
                                // such entries through Countrys.Contains and asks the user to map
                                // them.
                                var ds = new Country();
                                ds.CName = o.Receiver.Country.NameCN;
                                ds.EName = o.Receiver.Country.NameEN;
                                ds.CountryCode = o.Receiver.Country.Code;
                                yunEorderModel.CountryCode = ds;
                            }
                            // The goods type defaults to the entry with ID 1. The null-conditional
                            // keeps this null when GoodsTypes is null.
                            yunEorderModel.SensitiveTypeId = GoodsTypes?.Where(p => p.ID == 1).Select(s => s).FirstOrDefault();
                            list.Add(yunEorderModel);
                        }
                        // The whole collection is replaced at once, so bindings get a single
                        // Orders change notification.
                        Orders = new ObservableCollection<YunExpressOrders>(list);
                    }
                    else
                    {
                        // The message "False" marks a plain failed login. GetOrdersWayCallback
                        // uses it to tell this case apart from other UnlicensedException messages.
                        throw new UnlicensedException("False");
                    }
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            private void GetOrdersWayCallback(ThreadProxyCallbackResult obj)
            { 
                // Three error paths. An UnlicensedException with another message offers a new
                // login and reloads on success. "False" closes the window. Any other error shows
                // its message and leaves the window open. Only a clean load goes on to fetch
                // channels.
                if (obj.HasError)
                {
                    if (obj.Error is UnlicensedException && obj.Error.Message!= "False")
                    {
                        if (MessageBoxHelper.ConfirmYesNo("用户编号或授权码错误，是否重新输入？"))
                        {
                            var result = new LoginWindow().ShowDialog();
                            if (result.HasValue && result.Value)
                            {
                                ThreadProxy.Execute(LoadDatas, Source, GetOrdersWayCallback);
                            }
                            else
                            {
                                // IsOpen guards the assignment, because WPF throws when
                                // DialogResult is set on a window that is not showing as a dialog.
                                if (_owner.IsOpen())
                                {
                                    _owner.DialogResult = false;
                                }
                            }
                        }
                        else
                        {
                            if (_owner.IsOpen())
                            {
                                _owner.DialogResult = false;
                            }
                        }
                    }
                    else if (obj.Error is UnlicensedException && obj.Error.Message == "False")
                    {
                        if (_owner.IsOpen())
                        {
                            _owner.DialogResult = false;
                        }
                    }
                    else
                    {
                        if (obj.Error.Message.Contains("未经授权"))
                        {
                            // An error whose message contains the unauthorized marker text gets an
                            // extra line telling the user to fix the account and reopen the
                            // window.
                            MessageBoxHelper.ShowDialogMessage(obj.Error.Message + "\r\n授权账号错误,请修改重新进入界面.");
                        }
                        else
                        {
                            MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                        }
                        return;
                    }
                    return;
                }
                // Second step of the load chain: fetch the shipping channels now that Orders
                // exists.
                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
            }

            private void owner_Loaded(object sender, RoutedEventArgs e)
            {
                // Starts the same channel load as the success path of GetOrdersWayCallback.
                ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
            }

            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    // On a licence error, LogisticsClientHelper.Save runs for this carrier and the
                    // fetch is tried again. Answering No just leaves the window as it is.
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("授权码无效，是否重新输入授权码？"))
                        {
                            LogisticsClientHelper.Save(LogisticsCompany.YunExpress);
                            ThreadProxy.Execute(GetLogisticsWays, GetLogisticsWayCallback);
                        }
                        return;
                    }
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                }
                else
                {
                    var ways = (Channels[]) obj.Result;
                    // GetLogisticsWays returns null when the login check fails or when at most one
                    // channel came back; either case closes the window with false.
                    if (ways == null)
                    {
                        _owner.DialogResult = false;
                        return;
                    }
                    // Channels must be set before MappingWays runs, because MappingWays looks up
                    // each order's method in Channelss.
                    Channelss = new ReadOnlyCollection<Channels>(ways);
                    MatchCountry(false);
                    MappingWays();
                }
            }

            /// <summary>
            /// Sends the distinct old shipping-way names of the source orders and the full names of
            /// all channels to LogisticsHelper.Mapping. Its result is indexed by an order's old way
            /// name to get a channel full name, and the matching Channels object becomes that
            /// order's ShippingMethodCode. Two orders with the same old way name add one entry to
            /// the list but are both assigned.
            /// </summary>
            public void MappingWays()
            {
                //按名称查找对应物流方式
                var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.YunExpress, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channelss.Select(c => c.FullName).ToArray(),true);
                //遍历订单对应物流方式
                if (result != null)
                {
                    foreach (var order in Orders)
                    {
                        order.ShippingMethodCode = Channelss.First(p => p.FullName == result[order.Source.OldLogistics.ShippingWay]);
                    }
                }
            }

            /// <summary>
            /// Gathers the orders whose CountryCode is not in the carrier's Countrys list and adds
            /// one mapping row per order, keyed by the Chinese country name. The list is passed by
            /// ref to the CountryMapping dialog. On OK, each such order gets the carrier country
            /// whose Chinese name equals the chosen target.
            /// </summary>
            public void MatchCountry(bool isManual)
            {
                var mappings = new List<YunExpressCountryMapping>();
                var cs = new List<YunExpressOrders>();
                foreach (var order in Orders)
                {
                    if (Countrys.Contains(order.CountryCode)) continue;
                    cs.Add(order);
                    mappings.Add(new YunExpressCountryMapping(order.CountryCode.CName));
                } 
                if (mappings.Count > 0)
                {
                    var result = new CountryMapping(ref mappings) { Owner = _owner }.ShowDialog();
                    if (result == true)
                    {
                        foreach (var order in cs)
                        {
                            // When several orders share a Chinese name there are several rows for
                            // it; FirstOrDefault uses the first row's target for all of them.
                            var dd = mappings.FirstOrDefault(i => i.Source == order.CountryCode.CName).Target;
                            order.CountryCode = Countrys.FirstOrDefault(i => i.CName == dd.CName);
                        }
                    }
                }
                else
                {
                    if (isManual)
                    {
                        // Reached only when every order already matched; automatic calls (isManual
                        // false) stay silent.
                        MessageBoxHelper.ShowMessage("国家全部匹配成功，无需手动对应。");
                    }
                }
            }

            /// <summary>
            /// Runs on a worker thread. It returns the channel array only when the login is valid
            /// and more than one channel came back; otherwise it returns null, which the callback
            /// treats as a reason to close.
            /// </summary>
            private Channels[] GetLogisticsWays()
            {
                IsWaiting = true;
                WaitMessage = Lang.LoadingShippingWays;
                try
                {
                    if (Helper.ValidationLogin())
                    {
                        var channelsArray = Channels.GetChannelsByXml(GetCusIdAndToken());
                        if (channelsArray.Length > 1)
                        {
                            return channelsArray;
                        }
                    }
                    return null;
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            /// <summary>
            /// Returns a two-item array: the customer ID, and a Basic authorization value built
            /// from the Base64 of the ID and token joined by "&amp;". With parts "a" and "b",
            /// "a&amp;b" becomes "YSZi", giving "Basic YSZi". The bytes come from Encoding.Default,
            /// the system code page on .NET Framework.
            /// </summary>
            private string[] GetCusIdAndToken()
            {
                var cit = new CusIdAndToken();
                var cusIdToken = cit.CusIdToken;
                var stringToEncode = cusIdToken[0] + "&" + cusIdToken[1];
                string str= Convert.ToBase64String(Encoding.Default.GetBytes(stringToEncode));
                var authorization = "Basic " + str;
                var cus_id = cusIdToken[0];
                return new[] {cus_id, authorization};
            }

            /// <summary>
            /// 国家列表
            /// </summary>
            public List<Country> Countrys
            {
                // Loaded once, on whichever thread reads it first, and then served from the cached
                // field.
                get
                {
                    if (_countrys == null)
                    {
                        var str = GetCusIdAndToken();
                        _countrys = Country.GetCountrysByJson(str);
                    }
                    return _countrys;
                }
            }

            /// <summary>
            /// Explicit accessors store handlers in the NonSerialized _propertyChanged field.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// Raises PropertyChanged only when at least one handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public bool IsWaiting
            {
                get { return _isWaiting; }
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

            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>
            /// Filled only by GetLogisticsWayCallback; MappingWays needs it to be non-null.
            /// </summary>
            public ReadOnlyCollection<Channels> Channelss
            {
                get { return _channels; }
                set
                {
                    if (_channels != value)
                    {
                        _channels = value;
                        OnPropertyChanged("Channelss");
                    }
                }
            }

            /// <summary>
            /// These option lists hold the static lists from YunExpressOrders, taken on first read;
            /// the two classes share the same list objects.
            /// </summary>
            public List<Types> ApplicationTypes
            {
                get
                {
                    if (_applicationType == null)
                    {
                        _applicationType = YunExpressOrders.ApplicationTypes;
                    }
                    return _applicationType;
                }
            }

            public List<Types> IsReturns
            {
                get
                {
                    if (_isReturn == null)
                    {
                        _isReturn = YunExpressOrders.IsReturns;
                    }
                    return _isReturn;
                }
            }

            public List<Types> InsuranceTypes
            {
                get
                {
                    if (_insuranceType == null)
                    {
                        _insuranceType = YunExpressOrders.InsuranceTypes;
                    }
                    return _insuranceType;
                }
            }

            public List<Types> TariffPrepays
            {
                get
                {
                    if (_tariffPrepays == null)
                    {
                        _tariffPrepays =YunExpressOrders.TariffPrepays;
                    }
                    return _tariffPrepays;
                }
            }

            public List<Types> OrderExtras
            {
                get
                {
                    if (_orderExtras == null)
                    {
                        _orderExtras = YunExpressOrders.OrderExtras;
                    }
                    return _orderExtras;
                }
            }

            /// <summary>
            /// Unlike the static option lists, goods types come from an API call made with the
            /// account credentials on first read.
            /// </summary>
            public List<Types> GoodsTypes
            {
                get
                {
                    if (_goodsTypes == null)
                    {
                        var str = GetCusIdAndToken();
                        _goodsTypes = Types.GetGoodsTypesByJson(str);
                    }
                    return _goodsTypes;
                }
            }

            public ShopType ShopType { get; private set; }

            /// <summary>
            /// The original orders. Kept so LoadDatas can run again after a new login, and so
            /// MappingWays can read each order's old shipping way.
            /// </summary>
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            public ObservableCollection<YunExpressOrders> Orders
            {
                get { return _orders; }
                set
                {
                    if (_orders != value)
                    {
                        _orders = value;
                        OnPropertyChanged("Orders");
                    }
                }
            }

            /// <summary>
            /// Null until GetAddress runs. Submit paths call GetAddress first, and GetOrderData
            /// reads this property for the shipper block.
            /// </summary>
            public SendAddressInfo Address { get; private set; }

            /// <summary>
            /// Reads the current shop's default sender. A new SendAddressInfo is always created, so
            /// Address is never null after this call. When no default exists its fields stay unset.
            /// SendAddress joins province, city and street with no separator.
            /// </summary>
            public void GetAddress()
            {
                var a = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
                Address = new SendAddressInfo();
                if (a != null)
                {
                    Address.SendCity = a.City;
                    Address.SendAddress = a.Province + a.City + a.Address;
                    Address.SendContact = a.Name;
                    Address.SendCountry = a.Country;
                    Address.SendPostCode = a.Zip;
                    Address.SendProvince = a.Province;
                    Address.SendTel = a.Tel;
                    Address.SendMobile = a.Mobile;
                }
            }

            /// <summary>
            /// Wraps one submission in the busy flag. The batch overload calls this once for each
            /// order.
            /// </summary>
            public bool Submit(YunExpressOrders order)
            {
                IsWaiting = true;
                var result= submit(order);
                IsWaiting = false;
                return result;
            }

            /// <summary>
            /// Returns true when the order was already sent or the API accepted it; in every other
            /// case it returns false. Orders with validation text in Error are never posted and get
            /// a message asking for the required fields.
            /// </summary>
            private bool submit(YunExpressOrders order)
            {
                if (!order.IsSubmitted)
                {
                    if (string.IsNullOrWhiteSpace(order.Error))
                    {
                        try
                        {
                            // Credentials are built before the login check, and the second item
                            // (the Authorization value) is sent as a header.
                            var  cus_id_Token = GetCusIdAndToken();
                            if (Helper.ValidationLogin())
                            {
                                string result = null;
                                var JSONstr =  GetOrderData(order, Address);
                              
                                try
                                {
                                    // UploadData throws WebException for error status codes; a
                                    // message containing "401" gets the verification-code prompt,
                                    // and any other failure gets the network message.
                                    using (WebClient wc = new WebClient())
                                    {
                                        wc.Headers.Add("version", "1.0");
                                        wc.Headers.Add("Authorization", cus_id_Token[1]);
                                        wc.Headers.Add("Content-Type", " application/json;charset=UTF-8");
                                        result = Encoding.UTF8.GetString(wc.UploadData(Helper.GetSubUri() + @"api/WayBill/CreateOrder", "POST",
                                                 Encoding.UTF8.GetBytes(JSONstr)));
                                   }
                                  
                               }
                                catch (Exception ex)
                                {
                                    if (ex.Message.Contains("401"))
                                    {
                                        MessageBoxHelper.ShowMessage("验证码输入错误,请重新输入后再试！");
                                    }
                                    else
                                    {
                                        MessageBoxHelper.ShowDialogMessage("服务链接失败，请检查网络是否正常或联系云途物流！");
                                    }
                                }

                            
                                // result stays null when the request failed, and the method then
                                // falls through to return false.
                                if (result != null)
                                {

                                    var JSONobj = JObject.Parse(result); 
                                    var code = JSONobj["Code"].Value<string>();
                                    // "0000" is the success code. The first Item supplies
                                    // TrackType and TrackingNumber, and WayBillNumber is used when
                                    // the tracking number is blank.
                                    if (code == "0000")
                                    {
                                        string trackType = JSONobj["Item"] [0]["TrackType"].Value<string>();//物流跟踪限制
                                        string logisticsCode = JSONobj["Item"][0]["TrackingNumber"].Value<string>();//物流跟踪号
                                        if (string.IsNullOrWhiteSpace(logisticsCode))
                                        {
                                            logisticsCode = JSONobj["Item"][0]["WayBillNumber"].Value<string>();//物流跟踪号
                                        }
                                        double estimatedSales = 0;
                                        double estimatedWeight = 0;
                                        foreach(var p in order.ContainProduct)
                                        {
                                            // Sums line totals. For example, one product with
                                            // count 3, price 4.5 and weight 0.2 gives sales 13.5
                                            // and weight 0.6.
                                            estimatedSales += p.Amount*p.Count;
                                            estimatedWeight += p.Weight *p.Count;
                                        }
                                        // TrackType "1" stores the tracking number using the
                                        // longer LogisticsResult2 constructor, "2" stores it and
                                        // tells the user a tracking number will follow, and any
                                        // other value stores no number. All three mark the order
                                        // as submitted.
                                        if (trackType == "1")
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(logisticsCode, order.ShippingMethodCode.FullName, estimatedSales, estimatedWeight, "", null, null, null);
                                            order.IsSubmitted = true;
                                        }
                                        else if (trackType == "2")
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(logisticsCode, order.ShippingMethodCode.FullName, estimatedSales, estimatedWeight);
                                            MessageBoxHelper.ShowMessage("等待后续更新跟踪号!");
                                            order.IsSubmitted = true;
                                        } 
                                        else
                                        {
                                            order.Source.NewLogistics = new LogisticsResult2(null, order.ShippingMethodCode.FullName, estimatedSales, estimatedWeight);
                                            order.IsSubmitted = true;
                                        }
                                        return true;
                                    }
                                    // For code "1001" the error text combines Message with the
                                    // first Item's Remark. Other codes show the code and Message
                                    // and keep the order unsubmitted.
                                    if (code=="1001")
                                    {
                                        order.ErrorMessage = "【" +JSONobj["Message"].Value<string>()+ "】" + JSONobj["Item"][0]["Remark"].Value<string>();
                                    }else
                                    {
                                        order.ErrorMessage = "【" + code + "】" + JSONobj["Message"].Value<string>();
                                        order.IsSubmitted = false;
                                    }
                                         
                                }
                              
                            }
                        }
                        catch (Exception exc)
                        {
                            // Any exception from parsing or building the request is shown as a
                            // message, and the method returns false.
                            MessageBoxHelper.ShowMessage(string.Format("提交失败,{0}", exc.Message));
                        }
                    }
                  else {
                        order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
                    }
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Builds the request body from anonymous objects that Json.NET serializes, so their
            /// property names become the JSON keys. The body is a JSON array holding a single order
            /// object.
            /// </summary>
            private string GetOrderData(YunExpressOrders order, SendAddressInfo Sender)
            {
                double estimatedWeight = 0;
                foreach (var p in order.ContainProduct)
                {
                    estimatedWeight += p.Weight * p.Count;
                }
                // Only the first two non-empty CRLF-separated lines are sent. For
                // "A\r\n\r\nB\r\nC", the parts are A, B and C; A and B are sent and C is dropped.
                var ie = order.ShippingAddress.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var Receiver = new
                {
                    CountryCode = order.CountryCode.CountryCode,
                    Contact = order.ShippingLastName,
                    Company = "",
                    ShippingCompan = order.ShippingCompan,
                    AddressLine1 = ie.Length > 0 ? ie.First() : string.Empty,
                    AddressLine2 = ie.Length > 1 ? ie[1] : string.Empty,
                    City = order.ShippingCity,
                    Province = order.ShippingState,
                    PostCode = order.ShippingZip,
                    Mobile = order.ShippingPhone
                };
                // The shipper block reads the Address property loaded by GetAddress, and its
                // country is always "CN".
                var Shipper = new { CountryCode = "CN", Contact = "", Company = Address.SendContact, AddressLine1 = Address.SendCompany, AddressLine2 = Address.SendAddress, City = Address.SendCity, Province = Address.SendProvince, PostCode = Address.SendPostCode, Mobile = Address.SendMobile };
                var dynamicOrder = new
                {
                    TrackingNumber =order.TrackingNumber,
                    TransactionNumber =order.TransactionNumber,
                    OrderNumber = order.OrderNumber,
                    ShippingMethodCode=order.ShippingMethodCode.Code,
                    TaxNumber = order.TaxNumber,
                    IossCode = order.IossCode,
                    ParcelQuantity = 1,
                    ShipmentType = 1,
                    ShipmentQuantity = 1,
                    Remark = "1",
                    EstimatedWeight = estimatedWeight.ToString("0.###"),
                    Receiver = Receiver,
                    Shipper = Shipper,
                    ApplicationType = order.ApplicationType.ID,
                    IsReturn = order.IsReturn.ID,
                    TariffPrepay = order.TariffPrepay.ID,
                    InsuranceType = order.InsuranceType.ID,
                    InsureAmount = order.InsureAmount,
                    ShippingCompan = order.ShippingCompan,
                    OrderExtra = new ArrayList(),
                    StorageCode = "QZS",
                    Parcels = new ArrayList()
                };
                // OrderExtra always gets exactly one entry. With no extra selected, both Code and
                // Name serialize as null.
                var ddd = new
                {
                    Code = order.OrderExtra?.Code,
                    Name = order.OrderExtra?.Name
                };
                dynamicOrder.OrderExtra.Add(ddd);
                foreach (var p in order.ContainProduct)
                {
                    // One parcel entry per product, holding the quantity, unit price, weight,
                    // names, SKU, remark and currency text.
                    var pal = new
                    {
                        ProductName = p.Name,
                        HSCode = "",
                        Quantity = p.Count,
                        UnitPrice = p.Amount,
                        Weight = p.Weight,
                        DeclarationCname = p.CnName,
                        Sku = p.Sku,
                        Remark = p.Remark,
                        Currency = p.Currency.ToString()
                    };
                    dynamicOrder.Parcels.Add(pal);
                }
                var outOrder = "[" + JsonConvert.SerializeObject(dynamicOrder) + "]";
                return outOrder;
            }

            /// <summary>
            /// Hands every order to Multitask, created with 5 and the array, and blocks in WaitAll.
            /// It returns true when any single Submit returned true, counting orders that were
            /// already sent. For results false, true, false it returns true; an empty array returns
            /// false.
            /// </summary>
            public bool Submit(YunExpressOrders[] orders)
            {
                bool result = false;
                List<bool> listbool = new List<bool>();
                IsWaiting = true;
                using (var multitask = new Multitask<YunExpressOrders, YunExpressOrders>(5, orders, order =>
                {
                    try
                    {
                        var submitted = Submit(order);
                        // The lock serializes the adds to the shared list from the delegate calls.
                        lock (listbool)
                        {
                            listbool.Add(submitted);
                        }
                    }
                    catch
                    {
                    }
                    return null;
                }))
                {
                    multitask.WaitAll();
                    if (listbool.Contains(true))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    IsWaiting = false;
                    return result;
                }
            }
        }
    }
}
