/*
 * Shows an invoice's receiver address and lets the user switch between a read view and an edit
 * form. Assigning Value fills ReceiverName and TemporaryCountry from the invoice's receiver.
 * Edit_Click refreshes those two values and swaps the panels. Save_Click validates through the
 * IDataErrorInfo members, builds a WishReceiver from the form and sends it to
 * OrderBLL.UpdateAddress. Cancel_Click reloads the text boxes from their bindings. Validation
 * checks only ReceiverName and TemporaryCountry; the other address fields are read straight from
 * the text boxes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// Interaction logic for InvoiceReceiverInfo.xaml
    /// </summary>
    public partial class InvoiceReceiverInfo : UserControl, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Holds the PropertyChanged subscribers; the event's explicit accessors add and remove
        /// handlers here, and OnPropertyChanged invokes it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Registered with ValueChange as its change callback, so each new non-null invoice reloads
        /// the editable name and country.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(WishInvoice),
            typeof(InvoiceReceiverInfo), new UIPropertyMetadata(ValueChange));

        public InvoiceReceiverInfo()
        {
            InitializeComponent();
        }

        public WishInvoice Value
        {
            get
            {
                return (WishInvoice)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// A change to null is ignored, because Initial dereferences Value.Receiver.
        /// </summary>
        private static void ValueChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ((InvoiceReceiverInfo)sender).Initial();
            }
        }

        private void Initial()
        {
            ReceiverName = Value.Receiver.ReceiverName;
            // The country is looked up in the WishCountryInfo instance's indexer by the receiver's
            // country code.
            TemporaryCountry = WishCountryInfo.EnsureInstance()[Value.Receiver.Country];
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Error combines both validation messages; any non-blank text is shown to the user and
            // blocks the save.
            if (!string.IsNullOrWhiteSpace(Error))
            {
                MessageBoxHelper.ShowMessage(Error);
                return;
            }

            // Name and country come from the validated properties; the remaining fields are taken
            // from the text boxes as typed, with no checks.
            var receiver = new WishReceiver
            {
                ReceiverName = this.ReceiverName,
                City = this.txtCityName.Text,
                PhoneNumber = this.txtPhone.Text,
                ZipCode = this.txtPostalCode.Text,
                State = this.txtState.Text,
                Street1 = this.txtStreet1.Text,
                Street2 = this.txtStreet2.Text,
                Country = this.TemporaryCountry.CountryCode,
                CountryCnName = this.TemporaryCountry.CountryCnName,
                CountryName = this.TemporaryCountry.CountryEnName
            };
            OrderBLL.CreateInstance(AppContext.CurrentShop).UpdateAddress(Value, receiver);
            // Read mode returns only after UpdateAddress returns; if that call throws, the form
            // stays open.
            EndEdit();
        }

        /// <summary>
        /// Shows the read panel and the Edit button and hides the form with its Save and Cancel
        /// buttons; Edit_Click does the reverse.
        /// </summary>
        public void EndEdit()
        {
            read.Visibility = Visibility.Visible;
            edit.Visibility = Visibility.Visible;
            write.Visibility = Visibility.Collapsed;
            save.Visibility = Visibility.Collapsed;
            cancelEdit.Visibility = Visibility.Collapsed;
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Reloads name and country, so the nulls left by Cancel_Click don't carry over into a
            // new edit.
            ReceiverName = Value.Receiver.ReceiverName;
            TemporaryCountry = WishCountryInfo.EnsureInstance()[Value.Receiver.Country];

            read.Visibility = Visibility.Collapsed;
            write.Visibility = Visibility.Visible;
            edit.Visibility = Visibility.Collapsed;
            save.Visibility = Visibility.Visible;
            cancelEdit.Visibility = Visibility.Visible;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // UpdateTarget copies each binding's source value back into its box, which throws away
            // unsaved typing.
            txtName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtCityName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtPhone.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtPostalCode.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtState.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtStreet1.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtStreet2.GetBindingExpression(TextBox.TextProperty).UpdateTarget();

            // With these cleared, both validation messages apply until Edit_Click fills the values
            // again.
            ReceiverName = null;
            TemporaryCountry = null;
            EndEdit();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _receiverName;
        public string ReceiverName
        {
            get
            {
                return _receiverName;
            }
            set
            {
                if (_receiverName != value)
                {
                    _receiverName = value;
                }
                // Raised even when the value did not change, so bound views re-read it on every
                // assignment.
                OnPropertyChanged("ReceiverName");
            }
        }

        private Country _country;
        public Country TemporaryCountry
        {
            get
            {
                return _country;
            }
            set
            {
                if (_country != value)
                {
                    _country = value;
                }

                OnPropertyChanged("TemporaryCountry");
            }
        }

        public string Error
        {
            get
            {
                // Example: a blank name and a null country give both messages joined by a newline.
                // With only the country missing, the result is that single message, because blank
                // entries are filtered out.
                var error = new[] { this["ReceiverName"], this["Country"] };
                return string.Join(Environment.NewLine, error.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns a message only for "ReceiverName" when it is blank or whitespace, and for
        /// "Country" when TemporaryCountry is null; any other column name or valid value yields an
        /// empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ReceiverName":
                        {
                            if (string.IsNullOrWhiteSpace(this.ReceiverName))
                            {
                                return "收件人不能为空！";
                            }
                        }
                        break;
                    case "Country":
                        {
                            if (this.TemporaryCountry == null)
                            {
                                return "国家不能为空";
                            }
                        }
                        break;
                }

                return string.Empty;
            }
        }
    }
}
