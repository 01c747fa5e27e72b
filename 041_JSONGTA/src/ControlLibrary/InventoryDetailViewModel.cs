/*
 * Holds the state behind the outbound detail window. It resolves a product from the SKU, fetches
 * one page of that product's package detail rows, and exposes them through properties that raise
 * PropertyChanged for binding. LoadData raises the wait flag and hands GetPackageDetailData to
 * ThreadProxy. DefaultCallBack then clears the wait state and copies back the returned rows, page
 * count and page index. Setting PageIndex to a new nonzero value starts another load. PageCount
 * writes every new value to a text file under the settings folder, and the constructor reads that
 * file back with a default of 20.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.IO;

namespace JSON.GTA.ControlLibrary
{
    public class InventoryDetailViewModel : INotifyPropertyChanged
    {
        #region Property
        /// <summary>
        /// The field target applies NonSerialized to the event's backing field, so attached
        /// handlers are left out if the object is serialized.
        /// </summary>
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 当发生PropertyChanged事件时执行
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 出库业务逻辑对象
        /// </summary>
        public InventoryBLL InverntoryBll { get { return InventoryBLL.EnsureInstance(); } }
        /// <summary>
        /// The current page starts at 1. DefaultCallBack writes this field directly, so a page
        /// index taken from a result does not pass through the PageIndex setter and start another
        /// load.
        /// </summary>
        int _pageIndex = 1;
        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="skuCode"></param>
        public InventoryDetailViewModel(string skuCode)
        {
            // Because _pageCount starts at 0, a stored value other than 0, or the default 20,
            // counts as a change here and is written straight back to the file.
            this.PageCount = ReadPageSizeConfig();
            this.SkuCode = skuCode;

            this.LoadData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // The wait state is raised first, and only DefaultCallBack lowers it, including when
            // the fetch fails.
            this.IsWaiting = true;
            this.WaitMessage = "正在加载数据,请稍后...";
            ThreadProxy.Execute<ListResult<PackageDetail>>(GetPackageDetailData, DefaultCallBack);
        }
        bool _isWaiting = false;
        /// <summary>
        /// 是否在等待中
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Each setter in this class assigns and notifies only when the value actually
                // changes, so repeating an assignment raises no event.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }
        string _waitMessage;
        /// <summary>
        /// 等待时显示的信息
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


        /// <summary>
        /// A load replaces this collection as a whole, while a deletion removes a single row from
        /// it.
        /// </summary>
        ObservableCollection<PackageDetail> _packageDetailDatas;
        /// <summary>
        /// 发货明细数据
        /// </summary>
        public ObservableCollection<PackageDetail> PackageDetailDatas
        {
            get { return _packageDetailDatas; }
            set
            {
                if (_packageDetailDatas != value)
                {
                    _packageDetailDatas = value;
                    OnPropertyChanged("PackageDetailDatas");
                }
            }
        }
        string _skuCode;
        /// <summary>
        /// SKU
        /// </summary>
        public string SkuCode
        {
            get { return _skuCode; }
            set
            {
                if (_skuCode != value)
                {
                    _skuCode = value;
                    OnPropertyChanged("SkuCode");
                }
            }
        }
        Product _product;
        /// <summary>
        /// 出库产品
        /// </summary>
        public Product Product
        {
            get { return _product; }
            set
            {
                if (_product != value)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        /// <summary>
        /// 获取发货明细
        /// </summary>
        /// <returns></returns>
        private ListResult<PackageDetail> GetPackageDetailData()
        {
            // Product is reassigned on every load and raises PropertyChanged whenever the new
            // object differs.
            Product = InverntoryBll.GetProductBySkuCode(SkuCode);
            if (Product == null)
            {
                // A null lookup yields a placeholder that holds the SKU with zero declared value,
                // unit cost and quantity, so Product is never null after a load.
                Product = new Product() { Sku = SkuCode, DeclaredValue = 0M, UnitCost = 0M, Quantity = 0 };
            }
            // Only the page at PageIndex is fetched for the product's Id.
            ListResult<PackageDetail> data = InverntoryBll.GetPackageProductList(Product.Id, PageIndex);
            // The associated shops are copied to an array once per load and then searched for each
            // row.
            var shops = AppContext.AssociatedShops.ToArray();
            foreach (PackageDetail item in data.Items)
            {
                // Rows with no shop id, or with an id that matches no associated shop, keep the
                // EShopName they were returned with.
                if (item.EShopId != null)
                {
                    var shop = shops.FirstOrDefault(p => p.ShopId == item.EShopId);
                    if (shop != null)
                    {
                        item.EShopName = shop.Nickname;
                    }
                }
            }
            return data;
        }
        /// <summary>
        /// 默认异步回调
        /// </summary>
        /// <param name="result"></param>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The cast matches the result type that LoadData passes to ThreadProxy, and within
                // this class only LoadData uses this callback.
                var listResult = (ListResult<PackageDetail>)result.Result;
                if (listResult != null)
                {
                    // For example, a result with 3 items, PageCount 5 and PageIndex 2 produces a
                    // new 3-row collection and a PageCount of 5, which is also saved to the file.
                    // The page field becomes 2 without a second load.
                    PackageDetailDatas = new ObservableCollection<PackageDetail>(listResult.Items);
                    this.PageCount = listResult.PageCount;
                    _pageIndex = listResult.PageIndex;
                }
            }
        }
        /// <summary>
        /// 删除出库记录
        /// </summary>
        /// <param name="packageDetail"></param>
        public void DeletePackageDetail(PackageDetail packageDetail)
        {
            // The call passes both the package id and the detail id. The row leaves the bound
            // collection only when the business call returns true, and each outcome shows a
            // message.
            if (InverntoryBll.DeletePackageDetail(packageDetail.PackageId, packageDetail.Id))
            {
                PackageDetailDatas.RemoveForThread(packageDetail);
                MessageBoxHelper.ShowMessage("删除成功");
            }
            else
            {
                MessageBoxHelper.ShowMessage("删除失败");
            }
        }
        /// <summary>
        /// 当前页面
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged("PageIndex");
                    // Zero is stored and notified but starts no load. Any other new value, such as
                    // a change from 1 to 2, starts LoadData for page 2 at once.
                    if (value != 0)
                        this.LoadData();
                }
            }
        }
        int _pageCount;
        /// <summary>
        /// 页码大小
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
                    // Every change is written to disk, including the page count copied from a load
                    // result.
                    SavePageSizeConfig(value);
                }
            }
        }

        #region 页大小
        public int ReadPageSizeConfig()
        {
            string path = GetPageSizeFilePath();
            int pagesize;
            // A missing file, or file text that does not parse as an integer, falls back to 20.
            if (File.Exists(path) && int.TryParse(File.ReadAllText(path), out pagesize))
            {
                return pagesize;
            }
            return 20;
        }
        public void SavePageSizeConfig(int pageSize)
        {
            string path = GetPageSizeFilePath();
            // The file's whole content is replaced with the number written as decimal text.
            File.WriteAllText(path, pageSize.ToString());
        }
        private string GetPageSizeFilePath()
        {
            return Path.Combine(AppUtility.SettingsPath, "InventoryDetailPageSizeConfig.txt");
        }
        #endregion
    }
}
