/*
 * Shows the product groups chosen for a shop and lets the user change them in a dialog. When
 * CurrentShop changes, the display element's data context becomes the shop's ProductGroupBLL
 * instance, or null when there is no shop. The button opens SelectedProductGroups with the shop
 * and the current ids, and only a confirmed dialog writes its ids back to GroupIds.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Language;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductGroups.xaml 的交互逻辑
    /// </summary>
    public partial class ProductGroups : UserControl
    {
        public ProductGroups()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GroupIdsProperty =
                DependencyProperty.Register("GroupIds", typeof(IEnumerable<long>), typeof(ProductGroups));

        public SortReadOnlyCollection<long> GroupIds
        {
            get { return (SortReadOnlyCollection<long>)GetValue(GroupIdsProperty); }
            set { SetValue(GroupIdsProperty, value); }
        }


        public static readonly DependencyProperty CurrentShopProperty =
                DependencyProperty.Register("CurrentShop", typeof(ONLINE_SHOP), typeof(ProductGroups),
                                            new PropertyMetadata(OnCurrentShopChanged));

        public ONLINE_SHOP CurrentShop
        {
            get { return (ONLINE_SHOP)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newShop = e.NewValue as ONLINE_SHOP;
            // A null value, or one that is not an ONLINE_SHOP, clears the display's data context.
            if (newShop != null)
            {
                ((ProductGroups)d).displayValue.DataContext = ProductGroupBLL.EnsureInstance(newShop);
            }
            else
            {
                ((ProductGroups)d).displayValue.DataContext = null;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (sizeInfo.WidthChanged)
                displayValue.MaxWidth = sizeInfo.NewSize.Width - 60;
        }

        private void SelectedGroups_Click(object sender, RoutedEventArgs e)
        {
            var selector = new SelectedProductGroups(this.CurrentShop, GroupIds);
            // Setting Owner ties the modal dialog to the window that hosts this control.
            selector.Owner = Window.GetWindow(this);
            var result = selector.ShowDialog();
            // A cancelled or closed dialog returns false or null, and both leave GroupIds
            // unchanged.
            if (result.GetValueOrDefault())
                GroupIds = selector.GroupIds;
        }
    }
}
