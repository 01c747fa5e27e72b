/*
 * Rebuilds the per-SKU national price rows of the bound NationalQuoteConfiguration whenever
 * SkuPrice is assigned. Datas must already be set, because the change callback reads it directly.
 * Each SKU becomes a fresh NationalQuotePrice built from its attribute list and price. Its country
 * prices are copied from the old row with the same attribute id/value sequence, or else taken from
 * the first old row with prices blanked. A null SkuPrice instead empties the attributes of the
 * existing rows when AttrHeader has entries.
 */
using JSON.GTA.Ali.Entity;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// NationalQuoteControls.xaml 的交互逻辑
    /// </summary>
    public partial class NationalQuoteControls : UserControl
    {
        public NationalQuoteControls()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(NationalQuoteConfiguration), typeof(NationalQuoteControls));
        public NationalQuoteConfiguration Datas
        {
            get { return (NationalQuoteConfiguration)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// The change callback is the only place rows are rebuilt. WPF does not raise it when the
        /// same collection instance is assigned again.
        /// </summary>
        public static readonly DependencyProperty SkuPriceProperty = DependencyProperty.Register("SkuPrice", typeof(ReadOnlyCollection<AliProductSkuPrice>), typeof(NationalQuoteControls), new PropertyMetadata(null, OnSkuPriceValueChanged));
        public ReadOnlyCollection<AliProductSkuPrice> SkuPrice
        {
            get { return (ReadOnlyCollection<AliProductSkuPrice>)GetValue(SkuPriceProperty); }
            set { SetValue(SkuPriceProperty, value); }
        }

        private static void OnSkuPriceValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NationalQuoteControls).OnSkuPriceValueChanged(e.OldValue, e.NewValue);
        }
        private void OnSkuPriceValueChanged(object oldValue, object newValue)
        {
            // A null value keeps the existing rows and replaces each row's attribute array with an
            // empty one.
            if (newValue == null)
            {
                if (Datas.AttrHeader != null && Datas.AttrHeader.Any()) //预览颜色和尺码的时候会清空AttrHeader，所以需要恢复
                {
                    foreach (var item in Datas.SkuPriceNational)
                    {
                        item.Attrs = new SkuAttribute[0];
                    }
                }

            }
            if (newValue is ReadOnlyCollection<AliProductSkuPrice>)
            {
                ReadOnlyCollection<AliProductSkuPrice> skuPrices = newValue as ReadOnlyCollection<AliProductSkuPrice>;


                //先备份原国家价格，要不然后面重生国家价格列表，把国家价格重置了
                var countryPriceBackup = Datas.SkuPriceNational.ToArray();

                // Rows are rebuilt in SkuPrice order. A SKU whose SkuPropertyList is null gets
                // null Attrs.
                Datas.SkuPriceNational = new ObservableCollection<NationalQuotePrice>();

                //重置国家价格列表
                foreach (AliProductSkuPrice skuPrice in skuPrices)
                {
                    NationalQuotePrice quotePrice = new NationalQuotePrice()
                    {
                        Attrs = skuPrice.SkuPropertyList?.Select(s => new SkuAttribute
                        {
                            AttributeId = s.AttrId,
                            AttributeName = s.Attr?.Names?.NameCn,
                            AttributeValue = s.DisplayAttrValue,
                            AttributeValueId = s.AttrValueId
                        }).ToArray(),
                        SkuPrice = skuPrice.SkuPrice
                    };
                    Datas.SkuPriceNational.AddForThread(quotePrice);
                }

                // With no old rows, the new rows keep whatever CountryPrices a new
                // NationalQuotePrice starts with.
                if (countryPriceBackup != null && countryPriceBackup.Any())
                {
                    //恢复原国家价格，如果没有在countryPrice[0]的基础上清空（重新从规则拿）
                    foreach (var item in Datas.SkuPriceNational)
                    {
                        bool find = false;
                        foreach (var countryPrice in countryPriceBackup)
                        {
                            // Rows match when their attributes, written as "id,valueId" pairs and
                            // joined by commas in order, give identical strings. For example,
                            // attributes (14,200),(5,361) yield "14,200,5,361", so the same pairs
                            // in another order do not match.
                            if (string.Join(",", item.Attrs.Select(a => string.Format("{0},{1}", a.AttributeId, a.AttributeValueId))) == string.Join(",", countryPrice.Attrs.Select(a => string.Format("{0},{1}", a.AttributeId, a.AttributeValueId))))
                            {
                                // New CountryPrice objects are created so the rebuilt row shares
                                // no price instances with the backed-up row.
                                var ncp = countryPrice.CountryPrices.Select(c => new CountryPrice
                                {
                                    CountryCode = c.CountryCode,
                                    Price = c.Price
                                });
                                item.CountryPrices = new ObservableCollection<CountryPrice>(ncp);
                                find = true;
                                // The first matching old row wins, and later duplicates are
                                // ignored.
                                break;
                            }
                        }
                        if (!find)
                        {
                            // An unmatched row gets the country codes of the first backed-up row
                            // with every Price set to null. This keeps the same set of countries
                            // while leaving the values empty.
                            var ncp = countryPriceBackup[0].CountryPrices.Select(c => new CountryPrice
                            {
                                CountryCode = c.CountryCode,
                                Price = null
                            });
                            item.CountryPrices = new ObservableCollection<CountryPrice>(ncp);
                        }
                    }
                }
            }
            // Runs for every change, including null, and only after the rows have been rebuilt or
            // their attributes cleared.
            Datas.getAttrHeader();
        }
    }
}
