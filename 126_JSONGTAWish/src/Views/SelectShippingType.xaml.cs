using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// Chooses the Wish shipping services the order pages offer (the order page, the package
    /// list and the batch logistics window open it); the caller keeps the selection through
    /// OrderBLL.AddShippingDetails.
    /// </summary>
    public partial class SelectShippingType : BaseWindow
    {
        public SelectShippingType(OnlineShop currentShop)
        {
            InitializeComponent();
            CurrentShop = currentShop;
            var services = ShippingTypeBLL.Instance.Datas.ToArray();
            ShippingList.ItemsSource = services;
            foreach (var service in services.Where(s => s.IsCheck))
                ShippingList.SelectedItems.Add(service);
        }

        public OnlineShop CurrentShop { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
