/*
 * A modal WPF dialog for reviewing and editing a batch of logistics orders before they are
 * submitted. The static ShowDialog builds the window around a single ViewModel, and menu handlers
 * apply one value or arithmetic operation to every order or declared product line in its Items.
 * Submission either runs all pending orders on a BackgroundWorker (OK) or sends one row through
 * ThreadProxy (Submit). Both paths check the sender address first and finish by offering to remove
 * successful orders. Some handlers also persist choices through Helper.WriterFile or rewrite the
 * account configuration file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.FourPX
{
    public partial class LogisticsOrders : BaseWindow
    {
        #region Fields
        /// <summary>
        /// Created once in the constructor and used as the DataContext, so bindings and every
        /// handler share the same Items, Sender, Account and IsRunning state.
        /// </summary>
        private ViewModel _viewModel;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Private so the window is only opened through the static ShowDialog, which also handles
        /// thread marshalling.
        /// </summary>
        private LogisticsOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The same instance goes to the DataContext and the field, so edits made by handlers
            // show up in the bound list.
            this.DataContext = _viewModel = new ViewModel(datas, type);
        }
        #endregion Constructors

        #region Method

        #region Public
        /// <summary>
        /// 显示订单编辑器。
        /// </summary>
        /// <param name="datas">订单集合。</param>
        /// <param name="type">订单平台。</param>
        /// <returns>如果验证成功则为True，反之则为False。</returns>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Off the UI thread, the call re-enters ShowDialog through Dispatcher.Invoke, which
            // then takes the first branch. The result is true only when the window closed with
            // DialogResult true, which happens through a successful submission or an emptied list.
            // Cancel and a plain close give false.
            if (Application.Current.IsUIThread())
                return new LogisticsOrders(datas, type).ShowDialog() == true;
            else
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }
        #endregion Public

        #region UI Events
        /// <summary>
        /// Keeps only the last 20 characters of each order number. For example, a 25-character
        /// number loses its first 5 characters, and shorter numbers are left unchanged.
        /// </summary>
        private void UpdateOrderNO_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _viewModel.Items)
            {
                if (item.OrderNo.Length > 20)
                    item.OrderNo = item.OrderNo.Substring(item.OrderNo.Length - 20);
            }
        }
        private void BounceSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The clicked menu item's Tag must hold a boxed char, or the unboxing cast throws.
            char v = (char)((System.Windows.Controls.MenuItem)sender).Tag;
            foreach (var item in _viewModel.Items)
            {
                item.ReturnSign = v;
            }
        }
        private void HasBatterys_Click(object sender, RoutedEventArgs e)
        {
            var ctl = (System.Windows.Controls.MenuItem)sender;
            var value = (string)ctl.Tag;
            foreach (var item in _viewModel.Items)
            {
                // Matches the Tag string against the Value of each OrderInfo.HasBatterys entry.
                // When nothing matches, FirstOrDefault gives the type's default value.
                item.HasBattery = OrderInfo.HasBatterys.FirstOrDefault(s => s.Value == value);
            }
        }
        private void OrderNoTypes_Click(object sender, RoutedEventArgs e)
        {
            var ctl = (System.Windows.Controls.MenuItem)sender;
            var value = (string)ctl.Tag;
            foreach (var item in _viewModel.Items)
            {
                // Same lookup as the battery setting, but against OrderInfo.OrderNoTypes.
                item.OrderNoType = OrderInfo.OrderNoTypes.FirstOrDefault(s => s.Value == value);
            }
        }
        private void LogisticsSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The `as` cast gives null for a non-string Tag, so every ProductCode would then be
            // set to null.
            var pro = ((System.Windows.Controls.MenuItem)sender).Tag as string;
            foreach (var item in _viewModel.Items)
            {
                item.ProductCode = pro;
            }
        }
        private void InsurSetAs_Click(object sender, RoutedEventArgs e)
        {
            var val = ((System.Windows.Controls.MenuItem)sender).Tag as string;
            foreach (var item in _viewModel.Items)
            {
                item.InsurType = val;
            }
        }
        private void SetTradeNameCNForSkuCode_Click(object sender, RoutedEventArgs e)
        {
            // Calls Helper.WriterFile with "false", the counterpart of the "true" written by
            // SetTradeNameCNForTradeNameCN_Click, before copying each owner's SkuCode into the
            // Chinese name.
            Helper.WriterFile("false", false);
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    // Lines without an Owner keep their current name.
                    if (pro.Owner != null)
                        pro.Name = pro.Owner.SkuCode;
                }
             
            }
        }
        private void SetTradeNameCNForTradeNameCN_Click(object sender, RoutedEventArgs e)
        {
            // Writes "true" through Helper.WriterFile, then copies the owner's TradeNameCn into
            // each line's Name.
            Helper.WriterFile("true", false);
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    if (pro.Owner != null)
                        pro.Name = pro.Owner.TradeNameCn;
                }
            }
        }

        private void InsurValueSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Reads the Tag from e.OriginalSource, the menu item that raised the routed click,
            // rather than sender.
            var val = ((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as string;
            // "TotalPrice" sets each order's insured value to the sum of its lines' Total. For
            // example, lines of 3.5 and 6.5 give 10. Any other Tag asks for a number and applies
            // it through Calc.
            if (val == "TotalPrice")
                foreach (var item in _viewModel.Items)
                    item.InsurValue = Convert.ToDouble(item.DeclareInvoices.Sum(d => d.Total));
            else
            {
                double value = double.NaN;
                if (InputDialog.ShowInputDialog(lang.InsurValueSetAsTitle, ref value))
                    foreach (var item in _viewModel.Items)
                        item.InsurValue = Calc(item.InsurValue.HasValue ? item.InsurValue.Value : 0, value, val, 2);
            }
        }
        private void DeclareType_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's DataContext must be a DeclareType, or the cast throws.
            var value = (DeclareType)((System.Windows.Controls.MenuItem)e.OriginalSource).DataContext;
            foreach (var item in _viewModel.Items)
                item.DeclareType = value;
        }
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            // Weight has no operation choice: the entered value replaces CustomerWeight on every
            // order.
            if (InputDialog.ShowInputDialog(lang.WeightSetAsTitle, ref value))
                foreach (var item in _viewModel.Items)
                    item.CustomerWeight = value;
        }
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Tag must be non-null here because ToString is called directly. "Replace" asks for
            // one English name for all lines, and any other Tag opens the find-and-replace dialog.
            var tag = ((System.Windows.Controls.MenuItem)e.OriginalSource).Tag.ToString();
            if (tag == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(lang.DeclareNameSetAsTitle, ref value))
                    foreach (var item in _viewModel.Items)
                        foreach (var pro in item.DeclareInvoices)
                            pro.EName = value;
            }
            else
            {
                // A fresh FindAndReplace dialog is created per click and owned by this window. Its
                // Executed transform is applied to every line's EName only when the dialog returns
                // true.
                var dialog = new FindAndReplace();
                dialog.Owner = this;
                if (dialog.ShowDialog() == true)
                    foreach (var item in _viewModel.Items)
                        foreach (var pro in item.DeclareInvoices)
                            pro.EName = dialog.Executed(pro.EName);
                dialog = null;
            }
        }
        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            var mnu = (System.Windows.Controls.MenuItem)e.OriginalSource;
            // Menu items without a Tag do nothing here.
            if (mnu.Tag != null)
            {
                if (mnu.Tag.ToString() == "Replace")
                {
                    var value = string.Empty;
                    if (InputDialog.ShowInputDialog(lang.DeclareCnNameSetAsTitle, ref value))
                        foreach (var item in _viewModel.Items)
                            foreach (var pro in item.DeclareInvoices)
                                pro.Name = value;
                }
                else
                {
                    var dialog = new FindAndReplace();
                    dialog.Owner = this;
                    if (dialog.ShowDialog() == true)
                        foreach (var item in _viewModel.Items)
                            foreach (var pro in item.DeclareInvoices)
                                pro.Name = dialog.Executed(pro.Name);
                    dialog = null;
                }
            }
        }
        private void HsCode_Click(object sender, RoutedEventArgs e)
        {
            var value = string.Empty;
            // The entered HS code replaces the code on every product line of every order.
            if (InputDialog.ShowInputDialog(lang.HsCodeSetAsTitle, ref value))
                foreach (var item in _viewModel.Items)
                    foreach (var pro in item.DeclareInvoices)
                        pro.HsCode = value;
        }

        private void DeclareUnitSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menu = (System.Windows.Controls.MenuItem)sender;
            // A null or non-string Tag sets every DeclareUnitCode to null.
            string unitCode = menu.Tag as string;
            foreach (var item in _viewModel.Items)
                foreach (var pro in item.DeclareInvoices)
                    pro.DeclareUnitCode = unitCode;
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var val = ((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as string;
            int value = 0;
            // The dialog title shows the operation name from Converter.
            if (InputDialog.ShowInputDialog(string.Format(lang.DeclarePiecesTitleFormat, Converter(val)), ref value))
                foreach (var item in _viewModel.Items)
                    foreach (var pro in item.DeclareInvoices)
                    {
                        // Applies the integer Calc and clamps the result to at least 1. For
                        // example, 2 pieces with "Subtract" and 5 gives -3, which is stored as 1.
                        int cnt = Calc((int)pro.DeclarePieces, value, val);
                        if (cnt < 1)
                            pro.DeclarePieces = 1;
                        else
                            pro.DeclarePieces = (uint)cnt;
                    }
        }



        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var val = ((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as string;
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(lang.DeclarePriceTitleFormat, Converter(val)), ref value))
                foreach (var item in _viewModel.Items)
                    foreach (var pro in item.DeclareInvoices)
                        pro.UnitPrice = Calc(pro.UnitPrice, value, val, 2);
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is submitted unless the sender address passes VerifyPickup.
            if (VerifyPickup())
            {
                foreach (var item in _viewModel.Items)
                {
                    // Only orders not yet sent, or sent but marked for re-edit, are validated.
                    // These are the same orders submitWorker_DoWork later submits.
                    if (!item.HadSend || item.IsReEdit)
                    {
                        string error;
                        // The first order with a non-empty Error stops the submission. Its message
                        // is shown and its row is selected and scrolled into view so it can be
                        // corrected.
                        if (!string.IsNullOrEmpty(error = item.Error))
                        {
                            MessageBoxHelper.ShowMessage(error);
                            listView.SelectedItem = item;
                            listView.ScrollIntoView(listView.SelectedItem);
                            return;
                        }
                    }
                }

                // The checkbox is read here on the UI thread and passed as the worker argument,
                // because DoWork runs on another thread and cannot touch controls.
                bool isSortSubmit = IsSortSubmit.IsChecked == true;
                var work = new System.ComponentModel.BackgroundWorker();
                work.DoWork += submitWorker_DoWork;
                work.RunWorkerCompleted += submitWorker_RunWorkerCompleted;
                // IsRunning stays true until submitWorker_RunWorkerCompleted resets it.
                _viewModel.IsRunning = true;
                work.RunWorkerAsync(isSortSubmit);

            }
        }

        /// <summary>
        /// Runs after the worker finishes. An exception from the worker is rethrown here, before
        /// the handlers are detached.
        /// </summary>
        private void submitWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                throw e.Error;
            var work = (System.ComponentModel.BackgroundWorker)sender;
            // Detaching both handlers and disposing the worker keeps each OK click's worker
            // independent.
            work.DoWork -= submitWorker_DoWork;
            work.RunWorkerCompleted -= submitWorker_RunWorkerCompleted;
            work.Dispose();
            _viewModel.IsRunning = false;
            // e.Result is SubmitAll's flag. True closes the window with DialogResult true.
            // Otherwise, if some orders succeeded, the user may remove them, and if none did, a
            // failure message is shown.
            if ((bool)e.Result)
                this.DialogResult = true;
            else
                if (_viewModel.SucceedItems != null && _viewModel.SucceedItems.Count > 0)
                {
                    if (MessageBoxHelper.Confirm(lang.PartSubmitSuccessComfirmIsRemoveForSuccessed, this))
                    {
                        foreach (var item in _viewModel.SucceedItems)
                            _viewModel.Items.Remove(item);
                        // Clearing SucceedItems after removal keeps a later run from removing the
                        // same orders again.
                        _viewModel.SucceedItems = null;
                    }
                }
                else MessageBoxHelper.ShowMessage(lang.AllSumbitFailMessage);
        }

        private void submitWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The Where filter is lazy, so Items is enumerated on the worker thread while
            // SubmitAll runs.
            e.Result = SubmitAll(_viewModel.Items.Where(item => !item.HadSend || item.IsReEdit), _viewModel, (bool)e.Argument);
        }

        /// <summary>
        /// In sort mode, orders go one at a time with a one-second pause after each success, and
        /// the first failure returns false without trying the rest. For example, with three orders
        /// where the second fails, only the first is in SucceedItems. Otherwise every order is
        /// tried, and the result is false if any failed. With no pending orders, either mode
        /// returns true.
        /// </summary>
        private static bool SubmitAll(IEnumerable<OrderInfo> items, ViewModel viewModel, bool isSortSubmit)
        {
            bool result = true;
            // A new list each run, filled on the worker thread and read in
            // submitWorker_RunWorkerCompleted.
            viewModel.SucceedItems = new List<OrderInfo>();
            if (isSortSubmit)
            {
                foreach (var item1 in items)
                {
                    if (viewModel.SubmitSingle(item1))
                    {
                        viewModel.SucceedItems.Add(item1);
                        System.Threading.Thread.Sleep(1000);
                    }
                    else return false;
                }
                return true;
            }
            foreach (var item in items)
            {
                if (viewModel.SubmitSingle(item))
                    viewModel.SucceedItems.Add(item);
                else result = false;
            }
            return result;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, so ShowDialog returns false.
            this.DialogResult = false;
        }

        private void ChangeTaken_Click(object sender, RoutedEventArgs e)
        {
            InputTakenDialog.Login(this);
        }
        #endregion UI Events

        #region private methods
        /// <summary>
        /// Applies the operation named by a menu Tag and rounds to disits decimals with
        /// Math.Round's default to-even rounding. For example, 2.125 becomes 2.12. An unknown type
        /// returns source unchanged, and "Replace" returns value without rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add": return Math.Round(source + value, disits);
                case "Subtract": return Math.Round(source - value, disits);
                case "Multiply": return Math.Round(source * value, disits);
                case "Divide": try { return Math.Round(source / value, disits); } catch { return source; }
                case "Replace": return value;
            }
            return source;
        }

        /// <summary>
        /// Integer version used for piece counts. Division truncates, so 7 "Divide" 2 gives 3.
        /// Dividing by zero throws DivideByZeroException, which is caught and gives source back.
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add": return source + value;
                case "Subtract": return source - value;
                case "Multiply": return source * value;
                case "Divide": try { return source / value; } catch { return source; }
                case "Replace": return value;
            }
            return source;
        }
        /// <summary>
        /// Maps an operation Tag to its localized title for dialog captions. An unknown Tag gives
        /// null, which string.Format shows as empty text.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add": return lang.AddTitle;
                case "Subtract": return lang.SubtractTitle;
                case "Multiply": return lang.MultiplyTitle;
                case "Divide": return lang.DivideTitle;
                case "Replace": return lang.ReplaceTitle;
            }
            return null;
        }

        private void Open4PX_Click(object sender, RoutedEventArgs e)
        {
            // Opens the address in Helper.WebSite through ProcessHelper.
            ProcessHelper.OpenUri(Helper.WebSite);
        }

        private void RemoveSumbited_Click(object sender, RoutedEventArgs e)
        {
            // ToArray copies the matches first, so Items is not changed while it is being
            // enumerated.
            foreach (var item in _viewModel.Items.Where(item => item.HadSend && !item.IsReEdit).ToArray())
                _viewModel.Items.Remove(item);
        }
        #endregion private methods

        private void Window_Load(object sender, RoutedEventArgs e)
        {

            // Runs MappingWays once the window has loaded.
            _viewModel.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            // Every order is reset only after the user confirms.
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
                foreach (OrderInfo item in _viewModel.Items)
                    item.Reset();
        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            PickupSetter();
        }

        /// <summary>
        /// Opens the address dialog on _viewModel.Sender. On confirmation the address is saved and
        /// true is returned. Otherwise the stored address is reloaded and false is returned.
        /// </summary>
        private bool PickupSetter()
        {
            if (AddressInfo.ShowDialog(_viewModel.Sender, this, "发件人地址信息配置") == true)
            {
                _viewModel.SavePickupAddress();
                return true;
            }
            else
            {
                _viewModel.LoadPickupAddress();
                return false;
            }
        }

        private bool VerifyPickup()
        {
            var error = _viewModel.Sender.Error;
            // A valid sender passes at once. An invalid one shows the error and, only if the user
            // agrees, opens PickupSetter, whose result is returned as is.
            return string.IsNullOrWhiteSpace(error) || (MessageBoxHelper.ConfirmYesNo(string.Format(lang.WarehouseOrderSenderInvalidIsConfig, error), this) && PickupSetter());
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (VerifyPickup())
            {
                if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
                {
                    _viewModel.IsRunning = true;
                    // The row button's CommandParameter must be the OrderInfo of that row. Unlike
                    // OK, this path does not check the order's Error before submitting.
                    OrderInfo item = (OrderInfo)((System.Windows.Controls.Button)sender).CommandParameter;
                    // SubmitSingle and the order are handed to ThreadProxy.Execute, with
                    // DefaultCallback receiving the outcome.
                    ThreadProxy.Execute<OrderInfo, bool>(_viewModel.SubmitSingle, item, DefaultCallback, null);

                }
            }
        }

        public void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Clears the busy state, and on a true result offers to remove submitted orders.
            _viewModel.IsRunning = false;
            if ((bool)result.Result)
                RemoveSubmit();
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // Removes every order with IsSuccess, not only the one just sent. Closes the
                // window with DialogResult true once the list is empty.
                foreach (OrderInfo item in _viewModel.Items.Where(o => o.IsSuccess).ToArray())
                    _viewModel.Items.Remove(item);
                if (_viewModel.Items.Count == 0)
                    this.DialogResult = true;
            }
        }

        private void DeclareRemarkSetAs_Click(object sender, RoutedEventArgs e)
        {
            var mnu = (System.Windows.Controls.MenuItem)e.OriginalSource;
            if (mnu.Tag != null)
            {
                if (mnu.Tag.ToString() == "Replace")
                {
                    var value = string.Empty;
                    // "Replace" sets one remark on every line. Any other Tag runs the
                    // find-and-replace dialog over DeclareNote.
                    if (InputDialog.ShowInputDialog(lang.DeclareRemarkSetAsTitle, ref value))
                        foreach (var item in _viewModel.Items)
                            foreach (var pro in item.DeclareInvoices)
                                pro.DeclareNote = value;
                }
                else
                {
                    var dialog = new FindAndReplace();
                    dialog.Owner = this;
                    if (dialog.ShowDialog() == true)
                        foreach (var item in _viewModel.Items)
                            foreach (var pro in item.DeclareInvoices)
                                pro.DeclareNote = dialog.Executed(pro.DeclareNote);
                    dialog = null;
                }
            }
        }

        private void DeclareCargoSetAs_Click(object sender, RoutedEventArgs e)
        {
            var mnu = (System.Windows.Controls.MenuItem)e.OriginalSource;
            if (mnu.Tag != null)
            {
                if (mnu.Tag.ToString() == "Replace")
                {
                    var value = string.Empty;
                    // Same pattern as the remark setter, applied to each line's Sku.
                    if (InputDialog.ShowInputDialog("统一设置配货：", ref value))
                        foreach (var item in _viewModel.Items)
                            foreach (var pro in item.DeclareInvoices)
                                pro.Sku = value;
                }
                else
                {
                    var dialog = new FindAndReplace();
                    dialog.Owner = this;
                    if (dialog.ShowDialog() == true)
                        foreach (var item in _viewModel.Items)
                            foreach (var pro in item.DeclareInvoices)
                                pro.Sku = dialog.Executed(pro.Sku);
                    dialog = null;
                }
            }
        }

        private void SetSKUForRemark_Click(object sender, RoutedEventArgs e)
        {
            // Writes "A" through Helper.WriterFile, then joins the owner's SkuCode and
            // SkuProperties with a space. For example, "AB12" and "Red" give "AB12 Red".
            Helper.WriterFile("A", true);
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    if (pro.Owner != null)
                        pro.DeclareNote = string.Join(" ", pro.Owner.SkuCode, pro.Owner.SkuProperties);
                }

            }
        }

        private void SetTradeNameCNForRemark_Click(object sender, RoutedEventArgs e)
        {
            // Writes "B", then sets each remark to the owner's TradeNameCn.
            Helper.WriterFile("B", true);
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    if (pro.Owner != null)
                        pro.DeclareNote = pro.Owner.TradeNameCn;
                }
            }
        }

        private void SetRemarkForRemark_Click(object sender, RoutedEventArgs e)
        {
            // Writes "C", then copies the owner's Remark into each line's remark.
            Helper.WriterFile("C", true);
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    if (pro.Owner != null)
                        pro.DeclareNote = pro.Owner.Remark;
                }
            }
        }

        /// <summary>
        /// Only orders with more than one line are merged. Lines are keyed on trimmed EName, Name
        /// and DeclareUnitCode concatenated together, and the first line seen for a key absorbs the
        /// later ones.
        /// </summary>
        private void MergeProduct_Click(object sender, RoutedEventArgs e)
        {
            foreach (var itm in _viewModel.Items)
            {
                if (itm.DeclareInvoices.Count > 1)
                {
                    Dictionary<string, OrderProduct> productDic = new Dictionary<string, OrderProduct>();
                    foreach (var pro in itm.DeclareInvoices)
                    {
                        string key = pro.EName.Trim() + pro.Name.Trim() + pro.DeclareUnitCode.Trim();
                        if (productDic.ContainsKey(key))
                        {
                            var productTemp = productDic[key];
                            // Pieces, unit price and total are all summed. For example, lines of 1
                            // and 2 pieces at 5 each become one line of 3 pieces with a unit price
                            // of 10.
                            productTemp.DeclarePieces += pro.DeclarePieces;
                            productTemp.UnitPrice += pro.UnitPrice;
                            productTemp.Total += pro.Total;
                            productDic[key] = productTemp;
                        }
                        else
                            productDic.Add(key, pro);
                    }

                    // Replaces the order's lines with a new collection holding only the kept
                    // lines.
                    itm.DeclareInvoices = new ObservableCollection<OrderProduct>(productDic.Values);
                }
            }
        }

        private void SetSKUForQuantity_Click(object sender, RoutedEventArgs e)
        {
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    // For example, Properties "Blue" with 3 pieces gives Sku "Blue*3".
                    pro.Sku = pro.Properties + "*" + pro.DeclarePieces;
                }

            }
        }

        private void SetTradeNameCN_Click(object sender, RoutedEventArgs e)
        {
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    pro.Sku = pro.TradeNameCn;
                }
            }
        }

        private void SetCodeForQuantity_Click(object sender, RoutedEventArgs e)
        {
            foreach (var itm in _viewModel.Items)
            {
                foreach (var pro in itm.DeclareInvoices)
                {
                    // Builds the Sku from Storecode and piece count, as in
                    // SetSKUForQuantity_Click.
                    pro.Sku = pro.Storecode + "*" + pro.DeclarePieces;
                }
            }
        }

        private void Click(object sender, RoutedEventArgs e)
        {
            // After the login dialog, reloads the accounts and selects the first one whose IsOpen
            // is true.
            InputTakenDialog.Login(null);
            _viewModel.Accounts = Helper.GetAccounts();
            _viewModel.Account = Helper.GetAccounts().FirstOrDefault(o => o.IsOpen == true);
        }

        /// <summary>
        /// Rewrites the account configuration whenever the selection changes. If no account is
        /// selected, it falls back to the item just deselected.
        /// </summary>
        private void CusAndkey_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ObservableCollection<FourPXSetting> accounts = Helper.GetAccounts();
            FourPXSetting toaken = null;

            if (_viewModel.Account != null)
                toaken = _viewModel.Account;
            else
                toaken = e.RemovedItems[0] as FourPXSetting;

            // Each account writes three lines: its token, its IsSortSubmit flag, and "true" only
            // for the account whose Token matches the chosen one. For example, two accounts with
            // the second chosen end in "false" and then "true".
            List<string> lists = new List<string>();
            foreach (var acc in accounts)
            {
                if (acc.Token == toaken.Token)
                {
                    lists.Add(acc.Token);
                    lists.Add(acc.IsSortSubmit ? "true" : "false");
                    lists.Add("true");
                }
                else
                {
                    lists.Add(acc.Token);
                    lists.Add(acc.IsSortSubmit ? "true" : "false");
                    lists.Add("false");
                }
            }
            // WriteAllLines replaces the whole file at the configured path.
            System.IO.File.WriteAllLines(Helper.GetConfigPath(LogisticsCompany.FourPx), lists);
        }
    }
    #endregion Methods
}
