/*
 * Backs a product management screen for Wish shops: it keeps a two-branch search tree of status
 * and shop nodes with live product counts, and runs product operations through the product and
 * shop business objects. The constructor prepares the shop data and builds the tree while counting
 * is switched off. ProductInitialize must run next: it loads the products, subscribes to their
 * collection and switches counting on. After that, ReCount refills every node's Count whenever the
 * selection or the product collection changes. Long jobs such as full downloads, imports and image
 * downloads are queued on TaskEngine. Short jobs run inline and show a busy state through
 * IsWaiting.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Security;
using JSON.GTA.Tasks;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.DataConverter;
using Microsoft.Win32;
using JSON.GTA.API.Contract;
using VerifyHelper = JSON.GTA.BLL.VerifyHelper;

namespace JSON.GTA.Wish.ViewModels
{
    public class ProductManageViewModel : INotifyPropertyChanged
    {
        #region 构造 初始化

        /// <summary>
        /// Raised only when SelectedSearchItem changes to a different node; the selection made in
        /// the constructor runs before any handler can attach, so nobody hears it.
        /// </summary>
        public EventHandler SelectedSearchItemChanged;

        /// <summary>
        /// True from construction until ProductInitialize has loaded the products; while it is
        /// true, ReCount does nothing.
        /// </summary>
        bool _isInitialize;
        public OnlineShop _currentShop;

        public ProductManageViewModel(OnlineShop currentShop)
        {
            // Must be set before SelectedSearchItem is assigned below, so that the first selection
            // does not count products that are not loaded yet.
            _isInitialize = true;
            _currentShop = currentShop;
            ProBLL = ProductBLL.CreateInstances(currentShop);
            SBLL = ShopBLL.CreateInstance(currentShop);
            // Starts the shop initialization and blocks until it finishes, before the change
            // handler is attached and the search tree is built.
            SBLL.EndInitialize(SBLL.BeginInitialize());
            SBLL.OnEnableShopChange += new EventHandler(SBLL_OnEnableShopChange);
            SearchItems = ProductSearchItem.CreateNodeList();
            // Index 0 is the "所有产品" status root built by CreateNodeList.
            SelectedSearchItem = SearchItems[0];
        }

        public ProductBLL ProBLL { get; private set; }
        public ShopBLL SBLL { get; private set; }

        bool _isDownloading;
        /// <summary>
        /// Raises no PropertyChanged; it only stops DownloadProduct from queuing a second full
        /// download until task_TaskCompleted clears it.
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                }
            }
        }

        bool _isWaiting;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged, so
        /// bindings refresh at both the start and the end of each operation.
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                }
                OnPropertyChanged("IsWaiting");
            }
        }

        string _message;
        /// <summary>
        /// Like IsWaiting, this notifies on every assignment, even with an unchanged value.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                }
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Rebuilds the whole tree when the enabled shops change; the new nodes keep Count 0 until
        /// the next ReCount, which follows a selection change or a collection change.
        /// </summary>
        void SBLL_OnEnableShopChange(object sender, EventArgs e)
        {
            SearchItems = ProductSearchItem.CreateNodeList();
        }

        #endregion

        #region 视图显示

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        ProductSearchItem[] _searchItems;
        /// <summary>
        /// Compares by reference, so assigning a newly built array always notifies, even when its
        /// contents match.
        /// </summary>
        public ProductSearchItem[] SearchItems 
        {
            get { return _searchItems; }
            set 
            {
                if (_searchItems != value)
                {
                    _searchItems = value;
                    OnPropertyChanged("SearchItems");
                }
            }
        }
        
        ProductSearchItem _selectedSearchItem;
        /// <summary>
        /// On a real change, the order is: notify the binding, raise SelectedSearchItemChanged,
        /// then recount.
        /// </summary>
        public ProductSearchItem SelectedSearchItem 
        {
            get { return _selectedSearchItem; }
            set 
            {
                if (_selectedSearchItem != value)
                {
                    _selectedSearchItem = value;
                    OnPropertyChanged("SelectedSearchItem");
                    SelectedSearchItemChanged_Exec();
                    ReCount();
                }
            }
        }

        void SelectedSearchItemChanged_Exec()
        {
            if (this.SelectedSearchItemChanged != null)
            {
                SelectedSearchItemChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Counts in one pass over ProBLL.Datas and then writes the counts into the tree. In
        /// productForLocalStatus, each status cast to byte is an index, and slot 7 holds the total.
        /// Only products in an enabled shop or with no shop are counted. Example: enabled shops A
        /// and B, and three products: one in A with status Add, one with no shop, one in a disabled
        /// shop C. Slot 7 becomes 2, A becomes 1 and B stays 0, so "所有店铺" shows 1 while "所有产品"
        /// shows 2.
        /// </summary>
        void ReCount()
        {
            if (!_isInitialize)
            {
                int[] productForLocalStatus = new int[8];
                Dictionary<WishShop, int> productForShopID = new Dictionary<WishShop, int>();
                foreach (var shop in SBLL.EnableShop)
                {
                    // Every enabled shop starts at 0, so shops with no products still get a key; a
                    // duplicate shop in EnableShop would make Add throw.
                    productForShopID.Add(shop, 0);
                }

                foreach (var item in ProBLL.Datas)
                {
                    if (SBLL.EnableShop.Contains(item.Shop) || item.Shop == null)
                    {
                        productForLocalStatus[7]++;
                        // The same product is counted both in the total and in its own status
                        // slot.
                        productForLocalStatus[(byte)item.ProductLocaStatus]++;
                        if (item.Shop != null)
                        {
                            // Unassigned products count toward the status totals only, never
                            // toward a shop.
                            productForShopID[item.Shop]++;
                        }
                    }
                }

                foreach (var item in SearchItems)
                {
                    if (item.LocalStatusList != null)
                    {
                        // The status root shows the overall total in slot 7, not the sum of its
                        // children, so statuses without a child node are still included.
                        item.Count = productForLocalStatus[7];
                        foreach (var result in item.ChildNodes)
                        {
                            result.Count = productForLocalStatus[(byte)result.LocalStatusList[0]];
                        }
                    }
                    else if(item.ShopList != null)
                    {
                        // The shop root is the sum of the enabled shops, which leaves out products
                        // with no shop.
                        item.Count = productForShopID.Values.Sum();
                        foreach (var result in item.ChildNodes)
                        {
                            // Each shop child is looked up by its single shop; a child whose shop
                            // is not a key of productForShopID makes the indexer throw
                            // KeyNotFoundException.
                            result.Count = productForShopID[result.ShopList[0]];
                        }
                    }
                }
            }
        }
        #endregion

        #region method
        /// <summary>
        /// The order matters: load first, then attach the collection handler, so the bulk load does
        /// not trigger ReCount. Then clear the flag and count once. The finally block resets
        /// IsWaiting even when loading throws.
        /// </summary>
        public void ProductInitialize()
        {
            try
            {
                IsWaiting = true;
                ProBLL.GetAllProduct();
                ProBLL.Datas.CollectionChanged += Datas_CollectionChanged;
                _isInitialize = false;
                ReCount();
                ProBLL.GetImgShop();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Any add, remove or replace recounts the whole collection from scratch.
        /// </summary>
        void Datas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ReCount();
        }

        /// <summary>
        /// 添加下载指定产品任务
        /// </summary>
        public void DownloadProduct(WishShop[] shops, bool isConver, Nullable<DateTime> startTime)
        {
            // While a download is pending, further calls return silently.
            if (!IsDownloading)
            {
                string taskDesc = string.Format(Lang.SyncAllProducts, "");
                // The object array fills the first four parameters of ProBLL.DownloadProduct in
                // order; the trailing GTATask parameter is not part of the array.
                GTATask task = new GTATask(taskDesc, new Action<WishShop[], string, bool, DateTime?, GTATask>(ProBLL.DownloadProduct), true, true, new Object[] { shops, taskDesc, isConver, startTime });
                task.TaskCompleted += task_TaskCompleted;
                TaskEngine.AddTask(task);
                IsDownloading = true;
            }
        }

        /// <summary>
        /// Ignores e, so the flag clears after success, failure or cancellation alike.
        /// </summary>
        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsDownloading = false;
        }
        /// <summary>
        /// 选中产品的下载方法
        /// </summary>
        /// <param name="products">选中的产品</param>
        public void DownloadSelectProducts(WishProduct[] products)
        {
            try
            {
                IsWaiting = true;
                if (products != null && products.Length > 0)
                {
                    // Products with a blank ProductID are dropped; if every selected product lacks
                    // one, an empty array is still passed on.
                    ProBLL.GetSpecifiedProduct(products.Where(p => !string.IsNullOrWhiteSpace(p.ProductID)).ToArray());
                }
                else
                {
                    MessageBoxHelper.ShowMessage(WishLang.LeastSelectedItem);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 选中产品的删除方法
        /// </summary>
        /// <param name="products">选中的产品</param>
        public void DeleteSelectProducts(WishProduct[] products)
        {
            try
            {
                IsWaiting = true;
                // A null or empty selection shows a message and skips the confirmation.
                if (IsThereSelected(products))
                {
                    if (MessageBoxHelper.ConfirmYesNo(WishLang.SureDelete, null))
                    {
                        ProBLL.DeleteProduct(products.ToArray());
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Returns false for a null or empty array and tells the user to select at least one item.
        /// </summary>
        private bool IsThereSelected(WishProduct[] products)
        {
            if (products != null && products.Length > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(WishLang.LeastSelectedItem);
                return false;
            }
        }

        /// <summary>
        /// 导入产品数据包
        /// </summary>
        public void ImportProductData(ICrossPlatform[] datas, ONLINE_SHOP fromShop, EventHandler<RoutedEventArgs> openCommonAttriSet)
        {
            // Runs as a background task with no IsWaiting state; the AliToWish instance receives
            // openCommonAttriSet for its own use.
            IShopInteraction shopInteraction = new AliToWish(openCommonAttriSet);
            GTATask taskp = new GTATask(WishLang.ShopInteraction, new Action<ICrossPlatform[], ONLINE_SHOP, GTATask>(shopInteraction.ImportProduct), true, true, new object[] { datas, fromShop });
            TaskEngine.AddTask(taskp);
        }

        /// <summary>
        /// 批量上架或者批量下架
        /// </summary>
        public void BatchPublishedOrOffline(WishProduct[] products,bool isEnable)
        {
            try
            {
                IsWaiting = true;
                if (IsThereSelected(products))
                {
                    // Only products that already have a ProductID are switched, one call per
                    // product, each against that product's own shop.
                    foreach (var item in products.Where(p => !string.IsNullOrWhiteSpace(p.ProductID)).ToArray())
                    {
                        ProBLL.ProductEnableOrDisable(item, isEnable, item.Shop);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 批量另存为
        /// </summary>
        /// <param name="products">选中的产品</param>
        public void BatchSaveAs(WishProduct[] products)
        {
            try
            {
                IsWaiting = true;
                IList<WishProduct> tempProducts = new List<WishProduct>();
                // Each copy goes through ClearProductID, so every saved product is new and has no
                // shop.
                foreach (var item in products)
                {
                    WishProduct copyProduct = ClearProductID(item);
                    tempProducts.Add(copyProduct);
                }
                if (tempProducts != null && tempProducts.Count() > 0)
                {
                    ProBLL.BatchSaveAs(tempProducts.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 批量另存到所选店铺：每个产品、每个店铺一份新产品；没选店铺时存为不指定店铺的产品
        /// </summary>
        public void BatchSaveAs(WishProduct[] products, WishShop[] shops)
        {
            // With no shop chosen, this falls back to the one-argument overload, which saves
            // copies without a shop.
            if (shops == null || shops.Length == 0)
            {
                BatchSaveAs(products);
                return;
            }
            try
            {
                IsWaiting = true;
                // Builds one copy per product and shop pair: 2 products and 3 shops give 6 copies.
                // ClearProductID sets Shop to null, and the lambda then replaces it with the
                // target shop.
                var tempProducts = products.SelectMany(p => shops.Select(shop =>
                {
                    WishProduct copyProduct = ClearProductID(p);
                    copyProduct.Shop = shop;
                    return copyProduct;
                })).ToArray();
                if (tempProducts.Length > 0)
                {
                    ProBLL.BatchSaveAs(tempProducts);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 把选中产品的网络图片下载到本地（后台任务）
        /// </summary>
        public void BatchDownloadImages(WishProduct[] products)
        {
            // Asks for confirmation only after a non-empty selection; the prompt warns that
            // auto-watermarking may apply to the downloaded images.
            if (IsThereSelected(products) && MessageBoxHelper.Confirm("确定将选中产品的网络图片下载到本地（如果配置了自动加水印，下载的图片将会加水印）？"))
            {
                TaskEngine.AddTask(new GTATask("下载产品网络图片", new Action<WishProduct[], GTATask>(this.batchDownloadImages), true, true, products));
            }
        }

        /// <summary>
        /// Runs on the task engine. CheckIsPause is called before each product, so a pause takes
        /// effect between products. Progress is 1-based: for 3 products the message goes from "1/3"
        /// to "3/3".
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

        /// <summary>
        /// 清除产品中自己的ID
        /// </summary>
        /// <param name="Product">产品</param>
        /// <returns>清除后的产品</returns>
        WishProduct ClearProductID(WishProduct product)
        {
            // Works on the result of Copy, then clears the identity, the counters, the shop and
            // every variant ID. It marks the copy as Add, so after saving it counts under "新增".
            WishProduct temp = product.Copy();
            temp.ProductSeqID = 0;
            temp.NumSaves = 0;
            temp.NumSold = 0;
            temp.ProductID = null;
            temp.Shop = null;
            foreach (var item in temp.Variants)
            {
                item.VariantsID = null;
            }
            temp.ProductLocaStatus = WSProductLocalStatus.Add;
            return temp;
        }

        /// <summary>
        /// 模块授权验证
        /// </summary>
        /// <returns>True：验证通过；False：验证失败</returns>
        public bool GetVerify()
        {
            // Checks the Wish module ID through the BLL VerifyHelper, chosen by the alias at the
            // top of the file.
            return VerifyHelper.Verify(VerifyHelper.WishModuleId, false, true);
        }

        /// <summary>
        /// 上传图片到图片目录。
        /// </summary>
        public OnlineShop[] UploadPictures()
        {
            // Does not upload anything itself: it returns the associated shops whose type is Ali,
            // in their original order, or an empty array when there are none.
            List<OnlineShop> temp = new List<OnlineShop>();
            foreach (var item in AppContext.AssociatedShops)
            {
                if (item.ShopType == ShopType.Ali)
                {
                    temp.Add(item);
                }
            }
            return temp.ToArray();
        }

        /// <summary>
        /// 产品批量导出
        /// </summary>
        public void ExportDatas(WishProduct[] products)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "*.zip";
            dialog.Filter = "Packet (*.zip)|*.zip|Packet (*.pkg)|*.pkg";
            // ShowDialog returns true only when the user confirms, so cancelling exports nothing.
            if (dialog.ShowDialog() == true)// show openFilePicker
            {
                WishProductsPacket packet = new WishProductsPacket();
                packet.Export1(dialog.FileName, products, _currentShop);
            }
        }

        /// <summary>
        /// 产品数据导入
        /// </summary>
        public void ImportData()
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.DefaultExt = "*.pkg;*.zip;*.csv;*.xls;*.xlsx";
            openfile.Filter = "Packet (*.pkg;*.zip)|*.pkg;*.zip|Packet (*.pkg)|*.pkg|Packet (*.zip)|*.zip|Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
            // Only one file is imported per run.
            openfile.Multiselect = false;
            if (openfile.ShowDialog() == true)
            {
                WishProductsPacket packet = new WishProductsPacket();
                // The third argument is null, so packet.Import receives no WishShop array.
                GTATask task = new GTATask("产品数据包导入", new Action<String, OnlineShop, WishShop[], GTATask>(packet.Import), true, true, new Object[] { openfile.FileName, _currentShop, null });
                TaskEngine.AddTask(task);
            }
        }
        #endregion
    }
    public class ProductSearchItem : INotifyPropertyChanged
    {
        /// <summary>
        /// A blank or null title throws ArgumentNullException. A node gets its meaning from
        /// whichever list is non-null: LocalStatusList for status nodes, ShopList for shop nodes.
        /// </summary>
        public ProductSearchItem(string title, WSProductLocalStatus[] localStatusList = null, WishShop[] shopList = null, ProductSearchItem[] childNodes = null)
        {
            if (string.IsNullOrWhiteSpace(title)) throw new ArgumentNullException("title");

            this.Title = title;
            this.LocalStatusList = localStatusList;
            this.ShopList = shopList;
            this.ChildNodes = childNodes;
        }

        #region propertys

        #region notifyPropertyChange

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public string Title { get; private set; }
        public WSProductLocalStatus[] LocalStatusList { get; private set; }
        public WishShop[] ShopList { get; private set; }

        int _count;
        /// <summary>
        /// ReCount writes this property; it notifies only when the value actually changes.
        /// </summary>
        public int Count 
        {
            get { return _count; }
            set 
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        public ProductSearchItem[] ChildNodes { get; private set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set 
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns two roots. The status root lists six statuses, including Both, but has children
        /// for only five of them. The shop root's ShopList comes from sBLL.SPDatas, while its
        /// children are built one per enabled shop, in the order of EnableShop.
        /// </summary>
        public static ProductSearchItem[] CreateNodeList()
        {
            List<ProductSearchItem> shops = new List<ProductSearchItem>();
            ShopBLL sBLL = ShopBLL.CreateInstance(AppContext.CurrentShop);
            foreach (var item in sBLL.EnableShop)
            {

                shops.Add(new ProductSearchItem(item.ShopName, null, new WishShop[] { item }));
            }

            return new ProductSearchItem[] 
            {
                new ProductSearchItem("所有产品",new WSProductLocalStatus[]{WSProductLocalStatus.Add,
                WSProductLocalStatus.Normal,WSProductLocalStatus.Draft,WSProductLocalStatus.ImplantUpload,
                WSProductLocalStatus.UploadFailed,WSProductLocalStatus.Both},null,
                new ProductSearchItem[]
                {
                    new ProductSearchItem("新增",new WSProductLocalStatus[]{ WSProductLocalStatus.Add}),
                    new ProductSearchItem("修改过",new WSProductLocalStatus[]{ WSProductLocalStatus.Normal}),
                    new ProductSearchItem("部分成功",new WSProductLocalStatus[]{ WSProductLocalStatus.ImplantUpload}),
                    new ProductSearchItem("发布失败",new WSProductLocalStatus[]{ WSProductLocalStatus.UploadFailed}),
                    new ProductSearchItem("草稿",new WSProductLocalStatus[]{ WSProductLocalStatus.Draft})
                }),
                new ProductSearchItem("所有店铺",null,sBLL.SPDatas.ToArray(),
                    shops.ToArray())
            };
        }

        #region Filter

        /// <summary>
        /// Shop nodes match products whose shop has a listed ShopSeqID; a product with no shop
        /// falls through to false. Status nodes match by ProductLocaStatus. A node with neither
        /// list matches nothing. In each matching case, the keyword test must also pass.
        /// </summary>
        public bool Filter(WishProduct product, String keyWrod, ProductSearchItem[] searchItems)
        {
            if (ShopList != null)
            {
                if (product.Shop != null)
                    return ShopList.Contains(p => p.ShopSeqID == product.Shop.ShopSeqID) &&
                        KeyWrodSearch(product, keyWrod);
            }
            else if (LocalStatusList != null)
            {
                return LocalStatusList.Contains(product.ProductLocaStatus) &&
                    KeyWrodSearch(product, keyWrod);
            }
            return false;
        }

        /// <summary>
        /// A blank keyword, or a product without a ProductID, always passes. Otherwise any one hit
        /// is enough: an exact ProductID, the ProductSeqID as text, a substring of Name, an exact
        /// ParentSku, or an exact variant SKU. Example: the keyword "123" matches a product whose
        /// ProductSeqID is 123.
        /// </summary>
        public bool KeyWrodSearch(WishProduct product, string keyWrod)
        {
            if (!string.IsNullOrWhiteSpace(keyWrod) && product.ProductID != null)
            {
                if (!product.ProductID.Equals(keyWrod) && !product.ProductSeqID.ToString().Equals(keyWrod) &&
                      product.Name.IndexOf(keyWrod) <= -1 && !product.ParentSku.Equals(keyWrod) &&
                      !product.Variants.Contains(v => v.SKU != null && v.SKU.Equals(keyWrod)))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
