/*
 * User control for choosing which address an EbayInvoice's first contained order uses. The eBay
 * button marks that order's existing address as owned by eBay. The PayPal button builds a new
 * EbayAddress from the order's PayPal address and tags it as PayPal-owned. Both buttons pass the
 * invoice and the chosen address to an OrderBLL created for AppContext.CurrentShop when the
 * control is built. Only ContainOrders[0] is read or changed.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.CustomControlss
{
    public partial class OrderAddressLookOver : UserControl
    {
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(EbayInvoice), typeof(OrderAddressLookOver), new PropertyMetadata(null));
        private OrderBLL _bll = null;

        public OrderAddressLookOver()
        {
            // The OrderBLL is created before InitializeComponent and is tied to whichever shop is
            // current at construction time.
            _bll = OrderBLL.CreateInstance(AppContext.CurrentShop);
            this.InitializeComponent();
        }

        public EbayInvoice ItemSource
        {
            get { return (EbayInvoice)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        private void eBay_Click(object sender, RoutedEventArgs e)
        {
            if (ItemSource != null && ItemSource.Address != null)
            {
                // The order's existing address object is changed in place and then saved.
                this.ItemSource.ContainOrders[0].Address.AddressOwner = AddressOwnerCode.eBay;
                _bll.UpdateAddress(this.ItemSource, this.ItemSource.ContainOrders[0].Address);
            }
        }

        private void PayPal_Click(object sender, RoutedEventArgs e)
        {
            if (this.ItemSource != null)
            {
                // A blank PayPal name is treated as no PayPal address, so a message is shown
                // instead of saving.
                if (!string.IsNullOrWhiteSpace(this.ItemSource.ContainOrders[0].PaypalAddress.Name))
                {
                    EbayAddress address = new EbayAddress();
                    address.AddressOwner = AddressOwnerCode.PayPal;
                    address.CountryName = this.ItemSource.ContainOrders[0].PaypalAddress.CountryName;
                    address.Country = this.ItemSource.ContainOrders[0].PaypalAddress.Country;
                    address.CityName = this.ItemSource.ContainOrders[0].PaypalAddress.CityName;
                    address.Name = this.ItemSource.ContainOrders[0].PaypalAddress.Name;
                    address.Phone = this.ItemSource.ContainOrders[0].PaypalAddress.Phone;
                    address.PostalCode = this.ItemSource.ContainOrders[0].PaypalAddress.PostalCode;
                    address.StateOrProvince = this.ItemSource.ContainOrders[0].PaypalAddress.StateOrProvince;
                    address.Street1 = this.ItemSource.ContainOrders[0].PaypalAddress.Street1;
                    address.Street2 = this.ItemSource.ContainOrders[0].PaypalAddress.Street2;
                    // Every field except BuyerUserID is copied from the PayPal address, and
                    // BuyerUserID is taken from the order's eBay address.
                    address.BuyerUserID = this.ItemSource.ContainOrders[0].Address.BuyerUserID;
                    address.Email = this.ItemSource.ContainOrders[0].PaypalAddress.Email;
                    _bll.UpdateAddress(this.ItemSource, address);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.PaypalAddressNull);
                }
            }
        }
    }
}
