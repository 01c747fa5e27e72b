/*
 * Lets the user pick a product attribute and mark which of its values count as common, including
 * custom values the user types in. Initialize gets the current shop's ProductAttrBLL and loads
 * attribute data if none is cached. Selecting an attribute records it in _operatingAttr. Adding a
 * value is blocked while the IDataErrorInfo check on CustomSizeValue reports an error. When the
 * window unloads it raises OnCommonlyChange and saves the values of every attribute recorded
 * during the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.ComponentModel;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// CommonAttriSet.xaml 的交互逻辑
    /// </summary>
    public partial class CommonAttriSet : BaseWindow, IDataErrorInfo
    {
        private string _customSizeValue;
        /// <summary>
        /// Attributes selected during this session, one per AttrName; Root_Unloaded saves the
        /// values of each of them.
        /// </summary>
        private List<ProductAttribute> _operatingAttr = new List<ProductAttribute>();
        public CommonAttriSet()
        {
            // Runs before InitializeComponent, so AttrBLL and its data are already set when the
            // XAML content is created.
            Initialize();
            InitializeComponent();
        }
        public void Initialize()
        {
            AttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
            if (AttrBLL.AttrDatas == null || AttrBLL.AttrDatas.Count == 0)
            {
                AttrBLL.GetAllAttribute();
            }
        }
        public ProductAttrBLL AttrBLL { get; private set; }
        private void AddSizeAtrtValue_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the typed text; it is cleared only when the add succeeds,
            // so the user keeps rejected input.
            string val = (sender as Button).Tag as string;
            val = val.Trim();
            if (AddSizeAtrtValue(val))
            {
                (sender as Button).Tag = string.Empty;
            }
        }
        public ProductAttribute SelectedAttr { get; set; }

        public string CustomSizeValue
        {
            get { return _customSizeValue; }
            set
            {
                if (_customSizeValue != value)
                {
                    _customSizeValue = value;
                }
            }
        }
        public bool AddSizeAtrtValue(string val)
        {
            // Error reads the indexer, which checks CustomSizeValue rather than val, so a failing
            // VerifyValues result blocks every add.
            if (!string.IsNullOrWhiteSpace(Error))
            {
                MessageBoxHelper.ShowMessage(lang.InputSizeError);
                return false;
            }
            if ((SelectedAttr != null) && !string.IsNullOrWhiteSpace(val))
            {
                List<ProductAttrValue> sizevalues;
                // Builds a new list from the existing array (or an empty one) so the new value can
                // be appended and the array replaced as a whole.
                if (SelectedAttr.AttrValue != null)
                    sizevalues = new List<ProductAttrValue>(SelectedAttr.AttrValue);
                else
                    sizevalues = new List<ProductAttrValue>();
                // Case-insensitive match, so typing "xl" when "XL" exists checks the existing
                // value instead of adding a duplicate.
                var v = sizevalues.FirstOrDefault(o => o.Value.ToLower() == val.ToLower());
                if (v == null)
                {
                    var attrValue = new ProductAttrValue(SelectedAttr) { Value = val, IsUserIncrease = true };
                    sizevalues.Add(attrValue);
                    SelectedAttr.AttrValue = sizevalues.ToArray();
                    // The new value is marked common from ThreadProxy after a 200 ms pause rather
                    // than inline.
                    ThreadProxy.Execute<ProductAttrValue>(x =>
                    {
                        System.Threading.Thread.Sleep(200);
                        x.IsCommon = true;
                    }, attrValue);
                }
                else
                {
                    v.IsCheck = true;
                }
                return true;
            }
            return false;
        }
        public string Error
        {
            get { return this["CustomSizeValue"]; }
        }

        /// <summary>
        /// Only the CustomSizeValue column is validated; a blank value or no selected attribute
        /// gives an empty error string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "CustomSizeValue")
                {
                    if (!string.IsNullOrWhiteSpace(this.CustomSizeValue) && SelectedAttr != null)
                    {
                        var error = SelectedAttr.VerifyValues(CustomSizeValue);
                        if (!string.IsNullOrWhiteSpace(error)) return error;
                    }
                }
                return string.Empty;
            }
        }

        private void Root_Unloaded(object sender, RoutedEventArgs e)
        {
            // Listeners are notified before the touched attributes are saved.
            if (AttrBLL.OnCommonlyChange != null)
            {
                AttrBLL.OnCommonlyChange(this, new EventArgs());
            }
            foreach (var item in _operatingAttr)
            {
                AttrBLL.SaveAtrributeValue(item.AttrValue.ToArray());
            }
        }

        private void ChkAttr_Click(object sender, RoutedEventArgs e)
        {
            // After one value is toggled, the select-all checkbox inside valuesItems is found and
            // refreshed to match.
            var chb = ControlExpand.FindFirstVisualChild<CheckBox>(valuesItems, "chbSelectAll");
            this.IsSelectedAll(chb);
        }

        private void BtnRefreshAttribute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the current selection before system attributes are refreshed on a
                // background thread.
                selectAttr.SelectedItem = null;
                ThreadProxy.Execute(AttrBLL.UpdateSystemAttribute, UpdateSystemAttributeCallback);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void UpdateSystemAttributeCallback(ThreadProxyCallbackResult callback)
        {
        }

        private void DefaultCallback(ThreadProxyCallbackResult callback)
        {
            if (callback.HasError)
            {
                MessageBoxHelper.ShowMessage(callback.Error.Message);
            }
        }

        private void ChbSelectAll_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CheckBox chb = sender as CheckBox;
            IsSelectedAll(chb);
        }

        private void IsSelectedAll(CheckBox chb)
        {
            if (SelectedAttr != null)
            {
                // Checked only when every value is common; an attribute with zero values gives 0
                // == 0 and also shows checked.
                if (SelectedAttr.AttrValue.Where(v => v.IsCommon).Count() == SelectedAttr.AttrValue.Length)
                {
                    chb.IsChecked = true;
                }
                else
                {
                    chb.IsChecked = false;
                }
            }
        }

        private void ChbSelectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chb = sender as CheckBox;
            var attribute = (chb.DataContext as ProductAttribute);
            // Applies the checkbox state to all values of the attribute bound to that checkbox,
            // not to SelectedAttr.
            foreach (var item in attribute.AttrValue)
            {
                item.IsCommon = chb.IsChecked.Value;
            }
       }

        private void SelectAttr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedAttr != null)
            {
                // Deduplicates by AttrName, so selecting the same attribute again does not queue a
                // second save.
                if (!_operatingAttr.Contains(v => v.AttrName == this.SelectedAttr.AttrName))
                {
                    _operatingAttr.Add(SelectedAttr);
                }
            }
        }
    }
}
