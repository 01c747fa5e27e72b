/*
 * A WPF user control for editing a list of customs order products, which the host supplies through
 * the Datas property. The delete button removes the product held in the clicked button's Tag after
 * the user confirms, but it refuses when only one product is left. The add button appends a blank
 * product. Both buttons do nothing while Datas is null.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// DeclareInvoices.xaml 的交互逻辑
    /// </summary>
    public partial class DeclareInvoices : UserControl
    {
        public DeclareInvoices()
        {
            InitializeComponent();
        }
        public System.Collections.IEnumerable Units
        {
            get { return (System.Collections.IEnumerable)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }
        /// <summary>
        /// Registered with a null default. Its change callback does no work, so setting Units has
        /// no side effect in this class.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register("Units", typeof(System.Collections.IEnumerable), typeof(DeclareInvoices), new PropertyMetadata(null, new PropertyChangedCallback(OnUnitItemsChanged)));
        private static void OnUnitItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public System.Collections.ObjectModel.ObservableCollection<SmartParcel.Service.Customs.OrderProduct> Datas
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<SmartParcel.Service.Customs.OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }
        /// <summary>
        /// Has no default, so the host must assign a collection before the add and delete buttons
        /// will change anything.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(System.Collections.ObjectModel.ObservableCollection<SmartParcel.Service.Customs.OrderProduct>), typeof(DeclareInvoices), new PropertyMetadata(null));
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {

            ImageButton Button = (ImageButton)sender;
            if (this.Datas != null)
            {
                // Keeps at least one product in the list. With two items, removal is offered; with
                // one, only a message is shown.
                if (this.Datas.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(lang.ConfirmTheRemovalTheCurrentCustomsProducts) == true)
                    {
                        // The Tag of each row's button holds that row's product. If the Tag is not
                        // in the list, Remove changes nothing.
                        var item = Button.Tag as SmartParcel.Service.Customs.OrderProduct;
                        this.Datas.Remove(item);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.ProductContainsAtLeastOneCustoms);
                }
            }
        }

        private void NewItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.Datas != null)
            {
                // A product with default values is appended, and the ObservableCollection notifies
                // any bound view.
                this.Datas.Add(new SmartParcel.Service.Customs.OrderProduct());
            }
        }
    }
}
