/*
 * Builds, edits and submits the online-shipment rows (WarehouseOrder) for a set of platform
 * orders. The constructor flattens merged orders, reads several small text settings files, then
 * passes a job to ThreadProxy.Execute that loads the logistics service lists and insurance rules
 * and runs Init, with DefaultCallback as the completion step. Init fetches seller addresses per
 * shop and turns each eligible package into a row with receiver, addresses and declared products,
 * added to Datas. Later UI actions (MappingWays, SetDefaultItem, Reseet, Remove, BatchSubmit,
 * BatchSubmitNew) edit or push those rows. Datas, AddressInfo, the two logistics lists and
 * _declareSetterInfo are the state the methods share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.ViewModels
{

    /// <summary>
    /// QuickOnliinSubmitViewModel.
    /// </summary>
    public class QuickOnlineSubmitViewModels : INotifyPropertyChanged
    {

        public const string LogisticsCompany = "线上发货";
        /// <summary>
        /// 提示运单号由速卖通分配
        /// </summary>
        public const string EmptyTrackingNumber = "运单号由速卖通提供，请等待速卖通分配后再获取！";
        /// <summary>
        /// Taken from QuickOnlineSubmitBLL.Current in the constructor; it supplies seller addresses
        /// per shop and normalises phone numbers for both SetReceiver and Reseet.
        /// </summary>
        private QuickOnlineSubmitBLL _quickOnlineSubmitBll;
        /// <summary>
        /// Overwritten on every GetDeclareProducts call with the setter of the shop being
        /// processed, so after a batch it holds the setter of the last shop handled, not a per-row
        /// value.
        /// </summary>
        private DeclareSetterInfo _declareSetterInfo;
        private Window _owner;
        /// <summary>
        /// Set to true only inside Init, when the address dialog is declined, immediately before
        /// the owner window is closed.
        /// </summary>
        public bool IsAdessError = false;
        /// <summary>
        /// 保存合并配置的路径.
        /// </summary>
        private string _saveMergeConfigPath;
        /// <summary>
        /// 配置文件路径
        /// </summary>
        private string _configlogisticsAddress;
        /// <summary>
        /// 是否合并包裹.
        /// </summary>
        private string IsMerge;

        /// <summary>
        /// 订单业务逻辑类
        /// </summary>
        public readonly MSOrderBLL OrderBLL;



        /// <summary>
        /// 取件方式.
        /// </summary>
        private PickupType[] _pickupTypes;


        /// <summary>
        /// 取件方式.
        /// </summary>
        public PickupType[] PickupTypes
        {
            get { return _pickupTypes; }
            set
            {
                // Reference comparison: assigning a new array with the same contents still raises
                // PropertyChanged, while reassigning the same array instance does not.
                if (_pickupTypes != value)
                {
                    _pickupTypes = value;
                    OnPropertyChanged("PickupTypes");
                }
            }
        }

        /// <summary>
        /// 正在加载数据状态.
        /// </summary>
        public bool IsInitDatasIng = false;

        /// <summary>
        /// 线上发货窗口（Warehouse.LogisticsSubmit）的数据：读出本窗口的设置后，在后台取线上物流服务、国内快递
        /// 并由订单生成发货单（Init），完成后 DefaultCallback 收尾。
        /// </summary>
        /// <param name="orderBLL">订单页的订单业务</param>
        /// <param name="orders">要提交的订单（合并订单在内）</param>
        /// <param name="owner">线上发货窗口（地址出错取消时关闭它）</param>
        /// <param name="isMerge">包裹设置里选的合并申报："true"、"false"，空为按店铺设置</param>
        public QuickOnlineSubmitViewModels(MSOrderBLL orderBLL, AliOrder[] orders, Window owner, string isMerge = null)
        {
            // Fields are stored first because the background job started at the end of the
            // constructor calls Init, which reads OrderBLL, IsMerge and _owner.
            this.OrderBLL = orderBLL;
            this._owner = owner;
            this.IsMerge = isMerge;
            this._quickOnlineSubmitBll = QuickOnlineSubmitBLL.Current;
            // Orders holds the flattened list (children instead of merged parents) and is what
            // Reseet searches by OrderID, while Init receives the original, unflattened array.
            this.Orders = GetOrders(orders);
            this.Datas = new ObservableCollection<WarehouseOrder>();
            // Distinct drops duplicate enum values, so two names sharing one underlying number
            // appear once in the pickup choice list.
            this.PickupTypes = Enum.GetValues(typeof(PickupType)).Cast<PickupType>().Distinct().ToArray();
            // Holds the service ids that SetShowOnlineLogisticsServices uses to filter the
            // international logistics list; an empty or missing file means no filtering.
            this._fileName = Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "OnlineLogisticsService.txt");
            // GetDatasFile creates the settings folder when missing, so the later writes to this
            // path do not fail on a missing directory.
            this._saveMergeConfigPath = GetDatasFile("AutoMergeProduct", "txt");
            // the addresses chosen per shop in WarehouseLogisticsSetter (its saved setter's "addressList")
            this._configlogisticsAddress = Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDeliveryLigisticsSetter.txt");
            // configUrl and pathSku have to be assigned before ReadConfig and ReadPrintSku run on
            // the next lines, because both read from these paths.
            this.configUrl = GetDatasFile("RemindWeight", "txt");
            this.pathSku = GetDatasFile("PrintSku", "txt");
            this.ReadConfig();
            this.ReadPrintSku();
            // Going through the property setter: when the file says true the value changes from
            // false, so SaveMergeProductConfig writes the same value back; when it is false
            // nothing changes and nothing is written.
            this.IsAutoMergeProduct = GetMergeProductProConfig();
            if (File.Exists(IsFilePath()))
            {
                bool isOld;
                // Only text that bool.TryParse accepts as true sets the flag; missing, false or
                // unparsable content leaves IsTheOldCersion false.
                this.IsTheOldCersion = bool.TryParse(File.ReadAllText(IsFilePath()), out isOld) && isOld;
            }
            if (File.Exists(FilePath()))
            {
                // When the file is absent LogisticsServiceOld stays null, which
                // SaveWarehouseHidden checks only in its false branch.
                this.LogisticsServiceOld = File.ReadAllLines(FilePath());
            }
            // Both flags are cleared again in DefaultCallback, whatever the outcome of the job,
            // including an error.
            this.IsInitDatasIng = true;
            this.IsWaiting = true;
            this.WaitMessage = "正在加载线上物流服务与投保配置...";
            // GetWarehouseHidden runs before Init because SetDeclProAndRecord, called from Init,
            // looks up entries in WlbDomesticLogisticses. Init's bool becomes result.Result for
            // DefaultCallback.
            ThreadProxy.Execute(() =>
            {
                GetWarehouseHidden();
                // the insurance rules (the lists' insurance boxes read them) come from the program server too
                AliInsureConfiguration.Refresh();
                var insures = AliInsureConfiguration.Datas;
                return Init(orders);
            }, DefaultCallback);
        }




        /// <summary>
        /// 获取P2P的配置文件.
        /// </summary>
        /// <returns></returns>
        private bool GetConfigDatas()
        {
            // A missing file counts as true; a present file yields its parsed value, and text that
            // does not parse yields false because TryParse sets the out value to false.
            bool result = false;
            if (File.Exists(GetDatasFile("InitializeMapping", "txt")))
            {
                bool.TryParse(File.ReadAllText(this.GetDatasFile("InitializeMapping", "txt"), System.Text.Encoding.UTF8), out result);
            }
            else
            {
                result = true;
            }
            return result;
        }

        private string GetDatasFile(string fileName, string format)
        {
            // Every settings file built here lives directly under AppUtility.SettingsPath, e.g.
            // ("RemindWeight", "txt") gives SettingsPath\RemindWeight.txt.
            string path = AppUtility.SettingsPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return Path.Combine(path, fileName + "." + format);
        }


        private AliOrder[] GetOrders(AliOrder[] orders)
        {
            // Flattens one level only: a merged order contributes its ChildOrders as they are, an
            // unmerged order contributes itself, in input order.
            List<AliOrder> newOrders = new List<AliOrder>();
            foreach (AliOrder order in orders)
            {
                if (order.MergeFlag)
                {
                    newOrders.AddRange(order.ChildOrders);
                }
                else
                {
                    newOrders.Add(order);
                }
            }
            return newOrders.ToArray();
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Wait state is reset before any dialog so the busy indicator is gone while a message
            // or the setter window is shown.
            this.IsInitDatasIng = false;
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;
            if (result != null)
            {
                // Errors raised inside the job are shown in a message box; a false result does
                // nothing more.
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else if (result.Result is bool && (bool)result.Result)
                {
                    // Only rows that still have no carrier service trigger the setter window; rows
                    // restored from a saved delivery or mapped earlier already carry one.
                    var list = this.Datas.Where(t => string.IsNullOrWhiteSpace(t.WarehouseCarrierService));
                    if (list != null && list.Any())
                    {
                        //(根据配置文件判断是否第一次创建线上发货物流)
                        var isTips = SettingBLL.CreateInstance().GetSetting(SettingKeys.WarehouseSelectLogistics);
                        // A missing setting counts as show; only the text false, in any letter
                        // case, suppresses the logistics setter window.
                        if (string.IsNullOrWhiteSpace(isTips) || !isTips.Equals("false", StringComparison.CurrentCultureIgnoreCase))
                        {
                            var dialog = new WarehouseLogisticsSetter(list.ToArray());
                            dialog.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maping the logistics wat.
        /// </summary>
        /// <param name="list"></param>
        public void MappingWays(IList<WarehouseOrder> list)
        {
            // Opens the mapping dialog pairing each distinct packet logistics name with an online
            // service, seeded from GetMaps. A null result means the dialog was cancelled, and then
            // no row is changed and nothing is saved.
            var temp = list;
            if (temp != null && temp.Any())
            {

                //打开匹配窗体.
                var dic = Mapping.ShowDialog<string, JSON.GTA.Entity.Warehouse.OnlineLogisticsService>(
                    "对应速卖通线上发货物流",
                    temp.Select(l => l.PacketLogisticsNames).Distinct().ToArray(),
                    OnlineLogisticsServices.ToArray(),
                    GetMaps(), item => item.ToString(), item => item.ToString(), true, true);
                if (dic != null)
                {
                    foreach (var item in list)
                    {
                        if (temp.Contains(l => l.PacketCode == item.PacketCode))
                        {
                            // The refund decision is captured before the service is assigned and
                            // written back after, so any change the carrier setters make to
                            // IsRefund is undone unless the NoChinaPost rule below overrides it.
                            var refundValue = item.IsRefund;
                            JSON.GTA.Entity.Warehouse.OnlineLogisticsService ser;
                            // Names mapped to null, or missing from the dictionary, leave the
                            // row's service as it was.
                            if (dic.TryGetValue(item.PacketLogisticsNames, out ser) && ser != null)
                            {
                                item.WarehouseCarrierService = ser.LogisticsServiceId;
                                item.SelectWarehouseService = ser;
                                item.IsRefund = refundValue;
                                if (!item.NoChinaPost)
                                {
                                    //若小包不支持中国邮政，必须退回.
                                    item.IsRefund = JSON.GTA.Entity.Warehouse.UndeliverableDecision.Returns;
                                }
                            }
                        }
                    }
                    //保存设置.
                    SaveMaps(dic);
                }
            }
        }

        /// <summary>
        /// Read the file which name = Ali.OnlineDelivery.txt, and format to logisitcs’ maps.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, JSON.GTA.Entity.Warehouse.OnlineLogisticsService> GetMaps()
        {
            // Reads a binary name-to-service-id dictionary. Each id becomes a placeholder
            // OnlineLogisticsService carrying only that id, with every other field empty; empty
            // ids become null entries. Any failure while reading or building yields null, so the
            // mapping dialog starts with no saved choices.
            try
            {
                var maps = SerializeHelper.Deserialize<Dictionary<string, string>>(Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDelivery.txt"), SerializeType.Binary);
                var newMaps = new Dictionary<string, JSON.GTA.Entity.Warehouse.OnlineLogisticsService>();
                foreach (var item in maps)
                {
                    if (string.IsNullOrEmpty(item.Value))
                    {
                        newMaps.Add(item.Key, null);
                    }
                    else
                    {
                        newMaps.Add(item.Key, new JSON.GTA.Entity.Warehouse.OnlineLogisticsService(item.Value, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, false));
                    }

                }
                return newMaps;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// 保存物流对应的maps
        /// </summary>
        /// <param name="maps"></param>
        private void SaveMaps(Dictionary<string, JSON.GTA.Entity.Warehouse.OnlineLogisticsService> maps)
        {
            // Inverse of GetMaps: only LogisticsServiceId is kept per name, with null for unmapped
            // names, so other service fields are rebuilt as empty placeholders on the next read.
            var savemaps = new Dictionary<string, string>();
            foreach (var item in maps)
            {
                if (item.Value == null)
                {
                    savemaps.Add(item.Key, null);
                }
                else
                {
                    savemaps.Add(item.Key, item.Value.LogisticsServiceId);
                }
            }
            SerializeHelper.Serialize(savemaps, Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDelivery.txt"), SerializeType.Binary);
        }

        #region Property

        /// <summary>
        /// The explicit add and remove accessors let the handler live in this field, which is
        /// marked NonSerialized so serialization of the view model leaves subscribers out.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value); }
            remove { _propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value); }
        }

        /// <summary>
        /// Called when a property value changes.
        /// </summary>     
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing; the handler is read twice, once for the
            // null check and once for the call.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>The <see cref="Datas" /> backing field.</summary>
        private ObservableCollection<WarehouseOrder> _datas;
        /// <summary>
        /// Replacing the collection raises Datas; rows are otherwise added and removed in place
        /// through AddForThread and RemoveForThread from Init and Remove.
        /// </summary>
        public ObservableCollection<WarehouseOrder> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }




        /// <summary>The <see cref="IsWaiting" /> backing field.</summary>
        private bool _isWaitimg;

        /// <summary>
        /// Gets the IsWaitimg coefficient.
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaitimg; }
            set
            {
                if (_isWaitimg != value)
                {
                    _isWaitimg = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>The <see cref="WaitMessage" /> backing field.</summary>
        private string _waitMessage;
        /// <summary>
        /// Gets the WaitMessage coefficient.
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// 自动合并货品开关.
        /// </summary>
        private bool _isAutoMergeProduct = false;
        /// <summary>
        /// 自动合并货品开关.
        /// </summary>
        public bool IsAutoMergeProduct
        {
            get
            { return _isAutoMergeProduct; }
            set
            {
                // Each real change is persisted at once through SaveMergeProductConfig, whose
                // write errors are swallowed; setting the same value writes nothing.
                if (_isAutoMergeProduct != value)
                {
                    _isAutoMergeProduct = value;
                    OnPropertyChanged("IsAutoMergeProduct");
                    //改变的时候保存.
                    SaveMergeProductConfig();
                }
            }
        }


        /// <summary>
        /// 等待提交的订单列表.
        /// </summary>
        private List<AliSubmitRecord> _aliSubmitRecords;

        /// <summary>
        /// 等待提交的订单列表.
        /// </summary>
        public List<AliSubmitRecord> AliSubmitRecords
        {
            get { return _aliSubmitRecords; }
            set
            {
                // Reference comparison, as in the other setters: a new list with equal contents
                // still notifies.
                if (_aliSubmitRecords != value)
                {
                    _aliSubmitRecords = value;
                    OnPropertyChanged("AliSubmitRecords");
                }
            }
        }


        /// <summary>
        /// 国内物流公司名.
        /// </summary>
        private ReadOnlyCollection<WlbDomesticLogistics> _wlbDomesticLogisticses;

        /// <summary>
        /// 国内物流公司名.
        /// </summary>
        public ReadOnlyCollection<WlbDomesticLogistics> WlbDomesticLogisticses
        {
            get
            {
                return _wlbDomesticLogisticses;
            }
            // Only SetShowOnlineDomesticLogistics assigns this list, so its contents change only
            // through GetWarehouseHidden.
            private set
            {
                if (_wlbDomesticLogisticses != value)
                {
                    _wlbDomesticLogisticses = value;
                    OnPropertyChanged("WlbDomesticLogisticses");
                }
            }
        }

        /// <summary>
        /// Gets or sets the orders.
        /// </summary>
        /// <value></value>
        public AliOrder[] Orders { get; private set; }


        /// <summary>
        /// 发货、退件、揽收等信息.
        /// </summary>
        private Dictionary<OnlineShop, WarehouseAddressInfo> _addressInfo;

        /// <summary>
        /// Gets or sets the key 是店铺，Value 是发货、退件、揽收等信息.
        /// </summary>
        /// <value></value>
        public Dictionary<OnlineShop, WarehouseAddressInfo> AddressInfo
        {
            get { return _addressInfo; }
            set
            {
                // Init and LoadAllAddress assign a fresh dictionary each run, so every run raises
                // AddressInfo even when the shops are the same.
                if (_addressInfo != value)
                {
                    _addressInfo = value;
                    OnPropertyChanged("AddressInfo");
                }
            }
        }

        /// <summary>
        /// 选中的。。。
        /// </summary>
        private WarehouseOrder _selectedItem;
        /// <summary>
        /// 选中的。
        /// </summary>
        public WarehouseOrder SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// 是否打印SKU
        /// </summary>
        public bool IsPrintSku { get; set; }

        /// <summary>
        /// 保存打印SKU
        /// </summary>
        /// <param name="content"></param>
        public void SavePrintSku(string content)
        {
            // Writes the text as given; ReadPrintSku expects text that bool.Parse accepts,
            // otherwise the next read leaves IsPrintSku unchanged.
            File.WriteAllText(pathSku, content);
        }

        /// <summary>
        /// 界面初始化时读取文本是否需要打印SKU
        /// </summary>
        public void ReadPrintSku()
        {
            // A missing file or unparsable text leaves IsPrintSku at its current value; bool.Parse
            // throws on bad text and the exception is swallowed.
            try
            {
                if (File.Exists(pathSku))
                {
                    IsPrintSku = bool.Parse(File.ReadAllText(pathSku));
                }
            }
            catch (Exception)
            {
            }
        }

        private string pathSku;

        /// <summary>
        /// 是否超过重量范围提示框提示
        /// </summary>
        public bool IsRemindWeight { get; set; }

        /// <summary>
        /// 读到文本中的重量是否提示信息
        /// </summary>
        public void ReadConfig()
        {
            // No file means remind by default; a file with text that is not a bool leaves
            // IsRemindWeight at its previous value, false on a new instance.
            try
            {
                if (!File.Exists(configUrl))
                {
                    IsRemindWeight = true;
                }
                else
                {
                    bool isReminde;
                    if (bool.TryParse(File.ReadAllText(configUrl), out isReminde))
                    {
                        IsRemindWeight = isReminde;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private string configUrl;

        /// <summary>
        /// 写到配置文本
        /// </summary>
        public void WriteConfig(bool isRemind = false)
        {
            try
            {
                // Called with no argument it writes False, turning the reminder off for the next
                // ReadConfig; write failures are ignored.
                File.WriteAllText(configUrl, isRemind.ToString());
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 刷新地址信息.
        /// </summary>
        public void LoadAllAddress()
        {
            // Fetches addresses per distinct shop of the current rows. At the first shop reporting
            // an error it either offers to open the address page (when the error text contains -18
            // after its first character and the user agrees) or shows the error, then returns
            // before any row receives an address.
            this.WaitMessage = "正在刷新地址信息...";
            this.AddressInfo = new Dictionary<OnlineShop, WarehouseAddressInfo>();
            foreach (var shop in this.Datas.Select(s => s.CurrentShop).Distinct().ToArray())
            {
                this.AddressInfo[shop] = this._quickOnlineSubmitBll.GetLogisticsSellerAddresses(shop);
                if (!string.IsNullOrWhiteSpace(this.AddressInfo[shop].Error))
                {
                    if (this.AddressInfo[shop].Error.IndexOf("-18") > 0 && MessageBoxHelper.ConfirmYesNo("须配置发件、揽收和退货地址,是否转到速卖通后台添加地址信息？<font color='red'>(揽收地址与退货地址为中文,发件地址为英文)</font>"))
                    {
                        WebUtility.OpenUrl("http://ilogistics.aliexpress.com/address/addressList.htm");
                    }
                    else
                        MessageBoxHelper.ShowMessage(this.AddressInfo[shop].Error);
                    return;
                }
            }
            // Reached only when every shop succeeded, so each row's CurrentShop has an entry and
            // the indexer does not miss.
            foreach (var order in this.Datas)
            {
                order.WarehouseAddress = this.AddressInfo[order.CurrentShop];
            }
        }



        public string[] LogisticsServiceOld { get; set; }//隐藏物流

        public bool IsTheOldCersion { get; set; }//是否是旧版的

        /// <summary>
        /// Path of the id list that SaveWarehouseHidden writes and that the constructor reads into
        /// LogisticsServiceOld.
        /// </summary>
        private string FilePath()
        {
            var path = OnlineShop.GetPlatformSettingPath(ShopType.Ali);
            if (File.Exists(path))
                Directory.CreateDirectory(path);
            return Path.Combine(path, "WarehouseOrderHidden.txt"); ;
        }

        /// <summary>
        /// Path of the flag file holding true or false for the mode last chosen in
        /// SaveWarehouseHidden; the constructor reads it into IsTheOldCersion.
        /// </summary>
        private string IsFilePath()
        {
            var path = OnlineShop.GetPlatformSettingPath(ShopType.Ali);
            if (File.Exists(path))
                Directory.CreateDirectory(path);
            return Path.Combine(path, "IsTheOldCersion.txt");
        }

        /// <summary>
        /// 速卖通线上发货物流
        /// </summary>
        private ReadOnlyCollection<JSON.GTA.Entity.Warehouse.OnlineLogisticsService> _onlineLogisticsServices;

        private string _fileName;


        /// <summary>
        /// 速卖通线上发货物流
        /// </summary>
        public ReadOnlyCollection<JSON.GTA.Entity.Warehouse.OnlineLogisticsService> OnlineLogisticsServices
        {
            get
            {
                return _onlineLogisticsServices;
            }
            set
            {
                if (_onlineLogisticsServices != value)
                {
                    _onlineLogisticsServices = value;
                    OnPropertyChanged("OnlineLogisticsServices");
                }
            }
        }

        /// <summary>
        /// Reloads both logistics lists; called inside the constructor's job and again at the end
        /// of SaveWarehouseHidden.
        /// </summary>
        private void GetWarehouseHidden()
        {
            SetShowOnlineLogisticsServices();
            SetShowOnlineDomesticLogistics();

        }

        /// <summary>
        /// 设置国内物流
        /// </summary>
        public void SetShowOnlineDomesticLogistics()
        {
            WlbDomesticLogisticses = new ReadOnlyCollection<WlbDomesticLogistics>(SMTOnlineServerDatas.EnsureInstance().GetLogisticsDatas(true).ToList());
        }

        /// <summary>
        /// 设置国际物流
        /// </summary>
        public void SetShowOnlineLogisticsServices()
        {
            // Reads the chosen service ids from _fileName. No ids means every service from
            // BasicDataBLL.OnlineLogistics is offered; otherwise only matching ids are kept, in
            // BasicDataBLL order. Example: ids B,A with base list A,B,C give A,B.
            var SettingLogisticsServiceIds = AppUtility.ReadFileForTxt(_fileName);
            if (SettingLogisticsServiceIds == null || SettingLogisticsServiceIds.Length < 1)
            {
                var services1 = BasicDataBLL.OnlineLogistics.ToList();
                // A placeholder with an empty id is always inserted at index 0, so the first entry
                // of OnlineLogisticsServices is never a real service.
                services1.Insert(0, new JSON.GTA.Entity.Warehouse.OnlineLogisticsService("", "请选择", "", "", "", "", false));
                OnlineLogisticsServices = new ReadOnlyCollection<JSON.GTA.Entity.Warehouse.OnlineLogisticsService>(services1);
                return;

            }
            var services = BasicDataBLL.OnlineLogistics.Where(s => SettingLogisticsServiceIds.Contains(s.LogisticsServiceId)).ToList();
            services.Insert(0, new JSON.GTA.Entity.Warehouse.OnlineLogisticsService("", "请选择", "", "", "", "", false));
            OnlineLogisticsServices = new ReadOnlyCollection<JSON.GTA.Entity.Warehouse.OnlineLogisticsService>(services);
        }

        /// <summary>
        /// With relust false, the hidden list is merged with LogisticsServiceOld when the stored
        /// mode was also false, then ids in showServiceList are removed before writing. Example:
        /// old A,B, hidden C, shown B gives C,A,B and then C,A. With relust true the roles of the
        /// two lists swap and showServiceList is written.
        /// </summary>
        public void SaveWarehouseHidden(List<string> logisticsServiceIdList, List<string> showServiceList, bool relust)
        {
            // Both branches add to and remove from the caller's lists in place, so the lists
            // passed in are changed after the call.
            if (!relust)
            {
                File.WriteAllText(IsFilePath(), "false");
                if (LogisticsServiceOld != null && LogisticsServiceOld.Count() > 0 && relust == IsTheOldCersion)
                {
                    foreach (var item in LogisticsServiceOld)
                    {
                        if (!logisticsServiceIdList.Contains(l => l == item))
                            logisticsServiceIdList.Add(item);
                    }
                }
                // The mode is recorded only after the merge check above, which compares relust
                // with the previous mode.
                IsTheOldCersion = relust;
                if (showServiceList != null && showServiceList.Count() > 0)
                {
                    foreach (var service in showServiceList)
                    {
                        if (logisticsServiceIdList.Contains(l => l == service))
                            logisticsServiceIdList.Remove(service);
                    }
                }
                File.WriteAllLines(FilePath(), logisticsServiceIdList.ToArray());
                LogisticsServiceOld = logisticsServiceIdList.ToArray();
            }
            else
            {
                File.WriteAllText(IsFilePath(), "true");
                if (relust == IsTheOldCersion)
                {
                    foreach (var item in LogisticsServiceOld)
                    {
                        if (!showServiceList.Contains(l => l == item))
                        {
                            showServiceList.Add(item);
                        }
                    }
                }
                if (logisticsServiceIdList != null && logisticsServiceIdList.Count() > 0)
                {
                    foreach (var service in logisticsServiceIdList)
                    {
                        if (showServiceList.Contains(l => l == service))
                            showServiceList.Remove(service);
                    }
                }
                File.WriteAllLines(FilePath(), showServiceList.ToArray());
            }
            // Reloads both lists so bindings see the new contents.
            GetWarehouseHidden();
        }

        /// <summary>
        /// 刷新速卖通线上发货物流
        /// </summary>
        public void RefreshLogisticsService()
        {
            SetShowOnlineLogisticsServices();
        }
        #endregion


        /// <summary>
        /// 合并货品
        /// </summary>
        /// <param name="order"></param>
        public void MergeProduct(WarehouseOrder[] order)
        {
            foreach (var o in order)
            {
                // Each row is merged in place by AutoMergePro, the same routine Init uses when
                // IsAutoMergeProduct is on.
                AutoMergePro(o);
            }
        }

        private static void AutoMergePro(WarehouseOrder item)
        {
            // Lines sharing CategoryEnDesc collapse into one: quantity, declared amount and weight
            // are summed, other fields come from the first line of the group. Example: 2 pcs 10.00
            // 0.2 and 1 pc 5.00 0.1 under one name give 3 pcs 15.00 0.3. StoreCode is not among
            // the copied fields.
            var pros = item.DeclareProducts.GroupBy(p => p.CategoryEnDesc).Select(
                        g => new DeclareProduct()
                        {
                            CategoryEnDesc = g.FirstOrDefault().CategoryEnDesc,
                            CategoryCnDesc = g.FirstOrDefault().CategoryCnDesc,
                            ProductId = g.FirstOrDefault().ProductId,
                            ChildId = g.FirstOrDefault().ChildId,
                            IsCurrentOrder = g.FirstOrDefault().IsCurrentOrder,
                            ProductNum = g.Sum(s => s.ProductNum),
                            ProductDeclareAmount = g.Sum(s => s.ProductDeclareAmount),
                            ProductWeight = g.Sum(s => s.ProductWeight),
                            IsContainsBattery = g.FirstOrDefault().IsContainsBattery,
                            IsAneroidMarkup = g.FirstOrDefault().IsAneroidMarkup,
                            IsOnlyBattery = g.FirstOrDefault().IsOnlyBattery,
                            HsCode = g.FirstOrDefault().HsCode,
                            ImageUrl = g.FirstOrDefault().ImageUrl,
                            IsBreakable = g.FirstOrDefault().IsBreakable,
                            ContainsSpecialGoods = g.FirstOrDefault().ContainsSpecialGoods
                        }).ToList();
            // A new collection replaces DeclareProducts, so bindings to the row see the whole list
            // change at once.
            item.DeclareProducts = new ObservableCollection<DeclareProduct>(pros);
        }

        /// <summary>
        /// 保存货品合并选项.
        /// </summary>
        private void SaveMergeProductConfig()
        {
            try
            {
                File.WriteAllText(_saveMergeConfigPath, IsAutoMergeProduct.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取货品合并的配置文件.
        /// </summary>
        /// <returns></returns>
        private bool GetMergeProductProConfig()
        {
            try
            {
                if (File.Exists(_saveMergeConfigPath))
                {
                    // Convert.ToBoolean throws on text that is not a bool; that is caught and the
                    // method falls through to false, as for a missing file.
                    return Convert.ToBoolean(File.ReadAllText(_saveMergeConfigPath));
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="items"></param>
        public bool Init(AliOrder[] items)
        {
            this.IsInitDatasIng = true;
            var orderList = items.ToList();
            // UpdateAddress reports the orders whose address could not be refreshed. Those are
            // removed from the list and shown in a dialog on the UI dispatcher; confirming
            // continues with the rest, otherwise isContinue stays false and Init returns false.
            var fails = this.OrderBLL.UpdateAddress(orderList);
            bool isContinue = true;
            if (fails.IsEmptyAndGreaterThanZero())
            {
                orderList.RemoveAll(o => fails.Contains(f => f.ID == o.ID));
                Application.Current.Dispatcher.Invoke(new Action(() =>
                 {
                     var dialog = new OrderAddressErrorDialog(fails);
                     isContinue = dialog.ShowDialog() == true;
                 }));
            }
            if (orderList.IsEmptyAndGreaterThanZero() && isContinue)
            {
                // When verification fails Init returns true with no rows, so DefaultCallback finds
                // nothing lacking a service and opens no window.
                if (!VerifyHelper.VerifyAli(Modules.QuickOnlineSubmit, false, true))
                    return true;
                this.WaitMessage = "正在生成速卖通线上发货数据...";
                StringUtility.SetSmlErrorDic();
                // Null when the settings file cannot be read or parsed, empty when it has no
                // addressList; either way the configured-address override further down is skipped.
                var configList = GetConfigLogisticsAddress();
                #region 获取账户信息


                this.AddressInfo = new Dictionary<OnlineShop, WarehouseAddressInfo>();

                // Addresses are fetched for every distinct shop before any row is built. Any shop
                // error ends Init with false; the outer call returns false even when the dialog is
                // accepted and Init runs again from inside the dispatcher.
                OnlineShop[] shops = orderList.Select(s => s.CurrentShop).Distinct().ToArray();
                foreach (var s in shops)
                {
                    try
                    {
                        this.AddressInfo[s] = this._quickOnlineSubmitBll.GetLogisticsSellerAddresses(s);
                        if (!string.IsNullOrWhiteSpace(this.AddressInfo[s].Error))
                        {
                            // The dialog for entering addresses opens only when the error contains
                            // -18 after its first character and the user confirms; any other error
                            // just aborts with false.
                            if (this.AddressInfo[s].Error.IndexOf("-18") > 0 && MessageBoxHelper.ConfirmYesNo("店铺后台地址异常", this.AddressInfo[s].Error))
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    var dialog = new QuickWarehouseAddress(shops);
                                    if (dialog.ShowDialog() == true)
                                    {
                                        this.Init(orderList.ToArray());
                                        return;
                                    }
                                    IsAdessError = true;
                                    _owner.Close();
                                }));
                            }
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while fetching goes straight to the address dialog without
                        // asking first.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            var dialog = new QuickWarehouseAddress(shops);
                            if (dialog.ShowDialog() == true)
                            {
                                this.Init(orderList.ToArray());
                                return;
                            }
                            IsAdessError = true;
                            _owner.Close();
                        }));
                        return false;
                    }
                }
                #endregion

                int index = 0;//行号.
                int ordersindex = 0;//order对象的索引.
                int ops = 0;//欧洲订单数量
                foreach (var orderItem in orderList)
                {
                    index++;
                    // The divisor is count + 1, so the percentage never reaches 100: for 3 orders
                    // the steps are 25, 50 and 75.
                    this.WaitMessage = string.Format(Lang.AliWarehouseOrderBuildingDatas, (index * 100.00 / (orderList.Count + 1)));
                    if (orderItem.OrderPacketInfoList != null)
                    {
                        // By default only packages sent by the seller or with the Default operator
                        // are used; a shop with IsOpenWarehouse set instead takes every package
                        // except the warehouse-sent ones, which also admits any other operator
                        // value.
                        var orders = orderItem.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.Default).
                            ToList();
                        if (orderItem.CurrentShop.Setting != null)
                        {
                            var setting = orderItem.CurrentShop.Setting as AliShopSetting;
                            if (setting != null)
                            {
                                if (setting.IsOpenWarehouse)//账户中是否打开了无忧仓
                                {
                                    orders = orderItem.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.WAREHOUSE_SEND_GOODS).ToList();
                                }
                            }
                        }
                        foreach (var packetItem in orders)
                        {
                            // Counts packages of merged ship orders going to an EU country code;
                            // one warning is shown after the loop if the count is above zero.
                            if (packetItem.ShipOrder.MergeFlag && AppContext.EUCountryCode.Contains(packetItem.ShipOrder.CountryCode))
                                ops++;
                            // Packages with no products are skipped entirely and get no row index.
                            if (packetItem.PacketOrderProductList.Length > 0)
                            {
                                long orderId;
                                // For a merged order the row uses the child with the highest
                                // PayAmount; if that child has no product in this package, the
                                // first product's OrderID is used instead. Example: children 1
                                // (50.00) and 2 (80.00), package holding only order 1 products,
                                // gives 1.
                                if (orderItem.MergeFlag)
                                {
                                    var pros = packetItem.PacketOrderProductList.Select(s => s.OrderID);
                                    //是合并的订单.
                                    //获取包含的订单中的最贵的订单id.
                                    orderId = orderItem.ChildOrders.OrderByDescending(s => s.PayAmount).First().OrderID;
                                    if (!pros.Contains(orderId))
                                    {
                                        orderId = pros.FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    orderId = orderItem.OrderID;
                                }

                                //look the CountryCode's value  is or isn't the EU ChannelRate.
                                //默认第一个是.
                                var rate = QuickTemplateBLL.CreateInstances().RiskRates.FirstOrDefault(s =>
                                {
                                    // Country codes are rewritten before matching risk rates (GB
                                    // to UK, RS to SRB, ME to MNE); when nothing matches, rate is
                                    // null and is passed on as such.
                                    return s.CountryCode ==
                                           orderItem.CountryCode.Replace("GB", "UK").Replace("RS", "SRB").Replace("ME", "MNE");
                                });
                                WarehouseOrder order = new WarehouseOrder(orderId, packetItem.PackageID, packetItem.ShipOrder.CurrentShop, packetItem.LogisticsNames,
                                    packetItem.PackageCode, packetItem.PacketAmount, rate, orderItem.CurrencyCode, packetItem.BuyerSelectLogistics);

                                #region 原有的线上发货单号
                                var data = orderItem;
                                if (orderItem.MergeFlag)
                                {
                                    data = orderItem.ChildOrders.FirstOrDefault(s => s.OrderID == orderId);
                                }

                                // An existing tracking number is kept as OldTrackNumber only when
                                // the order, or its newer online state, is waiting for the buyer
                                // to accept goods.
                                if (data.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS
                                || data.NewOrderOnlineState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                                {
                                    order.OldTrackNumber = packetItem.TrackingNumber;
                                }
                                #endregion

                                if (orderItem.Marks.IsEmptyAndGreaterThanZero())
                                {
                                    // A mark with SeqId 268362 takes the shop's tax from
                                    // OrderBLL.IossTaxs when present; a mark with SeqId 268363
                                    // takes it from the settings. With both marks the second
                                    // assignment wins.
                                    if (orderItem.Marks.Contains(o => o.SeqId == 268362) && this.OrderBLL.IossTaxs != null && this.OrderBLL.IossTaxs.ContainsKey(order.CurrentShop))
                                    {
                                        order.IossTexed = this.OrderBLL.IossTaxs[order.CurrentShop];
                                    }

                                    if (orderItem.Marks.Contains(o => o.SeqId == 268363))
                                    {
                                        string tax = SettingBLL.CreateInstance().GetTax(order.CurrentShop.ShopId);
                                        order.IossTexed = tax;
                                    }
                                }
                                if (orderItem.MergeFlag)
                                {
                                    order.Hint = "提示：该包裹为合并订单发货，订单包裹总投保金额取金额最高的一笔订单金额";
                                }
                                // Rows get their shop's address set here; SetDeclProAndRecord and
                                // the configured-address override read WarehouseAddress.
                                if (this.AddressInfo.ContainsKey(order.CurrentShop))
                                {
                                    order.WarehouseAddress = this.AddressInfo[order.CurrentShop];
                                }

                                // A package that already has a tracking number is treated as
                                // submitted online; every other package starts with status None.
                                if (!string.IsNullOrWhiteSpace(packetItem.TrackingNumber))
                                {
                                    order.SubmitStatus = WarehouseSubmitStatus.OnlineSuccess;
                                    order.Submitted = true;
                                }
                                else
                                {
                                    order.SubmitStatus = WarehouseSubmitStatus.None;
                                    order.Submitted = false;
                                }
                                SetReceiver(orderItem, order);

                                // Configured address ids override the defaults only when no saved
                                // delivery record was found. An id of 0, or a shop absent from the
                                // config, keeps the default; an id not found among the shop's
                                // addresses sets that address to null.
                                if (SetDeclProAndRecord(orderItem, packetItem, order) == null && configList != null && configList.Any())
                                {
                                    //获取
                                    long configSendId = configList.FirstOrDefault(w => w.ShopId == order.CurrentShop.ShopId)?.SenderAddressId ?? 0;
                                    long configPickId = configList.FirstOrDefault(w => w.ShopId == order.CurrentShop.ShopId)?.PickUpAddressId ?? 0;
                                    long configRefundId = configList.FirstOrDefault(w => w.ShopId == order.CurrentShop.ShopId)?.RefundAddressId ?? 0;
                                    if (configSendId > 0)
                                    {
                                        order.SendAddress = order.WarehouseAddress.SenderAddreaa.FirstOrDefault(f => f.AddressId == configSendId);
                                    }
                                    if (configPickId > 0)
                                    {
                                        order.PickupAddress = order.WarehouseAddress.PickUpAddress.FirstOrDefault(f => f.AddressId == configPickId);
                                    }
                                    if (configRefundId > 0)
                                    {
                                        order.RefundAddress = order.WarehouseAddress.RefundAddress.FirstOrDefault(f => f.AddressId == configRefundId);

                                    }
                                }
                                // Index counts only rows actually built, starting at 1, and Remove
                                // renumbers it later the same way.
                                ordersindex++;
                                order.Index = ordersindex;

                                //是否自动合并.
                                if (this.IsAutoMergeProduct)
                                {
                                    AutoMergePro(order);
                                }

                                this.Datas.AddForThread(order);
                            }
                        }
                    }
                }
                if (ops > 0)
                    MessageBoxHelper.ShowMessage("欧盟订单合并，有被海关扣留的风险！");
            }
            else
            {
                return false;
            }
            // True also when every package was skipped and no row was added.
            return true;
        }

        /// <summary>
        /// 获取配置文件配置的发件件地址Id
        /// </summary>
        /// <returns></returns>
        private List<ShopAddress> GetConfigLogisticsAddress()
        {
            try
            {
                // Expects a JSON object whose addressList array holds items with ShopId and the
                // nullable ids RefundAddressId, SenderAddressId and PickUpAddressId. A missing
                // file or malformed JSON is caught and yields null.
                var data = File.ReadAllText(_configlogisticsAddress);
                var listResul = new List<ShopAddress>();
                if (!string.IsNullOrWhiteSpace(data))
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(data); var list = obj?.Value<JArray>("addressList");
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            ShopAddress addrsss = new ShopAddress();
                            // Value<int> and Value<long?> come from Newtonsoft.Json.Linq; an
                            // absent id property becomes null, which Init treats like 0.
                            addrsss.ShopId = item.Value<int>("ShopId");
                            addrsss.RefundAddressId = item.Value<long?>("RefundAddressId");
                            addrsss.SenderAddressId = item.Value<long?>("SenderAddressId");
                            addrsss.PickUpAddressId = item.Value<long?>("PickUpAddressId");
                            listResul.Add(addrsss);
                        }
                    }
                }
                return listResul;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 设置包裹对象 发送人 退货人 揽收人地址
        /// </summary>
        /// <param name="packetItem"></param>
        /// <param name="order"></param>
        private AliOnlineDelivery SetDeclProAndRecord(AliOrder orderItem, OrderPacketInfo packetItem, WarehouseOrder order)
        {
            // Looks up a saved online-delivery record for this shop and package and fills the row
            // from it, or from defaults when there is none; the return value tells Init whether a
            // record was used.
            var bll = new OnlineDeliveryBLL();
            var onlineDelivery = bll.Read(orderItem.CurrentShop, packetItem.PackageID);
            List<DeclareProduct> resultProductList;
            if (onlineDelivery != null)
            {
                // A record is discarded when it belongs to another order: for a merged ship order
                // its TradeOrderId must appear inside PackageCode, otherwise it must equal the
                // ship order's OrderID.
                if (packetItem.ShipOrder.MergeFlag)
                {
                    if (!packetItem.PackageCode.Contains(onlineDelivery.TradeOrderId.ToString()))
                        onlineDelivery = null;
                }
                else
                {
                    if (onlineDelivery.TradeOrderId != packetItem.ShipOrder.OrderID)
                        onlineDelivery = null;
                }
            }
            if (onlineDelivery != null)
            {
                order.WarehouseCarrierService = onlineDelivery.IntlShippingWayId;
                order.SelectWarehouseService = BasicDataBLL.OnlineLogistics.FirstOrDefault(s => s.LogisticsServiceId == onlineDelivery.IntlShippingWayId);
                // The saved inland way is matched first by Name, then by Code; the last lookup
                // repeats the Name match. No match leaves DomesticLogisticsCompany unset.
                var wlbDomesticLogistics = (WlbDomesticLogisticses.FirstOrDefault(item => item.Name == onlineDelivery.InlandShippingWay) ?? WlbDomesticLogisticses.FirstOrDefault(item => item.Code == onlineDelivery.InlandShippingWay))
                    ?? WlbDomesticLogisticses.FirstOrDefault(item => item.Name == onlineDelivery.InlandShippingWay);
                // Records without an explicit pickup type get one inferred: IsPickUp or the
                // door-pickup text gives PickUp, the self-send text gives Send, anything else
                // DropOff.
                if (onlineDelivery.PickupType == PickupType.Default)
                {
                    if (onlineDelivery.IsPickUp || onlineDelivery.InlandShippingWay == "上门揽收")
                    {
                        order.PickupType = PickupType.PickUp;
                    }
                    else if (onlineDelivery.InlandShippingWay == "自送")
                    {
                        order.PickupType = PickupType.Send;
                    }
                    else
                    {
                        order.PickupType = PickupType.DropOff;
                    }
                }
                else
                {
                    order.PickupType = onlineDelivery.PickupType;
                }
                order.IsRefund = onlineDelivery.IsRefund;
                if (order.WarehouseAddress != null)
                {
                    // Saved address ids are looked up in the shop's current address lists; an id
                    // no longer present yields null for that address.
                    order.SendAddress = order.WarehouseAddress.SenderAddreaa.FirstOrDefault(p => p.AddressId == onlineDelivery.SendAddressId);
                    // The pickup address is restored only when the row's pickup type calls for
                    // pickup.
                    if (order.GetIsPickup())
                    {
                        order.PickupAddress = order.WarehouseAddress.PickUpAddress.FirstOrDefault(p => p.AddressId == onlineDelivery.PickAddressId);
                    }

                    order.RefundAddress = order.WarehouseAddress.RefundAddress.FirstOrDefault(p => p.AddressId == onlineDelivery.RefundAddressId);
                }
                order.DomesticTrackingNo = onlineDelivery.InlandTrackingNumber;
                if (wlbDomesticLogistics != null)
                    order.DomesticLogisticsCompany = wlbDomesticLogistics.Code;
                // Saved declared products are reused, with ChildId and ImageUrl refreshed from a
                // newly computed list by ProductId; a ChildId still missing becomes 0, and
                // ImageUrl is always overwritten, with null when nothing matches.
                if (onlineDelivery.DeclareProducts != null && onlineDelivery.DeclareProducts.Length > 0)
                {
                    var proList = GetDeclareProducts(order.TradeOrderId, packetItem, order.CurrentShop);
                    var tempdeclareproduct = new List<DeclareProduct>(onlineDelivery.DeclareProducts);
                    foreach (var item in tempdeclareproduct)
                    {
                        if (item.ChildId == null)
                        {
                            item.ChildId = proList.FirstOrDefault(o => o.ProductId == item.ProductId)?.ChildId;
                        }
                        if (item.ChildId == null)
                        {
                            item.ChildId = 0;
                        }
                        item.ImageUrl = proList.FirstOrDefault(o => o.ProductId == item.ProductId)?.ImageUrl;
                    }
                    resultProductList = tempdeclareproduct;
                }
                else
                {
                    resultProductList = GetDeclareProducts(order.TradeOrderId, packetItem, order.CurrentShop);
                }
            }
            else
            {
                resultProductList = GetDeclareProducts(order.TradeOrderId, packetItem, order.CurrentShop);
                //若订单没有创建过线上发货，则以下为默认量
                order.SendAddress = order.WarehouseAddress.SenderAddreaa.FirstOrDefault(t => t.IsDefault);
                order.PickupAddress = order.WarehouseAddress.PickUpAddress.FirstOrDefault(t => t.IsDefault);
                order.RefundAddress = order.WarehouseAddress.RefundAddress.FirstOrDefault(t => t.IsDefault);
            }
            order.DeclareProducts = new ObservableCollection<DeclareProduct>(resultProductList);
            return onlineDelivery;
        }

        /// <summary>
        /// 赋值收件人
        /// </summary>
        /// <param name="orderItem"></param>
        /// <param name="order"></param>
        private void SetReceiver(AliOrder orderItem, WarehouseOrder order)
        {
            var phone = string.Empty;
            // Mobile is the country prefix, a space and the trimmed mobile: PhoneCountry 1 and
            // Mobile " 5550100 " give "1 5550100", before getCallAndPhone adjusts both numbers by
            // reference.
            phone = orderItem.PhoneCountry + " " + orderItem.Mobile?.Trim();
            var callPhone = orderItem.Tel;
            QuickOnlineSubmitBLL.Current.getCallAndPhone(ref callPhone, ref phone);
            order.Receiver = new Address()
            {
                City = orderItem.City,
                Province = orderItem.Province,
                Country = orderItem.CountryCode,
                Postcode = orderItem.ZIP?.Replace("\u200B", "")?.Trim(),
                Mobile = phone,
                Phone = callPhone,
                Name = orderItem.ContactName,
                Fax = orderItem.Fax?.Trim(),
                CountryName = orderItem.Country,
            };
            if (orderItem.BuyerInfo != null)
            {
                order.Receiver.Email = orderItem.BuyerInfo.Email?.Trim();
                order.Receiver.TrademanageId = orderItem.BuyerInfo.LoginId;
            }
            order.TaxId = orderItem.DutyCpf;
            order.Receiver.Oaid = orderItem.Oaid;
            // Without an Oaid the consignee is marked editable for the row.
            if (string.IsNullOrWhiteSpace(orderItem.Oaid))
            {
                order.IsEditorConsignee = true;
            }
            order.Receiver.PhoneCountry = orderItem.PhoneCountry;
            order.Receiver.StreetAddress = orderItem.Street?.Trim();
        }

        /// <summary>
        /// 选择发货单重发
        /// </summary>
        /// <param name="resubmitClass"></param>
        /// <returns></returns>
        public List<SelectResubmitClass> SelectResubmitShowDialog(List<SelectResubmitClass> resubmitClass)
        {
            //判断执行的线程是否为UI线程
            if (Application.Current.IsUIThread())
            {
                // Off the UI thread the method calls itself again through Dispatcher.Invoke, so
                // the dialog is always shown on the UI thread. Cancel returns an empty list; a
                // null SelectedItems returns null.
                var dialog = new SelectResubmit(resubmitClass.ToArray());
                var result = new List<SelectResubmitClass>();
                if (dialog.ShowDialog() == true)
                {
                    result = dialog.SelectedItems?.ToList();
                }
                return result;
            }
            else
            {
                return (List<SelectResubmitClass>)Application.Current.Dispatcher.Invoke(new Func<List<SelectResubmitClass>, List<SelectResubmitClass>>(SelectResubmitShowDialog), resubmitClass);
            }
        }

        private List<DeclareProduct> GetDeclareProducts(long tradeOrderId, OrderPacketInfo package, OnlineShop shop)
        {

            // Reloads the shop's declare setter and stores it in the shared field, which the rest
            // of this method and later calls use.
            this._declareSetterInfo = SettingBLL.CreateInstance().GetDeclareSetter(shop);
            bool isNotEmptyValue = false;

            // Decides whether declared values must be kept as given: an SBSNoEU setter, an SBSEU
            // setter with an EU destination, a mark with SeqId 268362, or the shop's
            // PayAmountSubmitConvrt check. The negation is passed to GetDeclareValue below.
            if (this._declareSetterInfo?.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSNoEU)
            {
                isNotEmptyValue = true;
            }
            else if (this._declareSetterInfo?.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSEU && AppContext.EUCountryCode.Contains(s => s == package.ShipOrder.CountryCode))
            {
                isNotEmptyValue = true;
            }
            else
            {
                if (package.ShipOrder.Marks.IsEmptyAndGreaterThanZero() && package.ShipOrder.Marks.Contains(s => s.SeqId == 268362))
                {
                    isNotEmptyValue = true;
                }
                else
                {
                    var alishop = (shop.Setting as AliShopSetting);
                    if (alishop.PayAmountSubmitConvrt(package.ShipOrder.CountryCode))
                        isNotEmptyValue = true;
                }
            }
            bool isRefresh = false;
            var proList = new List<DeclareProduct>();
            List<DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>> list = new List<DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>>();

            foreach (PacketOrderProduct pro in package.PacketOrderProductList)
            {
                // Products flagged IsNotSumbit are left out of the declaration entirely.
                if (!pro.IsNotSumbit)
                {
                    list.Add(new DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>
                    {
                        Parameter = pro,
                        CHDeclareName = pro.Product.CHDeclareName,
                        ENDeclareName = pro.Product.ENDeclareName,
                        DeclaredValue = pro.Product.DeclaredValue == 0 ? RateHelper.Current.GetRateConverPrice(pro.Product.ProductUnitPrice, pro.OwnPacket.ShipOrder.CurrencyCode) : pro.Product.DeclaredValue,
                        DeclaredWeight = pro.Product.DeclaredWeight.GetValueOrDefault(),
                        Number = pro.Quantity,
                        Sku = pro.StoreCode,
                    });
                }
            }
            this._declareSetterInfo.GetDeclareValue(list, !isNotEmptyValue);
            var shipOrderPayAmount = RateHelper.Current.GetRateConverPrice(package.ShipOrder.PayAmount, //包裹总金额
                                                            package.ShipOrder.CurrencyCode);

            foreach (DeclareSetterInfo.CalculationDeclare<PacketOrderProduct> item in list)
            {
                PacketOrderProduct pro = item.Parameter;
                var model = new DeclareProduct(pro.Product.IsCustomOrderPro ? 0 : pro.ProductID, pro.OrderID == tradeOrderId);
                model.ChildId = pro.Product.ChildId;
                model.ImageUrl = pro.Product.ProductImageUrl;
                model.ProductNum = item.Number;
                // Both totals scale with quantity: 3 pieces declared at 2.5 and 0.2 give an amount
                // of 7.5 and a weight of 0.6.
                model.ProductWeight = item.DeclaredWeight * item.Number; //报关重
                model.ProductDeclareAmount = item.DeclaredValue * item.Number; //报关价
                model.CategoryCnDesc = item.CHDeclareName;
                model.CategoryEnDesc = item.ENDeclareName;
                model.StoreCode = pro.Product.StoreCode;
                // With SKU printing on, a non-empty StoreCode is appended in brackets to the
                // English name, so lines of different SKUs no longer share a name when merged
                // later.
                if (this.IsPrintSku)
                {
                    if (!string.IsNullOrWhiteSpace(model.StoreCode))
                        model.CategoryEnDesc = item.ENDeclareName + "(" + model.StoreCode + ")";
                    else
                        model.CategoryEnDesc = item.ENDeclareName;
                }
                model.HsCode = pro.Product.CustomsCode;
                model.IsContainsBattery = pro.Product.IsBattery;
                model.IsAneroidMarkup = pro.Product.IsLiquid;
                model.IsOnlyBattery = pro.Product.IsPureBattery;
                model.IsBreakable = pro.Product.IsBreakable;
                model.ContainsSpecialGoods = pro.Product.ContainsSpecialGoods;
                // A missing Chinese or English name pulls names, and possibly price and weight,
                // from the product reference. The reference price is used only when values need
                // not be kept as given, and any such line triggers the rescaling below.
                if (string.IsNullOrWhiteSpace(model.CategoryCnDesc) || string.IsNullOrWhiteSpace(model.CategoryEnDesc))
                {
                    isRefresh = true;
                    AliProductRefrence productDeclareRef = JSON.GTA.Ali.BLL.Product.GetRefrence(pro.ProductID, item.Parameter.OwnPacket.ShipOrder.CurrentShop, true);
                    if (productDeclareRef != null)
                    {
                        model.CategoryEnDesc = this._declareSetterInfo.GetTradeName(productDeclareRef.TradeName);
                        model.CategoryCnDesc = this._declareSetterInfo.GetTradeNameCN(productDeclareRef.TradeNameCN);
                        if (!isNotEmptyValue)
                            if (productDeclareRef.DeclarePrice != null)
                            {
                                model.ProductDeclareAmount = productDeclareRef.DeclarePrice.Value * item.Number;
                            }

                        if (productDeclareRef.DeclareWeight != null)
                        {
                            model.ProductWeight = productDeclareRef.DeclareWeight.Value * item.Number;
                        }
                    }
                }
                proList.Add(model);
            }

            // When any line was refreshed, every line is rescaled so the totals match the setter's
            // limits. Example: weights 0.2 and 0.6 (sum 0.8) with GetDeclareWeight returning 0.4
            // become 0.1 and 0.3. Weights round to 3 decimals, amounts to 2; zero sums skip
            // scaling.
            if (isRefresh)
            {
                var sum = proList.Sum(p => p.ProductDeclareAmount);
                var sum1 = proList.Sum(p => p.ProductWeight);
                var newWeight = this._declareSetterInfo.GetDeclareWeight(sum1);
                var newValue = this._declareSetterInfo.GetDeclareValue(sum);

                //重量和申报价值按比例
                foreach (var item in proList)
                {
                    if (sum1 != 0)
                        item.ProductWeight = Math.Round(item.ProductWeight * newWeight / sum1, 3);
                    if (sum != 0)
                        item.ProductDeclareAmount = Math.Round(item.ProductDeclareAmount * newValue / sum, 2);

                }
            }
            // Lines are merged when IsMerge is true, or when IsMerge is null or blank and the shop
            // setting is not Nonjoinder; the text false never merges. Grouping matches
            // AutoMergePro but also keeps StoreCode.
            if (IsMerge == "true" || (((AliShopSetting)shop.Setting).MergeProduct != MergeProductEnum.Nonjoinder && string.IsNullOrWhiteSpace(IsMerge)))
            {
                proList = proList.GroupBy(p => p.CategoryEnDesc).Select(
                        g => new DeclareProduct() { CategoryEnDesc = g.FirstOrDefault().CategoryEnDesc, CategoryCnDesc = g.FirstOrDefault().CategoryCnDesc, ProductId = g.FirstOrDefault().ProductId, ChildId = g.FirstOrDefault().ChildId, IsCurrentOrder = g.FirstOrDefault().IsCurrentOrder, ProductNum = g.Sum(s => s.ProductNum), ProductDeclareAmount = g.Sum(s => s.ProductDeclareAmount), ProductWeight = g.Sum(s => s.ProductWeight), IsContainsBattery = g.FirstOrDefault().IsContainsBattery, IsAneroidMarkup = g.FirstOrDefault().IsAneroidMarkup, IsOnlyBattery = g.FirstOrDefault().IsOnlyBattery, HsCode = g.FirstOrDefault().HsCode, ImageUrl = g.FirstOrDefault().ImageUrl, IsBreakable = g.FirstOrDefault().IsBreakable, ContainsSpecialGoods = g.FirstOrDefault().ContainsSpecialGoods, StoreCode = g.FirstOrDefault().StoreCode }
                        ).ToList();
            }
            return proList;

        }


        #region 批量提交
        /// <summary>
        /// 提交时间
        /// </summary>
        public DateTime BatchSubmitTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 批量提交
        /// </summary>
        /// <param name="orders"></param>
        public void BatchSubmit(WarehouseOrder[] orders)
        {
            // Orders are split into per-shop chunks of at most 20 by OrderGroup and sent one chunk
            // at a time with BatchSubmitTime, and the progress text shows rows done against the
            // total.
            var catcher = new CreateWarehouseSubmit();
            this.WaitMessage = "正在提交订单，请稍后...";
            var orderedListList = OrderGroup(orders);

            List<WarehouseOrder> warehouses = new List<WarehouseOrder>();
            if (orderedListList.IsEmptyAndGreaterThanZero())
            {
                int currCount = 0;
                for (int i = 0; i < orderedListList.Count; i++)
                {
                    if (orderedListList[i] == null || orderedListList[i].Count == 0)
                        continue;
                    var result = catcher.Submit(orderedListList[i], BatchSubmitTime);
                    if (result != null && result.Any())
                    {
                        warehouses.AddRange(result);
                    }
                    currCount += orderedListList[i].Count;
                    WaitMessage = string.Format("正在提交订单...{0}/{1}", currCount, orderedListList.Where(w => w != null).Sum(s => s.Count));
                }
            }
            this.WaitMessage = "正在更新订单提交状态...";
            if (warehouses != null && warehouses.Any())
            {
                // Results are matched back to the passed rows by PackageId. Success disables
                // resubmission and clears the message; any other status keeps the row submittable
                // and shows the returned message. Rows without a result stay unchanged.
                Parallel.ForEach(orders, o =>
                {
                    var r = warehouses.FirstOrDefault(f => f.PackageId == o.PackageId);
                    if (r != null)
                    {
                        o.SubmitStatus = r.SubmitStatus;
                        o.CanSubmit = r.SubmitStatus == WarehouseSubmitStatus.OnlineSuccess ? false : true;
                        o.Message = r.SubmitStatus == WarehouseSubmitStatus.OnlineSuccess ? string.Empty : r.Message;
                    }
                });
            }
        }

        /// <summary>
        /// 批量提交.
        /// </summary>
        /// <param name="orders"></param>
        public void BatchSubmitNew(WarehouseOrder[] orders)
        {
            if (orders.IsEmptyAndGreaterThanZero())
            {
                this.WaitMessage = "正在提交订单，请稍后...";
                var submits = new CreateWarehouseSubmit();
                // One row per PacketCode is submitted, at most 20 at a time. An exception marks
                // that row Failure with its details and does not stop the others.
                Parallel.ForEach(orders.DistinctBy(s=>s.PacketCode),new ParallelOptions(){MaxDegreeOfParallelism = 20},o =>
                {
                    try
                    {
                        submits.SubmitOnline(o);
                    }
                    catch (Exception ex)
                    {
                        o.SubmitStatus = WarehouseSubmitStatus.Failure;
                        o.Message = ex.ToDetail();
                    }

                });

                // Only rows marked OnlineSuccess after the parallel pass go on to the packet-info
                // save and the records.
                var sucOrders = orders.Where(s => s.SubmitStatus == WarehouseSubmitStatus.OnlineSuccess);

                var dic = sucOrders?.GroupBy(s => s.CurrentShop).ToDictionary(s => s.Key,
                    s => s.ToArray());

              // Packet info is saved per shop, at most 5 shops at a time, and finishes before the
              // records are handed on.
              Parallel.ForEach(dic, new ParallelOptions() { MaxDegreeOfParallelism = 5 }, o =>
                {

                    submits.SavePacketInfo(o.Key, o.Value, BatchSubmitTime);
                });

                // SaveRecord receives the same shop-to-rows dictionary through
                // ThreadProxy.Execute.
                ThreadProxy.Execute(SaveRecord,dic);
            }
        }

        /// <summary>
        /// 异步处理记录的不重要数据
        /// </summary>
        /// <param name="result"></param>
        public void SaveRecord(Dictionary<OnlineShop, WarehouseOrder[]> result)
        {
            var submits = new CreateWarehouseSubmit();
            // For each shop the operation records, the online delivery record and the submit
            // record are saved in that order, up to 5 shops at a time.
            Parallel.ForEach(result, new ParallelOptions() { MaxDegreeOfParallelism = 5 }, o =>
            {

                submits.SaveOperationRecords(o.Key, o.Value);


                //服务器保存在线发货单.
                submits.SaveOnlineDeliveryRecord(o.Key, o.Value);

                submits.SaveAliSubmitRecord(o.Key, o.Value);
            });
        }

        /// <summary>
        /// 订单分组，每20个为一组.
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private List<List<WarehouseOrder>> OrderGroup(WarehouseOrder[] datas)
        {
            var resultDatas = new List<List<WarehouseOrder>>();
            // Rows are grouped by shop first, so no chunk mixes shops.
            var newService = datas.GroupBy(s => s.CurrentShop).ToDictionary(x => x.Key, x => x.ToList());
            //连续提交数量为20.
            int num = 20;
            foreach (var item in newService)
            {
                if (item.Value.Count <= num)
                {
                    resultDatas.Add(item.Value);
                }
                else
                {
                    var off = 0;
                    var skip = 0;
                    // Cuts a shop's rows into chunks of 20. Example with 45 rows: skip 0 takes 20
                    // (off 20), skip 1 takes 20 (off 40), skip 2 takes the last 5 (off 60), and
                    // the loop ends.
                    while (off < item.Value.Count)
                    {
                        resultDatas.Add(item.Value.Skip(skip * num).Take(num).ToList());
                        off = (skip + 1) * num;
                        skip++;
                    }
                }
            }
            return resultDatas;
        }

        #endregion


        #region 操作
        /// <param name="logisticsService"></param>
        /// <param name="countryCode"></param>
        /// <returns></returns>
        internal static MemberAliLogisticsWay GetLogisitcsWay(string logisticsService, string countryCode)
        {
            // An empty service name for the pair gives null. Otherwise the system logistics way
            // with that name is returned, or a new system entry using the name as its display
            // name.
            var serviceName = BasicDataBLL.GetServiceName(logisticsService, countryCode);
            if (string.IsNullOrWhiteSpace(serviceName))
                return null;
            var result = JSON.GTA.Ali.BLL.LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(o => o.IsSystem && o.ServiceName == serviceName);
            if (result == null)
                return new MemberAliLogisticsWay() { ServiceName = serviceName, IsSystem = true, DisplayName = serviceName };
            return result;
        }

        public void RemoveForSubmited()
        {
            // Drops every row already submitted online; Remove then renumbers what is left.
            Remove(Datas.Where(d => d.SubmitStatus == WarehouseSubmitStatus.OnlineSuccess).ToArray());
        }


        /// <param name="orders"></param>
        public void Remove(WarehouseOrder[] orders)
        {

            foreach (var item in orders)
            {
                this.Datas.RemoveForThread(item);
            }

            //设置行号
            var index = 0;
            // Renumbers the remaining rows 1..n in collection order after removal.
            foreach (var item in this.Datas)
            {
                index++;
                item.Index = index;
            }
        }


        /// <summary>
        /// Resets the specified datas.
        /// </summary>
        /// <param name="datas">The datas.</param>
        public void Reseet(params WarehouseOrder[] datas)
        {
            foreach (var item in datas)
            {

                // Looks the row's order up in the flattened Orders list. For a child of a merged
                // order the package comes from its OwnOrder's packets, otherwise from its own.
                var one = this.Orders.FirstOrDefault(o => o.OrderID == item.TradeOrderId);
                var packet = one?.OwnOrder != null ? one.OwnOrder.OrderPacketInfoList?.FirstOrDefault(p => p.PackageCode == item.PacketCode) : one?.OrderPacketInfoList?.FirstOrDefault(p => p.PackageCode == item.PacketCode);
                // Declared products are recomputed from scratch, so manual edits and any earlier
                // merging of lines are discarded.
                var declareProducts = GetDeclareProducts(item.TradeOrderId, packet, item.CurrentShop);
                item.DeclareProducts = new ObservableCollection<DeclareProduct>(declareProducts);
                item.Receiver.StreetAddress = one.Street?.Trim();
                item.Receiver.City = one.City?.Trim();
                item.Receiver.Province = one.Province?.Trim();
                item.Receiver.Country = one.CountryCode?.Trim();
                item.Receiver.Postcode = one.ZIP?.Trim();
                // Unlike SetReceiver, the mobile here is used without the PhoneCountry prefix
                // before getCallAndPhone adjusts the pair.
                var phoneAjust = one.Mobile?.Trim();
                var callAjust = one.Tel?.Trim();
                this._quickOnlineSubmitBll.getCallAndPhone(ref callAjust, ref phoneAjust);
                item.Receiver.Mobile = phoneAjust;
                item.Receiver.Phone = callAjust;
                item.Receiver.Name = one.ContactName?.Trim();
                item.Receiver.Fax = one.Fax?.Trim();
                item.TaxId = one.DutyCpf;
                if (one.BuyerInfo != null)
                {
                    item.Receiver.Email = one.BuyerInfo.Email?.Trim();
                    item.Receiver.TrademanageId = one.BuyerInfo.LoginId;
                }
            }
        }

        #region 默认值
        /// <summary>
        /// 默认选项
        /// </summary>
        internal void SetDefaultItem()
        {
            // Keys 0, 1 and 2 are the refund choices offered by the dialog; the values applied are
            // read back afterwards through DefaultItemHelper.Read, not from the dialog.
            var data = new Dictionary<int, string>()
            {
                {0,"退回"},
                {1,"销毁"},
                 {2,"自定义"},
            };
            var window = new DefaultItem(data, WlbDomesticLogisticses);
            if (window.ShowDialog() == true)
            {
                var defalutData = DefaultItemHelper.Read();
                if (defalutData != null)
                {
                    var value = -1L;
                    foreach (var item in Datas)
                    {

                        // IsPick sets PickUp first, and the self-send text then overrides it with
                        // Send. Only without IsPick and without self-send does a row get DropOff
                        // with OtherLogisticsName as its domestic company.
                        if (defalutData.IsPick)
                        {
                            item.PickupType = PickupType.PickUp;
                        }
                        if (defalutData.OtherLogisticsName == "自送")
                        {
                            item.PickupType = PickupType.Send;
                        }
                        else
                         if (!defalutData.IsPick)
                        {
                            item.PickupType = PickupType.DropOff;
                            item.DomesticLogisticsCompany = defalutData.OtherLogisticsName;

                        }
                        // A ReturnValue of -1 leaves IsRefund alone; any other number is narrowed
                        // to a byte and cast to UndeliverableDecision, so "1" gives decision 1.
                        if (defalutData.ReturnValue != null && GetValue(defalutData.ReturnValue, out value))
                        {
                            item.IsRefund = (UndeliverableDecision)(byte)value;
                            value = -1;
                        }

                    }

                }

            }
        }
        private bool GetValue(string data, out long value)
        {
            // long.Parse throws on non-numeric text, and the exception reaches SetDefaultItem;
            // only the value -1 returns false.
            value = long.Parse(data);
            return value != -1L;
        }
        #endregion
        #endregion
    }
}
