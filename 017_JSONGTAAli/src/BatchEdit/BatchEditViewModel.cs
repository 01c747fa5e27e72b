using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BatchEditBase;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using DetailImageInfo = JSON.GTA.BatchEditBase.DetailImageInfo;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// 批量修改窗口（MainWindow）的数据：可修改的字段（按类别分组，常用的另列在“常用功能”下）、所选字段、
    /// 已添加的修改项、会员保存的批量编辑模板，以及所选产品详描中的图片和信息模块。
    /// </summary>
    class BatchEditViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 常用字段的类别名
        /// </summary>
        public const string CommonCategory = "常用功能";

        private static readonly Regex ImageSrc = new Regex("<img[^>]*?\\ssrc\\s*=\\s*([\"'])(.*?)\\1", RegexOptions.IgnoreCase);
        private static readonly Regex WidgetId = new Regex("<kse:widget[^>]*\\sid=\"(\\d+)\"", RegexOptions.IgnoreCase);

        private readonly Func<string> _selectOnlineImage;
        private IModel _selectedModel;
        private IModel[] _models;
        private object _modelsGroupList;
        private ObservableCollection<BatchEditTemplateInfo> _batchEditTemplateData = new ObservableCollection<BatchEditTemplateInfo>();
        private ObservableCollection<BatchEditTemplateInfo> _batchEditTemplateDataShow = new ObservableCollection<BatchEditTemplateInfo>();
        private ReadOnlyCollection<DetailImageInfo> _imagesInDetail = new ReadOnlyCollection<DetailImageInfo>(new DetailImageInfo[0]);
        private ProductDetailModuleInfo[] _modulesInDetail = new ProductDetailModuleInfo[0];
        private bool _isWaiting;
        private string _message;

        internal JSON.GTA.Ali.BLL.Product _productBLL;

        public BatchEditViewModel(OnlineShop currentShop, AliProductItem[] products, Func<string> selectOnlineImage)
        {
            if (products == null)
                throw new ArgumentNullException("products");
            this.CurrentShop = currentShop;
            this.Products = products;
            this._selectOnlineImage = selectOnlineImage;
            this._productBLL = JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop);
            this.productBasis = ProductBasisInfoBLL.CreateInstances();
            this.ModuleBLL = ProductDetailModule.EnsureInstance(currentShop);
            this.ActionItems = new ObservableCollection<ActionItem>();
            InitModels();
        }

        public OnlineShop CurrentShop { get; private set; }

        public AliProductItem[] Products { get; private set; }

        /// <summary>
        /// 产品基础资料（手机描述模板）
        /// </summary>
        public ProductBasisInfoBLL productBasis { get; private set; }

        /// <summary>
        /// 店铺的产品信息模块
        /// </summary>
        public ProductDetailModule ModuleBLL { get; private set; }

        public ObservableCollection<ActionItem> ActionItems { get; private set; }

        /// <summary>
        /// 保存的文本列表（设置库中的 JSON 字符串数组；没有保存过时为 null）
        /// </summary>
        private static string[] ReadList(SettingKeys key)
        {
            var text = SettingBLL.CreateInstance().GetSetting(key);
            return string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<string[]>(text);
        }

        private static void SaveList(SettingKeys key, IEnumerable<string> items)
        {
            SettingBLL.CreateInstance().SaveSetting(key, JsonConvert.SerializeObject(items.ToArray()));
        }

        #region 字段（Model）

        public IModel[] Models
        {
            get { return _models; }
            private set
            {
                _models = value;
                _modelsGroupList = null;
                OnPropertyChanged("Models");
                OnPropertyChanged("ModelsGroupList");
            }
        }

        /// <summary>
        /// 按类别分组的字段
        /// </summary>
        public ICollectionView ModelsGroupList
        {
            get
            {
                if (_modelsGroupList == null && _models != null)
                {
                    var view = new ListCollectionView(_models);
                    view.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                    _modelsGroupList = view;
                }
                return (ICollectionView)_modelsGroupList;
            }
        }

        public IModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                if (_selectedModel != value)
                {
                    _selectedModel = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
        }

        private IModel[] CreateModels()
        {
            var shop = CurrentShop;
            return new IModel[]
            {
                new Subject(),
                new TranslationMultilingual(shop),
                new ProductUnit(shop),
                new PackageType(),
                new PackageLength(),
                new PackageWidth(),
                new PackageHeight(),
                new PromiseTemplate(shop),
                new FreightTemplate(shop),
                new ProductGroup(shop, Products),
                new QualificationStruct(),
                new ProductCategory(shop),
                new ProductCategoryNoClearProperty(shop),
                new ProductProperties(shop),
                new BrandModels(shop),
                new MsrEuModel(shop),
                new SizeChart(shop),
                new ProductSKUs(shop, _selectOnlineImage),
                new SkuProperty(shop, _selectOnlineImage),
                new SkupropertyCustomModel(),
                new ProductPrice(),
                new ProductIpmSkuStock(),
                new SkuCode(),
                new SkuPropertyPrice(shop),
                new SkuPropertyQuantity(shop),
                new DailyPromotionPrice(),
                new SkuDailyPromotionPrice(shop),
                new MasterPlateLists(shop),
                new ReduceStrategy(),
                new CustomProperties(),
                new Images(shop, _selectOnlineImage),
                new MultilingualDetail(shop, _selectOnlineImage),
                new EditorDetail(),
                new MobileDetailModel(shop, _selectOnlineImage),
                new PcDetailExtract(),
                new Media(shop),
                new MediaImageUrl(),
                new WishBatchAddImage(),
                new TradeName(),
                new ProductMoreKeywords1(),
                new ProductMoreKeywords2(),
                new WsValidNum(),
                new EmptyDetail(),
            };
        }

        /// <summary>
        /// 重建字段列表：常用的字段（按保存的标题）再以“常用功能”类别列在最前
        /// </summary>
        public void InitModels()
        {
            var common = ReadList(SettingKeys.AliBatchEditCommonModels) ?? new string[0];
            var models = CreateModels();
            foreach (var model in models)
            {
                model.IsCommon = common.Contains(model.Title);
            }
            foreach (var detail in models.OfType<MultilingualDetail>())
            {
                detail.LocaleTypes = LocaleNames();
            }
            foreach (var subject in models.OfType<Subject>())
            {
                subject.LocaleTypes = LocaleNames();
                subject.LocaleType = subject.LocaleType ?? "-1";
            }
            var commonModels = CreateModels().Where(m => common.Contains(m.Title)).ToList();
            foreach (var model in commonModels)
            {
                model.Category = CommonCategory;
                model.IsCommon = true;
            }
            var selectedTitle = SelectedModel?.Title;
            Models = commonModels.Concat(models).ToArray();
            SelectedModel = selectedTitle == null ? null : FindModel(selectedTitle);
        }

        /// <summary>
        /// 多语言字段可选的语言："-1"（全部语言）和各语言的名称
        /// </summary>
        private static List<string> LocaleNames()
        {
            var names = new List<string> { "-1" };
            names.AddRange(Enum.GetValues(typeof(Locale)).Cast<Locale>().Where(l => (int)l >= 0).Select(l => l.ToString()));
            return names;
        }

        /// <summary>
        /// 保存常用字段的标题
        /// </summary>
        public void SaveCommonModel(string[] titles)
        {
            SaveList(SettingKeys.AliBatchEditCommonModels, titles ?? new string[0]);
        }

        /// <summary>
        /// 按标题找字段（不取“常用功能”下的那份）
        /// </summary>
        public IModel FindModel(string title)
        {
            return Models.FirstOrDefault(m => m.Title == title && m.Category != CommonCategory)
                ?? Models.FirstOrDefault(m => m.Title == title);
        }

        #endregion

        #region 修改项

        /// <summary>
        /// 唯一的字段只保留一个修改项（新的替换旧的）；置顶的字段排在最前
        /// </summary>
        public void AddActionItem(ActionItem item)
        {
            if (item.Model.IsUnique)
            {
                var exist = ActionItems.FirstOrDefault(i => i.Model.Title == item.Model.Title);
                if (exist != null)
                    ActionItems.Remove(exist);
            }
            if (item.Model.IsTop)
                ActionItems.Insert(0, item);
            else
                ActionItems.Add(item);
            // 商品名称的每个修改项按添加时所选的中/英文处理：TradeName 依次取 CnAndEnTypes 的第一项并轮换
            var tradeName = item.Model as TradeName;
            if (tradeName != null)
                tradeName.CnAndEnTypes.Add(tradeName.CnAndEnType ?? "EN");
        }

        /// <summary>
        /// 用 newItem 替换 oldItem；oldItem 已不在列表中时返回 false
        /// </summary>
        public bool SaveActionItem(ActionItem oldItem, ActionItem newItem)
        {
            int index = oldItem == null ? -1 : ActionItems.IndexOf(oldItem);
            if (index < 0)
                return false;
            ActionItems[index] = newItem;
            return true;
        }

        public void DelateItem(ActionItem item)
        {
            if (ActionItems.Remove(item))
            {
                var tradeName = item.Model as TradeName;
                if (tradeName != null && tradeName.CnAndEnTypes.Count > 0)
                    tradeName.CnAndEnTypes.RemoveAt(tradeName.CnAndEnTypes.Count - 1);
            }
        }

        /// <summary>
        /// 调整图片位置：把 source 号图片移到 target 号图片的位置
        /// </summary>
        public void Drag(int sourceIndex, int targetIndex)
        {
            var processor = SelectedModel?.GetSelectedProcessor() as SettingPositionImagesProcessor;
            if (processor == null || sourceIndex == targetIndex)
                return;
            var indexs = processor.Argument.Indexs.ToList();
            int from = indexs.IndexOf(sourceIndex), to = indexs.IndexOf(targetIndex);
            if (from < 0 || to < 0)
                return;
            indexs.RemoveAt(from);
            indexs.Insert(to, sourceIndex);
            processor.Argument.Indexs = indexs.ToArray();
        }

        #endregion

        #region 批量编辑模板

        /// <summary>
        /// 会员保存的全部模板
        /// </summary>
        public ObservableCollection<BatchEditTemplateInfo> BatchEditTemplateData
        {
            get { return _batchEditTemplateData; }
            private set
            {
                _batchEditTemplateData = value;
                OnPropertyChanged("BatchEditTemplateData");
            }
        }

        /// <summary>
        /// 选择显示的模板
        /// </summary>
        public ObservableCollection<BatchEditTemplateInfo> BatchEditTemplateDataShow
        {
            get { return _batchEditTemplateDataShow; }
            private set
            {
                _batchEditTemplateDataShow = value;
                OnPropertyChanged("BatchEditTemplateDataShow");
            }
        }

        /// <summary>
        /// 从服务器读取模板
        /// </summary>
        public void queryTemplate()
        {
            var templates = ApiClient.GetBatchEditTempClient().GetList(ShopType.Ali) ?? new List<BatchEditTemplateInfo>();
            BatchEditTemplateData = new ObservableCollection<BatchEditTemplateInfo>(templates);
            InitInitTemplateModels();
        }

        /// <summary>
        /// 按保存的名称挑出要显示的模板（没有保存过时全部显示）
        /// </summary>
        public void InitInitTemplateModels()
        {
            var names = ReadList(SettingKeys.AliBatchEditShowTemplates);
            var shows = names == null ? BatchEditTemplateData.ToList() : BatchEditTemplateData.Where(t => names.Contains(t.Name)).ToList();
            BatchEditTemplateDataShow = new ObservableCollection<BatchEditTemplateInfo>(shows);
        }

        public void SaveSelectedTemplate(IEnumerable<string> names)
        {
            SaveList(SettingKeys.AliBatchEditShowTemplates, (names ?? new string[0]).Distinct());
        }

        /// <summary>
        /// 把当前的修改项存为模板（名称由窗口询问）
        /// </summary>
        public void SaveTemplate()
        {
            if (ActionItems.Count == 0)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.NoActionItemsOrNoSelectProductMessage);
                return;
            }
            var window = new JSON.GTA.ControlLibrary.AddBatchEditTemp(ShopType.Ali);
            if (window.ShowDialog() == true)
            {
                SaveTemplate(window.TempName);
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.SaveSucceed);
            }
        }

        /// <summary>
        /// 把当前的修改项以 name 存为模板，并显示出来
        /// </summary>
        public int SaveTemplate(string name)
        {
            int id = ApiClient.GetBatchEditTempClient().Add(CreateTemplate(name));
            var shows = BatchEditTemplateDataShow.Select(t => t.Name).ToList();
            if (ReadList(SettingKeys.AliBatchEditShowTemplates) != null)
            {
                shows.Add(name);
                SaveSelectedTemplate(shows);
            }
            queryTemplate();
            return id;
        }

        /// <summary>
        /// 当前修改项组成的模板（参数以文本保存，由 ActionItem 还原）
        /// </summary>
        public BatchEditTemplateInfo CreateTemplate(string name)
        {
            return new BatchEditTemplateInfo
            {
                Name = name,
                ShopType = ShopType.Ali,
                Items = ActionItems.Select(ToTemplateItem).ToList(),
            };
        }

        private static BatchEditTemplateItem ToTemplateItem(ActionItem item)
        {
            object argument = item.Argument;
            string text;
            if (argument is ProcessorConvert)
                text = ((ProcessorConvert)argument).SerializeObject();
            else if (argument is AliProductAttributeValue2)
                text = ((AliProductAttributeValue2)argument).Id.ToString();
            else
                text = argument == null ? null : JsonConvert.SerializeObject(argument);
            return new BatchEditTemplateItem
            {
                ModelTitle = item.Model.Title,
                SelectedProcessorIndex = item.SelectedProcessorIndex,
                ProcessorTitle = item.ProcessorTitle,
                ArgumentName = item.ArgumentName,
                Argument = text,
                DisplayArgument = item.DisplayArgumnet,
            };
        }

        /// <summary>
        /// 应用模板：其中的修改项（字段按标题找）加到修改项列表；找不到字段的项跳过
        /// </summary>
        public void SelectedItemTemplate(BatchEditTemplateInfo template)
        {
            if (template == null || template.Items == null)
                return;
            List<AliProductAttributeValue2> brands = null;
            foreach (var saved in template.Items)
            {
                var model = FindModel(saved.ModelTitle);
                if (model == null || saved.SelectedProcessorIndex < 0 || saved.SelectedProcessorIndex >= model.Processors.Length)
                    continue;
                if (model is BrandModels && brands == null)
                    brands = BrandValues();
                AddActionItem(new ActionItem(model, saved.Argument, saved.ArgumentName, saved.SelectedProcessorIndex, saved.ProcessorTitle,
                    saved.DisplayArgument, CurrentShop, brands, Products));
            }
        }

        /// <summary>
        /// 所选产品类目下“品牌”属性的可选值
        /// </summary>
        private List<AliProductAttributeValue2> BrandValues()
        {
            var bll = ProductCategory2BLL.CreateInstance(CurrentShop);
            var list = new List<AliProductAttributeValue2>();
            foreach (var categoryId in Products.Select(p => p.CategoryId).Distinct())
            {
                var brand = bll.GetProductAttributes(categoryId, false, true)?.FirstOrDefault(o => o.DisplayName == "品牌") as AliProductAttribute2ForListBox;
                if (brand != null && brand.Values != null)
                    list.AddRange(brand.Values);
            }
            return list;
        }

        public void Delete(BatchEditTemplateInfo template)
        {
            ApiClient.GetBatchEditTempClient().Delete(template.Id);
            queryTemplate();
        }

        #endregion

        /// <summary>
        /// 店铺的产品分组（含子分组，分组处理方式从中勾选）
        /// </summary>
        public IEnumerable<AliProductGroup> Groups
        {
            get { return Flatten(ProductGroupBLL.EnsureInstance(CurrentShop).Datas); }
        }

        private static IEnumerable<AliProductGroup> Flatten(IEnumerable<AliProductGroup> groups)
        {
            foreach (var group in groups ?? new AliProductGroup[0])
            {
                yield return group;
                foreach (var child in Flatten(group.ChildGroups))
                    yield return child;
            }
        }

        public Locale[] LocaleValues
        {
            get { return Enum.GetValues(typeof(Locale)).Cast<Locale>().Where(l => (int)l >= 0).ToArray(); }
        }

        public DetailType[] DetailTypes
        {
            get { return new[] { DetailType.WebDetail, DetailType.MobileDetail }; }
        }

        #region 详描中的图片和信息模块

        public ReadOnlyCollection<DetailImageInfo> ImagesInDetail
        {
            get { return _imagesInDetail; }
            private set
            {
                _imagesInDetail = value;
                OnPropertyChanged("ImagesInDetail");
            }
        }

        public ProductDetailModuleInfo[] ModulesInDetail
        {
            get { return _modulesInDetail; }
            set
            {
                _modulesInDetail = value;
                OnPropertyChanged("ModulesInDetail");
            }
        }

        /// <summary>
        /// 读取所选产品的详描（PC、手机和多语言描述），统计其中的图片（出现次数和所在产品的序号）和引用的信息模块
        /// </summary>
        public void LoadDetails()
        {
            var images = new List<DetailImageInfo>();
            var moduleIds = new List<long>();
            for (int index = 0; index < Products.Length; index++)
            {
                var product = _productBLL.GetLocalProductById(Products[index].ID);
                if (product == null)
                    continue;
                var html = new List<string>();
                var urls = new List<string>();
                if (!string.IsNullOrEmpty(product.Detail))
                    html.Add(product.Detail);
                foreach (var locale in product.DetailSourceList ?? new ReadOnlyCollection<DeTailLocale>(new DeTailLocale[0]))
                {
                    foreach (var block in (locale.WebDetail ?? new List<ProductDetailNew>()).Concat(locale.MobileDetail ?? new List<ProductDetailNew>()))
                    {
                        if (block is ProductDetailNewForImge)
                            urls.AddRange(((ProductDetailNewForImge)block).Images?.Select(i => i.ImgUrl) ?? new string[0]);
                        else if (block is ProductDetailNewFroTextImage)
                            urls.AddRange(((ProductDetailNewFroTextImage)block).Images?.Select(i => i.ImgUrl) ?? new string[0]);
                        else if (block is ProductDetailNewForHtml)
                            html.Add(((ProductDetailNewForHtml)block).Contents);
                        else if (block is ProductDetailNewForDynamic)
                            moduleIds.Add(((ProductDetailNewForDynamic)block).ModuleId);
                    }
                }
                foreach (var text in html.Where(h => !string.IsNullOrEmpty(h)))
                {
                    urls.AddRange(ImageSrc.Matches(text).Cast<Match>().Select(m => m.Groups[2].Value));
                    moduleIds.AddRange(WidgetId.Matches(text).Cast<Match>().Select(m => long.Parse(m.Groups[1].Value)));
                }
                foreach (var url in urls.Where(u => !string.IsNullOrWhiteSpace(u)))
                {
                    var image = images.FirstOrDefault(i => i.Src == url.Trim());
                    if (image == null)
                    {
                        images.Add(new DetailImageInfo(url, 1, index));
                    }
                    else
                    {
                        image.Count++;
                        if (!image.Indexs.Contains(index))
                            image.Indexs.Add(index);
                    }
                }
            }
            ImagesInDetail = new ReadOnlyCollection<DetailImageInfo>(images);
            var known = ModuleBLL.ProductDetailModuleInfos?.ToArray() ?? new ProductDetailModuleInfo[0];
            ModulesInDetail = moduleIds.Distinct()
                .Select(id => known.FirstOrDefault(m => m.Id == id) ?? new ProductDetailModuleInfo { Id = id, Name = id.ToString() })
                .ToArray();
        }

        #endregion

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

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
