/*
 * Dialog for choosing one associated Ali shop and, unless opened in shop-only mode, the product
 * statuses to sync. The nested view model builds the shop list, picks a default and recomputes the
 * status choices whenever the selection changes. OK validates the choice, copies it into
 * SelectedShop and SelectedStatus and sets DialogResult to true, while Cancel just closes.
 * ShopInfo copies an online shop's id, nickname and type, and both this dialog and the product
 * window list and select it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectImportShop.xaml 的交互逻辑
    /// </summary>
    public partial class SelectImportShop : BaseWindow
    {
        #region ViewModel
        class SelectImportShopViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Only Ali shops are listed. When a shop is passed in, only the entry equal to it
            /// becomes the default, with no fallback: if none matches, SelectShop stays null and OK
            /// asks the user to pick a shop. Without one, the first Ali shop is chosen, and a later
            /// one equal to AppContext.CurrentShop replaces it.
            /// </summary>
            public SelectImportShopViewModel(JSON.GTA.Entity.OnlineShop _shop = null)
            {
                ShopInfo defaultShop = null;

                var wishShops = new System.Collections.Generic.List<ShopInfo>();

                ShopInfo info;

                foreach (var item in AppContext.AssociatedShops)
                {
                    if (item.ShopType != JSON.GTA.API.Contract.ShopType.Ali)
                    {
                        continue;
                    }

                    info = new ShopInfo(item, 0);

                    if (_shop != null)
                    {
                        if (item == _shop)
                        {
                            // The matching entry is rebuilt from the passed shop, so its id,
                            // nickname and type come from the caller's object.
                            info = new ShopInfo(_shop, 0);
                            defaultShop = info;
                        }
                    }
                    else
                    {
                        if (defaultShop == null)
                        {
                            defaultShop = info;
                        }
                        else if (item == AppContext.CurrentShop)
                        {
                            defaultShop = info;
                        }
                    }

                    wishShops.Add(info);
                }

                this.ShopDatas = wishShops.ToArray();

                this.SelectShop = defaultShop;
            }

            ShopInfo[] _shopDatas;

            public ShopInfo[] ShopDatas
            {
                get { return _shopDatas; }
                private set
                {
                    if (_shopDatas != value)
                    {
                        _shopDatas = value;
                        OnPropertyChanged("ShopDatas");
                    }
                }
            }

            ShopInfo _selectShop;

            public ShopInfo SelectShop
            {
                get { return _selectShop; }
                set
                {
                    if (_selectShop != value)
                    {
                        _selectShop = value;
                        OnPropertyChanged("SelectShop");

                        // Each change of shop, including the first assignment from the
                        // constructor, also replaces AliProductStatus.
                        LoadProductStatus();
                    }
                }
            }

            ProductStatus[] _aliProductStatus;

            public ProductStatus[] AliProductStatus
            {
                get { return _aliProductStatus; }
                set
                {
                    if (_aliProductStatus != value)
                    {
                        _aliProductStatus = value;
                        OnPropertyChanged("AliProductStatus");
                    }
                }
            }

            /// <summary>
            /// Ali shops get four statuses; other types get an empty array, which OK_Click treats
            /// as nothing to choose.
            /// </summary>
            void LoadProductStatus()
            {
                if (this.SelectShop.ShopType == JSON.GTA.API.Contract.ShopType.Ali)
                {
                    this.AliProductStatus = new ProductStatus[]{ 
                        ProductStatus.onSelling,
                        ProductStatus.offline
                        ,ProductStatus.auditing 
                        ,ProductStatus.editingRequired
                    };
                }
                else
                {
                    this.AliProductStatus = new ProductStatus[0];
                }
            }
        }
        #endregion

        private SelectImportShopViewModel _viewModel;

        /// <summary>
        /// Set only by the second constructor; when true, OK skips the status check.
        /// </summary>
        private bool _onlyShop;

        public SelectImportShop()
        {
            InitializeComponent();

            this.DataContext = _viewModel = new SelectImportShopViewModel();
        }

        public SelectImportShop(JSON.GTA.Entity.OnlineShop shop, bool onlyShop = false)
        {
            InitializeComponent();

            if (onlyShop)
            {
                _onlyShop = onlyShop;
                // Hidden, not Collapsed, so the list keeps its layout space; its SelectedItems is
                // still read on OK.
                this.productStatus.Visibility = System.Windows.Visibility.Hidden;
            }

            this.DataContext = _viewModel = new SelectImportShopViewModel(shop);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectShop != null)
            {
                if (!_onlyShop)
                {
                    // SelectShop is not null here, so its setter has run LoadProductStatus and
                    // AliProductStatus is set. The check applies only when statuses are offered:
                    // an empty array lets OK through with nothing selected.
                    if (_viewModel.AliProductStatus.Length > 0 && this.productStatus.SelectedItems.Count == 0)
                    {
                        MessageBoxHelper.ShowMessage("请选择要同步的产品状态！");
                        return;
                    }
                }

                this.SelectedShop = _viewModel.SelectShop;

                // Each selected item is cast to ProductStatus; selecting offline and auditing
                // gives a two-element array in the list's selection order. In shop-only mode it
                // holds whatever the hidden list has selected.
                this.SelectedStatus = (from ProductStatus v in (System.Collections.IEnumerable)this.productStatus.SelectedItems
                                       select v).ToArray();
                // Setting DialogResult closes a dialog opened with ShowDialog, and the caller
                // reads the two properties afterwards.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择店铺！");
            }
        }

        public ShopInfo SelectedShop { get; set; }

        public ProductStatus[] SelectedStatus { get; private set; }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// 店铺关系
    /// </summary>
    public class ShopInfo
    {
        /// <summary>
        /// Copies id, nickname and type from the shop; every call shown passes 0 as the wish shop
        /// id.
        /// </summary>
        public ShopInfo(JSON.GTA.Entity.OnlineShop shop, int wishShopId)
        {
            this.ShopId = shop.ShopId;
            this.ShopName = shop.Nickname;
            this.ShopType = shop.ShopType;
            this.WishShopId = wishShopId;
        }

        public long ShopId { get; set; }

        public string ShopName { get; set; }

        public JSON.GTA.API.Contract.ShopType ShopType { get; set; }

        public int WishShopId { get; set; }
    }
}
