/*
 * Shows the category tree for the current shop and exposes a Tree property for the host to bind,
 * though this code-behind never reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Magento.BLL;

namespace JSON.GTA.Magento.Controls
{
    public partial class ProductCategoryTree : UserControl
    {
        MgtCategoryBll _bll;

        public ProductCategoryTree()
        {
            InitializeComponent();
            this.main.DataContext = _bll = MgtCategoryBll.CreateInstance(AppContext.CurrentShop);
        }
        /// <summary>
        /// Registered without metadata, so Tree defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty TreeProperty = DependencyProperty.Register("Tree",
            typeof(MgtProductSearchItem), typeof(ProductCategoryTree));
        public MgtProductSearchItem Tree
        {
            get { return (MgtProductSearchItem)this.GetValue(TreeProperty); }
            set { this.SetValue(TreeProperty, value); }
        }

        /// <summary>
        /// Asks the business object to reload the categories bound to the layout.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this._bll.Refresh();
        }
    }
}
