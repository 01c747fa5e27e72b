/*
 * Shows a window that fetches the available label types from the logistics client, lets the user
 * pick one and a PDF path, then downloads the generated labels for the given tracking numbers and
 * saves them. The constructor starts the label-type request through ThreadProxy, and its callback
 * fills the list. The build button sends the chosen type and file name to BuildPrintLabels through
 * ThreadProxy, passing the file name as the tag. Its callback then offers to open the saved file.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Text;
using System.Web;

namespace JSON.GTA.Logistics.Emmis.View
{
    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        private string[] _trackingNumberList;
        private EmmisLogistics _logisticsClient;

        public PrintLabels(EmmisLogistics logisticsClient, string[] trackingNumberList)
        {
            // A null or empty list is rejected, so every label request carries at least one
            // tracking number.
            if (trackingNumberList == null || trackingNumberList.Length == 0) throw new ArgumentNullException("trackingNumberList");

            //初始化变量
            _logisticsClient = logisticsClient;
            _trackingNumberList = trackingNumberList;
            this.InitializeComponent();
            this.IsShowProgressBar = true;//显示进度条
            ThreadProxy.Execute<string[]>(logisticsClient.GetLabelType, GetLabelTypeCallback, null);
        }

        private void GetLabelTypeCallback(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;//关闭进度条
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                this.labelSize.ItemsSource = obj.Result as string[];
                // Preselects the first type so the build button can send a type without the user
                // choosing one.
                this.labelSize.SelectedIndex = 0;
            }
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "PDF文件|*.pdf";
            dialog.FilterIndex = 0;
            dialog.FileName = DisplayHelper.GetDisplayName(_logisticsClient.Company) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            if (dialog.ShowDialog() == true)
            {
                this.IsShowProgressBar = true;
                string label = this.labelSize.SelectedItem as string;
                // The label type is URL-encoded here before it goes into the query string. The
                // file name is passed twice: once as the target path, and once as the tag that the
                // callback opens.
                ThreadProxy.Execute<string, string>(BuildPrintLabels, HttpUtility.UrlEncode(label), dialog.FileName, BuildPrintLabelsCallback, dialog.FileName);
            }
        }

        private void BuildPrintLabelsCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                this.IsShowProgressBar = false;//关闭进度条
            }
            else
            {
                if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？", null))
                {
                    // Tag holds the file name given in Build_Click.
                    ProcessHelper.OpenFile(obj.Tag.ToString());
                }
                // Setting DialogResult to true closes the window only after a successful save.
                this.DialogResult = true;
            }
        }

        private void BuildPrintLabels(string labelType, string fileName)
        {
            using (System.Net.WebClient client = new WebClient())
            {
                // Tracking numbers are joined with commas into the single Number parameter, for
                // example "A1,B2".
                string url = string.Format("{0}/GenerateLabels.ashx?clientId={1}&type={2}&Number={3}", _logisticsClient.ServiceUri, _logisticsClient.Account.Id, labelType, HttpUtility.UrlDecode(string.Join(",", _trackingNumberList)));
                byte[] bytes = client.DownloadData(url);
                // The service reports failures as a text/plain body, so that text becomes the
                // exception message and no file is written.
                if (client.ResponseHeaders[HttpResponseHeader.ContentType].IndexOf("text/plain", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    throw new Exception(Encoding.UTF8.GetString(bytes));
                }
                File.WriteAllBytes(fileName, bytes);
            }
        }
    }
}
