/*
 * Modal window listing products passed in by the caller, each with a link that opens its editor
 * for the given shop. Back closes with DialogResult false and Skip with true, so the caller learns
 * which button ended the dialog. The nested view model copies the products into a list for
 * binding.
 */
using GTA.AliTranslate.SdkModel;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductProhibitedList.xaml 的交互逻辑
    /// </summary>
    public partial class ProductProhibitedList : BaseWindow
    {
        ViewModel _viewModel;
        OnlineShop _shop;
        public ProductProhibitedList(OnlineShop shop,params AliProduct[] aliProducts)
        {
            InitializeComponent();
            this._shop = shop;
            this.DataContext = this._viewModel = new ViewModel(aliProducts);
        }

        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The link's Tag holds the product; if it is not an AliProduct the click does nothing.
            // Otherwise EditProduct opens modally for the product's ID.
            AliProduct product = ((Hyperlink)sender).Tag as AliProduct;
            if( product != null )
            {
                EditProduct ep = new EditProduct(this._shop,false, product.ID);
                ep.ShowDialog();
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns this
            // value to the caller.
            this.DialogResult = false;
        }

        private void Skip_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        class ViewModel:System.ComponentModel.INotifyPropertyChanged
        {
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public ViewModel(AliProduct[] aliProducts)
            {
                // Copies the array, so calling with no products gives an empty list, and later
                // changes to the caller's array do not appear here.
                this.Products = new List<AliProduct>(aliProducts);
            }

            private List<AliProduct> _products;
            public List<AliProduct> Products
            {
                get
                {
                    return this._products;
                }
                set
                {
                    if (this._products != value)
                    {
                        this._products = value;
                        this.OnPropertyChanged("Products");
                    }
                }
            }
        }

    }
}
