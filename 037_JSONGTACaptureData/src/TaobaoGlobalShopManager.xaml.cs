/*
 * Lists the Taobao Global member accounts returned by CollectAPI and lets the user add, re-login,
 * refresh or delete them. The nested ViewModel starts loading as soon as it is created. Each load
 * or delete runs its API call through ThreadProxy.Execute with IsWaiting set to true; the
 * completion callback clears IsWaiting and shows any error. Window handlers reach the view model
 * through _viewModels. Adding or re-logging in opens TaobaoGlobalShopLoginWindow and reloads the
 * list only when that dialog returns true.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using GTA.Collect.Model.CollectBox;
using System.Windows;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData
{
    public partial class TaobaoGlobalShopManager : BaseWindow
    {
        private ViewModel _viewModels;
        public TaobaoGlobalShopManager()
        {
            InitializeComponent();
            // Creating the view model here already starts the first load, so the list fills
            // without any button click.
            DataContext = _viewModels = new ViewModel();
        }

        #region ViewModel

        private class ViewModel : INotifyPropertyChanged
        {
            #region Private Fields

            /// <summary>
            /// The event's handlers are kept in this plain field, and the explicit add and remove
            /// accessors forward to it; NonSerialized can only mark fields.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private ObservableCollection<TaoBaoGlobalMember> _shops;
            private bool _isWaiting;
            private string _waitMessage;
           
            #endregion

            #region public Fields

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            public ObservableCollection<TaoBaoGlobalMember> Shops
            {
                get { return _shops; }
                set
                {
                    // Only a different collection instance raises a change, so each load assigns a
                    // new ObservableCollection to make the binding refresh.
                    if (object.ReferenceEquals(_shops, value))
                        return;

                    _shops = value;
                    OnPropertyChanged("Shops");
                }
            }
            

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting == value)
                        return;

                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }

            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    // Strings compare by value, so setting the same message text again raises no
                    // notification.
                    if (_waitMessage == value)
                        return;

                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
            #endregion

            #region Constructors

            public ViewModel()
            {
                GetSelectShops();
            }

            #endregion

            #region Methods

            public void GetSelectShops()
            {
                IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    // The API call and the assignment of Shops both run inside the work delegate,
                    // so the collection is replaced as a whole rather than filled item by item.
                    var shopss = CollectAPI.CreateInstance().GetTaobaoGlobalMembers();
                     Shops = new ObservableCollection<TaoBaoGlobalMember>(shopss);
                },
                (result) => 
                {
                    // IsWaiting is cleared on success and on failure alike; on failure Shops keeps
                    // its previous collection.
                    IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                }
                );
               
            }

            public void DeleteShop(string sellerId)
            {
                IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    // When the API returns false, no row is removed and no message is shown; only
                    // an exception reaches the error callback.
                    if (CollectAPI.CreateInstance().DeleteTaobaoGlobalMember(sellerId))
                    {
                        // Every entry whose SellerId equals the deleted one is removed from the
                        // existing collection, instead of reloading the list.
                        Shops.RemoveForThread(s => s.SellerId == sellerId);
                        MessageBoxHelper.ShowMessage("删除成功");
                    }
                }, result =>
                {
                    IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                }
                );

            }
            #endregion

        }

        #endregion

        #region control event

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so a null (indeterminate) state falls into the else branch
            // and clears the selection.
            bool? selectAll = ((CheckBox)sender).IsChecked;
            if (selectAll == true)
            {
                if (shopList != null)
                    shopList.SelectAll();

            }
            else
            {
                if (shopList != null)
                    shopList.UnselectAll();

            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag is cast directly, so the row's member object must be bound
            // there. The confirmation text shows its Account, and the delete uses its SellerId.
            TaoBaoGlobalMember shop = (TaoBaoGlobalMember)((Hyperlink)sender).Tag;
            if (MessageBoxHelper.ConfirmYesNo("确定删除账号（" + shop.Account + "）", null) == true)
            {
                _viewModels.DeleteShop(shop.SellerId);
            }
        }

        private void Anew_Click(object sender, RoutedEventArgs e)
        {
            TaoBaoGlobalMember shop;
            // When the Tag holds no member, the login window gets null, the same as with the Add
            // button.
            if (((Hyperlink)sender).Tag is TaoBaoGlobalMember)
            {
                shop = (TaoBaoGlobalMember)((Hyperlink)sender).Tag;
            }
            else
            {
                shop = null;
            }
            TaobaoGlobalShopLoginWindow newLogin = new TaobaoGlobalShopLoginWindow(shop);
            var result = newLogin.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true triggers a reload, so
            // cancelling or closing the dialog leaves the list as it is.
            if (result==true)
            {
               _viewModels.GetSelectShops();
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.GetSelectShops();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
           
            TaobaoGlobalShopLoginWindow newLogin=new TaobaoGlobalShopLoginWindow(null);
            var result = newLogin.ShowDialog();
            if (result == true)
            {
                _viewModels.GetSelectShops();
            }
        }
        #endregion
    }
}
