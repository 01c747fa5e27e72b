/*
 * Dialog for editing sender addresses (Addresser) and assigning one to each associated online
 * shop. A nested ViewModel holds AddresserBLL's address list, the address being edited, and a
 * ShopInfo per shop with a pending address ID; the command handlers call into it. Saving or
 * deleting an address goes straight to AddresserBLL. Shop assignments are written only when
 * Save_Click calls SubmitSave, and only for shops whose pending ID differs from their stored
 * default. Cancel_Click closes the dialog without writing any assignments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SenderSetter.xaml 的交互逻辑
    /// </summary>
    public partial class SenderSetter : BaseWindow
    {
        private ViewModel _viewModel;
        public static void ShowDialog(Window owner, Addresser address)
        {
            // Off the UI thread, Dispatcher.Invoke runs this same method on the UI thread and
            // waits for it, and so waits until the modal dialog closes.
            if (Application.Current.IsUIThread())
            {
                new SenderSetter(address) { Owner = owner }.ShowDialog();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action<Window, Addresser>(ShowDialog), owner, address);
            }
        }

        public static void ShowDialog(Window owner)
        {
            ShowDialog(owner, null);
        }

        private SenderSetter(Addresser address)
        {
            // The view model becomes DataContext before InitializeComponent, so the XAML bindings
            // find it while the window loads.
            _viewModel = new ViewModel();
            DataContext = _viewModel;
            InitializeComponent();
            if (address != null)
            {
                EditItem(address);
            }
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.Save();
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save and Cancel are enabled only while an address is being edited.
            e.CanExecute = _viewModel.CurrentItem != null;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.CancelSave();
        }

        private void Cancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _viewModel.CurrentItem != null;
        }

        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.New();
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmDeleteSenderMessage))
            {
                _viewModel.Delete();
            }
        }

        private void Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditItem(e.Parameter as Addresser);
        }

        private void EditItem(Addresser currentItem)
        {
            _viewModel.CurrentItem = currentItem;
            content.Focus();
        }

        private void SetAddressers_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's CommandParameter is the chosen address, and it is applied to every
            // selected shop row. Only the pending IDs change until SubmitSave runs.
            var address = ((MenuItem)sender).CommandParameter as Addresser;
            if (address != null)
            {
                foreach (var shop in listView.SelectedItems.OfType<ViewModel.ShopInfo>())
                {
                    shop.AddressID = address.ID;
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SubmitSave();
            // Setting DialogResult closes the dialog with true once the changed shop assignments
            // have been written.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private class ViewModel : INotifyPropertyChanged
        {
            private AddresserBLL _bll;
            private Addresser _currentItem;
            public ViewModel()
            {
                CurrentItem = null;
                _bll = AddresserBLL.EnsureInstance();
                // One ShopInfo is built per associated shop when the model is created.
                Shops = ShopInfo.CreateInstances(AppContext.AssociatedShops);
            }

            public ShopInfo[] Shops { get; private set; }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public ObservableCollection<Addresser> Addressers
            {
                get { return _bll.Addressers; }
            }
            public Addresser CurrentItem
            {
                get
                {
                    return _currentItem;
                }
                set
                {
                    if (value != _currentItem)
                    {
                        _currentItem = value;
                        OnPropertyChanged("CurrentItem");
                    }
                }
            }
            /// <summary>
            /// The address is saved only when its Error text is blank. Shops pointing at its ID are
            /// captured before EnsureAddresser and given value.ID afterwards, so they follow the
            /// address if that call changes its ID. CurrentItem is cleared before saving, which
            /// closes the editor. Returns false when nothing is being edited or the text is
            /// invalid.
            /// </summary>
            internal bool Save()
            {
                if (CurrentItem != null)
                {
                    var message = CurrentItem.Error;
                    if (string.IsNullOrWhiteSpace(message))
                    {
                        var value = CurrentItem;
                        var shops = Shops.Where(shop => shop.AddressID == value.ID).ToArray();
                        CurrentItem = null;
                        _bll.EnsureAddresser(value);
                        foreach (var shop in shops)
                        {
                            shop.AddressID = value.ID;
                        }
                        return true;
                    }
                    MessageBoxHelper.ShowMessage(message);
                    return false;
                }
                return false;
            }
            internal void New()
            {
                var addresser = new Addresser();
                CurrentItem = addresser;
            }

            internal void CancelSave()
            {
                CurrentItem = null;
            }

            /// <summary>
            /// Deletes through the BLL and ends editing. Shops whose pending ID points at the
            /// deleted address keep that ID.
            /// </summary>
            internal void Delete()
            {
                if (CurrentItem != null)
                {
                    _bll.Delete(CurrentItem);
                    CurrentItem = null;
                }
            }
            /// <summary>
            /// Compares each shop's pending ID with its stored default and writes only the ones
            /// that differ. A shop with no pending ID but a stored default is also written.
            /// </summary>
            internal void SubmitSave()
            {
                var shopBll = new AccountBLL();
                foreach (var shop in Shops)
                {
                    if (shop.AddressID != shop.Shop.DefaultFromAddress)
                    {
                        shopBll.UpdateShopForAddressId(shop.Shop, shop.AddressID);
                    }
                }
            }

            public class ShopInfo : INotifyPropertyChanged
            {
                private int? _addressID;
                /// <summary>
                /// The pending ID starts from the shop's default converted to int, and stays null
                /// when the shop has none.
                /// </summary>
                private ShopInfo(OnlineShop shop)
                {
                    Shop = shop;
                    if (Shop.DefaultFromAddress.HasValue)
                    {
                        AddressID = (int)Shop.DefaultFromAddress.Value;
                    }
                }
                public static ShopInfo[] CreateInstances(IList<OnlineShop> shops)
                {
                    // The array matches the input list in length and order.
                    var result = new ShopInfo[shops.Count];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = new ShopInfo(shops[i]);
                    }
                    return result;
                }
                public OnlineShop Shop
                {
                    get;
                    private set;
                }
                public int? AddressID
                {
                    get
                    {
                        return _addressID;
                    }
                    set
                    {
                        // PropertyChanged is raised only when the value actually changes.
                        if (AddressID != value)
                        {
                            _addressID = value;
                            OnPropertyChanged("AddressID");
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
            }
        }
    }
}
