/*
 * Window that hosts a Product control for adding a product, editing an offline product, or editing
 * a stored one by LocalId. It disposes that control when the window closes. The constructor picks
 * the mode, sets the title, attaches the shop and installs the control as content, and
 * SelectOnlineBankImage passes subscriptions straight to that control.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// EditProduct.xaml 的交互逻辑
    /// </summary>
    public partial class EditProduct : BaseWindow
    {
        private Product product;

        public bool IsNew { get; private set; }

        /// <summary>
        /// 从后台读取，编辑产品。
        /// </summary>
        public EditProduct(OnlineShop currentShop, bool isNew, int localId = 0,JSON.GTA.Ali.Entity.OfflineProduct.OfflineProduct offlineProduct = null)
        {
            InitializeComponent();
          
            IsNew = isNew;

            if (IsNew)
            {
                this.Title = lang.AddProductWindowTitle;

                product = new Product(IsNew);
            }
            else if (offlineProduct != null)
            {
                this.Title = "修改离线产品";
                product = new Product(offlineProduct, this);
            }
            else
            {
                this.Title = lang.EditProductWindowTitle;

                // Passes true as in the add case and marks the edit only by setting LocalId, which
                // defaults to 0.
                product = new Product(true);
                product.LocalId = localId;
            }

            product.CurrentShop = currentShop;
            product.Margin = new Thickness(5);
            this.Content = product;

            this.Closed += EditProduct_Closed;
        }

        void EditProduct_Closed(object sender, EventArgs e)
        {
            product.Dispose();
        }

        //事件转发
        public event EventHandler<SelectImageEventArgs> SelectOnlineBankImage
        {
            add
            {
                product.SelectOnlineBankImage += value;
            }
            remove
            {
                product.SelectOnlineBankImage -= value;
            }
        }
        
    }
}
