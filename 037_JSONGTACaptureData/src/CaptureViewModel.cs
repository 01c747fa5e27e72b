/*
 * View model for the local capture box. It keeps a filtered product list, captures URLs into the
 * box, re-captures, deletes and edits stored products, and sends selected ones to the import
 * delegate supplied by the caller. Every change ends in Refresh, which rebuilds Products from
 * CaptureBLL using the selected platform and search words. Capture and Import call Refresh through
 * the UI dispatcher because they may run off the UI thread. Update, Import and Delete read the
 * selection from _captureBLL.SelectProduct, which must be filled beforehand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 本地采集箱（ShowProductList）：采集网址存入采集箱，按平台和标题、编号查找，修改、重新采集、删除，
    /// 把选中的商品导入店铺
    /// </summary>
    public class CaptureViewModel : ProcessViewModelBase
    {
        /// <summary>
        /// Created with new rather than CreateInstance, so it has no current shop; imports here
        /// pass the shop to the DAL explicitly.
        /// </summary>
        public readonly CaptureBLL _captureBLL = new CaptureBLL();

        public CaptureViewModel(OnlineShop currentShop, CaptureDelegate.ImportProduct importDelegate)
        {
            CurrentShop = currentShop;
            ImportDelegate = importDelegate;
            // Fills Products before the window binds to it, using the initial filter values.
            Refresh();
        }

        public OnlineShop CurrentShop { get; private set; }

        public CaptureDelegate.ImportProduct ImportDelegate { get; private set; }

        private ObservableCollection<ListProducts> _products;
        public ObservableCollection<ListProducts> Products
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
        /// 可选的来源平台，None 为全部
        /// </summary>
        public PlatFormType[] Platforms
        {
            // Every value of the enum in GetValues order, including None, which Refresh treats as
            // all platforms.
            get { return (PlatFormType[])System.Enum.GetValues(typeof(PlatFormType)); }
        }

        private PlatFormType _selectPlatform;
        public PlatFormType SelectPlatform
        {
            get { return _selectPlatform; }
            set
            {
                if (_selectPlatform != value)
                {
                    _selectPlatform = value;
                    OnPropertyChanged("SelectPlatform");
                }
            }
        }

        private string _searchWords;
        /// <summary>
        /// 查找的标题或本地编号（逗号分隔）；改变即重新查找
        /// </summary>
        public string SearchWords
        {
            get { return _searchWords; }
            set
            {
                if (_searchWords != value)
                {
                    _searchWords = value;
                    OnPropertyChanged("SearchWords");
                    // Setting the same text again runs no query; a changed value reloads at once,
                    // on the thread that set it.
                    Refresh();
                }
            }
        }

        private CaptureProduct _editProduct;
        /// <summary>
        /// 修改基本信息的商品
        /// </summary>
        public CaptureProduct EditProduct
        {
            get { return _editProduct; }
            set
            {
                if (_editProduct != value)
                {
                    _editProduct = value;
                    OnPropertyChanged("EditProduct");
                }
            }
        }

        public void Refresh()
        {
            // The platform is passed as its numeric value in text form, so a member with value 3
            // becomes "3". None becomes null, so with empty search words the unfiltered load is
            // used.
            string platform = SelectPlatform == PlatFormType.None ? null : ((int)SelectPlatform).ToString();
            Products = _captureBLL.GetProducts(platform, SearchWords, CurrentShop);
        }

        /// <summary>
        /// 选择的平台改变
        /// </summary>
        public void ChangeComboBoxChoose()
        {
            Refresh();
        }

        /// <summary>
        /// 采集每行的网址存入采集箱，返回结果说明
        /// </summary>
        public string Capture(string text)
        {
            // Splits on CR and LF separately, and RemoveEmptyEntries drops the gap inside a CRLF
            // pair; lines of only spaces are dropped after trimming below.
            string[] urls = (text ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int success = 0;
            List<string> errors = new List<string>();
            foreach (string url in urls.Select(u => u.Trim()).Where(u => u.Length > 0))
            {
                try
                {
                    // Adds the number of products stored for this URL, which can be more than one
                    // for a list page.
                    success += _captureBLL.Capture(url);
                }
                catch (Exception ex)
                {
                    // A failing URL is recorded with its message and the loop moves on to the next
                    // one.
                    errors.Add(url + "：" + ex.Message);
                }
            }
            // Capture runs on a worker thread from the windows, so the reload is sent to the UI
            // thread, and this call waits for it.
            Application.Current.Dispatcher.Invoke(new Action(Refresh));
            string message = string.Format("采集成功 {0} 个商品", success);
            if (errors.Count > 0)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine, errors);
            }
            return message;
        }

        /// <summary>
        /// 重新采集选中的商品
        /// </summary>
        public void Update()
        {
            // The selection is copied on the calling thread before the background work starts.
            List<ListProducts> products = _captureBLL.SelectProduct.ToList();
            IsWaiting = true;
            WaitMessage = "正在重新采集……";
            // Joins the selected products' stored URLs into lines and feeds them to Capture, so
            // the message reports products stored and per-URL errors.
            ThreadProxy.Execute(() => Capture(string.Join(Environment.NewLine, products.Select(p => p.CaptureUrl))), result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                MessageBoxHelper.ShowMessage(result.HasError ? result.Error.Message : result.Result as string);
            });
        }

        /// <summary>
        /// 把选中的商品导入店铺，导入成功的记下导入的店铺
        /// </summary>
        public void Import(OnlineShop shop)
        {
            // Rows that the DAL cannot map to a stored product come back null and are dropped.
            List<CaptureProduct> products = _captureBLL.DAL.GetCaptureProductEntityByListProduct(_captureBLL.SelectProduct.ToList()).Where(p => p != null).ToList();
            // Only an explicit true from the delegate counts as success; false or null writes no
            // import record. Passing false offers the products for confirmation instead of
            // importing them directly.
            if (ImportDelegate(products.ToArray(), false, shop, DetailTemplatesCallBack) == true)
            {
                foreach (CaptureProduct product in products)
                {
                    // Each product in this batch is recorded against the chosen shop, which the
                    // list then shows as imported.
                    _captureBLL.DAL.AddProductToAliShop(product, shop);
                }
                Application.Current.Dispatcher.Invoke(new Action(Refresh));
            }
        }

        /// <summary>
        /// 确认后删除选中的商品
        /// </summary>
        public void Delete(Window owner)
        {
            if (!MessageBoxHelper.Confirm("确定删除选中的商品吗？", owner))
            {
                return;
            }
            // The DAL returns the rows it could not delete; the list reloads either way before the
            // failure count is shown.
            List<ListProducts> failed = _captureBLL.DAL.DeleteProduct(_captureBLL.SelectProduct.ToList());
            Refresh();
            if (failed.Count > 0)
            {
                MessageBoxHelper.ShowMessage(string.Format("{0} 个商品删除失败", failed.Count));
            }
        }

        /// <summary>
        /// 打开商品基本信息的修改窗口
        /// </summary>
        public void UpdateBaseInfoWindows(int productLocalId)
        {
            // Set before the dialog opens, because the dialog takes this view model and edits this
            // product.
            EditProduct = _captureBLL.DAL.GetCaptureProductByProductLocalId(productLocalId);
            new UpdateBaseInfo(this).ShowDialog();
        }

        /// <summary>
        /// 保存修改的基本信息
        /// </summary>
        public void UpdateBaseInfo()
        {
            // Saves through the same DAL call used after capture, then reloads the list.
            _captureBLL.DAL.CaptureProductManipulateType(EditProduct);
            Refresh();
        }

        public void DetailTemplatesCallBack(bool isAdd, List<DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null)
        {
            new Templates(isAdd, listExistTemplates, template).ShowDialog();
        }
    }
}
