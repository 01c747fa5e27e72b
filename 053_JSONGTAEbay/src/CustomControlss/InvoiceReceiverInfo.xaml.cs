/*
 * A user control that shows and edits the shipping address of the EbayInvoice bound to Value.
 * BeginEdit and EndEdit switch between the read panel and the edit panel by toggling visibility.
 * Save builds a fresh EbayAddress from the text boxes and hands it with the invoice to
 * OrderBLL.UpdateAddress. Cancel re-reads the bound values to drop the typed changes. The PayPal
 * button runs UpdatePaypalAddress off the UI thread through ThreadProxy using the validated PayPal
 * accounts, and the progress bar stays visible until DefaultCallBack runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ebay.Views;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// Interaction logic for InvoiceReceiverInfo.xaml
    /// </summary>
    public partial class InvoiceReceiverInfo : UserControl, INotifyPropertyChanged
    {
        public InvoiceReceiverInfo()
        {
            // The business objects are bound to the shop that is current when the control is
            // built.
            _paypalBll = PayPalBLL.CreateInstance(AppContext.CurrentShop);
            _bll = OrderBLL.CreateInstance(AppContext.CurrentShop);
            countryBll = CountryBLL.EnsureInstance();
            InitializeComponent();
        }
        private OrderBLL _bll;
        private PayPalBLL _paypalBll;
        private CountryBLL countryBll;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The field: target applies NonSerialized to the backing field, which keeps subscribers
        /// out of serialized state.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Raised only when at least one handler is attached.
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Defaults to null. Save and the PayPal update both pass this invoice as it stands.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(EbayInvoice), typeof(InvoiceReceiverInfo), new PropertyMetadata(null));

        public EbayInvoice Value
        {
            get { return (EbayInvoice)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            BeginEdit();
        }

        public void BeginEdit()
        {
            // Each setting here is mirrored in EndEdit; the two methods must stay in step or both
            // panels could show at once.
            paypal.Visibility = Visibility.Collapsed;
            read.Visibility = Visibility.Collapsed;
            write.Visibility = Visibility.Visible;
            edit.Visibility = Visibility.Collapsed;
            save.Visibility = Visibility.Visible;
            cancelEdit.Visibility = Visibility.Visible;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A new address object is built rather than the bound one being changed, so nothing
            // reaches the invoice except through UpdateAddress.
            EbayAddress address = new EbayAddress();
            address.Name = txtName.Text;
            address.CityName = txtCityName.Text;
            address.BuyerUserID = txtBuyerID.Text;
            address.Email = txtEmail.Text;
            address.Phone = txtPhone.Text;
            address.PostalCode = txtPostalCode.Text;
            address.StateOrProvince = txtState.Text;
            address.Street1 = txtStreet1.Text;
            address.Street2 = txtStreet2.Text;
            address.CountryName = (cmbCountry.SelectedItem as Country).CountryEnName;
            // The country code string of the chosen Country is parsed by name into
            // EbayCountryCodeType.
            address.Country = (EbayCountryCodeType)Enum.Parse(typeof(EbayCountryCodeType), (cmbCountry.SelectedItem as Country).CountryCode);
            _bll.UpdateAddress(Value, address);
            EndEdit();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // UpdateTarget copies each source value back into its control, which overwrites the
            // unsaved text.
            txtName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtCityName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtEmail.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtPhone.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtPostalCode.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtState.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtStreet1.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtStreet2.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            cmbCountry.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateTarget();
            EndEdit();
        }

        public void EndEdit()
        {
            paypal.Visibility = Visibility.Visible;
            read.Visibility = Visibility.Visible;
            edit.Visibility = Visibility.Visible;
            write.Visibility = Visibility.Collapsed;
            save.Visibility = Visibility.Collapsed;
            cancelEdit.Visibility = Visibility.Collapsed;
        }
        public void DefaultCallBack(ThreadProxyCallbackResult obj)
        {
            // The progress bar is hidden whether the call failed or not.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            progressBar.IsShow = false;
        }

        private void paypal_Click(object sender, RoutedEventArgs e)
        {
            // Only accounts marked IsValidation are sent. If there are none, the account manager
            // opens modally and no update is attempted.
            var datas = _paypalBll.Datas.Where(d => d.IsValidation).ToArray();
            if (datas.Length > 0)
            {
                progressBar.IsShow = true;
                ThreadProxy.Execute<EbayInvoice, PaypalEmailInfo[]>(_bll.UpdatePaypalAddress, Value, datas, DefaultCallBack, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.PayPalNoDefaultValidation);
                PaypalAccountManager pam = new PaypalAccountManager();
                pam.ShowDialog();
            }
        }
    }
}
