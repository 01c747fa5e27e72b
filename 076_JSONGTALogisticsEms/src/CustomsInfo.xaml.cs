/*
 * A user control that lists an order's customs product rows through the Datas dependency property,
 * which defaults to null, and lets the user delete a row with its image button. Each delete
 * button's Tag carries the product it removes. Removal asks for confirmation first, and the last
 * remaining product can never be removed. Because Datas is an ObservableCollection, a removal is
 * seen by any bound list without further calls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Ems
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ObservableCollection<EmsOrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));
        public CustomsInfo()
        {
            InitializeComponent();
        }

        public ObservableCollection<EmsOrderProduct> Datas
        {
            get { return (ObservableCollection<EmsOrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            ImageButton btn = (ImageButton)sender;
            var products = Datas;
            if (products != null)
            {
                // With one product left, the removal is refused and only a message is shown, so
                // the collection never goes from one item to empty here; a null collection does
                // nothing.
                if (products.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(lang.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        // The product is taken from the button's Tag; if the Tag holds something
                        // else, the as-cast yields null and Remove finds nothing to remove.
                        var data = btn.Tag as EmsOrderProduct;
                        products.Remove(data);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.ProductContainsAtLeastOneCustoms);
                }
            }
        }
    }
}
