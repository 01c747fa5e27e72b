/*
 * A WPF user control that exposes a bindable Shippings dependency property and keeps a typed copy
 * of it; each change runs the registered static callback, which forwards to an instance handler
 * that stores the new value as a CountryShipping array.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// ProductShippingInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ProductShippingInfo : UserControl, INotifyPropertyChanged
    {
        public ProductShippingInfo()
        {
            this.InitializeComponent();
        }

        #region Event Handler

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyChanged)
        {
            // With no subscribers the event is null, so raising it unchecked would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// Registered under the name Shippings, which bindings and the wrapper property use; the
        /// default is null and every change runs OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty ProductProperty = DependencyProperty.Register("Shippings", typeof(object), typeof(ProductShippingInfo), new PropertyMetadata(null, OnValueChanged));

        private JSON.GTA.Wish.Entity.CountryShipping[] _product;

        public object Shippings
        {
            get
            {
                return this.GetValue(ProductProperty);
            }
            set
            {
                this.SetValue(ProductProperty, value);
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductShippingInfo)d).OnValueChanged(e.OldValue, e.NewValue);
        }

        private void OnValueChanged(object oldValue, object newValue)
        {
            // Any value that is not a CountryShipping array, including null, leaves the field
            // null.
            _product = newValue as JSON.GTA.Wish.Entity.CountryShipping[];
        }

        #endregion
    }
}
