/*
 * Edits shipping prices for a product per country and per warehouse. ShippingDetails is the list
 * shown through the OrderFilterCollection CollectionViewSource. Assigning either Shop or
 * ShippingDetails calls Refresh, which re-runs CollectionViewSource_Filter so that only countries
 * listed in the shop's WishShopBLL Countrys stay visible. Bulk freight entry writes one price to
 * every country in ShippingDetails and to its warehouses, including rows the filter hides.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;


namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// WarehouseToShippingsCustom.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseToShippingsCustom : UserControl
    {
        #region Constructors

        public WarehouseToShippingsCustom()
        {
            InitializeComponent();
        }

        #endregion
        #region Property

        #region Shop
        /// <summary>
        /// Changing the shop must refresh the view, because the filter reads this property on each
        /// pass.
        /// </summary>
        public static readonly DependencyProperty ShopProperty =
            DependencyProperty.Register("Shop",
            typeof(WishShop), typeof(WarehouseToShippingsCustom), new PropertyMetadata(RefreshProperty));

        /// <summary>
        /// 移动商品目标店铺
        /// </summary>
        public WishShop Shop
        {
            get { return (WishShop)GetValue(ShopProperty); }
            set { SetValue(ShopProperty, value); }
        }
        #endregion

        #region Method

        /// <summary>
        /// 数据更新时刷新筛选器
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void RefreshProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WarehouseToShippingsCustom).Refresh();
        }

        /// <summary>
        /// 刷新筛选器
        /// </summary>
        public void Refresh()
        {
            // The lookup is in this control's own Resources. If the resource is missing, or its
            // View does not exist yet, the refresh is skipped.
            var cvs = this.Resources["OrderFilterCollection"] as CollectionViewSource;
            if (cvs?.View != null)
                cvs.View.Refresh();
        }
        #endregion


        #region Product
        /// <summary>
        /// Product has no change callback, so setting it does not re-filter the view.
        /// </summary>
        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product",
            typeof(WishProduct), typeof(WarehouseToShippingsCustom), new PropertyMetadata(null));

        public WishProduct Product
        {
            get { return (WishProduct)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }
        #endregion


        #region ShippingDetails

        /// <summary>
        /// Only assigning a new list refreshes the view. Adding items to the same List instance
        /// raises no property change, so the filter is not re-run.
        /// </summary>
        public static readonly DependencyProperty ShippingDetailsProperty =
            DependencyProperty.Register("ShippingDetails",
            typeof(List<CountryShipping>), typeof(WarehouseToShippingsCustom), new PropertyMetadata(RefreshProperty));

        /// <summary>
        /// 移动 物流方式
        /// </summary>
        public List<CountryShipping> ShippingDetails
        {
            get { return (List<CountryShipping>)GetValue(ShippingDetailsProperty); }
            set { SetValue(ShippingDetailsProperty, value); }
        }
        #endregion

        #endregion

        #region Event

        /// <summary>
        /// Toggles the expander glyph. Any text other than V becomes V, and V becomes &gt;.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var txtblock = sender as TextBlock;

            if (txtblock.Text != "V")
                txtblock.Text = "V";
            else
                txtblock.Text = ">";
        }

        /// <summary>
        /// 批量修改物流方式价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BulkFreightType(object sender, RoutedEventArgs e)
        {
            // The price starts at 0.0, and the dialog may overwrite it through ref. For example,
            // entering 12.5 and confirming sets Price to 12.5 on every country and on each of its
            // warehouses.
            var freight_type = 0.0;
            if (InputDialog.ShowInputDialog("请输入运费", ref freight_type))
            {
                foreach (var country in this.ShippingDetails)
                {
                    //补填物流方式的价格
                    country.Price = freight_type;

                    // Warehouse prices are written only when IsEmptyAndGreaterThanZero returns
                    // true for the Warehouses list.
                    if (country.Warehouses.IsEmptyAndGreaterThanZero())
                        foreach (var warehouse in country.Warehouses)
                            //补填物流方式的价格
                            warehouse.Price = freight_type;
                }
            }
        }

        private void BulkLoadPrice_Click(object sender, RoutedEventArgs e)
        {
          
        }

        /// <summary>
        /// 文本框数据删除时处理(防止绑定报错)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtShippingPrice1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text is reset so the binding does not receive a blank string. The
            // TextChanged event this raises again ends there, because the text is already empty.
            var txt = sender as TextBox;
            if (String.IsNullOrWhiteSpace(txt.Text))
                txt.Text = null;
        }

        /// <summary>
        /// 筛选器过滤物流方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // With no shop set, or a shop whose Countrys list fails the check, every row is
            // accepted.
            if (Shop != null)
            {
                var wishShopBll = WishShopBLL.instantiation(Shop);
                //过滤物流
                if (wishShopBll.Countrys.IsEmptyAndGreaterThanZero())
                {
                    var model = e.Item as CountryShipping;
                    // A row is kept only if its ApiCode appears in the shop's Countrys. A BLL
                    // instance is obtained for each item filtered.
                    e.Accepted = wishShopBll.Countrys.Contains(model.ApiCode);
                }
                else
                {
                    e.Accepted = true;
                }
            }
            else
            {
                e.Accepted = true;
            }
        }
        #endregion
    }
}
