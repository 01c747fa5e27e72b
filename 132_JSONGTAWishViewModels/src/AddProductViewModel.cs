/*
 * Holds one WishProduct for an add-product view and creates an empty product on construction. The
 * Product setter replaces the stored instance only when a different object is assigned.
 */
using System.ComponentModel;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    public class AddProductViewModel : INotifyPropertyChanged
    {
        public AddProductViewModel()
        {
            // Gives the view a non-null product to bind to before anything else is assigned.
            Product = new WishProduct();
        }

        private WishProduct _product;

        public WishProduct Product
        {
            get => _product;
            set
            {
                if (_product != value) _product = value;
            }
        }
        #region INotifyPropertyChanged成员

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("propertyName"));
        }

        #endregion
    }
}
