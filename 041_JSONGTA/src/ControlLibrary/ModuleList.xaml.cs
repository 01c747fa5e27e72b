/*
 * Lists the modules returned by the module service and appends one locally built entry keyed by a
 * Guid that this window creates. Query starts the service call in the background, and
 * QueryCallback either fills itemsControl or shows the error and closes the window. Open_Executed
 * compares the command's Guid parameter with the local entry first and then with the loaded items.
 * Depending on the match it opens a web page, a ModuleByPay dialog or a ModuleDetails dialog, and
 * it reloads the list after the details dialog closes.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public partial class ModuleList : BaseWindow
    {
        /// <summary>
        /// Id of the locally appended entry; Open_Executed compares command parameters with it to
        /// tell that entry apart from the service modules.
        /// </summary>
        Guid guid;//速卖通授权服务Id
        public ModuleList()
        {
            InitializeComponent();

            Query();

            guid = Guid.NewGuid();
        }


        /// <summary>
        /// 查询可购买的模块
        /// </summary>
        private void Query()
        {
            IsShowProgressBar = true;
            // The service call goes through ThreadProxy and its result or error arrives in
            // QueryCallback; the progress bar stays visible until then.
            ThreadProxy.Execute(() => ApiClient.GetModuleClient().Query(), QueryCallback);
        }

        private void QueryCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);

                this.Close();
            }
            else
            {
                // The result is cast to ModuleInfo[] and copied into a List so that the extra
                // local entry can be appended before binding.
                List<ModuleInfo> data = new List<ModuleInfo>(obj.Result as ModuleInfo[]);

                data.Add(new ModuleInfo(guid, "速卖通店铺授权", 0, null, null, "速卖通店铺授权服务，需前往速卖通官方服务市场购买"));

                itemsControl.ItemsSource = data;
            }
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var source = itemsControl.ItemsSource as IEnumerable<ModuleInfo>;
            var gid = (Guid)e.Parameter;

            // A match on the local entry opens an external purchase page in the browser instead of
            // showing a dialog.
            if (gid == guid)//速卖通授权服务
            {
                const string html = "https://marketplace.aliexpress.com/web/detail.html?articleCode=FW_GOODS-1000527472";
                WebUtility.OpenUrl(new Uri(html));
            }
            else
            {
                // An item goes to ModuleByPay only when both its title equals the fixed string and
                // its Id matches; every other item opens ModuleDetails with its title.
                if (source.Contains(x => x.Title == "高级翻译" && x.Id == gid))
                {
                    new ModuleByPay(gid, false)
                    {
                        Owner = this
                    }.ShowDialog();
                }
                else
                {
                    new ModuleDetails(gid, source.FirstOrDefault(o => o.Id == gid).Title)
                    {
                        Owner = this
                    }.ShowDialog();

                    // ShowDialog blocks until the details window closes, so the list is queried
                    // again afterwards to pick up changes made there.
                    Query();
                }
            }
        }
    }
}
