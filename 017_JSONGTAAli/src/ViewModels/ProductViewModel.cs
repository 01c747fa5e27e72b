/*
 * Backs a product editing screen for one online shop, exposing bindable state that raises
 * PropertyChanged only when a value really changes. The first constructor gets the shop's product,
 * group, freight, promise, category and marketing logic objects. It subscribes to template data
 * changes, loads the attribute templates and reads saved settings. For a new product it also
 * builds an empty AliProduct with a default freight template. Setting SoaringWords or
 * Trendingsearchs recomputes a display list of at most WordIndex words, each colored by
 * ColorCovert, and the two keyword toggles save themselves to settings on every change. The
 * template members filter TemplateAll and copy a chosen template's attributes or custom properties
 * into Value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using JSON.GTA.Utilities;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;

using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;

namespace JSON.GTA.Ali.ViewModels
{
	public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Product object for the current shop, set in the constructor; IsNewUI reads from it and
		/// the offline constructor downloads products through it.
		/// </summary>
		public readonly Product _bll;

        public ProductCategory2BLL productCategory;

        private readonly bool _isNew;

        public ProductBasisInfoBLL productBasis { get; private set; }
        public MarketingModuleBLL moduleBLL { get; private set; }
        public AliSettingKeysBLL settingKeysBLL { get; private set; }
        /// <summary>
        /// Starts as "ProductSave"; the new-product path of the constructor sets this,
        /// SaveAndPublish and Reset to null.
        /// </summary>
        private string _productSave1 = "ProductSave";
        public string ProductSave1
        {
            get { return _productSave1; }
            set
            {
                if (_productSave1 != value)
                {
                    _productSave1 = value;
                    OnPropertyChanged("ProductSave1");
                }
            }
        }
        private string _saveAndPublish = "SaveAndPublish";
        public string SaveAndPublish
        {
            get
            {
                return _saveAndPublish;
            }
            set
            {
                if (_saveAndPublish != value)
                {
                    _saveAndPublish = value;
                    OnPropertyChanged("SaveAndPublish");
                }
            }
        }
        private string _reset = "ProductReset";
        public string Reset
        {
            get { return _reset; }
            set
            {
                if (_reset != value)
                {
                    _reset = value;
                    OnPropertyChanged("Reset");
                }
            }
        }
        private bool _isDisplayKeywords;
        /// <summary>
        /// 热搜词
        /// </summary>
        public bool IsDisplayKeywords
        {
            get { return _isDisplayKeywords; }
            set
            {
                if (_isDisplayKeywords != value)
                {
                    _isDisplayKeywords = value;
                    OnPropertyChanged("IsDisplayKeywords");
                    // Saves the new state under SettingKeys.HotKeywords as "True" or "False", and
                    // the constructor reads it back from there. A stored true is written back once
                    // during construction; a stored false leaves the field as it is, so nothing is
                    // written.
                    var bll = JSON.GTA.BLL.SettingBLL.CreateInstance();
                    bll.SaveSetting(JSON.GTA.Entity.SettingKeys.HotKeywords, IsDisplayKeywords+"");
                }
            }
        }
        private bool _isLanguagesEn;

        /// <summary>
        /// 语言EN
        /// </summary>
        public bool IsLanguagesEn
        {
            get { return _isLanguagesEn; }
            set
            {
                if (_isLanguagesEn != value)
                {
                    _isLanguagesEn = value;
                    OnPropertyChanged("IsLanguagesEn");
                    // The flag is saved under SettingKeys.TCXYZ, and both display lists are
                    // rebuilt at once so the EN filter takes effect without a new fetch.
                    var bll = JSON.GTA.BLL.SettingBLL.CreateInstance();
                    bll.SaveSetting(JSON.GTA.Entity.SettingKeys.TCXYZ, IsLanguagesEn + "");
                    KeywordsSoaringWordsTake();
                    KeywordsTrendingsearchsTake();
                }
            }
        }

        /// <summary>
        /// Largest number of words shown per keyword list; longer lists are cut down to a random
        /// sample of this size.
        /// </summary>
        private int WordIndex=18;

        private string _keywordsWaitMessage;
        /// <summary>
        /// 热搜词，等待消息
        /// </summary>
        public string KeywordsWaitMessage
        {
            get { return _keywordsWaitMessage; }
            set
            {
                if (_keywordsWaitMessage != value)
                {
                    _keywordsWaitMessage = value;
                    OnPropertyChanged("KeywordsWaitMessage");
                }
            }
        }
        private bool _keywordsIsLoadingData;
        /// <summary>
        /// 获取数据
        /// </summary>
        public bool KeywordsIsLoadingData
        {
            get { return _keywordsIsLoadingData; }
            set
            {
                if (_keywordsIsLoadingData != value)
                {
                    _keywordsIsLoadingData = value;
                    OnPropertyChanged("KeywordsIsLoadingData");
                }
            }
        }
        /// <summary>
        /// Full hot-word list for the current category; assigning a different list rebuilds
        /// TrendingsearchsTake.
        /// </summary>
        private List<JSON.GTA.TrendingSearch.HotWords> _trendingsearch=null;
        public List<JSON.GTA.TrendingSearch.HotWords> Trendingsearchs
        {
            get { return _trendingsearch; }
            set
            {
                if (_trendingsearch != value)
                {
                    _trendingsearch = value;
                    OnPropertyChanged("Trendingsearchs");
                    KeywordsTrendingsearchsTake();
                }
            }
        }
        private List<JSON.GTA.TrendingSearch.SoarWords> _soaringWord = null;
        public List<JSON.GTA.TrendingSearch.SoarWords> SoaringWords
        {
            get { return _soaringWord; }
            set
            {
                if (_soaringWord != value)
                {
                    _soaringWord = value;
                    OnPropertyChanged("SoaringWords");
                    KeywordsSoaringWordsTake();
                }
            }
        }
        /// <summary>
        /// The subset actually shown, rebuilt by KeywordsTrendingsearchsTake; it is never null
        /// after a rebuild.
        /// </summary>
        private List<JSON.GTA.TrendingSearch.HotWords> _trendingsearchsTake = null;
        /// <summary>
        /// 热搜词数据
        /// </summary>
        public List<JSON.GTA.TrendingSearch.HotWords> TrendingsearchsTake
        {
            get { return _trendingsearchsTake; }
            set
            {
                if (_trendingsearchsTake != value)
                {
                    _trendingsearchsTake = value;
                    OnPropertyChanged("TrendingsearchsTake");
                }
            }
        }
        private List<JSON.GTA.TrendingSearch.SoarWords> _soaringWordsTake = null;
        /// <summary>
        /// 飙升词
        /// </summary>
        public List<JSON.GTA.TrendingSearch.SoarWords> SoaringWordsTake
        {
            get { return _soaringWordsTake; }
            set
            {
                if (_soaringWordsTake != value)
                {
                    _soaringWordsTake = value;
                    OnPropertyChanged("SoaringWordsTake");
                }
            }
        }
        /// <summary>
        ///  飙升数据自定义
        /// </summary>
        public void KeywordsSoaringWordsTake()
        {
            //获取数据
            var KeywordsWords = this.SoaringWords;
            // Starts empty, so when the source list fails the check below, an empty list is still
            // published rather than null.
            var KeywordsWordsTop = new List<JSON.GTA.TrendingSearch.SoarWords>();

            if (KeywordsWords.IsEmptyAndGreaterThanZero())
            {
                // The maximum is taken before the EN filter, so colors are scaled against the
                // most-searched word in the whole list. For example, with a max of 1000, a word
                // with 400 searches gives 400*8/1000 = 3.2, which ColorCovert maps to 4.
                var maxNumberSearch = KeywordsWords.Max(o => o.SearchCnt);

                //Languages EN
                if (IsLanguagesEn)
                {
                    // Only the local reference is filtered; SoaringWords itself keeps every
                    // language.
                    KeywordsWords = KeywordsWords.Where(o => o.Languages == "EN").ToList();
                }

                //超过18条数据的情况
                if (KeywordsWords.Count() > WordIndex)
                {
                    //随机取集合
                    var ran = new Random();
                    // Holds distinct random indexes. On a repeat draw, i-- makes the loop draw
                    // again, so exactly WordIndex indexes are collected. This ends because the
                    // list has more than WordIndex items.
                    var ran1 = new List<int>();
                    for (int i = 0; i < WordIndex; i++)
                    {
                        var randomNumber = ran.Next(0, KeywordsWords.Count());
                        if (ran1.Contains(randomNumber))
                        {
                            i--;
                            continue;
                        }
                        else
                        {
                            ran1.Add(randomNumber);
                        }
                    }
                    // Results follow the order of the draws, not the source order.
                    foreach (var j in ran1)
                    {
                        // The color is written onto the shared word object, so the same instance
                        // inside SoaringWords carries it too.
                        KeywordsWords[j].Color = ColorCovert((KeywordsWords[j].SearchCnt * 8 / (double)maxNumberSearch));
                        KeywordsWordsTop.Add(KeywordsWords[j]);
                    }
                }
                else if (KeywordsWords.IsEmptyAndGreaterThanZero())
                {
                    // With WordIndex or fewer words left after filtering, every word is kept, in
                    // source order.
                    foreach (var s in KeywordsWords)
                    {
                        s.Color = ColorCovert((s.SearchCnt * 8 / (double)maxNumberSearch));
                        KeywordsWordsTop.Add(s);
                    }
                }
            }


            // A new list is created on each call, so this assignment always raises
            // SoaringWordsTake.
            SoaringWordsTake = KeywordsWordsTop;
        }

        /// <summary>
        /// 颜色转换
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int ColorCovert(double index)
        {
            // Rounds a search ratio in the 0–8 range up to a whole color level: (7,8] gives 8,
            // down to (1,2] gives 2. Everything else gives 1, including values of 1 or less,
            // values above 8 and NaN. For example, 3.2 gives 4, exactly 2.0 gives 2 and 0.5 gives
            // 1.
            if (index <= 8 && index > 7)
            {
                return 8;
            }
            else if (index <= 7 && index > 6)
            {
                return 7;
            }
            else if (index <= 6 && index > 5)
            {
                return 6;
            }
            else if (index <= 5 && index > 4)
            {
                return 5;
            }
            else if (index <= 4 && index > 3)
            {
                return 4;
            }
            else if (index <= 3 && index > 2)
            {
                return 3;
            }
            else if (index <= 2 && index > 1)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        ///  热搜数据自定义
        /// </summary>
        public void KeywordsTrendingsearchsTake()
        {
            //获取数据
            var KeywordsWords = this.Trendingsearchs;
            // Same steps as KeywordsSoaringWordsTake, applied to hot words: filter by language,
            // sample at most WordIndex words, color each one, then publish.
            var KeywordsWordsTop = new List<JSON.GTA.TrendingSearch.HotWords>();
            if (KeywordsWords.IsEmptyAndGreaterThanZero())
            {
                // As with soaring words, the maximum comes from the unfiltered list, so the color
                // scale includes non-EN words.
                var maxNumberSearch = KeywordsWords.Max(o => o.SearchCnt);

                //Languages EN
                if (IsLanguagesEn)
                {
                    KeywordsWords = KeywordsWords.Where(o => o.Languages == "EN").ToList();
                }


                //超过18条数据的情况
                if (KeywordsWords.Count() > WordIndex)
                {
                    //随机取集合
                    var ran = new Random();
                    var ran1 = new List<int>();
                    // Draws distinct indexes, retrying on repeats, until WordIndex of them are
                    // collected.
                    for (int i = 0; i < WordIndex; i++)
                    {
                        var randomNumber = ran.Next(0, KeywordsWords.Count());
                        if (ran1.Contains(randomNumber))
                        {
                            i--;
                            continue;
                        }
                        else
                        {
                            ran1.Add(randomNumber);
                        }
                    }
                    foreach (var j in ran1)
                    {
                        KeywordsWords[j].Color = ColorCovert((KeywordsWords[j].SearchCnt * 8 / (double)maxNumberSearch));
                        KeywordsWordsTop.Add(KeywordsWords[j]);
                    }
                }
                else if (KeywordsWords.IsEmptyAndGreaterThanZero())
                {
                    foreach (var s in KeywordsWords)
                    {
                        s.Color = ColorCovert((s.SearchCnt * 8 / (double)maxNumberSearch));
                        KeywordsWordsTop.Add(s);
                    }
                }

                
            }

            TrendingsearchsTake = KeywordsWordsTop;
        }
        /// <summary>
        ///  热门飙升词
        /// </summary>
        public void GetKeywordsSoaringWords()
        {
            // Skips the fetch when Value is null or CategoryId is zero or less, because the lifted
            // comparison with null is false. Assigning SoaringWords starts the rebuild of
            // SoaringWordsTake.
            if (Value?.CategoryId > 0)
            {
                SoaringWords = JSON.GTA.BLL.TrendingSearchBLL.CreateInstance().GetSoarWords(Value.CategoryId);
            }
        }

        /// <summary>
        /// 热搜词
        /// </summary>
        public void GetKeywordsTrendingsearchs()
        {
            // Same guard as for soaring words; the result goes through the Trendingsearchs setter,
            // which rebuilds TrendingsearchsTake.
            if (Value?.CategoryId > 0)
            {
                Trendingsearchs = JSON.GTA.BLL.TrendingSearchBLL.CreateInstance().GetHotWords(Value.CategoryId);
            }
        }
        public ProductViewModel(bool isNew, OnlineShop currentShop)
        {
            this._isNew = isNew;
            this.CurrentShop = currentShop;

            // Setting helper bound to SettingKeys.AliProductSetting.
            settingKeysBLL = AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.AliProductSetting);

            // Must come before the IsNewUI check below, because IsNewUI reads from _bll.
            this._bll =Product.EnsureInstance(this.CurrentShop, false);
            this.GroupBLL = ProductGroupBLL.EnsureInstance(this.CurrentShop);
            this.FreightBLL = FreightTemplateBLL.EnsureInstance(this.CurrentShop);
            // When freight templates reload, the handler reassigns Value's freight template id;
            // the promise subscription below does the same for promise templates.
            this.FreightBLL.DatasChanged += this.FreightTemplateBLL_DatasChanged;
            this.productCategory = ProductCategory2BLL.CreateInstance(currentShop);
            this.moduleBLL = MarketingModuleBLL.CreateInstances(currentShop);
            this.PromiseBLL = PromiseTemplateBLL.EnsureInstance(this.CurrentShop);
            this.PromiseBLL.DatasChanged += this.PromiseBLL_DatasChanged;
            productBasis = ProductBasisInfoBLL.CreateInstances();
            // Assigning through the setter also raises NameItems and CustomPropertiesTempName, so
            // template pickers fill in at once.
            TemplateAll = new ObservableCollection<JSON.GTA.Ali.Entity.CategoryProAttrTemplate>(productBasis.GetAttrTems());

            // Only a new product gets a fresh AliProduct here. Existing or offline products get
            // their Value elsewhere, for example from the offline constructor's download.
            if (_isNew)
            {
                ProductSave1 = null;
                SaveAndPublish = null;
                Reset = null;
                Value = new AliProduct();
                Value.Currency = currentShop.Currency;
                // OnKeyword is called whenever the new product raises KeywordChanged.
                Value.KeywordChanged += new EventHandler(OnKeyword);
                if (IsNewUI)
                {
                    List<CommonModel> infoModels = new List<CommonModel>();
                    // Builds one subject entry per locale, with the locale's text as key and a
                    // null value, for the newer UI.
                    foreach (var info in Value.Locales)
                    {
                        infoModels.Add(new CommonModel(info.ToString(), null));
                    }
                    Value.SubjectList = new ReadOnlyCollection<CommonModel>(infoModels);
                }
                // Uses the first freight template marked IsDefault. It falls back to 0 when the
                // list is null or no template is marked default.
                Value.FreightTemplateId = this.FreightBLL.Datas?.FirstOrDefault(s => s?.IsDefault ?? false)?.ID ?? 0;
            }
            //关于热搜词
            IsDisplayKeywords = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.HotKeywords).ToBoolean()==true;
            // Assigning this runs both Take methods. If the keyword lists have not been fetched
            // yet, they just publish empty lists.
            IsLanguagesEn = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.TCXYZ).ToBoolean()==true;

            // Falls back to "1" when no rich text box size is stored.
            DetailsConfiguration = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.RichTextboxSize) ?? "1";

            // Any failure while reading or converting the setting is ignored, and IsAutoSku keeps
            // its current value.
            try
            {
                IsAutoSku = Convert.ToBoolean(AppUtility.ReadForSetting("IsAutoSmtProductSku"));
            }
            catch { }

            ShowTranslateShopViewModel = new ShowTranslateShopViewModel("", "");
            // The translation view model starts with empty strings and takes its remaining
            // character count from AppContext.
            ShowTranslateShopViewModel.CharactersRemaining = AppContext.CharactersRemaining;
        }

        public void RefreshShopCategory()
        {
            // Reloads the shop's local category list in the CN language.
            this.productCategory.GetLocalShopCategoryList(LanguageSwitcher.CN, true);
        }

        public bool IsOffline
        {
            get;
            private set;
        }
        private Window Owner { get; set; }
        public JSON.GTA.Ali.Entity.OfflineProduct.OfflineProduct OfflineProduct
        {
            get;
            private set;
        }
        /// <summary>
        /// Chains to the existing-product constructor (isNew false), so all shared setup runs
        /// before the offline fields are filled in.
        /// </summary>
        public ProductViewModel(JSON.GTA.Ali.Entity.OfflineProduct.OfflineProduct product, OnlineShop currentShop, Window owner)
            : this(false, currentShop)
        {
            IsOffline = true;
            OfflineProduct = product;
            Owner = owner;
            if (product != null)
            {
                // The progress flag stays set until the callback below runs, whether the download
                // succeeded or failed.
                IsShowProgress = true;
                ThreadProxy.Execute(new Action(() =>
                {
                    // Runs through ThreadProxy.Execute. A null download leaves Value unchanged,
                    // and an exception ends up as result.Error, which is shown in a message box.
                    var freeProduct = this._bll.DownloadProduct(product,false);
                    if (freeProduct != null)
                    {
                        this.Value = freeProduct;
                    }
                }), (ThreadProxyCallbackResult result) =>
                {
                    IsShowProgress = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
            // Replaces the instance made by the chained constructor; the CharactersRemaining value
            // set there is not copied onto this new instance.
            ShowTranslateShopViewModel = new ShowTranslateShopViewModel("", "");
        }

        public bool IsNewUI
        {
            get
            {
                // Read straight from _bll on every access; there is no change notification.
                return _bll.IsNewUI;
            }
        }

        private ShowTranslateShopViewModel showTranslateShopViewModel;
        public ShowTranslateShopViewModel ShowTranslateShopViewModel
        {
            get { return showTranslateShopViewModel; }
            set
            {
                if (showTranslateShopViewModel != value)
                {
                    showTranslateShopViewModel = value;
                    OnPropertyChanged("ShowTranslateShopViewModel");
                }
            }
        }

        private List<string> _masterPlateLists;
        public List<string> MasterPlateLists
        {
            get { return _masterPlateLists; }
            set
            {
                if (_masterPlateLists != value)
                {
                    _masterPlateLists = value;
                    OnPropertyChanged("MasterPlateLists");
                }
            }
        }
        public string MasterplateSelectedItem { get; set; }

        public void Dispose()
        {
        }

        private void Current_OnKeyHookEvent(object sender, KeyEventArgs e)
        {
        }

        #region Messages

        public event EventHandler<ProgressMessageEventArgs> ProgressMessage;
        private void OnProgressMessage(string message)
        {
            // Raised only when there is a subscriber; the same pattern is used for
            // IsShowProgressBar below.
            if (this.ProgressMessage != null)
            {
                this.ProgressMessage(this, new ProgressMessageEventArgs(message));
            }
        }

        public event EventHandler<IsShowProgressBarEventArgs> IsShowProgressBar;
        private void OnIsShowProgressBar(bool isShow)
        {
            if (this.IsShowProgressBar != null)
            {
                this.IsShowProgressBar(this, new IsShowProgressBarEventArgs(isShow));
            }
        }

        #endregion

        private void FreightTemplateBLL_DatasChanged(object sender, EventArgs e)
        {
            if (this.Value != null)
            {
                // Reassigning the same id runs the FreightTemplateId setter again after the
                // template list reloads; the value itself stays the same.
                this.Value.FreightTemplateId = this.Value.FreightTemplateId;
            }
        }

        private void SizeChartBLLBLL_DatasChanged(object sender, EventArgs e)
        {
            if (this.Value != null)
            {
                this.Value.SizeChartId = this.Value.SizeChartId;
            }
        }

        private void PromiseBLL_DatasChanged(object sender, EventArgs e)
        {
            if (this.Value != null)
            {
                // Same approach as the freight handler: the promise template id is reassigned to
                // itself after the promise templates reload.
                this.Value.PromiseTemplateID = this.Value.PromiseTemplateID;
            }
        }

        public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }

        private BasisProductConfigInfo _basisInfo;
        /// <summary>
        /// 基础信息
        /// </summary>
        public BasisProductConfigInfo BasisInfo
        {
            get { return _basisInfo; }
            set
            {
                if (_basisInfo != value)
                {
                    _basisInfo = value;
                    OnPropertyChanged("BasisInfo");
                }
            }
        }

        public PromiseTemplateBLL PromiseBLL { get; private set; }

        public ProductGroupBLL GroupBLL { get; private set; }

        public FreightTemplateBLL FreightBLL { get; private set; }

        private string _selectedAttrTemplateName;
        public string SelectedAttrTemplateName
        {
            get { return _selectedAttrTemplateName; }
            set
            {
                if (_selectedAttrTemplateName != value)
                {
                    _selectedAttrTemplateName = value;
                    OnPropertyChanged("SelectedAttrTemplateName");
                }
            }
        }
        private string _selectedCustomAttrTemplateName;
        public string SelectedCustomAttrTemplateName
        {
            get { return _selectedCustomAttrTemplateName; }
            set
            {
                if (_selectedCustomAttrTemplateName != value)
                {
                    _selectedCustomAttrTemplateName = value;
                    OnPropertyChanged("SelectedCustomAttrTemplateName");
                }
            }
        }
        private List<string> _nameItems;
        public List<string> NameItems
        {
            get
            {
                // Computed on every read, not from _nameItems. It returns the names of
                // TemplateType 0 templates for Value's current category, or null when Value or
                // TemplateAll is null.
                if (Value != null && TemplateAll != null)
                {
                    return TemplateAll
                       .Where(m => m.CategoryId == Value.CategoryId
                           && m.TemplateType == 0)
                       .Select(m => m.TemplateName).ToList();
                }
                return null;
            }
            set
            {
                if (_nameItems != value)
                {
                    _nameItems = value;
                    OnPropertyChanged("NameItems");
                }
            }
        }

        private string _customPropertyTemplateName;
        public string CustomPropertyTemplateName
        {
            get { return _customPropertyTemplateName; }
            set
            {
                if (_customPropertyTemplateName != value)
                {
                    _customPropertyTemplateName = value;
                    OnPropertyChanged("CustomPropertyTemplateName");
                }
            }
        }

        private List<string> _customPropertiesTempName;
        public List<string> CustomPropertiesTempName
        {
            get
            {
                // Returns the names of every TemplateType 1 template across all categories, or
                // null when TemplateAll is null.
                if (TemplateAll != null)
                {
                    return TemplateAll.Where(m => m.TemplateType == 1).Select(m => m.TemplateName).ToList();
                }
                return null;
            }
            set
            {
                if (_customPropertiesTempName != value)
                {
                    _customPropertiesTempName = value;
                    OnPropertyChanged("CustomPropertiesTempName");
                }
            }
        }

        private string _itemCount;
        /// <summary>
        /// 自定义属性数量
        /// </summary>
        public string ItemCount
        {
            get { return _itemCount; }
            set
            {
                if (_itemCount != value)
                {
                    _itemCount = value;
                    OnPropertyChanged("ItemCount");
                }
            }
        }

        private ReadOnlyCollection<AliProductCustomProperty> _customProperty;
        public ReadOnlyCollection<AliProductCustomProperty> CustomProperty
        {
            get { return _customProperty; }
            set
            {
                if (_customProperty != value)
                {
                    _customProperty = value;
                    OnPropertyChanged("CustomProperty");
                }
            }
        }

        private ObservableCollection<CategoryProAttrTemplate> _templateAll;
        public ObservableCollection<CategoryProAttrTemplate> TemplateAll
        {
            get { return _templateAll; }
            set
            {
                if (_templateAll != value)
                {
                    _templateAll = value;
                    OnPropertyChanged("TemplateAll");
                    OnPropertyChanged("NameItems");
                    OnPropertyChanged("CustomPropertiesTempName");
                }
            }
        }

        public void DeleteTemplate(string TemplateName, JSON.GTA.Ali.Entity.TemplateType templateType)
        {
            bool isFlag = false;
            // System property templates are deleted by the current category and name, so Value
            // must be set. Other types are deleted by name and type.
            if (templateType == TemplateType.SysProperty)
            {
                isFlag = productBasis.DeleteProAttrTemplate(Value.CategoryId, TemplateName);
            }
            else
            {
                isFlag = productBasis.DeleteProCustomAttrTemplate(TemplateName, templateType);
            }
            // The success message appears only when the delete reports true, but
            // Refresh(templateType) runs in both cases.
            if (isFlag)
            {
                MessageBoxHelper.ShowMessage(string.Format("删除{0}模板成功", TemplateName));
            }
            Refresh(templateType);
        }

        public void UpdateProperty(string selectName, JSON.GTA.Ali.Entity.TemplateType templateType)
        {
            JSON.GTA.Ali.Entity.CategoryProAttrTemplate currentType = null;

            if (templateType == JSON.GTA.Ali.Entity.TemplateType.SysProperty)
            {
                // Takes the first template with the current category and the chosen name. Its
                // CategoryAttribute replaces Value.PropertyList outright, and nothing changes when
                // there is no match.
                currentType = TemplateAll.FirstOrDefault(p => p.CategoryId == Value.CategoryId && p.TemplateName == selectName);
                if (currentType != null && currentType.CategoryAttribute != null)
                {
                    Value.PropertyList = currentType.CategoryAttribute;
                }
            }
            else
            {
                // Matches on name and on the enum cast to int, so only templates stored with that
                // numeric type are found.
                currentType = TemplateAll.FirstOrDefault(p => p.TemplateName == selectName && p.TemplateType == (int)templateType);
                if (currentType != null && currentType.CustomProperties != null)
                {
                    List<AliProductCustomProperty> aliProductCustomPropertieslist = new List<AliProductCustomProperty>();
                    // The template's properties come first. Unless TemplateSettingConfig.isCover
                    // is set, the product's existing ones are appended without removing
                    // duplicates. For example, 3 template properties plus 2 existing ones give 5,
                    // while with isCover the result is 3; CustomPropertyCount follows.
                    aliProductCustomPropertieslist.AddRange(currentType.CustomProperties);
                        if (!JSON.GTA.ControlLibrary.TemplateSettingConfig.isCover && Value.CustomPropertyList != null)
                        {
                            aliProductCustomPropertieslist.AddRange(Value.CustomPropertyList);
                        }
                        Value.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(aliProductCustomPropertieslist);
                        CustomPropertyCount = Value.CustomPropertyList.Count();
                }
            }
        }
        /// <summary>
        /// 自定义输入框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool showInput(string message, ref string val)
        {
            // Returns the dialog's flag; any text the user enters comes back through the ref
            // parameter val.
            bool flag = JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog(message, ref val);
            return flag;
        }
    }
}
