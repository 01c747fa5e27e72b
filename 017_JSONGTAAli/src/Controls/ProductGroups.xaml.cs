/*
 * Lets the user pick product group ids for an online shop in a modal dialog, and binds the inner
 * displayValue element to per-shop group data. Setting CurrentShop points displayValue's data
 * context at the object ProductGroupBLL.EnsureInstance returns for that shop, and clearing it
 * clears the context. The click handler passes CurrentShop, GroupIds and Astrict to
 * SelectedProductGroups and writes the chosen ids back only when the dialog is confirmed.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;
using GtaFunctions = JSON.GTA.Entity.GtaFunctions;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductGroups.xaml 的交互逻辑
    /// </summary>
    public partial class ProductGroups : UserControl
    {
        public static readonly DependencyProperty AstrictProperty = DependencyProperty.Register("Astrict", typeof(bool), typeof(ProductGroups), new PropertyMetadata(false));
        public static readonly DependencyProperty GroupIdsProperty = DependencyProperty.Register("GroupIds", typeof(System.Collections.Generic.IEnumerable<long>), typeof(ProductGroups));
        /// <summary>
        /// The change callback runs on every new value, so displayValue's data context follows the
        /// bound shop without any extra call.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(JSON.GTA.Entity.OnlineShop), typeof(ProductGroups), new PropertyMetadata(null, OnCurrentShopChanged));

        public ProductGroups()
        {
            InitializeComponent();
        }

        public bool Astrict
        {
            get { return (bool)GetValue(AstrictProperty); }
            set { SetValue(AstrictProperty, value); }
        }

        public SortReadOnlyCollection<long> GroupIds
        {
            get { return (SortReadOnlyCollection<long>)GetValue(GroupIdsProperty); }
            set { SetValue(GroupIdsProperty, value); }
        }

        public JSON.GTA.Entity.OnlineShop CurrentShop
        {
            get { return (JSON.GTA.Entity.OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var shop = e.NewValue as JSON.GTA.Entity.OnlineShop;
            var @this = (ProductGroups)d;
            // A null or non-shop value clears the data context instead of keeping the previous
            // shop's data.
            if (shop != null)
                @this.displayValue.DataContext = ProductGroupBLL.EnsureInstance(shop);
            else
                @this.displayValue.DataContext = null;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.WidthChanged)
            {
                // Leaves 60 pixels beside the value and clamps at zero: a new width of 200 gives
                // 140, while 50 gives 0 rather than a negative size.
                displayValue.MaxWidth = Math.Max(0, sizeInfo.NewSize.Width - 60);
            }
        }

        private void SelectedGroups_Click(object sender, RoutedEventArgs e)
        {
            // Records the feature use before the dialog opens, so it is counted even if the user
            // cancels.
            FunctionRecord.Current.Record(GtaFunctions.Ali_SelectedProductGroups);
            SelectedProductGroups window = new SelectedProductGroups(CurrentShop, GroupIds, null, Astrict);
            window.Owner = Window.GetWindow(this);
            // ShowDialog returns a nullable bool, so a false or null result leaves GroupIds
            // unchanged.
            if (window.ShowDialog() == true)
            {
                GroupIds = window.GroupIds;
            }
        }
    }
}
