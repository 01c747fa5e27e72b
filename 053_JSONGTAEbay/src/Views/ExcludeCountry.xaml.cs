/*
 * Lets the user pick shipping locations to exclude from the EbayGeteBayDetails location list. The
 * constructor clears every prior selection, groups the locations by Region into
 * ExcludeShippingDictionary and then loads the XAML. Each region's template holds a "batchChoice"
 * CheckBox, an "options" TextBlock and a "subMenu" ListBox, which are found at run time with
 * FindFirstVisualChild. The region checkbox selects or clears its whole list, list selection keeps
 * that checkbox in sync, and a hyperlink expands or collapses the list. OK collects the Location
 * of each selected entry into ExclCountrys and closes the dialog with true.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA.API.Contract;


namespace JSON.GTA.Ebay.Views
{
    public partial class ExcludeCountry : BaseWindow
    {
        private EbayGeteBayDetails _eBayDetails;//获取DataContext,方便之后存储
        public ExcludeCountry(EbayGeteBayDetails eBayDetails)
        {
            //初始化不可选择位置的选中状态
            foreach (var ex in eBayDetails.ExcludeShippingLocationDetails.Where(val => val.IsSelect)) { ex.IsSelect = false;}
            DataContext = _eBayDetails = eBayDetails;
            // The dictionary is built before InitializeComponent, so it already exists when the
            // XAML loads.
            CountryGrouping(eBayDetails);
            InitializeComponent();
        }

        public Dictionary<string, List<EbayExcludeShippingLocationDetails>> ExcludeShippingDictionary { get; set; }
        /// <summary>
        /// 分组区域
        /// </summary>
        /// <param name="geteBay"></param>
        private void CountryGrouping(EbayGeteBayDetails geteBay)
        {
            ExcludeShippingDictionary = new Dictionary<string, List<EbayExcludeShippingLocationDetails>>();
            foreach (EbayExcludeShippingLocationDetails countryItem in geteBay.ExcludeShippingLocationDetails)
            {             
                // Regions keep the order in which they first appear, and each region's list keeps
                // the source order of its locations.
                if (ExcludeShippingDictionary.Keys.Contains(countryItem.Region))
                {
                    ExcludeShippingDictionary[countryItem.Region].Add(countryItem);
                }
                else
                {
                    ExcludeShippingDictionary.Add(countryItem.Region, new List<EbayExcludeShippingLocationDetails>());
                    ExcludeShippingDictionary[countryItem.Region].Add(countryItem);
                }                     
            }
        }

        //而偏离视野树 查找出checkbox
        private T FindFirstVisualChild<T>(DependencyObject obj, string childName)  
        {
            // Depth-first search: each child is tested by type and Name, then searched itself
            // before its next sibling, so the first match in document order wins; default(T),
            // which is null for these control types, means nothing matched.
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(obj); index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, index);

                if (child != null && child is T)
                {
                    if (child.GetValue(Control.NameProperty).ToString() == childName)
                    {
                        return (T)(object)child;
                    }
                }
                var result = FindFirstVisualChild<T>(child, childName);
                if (result != null) { return result; }
            }
            return default(T);
        }
        private void ExcludeCountrySub_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Grid ExcludeGird; 
            ListBox lsb = (ListBox)sender;
            //SelectionChanged事件中快速查找ListBox所属Template中的指定Control。
            bool success = ControlExpand.TryFindElement<Grid>(lsb, out ExcludeGird);
            var checkBox = FindFirstVisualChild<CheckBox>(ExcludeGird, "batchChoice");

            // The batch checkbox is checked only when every item in the list is selected; for
            // example, 3 of 4 selected unchecks it.
            if (lsb.Items.Count != lsb.SelectedItems.Count)
            {
                checkBox.IsChecked = false; 
                return;
            }
            checkBox.IsChecked = true;
        }
        private void ExcludeCountry_OK_Click(object sender, RoutedEventArgs e)
        {
            List<string> excludeCountrys = new List<string>();
            foreach (var node in ExcludeShippingDictionary)
            {
                // A region whose entries are all selected is recorded by its key, and a partly
                // selected region contributes each selected Description.
                var tmp = node.Value.Cast<EbayExcludeShippingLocationDetails>().Where(val => val.IsSelect).Select(val => val.Description).ToArray();
                //Region
                if (tmp.Length == node.Value.Count) { excludeCountrys.Add(node.Key); }
                //Country
                else if (tmp.Length != 0) { excludeCountrys.AddRange(tmp); }
            }
            var tmp1= _eBayDetails.ExcludeShippingLocationDetails.Where(ex=>ex.IsSelect).Select(ex=>ex.Location);
            // When nothing is selected, ExclCountrys is left unassigned and stays null.
            if(tmp1 != null && tmp1.Count()>0)
                ExclCountrys = tmp1.ToArray();
            DialogResult = true;
        }
        /// <summary>
        /// Holds the Location values chosen at the last OK click; it is null unless at least one
        /// location was selected.
        /// </summary>
        public string[] ExclCountrys { get; private set; }
        private void ExcludeCountry_Countermand_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
        private void ExtensionCountries_Click(object sender, RoutedEventArgs e)
        {
            Grid RootGird;
            bool success = ControlExpand.TryFindElement<Grid>((Hyperlink)sender, out RootGird);
            // Only the TextBlock and ListBox inside the Grid that holds the clicked link are
            // toggled.
            if (RootGird != null)
            {
                var textBlock = FindFirstVisualChild<TextBlock>(RootGird, "options");
                var EditContactMethod = FindFirstVisualChild<ListBox>(RootGird, "subMenu");
                if (EditContactMethod != null)
                {
                    ONOff_ListBox(textBlock, EditContactMethod);
                }
            }         
        }
        private void ONOff_ListBox(TextBlock tb, ListBox lb)
        {
            //两态控制
            if (lb.Visibility == Visibility.Collapsed)
            {
                lb.Visibility = Visibility.Visible;
                tb.Text = lang.ShrinkageOptions;
                return;
            }
            lb.Visibility = Visibility.Collapsed;
            tb.Text = lang.ExtensionOptions;
        } 
        /// <summary>
        /// CheckBox选中时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllSubItems_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox RootBox = (CheckBox)sender;
            Grid RootGird;
            bool success = ControlExpand.TryFindElement<Grid>(RootBox, out RootGird);
            var textBlock = FindFirstVisualChild<TextBlock>(RootGird, "options");
            var lsb = FindFirstVisualChild<ListBox>(RootGird, "subMenu");
            if (lsb != null)
            {
                if (RootBox.IsChecked == true)
                {
                    // The list is fully selected, forced to Collapsed, then toggled, so the net
                    // effect is an expanded list showing the shrink text.
                    lsb.SelectAll();
                    lsb.Visibility = Visibility.Collapsed;
                    ONOff_ListBox(textBlock, lsb);
                }
                else
                    lsb.UnselectAll();
            }
        }
    }
}
