/*
 * Backs a WPF control for editing the customs product rows of a shipment. Four dependency
 * properties carry its data: currency and unit option lists, the editable OrderProduct collection,
 * and the HS code suggestions. Typing in a code text box filters OnlineHsCodeBLL.OnlineHsCodeData
 * into HsCodeData. Choosing a suggestion copies its Value into the TextBox that the list view
 * carries in its Tag. Removing a row asks for confirmation and is refused while only one row
 * remains.
 */
#pragma warning disable 1591

namespace JSON.GTA.Logistics.SFExpress
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Collections.Generic;
    using System.Collections;
    using JSON.GTA.ControlLibrary;
    using System.Linq;
    using JSON.GTA.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.Controls;
    using System.Collections.ObjectModel;

    /// <summary>
    /// CustomsInfo
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        public static readonly DependencyProperty CurrencysProperty = DependencyProperty.Register("Currencys", typeof(IEnumerable<CurrencyCode>), typeof(CustomsInfo));

        public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units", typeof(IEnumerable<UnitCode>), typeof(CustomsInfo));


        /// <summary>
        /// Rows are removed from this collection in place, so bound views see each change through
        /// the ObservableCollection notifications.
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo));

        /// <summary>
        /// Holds the suggestion list. Each keystroke sets it to the filter result when that result
        /// passes IsEmptyAndGreaterThanZero, and to null otherwise.
        /// </summary>
        public static readonly DependencyProperty HsCodeDataProperty = DependencyProperty.Register("HsCodeData", typeof(List<HsCodeCommonModel>), typeof(CustomsInfo));


        public CustomsInfo()
        {
            this.InitializeComponent();
        }

        public IEnumerable<CurrencyCode> Currencys
        {
            get
            {
                return (IEnumerable<CurrencyCode>)this.GetValue(CurrencysProperty);
            }
            set
            {
                this.SetValue(CurrencysProperty, value);
            }
        }

        public IEnumerable<UnitCode> Units
        {
            get
            {
                return (IEnumerable<UnitCode>)this.GetValue(UnitsProperty);
            }
            set
            {
                this.SetValue(UnitsProperty, value);
            }
        }
        public ObservableCollection<OrderProduct> Datas
        {
            get
            {
                return (ObservableCollection<OrderProduct>)this.GetValue(DatasProperty);
            }
            set
            {
                this.SetValue(DatasProperty, value);
            }
        }

        public List<HsCodeCommonModel> HsCodeData
        {
            get
            {
                return (List<HsCodeCommonModel>)this.GetValue(HsCodeDataProperty);
            }
            set
            {
                this.SetValue(HsCodeDataProperty, value);
            }
        }

        /// <summary>
        /// The clicked button's Tag is expected to hold the OrderProduct it belongs to. When one
        /// row is left, the user gets a message instead of a confirmation, so this handler never
        /// empties the collection. When Datas is null, nothing happens.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            ControlLibrary.ImageButton sen = (ControlLibrary.ImageButton)sender;
            if (Datas != null)
            {
                if (Datas.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(JSON.GTA.Logistics.SFExpress.Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        var data = sen.Tag as OrderProduct;
                        Datas.Remove(data);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(JSON.GTA.Logistics.SFExpress.Properties.Resources.ProductContainsAtLeastOneCustoms);
                }
            }
        }

        /// <summary>
        /// The list view's Tag holds the TextBox to fill. A selection that is not an
        /// HsCodeCommonModel, such as a cleared selection giving null, leaves the text unchanged.
        /// </summary>
        private void _mult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MultiFonctionListView comobox = sender as MultiFonctionListView;
            TextBox textbox = comobox.Tag as TextBox;
            HsCodeCommonModel code = comobox.SelectedItem as HsCodeCommonModel;
            if (code != null)
            {
                textbox.Text = code.Value;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string SearchText = textBox.Text;
            // Contains is ordinal and case-sensitive and is tried on both the name and the code.
            // For example, the text "8471" keeps every entry whose Name or Value contains "8471",
            // while empty text matches every entry.
            var haveList = OnlineHsCodeBLL.OnlineHsCodeData.Where(o => o.Name.Contains(SearchText) || o.Value.Contains(SearchText)).ToList();
            if (haveList.IsEmptyAndGreaterThanZero())
            {
                // SetCurrentValue changes the effective value without replacing a binding that may
                // target HsCodeData, which SetValue would do.
                SetCurrentValue(HsCodeDataProperty, haveList);
            }
            else
            {
                SetCurrentValue(HsCodeDataProperty, null);
            }
        }

        /// <summary>
        /// Filters the same way as TextBox_TextChanged. It is declared with RoutedEventArgs so it
        /// can be wired to a routed event whose arguments are not TextChangedEventArgs.
        /// </summary>
        private void TextBox1_TextChanged(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string SearchText = textBox.Text;
            var haveList = OnlineHsCodeBLL.OnlineHsCodeData.Where(o => o.Name.Contains(SearchText) || o.Value.Contains(SearchText)).ToList();
            if (haveList.IsEmptyAndGreaterThanZero())
            {
                SetCurrentValue(HsCodeDataProperty, haveList);
            }
            else
            {
                SetCurrentValue(HsCodeDataProperty, null);
            }

          
        }

    }
}

#pragma warning restore 1591
