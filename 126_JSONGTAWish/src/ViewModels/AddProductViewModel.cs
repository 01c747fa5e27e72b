/*
 * Defines a view model that holds a single WishProduct for an add-product view and exposes the
 * standard property-change notification. The constructor fills Product with an empty WishProduct,
 * so bindings start with an object rather than null.
 */
namespace JSON.GTA.Wish.ViewModels
{
    using System.ComponentModel;
    using JSON.GTA.Wish.Entity;

    public class AddProductViewModel : INotifyPropertyChanged
    {
        private WishProduct _product;

        public AddProductViewModel()
        {
            this.Product = new WishProduct();
        }

        /// <summary>
        /// 属性更改事件.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 添加的商品.
        /// </summary>
        public WishProduct Product
        {
            get
            {
                return this._product;
            }

            set
            {
                if (this._product != value)
                {
                    this._product = value;
                }
            }
        }
    }
}
