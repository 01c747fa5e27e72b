/*
 * Shows the order filter fields offered for the current ShopType as checkboxes and keeps the
 * chosen filters in the OrderFilters dependency property, each one edited in a FilterItemEdit
 * dialog. Setting ShopType rebuilds the list of offered fields. Any new OrderFilters value,
 * whether it comes from a binding or from the click handlers here, re-checks the matching fields
 * and derives SelectShopIds from a ShopId filter. The handlers copy the array, change the copy and
 * assign a new array with SetCurrentValue, so the change callback fires and existing bindings are
 * not replaced by a local value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using JSON.GTA.Entity.Filter;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// FilterControl.xaml 的交互逻辑
    /// </summary>
    public partial class FilterControl : UserControl
    {
        public FilterControl()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Builds ItemsSource from every FilterFieldType value whose shop mask shares at least one
        /// flag with the current ShopType.
        /// </summary>
        void SetFilterItems()
        {
            List<FilterFieldType> fieldTypes = Enum.GetValues(typeof(FilterFieldType)).Cast<FilterFieldType>().ToList();

            // With ShopType.None it returns before touching ItemsSource, so whatever list was
            // shown before stays.
            if (ShopType == ShopType.None)
                return;

            // IsRemoveShop is read only here and has no change callback, so it must be set before
            // ShopType to take effect.
            if (IsRemoveShop)
                fieldTypes.Remove(FilterFieldType.ShopId);

            List<FilterFieldType> filterTypes = new List<FilterFieldType>();

            // Relies on each ShopType name also existing in FilterShopEnum; Enum.Parse throws
            // ArgumentException otherwise.
            FilterShopEnum filterShopEnum= (FilterShopEnum)Enum.Parse(typeof(FilterShopEnum), ShopType.ToString());

            foreach (FilterFieldType item in fieldTypes)
            {
                // Flag test: with a field mask of binary 0110 and a shop flag of 0010 the AND
                // gives 2, so the field is kept; a shop flag of 1000 gives 0 and the field is
                // dropped.
                if((item.GetFilterShopType()&filterShopEnum)>0)
                    filterTypes.Add(item);
                    
            }

            this.FilterItems.ItemsSource = filterTypes;


            
        }


        #region properties

        public ShopType ShopType
        {
            get { return (ShopType)GetValue(ShopTypeProperty); }
            set { SetValue(ShopTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShopType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShopTypeProperty =
            DependencyProperty.Register("ShopType", typeof(ShopType), typeof(FilterControl), new PropertyMetadata(ShopType.None, new PropertyChangedCallback(onShopTypeChanged)));

        /// <summary>
        /// Runs for each ShopType change, including the first one set from XAML or a binding.
        /// </summary>
        private static void onShopTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterControl uc = (FilterControl)d;

            uc.SetFilterItems();

        }

        public bool IsRemoveShop
        {
            get { return (bool)GetValue(IsRemoveShopProperty); }
            set { SetValue(IsRemoveShopProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsRemoveShop.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsRemoveShopProperty =
            DependencyProperty.Register("IsRemoveShop", typeof(bool), typeof(FilterControl), new PropertyMetadata(false));

        /// <summary>
        /// The chosen filters, one item per field; null means none are chosen.
        /// </summary>
        public OrderFilterItemModel[] OrderFilters
        {
            get { return (OrderFilterItemModel[])GetValue(OrderFiltersProperty); }
            set { SetValue(OrderFiltersProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OrderFilters.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OrderFiltersProperty =
            DependencyProperty.Register("OrderFilters", typeof(OrderFilterItemModel[]), typeof(FilterControl), new PropertyMetadata(null, new PropertyChangedCallback(OrderFilterChanged)));

        private static void OrderFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterControl uc = (FilterControl)d;
            uc.OrderFilterChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Syncs the checkbox selection and SelectShopIds to a newly assigned filter array.
        /// </summary>
        private void OrderFilterChanged(object oldValue, object newValue)
        {

            if (newValue != null)
            {

                OrderFilterItemModel[] newFilters = newValue as OrderFilterItemModel[];

                // Checks exactly the fields that have a filter, so a new array also unchecks
                // fields that are no longer present.
                FilterItems.SelectedItems = newFilters.Select(s => s.FilterField);


                // Without a ShopId filter, any shop selection left from an earlier array is
                // cleared.
                if (!newFilters.Contains(s => s.FilterField == FilterFieldType.ShopId))
                {
                    this.SetCurrentValue(SelectShopIdsProperty, null);
                }
                else
                {
                    foreach (OrderFilterItemModel f in newFilters)
                    {
                        if (f.FilterField == FilterFieldType.ShopId)
                        {
                            StringArrayTypeModel typeModel = OrderFilterItemHelper.OrderFilterItemConverter(f) as StringArrayTypeModel;

                            // A ShopId filter with no data leaves SelectShopIds unchanged.
                            if (typeModel.Datas?.Any() == true)
                            {
                                // Each entry must be an integer string; int.Parse throws
                                // FormatException otherwise.
                                List<int> SelectIds = typeModel.Datas.Select(s => int.Parse(s)).ToList();

                                // Order is ignored: current [3,5] and new [5,3] pass both tests
                                // (all contained, 2 equals 2), so the loop breaks and no change is
                                // raised.
                                if (this.SelectShopIds != null)
                                    if (SelectIds.All(this.SelectShopIds.Contains) && SelectIds.Count == this.SelectShopIds.Count)
                                        break;

                                this.SetCurrentValue(SelectShopIdsProperty, SelectIds);
                            }
                        }
                    }

                }
            }

            // Clearing the whole filter array also clears the shop selection.
            if(oldValue!=null&&newValue==null)
            {
                this.SetCurrentValue(SelectShopIdsProperty, null);
            }

        }

        /// <summary>
        /// Derived from the ShopId filter in OrderFilters; it has no change callback of its own.
        /// </summary>
        public List<int> SelectShopIds
        {
            get { return (List<int>)GetValue(SelectShopIdsProperty); }
            set { SetValue(SelectShopIdsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectShopIds.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectShopIdsProperty =
            DependencyProperty.Register("SelectShopIds", typeof(List<int>), typeof(FilterControl), new PropertyMetadata(null,null));

        #endregion

        #region ui event

        /// <summary>
        /// The hyperlink's Tag carries the filter to edit. Confirming the dialog with empty
        /// FilterJson deletes that filter, and any other result replaces it at the same position.
        /// </summary>
        private void EditFilter_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hl = (Hyperlink)sender;

            OrderFilterItemModel filter = hl.Tag as OrderFilterItemModel;

            if (filter != null)
            {
                List<OrderFilterItemModel> items = new List<OrderFilterItemModel>();

                if (OrderFilters != null)
                {
                    items.AddRange(this.OrderFilters);
                }

                FilterItemEdit filterItemEdit = new FilterItemEdit(filter, ShopType);

                if (filterItemEdit.ShowDialog() == true)
                {
                    if (string.IsNullOrEmpty(filterItemEdit.FilterItem.FilterJson))
                    {
                        int removaIndex = items.IndexOf(filter);
                        items.RemoveAt(removaIndex);
                    }
                    else {
                        int editIndex = items.IndexOf(filter);
                        items[editIndex] = filterItemEdit.FilterItem;
                    }

                    
                    // A new array reference is needed for the property system to see a change and
                    // run OrderFilterChanged.
                    this.SetCurrentValue(OrderFiltersProperty, items.ToArray());
                   
                }
            }
        }



        /// <summary>
        /// The checkbox Tag holds a FilterFieldType name. Checking the box opens the editor for a
        /// new filter of that field, and unchecking it asks for confirmation before removing it.
        /// </summary>
        private void AddOrRemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;

            FilterFieldType fieldType = (FilterFieldType)Enum.Parse(typeof(FilterFieldType), cb.Tag.ToString());

            List<OrderFilterItemModel> items = new List<OrderFilterItemModel>();

            if (OrderFilters != null)
            {
                items.AddRange(this.OrderFilters);
            }

            if (cb.IsChecked == true)
            {
                FilterItemEdit filterItemEdit = new FilterItemEdit(new OrderFilterItemModel() { FilterField =fieldType }, ShopType);

                if (filterItemEdit.ShowDialog() == true)
                {
                    // The filter is added only when the dialog is confirmed with non-empty
                    // FilterJson; on cancel or empty JSON the box is unchecked again so it matches
                    // OrderFilters.
                    if (!string.IsNullOrEmpty(filterItemEdit.FilterItem.FilterJson))
                    {

                        items.Add(filterItemEdit.FilterItem);

                        this.SetCurrentValue(OrderFiltersProperty, items.ToArray());
                    }
                    else
                        cb.IsChecked = false;

                }
                else
                    cb.IsChecked = false;
            }
            else
            {
                if (MessageBoxHelper.ConfirmYesNo($"确定移除{fieldType.GetGtaAttributeDisplayName()}", null))
                {
                    // Only the first filter for this field is removed, which is enough because
                    // each field has at most one checkbox entry.
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].FilterField == fieldType)
                        {
                            items.RemoveAt(i);
                            break;
                        }
                    }


                    this.SetCurrentValue(OrderFiltersProperty, items.ToArray());
                }
                else
                {
                    // Declining the confirmation re-checks the box, and OrderFilters is left
                    // untouched.
                    cb.IsChecked = true;
                }

            }

        }

        #endregion

    }
}
