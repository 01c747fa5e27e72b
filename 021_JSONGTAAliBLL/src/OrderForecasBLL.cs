/*
 * Keeps the single shared list of parcel forecast records shown to the user and moves each record
 * through its life cycle. Pending records come from converting order parcels. Already-forecast
 * records come from the local store and from pages downloaded from the logistics API, starting at
 * a time kept in a settings file. Init builds Datas, so it must run before ReCount, Filter,
 * Refresh, Delete or Submit touch that collection; ReCount, Filter and the nested Category objects
 * then supply per-status counts and filtering for the view. Submit resolves each record's order
 * and parcel and hands both to SubmitOne, which builds the shipment, calls the forecast service
 * and, on success, stores the record locally and remotely.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Caching;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单预报BLL
    /// </summary>
    public class OrderForecasBLL : INotifyPropertyChanged
    {
        #region 单例
        /// <summary>
        /// The one shared instance, created on first use of the class, so the constructor's file
        /// read, store setup and purge call all run at that moment. CreateInstance returns this
        /// same object.
        /// </summary>
        public static readonly OrderForecasBLL forecasBLL = new OrderForecasBLL();

        #endregion 单例

        #region .ctor

        /// <summary>
        /// 初始化订单预报BLL的新实例。
        /// </summary>
        private OrderForecasBLL()
        {
            // A missing or unreadable time file is swallowed here and leaves DownloadStartTime
            // null, which makes download fall back to its fixed default start.
            try
            {
                this.DownloadStartTime = System.IO.File.ReadAllText(this.getTimeRecord("DownloadStartTime")).ToDateTime();
            }
            catch
            {
            }

            // The store must be created before DeleteTimer runs, because the purge call uses it.
            ForecasRecordDAL = DALFactory.EnsureInstance.CreateForecasRecordDAL();
            this.Categories = Category.CreateCategories();
            // CreateCategories always includes a NotForecas entry, so First finds it and the view
            // starts on the pending tab.
            this.SelectedCategory = this.Categories.First(item => item.Status == ForecasStatusEnum.NotForecas);
            this.DeleteTimer();
        }

        /// <summary>
        /// 定时删除
        /// </summary>
        private void DeleteTimer()
        {
            // The value -30 is handed to the store's TimerDelete through ThreadProxy.Execute; the
            // constructor uses no result from that call.
            int day = -30;
            ThreadProxy.Execute(() =>
            {
                ForecasRecordDAL.TimerDelete(day);
            });
        }

        #endregion .ctor

        #region INotifyPropertyChanged Member

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of any serialization of this
        /// object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns the shared instance; the constructor is private, so no second object can be
        /// made.
        /// </summary>
        public static OrderForecasBLL CreateInstance()
        {
            return forecasBLL;
        }

        /// <summary>
        /// All local persistence goes through this store: list, save, update, existence check,
        /// delete and the timed purge.
        /// </summary>
        private IAliForecasRecordDAL ForecasRecordDAL;

        /// <summary>
        /// 初始化订单预报处理
        /// </summary>
        /// <param name="orders">订单集合</param>
        public void Init(IEnumerable<JSON.GTA.Ali.Entity.AliOrder> orders)
        {
            // Datas must be replaced before converter runs, because converter skips any packet
            // whose tracking number is already listed. Stored records therefore take precedence
            // over fresh conversions, and download then checks for duplicates against both.
            Datas = new ObservableCollection<AliForecasRecord>(this.ForecasRecordDAL.GetList()); // 用于存储待预报/预报成功/预报失败的订单包裹集合记录
            Datas.AddRangeForThread(this.converter(orders));//处理待预报的
            // ReCount runs last so the tab counts include stored, converted and downloaded
            // records.
            download();//下载待预报的追踪号
            ReCount();
        }

        private void download()
        {
            // totalPageSize starts at 1, so page 1 is always fetched; after that it takes the
            // server's PageCount. For example, PageCount 3 fetches pages 1, 2 and 3 at 200 records
            // each, while PageCount 0 stops after page 1.
            for (int totalPageSize = 1, pageIndex = 1; pageIndex <= totalPageSize; pageIndex++)
            {
                var startTime = new DateTime(2021, 3, 1);
                // The fixed default start applies only when no time has been recorded yet.
                if (this.DownloadStartTime.HasValue)
                {
                    startTime = this.DownloadStartTime.Value;
                }

                //保存下载时间
                this.SaveTime(DateTime.Now);

                var result = ApiClient.GetLogisticsClient().GetForecasRecords(startTime, 200, pageIndex);
                totalPageSize = result.PageCount;
                foreach (var item in result.Items)
                {
                    // A downloaded record is added only when nothing in Datas matches on all five
                    // of order id, parcel id, company code, account id and tracking number, so
                    // pages that overlap an earlier download add no duplicates.
                    if (!Datas.Contains(s => s.OrderId == item.OrderId && s.PacketId == item.PacketId && s.TargeLogisticsComplanyCode == item.TargeLogisticsComplanyCode
                    && s.LogisticsAccountId == item.LogisticsAccountId && s.Tracking == item.Tracking))
                    {
                        // Downloaded records enter with status Success and carry the server's
                        // forecast time.
                        var aliForecasRecord = new AliForecasRecord
                        {
                            ForecasStatus = ForecasStatusEnum.Success,
                            ForecasTime = item.ForecasTime,
                            OrderId = item.OrderId,
                            PacketId = item.PacketId,
                            ShopId = item.ShopId,
                            SourceLogisticsServiceName = item.SourceLogisticsServiceName,
                            TargeCountry = item.TargeCountry,
                            TargeLogisticsComplany = item.TargeLogisticsComplany,
                            TargeLogisticsComplanyCode = item.TargeLogisticsComplanyCode,
                            Tracking = item.Tracking,
                            LogisticsAccountId = item.LogisticsAccountId
                        };
                        // The store's Save returns the new sequence id, which is copied onto the
                        // record before it joins Datas.
                        var seqId = ForecasRecordDAL.Save(aliForecasRecord);
                        aliForecasRecord.SeqId = seqId;
                        Datas.AddForThread(aliForecasRecord);
                    }
                }
            }
        }

        /// <summary>
        /// 获取刷新待预报记录地址
        /// </summary>
        /// <returns></returns>
        private string getTimeRecord(string fileName)
        {
            // The time files live in a ForecasDownloadTime folder under the settings path, created
            // on first use; a null name returns the folder path itself.
            var timeRecordPath = Path.Combine(AppUtility.SettingsPath, "ForecasDownloadTime");
            if (!System.IO.Directory.Exists(timeRecordPath))
            {
                System.IO.Directory.CreateDirectory(timeRecordPath);
            }

            return Path.Combine(timeRecordPath, fileName ?? "");
        }

        /// <summary>
        /// Setting this directly changes only memory; SaveTime is the path that also writes the
        /// file.
        /// </summary>
        public DateTime? DownloadStartTime { get; set; }

        /// <summary>
        /// 记录下载数据时间
        /// </summary>
        /// <param name="time"></param>
        public void SaveTime(DateTime time)
        {
            // The mark is rewritten whenever it is unset or earlier than time, and it is stored
            // ten minutes before time so the next download overlaps the last. For example, a call
            // at 14:30 with no mark stores 14:20, and a later call at 14:35 stores 14:25. A time
            // at or before the stored mark changes nothing.
            if (DownloadStartTime == null || DownloadStartTime < time)
            {
                DownloadStartTime = time.AddMinutes(-10);
                // Written as "yyyy-MM-dd HH:mm:ss" text, which the constructor reads back with
                // ToDateTime.
                System.IO.File.WriteAllText(this.getTimeRecord("DownloadStartTime"), DownloadStartTime?.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        private List<AliForecasRecord> converter(IEnumerable<AliOrder> orders)
        {
            List<AliForecasRecord> result = new List<AliForecasRecord>();

            // count covers every parcel, sCount those accepted into the result, and eCount those
            // rejected. Each parcel adds to exactly one of sCount and eCount, so count always
            // equals sCount plus eCount.
            int count = 0, sCount = 0, eCount = 0;
            // The forecast company settings are read once and matched to each parcel by its
            // channel code.
            List<JSON.GTA.LogisticsNew.Model.ForecastCompanyConfig> forecastCompanies = JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().ForecastCompanies;
            foreach (var order in orders)
            {
                foreach (var packet in order.OrderPacketInfoList)
                {
                    count++;
                    // A parcel is rejected when its tracking number or channel is blank, or when
                    // the tracking number contains the marker text tested here.
                    if (!string.IsNullOrWhiteSpace(packet.TrackingNumber) && !string.IsNullOrWhiteSpace(packet.SmtOnlineDeliverChannel)
                        && !packet.TrackingNumber.Contains("获取"))
                    {
                        // Parcels sent more than 7 days ago are rejected; a parcel with no send
                        // time passes this check. For example, a parcel sent 8.5 days ago gives
                        // TotalDays 8.5, which is over 7, so it counts as rejected.
                        if (packet.GoodsSendTime != null && (DateTime.Now - packet.GoodsSendTime.Value).TotalDays > 7)
                        {
                            eCount++;
                            continue;
                        }
                        // Only the tracking number is compared against Datas here, unlike
                        // download's five-field key. A parcel that is already listed counts as
                        // rejected.
                        if (!Datas.Contains(s => s.Tracking == packet.TrackingNumber))
                        {
                            // OrderId joins the parcel's contained order ids with commas; Submit
                            // later splits it and uses the first id.
                            var record = new AliForecasRecord()
                            {
                                ForecasStatus = ForecasStatusEnum.NotForecas,
                                OrderId = string.Join(",", packet.ContainOrders.Keys),
                                PacketId = packet.PackageCode,
                                ShopId = order.CurrentShop.ShopId,
                                SourceLogisticsServiceName = packet.SmtOnlineDeliverChannel,
                                TargeCountry = order.CountryCode,
                                Tracking = packet.TrackingNumber,
                                OrderPacket = packet,
                            };
                            // The first config whose SmtChannelCode equals the parcel's channel
                            // supplies the company name, code, account id and channel. With no
                            // match, the parcel is rejected and left out of the result.
                            var model = forecastCompanies.FirstOrDefault(s => s.SmtChannelCode == record.SourceLogisticsServiceName);
                            if (model != null)
                            {
                                sCount++;
                                record.TargeLogisticsComplany = model.SelectCompany.CompanyCode.GetDescription();
                                record.TargeLogisticsComplanyCode = model.SelectCompany.CompanyCode.ToString();
                                record.LogisticsAccountId = model.SelectAccount.SeqId;
                                record.TargeLogisticsChannel = model.SelectCompany.ChannelCode;
                                result.Add(record);
                            }
                            else
                            {
                                eCount++;
                            }
                        }
                        else
                        {
                            eCount++;
                        }
                    }
                    else
                    {
                        eCount++;
                    }
                }
            }
            // The summary appears only when some parcel was rejected. For example, 5 parcels with
            // 3 accepted report 5, 3 and 2. The result is returned either way.
            if (eCount > 0)
            {
                string endMessage = ",请检查包裹是否是使用优选提交和正确填写追踪号";
                UserInterfaceFactory.Message.Confirm($"共{count}个包裹，有{sCount}个包裹可提交预报，{eCount}个包裹不可提交{endMessage}");
            }
            return result;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            // Records not yet successful, whether pending or failed, get their target company,
            // account and channel recomputed from the current settings. Records with no matching
            // config keep their previous values.
            var waitRecords = Datas.Where(s => s.ForecasStatus != ForecasStatusEnum.Success);
            List<JSON.GTA.LogisticsNew.Model.ForecastCompanyConfig> forecastCompanies = JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().ForecastCompanies;
            if (waitRecords != null)
            {
                foreach (var item in waitRecords)
                {
                    var model = forecastCompanies.FirstOrDefault(s => s.SmtChannelCode == item.SourceLogisticsServiceName);

                    if (model != null)
                    {
                        item.TargeLogisticsComplany = model.SelectCompany.CompanyCode.GetDescription();
                        item.TargeLogisticsComplanyCode = model.SelectCompany.CompanyCode.ToString();
                        item.LogisticsAccountId = model.SelectAccount.SeqId;
                        item.TargeLogisticsChannel = model.SelectCompany.ChannelCode;
                    }
                }
            }
        }

        #endregion INotifyPropertyChanged Member

        #region Property

        #region Base

        private bool _isWaiting;

        /// <summary>
        /// 等待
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

        private string _waitMessage;

        /// <summary>
        /// 等待信息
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

        /// <summary>
        /// 包裹集合（主要用于存储待提交预报订单信息）
        /// </summary>
        private ObservableCollection<AliForecasRecord> _datas;

        /// <summary>
        /// 待预报订单集合
        /// </summary>
        public ObservableCollection<AliForecasRecord> Datas
        {
            // Init replaces the whole collection on every call, and this setter raises the change
            // so bound views pick up the new instance.
            get { return this._datas; }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        private Category _selectedCagegory;

        /// <summary>
        /// 当前订单类型
        /// </summary>
        public Category SelectedCategory
        {
            get { return this._selectedCagegory; }
            set
            {
                var oldValue = this._selectedCagegory;
                // On a real change, PropertyChanged is raised first, then SelectedCategoryChanged
                // with the new and old values; assigning the same category raises nothing.
                if (this._selectedCagegory != value)
                {
                    this._selectedCagegory = value;
                    this.OnPropertyChanged("SelectedCategory");
                    this.OnSelectedCategoryChanged(new ChangedEventArgs<Category>(value, oldValue));
                }
            }
        }

        /// <summary>
        /// 引发 <see cref="E:SelectedCategoryChanged" /> 事件。
        /// </summary>
        /// <param name="e">包含事件数据的<see cref="ChangedEventArgs{Category}" />实例。</param>
        protected virtual void OnSelectedCategoryChanged(ChangedEventArgs<Category> e)
        {
            if (this.SelectedCategoryChanged != null)
            {
                this.SelectedCategoryChanged(this, e);
            }
        }

        public event EventHandler<ChangedEventArgs<Category>> SelectedCategoryChanged;

        #endregion Base

        #region Search

        /// <summary>
        /// 返回是否需要搜索的判断
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Filter(object item)
        {
            if (item != null)
            {
                var order = item as AliForecasRecord;
                // A record is shown only when it fits the selected category and the search terms;
                // a null item is never shown.
                return this.SelectedCategory.Filter(order) && searceVlaueFilter(order, true);
            }
            return false;
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        public Category[] Categories { get; private set; }

        private string _searceValue;

        /// <summary>
        /// 当前查询关键词
        /// </summary>
        public string SearceValue
        {
            get { return this._searceValue; }
            set
            {
                if (this._searceValue != value)
                {
                    this._searceValue = value;
                    this.OnPropertyChanged("SearceValue");
                }
            }
        }

        /// <summary>
        /// 统计次数
        /// </summary>
        public void ReCount()
        {
            // Slot 0 receives Fail records and records whose status casts to 0; other records go
            // to the slot their status casts to. Each category then reads the slot its own Status
            // casts to, so this two-slot array needs every non-Fail status to cast to 0 or 1.
            // Counts honour the search terms but not the selected category.
            int[] counts = new int[2];
            var datas = this.Datas;
            if (datas != null)
            {
                foreach (var item in datas)
                {
                    bool searceVlaueFilter = true;
                    searceVlaueFilter = this.searceVlaueFilter(item, searceVlaueFilter);
                    if (searceVlaueFilter)
                    {
                        if (item.ForecasStatus == ForecasStatusEnum.Fail)
                        {
                            counts[0]++;
                        }
                        else
                        {
                            counts[(int)item.ForecasStatus]++;
                        }
                    }
                }
            }
            foreach (var item in this.Categories)
            {
                item.Count = counts[(int)item.Status];
            }
        }

        /// <summary>
        /// filterOrder is returned unchanged when the search value is blank. Otherwise the value is
        /// split on commas, and a record matches when any term contains its whole order id or
        /// tracking number, ignoring case. For example, "A1,ZX9" matches tracking "zx9" but not
        /// "ZX99". An empty tracking number matches any term, because IndexOf returns 0 for an
        /// empty string.
        /// </summary>
        private bool searceVlaueFilter(AliForecasRecord order, bool filterOrder)
        {
            if (!string.IsNullOrWhiteSpace(this.SearceValue))
            {
                filterOrder = this.SearceValue.Split(',').Contains(s => s.IndexOf(order.OrderId.ToString(), StringComparison.CurrentCultureIgnoreCase) != -1 || s.IndexOf(order.Tracking, StringComparison.CurrentCultureIgnoreCase) != -1);
            }

            return filterOrder;
        }

        #endregion Search

        #endregion Property

        #region Action

        #region Delete

        /// <summary>
        /// 删除订单预报记录
        /// </summary>
        public void Delete(AliForecasRecord[] aliForecas)
        {
            // A record leaves Datas only when the store reports that its delete succeeded; records
            // whose delete fails stay listed.
            foreach (var item in aliForecas)
            {
                if (this.ForecasRecordDAL.Delete(item))
                {
                    this.Datas.RemoveForThread(item);
                }
            }
        }

        #endregion Delete

        #region Submit

        /// <summary>
        /// 获取订单预报记录
        /// </summary>
        public AliForecasRecord GetByPackCode(string packetId, int shopId)
        {
            var result = this.ForecasRecordDAL.GetByPackCode(packetId, shopId);
            return result;
        }

        /// <summary>
        /// 提交订单预报
        /// </summary>
        public void Submit(AliForecasRecord[] aliForecas)
        {
            var count = aliForecas.Length;
            var seq = 0;
            foreach (var item in aliForecas)
            {
                // seq increments after formatting, so three records show 0/3, 1/3 and 2/3; the
                // message is not updated after the last record.
                this.WaitMessage = string.Format("正在提交预报，请稍后...{0}/{1}", seq++, count);
                // A record with no tracking number, no order or no parcel gets an ErrorMessage and
                // is not submitted, and the loop moves on to the next record.
                if (!string.IsNullOrWhiteSpace(item.Tracking))
                {
                    var args = item.OrderId.Split(',');
                    var shop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == item.ShopId);
                    // The order is loaded from the local order store for the record's shop, using
                    // the first id in the comma-joined OrderId.
                    var order = DALFactory.EnsureInstance.CreateMSOrderDAL().GetOrder(shop, JSON.GTA.BLL.MarkBLL.Instance.Items.ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), args[0].ToInt64(0));
                    if (order != null)
                    {
                        if (order.OwnOrder != null) { order = order.OwnOrder; }//订单已合并
                        // The parcel is matched by PackageCode against the record's PacketId.
                        var pack = order.OrderPacketInfoList.FirstOrDefault(s => s.PackageCode == item.PacketId);
                        if (pack == null)
                        {
                            item.ErrorMessage = "没有该包裹" + item.PacketId + "信息,无法提交预报！";
                        }
                        else
                        {
                            SubmitOne(item, pack);
                        }
                    }
                    else
                    {
                        item.ErrorMessage = "没有该订单" + args[0] + ",请同步订单后，再提交！";
                    }
                }
                else
                {
                    item.ErrorMessage = "没有追踪号，请刷新追踪号后再提交预报！";
                }
            }
        }

        /// <summary>
        /// 提交单个预报
        /// </summary>
        /// <param name="item"></param>
        public AliForecasRecord SubmitOne(AliForecasRecord item, OrderPacketInfo packet)
        {
            //构造包裹对象
            var shop = packet.ShipOrder.CurrentShop;
            // The shipment is built from the parcel's own ShipOrder and its shop rather than from
            // the record's fields, so the parcel passed in must have ShipOrder set.
            var package = new LogisticsOrderInfo(shop, packet.LogisticsCodes, packet.LogisticsNames, JSON.GTA.Entity.OrderMarkType.国际小包);

            //手机与电话
            string mobile = string.Empty, tel = string.Empty;
            var shopSettings = (AliShopSetting)shop.Setting;
            // Mobile is the country code with '+' removed, followed by the trimmed number; for
            // example, "+1" and " 555 " give "1555". getCallAndPhone receives both numbers by
            // reference and can rewrite them.
            mobile = packet.ShipOrder.PhoneCountry.Replace("+", "") + packet.ShipOrder.Mobile?.Trim();
            tel = packet.ShipOrder.Tel?.Trim();
            QuickOnlineSubmitBLL.Current.getCallAndPhone(ref tel, ref mobile);

            package.PackageId = packet.PackageCode;
            package.TaxId = packet.ShipOrder.DutyCpf;
            //运单号（追踪号）
            package.TrackingNo = packet.TrackingNumber;
            package.Source = packet;
            if (packet.ShipOrder.MergeFlag)
            {
                package.Hint = "提示：该包裹为合并订单发货，订单包裹总投保金额取金额最高的一笔订单金额";
            }
            //收件人信息=======================================
            package.Receiver = new Addresser()
            {
                City = packet.ShipOrder.City,
                Province = packet.ShipOrder.Province,
                Country = packet.ShipOrder.CountryCode,
                Postcode = packet.ShipOrder.ZIP?.Trim(),
                Mobile = mobile,
                Phone = tel,
                Name = packet.ShipOrder.ContactName,
                Fax = packet.ShipOrder.Fax?.Trim(),
                CountryName = packet.ShipOrder.Country
            };
            if (packet.ShipOrder.BuyerInfo != null)
            {
                package.Receiver.Email = packet.ShipOrder.BuyerInfo.Email?.Trim();
                package.Receiver.TrademanageId = packet.ShipOrder.BuyerInfo.LoginId;
            }
            package.Receiver.StreetAddress = packet.ShipOrder.Street?.Trim();

            //发货人============================================
            package.Shop = packet.ShipOrder.CurrentShop;
            package.TradeOrderId = packet.ContainOrders.Keys.First();
            package.DeclareProducts = new ObservableCollection<LogisticsOrderProduct>(MSOrderBLL.GetDeclareProducts(package.TradeOrderId, packet, shopSettings));

            // The service is called only for records already mapped by converter or Refresh: a
            // company code, a channel and a positive account id are all required. Otherwise the
            // record is returned unchanged.
            if (!string.IsNullOrWhiteSpace(item.TargeLogisticsComplanyCode) && !string.IsNullOrWhiteSpace(item.TargeLogisticsChannel) && item.LogisticsAccountId > 0)
            {
                //订单发货并提交物流=======================================
                var temp = JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().SubmitForecast(package, item.TargeLogisticsChannel, item.TargeLogisticsComplanyCode, item.LogisticsAccountId);
                //包裹编码
                item.PacketId = item.PacketId;
                //预报时间
                item.ForecasTime = DateTime.Now;
                item.ShopId = item.ShopId;
                // The service result's first key gives success and its first value carries the
                // message; that message is stored as ErrorMessage in both outcomes.
                item.ErrorMessage = temp.Values.First();
                item.ForecasStatus = temp.Keys.First() ? ForecasStatusEnum.Success : ForecasStatusEnum.Fail;
                //如果预报成功则记录预报信息
                if (item.ForecasStatus == ForecasStatusEnum.Success)
                {
                    // On success, the local record is updated if one already exists for this
                    // parcel and shop, and saved otherwise; failed forecasts are not stored here.
                    if (this.ForecasRecordDAL.Exist(item.PacketId, shop.ShopId))
                    {
                        this.ForecasRecordDAL.Update(item);
                    }
                    else
                    {
                        this.ForecasRecordDAL.Save(item);
                    }
                    // The successful forecast is also sent through the same logistics client that
                    // download reads records from.
                    ApiClient.GetLogisticsClient().SaveForecasRecords(new List<JSON.GTA.API.Contract.Entity.ForecasRecord>() { new JSON.GTA.API.Contract.Entity.ForecasRecord()
                    {
                        ForecasTime = item.ForecasTime.Value,
                        LogisticsAccountId = item.LogisticsAccountId,
                        OrderId = item.OrderId,
                        PacketId = item.PacketId,
                        ShopId = item.ShopId,
                        SourceLogisticsServiceName = item.SourceLogisticsServiceName,
                        TargeCountry = item.TargeCountry,
                        TargeLogisticsComplany = item.TargeLogisticsComplany,
                        TargeLogisticsComplanyCode = item.TargeLogisticsComplanyCode,
                        Tracking = item.Tracking
                    } });
                }
            }
            return item;
        }
        #endregion Submit

        #endregion Action

        #region 内部类

        /// <summary>
        /// One tab of the record list, tied to a single forecast status. Title is set only for
        /// NotForecas and Success; any other status leaves it null.
        /// </summary>
        public class Category : INotifyPropertyChanged
        {
            #region .ctor

            public Category(ForecasStatusEnum name)
            {
                this.Status = name;
                switch (name)
                {
                    case ForecasStatusEnum.NotForecas:
                        this.Title = name.GetDisplayName();
                        break;

                    case ForecasStatusEnum.Success:
                        this.Title = name.GetDisplayName();
                        break;
                }
            }

            #endregion .ctor

            #region Property

            /// <summary>
            /// 订单类型
            /// </summary>
            public ForecasStatusEnum Status { get; private set; }

            private string _title;

            /// <summary>
            /// 标题
            /// </summary>
            public string Title
            {
                get { return this._title; }
                set
                {
                    if (this._title != value)
                    {
                        this._title = value;
                        this.OnPropertyChanged("Title");
                        this.OnPropertyChanged("TitleCount");
                    }
                }
            }

            /// <summary>
            /// A change to Count, like a change to Title, also raises TitleCount so a bound label
            /// refreshes.
            /// </summary>
            private int _count;

            /// <summary>
            /// 总数
            /// </summary>
            public int Count
            {
                get { return this._count; }
                set
                {
                    if (this._count != value)
                    {
                        this._count = value;
                        this.OnPropertyChanged("Count");
                        this.OnPropertyChanged("TitleCount");
                    }
                }
            }

            private string _titleCount;

            /// <summary>
            /// 标题和统计组合
            /// </summary>
            public string TitleCount
            {
                get
                {
                    // Always rebuilt from Title and Count; for example, Count 4 gives the title
                    // followed by "(4)". The setter only stores a value this getter ignores and
                    // raises the change notice.
                    return string.Format("{0}({1})", Title, Count);
                }
                set
                {
                    if (this._titleCount != value)
                    {
                        this._titleCount = value;
                        this.OnPropertyChanged("TitleCount");
                    }
                }
            }

            public bool Filter(AliForecasRecord order)
            {
                // The NotForecas tab also lists Fail records, matching how ReCount places them;
                // every other tab lists only its own status.
                if (this.Status == ForecasStatusEnum.NotForecas)
                {
                    if (order.ForecasStatus == ForecasStatusEnum.Fail)
                    {
                        return true;
                    }
                }
                return order.ForecasStatus == this.Status;
            }

            #endregion Property

            #region INotifyPropertyChanged Member

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion INotifyPropertyChanged Member

            #region Static

            /// <summary>
            /// Creates NotForecas then Success; the outer constructor picks its starting tab by
            /// status, not by position.
            /// </summary>
            public static Category[] CreateCategories()
            {
                return new Category[]
                {
                    new Category(ForecasStatusEnum.NotForecas),
                    new Category(ForecasStatusEnum.Success)
                };
            }

            #endregion Static
        }

        #endregion 内部类
    }
}
