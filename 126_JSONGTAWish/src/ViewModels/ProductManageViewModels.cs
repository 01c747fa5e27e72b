/*
 * Drives a product management screen for Wish shops. ProductManageViewModel builds a tree of
 * ProductSearchItem filter nodes (collected, pending by local status, online by shop) and keeps
 * each node's Count in step with the product list in ProductBLL, using the enabled shops from
 * ShopBLL. Counting stays off until ProductInitialize has loaded products and cleared
 * _isInitialize; after that, it reruns on every product collection change, shop enable change and
 * selection change. The other public methods open dialogs or queue GTATask jobs on TaskEngine for
 * syncing, importing, exporting, copying, deleting and downloading images, and most of them raise
 * ProBLL.IsWaiting while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Collect.Model;
using JSON.GTA.Collections;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DataConverter;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Views;
using Microsoft.Win32;
namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// View model for the product list. It owns one ProductBLL and one ShopBLL, both created for
    /// the shop passed to the constructor.
    /// </summary>
    public class ProductManageViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after SelectedSearchItem changes and before the counts are recomputed.
        /// </summary>
        public EventHandler SelectedSearchItemChanged;

        /// <summary>
        /// Gate for ReCount. While true, ReCount does nothing; only ProductInitialize sets it to
        /// false.
        /// </summary>
        private bool _isInitialize = true;
        public OnlineShop _currentShop;
        public ProductManageViewModel(OnlineShop currentShop)
        {
            // Kept for the packet export and import, which take the current shop as an argument.
            this._currentShop = currentShop;
            this.ProBLL = ProductBLL.CreateInstances(currentShop);
            this.SBLL = ShopBLL.CreateInstance(currentShop);
            // Passes BeginInitialize's result straight to EndInitialize before subscribing to shop
            // changes and building the tree from the enabled shops.
            SBLL.EndInitialize(SBLL.BeginInitialize());
            SBLL.OnEnableShopChange += new EventHandler(SBLL_OnEnableShopChange);

            this.SearchItems = ProductSearchItem.CreateNodeList();
            // Selects the first root node. The setter calls ReCount, which returns at once here
            // because _isInitialize is still true.
            this.SelectedSearchItem = SearchItems[0];
        }

        public ProductBLL ProBLL { get; private set; }
        public ShopBLL SBLL { get; private set; }


        /// <summary>
        /// Guards DownloadProduct against queuing a second full sync. Changes are not announced
        /// through PropertyChanged.
        /// </summary>
        private bool _isDownloading;
        public bool IsDownloading
        {
            get
            {
                return _isDownloading;
            }
            set
            {
                if (this._isDownloading != value)
                {
                    this._isDownloading = value;
                }
            }
        }

        /// <summary>
        /// When the set of enabled shops changes, the whole tree is rebuilt so there is one leaf
        /// per enabled shop, and then recounted. SelectedSearchItem is not reassigned here.
        /// </summary>
        void SBLL_OnEnableShopChange(object sender, EventArgs e)
        {
            this.SearchItems = ProductSearchItem.CreateNodeList();
            this.ReCount();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private ProductSearchItem[] _searchItems;
        public ProductSearchItem[] SearchItems
        {
            get
            {
                return _searchItems;
            }
            set
            {
                if (this._searchItems != value)
                {
                    _searchItems = value;
                    this.OnPropertyChanged("SearchItems");
                }
            }
        }

        /// <summary>
        /// The setter runs only when the new value differs by object.Equals. It then notifies
        /// bindings, raises SelectedSearchItemChanged and recounts, in that order.
        /// </summary>
        private ProductSearchItem _selectedSearchItem;
        public ProductSearchItem SelectedSearchItem
        {
            get { return _selectedSearchItem; }
            set
            {
                if (!object.Equals(this._selectedSearchItem, value))
                {
                    this._selectedSearchItem = value;
                    this.OnPropertyChanged("SelectedSearchItem");
                    this.SelectedSearchItemChanged_Exec();
                    this.ReCount();
                }
            }
        }

        private void SelectedSearchItemChanged_Exec()
        {
            if (this.SelectedSearchItemChanged != null)
            {
                this.SelectedSearchItemChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Recomputes node counts in one pass over ProBLL.Datas. Only products whose shop is
        /// enabled, or that have no shop, are counted. counts[7] holds the total of such products,
        /// and the slot indexed by the byte value of ProductLocaStatus holds each status tally.
        /// shopCount holds per-shop totals, but only for products with a shop and a non-blank
        /// ProductID, which means online products.
        /// </summary>
        private void ReCount()
        {
            if (_isInitialize == false)
            {
                int[] counts = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 };

                // Seeded with every enabled shop at zero, so a shop with no online products still
                // reports 0 instead of missing from the dictionary.
                Dictionary<WishShop, int> shopCount = new Dictionary<WishShop, int>();
                foreach (WishShop shop in this.SBLL.EnableShop)
                {
                    shopCount.Add(shop, 0);
                }
                foreach (WishProduct product in this.ProBLL.Datas)
                {
                    if (this.SBLL.EnableShop.Contains(product.Shop) || product.Shop == null)
                    {
                        counts[7]++;
                        counts[(byte)product.ProductLocaStatus]++;
                        // The outer check guarantees that a non-null product.Shop is among the
                        // enabled shops, so this indexer finds the key seeded above.
                        if (product.Shop != null && !string.IsNullOrWhiteSpace(product?.ProductID))
                        {
                            shopCount[product.Shop]++;
                        }
                    }
                }
                // Only second-level nodes and their children are updated; root nodes and nodes
                // that have neither list, such as the collection box, keep their Count.
                foreach (var item in this.SearchItems)
                {
                    foreach (var child in item.ChildNodes)
                    {
                        // A status group: each leaf takes the tally of its first status, and the
                        // parent takes the sum of its leaves. For example, New=3 and Draft=2 with
                        // the other statuses at 0 gives the group 5.
                        if (child.LocalStatusList != null)
                        {
                            foreach (var item2 in child.ChildNodes)
                            {
                                item2.Count = counts[(byte)item2.LocalStatusList[0]];
                            }
                            child.Count = child.ChildNodes.Sum(o => o.Count);
                        }
                        else if (child.ShopList != null)
                        {
                            // A shop group: the parent is the sum of all enabled shops' online
                            // counts, and each leaf is looked up by its single shop.
                            child.Count = shopCount.Values.Sum();
                            foreach (var item2 in child.ChildNodes)
                            {
                                item2.Count = shopCount[item2.ShopList[0]];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must be called once after construction to load data and start counting. IsWaiting is
        /// reset in finally even if loading throws.
        /// </summary>
        public void ProductInitialize()
        {
            try
            {
                this.ProBLL.IsWaiting = true;
                if (this.SBLL.ShopDatas.IsEmptyAndGreaterThanZero())
                {
                    //商店属性
                    foreach (WishShop shop in this.SBLL.ShopDatas) //更新当前货币.
                    {
                        try
                        {
                            // Only shops with no currency are queried. The in-memory value is set
                            // only when UpdateCurrency reports success. The empty catch lets one
                            // shop's failure leave the remaining shops to be processed.
                            if (string.IsNullOrWhiteSpace(shop.Currency))
                            {
                                string code = this.ProBLL.GetCurrencyCode(shop);
                                if (this.ProBLL.UpdateCurrency(shop, code))
                                {
                                    shop.Currency = code;
                                }
                            }
                        }
                        catch { }

                    }
                }
                this.ProBLL.GetAllProduct();
                // Subscribes after GetAllProduct, and then clears the gate, so the explicit
                // ReCount below is the first count that actually runs.
                ProBLL.Datas.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Datas_CollectionChanged);
                this._isInitialize = false;
                ReCount();

                this.ProBLL.GetImgShop();
            }
            finally
            {
                this.ProBLL.IsWaiting = false;
            }
        }

        private void Datas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ReCount();
        }

        /// <summary>
        /// Queues a full product sync for the given shops unless one is already marked as running.
        /// The flag is set after queuing and is cleared in task_TaskCompleted.
        /// </summary>
        public void DownloadProduct(WishShop[] shops, bool isConver, DateTime? startTime)
        {
            if (!this.IsDownloading)
            {
                GTATask task = new GTATask(string.Format(Lang.SyncAllProducts, ""), new Action<WishShop[], bool, GTATask>(ProBLL.DownloadProduct), true, true, shops, isConver);
                task.TaskCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(task_TaskCompleted);
                TaskEngine.AddTask(task);
                this.IsDownloading = true;
            }
        }

        /// <summary>
        /// Runs whenever the queued sync task raises TaskCompleted, which makes DownloadProduct
        /// usable again.
        /// </summary>
        void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.IsDownloading = false;
        }

        /// <summary>
        /// Re-fetches only the selected products that have a non-blank ProductID. For example, five
        /// selected with two having IDs sends those two. If none have IDs, only a message is shown.
        /// </summary>
        public void DownloadSelectProducts(WishProduct[] products)
        {
            try
            {
                this.ProBLL.IsWaiting = true;
                if (products != null && products.Length > 0)
                {
                    var onlineProducts = products.Where(p => !string.IsNullOrWhiteSpace(p.ProductID)).ToArray();
                    if (onlineProducts.Any())
                    {
                        this.ProBLL.GetSpecifiedProduct(onlineProducts);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("非线上产品不能同步.");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.LeastSelectedItem);
                }
            }
            finally
            {
                this.ProBLL.IsWaiting = false;
            }
        }

        /// <summary>
        /// Selection is checked first, so the delete confirmation appears only when at least one
        /// product is selected.
        /// </summary>
        public void DeleteSelectProducts(WishProduct[] products)
        {
            try
            {
                this.ProBLL.IsWaiting = true;
                if (IsThereSelected(products) && MessageBoxHelper.ConfirmYesNo(Lang.SureDelete, null))
                {
                    this.ProBLL.DeleteProduct(products.ToArray());
                }
            }
            finally
            {
                this.ProBLL.IsWaiting = false;
            }
        }
        /// <summary>
        /// Returns true for a non-empty array. Otherwise it shows the "select at least one" message
        /// and returns false, so callers need no message of their own.
        /// </summary>
        private bool IsThereSelected(WishProduct[] products)
        {
            if (products != null && products.Length > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(Lang.LeastSelectedItem);
            return false;
        }

        /// <summary>
        /// Asks for target shops first, and returns without importing if that dialog is not
        /// confirmed. The conversion then runs as a queued task through AliToWish, which receives
        /// openCommonAttriSet.
        /// </summary>
        public void ImportProductData(ICrossPlatform[] datas, EventHandler<RoutedEventArgs> openCommonAttriSet)
        {
            WishShop[] shops = null;
            var selectShop = new SelectShop("勾选店铺自动生成对应店铺的产品,反之则保存产品不保存店铺!");
            if (selectShop.ShowDialog() == true)
            {
                shops = selectShop.Shops;
            }
            else
            {
                return;
            }
            var dataConverter = new AliToWish(openCommonAttriSet);
            TaskEngine.AddTask(new GTATask(Lang.ShopInteraction, new Action<ICrossPlatform[], WishShop[], GTATask>(dataConverter.ImportProduct), true, true, datas, shops));
        }

        /// <summary>
        /// 批量保存为产品.
        /// </summary>
        /// <param name="products"></param>
        /// <param name="shops"></param>
        public void BatchSaveAs(WishProduct[] products, WishShop[] shops)
        {

            try
            {
                this.ProBLL.IsWaiting = true;
                IList<WishProduct> collection = new List<WishProduct>();
                foreach (WishProduct product in products)
                {
                    if (shops != null && shops.Any())//所选店铺.
                    {
                        foreach (WishShop shop in shops)
                        {
                            product.Shop = shop;
                            WishProduct addedProduct = this.ClearProductID(product);
                            collection.Add(addedProduct);
                        }
                    }
                    else//没店铺.
                    {
                        product.Shop = null;
                        var addedProduct = this.ClearProductID(product);
                        collection.Add(addedProduct);
                    }
                }
                // Skips the BLL call when nothing was produced, such as for an empty products
                // array.
                if (collection != null && collection.Count() > 0)
                {
                    this.ProBLL.BatchSaveAs(collection.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.ProBLL.IsWaiting = false;
            }
        }

        /// <summary>
        /// Produces an unsaved copy: it clears the sequence id, counters, ProductID and each
        /// variant's VariantsID, and marks the copy New, so it counts as pending and not online.
        /// </summary>
        private WishProduct ClearProductID(WishProduct product)
        {
            var addedProduct = product.Copy();
            addedProduct.ProductSeqID = 0;
            addedProduct.NumSaves = 0;
            addedProduct.NumSold = 0;
            addedProduct.ProductID = null;
            foreach (WishProductVariants variant in addedProduct.Variants)
            {
                variant.VariantsID = null;
            }
            addedProduct.ProductLocaStatus = WSProductLocalStatus.New;
            return addedProduct;
        }

        public bool GetVerify()
        {
            // Delegates the check to VerifyHelper for the Drafts module and returns its result
            // unchanged.
            return VerifyHelper.Verify(Modules.Drafts, false, true);
        }

        /// <summary>
        /// Returns the associated shops whose ShopType is Wish, in their original order, or an
        /// empty array if there are none.
        /// </summary>
        public OnlineShop[] UploadPictures()
        {
            List<OnlineShop> res = new List<OnlineShop>();
            foreach (var item in AppContext.AssociatedShops)
            {
                if (item.ShopType == ShopType.Wish)
                {
                    res.Add(item);
                }
            }
            return res.ToArray();
        }

        public void ExportDatas(WishProduct[] products)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "*.zip";
            saveFileDialog.Filter = "Packet (*.zip)|*.zip|Packet (*.pkg)|*.pkg";
            if (saveFileDialog.ShowDialog() == true)
            {
                // Writes the given products to the chosen file together with the current shop,
                // using Export1.
                new WishProductsPacket().Export1(saveFileDialog.FileName, products, this._currentShop, 1);
            }
        }

        /// <summary>
        /// Both dialogs must be confirmed before the packet import is queued. Cancelling the shop
        /// selection aborts the import even though a file was chosen.
        /// </summary>
        public void ImportData()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "*.pkg;*.zip";
            openFileDialog.Filter = "Packet (*.pkg;*.zip;*.csv;*.xls;*.xlsx)|*.pkg;*.zip;*.csv;*.xls;*.xlsx|Packet (*.pkg)|*.pkg|Packet (*.zip)|*.zip|Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == true)
            {
                WishShop[] shops = null;
                SelectShop selectShop = new SelectShop("勾选店铺自动生成对应店铺的产品,反之则保存产品不保存店铺!");
                if (selectShop.ShowDialog() == true)
                {
                    shops = selectShop.Shops;
                    var packet = new WishProductsPacket();
                    TaskEngine.AddTask(new GTATask("产品数据包导入", new Action<string, OnlineShop, WishShop[], GTATask>(packet.Import), true, true, openFileDialog.FileName, this._currentShop, shops));

                }
            }
        }

        /// <summary>
        /// Queues image downloading only after a non-empty selection and a confirmation.
        /// </summary>
        public void BatchDownloadImages(WishProduct[] products)
        {
            if (IsThereSelected(products) && MessageBoxHelper.Confirm("确定将选中产品的网络图片下载到本地（如果配置了自动加水印，下载的图片将会加水印）？"))
            {
                TaskEngine.AddTask(new GTATask("下载产品网络图片", new Action<WishProduct[], GTATask>(this.batchDownloadImages), true, true, products));
            }
        }

        /// <summary>
        /// Runs inside the task. CheckIsPause is called before each product, so a paused task stops
        /// between products. With three products, the messages run 1/3, 2/3 and 3/3, followed by a
        /// completion message with the count of 3.
        /// </summary>
        private void batchDownloadImages(WishProduct[] datas, GTATask task)
        {
            for (int i = 0; i < datas.Length; i++)
            {
                task.CheckIsPause();
                task.Message = string.Format("正在下载第 {0}/{1} 个产品的网络图片…", i + 1, datas.Length);
                ProBLL.GetOneProduct(datas[i], true);
            }
            task.Message = string.Format("已经下载完成 {0} 个产品的网络图片", datas.Length);
        }
    }

    /// <summary>
    /// One node of the filter tree. A node filters by local status, by shop, or neither, and it
    /// carries a bindable Count and IsSelected.
    /// </summary>
    public class ProductSearchItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A null, empty or whitespace title is rejected with ArgumentNullException. The lists and
        /// the children are optional.
        /// </summary>
        public ProductSearchItem(string title, WSProductLocalStatus[] localStatusList = null, WishShop[] shopList = null, ProductSearchItem[] childNodes = null)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                throw new System.ArgumentNullException("title");
            }

            this.Title = title;
            this.LocalStatusList = localStatusList;
            this.ShopList = shopList;
            this.ChildNodes = childNodes;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public string Title { get; private set; }

        public WSProductLocalStatus[] LocalStatusList { get; private set; }

        public WishShop[] ShopList { get; private set; }

        public ProductSearchItem[] ChildNodes { get; private set; }


        private int _count;
        /// <summary>
        /// Set by ProductManageViewModel.ReCount. PropertyChanged is raised only when the value
        /// actually differs.
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (_count != value)
                {
                    this._count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Builds a new tree with three roots: collected products with the collection box; pending
        /// products, with an "all" node over five statuses and one leaf per status; and online
        /// products, with an "all shops" node over SPDatas and one leaf per enabled shop. The shops
        /// come from a ShopBLL for the associated shop whose ShopId matches
        /// AppContext.WishLocalParentId.
        /// </summary>
        public static ProductSearchItem[] CreateNodeList()
        {
            List<ProductSearchItem> children = new List<ProductSearchItem>();

            ShopBLL SBLL = ShopBLL.CreateInstance(AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == AppContext.WishLocalParentId));


            foreach (WishShop shop in SBLL.EnableShop)
            {
                children.Add(new ProductSearchItem(shop.ShopName, null, new WishShop[] { shop }, null));
            }

            return new ProductSearchItem[] { new ProductSearchItem("采集产品", null, null, new ProductSearchItem[] { new ProductSearchItem("采集箱", null, null, null) }),
                new ProductSearchItem("待发布产品", null, null,
                new ProductSearchItem[]{
                    new ProductSearchItem("全部", new WSProductLocalStatus[]{ WSProductLocalStatus.New,WSProductLocalStatus.Modified,WSProductLocalStatus.Draft,WSProductLocalStatus.PartialSuccess, WSProductLocalStatus.Failed },null, new ProductSearchItem[]{
                        new ProductSearchItem("新增", new WSProductLocalStatus[]{ WSProductLocalStatus.New }),
                        new ProductSearchItem("修改过", new WSProductLocalStatus[]{WSProductLocalStatus.Modified}),
                        new ProductSearchItem("部分成功", new WSProductLocalStatus[]{WSProductLocalStatus.PartialSuccess }),
                        new ProductSearchItem("发布失败", new WSProductLocalStatus[]{WSProductLocalStatus.Failed}),
                        new ProductSearchItem("草稿", new WSProductLocalStatus[]{WSProductLocalStatus.Draft}) })
                    }),
                new ProductSearchItem("线上产品", null, null,new ProductSearchItem[]{
                    new ProductSearchItem("所有店铺", null, SBLL.SPDatas.ToArray(), children.ToArray()
                    ) })
            };
        }

        /// <summary>
        /// A shop node matches only online products (a shop and a non-blank ProductID) whose
        /// ShopSeqID is in its list. A status node matches by ProductLocaStatus. Both also require
        /// a keyword match, and a node with neither list matches nothing.
        /// </summary>
        public bool Filter(WishProduct product, string keyWrod, ProductSearchItem[] searchItems)
        {
            if (this.ShopList != null)
            {
                if (product.Shop != null && !string.IsNullOrWhiteSpace(product?.ProductID))
                {
                    return this.ShopList.Contains(p => p.ShopSeqID == product.Shop.ShopSeqID) && this.KeyWrodSearch(product, keyWrod);
                }
            }
            else if (this.LocalStatusList != null)
            {
                return this.LocalStatusList.Contains(product.ProductLocaStatus) && this.KeyWrodSearch(product, keyWrod);
            }
            return false;
        }

        /// <summary>
        /// A blank keyword matches every product. Otherwise it matches on exact ProductSeqID text,
        /// or a case-insensitive substring of Name, ParentSku or any variant SKU. When ProductID is
        /// set, an exact ProductID match also counts. For example, "abc" matches the name "ABCD".
        /// </summary>
        public bool KeyWrodSearch(WishProduct product, string keyWrod)
        {
            if (!string.IsNullOrWhiteSpace(keyWrod))
            {
                if (product.ProductID != null)
                {
                    return product.ProductID.Equals(keyWrod) || (product.ProductSeqID.ToString().Equals(keyWrod)) || product.Name.IndexOf(keyWrod, StringComparison.CurrentCultureIgnoreCase) > -1
                    || (product.ParentSku?.IndexOf(keyWrod, StringComparison.CurrentCultureIgnoreCase) > -1) || product.Variants?.Contains(v => v.SKU != null && v.SKU.IndexOf(keyWrod, StringComparison.CurrentCultureIgnoreCase) > -1) == true;
                }
                else
                {
                    return ((product.ProductSeqID.ToString().Equals(keyWrod)) || product.Name.IndexOf(keyWrod, StringComparison.CurrentCultureIgnoreCase) > -1
                    || (product.ParentSku?.IndexOf(keyWrod, StringComparison.CurrentCultureIgnoreCase) > -1) || product.Variants?.Contains(v => v.SKU != null && v.SKU.IndexOf(keyWrod, StringComparison.CurrentCultureIgnoreCase) > -1) == true);
                }
            }
            return true;
        }
    }
}
