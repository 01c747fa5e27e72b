/*
 * Dialog for entering product SKU to warehouse SKU pairings for one overseas logistics company.
 * Add appends a blank row to the view model's Data. Save runs the view model's Save on a
 * background proxy while IsWaiting is set. CallbackMethod then clears the flag and either shows
 * the error or replaces the rows with those the server returns.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.Views.OverseaLocation
{
    using API = JSON.GTA.API;

    /// <summary>
    /// AddOverseaLocation.xaml 的交互逻辑
    /// </summary>
    public partial class AddOverseaLocation : BaseWindow
    {
        private AddOverseaLocationViewModels ViewModels;
        public AddOverseaLocation(LogisticsCompanyEnum company)
        {
            InitializeComponent();
            this.DataContext = ViewModels = new AddOverseaLocationViewModels(company);
            _companys.ItemsSource = LogisticsNew.BLL.LogisticsBLL.CreateInstance().OverseasCompanys;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // New rows are numbered one past the current count, so with two rows the next one gets
            // Index 3.
            this.ViewModels.Data.Add(new API.Contract.Entity.SkuPairing.SaveResult()
            {
                Index = ViewModels.Data.Count() + 1
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Submits only when at least one row is still unsaved; otherwise the user is told
            // there is nothing to save.
            if (ViewModels.Data.FirstOrDefault(o => o.IsSave == false) != null)
            {
                ViewModels.IsWaiting = true;
                Utilities.ThreadProxy.Execute(ViewModels.Save, CallbackMethod);
            }
            else
            {
                MessageBoxHelper.ShowMessage("需保存的数据为空");
            }
        }

        void CallbackMethod(Utilities.ThreadProxyCallbackResult obj)
        {
            ViewModels.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                var result = obj.Result as API.Contract.Entity.SkuPairing.PlusResponse;
                // Replacing the whole collection raises Data's change notification, so bindings
                // switch to the returned rows.
                ViewModels.Data = new System.Collections.ObjectModel.ObservableCollection<API.Contract.Entity.SkuPairing.SaveResult>(result.Data);
            }
        }
    }
}
