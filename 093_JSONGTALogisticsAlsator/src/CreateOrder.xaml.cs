/*
 * Lets the user turn a batch of shop orders into Alsator shipping orders, edit them in bulk and
 * submit them to the Alsator online service. The window wraps each incoming LogisticsOrder2 in an
 * AlsatorOrder and keeps them in the nested ViewModels, which is also its DataContext. When the
 * window loads, the view model fetches transport ways on a worker thread, hides those listed in a
 * settings file, and maps each order's old shipping way to a channel. Submission checks login and
 * the sender address first, sends the orders in the background, then offers to drop submitted
 * rows. The dialog closes with true once no rows remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Alsator.Properties;
using JSON.GTA.Logistics.Alsator.Service;
using JSON.GTA.Utilities;
using Newtonsoft.Json;

namespace JSON.GTA.Logistics.Alsator
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The same instance is the DataContext, so the handlers below change its Orders and option
        /// values and rely on bindings to refresh the grid.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        { 
            this.InitializeComponent();
            // The ViewModels constructor subscribes to this window's Loaded event, so loading the
            // channels starts only after the window is shown.
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        #region WPF窗体操作逻辑

        /// <summary>
        /// Hides Window.ShowDialog and returns true only when DialogResult was set to true, which
        /// happens when the last remaining order is removed. Off the UI thread it re-invokes itself
        /// through the Dispatcher, so the second call takes the first branch.
        /// </summary>
        public new static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2>datas,ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog),
                datas, type);
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in a fixed order: login, then the sender address (which may open the
            // sender setter), then the user's confirmation. Any refusal stops before anything is
            // sent.
            if (!Helper.ValidationLogin())
            {
                return;
            }
            if (!GetAddress())
            {
                return;
            }
            if (!MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                return;
            }
            Button button = (Button)sender;
            // Each row's submit button carries its AlsatorOrder in Tag.
            AlsatorOrder order = (AlsatorOrder)button.Tag;
            // Submit runs on a ThreadProxy worker, and DefaultCallback receives its bool result.
            ThreadProxy.Execute<AlsatorOrder, bool>(_viewModels.Submit, order, DefaultCallback);
        }

        /// <summary>
        /// Result is the bool from either Submit overload: true when at least one order was
        /// accepted.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            if (!MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                return;
            }
            // ToArray takes a snapshot of the matches first, because removing items from the
            // ObservableCollection while the Where query still enumerates it would throw.
            foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
            {
                _viewModels.Orders.Remove(order);
            }
            // An empty list sets DialogResult, which closes the dialog and makes the static
            // ShowDialog return true.
            if(_viewModels.Orders.Count==0)
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Opens the sender setter modally and then validates again. Because GetAddress calls back
        /// into this method, the user is asked again until the address is valid or they decline.
        /// </summary>
        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        /// <summary>
        /// Rebuilds Address from the shop's default sender each time and returns true when its
        /// Error is blank. Otherwise a yes/no prompt leads to ConfigAddress, and a no returns
        /// false, which cancels the submit.
        /// </summary>
        private bool GetAddress()
        {
            _viewModels.GetAddress();
            string error = _viewModels.Address.Error;
            if(string.IsNullOrWhiteSpace(error))
            {
                return true;
            }
            return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this) && ConfigAddress();
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if(!MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                return;
            }
            AlsatorOrder order = (AlsatorOrder)((Button)sender).Tag;
            // reset is defined on AlsatorOrder; this handler only confirms and picks the row's
            // order from the button's Tag.
            order.reset();
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                return;
            }
            AlsatorOrder order = (AlsatorOrder)((Button)sender).Tag;
            // Removing the last row closes the dialog with true, the same as after submitting.
            _viewModels.Orders.Remove(order);
            if (_viewModels.Orders.Count == 0)
            {
                this.DialogResult = true;
            }
        }

        private void CargoCodes_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            // The menu item's Tag must equal the Value of one entry in CargoCodes. First throws
            // InvalidOperationException when none matches. Every order then receives that same
            // list entry.
            string tag = menuItem.Tag as string;
            foreach(var order in _viewModels.Orders)
            {
                order.CargoCode = (from p in _viewModels.CargoCodes where p.Value == tag select p).Select(s => s).First();
            }
        }

        private void IsInsured_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            string tag = menuItem.Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                // Uses the same Tag matching as the cargo code menu, but against the insured
                // options (Y or N).
                order.Insured = (from p in _viewModels.IsInsured where p.Value == tag select p).Select(s => s).First();
            }
        }

        private void GoodsCargoCodes_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            string tag = menuItem.Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                // Uses the same Tag matching, against the goods category list.
                order.GodosCateGory = (from p in _viewModels.GoodsCargoCodes where p.Value == tag select p).Select(s => s).First();
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Opens the login window so the account can be changed. The channel list is not
            // reloaded here.
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Runs the channel mapping again, overwriting any transport way the user picked by
            // hand.
            _viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                return;
            }
            foreach(var order in _viewModels.Orders)
            {
                // Resets every order with no per-row confirmation, only the one confirmation
                // above.
                order.reset();
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (!Helper.ValidationLogin())
            {
                return;
            }
            if (!GetAddress())
            {
                return;
            }
            if (!MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                return;
            }
            // Submits a snapshot array of all orders, including ones already submitted; submit
            // skips those. The batch result goes to the same callback as a single submit.
            ThreadProxy.Execute<AlsatorOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is not set, so the static ShowDialog returns false.
            this.Close();
        }

        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Starts at 0 and is passed by ref. If the dialog is confirmed, the entered weight
            // overwrites the weight of every product in every order.
            double value = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (OrderProduct product in order.ContainProduct)
                    {
                        product.Weight = value;
                    }
                }
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // A Tag of "Replace" sets one literal name on every product. Any other Tag opens
            // FindAndReplace and rewrites each existing name through its Executed.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.Name = value;
                        }
                    }
                }
            }
            else
            {
                FindAndReplace findAndReplace = new FindAndReplace();
                findAndReplace.Owner = this;
                if (findAndReplace.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            // Executed receives each product's current name and returns the text
                            // that replaces it.
                            product.Name = findAndReplace.Executed(product.Name);
                        }
                    }
                }
            }
        }

        private void DeclareHsCode_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same Replace-or-find pattern as the English name, applied to each product's
            // CustomsNo.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.CustomsNo = value;
                        }
                    }
                }
            }
            else
            {
                FindAndReplace findAndReplace = new FindAndReplace();
                findAndReplace.Owner = this;
                if (findAndReplace.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.CustomsNo = findAndReplace.Executed(product.CustomsNo);
                        }
                    }
                }
            }
        }

        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same Replace-or-find pattern, applied to each product's CnName.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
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
                FindAndReplace findAndReplace = new FindAndReplace();
                findAndReplace.Owner = this;
                if (findAndReplace.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            product.CnName = findAndReplace.Executed(product.CnName);
                        }
                    }
                }
            }
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the operation ("Add", "Subtract", "Multiply", "Divide" or "Replace").
            // Converter turns it into the localized word shown in the dialog title.
            string type = ((MenuItem)e.OriginalSource).Tag as string;
            int value = 0;
            var title = string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type));
            if (InputDialog.ShowInputDialog(title, ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (OrderProduct product in order.ContainProduct)
                    {
                        // Uses the int overload of Calc. A result below 1 is raised to 1, so a
                        // count of 3 with Subtract 5 gives -2 and is stored as 1.
                        var count = Calc(product.Count, value, type);
                        if (count < 1)
                        {
                            product.Count = 1;
                        }
                        else
                        { 
                            product.Count = count;
                        }
                    }
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            string type = ((MenuItem)e.OriginalSource).Tag as string;
            double value = 0;
            var title = string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type));
            if (InputDialog.ShowInputDialog(title, ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (OrderProduct product in order.ContainProduct)
                    {
                        // Uses the double overload, rounded to 2 places. For example, an amount of
                        // 10 with Multiply 1.5 becomes 15. No lower bound is applied, unlike the
                        // piece count.
                        product.Amount = Calc(product.Amount, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the operation named by type to an integer. Division truncates, so 7 with Divide
        /// 2 gives 3. A zero divisor throws DivideByZeroException, which the catch turns into the
        /// unchanged source. An unknown type also returns the source.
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
        /// Applies the named operation and rounds the result to disits places (default 2). For
        /// example, 10 with Divide 3 gives 3.33. Replace returns value unrounded, and an unknown
        /// type returns the source unchanged.
        /// </summary>
        private double Calc(double source, double value, string type, int disits=2)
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
        /// Maps an operation tag to its localized title. An unknown tag gives null, which
        /// string.Format renders as empty in the dialog title.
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

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // The validity result is ignored here. It only matters when the same path runs before
            // a submit.
            ConfigAddress();
        }

        private void InvalidPhone_Click(object sender, RoutedEventArgs e)
        {
            foreach (var order in _viewModels.Orders)
            {
                // A telephone that is null, empty or at most 6 characters long is replaced by the
                // mobile number. For example, "12345" becomes the mobile, even if the mobile is
                // itself empty.
                if (string.IsNullOrEmpty(order.ConsigneeTelephone) || order.ConsigneeTelephone.Length <= 6)
                {
                    order.ConsigneeTelephone = order.ConsigneeMobile;
                }
            }
        }

        private void HiddenLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Offers every loaded channel, hidden ones included, so the user can change which are
            // hidden.
            var listWays = _viewModels.Channels.ToList();
            if (listWays.Count() > 0)
            {
                var warehousefilter=new WarehouseOrderFilterDialog(listWays,true,_viewModels.LogisticsService);
                warehousefilter.Owner = this;
                if (warehousefilter.ShowDialog() == true)
                {
                    // A confirmed dialog with nothing selected saves nothing and keeps the current
                    // hidden list.
                    var SelectedItems = warehousefilter.SelectedItems.ToList();
                    if (SelectedItems.Count > 0)
                    {
                        foreach (var way in listWays)
                        {
                            if (SelectedItems.Contains(way))
                            {
                                SelectedItems.Remove(way);
                            }
                            else
                            {
                                SelectedItems.Add(way);
                            }
                        }
                        // Saves the codes of channels whose code is not among the dialog's
                        // selected codes. With channels A, B and C and a selection of A and C,
                        // only B is stored as hidden.
                        _viewModels.SaveShipWayHidden(listWays.Where(s => !warehousefilter.SelectedItems.Select(a => a.code).ToList().Contains(s.code)).Select(d => d.code).ToList());
                        return;
                    }
                }
            }
            else
            {
                // Shown when no channels were loaded.
                MessageBoxHelper.ShowMessage("当前列表没有数据，请重新选择订单后进行此操作");
            }
            
        }

        #endregion

        #region 内部类型

        /// <summary>
        /// Holds the editable orders, the option lists for the combo boxes and menus, the loaded
        /// and visible channels, and the sender address. It raises PropertyChanged so the window's
        /// bindings follow changes.
        /// </summary>
        class ViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// Used to close the dialog with false when loading channels fails or is abandoned.
            /// </summary>
            private readonly CreateOrder _owner;
            /// <summary>
            /// Codes of the hidden channels, one per line of the settings file. It is null until a
            /// file is read or saved.
            /// </summary>
            string[] logisticsService;

            /// <summary>
            /// Keeps the input order, one AlsatorOrder per LogisticsOrder2. Source keeps the
            /// originals, which MappingWays reads for their old shipping ways.
            /// </summary>
            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                this.Type = type;
                this.Source = datas;
                var list = new List<AlsatorOrder>();
                foreach (var data in datas)
                {
                    list.Add(new AlsatorOrder(data));
                }
                this.Orders = new ObservableCollection<AlsatorOrder>(list);
                owner.Loaded += owner_Loaded;
            }

            /// <summary>
            /// Runs on a ThreadProxy worker. It needs a valid login and exactly one non-blank
            /// stored authorization string, and returns null otherwise, which the callback treats
            /// as a reason to close. A response without success becomes an UnlicensedException
            /// carrying the service's error text. The finally block clears the waiting state even
            /// when an exception is thrown.
            /// </summary>
            private Service.transportWay[] GetLogisticsWays()
            {
                this.IsWaiting = true;
                this.WaitMessage = Lang.LoadingShippingWays;
                try
                {
                    if (Helper.ValidationLogin())
                    {
                        var authorization = LogisticsClientHelper.Read(LogisticsCompany.Alsator);
                        if (authorization != null && authorization.Length == 1 && !string.IsNullOrWhiteSpace(authorization[0]))
                        {
                            Service.getTransportWayListResponse response = Helper.Create().getTransportWayList(authorization[0]);
                            if (response.success)
                            {
                                return response.transportWays;
                            }
                            throw new UnlicensedException(response.error.errorInfo);
                        }
                    }
                    return null;
                }
                finally
                {
                    this.IsWaiting = false;
                    this.WaitMessage = string.Empty;
                }
            }

            /// <summary>
            /// Leaves every member unset, including the owner and Orders.
            /// </summary>
            public ViewModels() { }

            void owner_Loaded(object sender, RoutedEventArgs e)
            {
                // Loads channels in the background once the window is shown, so the first paint is
                // not blocked.
                ThreadProxy.Execute<Service.transportWay[]>(GetLogisticsWays, GetLogisticsWayCallback);
            }

            void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                // For UnlicensedException, a yes lets the user save a new authorization and
                // retries with this same callback, so the prompt repeats until the code is
                // accepted or the user declines. A no closes the dialog with false.
                if (obj.HasError)
                {
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("授权码无效，是否重新输入授权码？", null))
                        {
                            LogisticsClientHelper.Save(LogisticsCompany.Alsator);
                            ThreadProxy.Execute<Service.transportWay[]>(GetLogisticsWays, GetLogisticsWayCallback);
                        }
                        else
                        {
                            if (_owner.IsOpen())
                            {
                                _owner.DialogResult = false;
                            }
                        }
                    }
                    else
                    {
                        // Any other error is shown and closes the dialog, if it is still open.
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                        if (_owner.IsOpen())
                        {
                            _owner.DialogResult = false;
                        }
                    }
                }
                else
                {
                    transportWay[] waysection = (transportWay[])obj.Result;
                    // A null result means login or authorization was missing in GetLogisticsWays.
                    if (waysection == null)
                    {
                        if (_owner.IsOpen())
                        {
                            _owner.DialogResult = false;
                        }
                    }
                    else
                    {
                        // The order matters: Channels must be set before GetShipWayHidden filters
                        // it, and ShowChannels must be set before MappingWays reads it.
                        this.Channels = new ReadOnlyCollection<transportWay>(waysection);
                        GetShipWayHidden();
                        MappingWays();
                    }
                }
            }

            public string[] LogisticsService
            {
                get { return logisticsService; }
                set 
                {
                    // Compares by reference, so assigning a new array with the same codes still
                    // raises the notification.
                    if (logisticsService != value)
                    {
                        logisticsService = value;
                        this.OnPropertyChanged("LogisticsService");
                    }
                }
            }

            #region INotifyPropertyChanged

            /// <summary>
            /// The handler is kept in an explicit field with custom add and remove accessors;
            /// NonSerialized keeps it out of any serialization.
            /// </summary>
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            bool _isWaiting;
            /// <summary>
            /// Bound by the window to show a busy indicator. GetLogisticsWays and both Submit
            /// overloads set it from worker threads.
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if(_isWaiting!=value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            string _waitMessage;
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if(_waitMessage!=value)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            List<CargoCode> _isInsured;
            /// <summary>
            /// Built once on first access. The codes Y and N are what the insured menu items must
            /// carry in their Tag and what the request sends as insured.
            /// </summary>
            public List<CargoCode> IsInsured
            {
                get
                {
                    if (_isInsured == null)
                    {
                        List<CargoCode> list = new List<CargoCode>();
                        list.Add(new CargoCode("投保", "Y"));
                        list.Add(new CargoCode("不投保", "N"));
                        _isInsured = list;
                    }
                    return _isInsured;
                }
            }

            /// <summary>
            /// Reads the hidden channel codes from the settings file, one per line in UTF-8. Any
            /// read error is swallowed. The finally block always applies the filter, and a null
            /// list shows all channels.
            /// </summary>
            private void GetShipWayHidden()
            {
                try
                {
                    if (System.IO.File.Exists(FilePath()))
                    {
                        LogisticsService = System.IO.File.ReadAllLines(FilePath(), System.Text.Encoding.UTF8);
                    }
                }
                catch
                {
                }
                finally
                {
                    this.SetShowChannel(logisticsService);
                }
            }

            #region 物品类型

            List<CargoCode> _goodsCargoCodes;
            /// <summary>
            /// Built once on first access; each Value (G, D, S, R, O) is what goes into the
            /// request's goodsCategory.
            /// </summary>
            public List<CargoCode> GoodsCargoCodes
            {
                get
                {
                    if (_goodsCargoCodes == null)
                    {
                        List<CargoCode> list = new List<CargoCode>();
                        list.Add(new CargoCode("礼物", "G"));
                        list.Add(new CargoCode("文件", "D"));
                        list.Add(new CargoCode("商业样本", "S"));
                        list.Add(new CargoCode("回货品", "R"));
                        list.Add(new CargoCode("其它", "O"));
                        _goodsCargoCodes = list;
                    }
                    return _goodsCargoCodes;
                }
            }
            #endregion

            #region 预付增值税

            List<CargoCode> _prePaymentOfVats;
            public List<CargoCode> PrePaymentOfVats
            {
                get
                {
                    if (_prePaymentOfVats == null)
                    {
                        // Cached from AlsatorOrder's static list the first time it is read.
                        _prePaymentOfVats = AlsatorOrder.PrePaymentOfVats;
                    }
                    return _prePaymentOfVats;
                }
            }
            #endregion

            #region 货物类型
            List<CargoCode> _cargoCodes;
            /// <summary>
            /// Built once; the values W and D are sent as the request's cargoCode and matched
            /// against menu Tags.
            /// </summary>
            public List<CargoCode> CargoCodes
            {
                get
                {
                    if (_cargoCodes == null)
                    {
                        List<CargoCode> list = new List<CargoCode>();
                        list.Add(new CargoCode("包裹", "W"));
                        list.Add(new CargoCode("文件", "D"));
                        _cargoCodes = list;
                    }
                    return _cargoCodes;
                }
            }
            #endregion

            #region 国家列表
            IList<Country2> _countrys;
            public IList<Country2> Countrys
            {
                get
                {
                    if (_countrys == null)
                    {
                        // Taken from Country2Collection.Current on first access and cached.
                        _countrys = Country2Collection.Current;
                    }
                    return _countrys;
                }
            }
            #endregion

            public ObservableCollection<AlsatorOrder> Orders { get; private set; }

            public ShopType Type { get; private set; }

            /// <summary>
            /// Replaced by GetAddress before each submit, and submit reads its Error and shipper
            /// fields.
            /// </summary>
            public SendAddressInfo Address { get; private set; }

            /// <summary>
            /// Always assigns a new SendAddressInfo. Without a default sender for the current shop
            /// it stays unfilled, and its Error is what the window checks. SendAddress joins
            /// province, city and street with no separator. SendCompany is never filled here.
            /// </summary>
            public void GetAddress()
            {
                Addresser addresser = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
                Address = new SendAddressInfo();
                if (addresser != null)
                {
                    Address.SendCity = addresser.City;
                    Address.SendAddress = addresser.Province + addresser.City + addresser.Address;
                    Address.SendContact = addresser.Name;
                    Address.SendCountry = addresser.Country;
                    Address.SendPostCode = addresser.Zip;
                    Address.SendProvince = addresser.Province;
                    Address.SendTel = addresser.Tel;
                    Address.SendMobile = addresser.Mobile;
                }
            }

            ReadOnlyCollection<transportWay> _channels;
            /// <summary>
            /// Holds all transport ways returned by the service, hidden ones included; ShowChannels
            /// is the filtered view.
            /// </summary>
            public ReadOnlyCollection<transportWay> Channels
            {
                get { return _channels; }
                set
                {
                    if (_channels != value)
                    {
                        _channels = value;
                        this.OnPropertyChanged("Channels");
                    }
                }
            }

            public ShopType ShopType { get; private set; }

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            /// <summary>
            /// Passes the distinct old shipping ways of the source orders and the names of the
            /// visible channels to LogisticsHelper.Mapping, whose result maps an old way to a
            /// channel name. Each order then gets the first channel in Channels with that name. The
            /// dictionary indexer throws KeyNotFoundException if an order's old way has no entry,
            /// and First throws when no channel carries the name.
            /// </summary>
            internal void MappingWays()
            {
                Dictionary<string, string> result = new LogisticsHelper().Mapping(
                    ShopType,
                    LogisticsCompany.Alsator,
                    this.Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(),
                    this.ShowChannels.Select(c => c.name).ToArray(), true);
                if (result != null)
                {
                    foreach (var order in this.Orders)
                    {
                        order.TransportWayCode = this.Channels.Where(p => p.name == result[order.Source.OldLogistics.ShippingWay]).First();
                    }
                }
            }

            /// <summary>
            /// Wraps one submit in the waiting state; the call runs on the ThreadProxy worker.
            /// </summary>
            public bool Submit(AlsatorOrder order)
            {
                this.IsWaiting = true;
                bool success = submit(order);
                this.IsWaiting = false;
                return success;
            }

            /// <summary>
            /// Returns true only when the service accepts the order. An order that is already
            /// submitted, or missing a single non-blank authorization, returns false unchanged. An
            /// order that fails validation gets an error message instead of being sent.
            /// </summary>
            private bool submit(AlsatorOrder order)
            {
                var authorization = LogisticsClientHelper.Read(LogisticsCompany.Alsator);
                if (authorization != null && authorization.Length == 1 && !string.IsNullOrWhiteSpace(authorization[0]) && !order.IsSubmitted)
                {
                    string orderMessage = order.Error;
                    string senderMessage = Address.Error;
                    if (string.IsNullOrWhiteSpace(orderMessage) && string.IsNullOrWhiteSpace(senderMessage))
                    {
                        try
                        {
                            Service.createOrderRequest req = new Service.createOrderRequest();
                            Service.OrderOnlineServiceClient client = Helper.Create();
                            req.orderNo = order.OrderID;
                            req.trackingNo = order.TrackingNo;
                            // CargoCode, TransportWayCode, GodosCateGory and Insured are
                            // dereferenced directly, so each order needs all four set before this
                            // point.
                            req.cargoCode = order.CargoCode.Value;
                            req.transportWayCode = order.TransportWayCode.code;
                            req.goodsCategory = order.GodosCateGory.Value;
                            req.goodsDescription = order.GoodsDescription;
                            req.insured = order.Insured.Value;
                            // Each order is sent as one piece. The *Specified flags follow the
                            // XmlSerializer convention, so the value-type fields are actually
                            // written into the SOAP request.
                            req.pieces = 1;
                            req.piecesSpecified = true;
                            req.weightSpecified = true;
                            req.destinationCountryCode = order.GetDestinationCountryCode();
                            req.consigneeCompanyName = order.ConsigneeCompanyName;
                            req.consigneeName = order.ConsigneeName;
                            req.consigneeTelephone = order.ConsigneeTelephone;
                            req.consigneeMobile = order.ConsigneeMobile;
                            req.consigneePostcode = order.ConsigneePostcode;
                            req.consigneeStreetNo = order.Street;
                            req.street = order.Street;
                            req.city = order.City;
                            req.province = order.Province;
                            // Extra fields go as a JSON object with the keys rtaxNo and reMail,
                            // built from the order's RtaxNo and Remail.
                            req.additionalJson = JsonConvert.SerializeObject(new { rtaxNo = order.RtaxNo, reMail = order.Remail });
                            req.shipperAddress = Address.SendAddress;
                            req.shipperCompanyName = Address.SendCompany;
                            req.shipperName = Address.SendContact;
                            req.shipperPostcode = Address.SendPostCode;
                            req.shipperTelephone = Address.SendTel;
                            req.shipperMobile = Address.SendMobile;
                            req.shipperTaxNo = order.ShipperTaxNo;
                            // Sends null when no prepaid VAT option was chosen.
                            req.prePaymentOfVat = order.PrePaymentOfVat?.Value;
                            List<declareItem> items = new List<declareItem>();
                            declareItem it = null;
                            // Total weight is the sum of weight times count. For example, products
                            // of 0.5 × 2 and 1 × 1 give 2.0.
                            double weight = 0;
                            foreach (var product in order.ContainProduct)
                            {
                                it = new declareItem();
                                it.name = product.Name;
                                it.cnName = product.CnName;
                                it.pieces = product.Count;
                                it.piecesSpecified = true;
                                it.netWeight = product.Weight;
                                it.netWeightSpecified = true;
                                it.unitPrice = product.Amount;
                                it.unitPriceSpecified = true;
                                it.customsNo = product.CustomsNo;
                                it.productMemo = product.Remark;
                                items.Add(it);
                                // Each declared item carries its unit price and net weight, while
                                // the request weight is this running total.
                                weight += (product.Weight * product.Count);
                            }
                            req.declareItems = items.ToArray();
                            req.weight = (double)weight;
                            createOrderResponse response = client.createAndAuditOrder(authorization[0], req);
                            if (response.success)
                            {
                                // Recorded totals on success. For example, amounts 10 × 2 and 5 ×
                                // 1 give sendamount 25; sendweight repeats the weight sum above.
                                double sendamount = 0;
                                double sendweight = 0;
                                foreach (var product in order.ContainProduct)
                                {
                                    sendamount += (product.Amount * product.Count);
                                    sendweight += (product.Weight * product.Count);
                                }
                                // An empty tracking number is stored as null, while the service's
                                // order id is always kept as text.
                                if ((response.trackingNo != null) && (response.trackingNo!=""))
                                {
                                    order.Source.NewLogistics = new LogisticsResult2(response.trackingNo, order.TransportWayCode.name, sendamount, sendweight, response.id.ToString(), null,null,null);
                                }
                                else
                                {
                                    order.Source.NewLogistics = new LogisticsResult2(null, order.TransportWayCode.name, sendamount, sendweight, response.id.ToString(), null, null, null);
                                }
                                order.ErrorMessage = string.Empty;
                                // Setting IsSubmitted lets RemoveSubmit drop the row and stops a
                                // later batch from sending it again.
                                order.IsSubmitted = true;
                                return true;
                            }
                            else
                            { 
                                // The service's error text is kept on the order for display, and
                                // the order stays open for another attempt.
                                order.ErrorMessage = response.error.errorInfo;
                                order.IsSubmitted = false;
                            }
                        }
                        catch (Exception e)
                        {
                            // Transport or proxy exceptions become the row's error message, so one
                            // failing order does not stop a batch.
                            order.ErrorMessage = e.Message;
                        }
                    }
                    else
                    {
                        // Both messages are joined on separate lines. An order error alone becomes
                        // a generic required-fields message, and a sender error alone is shown as
                        // is.
                        bool has1 = !string.IsNullOrWhiteSpace(orderMessage);
                        bool has2 = !string.IsNullOrWhiteSpace(senderMessage);
                        if (has1 && has2)
                        {
                            order.ErrorMessage = string.Join(Environment.NewLine, orderMessage, senderMessage);
                        }
                        else if (has1)
                        {
                            order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
                        }
                        else if (has2)
                        {
                            order.ErrorMessage = senderMessage;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Submits each order in sequence on the calling worker thread, so later orders are
            /// still sent after a failure. The result is true if any order succeeded. For example,
            /// three orders where only the second is accepted return true.
            /// </summary>
            public bool Submit(AlsatorOrder[] orders)
            {
                bool success = false;
                this.IsWaiting = true;
                foreach (var order in orders)
                {
                    success = submit(order) ? true : success;
                }
                this.IsWaiting = false;
                return success;
            }
            /// <summary>
            /// Creates the settings directory if needed and returns the fixed file name inside it,
            /// so the hidden list is shared by every window of this kind.
            /// </summary>
            private string FilePath()
            {
                var directory = LogisticsHelper.SettingPath;
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                return Path.Combine(directory, "AlsatorWenShipWayHidden.txt");
            }

            /// <summary>
            /// Writes one code per line, then updates LogisticsService and recomputes ShowChannels
            /// so the change shows immediately.
            /// </summary>
            public void SaveShipWayHidden(List<string>listShipWayIds)
            {
                System.IO.File.WriteAllLines(FilePath(), listShipWayIds.ToArray());
                this.LogisticsService = listShipWayIds.ToArray();
                SetShowChannel(logisticsService);
            }

            /// <summary>
            /// 选择显示物流
            /// </summary>
            public ReadOnlyCollection<transportWay> ShowChannels
            {
                get { return showChanels; }
                set
                {
                    if (showChanels != value)
                    {
                        showChanels = value;
                        this.OnPropertyChanged("ShowChannels");
                    }
                }
            }

            /// <summary>
            /// Backing field for ShowChannels; it holds either Channels itself or a filtered copy.
            /// </summary>
            ReadOnlyCollection<transportWay> showChanels;

            /// <summary>
            /// With a non-empty list, shows the channels whose code is not listed: channels A, B
            /// and C with ids [B] show A and C. A null or empty list shows Channels itself.
            /// </summary>
            private void SetShowChannel(string[] ids)
            {
                if (ids != null && ids.Length > 0)
                {
                    this.ShowChannels = new ReadOnlyCollection<transportWay>(Channels.Where(s => !ids.Contains(s.code)).ToList());
                }
                else
                {
                    this.ShowChannels = Channels;
                }
            }
        }
        #endregion
    }
}
