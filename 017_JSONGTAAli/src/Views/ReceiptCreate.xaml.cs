/*
 * Turns orders' packages into handover receipts shown in a WPF list, where they are edited,
 * submitted and printed. Packages are built by GetPackage, grouped by a Warehouse key in
 * PackageGrouping and split into ReceiptRecord rows capped by MaxPackageQty and MaxWeight. The
 * window code-behind routes clicks, keystrokes and scanner text into one nested ViewModel. That
 * ViewModel owns the Receipts collection, the _packetMaps record of packages already taken, and
 * the shop address caches. A scan goes through FindAndAddPackage, LoadPackage on a worker thread,
 * then LoadDatasCallback, which merges the package and fills addresses; submitting and printing
 * also run on worker threads and report per row through Status and Message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.CaiNiaoReceipt;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ReceiptCreate.xaml 的交互逻辑
    /// </summary>
    public partial class ReceiptCreate : BaseWindow
    {
        /// <summary>
        /// The one ViewModel instance, created in the constructor and also used as DataContext, so
        /// bindings and event handlers share the same receipts and scan state.
        /// </summary>
        private readonly ViewModel _viewModel;

        /// <summary>
        /// isBatchSubscribe picks which choice lists the window offers and is passed on to the
        /// ViewModel, where it controls weight validation, AppointmentType and whether SELF_POST
        /// parcels are accepted.
        /// </summary>
        public ReceiptCreate(AliOrder[] orders, MSOrderBLL orderBLL, bool isScanning, bool isBatchSubscribe)
        {
            InitializeComponent();
            int[] mn;
            int[] array;
            // Batch mode offers a single entry in array and five values in mn; the other mode
            // offers three and four. mn feeds both list boxes and array feeds both combo boxes.
            if (isBatchSubscribe)
            {
                array = new int[] { 999999999 };
                mn = new int[] { 200, 500, 800, 1000, 5000 };
            }
            else
            {
                array = new int[] { 20, 30, 50 };
                mn = new int[] { 200, 500, 800, 979 };
            }
            this._listBox.ItemsSource = mn;
            this._listBox1.ItemsSource = mn;
            this._combBox.ItemsSource = array;
            this._combBox1.ItemsSource = array;

            // The code box takes focus before the ViewModel exists; TxtCode_TextChanged copies its
            // text into ScanInput, so the ViewModel must be assigned before any text arrives.
            this.txtCode.Focus();
            // The ViewModel receives this window as Owner and reads Owner.listView, so it can only
            // be built after InitializeComponent has created the named controls.
            this.DataContext = this._viewModel = new ViewModel(this, orders, orderBLL, isScanning, isBatchSubscribe);
        }

        /// <summary>
        /// The three sort keys keep receipts of the same pickup type and transfer warehouse
        /// together, then order by package count; IndexConvert numbers rows in this view order, so
        /// Index follows the sort.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.listView.Items.SortDescriptions.Add(new SortDescription("Warehouse.LanShouWarehouse", ListSortDirection.Ascending));//揽收仓库
            this.listView.Items.SortDescriptions.Add(new SortDescription("Warehouse.TransferOfWarehouse", ListSortDirection.Ascending));//揽收仓库转单仓
            this.listView.Items.SortDescriptions.Add(new SortDescription("Packages.Count", ListSortDirection.Ascending));//包裹数量
        }

        /// <summary>
        /// IsChecked is a nullable bool, so an indeterminate box counts as unchecked and clears the
        /// selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox) sender).IsChecked == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        /// <summary>
        /// OriginalSource is the submenu item actually clicked, whose Header carries the Address; a
        /// click on anything without an Address header does nothing. Every receipt is changed,
        /// whatever its Status.
        /// </summary>
        private void BatchModifyAllRefundAddress_Click(object sender, RoutedEventArgs e)
        {
            var address = (e.OriginalSource as MenuItem)?.Header as Address;
            if (address != null)
            {
                foreach (var item in _viewModel.Receipts)
                {
                    item.RefundAddress = address;
                }
            }
        }

        /// <summary>
        /// Same as the all-receipts version but limited to selected rows, and it only runs when
        /// listView.CheckIsSelected() returns true.
        /// </summary>
        private void BatchModifySelectRefundAddress_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                var address = (e.OriginalSource as MenuItem)?.Header as Address;
                if (address != null)
                {
                    foreach (var item in this.listView.GetSelectedItems<ReceiptRecord>())
                    {
                        item.RefundAddress = address;
                    }
                }
            }
        }

        /// <summary>
        /// Sets one pickup address on every receipt, overwriting any default chosen by
        /// AddressesConvert from AddressCorresponding.
        /// </summary>
        private void BatchModifyAllPickupAddress_Click(object sender, RoutedEventArgs e)
        {
            var address = (e.OriginalSource as MenuItem)?.Header as Address;
            if (address != null)
            {
                foreach (var item in _viewModel.Receipts)
                {
                    item.PickupAddress = address;
                }
            }
        }

        /// <summary>
        /// Pickup address change for the selected rows only, gated by CheckIsSelected like the
        /// refund variant.
        /// </summary>
        private void BatchModifySelectPickupAddress_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                var address = (e.OriginalSource as MenuItem)?.Header as Address;
                if (address != null)
                {
                    foreach (var item in this.listView.GetSelectedItems<ReceiptRecord>())
                    {
                        item.PickupAddress = address;
                    }
                }
            }
        }

        /// <summary>
        /// The row's Hyperlink carries the record in CommandParameter; RemoveReceipt ignores a null
        /// record, so a click from another element is harmless.
        /// </summary>
        private void RemvoeReceipt_Click(object sender, RoutedEventArgs e)
        {
            var record = (sender as Hyperlink)?.CommandParameter as ReceiptRecord;
            this._viewModel.RemoveReceipt(record);
        }

        private void LookReceipt_Click(object sender, RoutedEventArgs e)
        {
            var record = (sender as Hyperlink)?.CommandParameter as ReceiptRecord;
            this.LookReceipt(record);
        }

        /// <summary>
        /// Opens a dialog over an array of the receipt's packages plus its Status; only when the
        /// dialog returns true are the chosen packages removed through RemovePackage, which also
        /// releases them from _packetMaps so they can be scanned again. Receipts with no packages
        /// open nothing.
        /// </summary>
        private void LookReceipt(ReceiptRecord receipt)
        {
            if (receipt != null && receipt.Packages.Count > 0)
            {
                var win = new ReceiptPackage(receipt.Packages.ToArray(), receipt.Status);
                win.Owner = this;
                if (win.ShowDialog() == true)
                {
                    var packages = win.GetRemovePackages();
                    this._viewModel.RemovePackage(receipt, packages);
                }
            }
        }

        /// <summary>
        /// Double-clicking a row opens the same package dialog as the view link.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var receipt = (sender as ListViewItem)?.Content as ReceiptRecord;
            this.LookReceipt(receipt);
        }

        /// <summary>
        /// Hides receipts whose Packages is null or empty (null compared with 0 is false), so a
        /// receipt emptied by RemovePackage disappears after listView.Refresh while still staying
        /// in Receipts.
        /// </summary>
        private void listView_Filter(object sender, FilterEventArgs e)
        {
            var item = e.Item as ReceiptRecord;
            e.Accepted = item?.Packages?.Count > 0;
        }


        /// <summary>
        /// While IsScanning is true, OnPreviewKeyDown and OnPreviewTextInput capture keyboard input
        /// into ScanInput instead of letting controls receive it.
        /// </summary>
        private void StartScan_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.IsScanning = true;
        }

        /// <summary>
        /// Turning scanning off returns keyboard input to the focused controls; Escape does the
        /// same from OnPreviewKeyDown.
        /// </summary>
        private void StopScan_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.IsScanning = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            //屏蔽enter长按，避免长按导致事件触发n次
            if (e.Key == Key.Return && e.IsRepeat)
            {
                // The repeat check runs before base handling and before the scan switch, so a held
                // Return never reaches FindAndAddPackage more than once.
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
            if (this._viewModel.IsScanning)
            {
                // Each handled key is marked Handled so focused controls do not also act on it:
                // Escape ends scanning, Tab or Return submit the buffer, Delete clears it, Back
                // drops its last character.
                switch (e.Key)
                {
                    case Key.Escape:
                        e.Handled = true;
                        this._viewModel.IsScanning = false;
                        break;
                    case Key.Tab:
                    case Key.Return:
                        e.Handled = true;
                        // The buffered string is passed before ScanInput is cleared;
                        // FindAndAddPackage keeps its own reference, so clearing does not affect a
                        // lookup that continues on a worker thread.
                        this._viewModel.FindAndAddPackage(this._viewModel.ScanInput);
                        this._viewModel.ScanInput = string.Empty;
                        break;
                    case Key.Delete:
                        e.Handled = true;
                        this._viewModel.ScanInput = string.Empty;
                        break;
                    case Key.Back:
                        e.Handled = true;
                        // Back on an empty or all-whitespace buffer does nothing, so Remove is
                        // never called with index -1.
                        if (!string.IsNullOrWhiteSpace(this._viewModel.ScanInput))
                        {
                            this._viewModel.ScanInput = this._viewModel.ScanInput.Remove(this._viewModel.ScanInput.Length - 1);
                        }
                        break;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// While scanning, each text chunk is uppercased and appended to ScanInput, then marked
        /// Handled. Example: a scanner typing lp00123 then Return yields ScanInput LP00123, and
        /// FindAndAddPackage's fallback check for LP then matches, which it would not for lowercase
        /// input.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (this._viewModel.IsScanning)
            {
                if (e.Text != null)
                {
                    this._viewModel.ScanInput += e.Text.ToUpper();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Three steps run on every close attempt: confirm leaving unsent receipts, offer printing
        /// of submitted ones, then save unsent receipts through WriteAllText. Declining either
        /// prompt's way out sets e.Cancel, and the save at the end still runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // count is a nullable int; with Receipts null it is null and the comparison with 0 is
            // false, so no prompt appears.
            var count = this._viewModel.Receipts?.Count(r => (r.Status == SubmitStatus.Error || r.Status == SubmitStatus.Waiting) && r.Packages?.Count > 0);
            if (count > 0)
            {
                if (MessageBoxHelper.Confirm($"您还有 {count} 笔交接单未完成提交，确定要退出窗体？") == false)
                    e.Cancel = true;
            }

            // Printed receipts are not offered again because their Status is Printed, not
            // Submitted; self_post receipts never print here.
            var records = this._viewModel.Receipts?.Where(r => r.Status == SubmitStatus.Submitted &&
                r.Warehouse.LanShouWarehouse != CaiNiaoHandoverType.self_post
                && r.Packages?.Count > 0)?.ToArray();

            if (records?.Length > 0)
            {
                if (MessageBoxHelper.ConfirmYesNo($"您还有 {records.Length} 笔已提交但未打印的交接单，是否需要打印？"))
                {
                    // Choosing to print keeps the window open, because printing runs in the
                    // background and then opens the PDF.
                    e.Cancel = true;
                    this.Print(records);
                }
            }

            // Only Error and Waiting receipts are saved; WriteAllText deletes the file when none
            // of them holds packages.
            this._viewModel.WriteAllText(this._viewModel.Receipts?.Where(o => o.Status == SubmitStatus.Error || o.Status == SubmitStatus.Waiting).ToArray());
            base.OnClosing(e);
        }

        /// <summary>
        /// Selected rows already Submitted are left out; the rest are sent through ViewModel.Submit
        /// after one confirmation, and Submit runs OnSubmit on a worker thread.
        /// </summary>
        private void SubmitSelect_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                var records = this.listView.GetSelectedItems<ReceiptRecord>()?.Where(r => r.Status != SubmitStatus.Submitted)?.ToArray();
                if (records?.Length > 0)
                {
                    if (MessageBoxHelper.Confirm($"确定提交选中 {records.Length} 笔未提交的交接单？"))
                        this._viewModel.Submit(records);
                }
                else
                {
                    // Shown when the selection only holds Submitted rows, so nothing is sent.
                    MessageBoxHelper.ShowMessage("您所选的记录都已成功提交，请选择未提交的记录？");
                }
            }
        }

        /// <summary>
        /// The print command prints a single receipt and only when its Status is exactly Submitted;
        /// a Printed receipt is ignored here but can be printed again from PrintSelect_Click.
        /// </summary>
        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var receipt = e.Parameter as ReceiptRecord;
            if (receipt != null && receipt.Status == SubmitStatus.Submitted)
                this.Print(receipt);
        }

        /// <summary>
        /// Throws on an empty list, asks for a PDF path whose default name is the current time, and
        /// passes it to ViewModel.Print, which builds the file in the background and opens it.
        /// Cancelling the dialog prints nothing.
        /// </summary>
        private void Print(params ReceiptRecord[] records)
        {
            if (records == null || records.Length == 0) throw new ArgumentNullException("records");

            var saveDialog = new Microsoft.Win32.SaveFileDialog();
            saveDialog.DefaultExt = "*.pdf";
            saveDialog.Filter = "PDF files(*.pdf)|*.pdf";
            saveDialog.RestoreDirectory = true;
            saveDialog.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");
            if (saveDialog.ShowDialog() == true)
            {
                _viewModel.Print(saveDialog.FileName, records);
            }
        }

        private void PrintSelect_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                // Accepts Submitted receipts that are not self_post, plus receipts already
                // Printed, so a selection can be printed again.
                var records = this.listView.GetSelectedItems<ReceiptRecord>()?.Where(r => (r.Status == SubmitStatus.Submitted && r.Warehouse.LanShouWarehouse != CaiNiaoHandoverType.self_post) || r.Status == SubmitStatus.Printed)?.ToArray();
                if (records?.Length > 0)
                {
                    this.Print(records);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("您所选的记录都未提交，请选择已提交的记录？");
                }
            }
        }

        /// <summary>
        /// Copies the Message of the single SelectedItem, typically an error text from OnSubmit;
        /// with several rows selected only SelectedItem is used.
        /// </summary>
        private void CopyMessge_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItem != null)
            {
                ClipboardUtility.SetText((this.listView.SelectedItem as ReceiptRecord).Message);
            }
        }

        /// <summary>
        /// Pulls the package number out of a handover error Message and removes that package from
        /// the row. The group takes letters, digits and whitespace and is trimmed, so a message
        /// holding 包裹订单 LP001 已经交接 yields LP001. OnSubmit sets IsRemvoeSubmit when the same pattern
        /// matches, which makes this link available.
        /// </summary>
        private void RemvoeSubmit_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink)?.CommandParameter as ReceiptRecord;
            Regex regex = new Regex(@"包裹订单([\sa-zA-Z0-9]+)已经交接");
            if (regex.IsMatch(data.Message))
            {
                string receiptLp = regex.Match(data.Message).Groups[1].Value.Trim();
                if (data.Packages.FirstOrDefault(o => o.LPLNumber == receiptLp) != null)
                {
                    // Only the first package whose LPLNumber matches is removed.
                    data.Packages.Remove(data.Packages.FirstOrDefault(o => o.LPLNumber == receiptLp));
                    MessageBoxHelper.ShowMessage($" {receiptLp} 移除成功");
                }
                else
                {
                    MessageBoxHelper.ShowMessage($" {receiptLp} 不在该包裹中");
                }
            }

        }

        private void rlimitnumber(object sender, TextCompositionEventArgs e)
        {
            //启用输入法后，键盘事件的e.Key都是ImeProcessed，且该事件的SystemKey为输入的真实键盘值
            //e.Handled表示是否阻止按键写入文本框，true则阻止
            Regex re = new Regex("[^0-9]+");  //利用正则表达式限制只能输入数字
            // Handled is true when the text holds any non-digit, which blocks it: input 12 passes,
            // 1a is rejected.
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// Asks for a subbag count in SubbagAdd and, on OK, runs CainiaoHandoverContentSubbagAdd
        /// with isUpdate true on a worker thread. That method adds the count to the saved
        /// AliReceiptRecord; the callback adds the same count to the row's Quantity so the list
        /// matches.
        /// </summary>
        private void superadditionBale_click(object sender, RoutedEventArgs e)
        {
            Hyperlink k = sender as Hyperlink;
            ReceiptRecord _Receipt = k.Tag as ReceiptRecord;
            SubbagAdd win = new SubbagAdd();
            if (win.ShowDialog() == true)
            {
                this._viewModel.IsWaiting = true;
                // IsWaiting is set before the call and cleared in the callback, so the wait
                // indicator covers the whole remote call.
                ThreadProxy.Execute<AliReceiptRecord, int, ReceiptRecord, bool, bool>(this._viewModel.CainiaoHandoverContentSubbagAdd, _Receipt.Receipt, win.Number, _Receipt, true, result =>
                {
                    this._viewModel.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        _Receipt.Quantity = _Receipt.Quantity + win.Number;
                        MessageBoxHelper.ShowMessage("追加成功");
                    }
                });
            }
        }

        /// <summary>
        /// Shows the subbag details of the saved AliReceiptRecord in Receipt, which OnSubmit sets
        /// after a successful submit.
        /// </summary>
        private void baleDetail_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink k = sender as Hyperlink;
            ReceiptRecord _Receipt = k.Tag as ReceiptRecord;
            SubbagDetails s = new SubbagDetails(_Receipt.Receipt);
            s.ShowDialog();
        }

        private void TxtCode_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Mirrors the code box into ScanInput so Return in scanning mode submits what the box
            // shows.
            _viewModel.ScanInput = (sender as TextBox).Text;
        }

        private partial class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Logs Repository
            /// </summary>
            public static ILog Logger = LogProvider.GetCurrentClassLogger();

            /// <summary>
            /// Default per-receipt caps used when splitting packages: at most 100 packages and a
            /// summed Weight of at most 200.
            /// </summary>
            private int _maxPackageQty = 100;
            private int _maxWeight = 200;

            /// <summary>
            /// Only MaxWeight is validated, so Error is that column's message or an empty string.
            /// </summary>
            public string Error => this["MaxWeight"];

            /// <summary>
            /// Outside batch mode MaxWeight must lie in 1..200: 0 and 250 both give a message, 150
            /// gives none. In batch mode any value passes.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    string result = string.Empty;
                    if (columnName == "MaxWeight")
                    {
                        if (MaxWeight <= 0 && !IsBatchSubscribe)
                        {
                            return "每包重量需要大于0";
                        }
                        if (MaxWeight > 200 && !IsBatchSubscribe)
                        {
                            return "每包重量最多200";
                        }
                    }
                    return result;
                }
            }

            #region Properties
            /// <summary>
            /// Every real change re-splits all receipts through ReceiptsConvert, which replaces the
            /// ReceiptRecord objects.
            /// </summary>
            public int MaxPackageQty
            {
                get
                {
                    return this._maxPackageQty;
                }
                set
                {
                    if (this._maxPackageQty != value)
                    {
                        this._maxPackageQty = value;
                        this.OnPropertyChanged("MaxPackageQty");
                        this.ReceiptsConvert();
                    }
                }
            }

            /// <summary>
            /// The value is stored and announced even when out of range, so the binding can show
            /// the validation message; receipts are re-split only for values in 1..200. Example:
            /// 300 is stored with no re-split, while 150 re-splits at once.
            /// </summary>
            public int MaxWeight
            {
                get
                {
                    return this._maxWeight;
                }
                set
                {
                    if (this._maxWeight != value)
                    {
                        this._maxWeight = value;
                        this.OnPropertyChanged("MaxWeight");
                        if (MaxWeight > 0&&MaxWeight <= 200)
                        {
                            this.ReceiptsConvert();
                        }
                        
                    }
                }
            }
            #endregion

            #region INotifyPropertyChanged members

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// Handlers are kept in _propertyChanged, which OnPropertyChanged invokes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            /// <summary>
            /// Raises PropertyChanged for one property name; with no handler attached nothing
            /// happens.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }
           

            #endregion

            /// <summary>
            /// Order source: FindAndAddPackage and OnSubmit search its Datas, and LoadPackage and
            /// OnSubmit call its submit and receipt-mark methods.
            /// </summary>
            private MSOrderBLL _orderBLL;
            /// <summary>
            /// Shops whose warehouse addresses LoadPackage has already fetched, keyed by ShopId, so
            /// each shop's addresses are requested once per scan session.
            /// </summary>
            private readonly ConcurrentDictionary<int, OnlineShop> _shopMaps;
            /// <summary>
            /// Every accepted package keyed by PackageCode. LoadDatas skips codes already here,
            /// FindAndAddPackage rejects them as duplicates, and RemoveReceipt and RemovePackage
            /// release them. It is concurrent because parallel GetPackage calls add to it.
            /// </summary>
            private readonly ConcurrentDictionary<string, OrderPacketInfo> _packetMaps;
            /// <summary>
            /// Speech output for scan results; flag is the speak mode used for the second Speak
            /// call.
            /// </summary>
            private SpeechLib.SpVoice voice;
            private SpeechLib.SpeechVoiceSpeakFlags flag;
            /// <summary>
            /// File that WriteAllText writes unsent receipts to, or deletes when none are left.
            /// </summary>
            private string path;
            private bool _isBatchSubscribe;
            private CaiNiaoHandoverType[] _caiNiaoHandoverTypes;
            private ReadOnlyCollection<WlbDomesticLogistics> _wlbDomesticLogisticses;
            private ObservableCollection<ReceiptRecord> _receipts;
            private Dictionary<string, WarehouseAddressInfo> _addresses;
            private bool _isWaiting;
            private string _waitMessage;
            private bool _isScanning;
            private bool _isNeedPlayVoice;
            private bool _isSubmitAliExpress;
            private int _scanType;
            private string _scanInput;

            /// <summary>
            /// Builds package records for all packets of the given orders through Multitask,
            /// started with 7 and the orders, skipping packets already in _packetMaps. The result
            /// also carries warehouse addresses for each distinct shop by ShopId.
            /// </summary>
            private DataResult LoadDatas(AliOrder[] orders)
            {
                List<PackageRecord> datas = new List<PackageRecord>();

                if (orders.IsEmptyAndGreaterThanZero())
                {
                    using (var tasks = new Multitask<AliOrder, List<PackageRecord>>(7, orders, (order) =>
                    {
                        List<PackageRecord> records = new List<PackageRecord>();
                        foreach (var item in order.OrderPacketInfoList)
                        {
                            if (!this._packetMaps.ContainsKey(item.PackageCode))
                            {
                                records.Add(this.GetPackage(order.CurrentShop, item));
                            }
                        }
                        return records;
                    }))
                    {
                        // All work items finish before results are read, so datas is filled on
                        // this thread only.
                        tasks.WaitAll();
                        foreach (var item in tasks.FinishDatas)
                        {
                            datas.AddRange(item.Reulst);
                        }
                    }
                }
                return new DataResult(datas.ToArray(), this.GetWarehouseAddresses(orders.Select(i => i.CurrentShop).DistinctBy(u => u.ShopId).ToArray()));
            }
            /// <summary>
            /// TransferOfWarehouseID mapped to the AddressId of the pickup address last used for
            /// it; OnSubmit updates it and AddressesConvert uses it to preselect pickup addresses.
            /// </summary>
            public Dictionary<string, long> AddressCorresponding { get; set; }
            /// <summary>
            /// Reads the mapping from a saved setting; an empty setting or text that does not parse
            /// as JSON gives an empty dictionary, so a bad setting never stops the window.
            /// </summary>
            private Dictionary<string, long> GetAddressCorresponding()
            {
                var text = SettingBLL.CreateInstance().GetSetting(SettingKeys.匹配仓库地址信息);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try
                    {
                        return text.ToJsonData<Dictionary<string, long>>();
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }

                return new Dictionary<string, long>();
            }
            /// <summary>
            /// Serializes the whole mapping and overwrites the stored setting.
            /// </summary>
            private void SaveAddressCorresponding()
            {
                var text = this.AddressCorresponding.ToJsonData();
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.匹配仓库地址信息, text);
            }
            /// <summary>
            /// Callback for package loads. An error is shown and closes the window. Otherwise
            /// non-self_post packages go into receipts, the scan result may be spoken, self_post
            /// packages are listed in a dialog, and addresses are merged and applied before the
            /// list is refreshed.
            /// </summary>
            private void LoadDatasCallback(ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
                this.WaitMessage = null;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(result.Error.Message, this.Owner);
                    this.Owner.Close();
                }
                else
                {
                    var ds = result.Result as DataResult;
                    // Packages whose LanShouWarehouse is self_post are kept out of receipts; a
                    // null entry passes the filter because p? gives null, which differs from
                    // self_post.
                    if (ds.Packages?.Length > 0)
                    {
                        var pk = ds.Packages.Where(p =>
                        {
                            return p?.LanShouWarehouse != CaiNiaoHandoverType.self_post;
                        }).ToArray();

                        this.PackageGrouping(pk);

                        var transferName = string.Empty;

                        // A true Tag marks a single scanned package; FindAndAddPackage passes true
                        // as its last argument.
                        if (ConvertExt.ToBoolean(result.Tag) == true && pk.IsEmptyAndGreaterThanZero())
                        {
                            // Looks for receipts whose first package shares the scanned package's
                            // TransferOfWarehouse; for the last match, the name from
                            // TransferWarehouseBLL.Current.Convert is used, or the receipt's own
                            // warehouse name when that returns null.
                            var warehouse = pk.FirstOrDefault().TransferOfWarehouse;

                            foreach (var item in Receipts)
                            {
                                if (item.Packages.FirstOrDefault().TransferOfWarehouse == warehouse && warehouse != null)
                                {
                                    transferName = TransferWarehouseBLL.Current.Convert(item.Warehouse.TransferOfWarehouseID) ?? item.Warehouse.TransferOfWarehouse;
                                }
                            }

                        }

                        if (ConvertExt.ToBoolean(result.Tag) == true)
                        {
                            if (string.IsNullOrEmpty(transferName))
                            {
                                transferName = "失败";
                            }

                            try
                            {
                                // Speaking an empty text with SVSFPurgeBeforeSpeak drops queued
                                // speech, so the newest scan result is heard at once; any speech
                                // exception is swallowed so a voice fault never breaks scanning.
                                voice.Speak("", SpeechLib.SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                                voice.Speak(transferName, flag);

                            }
                            catch
                            {
                            }

                        }

                        // The length difference is the number of self_post packages, which are
                        // shown in a modal NotReceiptData dialog instead of being grouped.
                        if (ds.Packages.Length - pk.Length > 0)
                        {
                            NotReceiptData win = new NotReceiptData(ds.Packages.Where(p =>
                            {
                                return p?.LanShouWarehouse == CaiNiaoHandoverType.self_post;
                            }).ToArray());

                            win.ShowDialog();
                        }

                    }
                    else
                    {
                        // An empty load still creates Receipts so the address steps and later
                        // scans can iterate it.
                        if (this.Receipts == null)
                        {
                            this.Receipts = new ObservableCollection<ReceiptRecord>();
                        }
                    }
                    // AddressConvert fills each receipt's list of pickup addresses first;
                    // AddressesConvert then picks defaults from those lists, so this order is
                    // needed.
                    this.AddressConvert(ds.WarehouseAddresses);

                    this.AddressesConvert();

                    // Refresh reapplies the filter and sort so new, grown or emptied receipts show
                    // correctly.
                    this.Owner.listView.Refresh();
                }
            }

            /// <summary>
            /// Gives each receipt the pickup addresses of its first package's shop, then fills
            /// PickupAddress where it is still null from AddressCorresponding. Example:
            /// AddressCorresponding holds T1 mapped to 42 and a receipt for transfer warehouse T1
            /// has no address; the address with AddressId 42 in its list is selected. An address
            /// already chosen is never replaced.
            /// </summary>
            private void AddressesConvert()
            {
                //老地址对应
                if (this.Receipts.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in this.Receipts)
                    {
                        if (this.Addresses.ContainsKey(item.Packages?.FirstOrDefault().CurrentShop.ShopIdentity))
                        {
                            item.PickupAddresss = this.Addresses[item.Packages?.FirstOrDefault().CurrentShop.ShopIdentity].PickUpAddress;
                        }
                    }
                }
                //新地址兼容
                if (this.AddressCorresponding.IsEmptyAndGreaterThanZero() && this.Receipts.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in this.Receipts)
                    {
                        if (this.AddressCorresponding.ContainsKey(item.Warehouse.TransferOfWarehouseID) && item.PickupAddress is null)
                        {
                            item.PickupAddress = item.PickupAddresss?.FirstOrDefault(o => o.AddressId == this.AddressCorresponding[item.Warehouse.TransferOfWarehouseID]);
                        }
                    }
                }
            }

            /// <summary>
            /// Caches addresses for shop identities not seen yet, keeping the first value for a
            /// key, then refreshes the address lists of receipts whose first package's shop is
            /// cached.
            /// </summary>
            public void AddressConvert(Dictionary<string, WarehouseAddressInfo> infos)
            {
                if (infos.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in infos)
                    {
                        if (!this.Addresses.ContainsKey(item.Key))
                        {
                            this.Addresses.Add(item.Key, item.Value);
                        }
                    }

                    foreach (var item in this.Receipts)
                    {
                        if (item.Packages.IsEmptyAndGreaterThanZero() && this.Addresses.ContainsKey(item.Packages?.FirstOrDefault()?.CurrentShop.ShopIdentity))
                        {
                            item.PickupAddresss = this.Addresses[item.Packages?.FirstOrDefault()?.CurrentShop.ShopIdentity].PickUpAddress;
                        }
                    }
                }
            }
            /// <summary>
            /// Groups packages by the Warehouse key, whose Equals and GetHashCode compare all three
            /// fields. On first load, Unknown groups become one receipt each marked Submitted, and
            /// other groups are split with a first-fit rule. On later loads each package joins the
            /// first existing receipt with room, or a new one.
            /// </summary>
            private void PackageGrouping(IEnumerable<PackageRecord> packageList)
            {
                IEnumerable<IGrouping<Warehouse, PackageRecord>> groupDatas = packageList.GroupBy((PackageRecord p) => new ReceiptCreate.Warehouse(p.LanShouWarehouse, p.TransferOfWarehouseID, p.TransferOfWarehouse));
                if (this.Receipts == null)
                {
                    List<ReceiptRecord> datas = new List<ReceiptRecord>();
                    foreach (var item in groupDatas)
                    {
                        if (item.Key.LanShouWarehouse == CaiNiaoHandoverType.Unknown)
                        {
                            datas.Add(new ReceiptRecord(item.Key, item.ToArray(), this.IsBatchSubscribe)
                            {
                                Status = SubmitStatus.Submitted
                            });
                            continue;
                        }
                        List<PackageRecord> nots = new List<PackageRecord>();
                        List<ReceiptRecord> receipts = new List<ReceiptRecord>();
                        foreach (var record in item)
                        {
                            // Example with MaxWeight 200 and weights 120, 90, 70 in one group: 120
                            // starts nots; 90 would make 210, so [120] closes as receipt A and 90
                            // starts nots; 70 fits receipt A (190) and joins it; at the end [90]
                            // becomes receipt B. Result: A holds 120 and 70, B holds 90.
                            if (nots.Count == this.MaxPackageQty ||
                                (nots.Sum(o => o.Weight) + record.Weight) > this.MaxWeight)
                            {
                                // A cap reached with an empty nots closes nothing, so a first
                                // package heavier than MaxWeight still gets a receipt of its own.
                                if (nots.Count > 0)
                                {
                                    receipts.Add(new ReceiptRecord(item.Key, nots.ToArray(), this.IsBatchSubscribe));
                                    nots.Clear();
                                }
                            }

                            // Before opening a new bucket, a package goes into the first already
                            // closed receipt whose weight still has room for it.
                            if (receipts.Where(o => (o.Packages.Sum(i => i.Weight) + record.Weight) <= this.MaxWeight)
                                .IsEmptyAndGreaterThanZero())
                            {
                                receipts
                                    .Where(o => (o.Packages.Sum(i => i.Weight) + record.Weight) <= this.MaxWeight)
                                    .FirstOrDefault()
                                    .Packages.Add(record);
                                this.IndexConvert();
                            }
                            else
                            {
                                nots.Add(record);
                            }
                        }
                        if (nots.Count > 0)
                        {
                            receipts.Add(new ReceiptRecord(item.Key, nots.ToArray(), this.IsBatchSubscribe));
                        }
                        if (receipts.IsEmptyAndGreaterThanZero())
                        {
                            datas.AddRange(receipts);
                        }

                    }

                    // Setting Receipts raises the change notice and renumbers the rows through
                    // IndexConvert.
                    this.Receipts = new ObservableCollection<ReceiptRecord>(datas);
                }
                else
                {
                    foreach (var gItem in groupDatas)
                    {
                        // ds is a deferred query over Receipts: receipts of the same Warehouse
                        // that are Unknown or below both caps. It is enumerated again for each
                        // package, so a receipt created for an earlier package becomes a candidate
                        // for the next.
                        var ds = this.Receipts.Where(r => r.Warehouse.Equals(gItem.Key) && (r.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.Unknown || (r.Packages.Count < this.MaxPackageQty && r.Packages.Sum(o => o.Weight) < this.MaxWeight)));
                        if (ds.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var item in gItem)
                            {
                                var flag = true;
                                foreach (var r in ds)
                                {
                                    // Example with MaxWeight 200 and a matching receipt at 150: a
                                    // package of 40 joins it (190); a package of 60 would make 210
                                    // and gets its own new receipt. Unknown receipts accept any
                                    // package.
                                    if (r.Packages.Count < this.MaxPackageQty && r.Packages.Sum(o => o.Weight) + item.Weight <= this.MaxWeight || r.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.Unknown)
                                    {
                                        r.Packages.Add(item);
                                        this.IndexConvert();
                                        flag = false;
                                        break;
                                    }
                                }
                                if (flag)
                                {
                                    ReceiptRecord receipt = new ReceiptRecord(gItem.Key, new PackageRecord[] { item }, this.IsBatchSubscribe);
                                    this.Receipts.Add(receipt);
                                    IndexConvert();
                                }
                            }
                        }
                        else
                        {

                            // With no candidate receipt, the whole group becomes one new receipt
                            // in a single step.
                            var receipt = new ReceiptRecord(gItem.Key, gItem.ToArray(), this.IsBatchSubscribe);
                            this.Receipts.Add(receipt);
                            IndexConvert();
                        }
                    }

                }
            }

            /// <summary>
            /// Builds one scanned package. When it has a transfer warehouse and IsSubmitAliExpress
            /// is on, the packet's shipment is first sent through SubmitSendOut and DeliveryManager
            /// with auto-submit. Shop addresses are fetched only on the first package from a shop;
            /// later ones carry null addresses, so the callback has nothing new to merge.
            /// </summary>
            private DataResult LoadPackage(OnlineShop shop, OrderPacketInfo orderPacket)
            {
                if (shop == null) throw new ArgumentNullException("shop");

                if (orderPacket == null) throw new ArgumentNullException("orderPacket");

                var package = this.GetPackage(shop, orderPacket);

                if (!string.IsNullOrEmpty(package.TransferOfWarehouse) && this.IsSubmitAliExpress)
                {
                    List<SellerDeliveryModel> model = this._orderBLL.SubmitSendOut(new OrderPacketInfo[]
                    {
                        orderPacket
                    });
                    DeliveryManager.CreateInstance(this._orderBLL).Delivery(model, new DeliveryConfig
                    {
                        IsAutoSubmit = true
                    }, true);
                }

                Dictionary<string, WarehouseAddressInfo> addresses;
                if (!this._shopMaps.ContainsKey(shop.ShopId))
                {
                    this._shopMaps.TryAdd(shop.ShopId, shop);
                    addresses = this.GetWarehouseAddresses(shop);
                }
                else
                {
                    addresses = null;
                }
                return new DataResult(
                    new PackageRecord[]
                    {
                    package
                    }, addresses);
            }

            /// <summary>
            /// Builds a PackageRecord with weight, LP and tracking numbers, then asks
            /// ReceiptRecordBLL for the parcel's transfer warehouse and handover type. Any reason
            /// the parcel cannot be grouped is stored in Reason, and only packages with no Reason
            /// are recorded in _packetMaps.
            /// </summary>
            private PackageRecord GetPackage(OnlineShop shop, OrderPacketInfo orderPacket)
            {
                var delivery = new OnlineDeliveryBLL().Read(shop, orderPacket.PackageID);

                // Default weight is the sum of quantity times declared weight over the packet's
                // products, or 0 when that sum is null. Example: 2 × 0.15 plus 1 × 0.3 gives 0.6.
                double weightGrams = orderPacket.PacketOrderProductList.Sum(o => o.Product.Quantity * o.Product.DeclaredWeight) ?? 0;

                // The delivery record is dropped when it belongs to another order: for merged
                // orders PackageCode must contain its TradeOrderId, otherwise TradeOrderId must
                // equal the packet's OrderID.
                if (delivery != null && orderPacket.ShipOrder.MergeFlag)
                {
                    if (!orderPacket.PackageCode.Contains(delivery.TradeOrderId.ToString() ?? ""))
                    {
                        delivery = null;
                    }
                }
                else if (delivery != null && delivery.TradeOrderId != orderPacket.ShipOrder.OrderID)
                {
                    delivery = null;
                }
                // A delivery record that still applies and has declared products replaces the
                // weight with the sum of their ProductWeight; the value is rounded to 3 decimals
                // below.
                if (delivery != null && delivery.DeclareProducts.IsEmptyAndGreaterThanZero())
                {
                    weightGrams = delivery.DeclareProducts.Sum(o => o.ProductWeight);
                }
                var package = new PackageRecord()
                {
                    CurrentShop = shop,
                    LPLNumber = orderPacket.PostAccountId,
                    OrderNumber = orderPacket.TrackingNumber,
                    LanShouWarehouse = CaiNiaoHandoverType.Unknown,
                    TransferOfWarehouse = null,
                    TransferOfWarehouseID = null,
                    PackagerID = orderPacket.PackageCode,
                    OrderID = orderPacket.ShipOrder.OrderID,
                    Weight = System.Math.Round(weightGrams, 3),
                };
                if (!string.IsNullOrWhiteSpace(orderPacket.PostAccountId))
                {
                    try
                    {
                        string[] source = ReceiptRecordBLL.CreateInstance().CaiNiaoParcelQuery(package.LPLNumber, package.CurrentShop);
                        // The query result is used only when it has 4 entries with a non-blank ID
                        // and name: ID, name, a flag text and a handover type text.
                        // Convert.ToBoolean accepts True or False in any case and throws on other
                        // text, which the catch turns into a Reason.
                        if (source.Length == 4 && !string.IsNullOrWhiteSpace(source[0]) && !string.IsNullOrWhiteSpace(source[1]))
                        {
                            package.TransferOfWarehouseID = source[0];
                            package.TransferOfWarehouse = source[1];
                            if (Convert.ToBoolean(source[2]))
                            {
                                string hanType = source[3];
                                if (hanType != null)
                                {
                                    // DOOR_PICKUP and SELF_SEND map to their types; SELF_POST is
                                    // accepted only outside batch mode. Any other type leaves
                                    // LanShouWarehouse Unknown without a Reason, so the package is
                                    // still taken and later grouped as Unknown.
                                    switch (hanType)
                                    {
                                        case "DOOR_PICKUP":
                                            package.LanShouWarehouse = CaiNiaoHandoverType.cainiao_pickup;
                                            break;
                                        case "SELF_SEND":
                                            package.LanShouWarehouse = CaiNiaoHandoverType.self_send;
                                            break;
                                        case "SELF_POST":
                                            if (!this.IsBatchSubscribe)
                                            {
                                                package.LanShouWarehouse = CaiNiaoHandoverType.self_post;
                                                break;
                                            }
                                            package.Reason = "批次组包不支持自寄的订单";
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                package.Reason = "包裹已组包";
                            }
                        }
                        else
                        {
                            package.Reason = "该包裹不支持组包";
                        }
                    }
                    catch
                    {
                        package.Reason = "该包裹不支持组包";
                    }
                }
                else
                {
                    package.Reason = "LP单号为空";
                }
                // Packages with a Reason are not recorded, so the same packet can be scanned again
                // after the cause is resolved.
                if (string.IsNullOrWhiteSpace(package.Reason))
                {
                    this._packetMaps.TryAdd(orderPacket.PackageCode, orderPacket);
                }
                return package;
            }

            /// <summary>
            /// One address entry per shop keyed by ShopIdentity; Dictionary.Add throws if two shops
            /// share an identity, which is why LoadDatas passes shops made distinct.
            /// </summary>
            private Dictionary<string, WarehouseAddressInfo> GetWarehouseAddresses(params OnlineShop[] shops)
            {
                var dic = new Dictionary<string, WarehouseAddressInfo>();
                if (shops != null)
                {
                    foreach (var item in shops)
                    {
                        dic.Add(item.ShopIdentity, QuickOnlineSubmitBLL.Current.GetLogisticsSellerAddresses(item));
                    }
                }
                return dic;
            }
            /// <summary>
            /// Result of a package load: Packages is required and never null, WarehouseAddresses
            /// may be null when no new shop was seen.
            /// </summary>
            private class DataResult
            {
                public DataResult(PackageRecord[] packages, Dictionary<string, WarehouseAddressInfo> addresses)
                {
                    this.Packages = packages ?? throw new ArgumentNullException("packages");
                    this.WarehouseAddresses = addresses;
                }

                public PackageRecord[] Packages { get; private set; }
                public Dictionary<string, WarehouseAddressInfo> WarehouseAddresses { get; private set; }
            }

            /// <summary>
            /// Collects every package, regroups them by TransferOfWarehouseID and then
            /// LanShouWarehouse, and splits each group in order, with no first-fit step, into new
            /// receipts. Example with MaxPackageQty 2 and weights 50, 50, 50: the result is [50,
            /// 50] and [50].
            /// </summary>
            public void ReceiptsConvert()
            {
                if (this.Receipts.IsEmptyAndGreaterThanZero())
                {
                    var records = new List<PackageRecord>();
                    List<ReceiptRecord> datas = new List<ReceiptRecord>();

                    // New ReceiptRecord objects replace the old ones, so per-row Status, Message,
                    // Receipt, Quantity and chosen addresses start over; AddressesConvert at the
                    // end restores address lists and defaults.
                    foreach (var item in this.Receipts)
                    {
                        records.AddRange(item.Packages);
                    }
                    var tcRecs = records.GroupBy((PackageRecord o) => o.TransferOfWarehouseID);
                    foreach (var rec in tcRecs)
                    {
                        var rc = rec.GroupBy((PackageRecord o) => o.LanShouWarehouse);
                        foreach (var item in rc)
                        {
                            var nots = new List<PackageRecord>();
                            for (int i = 0; i < item.Count(); i++)
                            {
                                // A new receipt starts when the current bucket is full by count or
                                // the next package would push it over MaxWeight; an empty bucket
                                // is never emitted.
                                if (nots.Count() == this.MaxPackageQty ||
                                (nots.Sum(o => o.Weight) + item.ToArray()[i].Weight) > this.MaxWeight)
                                {
                                    if (nots.IsEmptyAndGreaterThanZero())
                                    {
                                        datas.Add(new ReceiptRecord(new ReceiptCreate.Warehouse(nots.FirstOrDefault().LanShouWarehouse, nots.FirstOrDefault().TransferOfWarehouseID, nots.FirstOrDefault().TransferOfWarehouse), nots.ToArray(), this.IsBatchSubscribe));
                                        nots = new List<PackageRecord>();
                                    }
                                }
                                nots.Add(item.ToArray()[i]);
                            }
                            if (nots.IsEmptyAndGreaterThanZero())
                            {
                                datas.Add(new ReceiptRecord(new ReceiptCreate.Warehouse(nots.FirstOrDefault().LanShouWarehouse, nots.FirstOrDefault().TransferOfWarehouseID, nots.FirstOrDefault().TransferOfWarehouse), nots.ToArray(), this.IsBatchSubscribe));
                            }
                        }
                    }
                    this.Receipts = new ObservableCollection<ReceiptRecord>(datas);

                }
                this.AddressesConvert();
            }
            /// <summary>
            /// Only the ViewModel replaces the collection; a real replacement notifies bindings and
            /// renumbers the rows.
            /// </summary>
            public ObservableCollection<ReceiptRecord> Receipts
            {
                get
                {
                    return this._receipts;
                }
                private set
                {
                    if (this._receipts != value)
                    {
                        this._receipts = value;
                        this.OnPropertyChanged("Receipts");
                        this.IndexConvert();
                    }
                }
            }

            /// <summary>
            /// Numbers rows from 1 in the list view's filtered and sorted order, and recomputes
            /// each TotalWeight, since adding to Packages does not update it. Example: weights
            /// 0.1234 and 0.2 give TotalWeight 0.323. Receipts hidden by the filter keep their old
            /// Index.
            /// </summary>
            public void IndexConvert()
            {
                int num = 1;
                foreach (var item in this.Owner.listView.Items.Cast<ReceiptRecord>())
                {
                    item.Index = num;
                    item.TotalWeight = Math.Round(item.Packages.Sum(o => o.Weight), 3);//四舍五入保留三位小数
                    num++;
                }
            }
            /// <summary>
            /// Saves the given receipts that hold packages as one JSON array at path, replacing the
            /// file; when none qualify the file is deleted, so an old save never outlives the data.
            /// CurrentShop is skipped by JsonIgnore.
            /// </summary>
            public void WriteAllText(ReceiptRecord[] receiptRecords)
            {
                var records =
                    receiptRecords
                        ?.Where(s => s.Packages.IsEmptyAndGreaterThanZero())
                        ?.ToArray();
                if (records.IsEmptyAndGreaterThanZero())
                {
                    File.WriteAllText(this.path, JsonConvert.SerializeObject(records));
                }
                else
                {
                    if (File.Exists(this.path))
                        File.Delete(this.path);
                }
            }
            /// <summary>
            /// Loads the domestic courier list as read-only, leaving out the entry whose Name
            /// equals the given literal.
            /// </summary>
            private void LoadWlbDomesticLogisticses()
            {
                this.WlbDomesticLogisticses = new ReadOnlyCollection<WlbDomesticLogistics>(
                    QuickOnlineSubmitBLL.Current.QureyWlbDomesticLogisticsCompany().Where(i => i.Name != "自送").ToList());
            }
            /// <summary>
            /// Address loads that fail only show the error; successful ones are merged through
            /// AddressConvert.
            /// </summary>
            private void LoadAddressesCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    var addresses = obj.Result as Dictionary<string, WarehouseAddressInfo>;
                    this.AddressConvert(addresses);
                }
            }
            /// <summary>
            /// Shop identity mapped to warehouse addresses; AddressConvert adds to it and never
            /// overwrites a key, and RemoveReceipt and AddressesConvert read from it.
            /// </summary>
            public Dictionary<string, WarehouseAddressInfo> Addresses
            {
                get { return this._addresses; }
                private set
                {
                    if (this._addresses != value)
                    {
                        this._addresses = value;
                        this.OnPropertyChanged("Addresses");
                    }
                }
            }
            /// <summary>
            /// Bound to the wait indicator; set before background work and cleared in each
            /// callback.
            /// </summary>
            public bool IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// Progress text updated by OnSubmit and OnPrint while they run and cleared by their
            /// callbacks.
            /// </summary>
            public string WaitMessage
            {
                get { return this._waitMessage; }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public bool IsBatchSubscribe
            {
                get
                {
                    return _isBatchSubscribe;
                }
                set
                {
                    if (this._isBatchSubscribe != value)
                    {
                        this._isBatchSubscribe = value;
                        this.OnPropertyChanged("IsBatchSubscribe");
                    }
                }
            }

            public CaiNiaoHandoverType[] CaiNiaoHandoverTypes
            {
                get { return this._caiNiaoHandoverTypes; }
                set
                {
                    if (this._caiNiaoHandoverTypes != value)
                    {
                        this._caiNiaoHandoverTypes = value;
                        this.OnPropertyChanged("CaiNiaoHandoverTypes");
                    }
                }
            }
            public ReadOnlyCollection<WlbDomesticLogistics> WlbDomesticLogisticses
            {
                get { return this._wlbDomesticLogisticses; }
                set
                {
                    if (this._wlbDomesticLogisticses != value)
                    {
                        this._wlbDomesticLogisticses = value;
                        this.OnPropertyChanged("WlbDomesticLogisticses");
                    }
                }
            }
            /// <summary>
            /// Toggled by the start and stop handlers and Escape; the window's key and text
            /// overrides read it to decide whether to capture input.
            /// </summary>
            public bool IsScanning
            {
                get { return this._isScanning; }
                set
                {
                    if (this._isScanning != value)
                    {
                        this._isScanning = value;
                        this.OnPropertyChanged("IsScanning");
                    }
                }
            }

            /// <summary>
            /// Only FindAndAddPackage's error path checks this before speaking.
            /// </summary>
            public bool IsNeedPlayVoice
            {
                get { return this._isNeedPlayVoice; }
                set
                {
                    if (this._isNeedPlayVoice != value)
                    {
                        this._isNeedPlayVoice = value;
                        this.OnPropertyChanged("IsNeedPlayVoice");
                    }
                }
            }

            /// <summary>
            /// When true, LoadPackage also submits the shipment for a scanned packet that has a
            /// transfer warehouse.
            /// </summary>
            public bool IsSubmitAliExpress
            {
                get { return this._isSubmitAliExpress; }
                set
                {
                    if (this._isSubmitAliExpress != value)
                    {
                        this._isSubmitAliExpress = value;
                        this.OnPropertyChanged("IsSubmitAliExpress");
                    }
                }
            }

            /// <summary>
            /// The window, used for its listView, for closing on load errors and as owner of
            /// message dialogs.
            /// </summary>
            public ReceiptCreate Owner { get; }

            /// <summary>
            /// Releases all the receipt's package codes from _packetMaps so they can be scanned
            /// again, removes the receipt, reassigns the remaining receipts' pickup address lists
            /// by their first package's shop, and renumbers the rows.
            /// </summary>
            internal void RemoveReceipt(ReceiptRecord receipt)
            {
                if (receipt != null)
                {
                    foreach (var package in receipt.Packages)
                    {
                        OrderPacketInfo info;
                        this._packetMaps.TryRemove(package.PackagerID, out info);
                    }
                    this.Receipts.Remove(receipt);
                    foreach (var item in this.Receipts)
                    {
                        item.PickupAddresss = this.Addresses[item.Packages?.FirstOrDefault()?.CurrentShop.ShopIdentity].PickUpAddress;
                    }
                    this.IndexConvert();
                }
            }


            /// <summary>
            /// Both arguments are required. Each package is removed from the receipt and released
            /// from _packetMaps; only a receipt left empty triggers a Refresh, which makes the
            /// filter hide it.
            /// </summary>
            internal void RemovePackage(ReceiptRecord receipt, PackageRecord[] removePackages)
            {
                if (receipt == null) throw new ArgumentNullException("receipt");

                if (removePackages == null) throw new ArgumentNullException("removePackages");

                foreach (var package in removePackages)
                {
                    receipt.Packages.Remove(package);

                    OrderPacketInfo info;
                    this._packetMaps.TryRemove(package.PackagerID, out info);
                }

                if (receipt.Packages.Count == 0)
                    this.Owner.listView.Refresh();
            }


            /// <summary>
            /// 0 means the scan is a tracking number, 1 a package code; FindAndAddPackage throws
            /// for any other value.
            /// </summary>
            public int ScanType
            {
                get { return this._scanType; }
                set
                {
                    if (this._scanType != value)
                    {
                        this._scanType = value;
                        this.OnPropertyChanged("ScanType");
                    }
                }
            }

            /// <summary>
            /// Text being scanned, built by OnPreviewTextInput or copied from txtCode, and cleared
            /// after each submit.
            /// </summary>
            public string ScanInput
            {
                get { return this._scanInput; }
                set
                {
                    if (this._scanInput != value)
                    {
                        this._scanInput = value;
                        this.OnPropertyChanged("ScanInput");
                    }
                }
            }

            /// <summary>
            /// Finds the order and packet for a scanned value, rejects empty input, unknown values
            /// and packets already in _packetMaps, and otherwise loads the packet on a worker
            /// thread through LoadPackage and LoadDatasCallback. Rejections show a message and,
            /// when IsNeedPlayVoice is on, are spoken.
            /// </summary>
            internal void FindAndAddPackage(string scanInput)
            {
                if (string.IsNullOrWhiteSpace(scanInput))
                {
                    MessageBoxHelper.ShowMessage("输入值为空");
                    return;
                }
                // When _fourPXFunc is set, the lookup goes to FindAndAddFourPXPackage and nothing
                // below runs.
                if (this._fourPXFunc != null)
                {
                    this.FindAndAddFourPXPackage(scanInput);
                    return;
                }
                AliOrder order;
                OrderPacketInfo package;
                switch (this.ScanType)
                {
                    case 0:
                        // ScanType 0 matches TrackingNumber or OldTrackingNumber; ScanType 1
                        // matches PackageCode. The first matching order in Datas wins.
                        order = this._orderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.TrackingNumber == scanInput || i.OldTrackingNumber == scanInput) != null);
                        package = order?.OrderPacketInfoList.FirstOrDefault(p => p.TrackingNumber == scanInput || p.OldTrackingNumber == scanInput);
                        break;
                    case 1:
                        order = this._orderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == scanInput) != null);
                        package = order?.OrderPacketInfoList.FirstOrDefault(p => p.PackageCode == scanInput);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ScanType");
                }
                if (order == null)
                {
                    // Fallback when nothing matched: input containing LP is looked up as
                    // PostAccountId, for example LP00123 against a packet with that PostAccountId.
                    if (scanInput?.Contains("LP") ?? false)
                    {
                        order = this._orderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.PostAccountId == scanInput) != null);
                        package = order?.OrderPacketInfoList.FirstOrDefault(p => p.PostAccountId == scanInput);
                    }
                }
                string errorMessage;
                if (order == null)
                {
                    switch (this.ScanType)
                    {
                        case 0:
                            errorMessage = $"运单号“{scanInput}”不存在。";
                            break;
                        case 1:
                            errorMessage = $"包裹“{scanInput}”不存在。";
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("ScanType");
                    }
                }
                else
                {
                    // A packet already in _packetMaps is reported as a duplicate, with wording
                    // that follows ScanType.
                    if (this._packetMaps.ContainsKey(package.PackageCode))
                    {
                        switch (this.ScanType)
                        {
                            case 0:
                                errorMessage = $"运单号“{scanInput}”已添加，请勿重复添加。";
                                break;
                            case 1:
                                errorMessage = $"包裹“{scanInput}”已添加，请勿重复添加。";
                                break;
                            default:
                                throw new ArgumentOutOfRangeException("ScanType");
                        }
                    }
                    else
                    {
                        // The success path returns here; the trailing true lets LoadDatasCallback
                        // speak the transfer warehouse name.
                        ThreadProxy.Execute<OnlineShop, OrderPacketInfo, DataResult>(this.LoadPackage, order.CurrentShop, package, this.LoadDatasCallback, true);
                        return;
                    }
                }

                // The outer catch keeps any failure while showing or speaking the message from
                // escaping into the key handler.
                try
                {
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                        MessageBoxHelper.ShowMessage(errorMessage);
                    if (IsNeedPlayVoice)
                    {
                        // The spoken text is cut to one of two short words: one when the message
                        // contains the duplicate marker, the other for every other rejection.
                        if (errorMessage.Contains("重复"))
                        {
                            errorMessage = "重复";
                        }
                        else
                        {
                            errorMessage = "失败";
                        }
                        try
                        {
                            voice.Speak("", SpeechLib.SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                            voice.Speak(errorMessage, flag);

                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {

                }
            }

            /// <summary>
            /// Adds Quantity subbags to a submitted handover through ReceiptRecordBLL. Only when
            /// that call succeeds is receipt.Quantity raised by Quantity and the record stored:
            /// isUpdate false takes the shop from record's first package and saves a new record,
            /// true takes it from receipt.PackageRecords and updates the stored one. Example:
            /// Quantity 1 plus 3 becomes 4 before saving. A refused call returns false and saves
            /// nothing.
            /// </summary>
            public bool CainiaoHandoverContentSubbagAdd(AliReceiptRecord receipt, int Quantity, ReceiptRecord record, bool isUpdate)
            {
                if (!isUpdate)
                    if (ReceiptRecordBLL.CreateInstance().CainiaoHandoverContentSubbagAdd(receipt.HandoverData.HandoverContentCode, Quantity, record.Packages.First().CurrentShop, receipt.TopUserKey))
                    {
                        receipt.Quantity = receipt.Quantity + Quantity;
                        return ReceiptRecordBLL.CreateInstance().SaveReceiptRecord(receipt);
                    }
                    else
                    {
                        return false;
                    }
                else
                    if (ReceiptRecordBLL.CreateInstance().CainiaoHandoverContentSubbagAdd(receipt.HandoverData.HandoverContentCode, Quantity, receipt.PackageRecords.First().CurrentShop, receipt.TopUserKey))
                {
                    receipt.Quantity = receipt.Quantity + Quantity;
                    return ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(receipt);
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Throws on an empty list, shows the wait state and runs OnSubmit on a worker thread;
            /// the callback reports only overall success or error, while per-row results stay in
            /// each record's Status and Message.
            /// </summary>
            internal void Submit(ReceiptRecord[] records)
            {
                if (records == null || records.Length == 0)
                {
                    throw new ArgumentNullException("records");
                }

                this.IsWaiting = true;
                ThreadProxy.Execute<ReceiptRecord[]>(this.OnSubmit, records, result =>
                {
                    this.WaitMessage = null;
                    this.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("已提交完成，详情请看列表");
                    }

                });

            }

            /// <summary>
            /// Sends records one by one with a progress message. Submitted rows are skipped, rows
            /// failing validation get Error with their messages, and the rest are committed as
            /// drafts and saved. Their orders' packets are then marked as received, and for door
            /// pickup the pickup address is remembered per transfer warehouse.
            /// </summary>
            private void OnSubmit(ReceiptRecord[] records)
            {
                if (records == null || records.Length == 0)
                {
                    throw new ArgumentNullException("records");
                }
                int index = 0;

                foreach (var record in records)
                {
                    index++;
                    this.WaitMessage = $"正在提交第 {index}/{records.Length} 笔交接单...";

                    if (record.Status != SubmitStatus.Submitted)
                    {
                        // record.Error is the ReceiptRecord validation summary, so nothing is sent
                        // when a warehouse, address, package, courier or quantity rule fails.
                        var error = record.Error;
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            record.Status = SubmitStatus.Error;
                            record.Message = error;
                        }
                        else if (this._fourPXFunc != null)
                        {
                            this.SubmitFourPX(record);
                        }
                        else
                        {
                            // The loop runs once per record unless a rejected LP package is
                            // removed and packages remain, in which case continue retries the
                            // smaller receipt; every other path reaches the break.
                            while (true)
                            {
                                try
                                {
                                    #region
                                    AliReceiptRecord receipt = new AliReceiptRecord()
                                    {
                                        PackageRecords = record.Packages.ToArray(),
                                        PackageCount = record.Packages.Count,
                                        PickupAddress = record.PickupAddress,
                                        EstimateWeight = Math.Round(record.Packages.Sum(p => p.Weight), 3),
                                        State = CaiNiaoHandoverBigPackState.draft,
                                        AppointmentType = record.AppointmentType,
                                        DomesticTrackingNo = record.DomesticTrackingNo,
                                        WlbDomesticLogistic = record.WlbDomesticLogistic,
                                    };
                                    receipt.HandoverData = ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverCommit(receipt);
                                    // For batch receipts with a positive Quantity, saving happens
                                    // inside CainiaoHandoverContentSubbagAdd, and only when the
                                    // subbag call succeeds; other receipts are saved directly.
                                    if (record.AppointmentType == AppointmentType.batch && record.Quantity > 0)
                                    {
                                        Thread.Sleep(2000);
                                        this.CainiaoHandoverContentSubbagAdd(receipt, record.Quantity, record, false);
                                    }
                                    else
                                    {
                                        ReceiptRecordBLL.CreateInstance().SaveReceiptRecord(receipt);
                                    }


                                    record.Status = SubmitStatus.Submitted;

                                    // Collects each affected order once, matched by ID and shop
                                    // identity, flags every submitted packet's IsReceipt, and
                                    // calls GetIsReceipt after each change before passing the
                                    // orders to ReceiptMark.
                                    var datas = new List<AliOrder>();
                                    var packages = record.Packages.ToArray();
                                    for (int j = 0; j < packages.Length; j++)
                                    {
                                        var p = packages[j];
                                        var rs = this._orderBLL.Datas.ToArray();
                                        var data = rs.FirstOrDefault(o => o.OrderPacketInfoList.Contains(i => i.PackageCode == p.PackagerID));
                                        if (data != null)
                                        {
                                            // A second packet of an order already collected
                                            // updates the collected instance and moves to the next
                                            // package.
                                            if (datas.FirstOrDefault(o => o.ID == data.ID && o.CurrentShop.ShopIdentity == data.CurrentShop.ShopIdentity) != null)
                                            {
                                                datas.FirstOrDefault(o => o.ID == data.ID && o.CurrentShop.ShopIdentity == data.CurrentShop.ShopIdentity)
                                                .OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == p.PackagerID)
                                                .IsReceipt = true;
                                                datas.FirstOrDefault(o => o.ID == data.ID)
                                                .GetIsReceipt();
                                                continue;
                                            }
                                            data.OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == p.PackagerID)
                                            .IsReceipt = true;
                                            data.GetIsReceipt();
                                            datas.Add(data);
                                        }
                                    }

                                    this._orderBLL.ReceiptMark(datas.ToArray());
                                    // Only door pickup receipts record their pickup address, and
                                    // the mapping is saved at once so the choice survives a
                                    // restart.
                                    if (record.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.cainiao_pickup)
                                    {
                                        if (this.AddressCorresponding.ContainsKey(record.Warehouse.TransferOfWarehouseID))
                                        {
                                            this.AddressCorresponding[record.Warehouse.TransferOfWarehouseID] = record.PickupAddress.AddressId;
                                        }
                                        else
                                        {
                                            this.AddressCorresponding.Add(record.Warehouse.TransferOfWarehouseID, record.PickupAddress.AddressId);
                                        }
                                        this.SaveAddressCorresponding();
                                    }
                                    // Clearing Message and attaching the AliReceiptRecord lets
                                    // printing and the subbag links use its HandoverData;
                                    // IsRemvoeSubmit is reset because the earlier error no longer
                                    // applies.
                                    record.Message = "";
                                    record.Receipt = receipt;
                                    record.IsRemvoeSubmit = false;
                                    #endregion
                                }
                                catch (Exception ex)
                                {
                                    // Example: the error text Parcel order LP00012345 status is
                                    // pickup success gives lp LP00012345; the user is asked before
                                    // that package is removed from the receipt.
                                    Regex regex = new Regex(@"Parcel order (LP\d+) status is pickup success");

                                    if (regex.IsMatch(ex.Message))
                                    {
                                        string lp = regex.Match(ex.Message).Groups[1].Value;

                                        if (record.Packages.Contains(p => p.LPLNumber == lp) && MessageBoxHelper.Confirm($"包裹号：{lp} 不支持组包，移除该包裹?"))
                                        {
                                            record.Packages.Remove(record.Packages.FirstOrDefault(p => p.LPLNumber == lp));

                                            if (record.Packages.IsEmptyAndGreaterThanZero())
                                            {
                                                continue;
                                            }

                                            // A receipt emptied by the removal is marked Error and
                                            // OnSubmit returns.
                                            record.Status = SubmitStatus.Error;
                                            record.Message = "交接单里包裹为空";
                                            return;
                                        }
                                    }

                                    record.Status = SubmitStatus.Error;
                                    record.Message = ex.Message;
                                    Logger.Info("组包错误:" + ex.Message + ";错误详情:" + ex.StackTrace);

                                    // The same pattern that RemvoeSubmit_Click parses; a match
                                    // sets IsRemvoeSubmit so the row offers to remove the named
                                    // package.
                                    regex = new Regex(@"包裹订单([\sa-zA-Z0-9]+)已经交接");
                                    if (regex.IsMatch(record.Message))
                                    {
                                        record.IsRemvoeSubmit = true;
                                    }
                                }
                                break;
                            }
                        }
                    }

                }
            }
            /// <summary>
            /// Checks both arguments, shows the wait state and runs OnPrint on a worker thread;
            /// PrintCallback opens the joined file.
            /// </summary>
            internal void Print(string saveFile, params ReceiptRecord[] records)
            {
                if (string.IsNullOrWhiteSpace(saveFile)) throw new ArgumentNullException("saveFile");

                if (records == null || records.Length == 0) throw new ArgumentNullException("records");

                this.IsWaiting = true;
                ThreadProxy.Execute<ReceiptRecord[], string, string>(this.OnPrint, records, saveFile, this.PrintCallback, saveFile);
            }

            /// <summary>
            /// Downloads the handover PDF of each non-self_post receipt, using its saved
            /// HandoverContentId and first package's shop, and joins all downloads into saveFile. A
            /// failure, or a self_post receipt, only writes the error into that receipt's Message
            /// and the loop continues.
            /// </summary>
            private string OnPrint(ReceiptRecord[] records, string saveFile)
            {
                var bytesItems = new List<Byte[]>();
                int num = 0;
                foreach (var receipt in records)
                {
                    try
                    {
                        if (receipt.Warehouse.LanShouWarehouse != CaiNiaoHandoverType.self_post)
                        {
                            // num counts only receipts actually fetched, so the progress can show
                            // fewer than records.Length.
                            num++;
                            this.WaitMessage =
                            $"正在生成第 {num} / {records.Length} 条记录打印面单...";
                            var bytes = ReceiptRecordBLL.CreateInstance().CainiaoHandoverPdfGet(receipt.Receipt.HandoverData.HandoverContentId, receipt.Packages.FirstOrDefault().CurrentShop);
                            bytesItems.Add(bytes);
                        }
                        else
                        {
                            throw new Exception("自寄订单组包后贴国内快递面单");
                        }
                    }
                    catch (Exception ex)
                    {
                        receipt.Message = ex.Message;
                    }
                }

                LogisticsClientHelper.JointBytes(bytesItems, saveFile);

                // After the file is written, every record passed in is set to Printed.
                foreach (var item in records)
                    item.Status = SubmitStatus.Printed;

                return saveFile;
            }
            /// <summary>
            /// Clears the wait state and either shows the error or opens the produced PDF with its
            /// default application.
            /// </summary>
            private void PrintCallback(ThreadProxyCallbackResult obj)
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    ProcessHelper.OpenFile(obj.Result as string);
                }
            }
        }

        /// <summary>
        /// One receipt row: its Warehouse key, packages, addresses, submit state and, once
        /// submitted, the saved AliReceiptRecord. It is written to JSON by WriteAllText.
        /// </summary>
        [Serializable]
        private class ReceiptRecord : INotifyPropertyChanged, IDataErrorInfo
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private int _index;
            private ObservableCollection<PackageRecord> _packages;
            private double _totalWeight;
            private Address[] _pickupAddresss;
            private Address _pickupAddress;
            private Address _refundAddress;
            private string _message;
            private SubmitStatus _status;
            private bool _isRemvoeSubmit;
            private AppointmentType _appointmentType;
            private string _domesticTrackingNo;
            private WlbDomesticLogistics _wlbDomesticLogistic;
            /// <summary>
            /// Starting at 1 lets a new batch receipt pass the Quantity rule without user input.
            /// </summary>
            private int _quantity = 1;

            /// <summary>
            /// Packages is set only when the packages array passes IsEmptyAndGreaterThanZero,
            /// otherwise it stays null, which the list filter hides and the Packages rule reports.
            /// A null warehouse throws. Batch mode gives AppointmentType batch, otherwise bigbag.
            /// </summary>
            public ReceiptRecord(Warehouse warehouse, PackageRecord[] packages, bool IsBatchSubscribe)
            {
                if (packages.IsEmptyAndGreaterThanZero())
                {
                    this.Packages = new ObservableCollection<PackageRecord>(packages);
                }
                this.Warehouse = warehouse ?? throw new ArgumentNullException("warehouse");
                if (IsBatchSubscribe)
                {
                    this.AppointmentType = AppointmentType.batch;
                }
                else
                {
                    this.AppointmentType = AppointmentType.bigbag;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public int Index
            {
                get { return this._index; }
                set
                {
                    if (this._index != value)
                    {
                        this._index = value;
                        this.OnPropertyChanged("Index");
                    }
                }
            }

            public Warehouse Warehouse { get; private set; }

            /// <summary>
            /// TotalWeight is computed only when the collection is replaced; adding or removing
            /// packages does not update it, which is why IndexConvert recomputes it.
            /// </summary>
            public ObservableCollection<PackageRecord> Packages
            {
                get { return this._packages; }
                private set
                {
                    if (this._packages != value)
                    {
                        this._packages = value;
                        this.OnPropertyChanged("Packages");
                        this.TotalWeight = Math.Round(this.Packages.Sum(p => p.Weight), 3);
                    }
                }
            }

            public double TotalWeight
            {
                get { return this._totalWeight; }
                set
                {
                    if (this._totalWeight != value)
                    {
                        this._totalWeight = value;
                        this.OnPropertyChanged("TotalWeight");
                    }
                }
            }

            /// <summary>
            /// The pickup addresses offered for this receipt, filled from the shop's warehouse
            /// addresses; PickupAddress is the one chosen among them.
            /// </summary>
            public Address[] PickupAddresss
            {
                get { return this._pickupAddresss; }
                set
                {
                    if (this._pickupAddresss != value)
                    {
                        this._pickupAddresss = value;
                        this.OnPropertyChanged("PickupAddresss");
                    }
                }
            }

            public Address PickupAddress
            {
                get { return this._pickupAddress; }
                set
                {
                    if (this._pickupAddress != value)
                    {
                        this._pickupAddress = value;
                        this.OnPropertyChanged("PickupAddress");
                    }
                }
            }

            public Address RefundAddress
            {
                get { return this._refundAddress; }
                set
                {
                    if (this._refundAddress != value)
                    {
                        this._refundAddress = value;
                        this.OnPropertyChanged("RefundAddress");
                    }
                }
            }

            public string Message
            {
                get { return this._message; }
                set
                {
                    if (this._message != value)
                    {
                        this._message = value;
                        this.OnPropertyChanged("Message");
                    }
                }
            }

            public SubmitStatus Status
            {
                get { return this._status; }
                set
                {
                    if (this._status != value)
                    {
                        this._status = value;
                        this.OnPropertyChanged("Status");
                    }
                }
            }

            /// <summary>
            /// True when the last submit failed with the already-handed-over message; it enables
            /// the link handled by RemvoeSubmit_Click.
            /// </summary>
            public bool IsRemvoeSubmit
            {
                get { return this._isRemvoeSubmit; }
                set
                {
                    if (this._isRemvoeSubmit != value)
                    {
                        this._isRemvoeSubmit = value;
                        this.OnPropertyChanged("IsRemvoeSubmit");
                    }
                }
            }

            public AppointmentType AppointmentType
            {
                get { return this._appointmentType; }
                set
                {
                    if (this._appointmentType != value)
                    {
                        this._appointmentType = value;
                        this.OnPropertyChanged("AppointmentType");
                    }
                }
            }

            public string DomesticTrackingNo
            {
                get { return this._domesticTrackingNo; }
                set
                {
                    if (this._domesticTrackingNo != value)
                    {
                        this._domesticTrackingNo = value;
                        this.OnPropertyChanged("DomesticTrackingNo");
                    }
                }
            }

            public WlbDomesticLogistics WlbDomesticLogistic
            {
                get { return this._wlbDomesticLogistic; }
                set
                {
                    if (this._wlbDomesticLogistic != value)
                    {
                        this._wlbDomesticLogistic = value;
                        this.OnPropertyChanged("WlbDomesticLogistic");
                    }
                }
            }

            public int Quantity
            {
                get { return this._quantity; }
                set
                {
                    if (this._quantity != value)
                    {
                        this._quantity = value;
                        this.OnPropertyChanged("Quantity");
                    }
                }
            }

            /// <summary>
            /// Joins the messages of every rule that applies, one per line, or returns null when
            /// all pass. Warehouse and PickupAddress are always checked; Packages for the three
            /// known handover types; courier and tracking number only for self_post; Quantity only
            /// in batch mode. Example: an Unknown warehouse with no pickup address gives two lines.
            /// </summary>
            public string Error
            {
                get
                {
                    var errors = new List<string>();
                    errors.Add(this["Warehouse"]);
                    errors.Add(this["PickupAddress"]);
                    if (this.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.cainiao_pickup)
                    {
                        errors.Add(this["Packages"]);
                    }
                    else if (this.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.self_post)
                    {
                        errors.Add(this["Packages"]);
                        errors.Add(this["WlbDomesticLogistic"]);
                        errors.Add(this["DomesticTrackingNo"]);
                    }
                    else if (this.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.self_send)
                    {
                        errors.Add(this["Packages"]);
                    }
                    if (this.AppointmentType == AppointmentType.batch)
                    {
                        errors.Add(this["Quantity"]);
                    }
                    errors.RemoveAll(e => string.IsNullOrWhiteSpace(e));
                    if (errors.Count > 0)
                        return string.Join(Environment.NewLine, errors);
                    return null;
                }
            }

            /// <summary>
            /// Per-field checks for IDataErrorInfo; a name not listed, or a rule that passes, gives
            /// null.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Warehouse":
                            if (this.Warehouse.LanShouWarehouse == CaiNiaoHandoverType.Unknown)
                                return "不支持该揽收仓。";
                            break;
                        case "Packages":
                            if (this.Packages == null || this.Packages.Count == 0)
                                return "当前记录不包含任何包裹，请先添加包裹。";
                            // A receipt may not carry a package already submitted elsewhere,
                            // marked by IsSubmitted.
                            if (this.Packages.Contains(r => r.IsSubmitted))
                                return "当前记录包含已提交过的包裹，请先移除已提交的包裹。";
                            break;
                        case "Quantity":
                            if (this.Quantity <= 0)
                                return "大包数量需大于零的整数";
                            break;
                        case "PickupAddress":
                            if (this.PickupAddress == null)
                                return "请先选择揽收地址。";
                            break;
                        case "WlbDomesticLogistic":
                            if (this.WlbDomesticLogistic == null)
                                return "请选择快递公司";
                            break;
                        case "DomesticTrackingNo":
                            if (string.IsNullOrWhiteSpace(this.DomesticTrackingNo))
                                return "请输入快递单号";
                            break;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Set by OnSubmit after a successful commit; printing reads its HandoverData and the
            /// subbag handlers pass it on.
            /// </summary>
            public AliReceiptRecord Receipt { get; set; }

            /// <summary>
            /// Taken from the first package and ignored in JSON, so saved receipts do not embed
            /// shop objects.
            /// </summary>
            [JsonIgnore]
            public OnlineShop CurrentShop
            {
                get { return this.Packages?.FirstOrDefault()?.CurrentShop; }
            }
        }

        /// <summary>
        /// Grouping key for receipts: pickup type plus transfer warehouse ID and name. Equality
        /// compares all three, as PackageGrouping's GroupBy and its Equals check rely on.
        /// </summary>
        private class Warehouse : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private CaiNiaoHandoverType _lanShouWarehouse;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public Warehouse(CaiNiaoHandoverType lanShouWarehouse, string transferOfWarehouseID, string transferOfWarehouse)
            {
                this.LanShouWarehouse = lanShouWarehouse;
                this.TransferOfWarehouseID = transferOfWarehouseID;
                this.TransferOfWarehouse = transferOfWarehouse;
            }

            public CaiNiaoHandoverType LanShouWarehouse
            {
                get { return this._lanShouWarehouse; }
                set
                {
                    if (this._lanShouWarehouse != value)
                    {
                        this._lanShouWarehouse = value;
                        this.OnPropertyChanged("LanShouWarehouse");
                    }
                }
            }

            public string TransferOfWarehouse { get; }

            public string TransferOfWarehouseID { get; }

            public override bool Equals(object obj)
            {
                var other = obj as Warehouse;
                return other != null && this.LanShouWarehouse == other.LanShouWarehouse && this.TransferOfWarehouseID == other.TransferOfWarehouseID && this.TransferOfWarehouse == other.TransferOfWarehouse;
            }

            public override int GetHashCode()
            {
                // The three values are joined with newlines and the string's hash is used, so
                // equal keys hash alike; for example cainiao_pickup, T1 and Hub become three lines
                // hashed together, and a null field joins as empty.
                return string.Join(Environment.NewLine, new object[] { this.LanShouWarehouse, this.TransferOfWarehouseID, this.TransferOfWarehouse }).GetHashCode();
            }
        }

        /// <summary>
        /// Row state: a receipt starts Waiting, becomes Submitted or Error in OnSubmit and Printed
        /// in OnPrint; the Display names are the texts shown in the list.
        /// </summary>
        public enum SubmitStatus
        {
            [Display(Name = "待提交")]
            Waiting = 0,
            [Display(Name = "已提交")]
            Submitted = 1,
            [Display(Name = "异常")]
            Error = 2,
            [Display(Name = "已打印")]
            Printed = 3,
        }
    }
}
