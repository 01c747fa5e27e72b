/*
 * Shows a dialog in which each incoming product category is matched to a color attribute and a
 * size attribute before import, with AttributeMatchingViewModel as its DataContext. When the
 * window loads, it subscribes the view model to the attribute BLL's OnCommonlyChange event and
 * fills the common color and size lists. When it unloads, it removes that subscription. Confirming
 * copies each row's chosen attributes and the batch price settings onto its ProductDataCategory
 * and gathers those into _datas, which callers read after DialogResult becomes true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.DataTableConverter;
using GTA.Wish.DataConverter.WishDataConvert;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using GTA.Wish.DataConverter.TransformWish;
using GTA.Wish.DataConverter;

namespace JSON.GTA.Wish.DataConverter
{
    /// <summary>
    /// Interaction logic for AttributeMatching.xaml
    /// </summary>
    public partial class AttributeMatching
    {

        #region 字段
        /// <summary>
        /// Assigned only in BtnYes_Click when validation passes, so it stays null after a cancel.
        /// </summary>
        public List<ProductDataCategory> _datas;
        private AttributeMatchingViewModel _viewModel;
        /// <summary>
        /// Raised by the common-attribute button, with this window passed as the sender.
        /// </summary>
        public EventHandler<RoutedEventArgs> OpenCommonAttriSet;
        #endregion
        #region 构造函数
        public AttributeMatching(ProductDataCategory[] datas, System.EventHandler<System.Windows.RoutedEventArgs> openCommonAttriSet)
        {
            this.InitializeComponent();
            this.OpenCommonAttriSet = openCommonAttriSet;
            // The same view model instance is also kept in _viewModel, so the handlers below can
            // reach it without casting DataContext.
            this.DataContext = this._viewModel = new AttributeMatchingViewModel(datas);
            this.Title = string.Format("属性匹配 导入Wish平台");
            this.Loaded += AttributeMatching_Loaded;
            this.Unloaded += AttributeMatching_Unloaded;
        }

        void AttributeMatching_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing through a new delegate works because delegates compare by target and
            // method. Without this line the BLL's event would keep holding the view model after
            // the window is gone.
            this._viewModel.AttrBLL.OnCommonlyChange -= new EventHandler<EventArgs>(this._viewModel.AgainInitialize);
        }

        void AttributeMatching_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing before Initialize means that later changes to common values made through
            // the BLL refresh the FrequentColorValues and FrequentSize lists that Initialize
            // fills.
            this._viewModel.AttrBLL.OnCommonlyChange += new EventHandler<EventArgs>(this._viewModel.AgainInitialize);
            this._viewModel.Initialize();
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// 弹出对话框展示属性匹配界面
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="fromShop"></param>
        /// <param name="openCommonAttriSet"></param>
        /// <returns></returns>
        public static Nullable<bool> ShowMatching(ProductDataCategory[] datas, OnlineShop fromShop, EventHandler<RoutedEventArgs> openCommonAttriSet)
        {
            return true;
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 公用属性值集合按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommonAttr_Click(object sender, RoutedEventArgs e)
        {
            if (this.OpenCommonAttriSet != null)
            {
                this.OpenCommonAttriSet(this,new RoutedEventArgs());
            }
        }

        /// <summary>
        /// 点击匹配按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {

            // Error joins the per-property messages. Only a blank result lets the dialog close
            // with true.
            if (string.IsNullOrWhiteSpace(this._viewModel.Error))
            {
                this.DialogResult = true;

                // A fresh list is built on each confirm, so a repeated click does not append the
                // same categories twice.
                this._datas = new List<ProductDataCategory>();
                foreach (TemporaryProductDataCategory item in this._viewModel.InteractionAttrs)
                {
                    // convert is the row's own DataCategory, so the assignments below are also
                    // visible through the row.
                    ProductDataCategory convert = item.DataCategory;

                    // When both are chosen, the color converter comes first and the size converter
                    // second. When neither is chosen, DataAttribute keeps whatever the category
                    // already held.
                    if (item.OtherSizeSelected != null && item.OtherColorSelected != null)
                    {
                        convert.DataAttribute = new ProductAttributeConverter[] { item.OtherColorSelected, item.OtherSizeSelected };
                    }
                    else if (item.OtherSizeSelected != null)
                    {
                        convert.DataAttribute = new ProductAttributeConverter[] { item.OtherSizeSelected };
                    }
                    else if (item.OtherColorSelected != null)
                    {
                        convert.DataAttribute = new ProductAttributeConverter[] { item.OtherColorSelected };
                    }
                    // The batch settings are applied here as well, so they reach every category
                    // even if the set-up button was never clicked.
                    convert.PriceOperationType = this._viewModel.SetPriceOperation;
                    convert.Operation = this._viewModel.SetOperation;
                    convert.ValueRate = this._viewModel.Multiples;
                    this._datas.Add(convert);
                }
            }
            else
            {
                // On error the dialog stays open and DialogResult is left unset.
                MessageBoxHelper.ShowMessage(this._viewModel.Error);
            }
        }

        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SetUp_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the current batch settings onto every row without closing the dialog.
            this._viewModel.SetOperationAndPriceOperationType();
        }
        #endregion

    }
}
