/*
 * Holds the PayPal address and payment methods edited by the payment-terms model, and raises
 * PropertyChanged whenever a setter stores a different value so that bound views can refresh.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class TermsPaymentInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers live in this explicit backing field marked NonSerialized, so if the object is
        /// serialized its subscribers are not written with it.
        /// </summary>
        [NonSerialized]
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

        private string _payPalEmailAddress;

        public string PayPalEmailAddress
        {
            get { return _payPalEmailAddress; }
            set
            {
                if (_payPalEmailAddress != value)
                {
                    _payPalEmailAddress = value;
                    this.OnPropertyChanged("PayPalEmailAddress");
                }
            }
        }

        private string[] _paymentMethods;

        public string[] PaymentMethods
        {
            get { return _paymentMethods; }
            set
            {
                // This is a reference comparison: assigning a new array raises the event even when
                // its contents are equal, while changing elements of the current array raises
                // nothing.
                if (_paymentMethods != value)
                {
                    _paymentMethods = value;
                    this.OnPropertyChanged("PaymentMethods");
                }
            }
        }

        public TermsPaymentInfo(string payPal, string[] methods)
        {
            this.PayPalEmailAddress = payPal;
            this.PaymentMethods = methods;
        }
    }
}
