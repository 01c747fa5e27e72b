/*
 * Sets the PayPal address and the payment methods on a TermsPaymentInfo. The Info argument is a
 * bindable form: choosing a site and then a category asks CategoryBLL for that category's features
 * and fills SupportMethods, and the user picks PaymentMethods and enters an address. Only when
 * reading Error finds no message is PaymentMethods copied into Methods, which Process applies, so
 * until then Methods stays null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BatchEdit.Model;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class AlterTermsPaymentProcessor : JSON.GTA.BatchEditBase.ProcessorBase<TermsPaymentInfo, AlterTermsPaymentProcessor.Info>
    {
        private readonly OnlineShop _currentShop;
        public AlterTermsPaymentProcessor(OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get { return lang.AlterTermsPaymentProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterTermsPaymentProcessor"; }
        }

        protected override AlterTermsPaymentProcessor.Info GetArgumentDefault()
        {
            // Each default argument is built against the current shop, and Info uses that shop to
            // obtain its CategoryBLL.
            return new Info(_currentShop);
        }

        protected override TermsPaymentInfo Process(TermsPaymentInfo value, Info argument)
        {
            // Both fields are overwritten on the incoming object, which is then returned. Methods,
            // not PaymentMethods, is applied, so a selection made after the last clean Error read
            // is ignored.
            value.PayPalEmailAddress = argument.PayPalEmailAddress;
            value.PaymentMethods = argument.Methods;
            return value;
        }

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// NonSerialized must target a field, which is why the event uses an explicit backing
            /// field with its own add and remove accessors.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private readonly CategoryBLL _categoryBLL;
            public Info(OnlineShop currentShop)
            {
                _categoryBLL = Ebay.BLL.CategoryBLL.EnsureInstances(currentShop);
            }

            private int? _selectedSiteId;
            public int? SelectedSiteId
            {
                get
                {
                    return _selectedSiteId;
                }
                set
                {
                    // Setters compare before assigning, so PropertyChanged fires only on a real
                    // change; arrays compare by reference, so a new array with the same items
                    // still raises it.
                    if (_selectedSiteId != value)
                    {
                        _selectedSiteId = value;
                        OnPropertyChanged("SelectedSiteId");
                    }
                }
            }

            private string _categoryId;
            public string CategoryId
            {
                get
                {
                    return _categoryId;
                }
                set
                {
                    if (_categoryId != value)
                    {
                        _categoryId = value;
                        this.OnPropertyChanged("CategoryId");
                        // SelectedSiteId must be set first, because with no site .Value throws
                        // InvalidOperationException. After the refresh, SupportMethods takes the
                        // payment methods from FeatureData.
                        _categoryBLL.RefreshFeature(CategoryId, SelectedSiteId.Value, false);
                        SupportMethods = _categoryBLL.FeatureData.PaymentMethod;
                    }
                }
            }

            private string[] _paymentMethods;
            public string[] PaymentMethods
            {
                get
                {
                    return _paymentMethods;
                }
                set
                {
                    if (_paymentMethods != value)
                    {
                        _paymentMethods = value;
                        this.OnPropertyChanged("PaymentMethods");
                    }
                }
            }

            /// <summary>
            /// Holds the last PaymentMethods accepted by a clean Error check; Process and ToString
            /// use it.
            /// </summary>
            public string[] Methods { get; private set; }

            private string _payPalEmailAddress;
            public string PayPalEmailAddress
            {
                get
                {
                    return _payPalEmailAddress;
                }
                set
                {
                    if (_payPalEmailAddress != value)
                    {
                        _payPalEmailAddress = value;
                        this.OnPropertyChanged("PayPalEmailAddress");
                    }
                }
            }

            private string[] _supportMethods;
            public string[] SupportMethods
            {
                get
                {
                    return _supportMethods;
                }
                set
                {
                    if (_supportMethods != value)
                    {
                        _supportMethods = value;
                        OnPropertyChanged("SupportMethods");
                    }
                }
            }

            public string Error
            {
                get
                {
                    // The indexer's message for each field is gathered, blank ones are dropped and
                    // the rest are joined with newlines. For example, a missing site and a bad
                    // address give two lines.
                    string[] tmp = {
                    this["SelectedSiteId"],
                    this["CategoryId"],
                    this["PayPalEmailAddress"],
                    this["PaymentMethods"]
                };
                    string str = string.Join(Environment.NewLine, tmp.Where((e) => !string.IsNullOrWhiteSpace(e)));
                    if (string.IsNullOrWhiteSpace(str))
                    {
                        // Reading Error has a side effect: a fully valid form commits the current
                        // PaymentMethods into Methods.
                        Methods = PaymentMethods;
                    }
                    return str;
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SelectedSiteId": return SelectedSiteId.HasValue ? string.Empty : lang.EmptyValueMessage;
                        case "CategoryId": return string.IsNullOrWhiteSpace(CategoryId) ? lang.EmptyValueMessage : string.Empty;
                        case "PaymentMethods": return (PaymentMethods == null || PaymentMethods.Length == 0) ? lang.EmptyValueMessage : string.Empty;
                        case "PayPalEmailAddress":
                            // A blank address gets the empty-value message; any other address must
                            // pass VerifyPaypalEmail.
                            if (string.IsNullOrWhiteSpace(PayPalEmailAddress))
                            {
                                return lang.EmptyValueMessage;
                            }
                            else if (!VerifyPaypalEmail(PayPalEmailAddress))
                            {
                                return lang.PayPalEmailAddressNotNull;
                            }
                            else
                            {
                                return string.Empty;
                            }
                    }
                    return string.Empty;
                }
            }

            public static bool VerifyPaypalEmail(string paypalEmail)
            {
                string pattern = @"^([a-zA-Z0-9]+[_|\-|\.]?)*[a-zA-Z0-9]+@([a-zA-Z0-9]+[_|\-|\.]?)*[a-zA-Z0-9]+\.[a-zA-Z]{2,3}$";
                return Regex.IsMatch(paypalEmail, pattern);
            }

            public override string ToString()
            {
                // The address comes first, then each non-blank accepted method on its own line.
                // Methods must already be committed through Error, because Where throws on null.
                string[] tmp = 
                {
                    PayPalEmailAddress,
                    string.Join(Environment.NewLine, Methods.Where((str) => !string.IsNullOrWhiteSpace(str)))
                };
                return string.Join(Environment.NewLine, tmp);
            }
        }
    }
}
