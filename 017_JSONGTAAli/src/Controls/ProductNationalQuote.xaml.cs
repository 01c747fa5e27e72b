/*
 * A lookless control that exposes a NationalQuoteConfiguration together with a minimum price, a
 * maximum price and a currency as dependency properties, leaving all display to its theme
 * template.
 */
namespace JSON.GTA.Ali.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using JSON.GTA.Ali.Entity;

    public class ProductNationalQuote : Control
    {
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(NationalQuoteConfiguration), typeof(ProductNationalQuote), new PropertyMetadata(null));
        public static readonly DependencyProperty MaxPriceProperty = DependencyProperty.Register("MaxPrice", typeof(double), typeof(ProductNationalQuote), new PropertyMetadata(0D));
        /// <summary>
        /// Registered without metadata, so Currency defaults to null while both prices default to
        /// 0.
        /// </summary>
        public static readonly DependencyProperty CurrencyProperty = DependencyProperty.Register("Currency", typeof(string), typeof(ProductNationalQuote));
        public static readonly DependencyProperty MinPriceProperty = DependencyProperty.Register("MinPrice", typeof(double), typeof(ProductNationalQuote), new PropertyMetadata(0D));

        static ProductNationalQuote()
        {
            // Points the default style key at this type so WPF looks up this control's own theme
            // style. Without it the base Control style applies and no template of its own is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductNationalQuote), new FrameworkPropertyMetadata(typeof(ProductNationalQuote)));
        }

        public NationalQuoteConfiguration Datas
        {
            get
            {
                return (NationalQuoteConfiguration)GetValue(DatasProperty);
            }

            set
            {
                SetValue(DatasProperty, value);
            }
        }

        public double MaxPrice
        {
            get
            {
                return (double)GetValue(MaxPriceProperty);
            }

            set
            {
                SetValue(MaxPriceProperty, value);
            }
        }

        public string Currency
        {
            get
            {
                return (string)GetValue(CurrencyProperty);
            }

            set
            {
                SetValue(CurrencyProperty, value);
            }
        }

        public double MinPrice
        {
            get
            {
                return (double)GetValue(MinPriceProperty);
            }

            set
            {
                SetValue(MinPriceProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            // Only defers to the base. No template parts are looked up, so the template needs no
            // named elements.
            base.OnApplyTemplate();
        }
    }
}
