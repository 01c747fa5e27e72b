/*
 * Shows a dialog listing announcements. The constructor shows a progress bar and starts a
 * background load of the first page of up to ten items through CommonBLL. The callback then hides
 * the bar and either binds the result or reports the error.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views
{
    public partial class LookAeAnouncement : BaseWindow
    {
        private CommonBLL _commonBLL;
        public LookAeAnouncement()
        {
            InitializeComponent();
            _commonBLL = new CommonBLL(AppContext.CurrentShop);
            this.IsShowProgressBar = true;
            ThreadProxy.Execute(LoadDatas, LoadDatasCallback);
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // If the result is not a List<AliAeAnouncement>, `as` yields null and the list stays
            // empty.
            itemsControl.ItemsSource = obj.Result as List<AliAeAnouncement>;
        }

        private List<AliAeAnouncement> LoadDatas()
        {
            int count;
            // This asks for page 1 with a page size of 10 and discards the total count.
            return _commonBLL.QueryAeAnouncement(1, 10, out count);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void More_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenUri("http://seller.aliexpress.com/notices/index.html");
            this.DialogResult = true;
        }
    }
}
