/*
 * Builds the 4PX big-package variant of the handover window. The constructor fills the option
 * lists and creates a ViewModel from the given small-package records, warehouse addresses, scan
 * flag and lookup function. Given records and scanned ones go through the same steps:
 * ReceiptRecordBLL.CheckFourPXPackage, then conversion to PackageRecord, then grouping and address
 * mapping. _packetMaps is shared by every step so that a package ID is only taken once. Submitting
 * turns a receipt's packages back into FourPXPackageRecord and saves them under its domestic
 * tracking number. The outcome is recorded on the receipt itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.FourPXBig;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 4PX 大包交接：同一窗口与视图模型的第二种方式。小包按物流方式分成大包（大包的“转单仓”即物流方式），
    /// 大包经国内快递寄到 4PX（交接方式为快递运输到仓库，大包号即所填的快递单号），提交时存入 FourPXBig 库。
    /// </summary>
    public partial class ReceiptCreate
    {
        public ReceiptCreate(FourPXPackageRecord[] records, WarehouseAddressInfo[] addresses, bool isScanning, Func<int, string, FourPXPackageRecord> func)
        {
            InitializeComponent();
            // Each array instance is shared by a list box and a combo box pair, so both controls
            // of a pair show the same values.
            int[] mn = new int[] { 200, 500, 800, 979 };
            int[] array = new int[] { 20, 30, 50 };
            this._listBox.ItemsSource = mn;
            this._listBox1.ItemsSource = mn;
            this._combBox.ItemsSource = array;
            this._combBox1.ItemsSource = array;
            this.txtCode.Focus();
            // The view model is kept in _viewModel and used as DataContext, and building it
            // already groups any given records before the window shows.
            this.DataContext = this._viewModel = new ViewModel(this, records, addresses, isScanning, func);
        }

        private partial class ViewModel
        {
            /// <summary>
            /// 页面的扫描查找（扫描方式, 输入）→ 小包记录；不为空即 4PX 方式
            /// </summary>
            private Func<int, string, FourPXPackageRecord> _fourPXFunc;

            /// <summary>
            /// 所给各店铺仓库地址的合并（页面按店铺顺序给出，记录里的店铺都取这份揽收地址）
            /// </summary>
            private WarehouseAddressInfo _fourPXAddress;

            public ViewModel(ReceiptCreate owner, FourPXPackageRecord[] records, WarehouseAddressInfo[] addresses, bool isScanning, Func<int, string, FourPXPackageRecord> func)
            {
                this.Owner = owner;
                // Only func is required here: null records and null addresses are tolerated below,
                // but a null lookup throws at once.
                this._fourPXFunc = func ?? throw new ArgumentNullException("func");
                this._shopMaps = new ConcurrentDictionary<int, OnlineShop>();
                this._packetMaps = new ConcurrentDictionary<string, OrderPacketInfo>();
                this.voice = new SpeechLib.SpVoice();
                this.flag = SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync;
                // 4PX receipts get their own file name, apart from the Ali handover files used by
                // the other constructor.
                this.path = Path.Combine(AppUtility.SettingsPath, "FourPXReceiptRecords.json");
                this.Addresses = new Dictionary<string, WarehouseAddressInfo>();
                // AddressCorresponding starts empty in this mode, whereas the order-based
                // constructor fills it from GetAddressCorresponding.
                this.AddressCorresponding = new Dictionary<string, long>();
                // self_post is the only handover type offered, which matches the LanShouWarehouse
                // that ToFourPXPackage gives every package.
                this.CaiNiaoHandoverTypes = new[] { CaiNiaoHandoverType.self_post };
                // A null addresses array, null entries and entries without PickUpAddress are all
                // dropped. If nothing is left, the merged address holds an empty list.
                var infos = (addresses ?? new WarehouseAddressInfo[0]).Where(a => a?.PickUpAddress != null).ToArray();
                // All remaining pickup addresses are flattened into one object. For example, two
                // shops with 2 and 1 pickup addresses give one WarehouseAddressInfo holding 3.
                this._fourPXAddress = new WarehouseAddressInfo { PickUpAddress = infos.SelectMany(a => a.PickUpAddress).ToArray() };
                this.IsScanning = isScanning;
                this.LoadWlbDomesticLogisticses();
                if (records != null && records.Length > 0)
                {
                    var refused = new List<string>();
                    var packages = new List<PackageRecord>();
                    foreach (var record in records)
                    {
                        // Each given record is checked with scan type 1 and its own PackagerID as
                        // input. Because ToFourPXPackage registers each accepted ID at once,
                        // ContainsKey also sees earlier records of this same array, so a repeated
                        // ID later in the array reaches the check as already added.
                        var reason = ReceiptRecordBLL.CreateInstance().CheckFourPXPackage(record, 1, record?.PackagerID, this._packetMaps.ContainsKey);
                        if (reason != null)
                            refused.Add(reason);
                        else
                            packages.Add(this.ToFourPXPackage(record));
                    }
                    // All accepted records are grouped in one call. If every record was refused,
                    // the empty list returns early there.
                    this.GroupFourPXPackages(packages);
                    // Refused reasons are shown together, one per line, after the accepted
                    // packages have been grouped.
                    if (refused.Count > 0)
                        MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, refused));
                }
                // 所给的小包先按每单包裹数与每包重量分成大包（Receipts 为空时 PackageGrouping 才分），扫描再往里加
                if (this.Receipts == null)
                    this.Receipts = new ObservableCollection<ReceiptRecord>();
            }

            /// <summary>
            /// 小包记录成为列表中的包裹；其包裹号记入已添加（移除时放开，见 RemoveReceipt/RemovePackage）。
            /// </summary>
            private PackageRecord ToFourPXPackage(FourPXPackageRecord record)
            {
                // The map serves only as a set of package IDs here, so the value is null. For an
                // ID already present, TryAdd returns false and the map is left unchanged.
                this._packetMaps.TryAdd(record.PackagerID, null);
                return new PackageRecord()
                {
                    CurrentShop = record.CurrentShop,
                    LPLNumber = record.LPLNumber,
                    OrderNumber = record.OrderNumber,
                    PackagerID = record.PackagerID,
                    OrderID = record.OrderID,
                    Weight = Math.Round(record.Weight, 3),
                    LanShouWarehouse = CaiNiaoHandoverType.self_post,
                    TransferOfWarehouseID = record.LogisticsMode?.Code,
                    TransferOfWarehouse = record.LogisticsMode?.Name,
                };
            }

            private void GroupFourPXPackages(List<PackageRecord> packages)
            {
                // An empty list returns before grouping, address mapping or a list refresh.
                if (packages.Count == 0)
                    return;
                this.PackageGrouping(packages);
                // Every distinct shop among the packages, by ShopIdentity, is mapped to the same
                // merged 4PX address.
                this.AddressConvert(packages.Select(p => p.CurrentShop).DistinctBy(s => s.ShopIdentity).ToDictionary(s => s.ShopIdentity, s => this._fourPXAddress));
                this.AddressesConvert();
                // The list is refreshed last, so new packages appear only after grouping and
                // address conversion are done.
                this.Owner.listView.Refresh();
            }

            /// <summary>
            /// 扫描一个小包：找到且可加入时分入大包并播报其物流方式，否则提示原因（开了语音时播报“重复”或“失败”）。
            /// </summary>
            private void FindAndAddFourPXPackage(string scanInput)
            {
                // The current ScanType decides how the raw input is looked up. The check then
                // receives the result, which may be null, together with the same input.
                var record = this._fourPXFunc(this.ScanType, scanInput);
                var errorMessage = ReceiptRecordBLL.CreateInstance().CheckFourPXPackage(record, this.ScanType, scanInput, this._packetMaps.ContainsKey);
                if (errorMessage == null)
                {
                    var package = this.ToFourPXPackage(record);
                    this.GroupFourPXPackages(new List<PackageRecord> { package });
                    // On success the logistics name is spoken whether or not IsNeedPlayVoice is
                    // set. A null name is spoken as "失败".
                    this.SpeakFourPX(package.TransferOfWarehouse ?? "失败");
                    return;
                }
                MessageBoxHelper.ShowMessage(errorMessage);
                if (this.IsNeedPlayVoice)
                    this.SpeakFourPX(errorMessage.Contains("重复") ? "重复" : "失败");
            }

            private void SpeakFourPX(string text)
            {
                try
                {
                    // Speaking an empty string with SVSFPurgeBeforeSpeak drops any queued speech,
                    // so each scan's announcement replaces the previous one instead of waiting
                    // behind it.
                    voice.Speak("", SpeechLib.SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                    // Any speech failure is swallowed by the empty catch, so a missing voice does
                    // not stop scanning.
                    voice.Speak(text, flag);
                }
                catch
                {
                }
            }

            /// <summary>
            /// 提交一个大包：以快递单号为大包号存入 FourPXBig 库。
            /// </summary>
            private void SubmitFourPX(ReceiptRecord record)
            {
                try
                {
                    // This rebuilds the records in reverse of ToFourPXPackage: the transfer
                    // warehouse name and ID become the LogisticsMode again.
                    var packages = record.Packages.Select(p => new FourPXPackageRecord()
                    {
                        CurrentShop = p.CurrentShop,
                        OrderID = p.OrderID,
                        OrderNumber = p.OrderNumber,
                        PackagerID = p.PackagerID,
                        LPLNumber = p.LPLNumber,
                        Weight = p.Weight,
                        LogisticsMode = new LogisticsMode(p.TransferOfWarehouse, p.TransferOfWarehouseID),
                    }).ToArray();
                    // The domestic tracking number serves as the big-package number the packages
                    // are saved under.
                    ReceiptRecordBLL.CreateInstance().SaveFourPXReceipt(record.DomesticTrackingNo, packages);
                    record.Status = SubmitStatus.Submitted;
                    record.Message = "";
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown. The failure stays visible on the record
                    // through Status and Message, and the stack trace goes to the log.
                    record.Status = SubmitStatus.Error;
                    record.Message = ex.Message;
                    Logger.Info("4PX组包错误:" + ex.Message + ";错误详情:" + ex.StackTrace);
                }
            }
        }
    }
}
