/*
 * A WPF view model for a screen that lists captured products by platform group, and that collects,
 * deletes and imports them. The constructor calls refreshGroups through ThreadProxy.Execute.
 * refreshGroups fills GroupNames and picks SelectPlatForm. That setter calls LoadProduct, which
 * refreshes the groups again and queries CollectAPI.GetList with the current paging and filter
 * properties. CollectManagerCollect turns pasted URLs into saved records, asking for login cookies
 * through a modal window on the UI thread. It returns a product-id map that ImportGetByPlatformId
 * can consume. Import and ImportGetByPlatformId deserialize stored detail JSON and pass the
 * products to the ImportProduct delegate.
 */
using GTA.Collect.Model.CollectBox;
using GTA.Collect.Model.Paging;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GTA.Collect.Model;
using JSON.GTA.CaptureData.Views;
using ProductInfo = GTA.Collect.Model.ProductInfo;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Most work is handed to ThreadProxy.Execute as a work delegate plus a completion delegate.
    /// The completion delegate clears IsWaiting and WaitMessage and shows result.Error.Message when
    /// result.HasError is set.
    /// </summary>
    public class CaptureProductViewModel : ProcessViewModelBase
    {
        /// <summary>
        /// CurrentShop is assigned before GetProductGroups because refreshGroups reads it through
        /// PlatFormConvert. GetProductGroups only starts the refresh, so the IsShowCapture setting
        /// is read afterwards, independent of when the groups arrive.
        /// </summary>
        public CaptureProductViewModel(OnlineShop currentShop, CaptureDelegate.ImportProduct importDelegate)
        {
            CurrentShop = currentShop;
            ImportProduct = importDelegate;
            this.GetProductGroups();

            try
            {
                string isShow = SettingBLL.CreateInstance().GetSetting(SettingKeys.IsShowCapture);
                // An empty setting leaves IsShowCapture at its default of true; otherwise the
                // stored text is parsed with ToBoolean(true).
                if (!isShow.IsEmpty())
                {
                    IsShowCapture = isShow.ToBoolean(true);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Backing fields for the bindable properties below. Each setter raises OnPropertyChanged
        /// only when the value actually changes.
        /// </summary>
        ObservableCollection<ProductListInfo> _products;
        int _pageCount;
        string _searchValue;
        DateTime? _startTime;
        DateTime? _endTime;
        ObservableCollection<GroupCountInfo> _groupNames;
        PlatFormType _selectPlatForm;

        public OnlineShop CurrentShop { get; private set; }
        public CaptureDelegate.ImportProduct ImportProduct { get; private set; }

        /// <summary>
        /// Starts as true and is overwritten only when the IsShowCapture setting is non-empty.
        /// </summary>
        bool _isShowCapture = true;
        public bool IsShowCapture
        {
            get { return _isShowCapture; }
            set
            {
                if (_isShowCapture != value)
                {
                    _isShowCapture = value;
                    OnPropertyChanged("IsShowCapture");
                }
            }
        }

        public ObservableCollection<ProductListInfo> Products
        {
            get { return _products; }
            set
            {
                if (_products != value)
                {
                    _products = value;
                    OnPropertyChanged("Products");
                }
            }
        }
        /// <summary>
        /// Defaults to 100 rows. Every change reloads the list at once with the current PageIndex.
        /// </summary>
        int _pageSize = 100;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                    LoadProduct();
                }
            }
        }
        /// <summary>
        /// Pages are 1-based here. Setting 0 stores and announces the value but skips LoadProduct,
        /// so the index can be reset without running a query.
        /// </summary>
        int _pageIndex = 1;
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged("PageIndex");
                    if (value != 0)
                    {
                        LoadProduct();
                    }
                }
            }
        }
        /// <summary>
        /// Filled by LoadProduct from the returned TotalCount. It is set to 1 when that total is 0.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged("PageCount");
                }
            }
        }


        /// <summary>
        /// 搜索值
        /// </summary>
        public string SearchValue
        {
            get { return _searchValue; }
            // Unlike the paging setters, this does not reload; the new text is used by the next
            // LoadProduct.
            set
            {
                if (_searchValue != value)
                {
                    _searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            // Does not reload; the next LoadProduct passes it into QueryInfo.StartTime.
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnPropertyChanged("StartTime");
                }
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            // Does not reload; the next LoadProduct passes it into QueryInfo.EndTime.
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged("EndTime");
                }
            }
        }

        /// <summary>
        /// 分类列表
        /// </summary>
        public ObservableCollection<GroupCountInfo> GroupNames
        {
            get { return _groupNames; }
            // refreshGroups replaces this collection only on its first fill. Later refreshes edit
            // the existing items in place.
            set
            {
                if (_groupNames != value)
                {
                    _groupNames = value;
                    OnPropertyChanged("GroupNames");
                }
            }
        }

        /// <summary>
        /// 当前选择分类
        /// </summary>
        public PlatFormType SelectPlatForm
        {
            get { return _selectPlatForm; }
            // This setter is also driven by refreshGroups. On first load it picks a platform,
            // which starts LoadProduct, and that calls refreshGroups again. The second pass
            // changes nothing while the selection is still listed, so the chain stops after one
            // extra call.
            set
            {
                if (_selectPlatForm != value)
                {
                    _selectPlatForm = value;
                    OnPropertyChanged("SelectPlatForm");
                    // Any real platform reloads the list. PlatFormType.None empties the current
                    // Products, if any, without querying.
                    if (SelectPlatForm != PlatFormType.None)
                    {
                       this.LoadProduct();
                    }
                    else
                    {
                        this.Products?.ClearForThread();
                    }
                }
            }
        }

        /// <summary>
        /// A new array on each read, offered in the order None, NotImport, Import. LoadProduct maps
        /// each one to the IsImport filter.
        /// </summary>
        public ImportStatus[] Categories
        {
            get
            {
                return new ImportStatus[] { ImportStatus.None, ImportStatus.NotImport, ImportStatus.Import };
            }
        }

        ImportStatus _selectedImportStatus;
        /// <summary>
        /// Changing the import filter reloads at once with the current page, platform and search
        /// values.
        /// </summary>
        public ImportStatus SelectedImportStatus
        {
            get { return _selectedImportStatus; }
            set
            {
                if (_selectedImportStatus != value)
                {
                    _selectedImportStatus = value;

                    OnPropertyChanged("SelectedImportStatus");
                    this.LoadProduct();
                }
            }
        }

        #region Operations
        //刷新数据源
        private void GetProductGroups()
        {
            // The wait message stays visible until the completion delegate runs, whether
            // refreshGroups finished or threw.
            IsWaiting = true;
            WaitMessage = "正在初始化数据，请稍后...";
            ThreadProxy.Execute(refreshGroups, result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
        }

        /// <summary>
        /// Splitting on both '\r' and '\n' with RemoveEmptyEntries stops CRLF endings from
        /// producing blank items. Lines are not trimmed, so inner spaces survive. Example:
        /// "a\r\n\r\n  \nb" splits to "a", "  ", "b", and the whitespace check leaves "a" and "b".
        /// Null text fails at Split.
        /// </summary>
        private List<string> GetCaptrueUrls(string text)
        {
            List<string> urls = new List<string>();
            string[] lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrWhiteSpace(lines[i]))
                {
                    urls.Add(lines[i]);
                }

            }

            return urls;
        }

        /// <summary>
        /// Works in two passes over the URLs: first collect every URL, then save every collected
        /// record. A failure in pass one counts once per URL. Pass two counts once per record, and
        /// one URL can yield several records. The result is object[] { success count, failure
        /// count, productId-to-platform map }, which callers unpack by position.
        /// </summary>
        public object CollectManagerCollect(string text)
        {
            List<string> urlList = this.GetCaptrueUrls(text);

            if (urlList.IsEmptyAndGreaterThanZero())
            {

                List<CollectionInfo> collectInfoList = new List<CollectionInfo>();
                // Caches cookie dictionaries per platform so each platform's login window opens at
                // most once per call. A failed login throws before the Add below, so the next URL
                // of that platform prompts again.
                Dictionary<PlatFormType, Dictionary<string, string>> dicCookie = new Dictionary<PlatFormType, Dictionary<string, string>>();
                int SuccessCount = 0;
                int FailCount = 0;
                Dictionary<string, int> dicPlatFormProductId = new Dictionary<string, int>();
                foreach (string url in urlList)
                {
                    try
                    {
                        PlatFormType platFormType = CollectSdk.CollectManager.GetPlatForm(url);
                        // PlatFormType.Alibaba URLs are not collected here. Only the product id
                        // from GetProductId is queued for saving, with the platform set.
                        if (platFormType != PlatFormType.Alibaba)
                        {
                            Dictionary<string, string> diccookie = new Dictionary<string, string>();
                            if (!dicCookie.TryGetValue(platFormType, out diccookie))
                            {
                                diccookie = new Dictionary<string, string>();
                                // Tmall and Taobao need a cookie from the login window. JD, Amazon
                                // and any other platform go on with an empty cookie dictionary.
                                switch (platFormType)
                                {
                                    case PlatFormType.Tmall:
                                    case PlatFormType.Taobao:
                                        // Builds the login address with a redirect that carries
                                        // this URL's product id from GetProductId, so the window
                                        // can return a cookie for that item.
                                        string captureUrl = "https://login.taobao.com/?redirectURL=https%3A%2F%2Fdetail.tmall.com%2Fitem_o.htm%3Fde_count%3D1%26id%3D" + CollectSdk.CollectManager.GetProductId(url);
                                        // Blocks until the modal window closes. An empty cookie
                                        // raises the exception below, which the catch at the end
                                        // of the loop counts as one failure.
                                        string cookiea = this.CaptureProductsViewIsShowDialog(captureUrl, url);
                                        if (!string.IsNullOrWhiteSpace(cookiea))
                                        {
                                            diccookie.Add("Cookie", cookiea);
                                        }
                                        else
                                        {
                                            throw new Exception("Cookie 获取失败");
                                        }
                                        break;
                                    case PlatFormType.JD:
                                    case PlatFormType.Amazon:
                                        break;
                                    default:
                                        break;
                                }
                                dicCookie.Add(platFormType, diccookie);
                            }

                            // Collect may return several product infos for one URL. Each one is
                            // stamped with the platform detected above before being copied field
                            // by field into CollectionInfo records.
                            var productInfos = CollectSdk.CollectManager.Collect(url, diccookie);
                            foreach (var d in productInfos)
                            {
                                d.PlatFormType = platFormType;
                            }
                            collectInfoList.AddRange(productInfos.Select(o => new CollectionInfo()
                            {
                                BaseInfoHtml = o.BaseInfoHtml,
                                DetailHtml = o.DetailHtml,
                                Image = o.Image,
                                PlatFormType = o.PlatFormType,
                                ProductId = o.ProductId,
                                ProductMobileDeteil = o.ProductMobileDeteil,
                                SkuHtml = o.SkuHtml,
                                Title = o.Title,
                                Url = o.Url,
                                UsUrlDeteil = o.UsUrlDeteil,
                            }));
                        }
                        else
                        {
                            //1688暂不采集，直接保存产品Id
                            collectInfoList.Add(new CollectionInfo() { ProductId = CollectSdk.CollectManager.GetProductId(url), PlatFormType = PlatFormType.Alibaba });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from platform detection, login or collection counts as one
                        // failure for this URL, and the loop moves to the next URL.
                        FailCount++;
                    }
                }

                foreach (var d in collectInfoList)
                {
                    try
                    {
                        // Every record, whatever its platform, is saved through SaveAlibaba.
                        // SuccessCount rises only after the save returns.
                        CollectAPI.CreateInstance().SaveAlibaba(d);
                        SuccessCount++;
                        // The platform is stored as an int. ImportGetByPlatformId converts it back
                        // with ToEmun and falls back to PlatFormType.Taobao.
                        dicPlatFormProductId.Add(d.ProductId, (int)d.PlatFormType);
                    }
                    catch (Exception ex)
                    {
                        // Only an exception carrying exactly this message is shown to the user,
                        // once per record that hits it. Other save errors only raise FailCount.
                        if (ex.Message == "没有授权1688账号，请先到交易助手软件授权1688账号后再采集！")
                        {
                            MessageBoxHelper.ShowMessage(ex.Message);
                        }
                        FailCount++;
                    }
                }

                return new object[] { SuccessCount, FailCount, dicPlatFormProductId };
            }
            else
            {
                // Raised when the URL list fails IsEmptyAndGreaterThanZero, for example text that
                // holds only blank lines.
                throw new Exception("可采集的url为空");
            }
        }
        /// <summary>
        /// Off the UI thread, it re-enters itself through Dispatcher.Invoke, which blocks the
        /// caller until the window closes. On the UI thread it shows CaptureProductsView modally.
        /// It returns the window's Cookie only when ShowDialog returns true, and an empty string
        /// otherwise.
        /// </summary>
        public string CaptureProductsViewIsShowDialog(string captureUrl, string url)
        {
            if (Application.Current.IsUIThread())
            {
                CaptureProductsView captureProductsView = new CaptureProductsView(captureUrl, url);
                bool? isOk = captureProductsView.ShowDialog();
                if (isOk == true)
                {
                    return captureProductsView.Cookie;
                }
                return string.Empty;
            }
            else
            {
                var result = Application.Current.Dispatcher.Invoke(new Func<string, string, string>(CaptureProductsViewIsShowDialog), captureUrl, url);
                return (string)result;
            }
        }

        /// <summary>
        /// Uses the same pattern as CaptureProductsViewIsShowDialog for the EmpowerAlibaba window.
        /// The result is true only when that window's ShowDialog returns true.
        /// </summary>
        public bool IsShowDialog()
        {
            if (Application.Current.IsUIThread())
            {
                return new EmpowerAlibaba(null).ShowDialog() == true;
            }
            else
            {
                var result = Application.Current.Dispatcher.Invoke(new Func<bool>(IsShowDialog));
                return (bool)result;
            }
        }

        /// <summary>
        /// Merges server group counts into the existing GroupNames rather than replacing the
        /// collection. Example: existing {Taobao 5, JD 3, Excel}, server {Taobao 6, Tmall 2}. All
        /// counts are zeroed, Taobao becomes 6, Tmall is added and Excel is matched. JD, now at 0,
        /// is removed, leaving Taobao, Excel and Tmall.
        /// </summary>
        private void refreshGroups()
        {
            List<GroupCountInfo> groupInfoCounts = CollectAPI.CreateInstance().GetGroupCount();
            PlatFormType PlatForm = this.PlatFormConvert();
            // A null reply is treated as an empty list, so the Taobao and Excel entries below are
            // still added.
            if (groupInfoCounts == null)
            {
                groupInfoCounts = new List<GroupCountInfo>();
            }
            // These two groups are added when missing so they stay listed even with no captured
            // products; the removal step further down also spares them.
            if (!groupInfoCounts.Contains(o => o.Source == PlatFormType.Taobao))
            {
                groupInfoCounts.Add(new GroupCountInfo() { Source = PlatFormType.Taobao });
            }

            if (!groupInfoCounts.Contains(o => o.Source == PlatFormType.Excel))
            {
                groupInfoCounts.Add(new GroupCountInfo() { Source = PlatFormType.Excel });
            }

            if (groupInfoCounts.IsEmptyAndGreaterThanZero())
            {
                // Counts are zeroed first, so any group the server no longer reports ends at 0 and
                // is removed below.
                if (GroupNames?.Any() == true)
                {
                    foreach (var d in this.GroupNames)
                    {
                        d.Count = 0;
                    }
                    foreach (var d in groupInfoCounts)
                    {
                        bool isAdd = true;
                        for (int i = 0; i < this.GroupNames.Count; i++)
                        {
                            if (this.GroupNames[i].Source == d.Source)
                            {
                                isAdd = false;
                                this.GroupNames[i].Count = d.Count;
                                break;
                            }
                        }
                        if (isAdd)
                        {
                            GroupNames.AddForThread(d);
                        }
                    }
                    GroupNames.RemoveForThread(s => s.Count == 0 && s.Source != PlatFormType.Taobao && s.Source != PlatFormType.Excel);

                    // Picks a new selection only when the current one has disappeared. The shop's
                    // own platform is preferred when listed; otherwise the first group is chosen.
                    // Assigning SelectPlatForm starts LoadProduct.
                    if (!GroupNames.Contains(s => s.Source == SelectPlatForm) && GroupNames.Any())
                    {

                        if (PlatForm == PlatFormType.None || GroupNames.FirstOrDefault(o => o.Source == PlatForm) == null)
                        {
                            SelectPlatForm = GroupNames.First().Source;
                        }
                        else
                        {
                            SelectPlatForm = PlatForm;
                        }
                    }
                }
                else
                {
                    // First fill: the collection is built from the merged list. The selection
                    // follows the same shop-platform-or-first rule.
                    this.GroupNames = new ObservableCollection<GroupCountInfo>(groupInfoCounts);

                    if (GroupNames?.Any() == true)
                    {
                        if (PlatForm == PlatFormType.None || GroupNames.FirstOrDefault(o => o.Source == PlatForm) == null)
                        {
                            SelectPlatForm = GroupNames.First().Source;
                        }
                        else
                        {
                            SelectPlatForm = PlatForm;
                        }
                    }
                    else
                    {
                        SelectPlatForm = PlatFormType.None;
                    }
                }
            }
            else
            {
                this.GroupNames?.ClearForThread();
                SelectPlatForm = PlatFormType.None;
                throw new Exception("采集数据为空");
            }
        }

        /// <summary>
        /// Maps the shop's ShopType to a collection platform. Unlisted shop types give
        /// PlatFormType.None, which makes refreshGroups fall back to the first group. CurrentShop
        /// must be non-null.
        /// </summary>
        public PlatFormType PlatFormConvert()
        {
            switch (CurrentShop.ShopType)
            {
                case ShopType.TaoBao:
                    return PlatFormType.Taobao;
                case ShopType.Jindong:
                    return PlatFormType.JD;
                case ShopType.Amazon:
                    return PlatFormType.Amazon;

                case ShopType.CNAlibaba:
                    return PlatFormType.Alibaba;
                case ShopType.Wish:
                    return PlatFormType.Wish;
                case ShopType.Lazada:
                    return PlatFormType.Lazada;
                case ShopType.Ali:
                    return PlatFormType.AliExpress;
                default:
                    return PlatFormType.None;
            }
        }

        #endregion

        #region 业务逻辑

        /// <summary>
        /// 加载列表
        /// </summary>
        public void LoadProduct()
        {
            // refreshGroups runs inside the work delegate, so group counts are current on every
            // load. QueryInfo is built after refreshGroups returns, so it uses any selection
            // refreshGroups just made.
            IsWaiting = true;
            WaitMessage = "正在加载采集的数据，请稍后...";
            ThreadProxy.Execute(() =>
            {
                this.refreshGroups();
                bool? isImport;
                // None and any unlisted status send a null IsImport, meaning no filter. Import
                // sends true and NotImport sends false.
                switch (SelectedImportStatus)
                {
                    case ImportStatus.None:
                        isImport = null;
                        break;
                    case ImportStatus.Import:
                        isImport = true;
                        break;
                    case ImportStatus.NotImport:
                        isImport = false;
                        break;
                    default:
                        isImport = null;
                        break;
                }
                return CollectAPI.CreateInstance().GetList(new QueryInfo()
                {
                    EndTime = this.EndTime,
                    StartTime = this.StartTime,
                    PageIndex = PageIndex,
                    PageSize = PageSize,
                    PlatFormType = SelectPlatForm,
                    SearchValue = SearchValue,
                    IsImport = isImport,
                });
            }, (result) =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);

                }
                else
                {
                    // A null page list leaves Products and PageCount unchanged. Otherwise Products
                    // gets a new collection, and PageCount gets TotalCount, or 1 when TotalCount
                    // is 0.
                    var pageList = (PageList<ProductListInfo>)result.Result;
                    if (pageList != null)
                    {
                        Products = new ObservableCollection<ProductListInfo>(pageList.Data);
                        PageCount = pageList.TotalCount == 0 ? 1 : pageList.TotalCount;

                    }
                }
            });
        }

        /// <summary>
        /// 删除产品
        /// </summary>
        /// <returns></returns>
        public void DeleteProduct(ProductListInfo[] productLists)
        {
            // Deletes items one at a time. An item leaves Products only when Delete returns true.
            // An exception ends the loop, and deletions already made remain. The progress text
            // shows the zero-based index, so the first of three items reads 0/3.
            ThreadProxy.Execute(() =>
            {
                IsWaiting = true;
                WaitMessage = "正在删除，请稍后...";
                var count = productLists.Length;
                for (int i = 0; i < productLists.Length; i++)
                {
                    if (CollectAPI.CreateInstance().Delete(productLists[i].Id))
                    {
                        Products.RemoveForThread(productLists[i]);
                    }
                    WaitMessage = string.Format("正在删除，请稍后...{0}/{1}", i, count);
                }
            }, result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);

                    return;
                }
                // After a run without errors, a confirmation is shown and the list reloads from
                // the server.
                MessageBoxHelper.ShowMessage("删除成功");
                this.LoadProduct();

            });
        }

        /// <summary>
        /// 导入产品
        /// </summary>
        /// <returns></returns>
        public void Import(bool isDirectly, params ProductListInfo[] productLists)
        {
            // The isRemoveProductmorekeyword setting is read once before the loop. Items whose
            // GetById throws or returns null are skipped silently, so ImportProduct receives only
            // the products that loaded.
            IsWaiting = true;
            WaitMessage = "正在加载产品，请稍后...";
            ThreadProxy.Execute(() =>
            {

                List<CaptureProduct> products = new List<CaptureProduct>();
                int count = 0;
                string isRemoveProductmorekeyword1Str = SettingBLL.CreateInstance().GetSetting(SettingKeys.IsRemoveProductmorekeyword);
                foreach (var d in productLists)
                {
                    ProductInfo productInfo = new ProductInfo();
                    try
                    {
                        productInfo = CollectAPI.CreateInstance().GetById(d.Id);
                    }
                    catch (Exception ex)
                    {
                        productInfo = null;
                    }
                    if (productInfo != null)
                    {
                        // Each stored DetailJson becomes a CaptureProduct. It is tagged with the
                        // local list Id and ImportType.Csv before being handed on.
                        CaptureProduct product = JsonConvert.DeserializeObject<CaptureProduct>(productInfo.DetailJson);
                        product.ProductLocalId = d.Id;
                        product.CaptureType = global::GTA.Collect.Model.Enum.ImportType.Csv;

                        // Only for PlatFormType.Tmall sources, with the setting true and a
                        // non-empty keyword, every occurrence of the keyword is removed from
                        // Subject. Example: Subject "Red Cup Sale" with keyword "Sale" becomes
                        // "Red Cup ".
                        if (!string.IsNullOrWhiteSpace(isRemoveProductmorekeyword1Str) && !string.IsNullOrWhiteSpace(product.Productmorekeyword1) && isRemoveProductmorekeyword1Str.ToBoolean() == true)
                        {
                            if (d.Source == PlatFormType.Tmall)
                            {
                                product.Subject = product.Subject.Replace(product.Productmorekeyword1, "");
                            }
                        }

                        products.Add(product);
                    }
                    WaitMessage = string.Format("正在加载产品，请稍后...{0}/{1}", count++, productLists.Length);
                }

                WaitMessage = "正在保存数据，请稍后...";
                // The delegate receives DetailTemplatesCallBack so it can open the template
                // window. Its return value becomes result.Result, which the completion delegate
                // does not read.
                return ImportProduct(products.ToArray(), isDirectly, CurrentShop, new CaptureDelegate.CallBackDetailTemplates(DetailTemplatesCallBack));

            }, result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }

            });
        }


        /// <summary>
        /// Takes the productId-to-platform map from CollectManagerCollect. Each int is turned back
        /// into a PlatFormType, defaulting to Taobao, for GetByPlatformId. Unlike Import, it calls
        /// ImportProduct from the completion delegate with isDirectly true, and it does not set
        /// CaptureType.
        /// </summary>
        public void ImportGetByPlatformId(Dictionary<string, int> productLists)
        {
            IsWaiting = true;
            WaitMessage = "正在加载产品，请稍后...";
            ThreadProxy.Execute(() =>
            {
                List<CaptureProduct> products = new List<CaptureProduct>();
                int count = 0;
                string isRemoveProductmorekeyword1Str = SettingBLL.CreateInstance().GetSetting(SettingKeys.IsRemoveProductmorekeyword);
                foreach (var d in productLists)
                {
                    ProductInfo productInfo = new ProductInfo();
                    try
                    {
                        productInfo = CollectAPI.CreateInstance().GetByPlatformId(d.Value.ToEmun<PlatFormType>(PlatFormType.Taobao), d.Key);
                    }
                    catch (Exception ex)
                    {
                        productInfo = null;
                    }
                    if (productInfo != null)
                    {
                        CaptureProduct product = JsonConvert.DeserializeObject<CaptureProduct>(productInfo.DetailJson);
                        // The local Id is read by casting the returned ProductInfo to
                        // ProductListInfo. This cast sits outside the try, so a failure ends the
                        // whole work delegate and is reported through result.Error.
                        product.ProductLocalId = ((ProductListInfo)productInfo).Id;

                        if (!string.IsNullOrWhiteSpace(isRemoveProductmorekeyword1Str) && !string.IsNullOrWhiteSpace(product.Productmorekeyword1) && isRemoveProductmorekeyword1Str.ToBoolean() == true)
                        {
                            // The keyword rule here tests the product's own CaptureUrlType,
                            // because this path has no list row whose Source could be checked.
                            if (product.CaptureUrlType == PlatFormType.Tmall)
                            {
                                product.Subject = product.Subject.Replace(product.Productmorekeyword1, "");
                            }
                        }

                        products.Add(product);
                    }
                    WaitMessage = string.Format("正在加载产品，请稍后...{0}/{1}", count++, productLists.Count);
                }
                return products;
            }, result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    var captureDetails = result.Result as List<CaptureProduct>;
                    var resultISimport = Convert.ToBoolean(this.ImportProduct(captureDetails.ToArray(), true, CurrentShop, new CaptureDelegate.CallBackDetailTemplates(DetailTemplatesCallBack)));
                }

            });
        }


        #endregion
        /// <summary>
        /// 弹出详情模板设置窗口
        /// </summary>
        /// <param name="isAdd">是否是新增模板</param>
        /// <param name="template">如果已存在的模板，需新传入原有模板对象</param>
        public void DetailTemplatesCallBack(bool isAdd, List<DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null)
        {
            // Passed to the ImportProduct delegate as CallBackDetailTemplates and invoked by it.
            // It opens the Templates window modally on whatever thread makes the call, using the
            // given arguments.
            new Templates(isAdd, listExistTemplates, template).ShowDialog();
        }
    }
}
