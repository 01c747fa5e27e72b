/*
 * Replaces the PayPal address and payment methods on a product's payment terms. Each Info is
 * created for a shop and uses that shop's CategoryBLL to find which payment methods the chosen
 * site and category support, publishing them as SupportMethods. Validation through IDataErrorInfo
 * checks the site, category, address and selected methods. Reading Error while all of them pass
 * copies PaymentMethods into Methods, and Process applies Methods. So Error must be read with
 * valid input before Process, or Methods stays null.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Entity;
using JSON.GTA.BatchEditBase;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class AlterTermsPaymentProcessor : ProcessorBase<Model.TermsPaymentInfo, AlterTermsPaymentProcessor.Info>
    {

        private ONLINE_SHOP _currentShop;
        public AlterTermsPaymentProcessor(ONLINE_SHOP currentShop)
        {
            this._currentShop = currentShop;
        }
        public override string Title
        {
            get { return lang.AlterTermsPaymentProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterTermsPaymentProcessor"; }
        }



        protected override Info GetArgumentDefault()
        {
            return new Info(_currentShop);
        }

        /// <summary>
        /// Both fields are overwritten. Methods is the snapshot taken at the last passing Error
        /// read, so a selection changed after that read is not applied.
        /// </summary>
        protected override Model.TermsPaymentInfo Process(Model.TermsPaymentInfo value, Info argument)
        {
            value.PayPalEmailAddress = argument.PayPalEmailAddress;
            value.PaymentMethods = argument.Methods;
            return value;
        }


        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            CategoryBLL _categoryBLL;
            #region INotifyPropertyChanged 成员

            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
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
            #endregion

            public Info(ONLINE_SHOP currentShop)
            {
                // The cast converts ONLINE_SHOP to the OnlineShop type that EnsureInstances takes;
                // the service it returns supplies the feature data for category changes.
                _categoryBLL = CategoryBLL.EnsureInstances((JSON.GTA.Entity.OnlineShop)currentShop);

            }
            private int? _selectedSiteId;
            public int? SelectedSiteId
            {
                get { return _selectedSiteId; }
                set
                {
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
                get { return _categoryId; }
                set
                {
                    if (_categoryId != value)
                    {
                        _categoryId = value;
                        OnPropertyChanged("CategoryId");
                        // Set SelectedSiteId before CategoryId: this line reads .Value and throws
                        // while the site is null. After the refresh, the category's supported
                        // payment methods are republished.
                        _categoryBLL.RefreshFeature(CategoryId, SelectedSiteId.Value, false);

                        SupportMethods = _categoryBLL.FeatureData.PaymentMethod;
                    }
                }
            }

            private string[] _paymentMethods;
            public string[] PaymentMethods
            {
                get { return _paymentMethods; }
                set
                {
                    if (_paymentMethods != value)
                    {
                        _paymentMethods = value;
                        OnPropertyChanged("PaymentMethods");
                    }
                }
            }


            /// <summary>
            /// Null until Error is first read with all fields valid. After that it holds the
            /// PaymentMethods array from that moment.
            /// </summary>
            public string[] Methods
            {
                get;
                private set;
            }

            private string _payPalEmailAddress;
            public string PayPalEmailAddress
            {
                get { return _payPalEmailAddress; }
                set
                {
                    if (_payPalEmailAddress != value)
                    {
                        _payPalEmailAddress = value;
                        OnPropertyChanged("PayPalEmailAddress");
                    }
                }
            }




            private string[] _supportMethods;
            public string[] SupportMethods
            {
                get { return _supportMethods; }
                set
                {
                    if (_supportMethods != value)
                    {
                        _supportMethods = value;
                        OnPropertyChanged("SupportMethods");
                    }
                }
            }
            #region IDataErrorInfo 成员

            public string Error
            {
                get
                {
                    var error = string.Join(Environment.NewLine,
                        new string[] { 
                            this["SelectedSiteId"],
                            this["CategoryId"],
                            this["PayPalEmailAddress"],
                            this["PaymentMethods"]
                        }.Where(e => !string.IsNullOrWhiteSpace(e)));
                    // This side effect is the only place Methods is set, which ties Process and
                    // ToString to validation having passed.
                    if (string.IsNullOrWhiteSpace(error))
                    {
                        Methods = PaymentMethods;
                    }
                    return error;
                }
            }

            /// <summary>
            /// Returns the empty-value message for a null site, blank category, null or empty
            /// methods, or a blank address. A separate message is returned when the address fails
            /// the pattern. Unknown names return an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {

                        case "SelectedSiteId":
                            if (SelectedSiteId == null) return lang.EmptyValueMessage;
                            break;
                        case "CategoryId":
                            if (!string.IsNullOrWhiteSpace(CategoryId)) break;
                            return lang.EmptyValueMessage;
                        case "PaymentMethods":
                            if (PaymentMethods == null || PaymentMethods.Length == 0) return lang.EmptyValueMessage;
                            break;
                        case "PayPalEmailAddress":
                            if (string.IsNullOrWhiteSpace(PayPalEmailAddress)) return lang.EmptyValueMessage;
                            if (!VerifyPaypalEmail(PayPalEmailAddress)) return lang.PayPalEmailAddressNotNull;
                            break;
                    }
                    return string.Empty;
                }
            }

            public static bool VerifyPaypalEmail(string paypalEmail)
            {
                // The local part and the domain are letter-digit runs joined by single _, -, . or
                // | characters (the class also lists |), ending in a 2 or 3 letter label. Example:
                // a.b passes as a local part but a..b fails, and a four-letter final label fails.
                return Regex.IsMatch(paypalEmail, @"^([a-zA-Z0-9]+[_|\-|\.]?)*[a-zA-Z0-9]+@([a-zA-Z0-9]+[_|\-|\.]?)*[a-zA-Z0-9]+\.[a-zA-Z]{2,3}$");
            }
            #endregion

            public override string ToString()
            {
                // Lists the PayPal address, then each non-blank method on its own line. It reads
                // Methods, so it throws if called before a passing Error read.
                return string.Join(Environment.NewLine, PayPalEmailAddress, string.Join(Environment.NewLine, this.Methods.Where(str => !string.IsNullOrWhiteSpace(str))));
            }
        }
    }
}
