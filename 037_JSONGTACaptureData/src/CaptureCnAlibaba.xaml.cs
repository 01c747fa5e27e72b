/*
 * Takes product links typed one per line and queues a background task that submits each matching
 * 1688 offer link to the collection box service. Before queuing, it checks that at least one
 * member account exists and offers to open the account manager if none does. Capture counts
 * successes and failures, updates the task message after every link, and shows a notice if
 * anything failed or nothing succeeded.
 */
namespace JSON.GTA.CaptureData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using PlatFormType = global::GTA.Collect.Model.PlatFormType;
    using JSON.GTA.API.Contract.Entity.Collection;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Tasks;

    /// <summary>
    /// CaptureCnAlibaba.xaml 的交互逻辑
    /// </summary>

    public partial class CaptureCnAlibaba : BaseWindow
    {
        public CaptureCnAlibaba()
        {
            InitializeComponent();
        }
        private void Capture_Click(object sender, RoutedEventArgs e)
        {
            // Splitting on Environment.NewLine with RemoveEmptyEntries drops blank lines; a null
            // Text leaves urls null.
            var urls = this.txtCaptureUrls.Text?.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            if (urls != null && urls.Any())
            {
                var members = ApiClient.GetCollectionBoxClient().GetAlibabaMembers();
                if (members == null || !members.Any())//未授权1688账户不可采集
                {
                    if (MessageBoxHelper.ConfirmYesNo("没有授权1688店铺不可采集，是否立即授权？"))
                    {
                        // After the manager closes, execution falls through to queue the task
                        // whether or not an account was added.
                        new AlibabaShopManager().ShowDialog();
                    }
                    else
                    {
                        return;
                    }
                }
                // The object[] holds the url array as the argument for Capture's first parameter.
                TaskEngine.AddTask(new JSON.GTA.Tasks.GTATask("采集1688产品", new Action<string[], GTATask>(Capture), true, true, new object[] { urls }));

            }
            // Also reached when no URLs were entered, so an empty box still closes the window with
            // true; only declining authorization returns without closing.
            this.DialogResult = true;
        }
        private void Capture(string[] productUrls, GTATask task)
        {
            int successed = 0;
            int failured = 0;
            List<string> failureUrls = new List<string>();
            foreach (var url in productUrls)
            {
                // Checked before each link, so a pause takes effect between submissions.
                task.CheckIsPause();
                if (new Regex("https?://(.*).1688.com/offer/(\\d+).html.*?$").IsMatch(url))
                {
                    if (ApiClient.GetCollectionBoxClient().SaveAlibaba(new CollectionInfo() { PlatFormType = (int)PlatFormType.Alibaba, Url = url }))
                        successed++;
                    else
                    {
                        failureUrls.Add(url);
                        failured++;
                    }
                }
                else
                {
                    failureUrls.Add(url);
                    failured++;
                }
                task.Message = string.Format("采集1688产品：成功：{0}，失败：{1},</br>可在交易助手采集箱内查看！", successed, failured);
            }
            // Shown if any link failed or none succeeded; e.g. 3 saved and 1 rejected still shows
            // it.
            if (successed <= 0 || failured > 0)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("只支持采集1688的单个产品链接，其它链接不支持采集");
            }
        }
    }
}
