/*
 * Runs a two-step dialog that either adds products to a sales order or picks one product to
 * replace an existing order product. Step one hosts a product picker in frameForStep1. Next
 * converts the picked online products into local products, wraps each in an
 * AliOrderProductViewModel and moves to the list in step two. In step two, if the constructor
 * received existing order products, the first row's product is handed back through aliProductItem.
 * Otherwise every row is validated and then added through the MS order BLL or the regular order
 * BLL, chosen by _isMsOrder, and the dialog closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.ViewModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// AddProduct.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrderProduct : BaseWindow
    {
        /// <summary>
        /// Order the products belong to; its CurrentShop picks the shop for the picker, the local
        /// product lookup and both order BLLs.
        /// </summary>
        readonly AliOrder _ownerOrder;
        private readonly SelectProduct _selectProduct;
        /// <summary>
        /// When true, step two adds products through MSOrderBLL instead of the regular order BLL.
        /// </summary>
        private readonly bool _isMsOrder;

        /// <summary>
        /// 是否是编辑界面
        /// </summary>
        public bool isEdit { get; set; }

        /// <summary>
        /// Existing order products, passed in only when editing; a non-null, non-empty list puts
        /// both steps into replace mode, where a single product is chosen and returned rather than
        /// added.
        /// </summary>
        List<AliOrderProduct> _products = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ownerOrder">销售单</param>
        /// <param name="products">如果是编辑时，传入的是当前编辑的订单的产品</param>
        public AddOrderProduct(AliOrder ownerOrder, bool isMsOrder = false, List<AliOrderProduct> products = null)
        {
            // The order is checked before InitializeComponent, so a null order throws before any
            // window content is built.
            if (ownerOrder == null)
            {
                throw new ArgumentNullException("ownerOrder");
            }
            this._ownerOrder = ownerOrder;
            InitializeComponent();
            _isMsOrder = isMsOrder;
            if (products != null) _products = products;
            // The picker is created for the order's shop and kept in _selectProduct so
            // NextStep_Click can read its selection.
            frameForStep1.Content = _selectProduct = new SelectProduct(_ownerOrder.CurrentShop, null, false);
        }

        /// <summary>
        /// Result of replace mode: set just before DialogResult becomes true, for the caller to
        /// read after the dialog closes.
        /// </summary>
        public AliOrderProduct aliProductItem { get; set; }

        private void LastStep_Click(object sender, RoutedEventArgs e)
        {
            // Moves back one tab; the window title follows through tabControl_SelectionChanged.
            this.tabControl.SelectedIndex--;
        }

        /// <summary>
        /// What Next does depends on the current tab: on tab 0 it converts the selection into rows,
        /// on tab 1 it commits the rows.
        /// </summary>
        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            if (tabControl.SelectedIndex == 0)
            {
                if (this._selectProduct.CheckIsSelected())
                {
                    // A null ProductId fails the > 0 test, so such rows are dropped; a selection
                    // of three items where one has no ProductId gives a length of 2.
                    AliProductItem[] productList = _selectProduct.GetSelectedItems().Where(p => p.ProductId > 0)
                        .ToArray();
                    if (productList.Length > 0)
                    {
                        bool isReplace = false;//判断是替换还是添加
                        if (_products != null && _products.Count > 0)
                        {
                            isReplace = true;
                            // Replace mode accepts exactly one product, because a single order
                            // product is being swapped.
                            if (productList.Length > 1)
                            {
                                MessageBoxHelper.ShowMessage("只能选一个产品进行替换，请重新选择！");
                                return;
                            }
                            // A product already on the order, matched by product id, cannot be the
                            // replacement.
                            if (_products.Exists(a => a.ProductID == productList[0].ProductId))
                            {
                                MessageBoxHelper.ShowMessage("该产品已存在订单产品中，不能替换，请重新选择！");
                                return;
                            }
                        }
                        var groupProduct = new AliOrderProductViewModel[productList.Length];
                        for (int i = 0; i < groupProduct.Length; i++)
                        {
                            // Each online id is mapped to the local product through the shop's
                            // Product BLL; .Value cannot fail here because the filter above
                            // removed null ids.
                            var model = JSON.GTA.Ali.BLL.Product.EnsureInstance(_ownerOrder.CurrentShop).GetLocalProductByOnlineId(productList[i].ProductId.Value);
                            groupProduct[i] = new AliOrderProductViewModel(_ownerOrder,model ,isReplace);
                        }
                            this.listView.ItemsSource = groupProduct;
                            this.tabControl.SelectedIndex++;

                        // The operation record is saved after the move to step two and logs how
                        // many products were chosen.
                        JSON.GTA.Ali.BLL.OperatingRecordBLL.Current.SaveAliOperatingRecord(_ownerOrder.CurrentShop,
                            new OperatingRecordClass(_ownerOrder.OrderID, DateTime.Now, OperatingRecordEnum.InsertProduct,
                                string.Format("添加{0}个产品", productList.Length))); 
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(lang.NotSelectedOnlineProductMessage);
                    }
                }
            }
            else if (this.tabControl.SelectedIndex == 1)
            {
                // Replace mode reads only the first row: the loop returns on it, and step one
                // allowed just one product.
                if (_products != null && _products.Count > 0)
                {
                    foreach (AliOrderProductViewModel item in listView.ItemsSource)
                    {
                        if(item.IsSkuLoading)
                        {
                            MessageBoxHelper.ShowMessage(lang.NotInitProductMessage);
                            return;
                        }
                        AliOrderProduct model = item.GetOrderProduct();
                        // Only the same product with the same SKU is rejected; for example, with
                        // product 5 / SKU A on the order, picking product 5 / SKU B is accepted as
                        // the replacement.
                        if (_products.Exists(a => a.ProductID == model.ProductID && a.SKU == model.SKU))
                        {
                            MessageBoxHelper.ShowMessage("该产品已存在订单产品中，不能替换，请重新选择！");
                            return;
                        }
                        this.aliProductItem = model;
                        this.DialogResult = true;
                        return;
                    }
                }
                // Add mode checks every row before anything is added, so one row still loading or
                // one row with an error stops the whole batch.
                foreach (AliOrderProductViewModel item in listView.ItemsSource)
				{
					if(item.IsSkuLoading)
					{
						MessageBoxHelper.ShowMessage(lang.NotInitProductMessage);
                        return;
					}
                    string error = item.Error;
                    if (!String.IsNullOrWhiteSpace(error))
                    {
                        // The failing row is selected so the user can see which row the message
                        // refers to.
                        listView.SelectedItem = item;
                        MessageBoxHelper.ShowMessage(error);
                        return;
                    }
                }
                try
                {
                    if (_isMsOrder)
                    {
                        MSOrderBLL currentOrder;
                        // In Single shop mode the MS order BLL is created for this order's shop;
                        // otherwise it is created with no shop.
                        if (JSON.GTA.BLL.GTASetting.Current.AliShopModelValue == JSON.GTA.BLL.AliShopModelType.Single)
                            currentOrder = MSOrderBLL.CreateInstance(this._ownerOrder.CurrentShop, null);
                        else
                            currentOrder = MSOrderBLL.CreateInstance(null, null);
                        // If CreateInstance returns null, no product is added, yet DialogResult is
                        // still set to true below.
                        if(currentOrder != null)
                        {
                            foreach (AliOrderProductViewModel item in listView.ItemsSource)
                            {
                                currentOrder.AddProduct(item.GetOrderProduct());
                            }
                        }
                    }
                    else
                    {
                        var currentOrder = BLL.Order.EnsureInstance(this._ownerOrder.CurrentShop);
                        foreach (AliOrderProductViewModel item in listView.ItemsSource)
                        {
                            currentOrder.AddProduct(item.GetOrderProduct());
                        }
                    }
                    this.DialogResult = true;
                }
                catch(OrderHadSendException ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                    return;
                }
                
            }
        }

        /// <summary>
        /// 获取本地库存的产品信息回调函数。
        /// </summary>
        /// <param name="result">操作结果。</param>
        private void GetLocalProductsDetailCallback(ThreadProxyCallbackResult result)
        {
            // Builds rows from an AliProduct[] result with isReplace false and moves to step two,
            // the same as the online path in NextStep_Click; on error it shows the message and
            // stays on the current tab.
            this.IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var data = result.Result as AliProduct[];
            var groupProduct = new AliOrderProductViewModel[data.Length];
            for (int i = 0; i < groupProduct.Length; i++)
            {
                groupProduct[i] = new AliOrderProductViewModel(_ownerOrder, data[i], false);
            }

            this.listView.ItemsSource = groupProduct;
            this.tabControl.SelectedIndex++;
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The window title mirrors the header of the selected tab.
            this.Title = ((TabItem)this.tabControl.SelectedItem).Header.ToString();
        }
    }
}
