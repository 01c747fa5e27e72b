/*
 * Dialog for choosing values of one common SKU property. The window and its bindings share the
 * CommonPropertyBLL instance returned by EnsureInstance, so the chosen property lives in that
 * object's SelectedItem rather than in the window. The constructor makes sure there is data and a
 * selection, and the list box holds the values the user ticks. After a true DialogResult the
 * caller reads PropertyName and Values.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectCommonProperty.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCommonProperty : BaseWindow
    {
        CommonPropertyBLL _propertyBLL;
        public SelectCommonProperty(string propertyName)
        {
            InitializeComponent();
            this.DataContext =
            _propertyBLL = CommonPropertyBLL.EnsureInstance();
            // When no properties exist yet, the management dialog is shown modally before the rest
            // of the constructor runs, so the user can create some first.
            if (!_propertyBLL.Datas.Any())
            {
                CommonPropertyManage commonPropertyManage = new CommonPropertyManage();
                commonPropertyManage.ShowDialog();
            }
            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                // The comparison upper-cases both names, so "color" finds "Color".
                _propertyBLL.SelectedItem = _propertyBLL.Datas.FirstOrDefaultForThread(s => s.PropertyName.ToUpper() == propertyName.ToUpper());
            }
            // Falls back to the first property when no name was given or none matched.
            // SelectedItem stays null only if the list is still empty.
            if (_propertyBLL.SelectedItem == null && _propertyBLL.Datas.Any())
            {
                _propertyBLL.SelectedItem = _propertyBLL.Datas.First();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public string[] Values
        {
            get
            {
                return this.listBox.SelectedItems.Cast<CommonSkuPropertyValue>().Select(s => s.PropertyValue).ToArray();
            }
        }

        /// <summary>
        /// Null when no property is selected.
        /// </summary>
        public string PropertyName { get { return _propertyBLL.SelectedItem?.PropertyName; } }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox.SelectedItems.Count > 0)
            {
                this.DialogResult = true;
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("请选择规格项！");
            }
        }

        private void CheckBoxAll_Click(object sender, RoutedEventArgs e)
        {
            this.listBox.SelectAll();
        }

        private void CheckBoxReverse_Click(object sender, RoutedEventArgs e)
        {
            // Flips the selection of each item, so on a partly ticked list the ticked and unticked
            // groups swap places.
            foreach (var item in this.listBox.Items)
            {
                if (listBox.SelectedItems.Contains(item))
                {
                    listBox.SelectedItems.Remove(item);
                }
                else
                {
                    listBox.SelectedItems.Add(item);
                }
            }
        }

        private void CustomComm_Click(object sender, RoutedEventArgs e)
        {
            CommonPropertyManage commonPropertyManage = new CommonPropertyManage();
            commonPropertyManage.ShowDialog();
            // After the user edits properties, this restores a default selection if none remains
            // and data now exists.
            if (_propertyBLL.SelectedItem == null && _propertyBLL.Datas.Any())
            {
                _propertyBLL.SelectedItem = _propertyBLL.Datas.First();
            }
        }

    }
}
