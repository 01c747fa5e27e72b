/*
 * Dialog for splitting part of an order packet into a new package. Each product is wrapped in an
 * ItemInfo that starts at its full quantity and offers choices from 1 up to that quantity.
 * SplitProducts turns the selected rows into products carrying the chosen quantities. OK_Click
 * checks that something is selected, that not everything is moved at full quantity, and that
 * custom-order products are not left in a package without the buyer's ordered products.
 */
using JSON.GTA;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SplitPackage.xaml 的交互逻辑
    /// </summary>
    public partial class SplitPackage : BaseWindow
    {
        /// <summary>
        /// Set only by the parameterized constructor; the parameterless one leaves both fields
        /// null.
        /// </summary>
        OrderPacketInfo _packetInfo;
        ItemInfo[] _items;

        public SplitPackage()
        {
            InitializeComponent();
        }

        public SplitPackage(OrderPacketInfo packetInfo) : this()
        {
            if (packetInfo == null) { throw new ArgumentNullException("packetInfo"); }
            this._packetInfo = packetInfo;
            // One ItemInfo per packet product, in the same order, used as the list's ItemsSource.
            this._items = new ItemInfo[this._packetInfo.PacketOrderProductList.Length];
            for (var i = 0; i < this._items.Length; i++)
            {
                this._items[i] = new ItemInfo(this._packetInfo.PacketOrderProductList[i]);
            }
            this.productList.ItemsSource = this._items;
        }

        /// <summary>
        /// Recomputed on every read from the current selection, so each access produces new
        /// objects.
        /// </summary>
        public PacketOrderProduct[] SplitProducts
        {
            get
            {
                return this.productList.SelectedItems.OfType<ItemInfo>()
                    .Select(this.ConverterTo)
                    .ToArray();
            }
        }

        private PacketOrderProduct ConverterTo(ItemInfo item)
        {
            // Clone is called on the row's product, and the returned object's Quantity is replaced
            // by the chosen quantity.
            PacketOrderProduct packetOrderProduct = item.Data.Clone();
            packetOrderProduct.Quantity = item.SelectedQuantity;
            return packetOrderProduct;
        }

        // called by xaml
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.productList.SelectAll();
            }
            else
            {
                this.productList.UnselectAll();
            }
        }

        // called by xaml
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.productList.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NotSelectedProductMessage);
                return;
            }
            // Selecting every row with every row at its full quantity would move the whole packet,
            // so this is rejected. For example, two rows at 2 of 2 and 1 of 1, both selected, are
            // refused.
            if (this.productList.SelectedItems.Count == this.productList.Items.Count
                && this._items.FirstOrDefault(item => item.SelectedQuantity != item.Data.Quantity) == null)
            {
                MessageBoxHelper.ShowMessage(lang.NotSelectedAllProductAndAllQuantityMessage);
                return;
            }
            //如果当前拆分中有定制产品 则 每个包裹里都需要买家所购买的产品
            if (this._items.Contains(item => item.Data?.Product?.IsCustomOrderPro == true))
            {
                //拆分的包裹中是否同时存在定制与非定制
                bool isHasCustom = this.SplitProducts.Select(s => s.Product.IsCustomOrderPro).Distinct().Count() > 1;
                if (isHasCustom == false)
                {
                    //全部都是定制
                    if (this.SplitProducts.FirstOrDefault().Product.IsCustomOrderPro)
                    {
                        MessageBoxHelper.ShowMessage("每个包裹里都需要包含买家下单的产品！");
                        return;
                    }

                    //全部都不是定制
                    if (this.SplitProducts.Sum(s => s.Quantity) == this._items.Where(s => s.Data.Product.IsCustomOrderPro == false).Sum(s => s.Data.Quantity))
                    {
                        MessageBoxHelper.ShowMessage("每个包裹里都需要包含买家下单的产品！");
                        return;
                    }
                }
            }
            this.DialogResult = true;
        }

        // called by xaml
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// One list row: the packet product, its chosen quantity and the allowed quantity choices.
        /// </summary>
        private class ItemInfo : INotifyPropertyChanged
        {
            int _selectedQuantity;

            public ItemInfo(PacketOrderProduct data)
            {
                if (data == null) { throw new ArgumentNullException("data"); }
                this.Data = data;
                // Starts at the full quantity. With a quantity of 0, the setter returns early
                // because the backing field already holds 0.
                this.SelectedQuantity = data.Quantity;
                // Choices run from 1 to Quantity. A quantity of 3 gives [1, 2, 3], and a quantity
                // of 0 gives an empty array.
                this.Quantities = new int[data.Quantity];
                for (var i = 0; i < data.Quantity; i++)
                {
                    this.Quantities[i] = i + 1;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName) {
                if (this.PropertyChanged != null) {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public PacketOrderProduct Data { get; private set; }

            public int SelectedQuantity
            {
                get { return this._selectedQuantity; }
                set {
                    if (this._selectedQuantity == value) return;
                    // Only the upper bound is enforced here; values above the product's quantity
                    // throw.
                    if (value > this.Data.Quantity)
                    {
                        throw new Exception(lang.SelectedQuantityOutOfRangeExceptionMessage);
                    }
                    this._selectedQuantity = value;
                    this.OnPropertyChanged("SelectedQuantity");
                }
            }

            public int[] Quantities { get; private set; }
        }
    }
}
