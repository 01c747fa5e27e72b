/*
 * Keeps one buyer-management object per online shop. It pages buyer lists and buyer groups (tags)
 * through a trade client, fills in group names, country names and account levels, and exports
 * chosen buyers to an Excel workbook. Changing the sort order, sort field, filter field, group,
 * page index or page size raises PropertyChanged and then calls LoadDatas, which hands OnLoadDatas
 * to ThreadProxy.Execute. The callback of that load then starts LoadBuyerLevel as a second
 * ThreadProxy job. The isLoadLever flag is shared by the two jobs, so starting a new list load
 * stops a level pass that is still running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using JSON.GTA.Excel;
using JSON.GTA.Entity;
using System.Collections;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using NPOI.SS.UserModel;

namespace JSON.GTA.Ali.BLL
{
    public class TradeBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// 单个实例
        /// </summary>
        static readonly Dictionary<OnlineShop, TradeBLL> _instances = new Dictionary<OnlineShop, TradeBLL>();
        /// <summary>
        /// Bound to the shop given to the constructor; used for order lookups and account-level
        /// queries, and it supplies CurrentShop.
        /// </summary>
        private readonly TradeAPI _tradeAPI;
        /// <summary>
        /// Used for buyer paging, group paging, group add and delete, and email updates; each of
        /// these calls passes the shop id itself.
        /// </summary>
        private readonly TradeClient _client;
        /// <summary>
        /// 阿里巴巴级别 2013.10.28
        /// </summary>
        private readonly IAliBuyerLevelDAL levelDal;
        /// <summary>
        /// 是否正在重新加载买家（用于中断等级加载）
        /// </summary>
        private bool isLoadLever;
        /// <summary>
        /// 确保实例
        /// </summary>
        public static TradeBLL EnsureInstance(OnlineShop currentShop)
        {
            // The lock covers both the lookup and the insert, so two callers asking for the same
            // shop at once get the same object rather than a second one added under the same key.
            lock (_instances)
            {
                TradeBLL facade;
                // Instances are keyed by the OnlineShop value as the dictionary compares it and
                // are never removed, so each shop's filters, page and level cache persist for the
                // life of the process.
                if (!_instances.TryGetValue(currentShop, out facade))
                {
                    facade = new TradeBLL(currentShop);
                    _instances.Add(currentShop, facade);
                }
                return facade;
            }
        }
        /// <summary>
        /// 初始化TradeBLL类的新实例
        /// </summary>
        TradeBLL(OnlineShop currentShop)
        {
            // The page size is read from its settings file straight into the field rather than
            // through PageSize, so building the object neither rewrites the file nor starts a
            // load.
            levelDal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateBuyerLevelDAL();
            _tradeAPI = new JSON.GTA.Ali.API.TradeAPI(currentShop);
            Groups = new ObservableCollection<SmtBuyerGroup>();
            _client = ApiClient.GetTradeClient();
            _pageSize = ReadPageSizeConfig();
            BuyerLevels = new Dictionary<string, string>();
        }
        /// <summary>
        /// 取得当前店铺
        /// </summary>
        public OnlineShop CurrentShop
        {
            get
            {
                return _tradeAPI.CurrentShop;
            }
        }
        /// <summary>
        /// 当属性变化时发生
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 触发PropertyChanged事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        SmtBuyer2[] _datas;
        /// <summary>
        /// 取得或设置值,这个值表示当前的Datas值
        /// </summary>
        public SmtBuyer2[] Datas
        {
            get { return _datas; }
            set
            {
                // Arrays are compared by reference, so assigning any new result array raises the
                // event even when its contents are the same.
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
        /// <summary>
        /// 采购买家组
        /// </summary>
        ObservableCollection<SmtBuyerGroup> _groups;
        /// <summary>
        /// 取得或设置值,这个值表示当前的Groups值
        /// </summary>
        public ObservableCollection<SmtBuyerGroup> Groups
        {
            get { return _groups; }
            set
            {
                // Only a different collection object raises the event; items added to or removed
                // from the same collection do not go through this setter.
                if (!object.ReferenceEquals(_groups, value))
                {
                    _groups = value;
                    OnPropertyChanged("Groups");
                }
            }
        }
        /// <summary>
        /// 查找的关键字
        /// </summary>
        string _searchValue;
        /// <summary>
        /// 取得或设置值,这个值表示当前的SearchValue值
        /// </summary>
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                // Changing the search text, MinScore or MaxScore only raises the event; the new
                // values take effect on the next load started by some other setter or by
                // LoadDatas.
                if (_searchValue != value)
                {
                    _searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }
        /// <summary>
        /// 最小等级
        /// </summary>
        int _minScore;
        /// <summary>
        /// 取得或设置值,这个值表示当前的MinScore值
        /// </summary>
        public int MinScore
        {
            get { return _minScore; }
            set
            {
                if (_minScore != value)
                {
                    _minScore = value;
                    OnPropertyChanged("MinScore");
                }
            }
        }

        /// <summary>
        /// 最大等级
        /// </summary>
        int _maxScore;
        /// <summary>
        /// 取得或设置值,这个值表示当前的MaxScore值
        /// </summary>
        public int MaxScore
        {
            get { return _maxScore; }
            set
            {
                if (_maxScore != value)
                {
                    _maxScore = value;
                    OnPropertyChanged("MaxScore");
                }
            }
        }
        /// <summary>
        /// 排序方式
        /// </summary>
        OrderBy _orderBy = OrderBy.DESC;
        /// <summary>
        /// 取得或设置值,这个值表示当前的OrderBy值
        /// </summary>
        public OrderBy OrderBy
        {
            get { return _orderBy; }
            set
            {
                if (_orderBy != value)
                {
                    _orderBy = value;
                    OnPropertyChanged("OrderBy");
                    //修改排序之后自动刷新当前买家的列表
                    LoadDatas();
                }
            }
        }
        /// <summary>
        /// 排序的字段
        /// </summary>
        SortFieldForBuyer _sortField;
        /// <summary>
        /// 取得或设置值,这个值表示当前的SortField值
        /// </summary>
        public SortFieldForBuyer SortField
        {
            get { return _sortField; }
            set
            {
                if (_sortField != value)
                {
                    _sortField = value;
                    OnPropertyChanged("SortField");
                    //修改排序字段之后自动刷新当前买家的列表
                    LoadDatas();
                }
            }
        }
        /// <summary>
        /// 当前的过滤字段
        /// </summary>
        FilterFidldForBuyer _filterField;
        /// <summary>
        /// 取得或设置值,这个值表示当前的FilterField值
        /// </summary>
        public FilterFidldForBuyer FilterField
        {
            get { return _filterField; }
            set
            {
                if (_filterField != value)
                {
                    _filterField = value;
                    OnPropertyChanged("FilterField");
                    //修改过滤字段之后自动刷新当前买家的列表
                    LoadDatas();
                }
            }
        }

        /// <summary>
        /// 这个值表示当前选中的分组的Id
        /// </summary>
        int _groupId;
        /// <summary>
        /// 取得或设置值,这个值表示当前的SelectGroupId值
        /// </summary>
        public int SelectGroupId
        {
            get { return _groupId; }
            set
            {
                if (_groupId != value)
                {
                    _groupId = value;
                    // LoadGroups sets this to 0, so reloading the groups starts a buyer reload
                    // whenever another group was selected.
                    OnPropertyChanged("SelectGroupId");
                    //修改采购买家组之后自动刷新当前买家的列表
                    LoadDatas();
                }
            }
        }

        int _pageIndex = 1;
        /// <summary>
        /// 取得或设置值,这个值表示当前的PageIndex值
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    // OnLoadDatas writes the page index returned by the server back through this
                    // setter, so if the server returns a different page than the one requested, a
                    // further load is started.
                    OnPropertyChanged("PageIndex");
                    //修改页码之后自动刷新当前买家的列表
                    LoadDatas();
                }
            }
        }
        /// <summary>
        /// 这个值表示当前的总页数
        /// </summary>
        int _pageCount = 1;
        /// <summary>
        /// 取得或设置值,这个值表示当前的PageCount值
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            // Only OnLoadDatas sets this, and it never lets the value drop below 1.
            private set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged("PageCount");
                }
            }
        }

        /// <summary>
        /// 这个值表示买家总数
        /// </summary>
        int _totalCount;
        /// <summary>
        /// 取得或设置值,这个值表示当前的TotalCount值
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            private set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    OnPropertyChanged("TotalCount");
                }
            }
        }


        bool _isWaiting;
        /// <summary>
        /// 取得或设置值,这个值表示当前的IsWaiting值
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        string _waitMessage;
        /// <summary>
        /// 取得或设置值,这个值表示当前的WaitMessage值
        /// </summary>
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
        int GetCurrentShopId()
        {
            return this.CurrentShop.ShopId;
        }
        /// <summary>
        /// 查询分组的用户
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public SmtBuyer2[] QueryBuyers(int groupId)
        {
            WaitMessage = "正在加载买家，请稍后...";
            List<SmtBuyer2> buyers = new List<SmtBuyer2>();

            // totalPageIndex starts at 1 so the first page is always fetched, and it is then
            // replaced by the server's page count. For example, a PageCount of 3 fetches pages 1,
            // 2 and 3; a PageCount of 0 ends the loop after page 1.
            for (int totalPageIndex = 1, pageIndex = 1; pageIndex <= totalPageIndex; pageIndex++)
            {
                // Fetches the whole group in fixed pages of 300 with no search text, score range
                // or sorting, unlike the screen's paged query in OnLoadDatas.
                var result = _client.GetBuyers4(pageIndex, 300, GetCurrentShopId(), String.Empty, groupId, 0, 0, SortFieldForBuyer.NONE, OrderBy.NONE);
                totalPageIndex = result.PageCount;
                buyers.AddRange(result.Items);
                // Only the progress text is updated here; IsWaiting is left as it is.
                WaitMessage = String.Format("正在加载买家，请稍后...{0}/{1}", pageIndex, totalPageIndex);
            }
            return buyers.ToArray();
        }

        /// <summary>
        /// 加载分组列表
        /// </summary>
        public void LoadGroups()
        {
            var totalPageIndex = 1;
            var pageSize = 20;
            // The list is rebuilt from scratch, and the placeholder with GroupId 0 is inserted
            // first so that the "no group selected" choice always exists.
            Groups.ClearForThread();
            // The lambda makes GroupId the matching key, so an entry with an id already in the
            // list is treated as the same group.
            Groups.InsertOrReplaceForThread(new SmtBuyerGroup { GroupId = 0, GroupName = "请选择标签" }, (x, y) => { return x.GroupId == y.GroupId; });
            for (int pageIndex = 1; pageIndex <= totalPageIndex; pageIndex++)
            {
                var result = _client.GetBuyerGroup(pageIndex, pageSize, this.CurrentShop.ShopId);
                foreach (var group in result.Items)
                {
                    Groups.InsertOrReplaceForThread(group, (x, y) => { return x.GroupId == y.GroupId; });
                }
                // The page count is read after each page is processed, so the loop runs at least
                // once and then continues up to the count the server reports, 20 groups per page.
                totalPageIndex = result.PageCount;
            }
            //重新从0 异赋值一下
            this.SelectGroupId = 0;
        }
        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="smtBuyerGroup"></param>
        /// <returns></returns>
        public bool AddGroups(SmtBuyerGroup smtBuyerGroup)
        {
            // Only the count returned by the client is checked; Groups is not refreshed here, so a
            // new group appears after the next LoadGroups.
            return _client.AddGroup(smtBuyerGroup) > 0;
        }


        /// <summary>
        /// 删除分组
        /// </summary>
        /// <param name="group">需要删除的组</param>
        /// <returns></returns>
        public bool DeleteGroup(SmtBuyerGroup group)
        {
            var result = _client.DeleteGroup(this.CurrentShop.ShopId, group.GroupId);
            // The local list changes only after the server reports success, so a failed delete
            // leaves Groups as it was.
            if (result)
            {
                Groups.RemoveForThread(group);
            }
            return result;
        }

        #region Load List
        public void LoadDatas()
        {
            // OnLoadDatas does the fetching and LoadBuyersCallBack receives its outcome; the
            // callback is what starts the level pass.
            ThreadProxy.Execute(OnLoadDatas, LoadBuyersCallBack);
        }

        private void LoadBuyersCallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            // A null result does nothing more. An error is shown and the level pass is skipped, so
            // level lookups run only after a load that ended without an error.
            if (result!=null)
            {
                if (result.HasError)
                {
                    UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                    return;
                }
                // This also runs after OnLoadDatas returned early for an unauthorised shop, in
                // which case levels are filled for whatever Datas already holds.
                LoadBuyerLevel();
            }
            
        }
        private void OnLoadDatas()
        {
            IsWaiting = true;
            WaitMessage = "正在读取买家信息……";
            // Setting the flag tells any level pass still looping over the previous Datas to stop
            // at its next buyer.
            isLoadLever = true;
            if (!this.CurrentShop.Authrized)
            {
                UserInterfaceFactory.Message.ShowMessage("当前店铺未授权，无权查看！");
                return;
            }
            // Groups is filled before the buyers are mapped, because group names are looked up
            // from it below. Because LoadGroups sets SelectGroupId to 0, the first load with an
            // empty list can start another load.
            if (!Groups.Any())
            {
                LoadGroups();
            }
            // The query uses the current page, page size, search text, group, score range, sort
            // field and order; the result's Items, PageCount, PageIndex and TotalCount are copied
            // into the properties below.
            var result = _client.GetBuyers4(PageIndex, PageSize, GetCurrentShopId(), SearchValue, SelectGroupId, MinScore, MaxScore, SortField, OrderBy);
            foreach (var item in result.Items)
            {
                var groupName = new List<string>();
                foreach (var groupid in item.GroupIds)
                {
                    // An id with no matching group adds null, which the filter on the next line
                    // drops, so unknown ids do not leave empty entries between commas.
                    groupName.Add(Groups.FirstOrDefaultForThread(g => { return g.GroupId == groupid; })?.GroupName);
                }
                // For example, ids 3 and 7 where only 7 is in Groups produce just that group's
                // name with no leading comma; no matches give an empty string.
                item.GroupNames = string.Join(",", groupName.Where(n => { return string.IsNullOrWhiteSpace(n) == false; }));

                // When the lookup finds the country code, the display value becomes the Chinese
                // name followed by the code in brackets, for example "<CnName>(US)". Otherwise the
                // raw code is kept.
                var countryCode = CountryCodeBll.EnsureInstance()[item.BuyerCountry];
                if (countryCode != null)
                {
                    item.BuyerCountry = string.Format("{0}({1})", countryCode.CnName, item.BuyerCountry);

                }
            }
            // Datas is set before the page properties, so listeners of the later events already
            // see the new rows.
            Datas = result.Items;
            PageCount = Math.Max(result.PageCount, 1);
            PageIndex = result.PageIndex;
            TotalCount = result.TotalCount;
        }
        private void LoadBuyerLevel()
        {

            // The flag is cleared before the job starts; only a later OnLoadDatas sets it again,
            // which ends this loop early.
            isLoadLever = false;
            ThreadProxy.Execute(
                () =>
                {
                    if (Datas != null)
                    {
                        foreach (var buyer in Datas)
                        {
                            if (isLoadLever)
                            {
                                break;
                            }
                            // The in-memory cache is checked first, and any stored value is used
                            // as it is, including a blank level or the failure text.
                            if (BuyerLevels.ContainsKey(buyer.BuyerLoginId))
                            {
                                buyer.BuyerLevel = BuyerLevels[buyer.BuyerLoginId];
                            }
                            else
                            {
                                try
                                {
                                    // On a cache miss the level DAL is tried first. Only a blank
                                    // stored level leads to a trade API query, and that result is
                                    // written back to the DAL even if it is itself blank.
                                    buyer.BuyerLevel = levelDal.GetBuyerLevel(buyer.BuyerLoginId);
                                    if (string.IsNullOrWhiteSpace(buyer.BuyerLevel))
                                    {
                                        buyer.BuyerLevel = _tradeAPI.QueryAccountLevel(buyer.BuyerLoginId);
                                        levelDal.SaveOrReplate(buyer.BuyerLoginId, buyer.BuyerLevel);
                                    }
                                }
                                catch (UnauthorizedException)
                                {
                                    break;
                                }
                                catch
                                {
                                    // Any other failure caches the failure text for this buyer.
                                    // The buyer's BuyerLevel keeps whatever it held, and later
                                    // passes show the failure text from the cache instead of
                                    // trying again.
                                    if (!BuyerLevels.ContainsKey(buyer.BuyerLoginId))
                                    {
                                        BuyerLevels.Add(buyer.BuyerLoginId, "获取失败");
                                    }
                                }
                                // Caches the level found above for this login id. After a failure
                                // the id is already present, so the failure text is not
                                // overwritten.
                                if (!BuyerLevels.ContainsKey(buyer.BuyerLoginId))
                                {
                                    BuyerLevels.Add(buyer.BuyerLoginId, buyer.BuyerLevel);
                                }
                            }
                        }
                    }
                },
                (result) =>
                {

                    // Only errors are reported here; stopping early because of the flag or an
                    // unauthorised error does not count as an error.
                    if (result.HasError)
                    {
                        UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                    }
                }
            );
        }

        #endregion

        #region 编辑与编辑相关的属性和方法
        /// <summary>
        /// 阿里买家等级 key是alilonginid 值是等级
        /// </summary>
        public Dictionary<string, string> BuyerLevels { get; set; }

        /// <summary>
        /// 取得订单信息
        /// </summary>
        /// <returns></returns>
        public JSON.GTA.Ali.Entity.TradeOrder GetTradeOrder(long orderId)
        {
            return _tradeAPI.FindOrderById(orderId);
        }
        /// <summary>
        /// 取得买家账号等级
        /// </summary>
        /// <returns></returns>
        public string GetTradeBuyerAccountLevel(string buyerLoginId)
        {
            // Uses the same DAL-then-API order as the level pass but skips the BuyerLevels cache,
            // so every call reads the DAL at least once.
            var level = levelDal.GetBuyerLevel(buyerLoginId);
            if (string.IsNullOrWhiteSpace(level))
            {
                level = _tradeAPI.QueryAccountLevel(buyerLoginId);
                levelDal.SaveOrReplate(buyerLoginId, level);
            }
            return level;
        }
        #endregion
        #region 页面内显示项目设置
        /// <summary>
        /// 当前页面显示的记录数(一般100不会超过)
        /// </summary>
        int _pageSize;
        /// <summary>
        /// 取得或设置值,这个值表示当前的PageSize值
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    // The new value is saved to the settings file before the reload, so the next
                    // instance starts with it.
                    OnPropertyChanged("PageSize");
                    //保存一下设置值
                    SavePageSizeConfig(value);
                    //修改页面之后刷新买家信息
                    LoadDatas();
                }
            }
        }

        // 读页面显示记录数配置
        public int ReadPageSizeConfig()
        {
            var configPath = this.GetPageSizeFilePath();
            int pageSize;
            // A missing file or text that does not parse as a whole number gives the default of
            // 100; any number that parses, including 0 or a negative one, is returned as it is.
            if (File.Exists(configPath) && int.TryParse(File.ReadAllText(configPath), out pageSize))
            {
                return pageSize;
            }
            else
            {
                return 100;
            }

        }

        //页面显示记录数配置
        public void SavePageSizeConfig(int pageSize)
        {
            // Overwrites the whole file with the number as text, the same format
            // ReadPageSizeConfig parses.
            File.WriteAllText(GetPageSizeFilePath(), pageSize.ToString());
        }

        private string GetPageSizeFilePath()
        {
            // The file sits in the application settings folder and has a fixed name, so every shop
            // instance shares one page size.
            return Path.Combine(AppUtility.SettingsPath, "TradeManagerPageSizeConfig.txt");
        }
        #endregion

        public bool UpdateBuyerEmail(int shopId, string buyerLoginId, string buyerEmail)
        {
            return _client.UpdateBuyerEmail(shopId, buyerLoginId, buyerEmail);
        }

        #region 导出相关
        /// <summary>
        /// 导出买家信息
        /// </summary>
        /// <param name="templateInfo"></param>
        public void ExportInfo(ExportSheet templateInfo, string destFile, SmtBuyer2[] buyerInfos)
        {
            // The wait state is set on the calling side before the job is queued;
            // ExportDatasCallback clears IsWaiting.
            IsWaiting = true;
            WaitMessage = "正在导出买家信息...";
            // Only the buyers passed in are exported, not the current Datas unless the caller
            // passes it.
            ThreadProxy.Execute(BuyerExport, templateInfo, destFile, buyerInfos, ExportDatasCallback);
        }
        /// <summary>
        /// 导出买家
        /// </summary>
        /// <param name="templateInfo"></param>
        /// <param name="saveFile"></param>
        /// <param name="buyerInfos"></param>
        public void BuyerExport(ExportSheet templateInfo, string saveFile, SmtBuyer2[] buyerInfos)
        {
            // FileMode.Create replaces an existing file. A file held open elsewhere makes this
            // throw an IOException, which the callback reports with its own message.
            using (var fs = new FileStream(saveFile, FileMode.Create))
            {
                // The workbook type is chosen from the extension of the target path, so the caller
                // picks the Excel format through the file name.
                IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                var fieldMappingToColumn = new Dictionary<string, int>();

                // FuncAliProduct turns each template column into a value selector for a buyer.
                templateInfo.Export<SmtBuyer2>(workbook, buyerInfos, ref fieldMappingToColumn, FuncAliProduct, false);

                workbook.Write(fs);
                workbook.Close();
            }
        }

        private ExcelColumn<SmtBuyer2> FuncAliProduct(ExportColumn arg)
        {
            // Column ids are fixed steps of 10, from 10 (login id) to 120 (issue count), each
            // mapped to one buyer property.
            switch (arg.Id)
            {
                case 10:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.BuyerLoginId; });
                case 20:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.BuyerName; });
                case 30:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.BuyerEmail; });
                case 40:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.BuyerCountry; });
                case 50:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.LastOrderId; });
                case 60:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.LastGmtCreate; });
                case 70:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.TotalAmount; });
                case 80:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.TotalCount; });
                case 90:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.PayAmount; });
                case 100:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.PayCount; });
                case 110:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.IssueAmount; });
                case 120:
                    return new ExcelColumn<SmtBuyer2>(arg, o => { return o.IssueCount; });
                default:
                    // Any template column id outside the mapped set makes this throw, which ends
                    // the export.
                    throw new Exception("--");
            }
        }

        private void ExportDatasCallback(ThreadProxyCallbackResult result)
        {
            // Only IsWaiting is reset; WaitMessage keeps the export text until something else sets
            // it.
            IsWaiting = false;
            if (result.HasError)
            {
                // An IOException gets the file-in-use message; any other error shows its own
                // message text.
                if (result.Error is IOException)
                {
                    UserInterfaceFactory.Message.ShowMessage(Lang.FileIsOpen);
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                }
            }
            else
            {
                UserInterfaceFactory.Message.ShowMessage("导出成功");
            }
        }
        #endregion
        private IList<string> GetNamespaces()
        {
            // Returns a new list of the same two namespace names on every call.
            return new List<string> { "JSON.GTA.API.Contract", "JSON.Libraries.ExcelTemplate" };
        }
    }
}
