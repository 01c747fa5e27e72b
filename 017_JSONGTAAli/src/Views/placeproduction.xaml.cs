/*
 * Shows a list of PlaceProductionEntiy rows built from product items and a shop, and lets the user
 * change one attribute value per row and submit the changes. Rows can be removed, selected in
 * bulk, or given a common value picked in the BulkChanges dialog, for the selection or for every
 * row. Submission first refuses any row whose BasicAttribute reports an error, then runs the view
 * model's UpdatePlaceProduction through ThreadProxy with the wait flags set. CallbackMethod clears
 * the wait state and reports either the job's error message or success.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.API;

using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Exceptions;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// PlaceProduction.xaml 的交互逻辑
    /// </summary>
    public partial class PlaceProduction : JSON.GTA.ControlLibrary.BaseWindow
    {
        private PlaceProductionViewModels viewModels;
        public PlaceProduction(AliProductItem[] aliProductItems, JSON.GTA.Entity.OnlineShop currentShop)
        {
            // DataContext is assigned before InitializeComponent here, so bindings find the view
            // model as the XAML loads.
            this.DataContext = viewModels = new PlaceProductionViewModels( aliProductItems,currentShop);
            InitializeComponent();
        }

        private void All_Click(object sender, RoutedEventArgs e)
        {
            var result = (sender as CheckBox).IsChecked;
            // An indeterminate check box (IsChecked null) is treated like unchecked and clears the
            // selection.
            if (result != null && result.Value == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink ssender = sender as Hyperlink;
            // The Hyperlink's Tag carries the row it belongs to; that row is removed from Data.
            viewModels.Data.Remove(ssender.Tag as PlaceProductionEntiy);
        }

        private void UpdateSelected_Click(object sender, RoutedEventArgs e)
        {
            // When IsEmptyAndGreaterThanZero is true for the selection, the user confirms before
            // the update; otherwise a select-first message is shown.
            if (listView.SelectedItems.OfType<PlaceProductionEntiy>().IsEmptyAndGreaterThanZero())
            {
                if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo("提示", "您确定修改所选的类目?", null))
                    UpdatePlaceProduction(listView.SelectedItems.OfType<PlaceProductionEntiy>().ToArray());
            }
            else
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("请选中类目后操作!");
        }

        public void UpdatePlaceProduction(PlaceProductionEntiy[] placeProductionEntiys)
        {
            // Validation runs before any work: each row with a non-blank BasicAttribute.Error
            // becomes a "CategoryName:错误 Error" line, joined by CRLF, and nothing is submitted;
            // e.g. row "Shoes" with error "x" yields "Shoes:错误 x".
            if (placeProductionEntiys.Where(o => !string.IsNullOrWhiteSpace(o.BasicAttribute.Error)).IsEmptyAndGreaterThanZero())
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("异常",
                    string.Join("\r\n", placeProductionEntiys.Where(o => !string.IsNullOrWhiteSpace(o.BasicAttribute.Error)).Select(o =>
                        string.Format("{0}:错误 {1}", o.CategoryName, o.BasicAttribute.Error))));
                return;
            }
            if (placeProductionEntiys.IsEmptyAndGreaterThanZero())
            {
                viewModels.IsWaiting = true;
                viewModels.WaitMessage = "修改数据中....";
                // The view model method takes the row array and returns bool; CallbackMethod
                // receives the outcome.
                Utilities.ThreadProxy.Execute<PlaceProductionEntiy[], bool>(this.viewModels.UpdatePlaceProduction, placeProductionEntiys, CallbackMethod, null);
            }
            else
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("需修改的分类为空!");
        }

        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            viewModels.IsWaiting = false;
            viewModels.WaitMessage = "";
            // Only HasError decides the message; the bool result of the job is not read.
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("修改成功");
            }
        }

        private void UpdateALL_Click(object sender, RoutedEventArgs e)
        {
            // All rows go through the same error check as a selected subset.
            UpdatePlaceProduction(viewModels.Data.ToArray());
        }


        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UpdatePlaceProductionSelected_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.OfType<PlaceProductionEntiy>().IsEmptyAndGreaterThanZero())
            {
                // Choices offered in the dialog come from every row in Data, not only the selected
                // ones.
                List<AliProductAttributeValue2> values = new List<AliProductAttributeValue2>();
                foreach (var item in viewModels.Data)
                {
                    values.AddRange((item.BasicAttribute as AliProductAttribute2WithChildren).Values);
                }
                var WindowBulkChanges = new BulkChanges(values);
                // Only a true dialog result applies the chosen Value; cancelling changes nothing.
                if (WindowBulkChanges.ShowDialog() == true)
                {
                    foreach (var item in listView.SelectedItems.OfType<PlaceProductionEntiy>())
                    {
                        AliProductAttribute2ForListBox listbox = item.BasicAttribute as AliProductAttribute2ForListBox;
                        // Matching is by Id within each row's own Values; a row without that Id
                        // gets a null SelectedItem, e.g. chosen Id 12 on a row offering only 3 and
                        // 5.
                        listbox.SelectedItem = listbox.Values.FirstOrDefault(o => o.Id == WindowBulkChanges.Value.Id);
                    }
                }
            }
            else
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("请选中类目后操作!");
        }

        /// <summary>
        /// Same bulk change as for the selection, applied to every row in Data.
        /// </summary>
        private void UpdatePlaceProductionALL_Click(object sender, RoutedEventArgs e)
        {
            List<AliProductAttributeValue2> values = new List<AliProductAttributeValue2>();
            foreach (var item in viewModels.Data)
            {
                values.AddRange((item.BasicAttribute as AliProductAttribute2WithChildren).Values);
            }
            var WindowBulkChanges = new BulkChanges(values);
            if (WindowBulkChanges.ShowDialog() == true)
            {
                foreach (var item in viewModels.Data)
                {
                    AliProductAttribute2ForListBox listbox = item.BasicAttribute as AliProductAttribute2ForListBox;
                    listbox.SelectedItem = listbox.Values.FirstOrDefault(o => o.Id == WindowBulkChanges.Value.Id);
                }
            }
        }

    }

}
