/*
 * Lets the user build a list of order filters. A checkbox per FilterFieldEnum value opens the
 * EditFilterItem dialog to add a filter or asks to confirm its removal, and a hyperlink reopens
 * the dialog to edit or drop an existing filter. Each change copies OrderFilters into a new list
 * and stores a new array with SetCurrentValue, which runs OrderFilterChanged. That callback marks
 * the chosen fields in FilterItems and derives SelectShopIds from the shop filter's string data.
 * IsRemoveShop takes the shop field out of the choices.
 */
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// OrderFilterControl.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterControl : UserControl
    {
        public OrderFilterControl()
        {
            this.InitializeComponent();
            this.SetFilterItems();
        }

        /// <summary>
        /// Builds the choices from every enum value in declaration order. In the constructor,
        /// IsRemoveShop normally still has its default false, because values given where the
        /// control is used are applied after construction. The shop field therefore stays until the
        /// property callback runs this again.
        /// </summary>
        private void SetFilterItems()
        {
            var items = Enum.GetValues(typeof(FilterFieldEnum)).Cast<FilterFieldEnum>().ToList();
            if (this.IsRemoveShop)
            {
                items.Remove(FilterFieldEnum.店铺);
            }
            this.FilterItems.ItemsSource = items;
        }

        public static readonly DependencyProperty IsRemoveShopProperty =
     DependencyProperty.Register("IsRemoveShop", typeof(bool), typeof(OrderFilterControl), new PropertyMetadata(false, OnIsRemoveShopChanged));

        public bool IsRemoveShop
        {
            get { return (bool)GetValue(IsRemoveShopProperty); }
            set { SetValue(IsRemoveShopProperty, value); }
        }

        private static void OnIsRemoveShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OrderFilterControl).OnIsRemoveShopChanged();
        }

        /// <summary>
        /// Rebuilds the choice list only when the flag is true.
        /// </summary>
        private void OnIsRemoveShopChanged()
        {
            if (this.IsRemoveShop)
            {
                this.SetFilterItems();
            }
        }

        /// <summary>
        /// 订单筛选条件
        /// </summary>
        public OrderFilterItem[] OrderFilters
        {
            get { return (OrderFilterItem[])GetValue(OrderFiltersProperty); }
            set { SetValue(OrderFiltersProperty, value); }
        }

        public static readonly DependencyProperty OrderFiltersProperty =
            DependencyProperty.Register("OrderFilters", typeof(OrderFilterItem[]), typeof(OrderFilterControl), new PropertyMetadata(null, OrderFilterChanged));

        private static void OrderFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OrderFilterControl).OrderFilterChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Runs on every new OrderFilters value. The field of each filter goes to
        /// FilterItems.SelectedItems so those fields are marked. A null array clears SelectShopIds
        /// only when an earlier array existed, and two nulls in a row do nothing.
        /// </summary>
        private void OrderFilterChanged(object oldValue, object newValue)
        {
            if (newValue != null)
            {
                var values = newValue as OrderFilterItem[];
                this.FilterItems.SelectedItems = values.Select(s => s.FilterField);
                // With no shop filter, the shop selection is cleared and nothing else is done.
                if (!values.Contains(s => s.FilterField == FilterFieldEnum.店铺))
                {
                    this.SetCurrentValue(SelectShopIdsProperty, null);
                    return;
                }
                foreach (var filter in values)
                {
                    if (filter.FilterField == FilterFieldEnum.店铺)
                    {
                        // The shop filter converts to a StringArrayModel whose strings are parsed
                        // into SelectShopIds. int.Parse throws on any entry that is not a whole
                        // number. If Datas is null or empty, SelectShopIds keeps its previous
                        // value.
                        var strArr = Entity.FilterType.OrderFilterItemHelper.OrderFilterItemConverter(filter) as Entity.FilterType.StringArrayModel;
                        if (strArr.Datas?.Any() == true)
                        {
                            var sIds = strArr.Datas.Select(s => int.Parse(s)).ToList();
                            // Skips the update when the parsed ids match the current list in any
                            // order. For example, parsed [3, 5] against current [5, 3] sets
                            // nothing, so no change notification is raised. This return leaves the
                            // whole method, not just the loop.
                            if (this.SelectShopIds != null && sIds.All(this.SelectShopIds.Contains) && sIds.Count == this.SelectShopIds.Count)
                            {
                                return;
                            }
                            this.SetCurrentValue(SelectShopIdsProperty, sIds);
                        }
                    }
                }
            }
            else if (oldValue != null && newValue == null)
            {
                this.SetCurrentValue(SelectShopIdsProperty, null);
            }
        }

        public List<int> SelectShopIds
        {
            get { return (List<int>)GetValue(SelectShopIdsProperty); }
            set { SetValue(SelectShopIdsProperty, value); }
        }
        public static readonly DependencyProperty SelectShopIdsProperty =
            DependencyProperty.Register("SelectShopIds", typeof(List<int>), typeof(OrderFilterControl), new PropertyMetadata(null));

        //编辑
        private void EditFilter_Click(object sender, RoutedEventArgs e)
        {
            var tag = (sender as Hyperlink).Tag;
            var fi = tag as OrderFilterItem;
            if (fi != null)
            {
                // Works on a copy. Storing a new array instead of editing the old one gives the
                // property a different value, which is what makes OrderFilterChanged run.
                var orderFilters = new List<OrderFilterItem>();
                if (this.OrderFilters != null)
                {
                    orderFilters.AddRange(this.OrderFilters);
                }
                var eve = new Views.EditFilterItem(fi);

                if (eve.ShowDialog() == true)
                {
                    // An accepted dialog with empty FilterJson removes the filter. Otherwise the
                    // edited item replaces the original at the position found by IndexOf, so the
                    // other filters keep their order.
                    if (string.IsNullOrEmpty(eve.FilterItem.FilterJson))
                    {
                        var index = orderFilters.IndexOf(fi);
                        orderFilters.RemoveAt(index);
                    }
                    else
                    {
                        var index = orderFilters.IndexOf(fi);
                        orderFilters[index] = eve.FilterItem;
                    }
                    // SetCurrentValue changes the value without replacing a binding set on
                    // OrderFilters.
                    this.SetCurrentValue(OrderFiltersProperty, orderFilters.ToArray());
                }


            }
        }

        //封装订单条件筛选
        private void AddOrRemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            // The checkbox Tag holds an enum member name as text, and Enum.Parse throws if it
            // matches none.
            var enumType = (FilterFieldEnum)Enum.Parse(typeof(FilterFieldEnum), cb.Tag.ToString());
            var orderFilters = new List<OrderFilterItem>();
            if (this.OrderFilters != null)
            {
                orderFilters.AddRange(this.OrderFilters);
            }
            // IsChecked already holds the state after the click, so true means the user is adding
            // this field.
            if (cb.IsChecked == true)
            {
                var eve = new Views.EditFilterItem(new OrderFilterItem() { FilterField = enumType });
                if (eve.ShowDialog() == true)
                {
                    if (!string.IsNullOrEmpty(eve.FilterItem.FilterJson))
                    {
                        orderFilters.Add(eve.FilterItem);
                        this.SetCurrentValue(OrderFiltersProperty, orderFilters.ToArray());
                    }
                    else
                    {
                        // A dialog that returns no FilterJson, or is cancelled below, undoes the
                        // tick. Setting IsChecked in code does not raise Click, so this handler
                        // does not run again.
                        cb.IsChecked = false;
                    }
                }
                else
                {
                    cb.IsChecked = false;
                }
            }
            else
            {
                if (MessageBoxHelper.ConfirmYesNo("确定移除" + DisplayHelper.GetDisplayName(enumType), null))
                {
                    // Removes only the first filter for this field, then stores the shortened
                    // array.
                    for (var index = 0; index < orderFilters.Count; index++)
                    {
                        var filter = orderFilters[index];
                        if (filter.FilterField == enumType)
                        {
                            orderFilters.RemoveAt(index);
                            break;
                        }
                    }
                    this.SetCurrentValue(OrderFiltersProperty, orderFilters.ToArray());
                }
                else
                {
                    // Declining the confirmation puts the tick back, because the click had already
                    // cleared it.
                    cb.IsChecked = true;
                }
            }
        }

    }
}
