/*
 * Gathers customs-declaration rows for a batch of Wish invoices or products and lets the user
 * edit, import, export and save them. Either constructor reads the current shop, creates a
 * ProductDeclareBLL and, for a non-empty array, runs the matching load method on a ThreadProxy
 * worker with CallBack as completion. The load method writes its rows into
 * productDeclareBLL.DeclareList, the shared state that the later actions work on. ImportData,
 * ExportData and SaveData follow one pattern: they set IsWaiting and WaitMessage, hand a BLL
 * method to ThreadProxy, and let the paired callback clear the wait state and report success or
 * the error message.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using Microsoft.Win32;
using NPOI.HSSF.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for IsWaiting, WaitMessage and SelectCustomList, so a bound view can
    /// show a busy indicator while worker threads run.
    /// </summary>
    public class BatchDeclareViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The shop is captured once at construction, and every declaration lookup in the load
        /// methods uses it rather than rereading AppContext.CurrentShop.
        /// </summary>
        private JSON.GTA.Entity.OnlineShop _currentShop;
        /// <summary>
        /// Set only by the invoice constructor. It stays null when the product constructor was used
        /// or the invoice array was empty.
        /// </summary>
        private WishInvoice[] _orders;

        private bool _isWaiting;

        /// <summary>
        /// Holds DeclareList, which is filled by the load methods and used by import, export and
        /// save. The setter is private, so only the constructors assign the instance.
        /// </summary>
        public ProductDeclareBLL productDeclareBLL { get; private set; }
        private string _waitMessage;

        /// <summary>
        /// Backing field for SelectCustomList. It changes only through the property setter, which
        /// also raises the notification.
        /// </summary>
        private ObservableCollection<ProductDeclare> _selectCustomList;
        public BatchDeclareViewModel(WishInvoice[] data)
        {
            _currentShop = AppContext.CurrentShop;
            productDeclareBLL = ProductDeclareBLL.CreateInstances(_currentShop);
            // An empty array skips the background load entirely, so IsWaiting stays false and this
            // class never assigns DeclareList.
            if (data.Count() > 0)
            {
                _orders = data;
                IsWaiting = true;
                WaitMessage = "加载...";
                // The load runs off the UI thread. CallBack later turns the wait state off and
                // shows any exception message.
                ThreadProxy.Execute(new Action<WishInvoice[]>(this.LoadOrderProductCustomInfo), data, new Action<ThreadProxyCallbackResult>(this.CallBack));
            }
        }

        /// <summary>
        /// Unlike the invoice constructor, this one does not keep the array, so _orders stays null
        /// for product batches.
        /// </summary>
        public BatchDeclareViewModel(WishProduct[] data)
        {
            _currentShop = AppContext.CurrentShop;
            productDeclareBLL = ProductDeclareBLL.CreateInstances(_currentShop);
            if (data.Count() > 0)
            {
                IsWaiting = true;
                WaitMessage = "加载...";
                ThreadProxy.Execute(new Action<WishProduct[]>(this.LoadProductCustomInfo), data, new Action<ThreadProxyCallbackResult>(this.CallBack));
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
                // Only a real change raises PropertyChanged, so the repeated assignments made by
                // the callbacks do not refresh bindings needlessly.
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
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

        #region 申报信息

        public ObservableCollection<ProductDeclare> SelectCustomList
        {
            get
            {
                return _selectCustomList;
            }
            set
            {
                if (_selectCustomList != value)
                {
                    _selectCustomList = value;
                    OnPropertyChanged("SelectCustomList");
                }
            }
        }


        #endregion

        /// <summary>
        /// Builds one declaration row per distinct SKU across all order lines of all invoices, and
        /// the first occurrence wins. For each new SKU it copies the name and image from the order
        /// and builds a product page address from ProductID. If OrderBLL has a stored declaration
        /// for the shop and SKU, it copies the cost and remark, and takes price, trade names and
        /// weight from the stored record when they are set, otherwise from the order. Example: a
        /// stored DeclarePrice of 0 with an order Price of 5.5 gives DeclarePrice 5.5.
        /// </summary>
        public void LoadOrderProductCustomInfo(WishInvoice[] data)
        {
            var skuList = new List<string>();
            foreach (var item in data)
            {
                foreach (var ord in item.OrderList)
                {
                    if (!skuList.Contains(ord.SKU))
                    {
                        skuList.Add(ord.SKU);
                    }
                }
            }
            var custom = new List<ProductDeclare>();
            foreach (var v in data)
            {
                foreach (WishOrder order in v.OrderList)
                {
                    // This is a linear search over the rows made so far, so later lines with the
                    // same SKU, in any invoice, add nothing.
                    var customItem = custom.FirstOrDefault(p => p.SKU == order.SKU);
                    if (customItem == null)
                    {
                        var itemCustom = new ProductDeclare();
                        itemCustom.SKU = order.SKU;
                        itemCustom.Name = order.ProductName;
                        itemCustom.MainImage = order.ProductImageUrl;
                        itemCustom.ProductUri = string.Format("https://wish.com/c/{0}", order.ProductID);
                        // A null result leaves every Declare field at its default, so the row
                        // carries only SKU, name, image and address.
                        var productDeclare = JSON.GTA.Wish.BLL.OrderBLL.GetDeclareBySku(_currentShop, order.SKU);
                        if (productDeclare != null)
                        {
                            itemCustom.DeclareCost = productDeclare.DeclareCost;
                            // A positive stored price wins. A null, zero or negative stored price
                            // falls back to the order's price.
                            if (productDeclare.DeclarePrice != null && productDeclare.DeclarePrice > 0)
                            {
                                itemCustom.DeclarePrice = productDeclare.DeclarePrice;
                            }
                            else
                            {
                                itemCustom.DeclarePrice = order.Price;
                            }
                            itemCustom.DeclareRemark = productDeclare.DeclareRemark;
                            // A stored name that is whitespace only counts as missing and falls
                            // back to the order's trade name. The Chinese name below is handled
                            // the same way.
                            if (!string.IsNullOrWhiteSpace(productDeclare.DeclareTradeName))
                            {
                                itemCustom.DeclareTradeName = productDeclare.DeclareTradeName;
                            }
                            else
                            {
                                itemCustom.DeclareTradeName = order.DeclareTradeName;
                            }
                            if (!string.IsNullOrWhiteSpace(productDeclare.DeclareTradeNameCN))
                            {
                                itemCustom.DeclareTradeNameCN = productDeclare.DeclareTradeNameCN;
                            }
                            else
                            {
                                itemCustom.DeclareTradeNameCN = order.DeclareTradeNameCN;
                            }
                            if (productDeclare.DeclareWeight != null && productDeclare.DeclareWeight > 0)
                            {
                                itemCustom.DeclareWeight = productDeclare.DeclareWeight;
                            }
                            else
                            {
                                itemCustom.DeclareWeight = order.Weight;
                            }
                        }
                        custom.Add(itemCustom);
                    }
                }
            }
            // The list is replaced in one assignment after all lookups finish, instead of rows
            // being added while they are found.
            productDeclareBLL.DeclareList = new ObservableCollection<ProductDeclare>(custom);
        }
        /// <summary>
        /// Uses the same per-SKU build as the invoice path, but over the variants of enabled
        /// products that have a variant list. Name, image and address come from the product rather
        /// than an order. A missing stored price falls back to the variant's price. Missing stored
        /// trade names are left unset instead of falling back. A missing stored weight becomes 0.2.
        /// </summary>
        public void LoadProductCustomInfo(WishProduct[] data)
        {
            List<string> skuList = new List<string>();
            foreach (var item in data)
            {

                // Disabled products and products without variants contribute no SKUs, and null
                // variant SKUs are not counted either.
                if (item.Variants != null && item.IsEnable == true)
                {
                    foreach (var variants in item.Variants)
                    {
                        if (!skuList.Contains(variants.SKU) && variants.SKU != null)
                        {
                            skuList.Add(variants.SKU);
                        }
                    }
                }

            }
            // When no usable SKU is found, DeclareList is set to a new empty collection rather
            // than being left as it was.
            if (skuList.Count!=0)
            {

                var custom = new List<ProductDeclare>();
                foreach (var v in data)
                {

                    if (v.IsEnable && v.Variants != null)
                    {
                        foreach (WishProductVariants variants in v.Variants)
                        {
                            // The first row for a SKU wins. A later variant with the same SKU,
                            // even under another product, is skipped.
                            var customItem = custom.FirstOrDefault(p => p.SKU == variants.SKU);
                            if (customItem == null)
                            {
                                var productDeclare = JSON.GTA.Wish.BLL.OrderBLL.GetDeclareBySku(_currentShop, variants.SKU);
                                var itemCustom = new ProductDeclare();
                                itemCustom.SKU = variants.SKU;
                                itemCustom.Name = v.Name;
                                itemCustom.MainImage = v.MainImage.ImageUri;
                                itemCustom.ProductUri = string.Format("https://wish.com/c/{0}", v.ProductID);
                                if (productDeclare != null)
                                {
                                    itemCustom.DeclareCost = productDeclare.DeclareCost;
                                    if (productDeclare.DeclarePrice != null && productDeclare.DeclarePrice > 0)
                                    {
                                        itemCustom.DeclarePrice = productDeclare.DeclarePrice;
                                    }
                                    else
                                    {
                                        itemCustom.DeclarePrice = variants.Price;
                                    }
                                    itemCustom.DeclareRemark = productDeclare.DeclareRemark;
                                    if (!string.IsNullOrWhiteSpace(productDeclare.DeclareTradeName))
                                    {
                                        itemCustom.DeclareTradeName = productDeclare.DeclareTradeName;
                                    }
                                    if (!string.IsNullOrWhiteSpace(productDeclare.DeclareTradeNameCN))
                                    {
                                        itemCustom.DeclareTradeNameCN = productDeclare.DeclareTradeNameCN;
                                    }
                                    if (productDeclare.DeclareWeight != null && productDeclare.DeclareWeight > 0)
                                    {
                                        itemCustom.DeclareWeight = productDeclare.DeclareWeight;
                                    }
                                    else
                                    {
                                        // This fixed default applies only when a stored record
                                        // exists but has no positive weight. Without a stored
                                        // record, DeclareWeight keeps its default.
                                        itemCustom.DeclareWeight = 0.2;
                                    }
                                }

                                custom.Add(itemCustom);
                            }
                        }
                    }


                }


                productDeclareBLL.DeclareList = new ObservableCollection<ProductDeclare>(custom);
            }
            else
            {
                productDeclareBLL.DeclareList = new ObservableCollection<ProductDeclare>();
            }

        }

        /// <summary>
        /// Lets the user pick a file, with the .xls filter listed first. Unless the dialog is
        /// cancelled, the path goes to ImportCustomInfoExcel on a worker thread, with
        /// CallBackImport as completion.
        /// </summary>
        public void ImportData()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "打开文件";
            openFileDialog.Filter = "文件（.xls）|*.xls|所有文件|*.*";

            if (openFileDialog.ShowDialog() == true)
            {
                IsWaiting = true;
                WaitMessage = "正在导入....";
                ThreadProxy.Execute(new Action<string>(productDeclareBLL.ImportCustomInfoExcel), openFileDialog.FileName, new Action<ThreadProxyCallbackResult>(CallBackImport));
            }
        }
        /// <summary>
        /// The wait state is cleared first, so the busy indicator is gone before the message box
        /// blocks. A null result shows no message at all.
        /// </summary>
        public void CallBackImport(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("导入成功");
                }
            }
        }
        /// <summary>
        /// 导出报关资料
        /// </summary>
        public void ExportData(ProductDeclare[] datas)
        {
            // Writes the rows given by the caller, which need not be the whole DeclareList, to the
            // chosen path through productDeclareBLL.ExportData.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "保存文件";
            saveFileDialog.Filter = "文件（.xls）|*.xls|所有文件|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                IsWaiting = true;
                WaitMessage = "正在导出....";
                ThreadProxy.Execute(new Action<string, ProductDeclare[]>(productDeclareBLL.ExportData), saveFileDialog.FileName, datas, new Action<ThreadProxyCallbackResult>(CallBackExport));

            }
        }

        /// <summary>
        /// Uses the same completion pattern as CallBackImport, but shows the export success text.
        /// </summary>
        public void CallBackExport(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("导出成功");
                }
            }
        }

        public void SaveData()
        {

            // An empty DeclareList starts no worker. The user is told there is nothing to save
            // instead.
            if (productDeclareBLL.DeclareList.Count > 0)
            {
                IsWaiting = true;
                WaitMessage = "保存....";
                // Only _orders is passed as the argument. DeclareList itself is not handed to
                // SaveData here.
                ThreadProxy.Execute(new Action<WishInvoice[]>(productDeclareBLL.SaveData), _orders, new Action<ThreadProxyCallbackResult>(CallBackSave));
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有数据可以保存");

            }
        }
        /// <summary>
        /// Same completion pattern as the import and export callbacks, with the save success text.
        /// </summary>
        public void CallBackSave(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("保存成功");

                }
            }
        }
        /// <summary>
        /// Completion for both load paths. Unlike the other callbacks, it shows a message only when
        /// the load failed.
        /// </summary>
        public void CallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a derived view model can act on every property notification raised by the
        /// setters above.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        #endregion


    }
}
