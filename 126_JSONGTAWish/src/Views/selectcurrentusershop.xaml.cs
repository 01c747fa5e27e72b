/*
 * Shows shops in a list view, where a checkbox selects or clears every row and the import button
 * passes the selected WishShop items to the view model. The view model sets IsWaiting and runs
 * ShopBLL.ImportShop through ThreadProxy with the shops array. Its callback clears IsWaiting and
 * shows the error message when the result reports one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using System.ComponentModel;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SelectCurrentUserShop.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCurrentUserShop : BaseWindow
    {
        private SelectCurrentUserShopViewModel _viewModels;
        public SelectCurrentUserShop(ShopBLL shopBll)
        {
            InitializeComponent();
            DataContext = _viewModels = new SelectCurrentUserShopViewModel(shopBll);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true sends both the unchecked and
            // the indeterminate state to UnselectAll.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void ImportShop_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                // The cast expects every selected row to be a WishShop; an empty selection never
                // reaches the view model.
                _viewModels.ImportShop(listView.SelectedItems.Cast<WishShop>().ToArray());
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要导入的店铺！");
            }
        }


    }

    public class SelectCurrentUserShopViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The event uses this explicit backing field so the NonSerialized attribute can apply to
        /// the subscriber delegate.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public SelectCurrentUserShopViewModel(ShopBLL bll)
        {
            this.ShopBll = bll;
        }


        public ShopBLL ShopBll { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isWaiting;

        public bool IsWaiting
        {
            get
            { return _isWaiting; }
            set
            {
                // Notifying only on a real change keeps bindings from getting redundant updates.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        public void ImportShop(WishShop[] shops)
        {
            this.IsWaiting = true;
            // IsWaiting is raised before the work starts and is reset only in DefaultCallBack, so
            // it stays true for the whole import.
            ThreadProxy.Execute(this.ShopBll.ImportShop, shops, DefaultCallBack);
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            // A null result clears the waiting state without showing any message.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
        }
    }
}
