/*
 * Backs the dialog for adding or editing a marketing module: it holds a cloned module in Marketing
 * and mirrors the user's row count, title, price and discount switches into that module's row
 * layouts. When an existing module has no first-row content, the constructor fills it in from the
 * one loaded style whose margins and title height match. SaveOrEdit builds preview images, uploads
 * them to the chosen image group and saves the module. After a successful save, it updates the
 * linked products locally right away and online through a queued background task. The chosen image
 * group persists in a two-line text file between sessions.
 */
namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.API;
    using JSON.GTA.Entity;
    using JSON.GTA.Tasks;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Linq;

    public partial class AddModuleNewViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers are kept in a field marked NonSerialized, so serializing the view model leaves
        /// out its subscribers; the explicit add and remove just forward to this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Fixed list of currency names offered to the view; nothing in this class reads it.
        /// </summary>
        private List<string> _currencys = new List<string> { "美元", "人民币", "欧元", "俄罗斯卢布" };
        private List<MarketingModuleStyle> _datas;
        private JSON.GTA.API.Contract.MarketingModuleNew _marketing = new JSON.GTA.API.Contract.MarketingModuleNew();
        private bool _isDisplayPrice = true;
        private Tuple<long, string> _uploadImageGroup;
        private Dictionary<int, string> _productRandomProduct;
        private MarketingModuleStyle _chooseData;
        private bool _isWaiting;
        private string _waitMessage;
        private int _rowShowNumber;
        private string _title;
        private bool _isDisplayDiscount = true;
        public readonly OnlineShop CurrentShop;

        private MarketingClient _marketingDal;
        /// <summary>
        /// Settings file that keeps the last chosen upload image group: line one holds the group
        /// id, line two the group name.
        /// </summary>
        private string _fileName = Path.Combine(Path.Combine(OnlineShop.GetPlatformPath(ShopType.AliInternational), "Setting", "SelectUploadImageGroupNew.txt"));

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public List<MarketingModuleStyle> Datas
        {
            get
            {
                return this._datas;
            }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        public Tuple<long, string> UploadImageGroup
        {
            get
            {
                return this._uploadImageGroup;
            }
            set
            {
                if (this._uploadImageGroup != value)
                {
                    this._uploadImageGroup = value;
                    this.OnPropertyChanged("UploadImageGroup");
                }
            }
        }

        public Dictionary<int, string> ProductRandomProduct
        {
            get
            {
                return this._productRandomProduct;
            }
            set
            {
                if (this._productRandomProduct != value)
                {
                    this._productRandomProduct = value;
                    this.OnPropertyChanged("ProductRandomProduct");
                }
            }
        }

        public List<string> Currencys
        {
            get
            {
                return this._currencys;
            }
            set
            {
                if (this._currencys != value)
                {
                    this._currencys = value;
                    this.OnPropertyChanged("Currencys");
                }
            }
        }

        public MarketingModuleStyle ChooseData
        {
            get
            {
                return this._chooseData;
            }
            set
            {
                if (this._chooseData != value)
                {
                    this._chooseData = value;
                    this.OnPropertyChanged("ChooseData");
                }
            }
        }

        public JSON.GTA.API.Contract.MarketingModuleNew Marketing
        {
            get
            {
                return this._marketing;
            }
            set
            {
                if (this._marketing != value)
                {
                    this._marketing = value;
                    this.OnPropertyChanged("Marketing");
                }
            }
        }

        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                    // Turning waiting off also clears WaitMessage, so a stale message does not
                    // show the next time waiting starts.
                    if (!this._isWaiting)
                    {
                        this.WaitMessage = null;
                    }
                }
            }
        }

        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        public int RowShowNumber
        {
            get
            {
                return this._rowShowNumber;
            }
            set
            {
                if (this._rowShowNumber != value)
                {
                    this._rowShowNumber = value;
                    this.OnPropertyChanged("RowShowNumber");
                    // This setter and the Title, IsDisplayPrice and IsDisplayDiscount setters
                    // write straight into Marketing's layouts, so Marketing must be assigned
                    // before any of them runs, as the constructor does.
                    this.Marketing.FirstRowJsonContent.RowShowNumber = this.RowShowNumber;
                    this.Marketing.JsonContent.RowShowNumber = this.RowShowNumber;
                }
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.OnPropertyChanged("Title");
                    this.Marketing.FirstRowJsonContent.TitleProperties.TextBlock.Text = this.Title;
                    this.Marketing.JsonContent.TitleProperties.TextBlock.Text = this.Title;
                    // The title is copied into all three layouts (first row, normal rows,
                    // first-row description) so every rendering shows the same text.
                    this.Marketing.FirstRowDescribeJsonContent.TitleProperties.TextBlock.Text = this.Title;
                }
            }
        }

        public bool IsDisplayPrice
        {
            get
            {
                return this._isDisplayPrice;
            }
            set
            {
                if (this._isDisplayPrice != value)
                {
                    this._isDisplayPrice = value;
                    this.OnPropertyChanged("IsDisplayPrice");
                    this.Marketing.FirstRowJsonContent.IsDisplayPrice = this.IsDisplayPrice;
                    this.Marketing.JsonContent.IsDisplayPrice = this.IsDisplayPrice;
                    this.Marketing.FirstRowDescribeJsonContent.IsDisplayPrice = this.IsDisplayPrice;
                }
            }
        }

        public bool IsDisplayDiscount
        {
            get
            {
                return this._isDisplayDiscount;
            }
            set
            {
                if (this._isDisplayDiscount != value)
                {
                    this._isDisplayDiscount = value;
                    this.OnPropertyChanged("IsDisplayDiscount");
                    this.Marketing.FirstRowJsonContent.IsDisplayDiscount = this.IsDisplayDiscount;
                    this.Marketing.JsonContent.IsDisplayDiscount = this.IsDisplayDiscount;
                    this.Marketing.FirstRowDescribeJsonContent.IsDisplayDiscount = this.IsDisplayDiscount;
                }
            }
        }

        public int[] RowShowNumbers
        {
            get
            {
                // Rows-per-line choices offered to the view. None of them is zero, so
                // LoaderRandomProduct always builds distinct keys from them.
                return new int[] { 1, 3, 4, 5, 6 };
            }
        }


        public MarketingModuleInfo ModuleInfo { get; private set; }

        /// <summary>
        /// Copies the module so edits do not touch the caller's instance. AliInternational shops
        /// always get USD; other shops get the shop's own currency.
        /// </summary>
        public JSON.GTA.API.Contract.MarketingModuleNew Clone(JSON.GTA.API.Contract.MarketingModuleNew marketingModuleNew)
        {
            if (CurrentShop.ShopType == ShopType.AliInternational)
            {
                return marketingModuleNew.Clone(Currency: "USD");
            }
            else
            {
                return marketingModuleNew.Clone(Currency: CurrentShop.Currency);
            }
        }


        public AddModuleNewViewModel(OnlineShop onlineShop,MarketingModuleInfo moduleInfo, JSON.GTA.API.Contract.MarketingModuleNew marketingModuleNew)
        {
            this._marketingDal = ApiClient.GetMarketingClient();
            this.CurrentShop = onlineShop;
            this.ModuleInfo = moduleInfo;
            this.ModuleInfo.LoadNewStyleDatas();

            if (marketingModuleNew != null)
            {
                // A module with neither first-row nor first-row description content gets both from
                // a loaded style. The style is matched by discount margin left and top plus title
                // height.
                if (string.IsNullOrWhiteSpace(marketingModuleNew.FirstContent) &&
                    string.IsNullOrWhiteSpace(marketingModuleNew.FirstDescribeContent))
                {
                    var tempList = this.ModuleInfo.StyleDatas.Where(i => i.JsonContent.ProducDiscount.Margin.Left == marketingModuleNew.JsonContent.ProducDiscount.Margin.Left && i.JsonContent.ProducDiscount.Margin.Top == marketingModuleNew.JsonContent.ProducDiscount.Margin.Top && i.JsonContent.TitleProperties.Properties.Height == marketingModuleNew.JsonContent.TitleProperties.Properties.Height);
                    // Content is copied only when exactly one style matches; with zero or several
                    // matches the module keeps its empty first-row content.
                    if (tempList.Count() == 1)
                    {
                        marketingModuleNew.FirstDescribeContent = tempList.FirstOrDefault().FirstDescribeJsonContent;
                        marketingModuleNew.FirstContent = tempList.FirstOrDefault().FirstContent;
                        if (!string.IsNullOrWhiteSpace(marketingModuleNew.FirstContent))
                        {
                            marketingModuleNew.FirstRowJsonContent = MarketingModuleData.ToDeserializeObject(marketingModuleNew.FirstContent);
                        }
                        if (!string.IsNullOrWhiteSpace(marketingModuleNew.FirstDescribeContent))
                        {
                            marketingModuleNew.FirstRowDescribeJsonContent = MarketingModuleData.ToDeserializeObject(marketingModuleNew.FirstDescribeContent);
                        }
                    }
                }
                // Setting Marketing first lets the setters below write the stored values back into
                // the clone's layouts. Because each setter fires only on a change, fields still at
                // their defaults are not rewritten.
                this.Marketing = this.Clone(marketingModuleNew);
                this.RowShowNumber = this.Marketing.JsonContent.RowShowNumber;
                this.Title = this.Marketing.JsonContent.TitleProperties.TextBlock.Text;
                this.RowShowNumber = this.Marketing.JsonContent.RowShowNumber;
                this.IsDisplayDiscount = this.Marketing.JsonContent.IsDisplayDiscount;
                this.IsDisplayPrice = this.Marketing.JsonContent.IsDisplayPrice;
                this.LoadProduct();
            }
            // Starts with group id 0 and its default label; ReadImageGroup then replaces it when
            // the settings file holds a saved group.
            this.UploadImageGroup = new Tuple<long, string>(0, "未分组");
            // Runs after Marketing is settled, so the random-product options reflect the loaded
            // module's row count.
            this.AddLoaderRandomProduct();
            this.ReadImageGroup();
        }

        /// <summary>
        /// Hooks LoaderRandomProduct into JsonContent so it can rebuild the random options. It is
        /// skipped when JsonContent is null.
        /// </summary>
        /// <summary>
        /// 编辑的模块的产品列表（没有产品时为空列表）
        /// </summary>
        public void LoadProduct()
        {
            // Replaces a null product list with an empty array, so SaveOrEdit's foreach walks an
            // empty sequence instead of a null one.
            if (this.Marketing.MarketingProduct == null)
            {
                this.Marketing.MarketingProduct = new MarketingProductNew[0];
            }
        }

        public void AddLoaderRandomProduct()
        {
            if (this.Marketing.JsonContent != null)
            {
                // Registering the callback lets the layout rebuild ProductRandomProduct whenever
                // it needs new options. The direct call fills the options once for the current row
                // count.
                this.Marketing.JsonContent.LoaderRandomProduct = new Action<int>(this.LoaderRandomProduct);
                this.LoaderRandomProduct(this.Marketing.JsonContent.RowShowNumber);
            }
        }

        public void SaveOrEdit()
        {
            foreach (MarketingProductNew product in this.Marketing.MarketingProduct)
            {
                product.PreviewImage = null;
                if (this.Marketing.JsonContent.RowShowNumber == 1)
                {
                    // With one product per row, the image width is 920 minus the first-row
                    // background's left and right margins. For example, margins of 10 and 10 give
                    // 900.
                    double needProductWidth = 920 - (this.Marketing.FirstRowJsonContent.ProductBackground.Margin.Left + this.Marketing.FirstRowJsonContent.ProductBackground.Margin.Right);
                    product.PreviewImage = this.ModuleInfo.SetProductImageUrlNew(this.Marketing.FirstRowJsonContent, product, needProductWidth);
                }
                else
                {
                    // With n per row, the width is (920 − (n × (margin left + margin right) +
                    // padding left + padding right)) / n. For example, n = 3, margins 5 and 5,
                    // padding 10 and 10 give (920 − 50) / 3 = 290.
                    double needProductWidth = ((920 - (this.Marketing.JsonContent.RowShowNumber * (this.Marketing.JsonContent.ProductBackground.Margin.Left + this.Marketing.JsonContent.ProductBackground.Margin.Right) + this.Marketing.JsonContent.WholeProductProperties.Padding.Left + this.Marketing.JsonContent.WholeProductProperties.Padding.Right)) / (double)this.Marketing.JsonContent.RowShowNumber);
                    product.PreviewImage = this.ModuleInfo.SetProductImageUrlNew(this.Marketing.JsonContent, product, needProductWidth);
                }
                product.DescriptionPreviewImage = null;
                // The description image is always laid out as a single row at the background's
                // width; that width becomes 0 when it has no numeric value.
                this.Marketing.FirstRowDescribeJsonContent.RowShowNumber = 1;
                product.DescriptionPreviewImage = this.ModuleInfo.SetProductImageUrlNew(this.Marketing.FirstRowDescribeJsonContent, product, Marketing.FirstRowDescribeJsonContent.ProductBackground.Width.ToDouble().GetValueOrDefault());
            }

            // Images are uploaded before saving, into the group whose id was chosen, so the saved
            // module refers to the uploaded previews.
            this.ModuleInfo.UploadMarketingProductImageNew(this.Marketing, this.UploadImageGroup.Item1);
            if (this.ModuleInfo.SaveMarketingModuleNew(this.Marketing))
            {
                //模块更新， 重新生成产品的产品描述
                this.SysnProductModule(this.Marketing);
            }
        }

        public void SysnProductModule(JSON.GTA.API.Contract.MarketingModuleNew markting)
        {
            // An id of 0 means the module has no saved identity yet, so there are no product
            // relations to look up.
            if (markting.MarketingID != 0)
            {
                var productRelations = this._marketingDal.GetProductRelationNew(markting.MarketingID);
                if (productRelations != null && productRelations.Count > 0)
                {
                    //先同步本地数据
                    this.SyncLocalProductDetail(markting, productRelations);
                    //后同步在线数据
                    var task = new GTATask("执行 " + markting.ModuleName + " 模块更新任务", new Action<JSON.GTA.API.Contract.MarketingModuleNew, List<MarketingModuleProductRelation>, GTATask>(this.SyncOnlineProductDetail), true, true);
                    // Parameters are added in the same order as the first two parameters of
                    // SyncOnlineProductDetail.
                    task.AddMethodParas(markting);
                    task.AddMethodParas(productRelations);
                    TaskEngine.AddTask(task);
                }
            }
        }


        /// <summary>
        /// Runs as a background task. Between products, CheckIsPause gives the task a point to
        /// pause, and the task message shows progress such as 3/10.
        /// </summary>
        private void SyncOnlineProductDetail(
           JSON.GTA.API.Contract.MarketingModuleNew markting,
           List<MarketingModuleProductRelation> productRelations,
           GTATask task)
        {
            var index = 1;
            var total = productRelations == null ? 0 : productRelations.Count;
            var failCount = 0;

            foreach (var productRelation in productRelations)
            {
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Message = string.Format("当前更新产品{0},进度{1}/{2}", productRelation.ProductID, index, total);
                    // The index only advances while a task is present; it feeds only the progress
                    // text.
                    index += 1;
                }

                if (!this.ModuleInfo.SyncOnlineProductNew(
                         markting,
                         productRelation,
                         false))
                {
                    // A failed product is counted and the loop goes on, so one failure does not
                    // stop the rest.
                    failCount += 1;
                }
            }

            var remark = failCount != 0 ? string.Format(",失败数量 {0}", failCount) : "";
            // For example, 10 products with 2 failures report 10 updated, 8 succeeded, plus a
            // failure count of 2; with no failures the remark is empty.
            task.Message = string.Format("模块修改完成！更新产品数量 {0},更新产品模块信息成功 {1}{2}", total, (total - failCount), remark);
        }

        /// <summary>
        /// Updates each related product's locally stored module content in order, on the caller's
        /// thread, before the online task is queued.
        /// </summary>
        private void SyncLocalProductDetail(JSON.GTA.API.Contract.MarketingModuleNew markting, List<MarketingModuleProductRelation> productRelations)
        {
            foreach (var productRelation in productRelations)
            {
                this.ModuleInfo.LoacalProductMarketingModuleNew(markting, productRelation, false);
            }
        }

        /// <summary>
        /// Rebuilds the product list in the order of the given items. Products already in the
        /// module are reused with their edited values, and products no longer selected are dropped.
        /// </summary>
        public void ConvterToMarketingProduct(AliProductItem[] items)
        {
            List<MarketingProductNew> tempProductList = new List<MarketingProductNew>();
            foreach (var item in items)
            {
                var tempBaseProduct = this.Marketing.MarketingProduct?.FirstOrDefault(o => o.ProductID == item.ProductId.Value);
                if (tempBaseProduct == null)
                {
                    MarketingProductNew newMarketingProduct = new MarketingProductNew();
                    newMarketingProduct.ProductID = item.ProductId.Value;
                    newMarketingProduct.Title = item.Subject;
                    newMarketingProduct.Price = item.MaxPrice;
                    newMarketingProduct.DiscountPrice = item.MaxPrice;
                    // A non-USD price is multiplied by rate(item currency) / rate(USD). For
                    // example, rates 0.5 and 1.0 turn a MaxPrice of 100 into 50. If either rate is
                    // missing, the price stays in its original currency.
                    if (item.Currency != "USD")
                    {
                        var item1 = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == item.Currency)?.Rate;
                        var item2 = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == "USD")?.Rate;
                        if (item1 != null && item2 != null)
                        {
                            var temprate = (double)item1 / (double)item2;
                            newMarketingProduct.Price = item.MaxPrice * temprate;
                            newMarketingProduct.DiscountPrice = item.MaxPrice * temprate;
                        }
                    }
                    newMarketingProduct.ImageUrl = item.Image;
                    tempProductList.Add(newMarketingProduct);
                }
                else
                {
                    tempProductList.Add(tempBaseProduct);
                }
            }
            this.Marketing.MarketingProduct = tempProductList.ToArray();
        }

        /// <summary>
        /// Offers "random" choices in multiples of the row count plus a 0 entry. For example,
        /// rowShowNumber 3 gives keys 0, 3, 6, 9 and 12.
        /// </summary>
        private void LoaderRandomProduct(int rowShowNumber)
        {
            this.ProductRandomProduct = new Dictionary<int, string>
                {
                  { 0, "==随机选择==" },
                { rowShowNumber, string.Format("随机{0}个", rowShowNumber) },
                {
                    2 * rowShowNumber,
                    string.Format("随机{0}个", 2 * rowShowNumber)
                },
                {
                    3 * rowShowNumber,
                    string.Format("随机{0}个", 3 * rowShowNumber)
                },
                {
                    4 * rowShowNumber,
                    string.Format("随机{0}个", 4 * rowShowNumber)
                }
            };
        }

        public void ReadImageGroup()
        {
            try
            {
                string[] vs = AppUtility.ReadFileForTxt(_fileName);
                // Needs at least two non-null lines. An unparsable id leaves 0, and any read error
                // is swallowed, so the earlier group stays.
                if (vs != null && vs.Length > 1 && vs[0] != null && vs[1] != null)
                {
                    long VsValue = 0;
                    long.TryParse(vs[0], out VsValue);
                    this.UploadImageGroup = new Tuple<long, string>(VsValue, vs[1]);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the current group in the same two-line layout that ReadImageGroup expects; write
        /// errors are ignored.
        /// </summary>
        public void SaveSelectImageGroup()
        {
            try
            {
                if (this.UploadImageGroup != null)
                {
                    string[] data = new string[2];
                    data[0] = this.UploadImageGroup.Item1.ToString();
                    data[1] = this.UploadImageGroup.Item2;
                    AppUtility.SaveFileForTxt(_fileName, data);
                }
            }
            catch { }
        }


        public bool UpdateModuleStyleCount(int dataTemplateKey)
        {
            // The style key is sent to the marketing client as a string.
            return this._marketingDal.UpdateModuleStyleCount(dataTemplateKey.ToString());
        }

        /// <summary>
        /// Callback for a background product load: it ends the waiting state, shows any error and
        /// stops. Otherwise it takes the result as a product list; a result of any other type
        /// leaves MarketingProduct null.
        /// </summary>
        private void ws(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            this.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error);
                return;
            }
            var products = obj.Result as List<MarketingProductNew>;
            this.Marketing.MarketingProduct = products?.ToArray();
        }
    }
}
