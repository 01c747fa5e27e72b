/*
 * Window for a shop's shipping settings, with a private ViewModel as DataContext that exposes
 * per-country shipping rows and waiting state to the bound view. The view model starts out waiting
 * and leaves that state only when CallbackMethod runs, which also fills CountryShippings from a
 * ThreadProxy result.
 */
using JSON.GTA.Wish.Entity;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// ShippingSettings.xaml 的交互逻辑
    /// </summary>
    public partial class ShippingSettings : ControlLibrary.BaseWindow
    {
        ViewModel _viewModel;
        public ShippingSettings(WishShop shop)
        {
            InitializeComponent();
            // The ViewModel is created after InitializeComponent and receives the shop passed to
            // the window.
            this.DataContext = _viewModel = new ViewModel(shop);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Starts with IsWaiting true; only CallbackMethod sets it back to false.
            /// </summary>
            public ViewModel(WishShop shop)
            {             
                this.IsWaiting = true;
            }

            /// <summary>
            /// Clears waiting first, then either shows the error and keeps the current rows, or
            /// stores the result, which becomes null through the as cast if it is not a
            /// CountryShipping array.
            /// </summary>
            void CallbackMethod(Utilities.ThreadProxyCallbackResult obj)
            {
                this.IsWaiting = false;
                if (obj.HasError)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }

                var result = obj.Result as CountryShipping[];
                this.CountryShippings = result;
            }

            private CountryShipping[] _countryShippings;
            public CountryShipping[] CountryShippings
            {
                get
                {
                    return this._countryShippings;
                }
                set
                {
                    // These setters compare before assigning, so PropertyChanged fires only on an
                    // actual change: by reference for the array, by value for the string.
                    if (this._countryShippings != value)
                    {
                        this._countryShippings = value;
                        OnPropertyChanged("CountryShippings");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            string _waitMessage;
            public string WaitMessage
            {
                get { return this._waitMessage; }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            bool _isWaiting;
            public bool IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
        }
    }
}
