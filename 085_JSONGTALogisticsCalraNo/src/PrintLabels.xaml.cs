/*
 * Window that turns a set of order numbers into printable labels in one of three formats picked
 * from a combo box. Two of the formats open a print page URL in the default browser, with the
 * comma-joined order numbers in the query string. The third asks the web service for one label URL
 * per order, merges the returned PDFs into a file the user chooses, and offers to open it. The
 * window closes itself after any build attempt.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.CalraNo.Service;

using Newtonsoft.Json.Linq;
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using System.IO;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// 打印标签
    /// </summary>
    public partial class PrintLabels
    {
        /// <summary>
        /// Order numbers are the packages' PostAccountId values as collected by
        /// CalraNoLogistics.GetPrintLabels.
        /// </summary>
        private String[] OrderIds;
        private CalraNoLogistics Client;
        public PrintLabels(string[] orderIds, CalraNoLogistics client)
        {
            OrderIds = orderIds;
            Client = client;
            InitializeComponent();

            // These display strings double as the keys Build_Click compares against, so renaming
            // one here requires the same change there.
            labelSize.ItemsSource = new List<string>() { "A4标签", "热敏标签", "中邮标签" };
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            var labelText = labelSize.Text;
            if (labelText == "A4标签")
            {
                StringBuilder urlTemp = new StringBuilder();
                urlTemp.Append(Helper.printUrl);
                urlTemp.Append("?OrderNo=");
                // Orders are joined with commas. For example, A1 and B2 give OrderNo=A1,B2&type=A4
                // after the print page address.
                urlTemp.Append(string.Join(",", OrderIds));
                urlTemp.Append("&type=A4");
                //开启URL连接
                ProcessHelper.OpenUri(urlTemp.ToString());
            }
            else if (labelText == "中邮标签")
            {
                List<string> urls = new List<string>();
                using (APIWebServiceSoapClient client = Helper.Create())
                {
                    if (OrderIds != null && OrderIds.Length > 0)
                    {
                        foreach (var orderId in OrderIds)
                        {
                            // Each order is fetched in its own try, so one failing order shows a
                            // message and the rest are still processed.
                            try
                            {
                                JObject obj = JObject.Parse(client.GetLablesUrl(orderId));
                                // The reply is a JSON object whose success flag selects between
                                // reading LablesUrl and reading error. A missing key or a
                                // non-boolean flag throws and lands in the catch below.
                                if (Convert.ToBoolean(obj["success"].ToString()))
                                {
                                    urls.Add(obj["LablesUrl"].ToString());
                                }
                                else
                                {
                                    MessageBoxHelper.ShowMessage("物流返回错误", orderId + "---" + obj["error"].ToString(), false);
                                }

                            }
                            catch (Exception ex)
                            {
                                MessageBoxHelper.ShowMessage("错误", ex.Message, false);
                            }
                        }
                        // When no label URL was collected, nothing is saved and the window simply
                        // closes.
                        if (urls.Count > 0)
                        {
                            // The default file name has a fixed prefix and a timestamp down to the
                            // second, so repeated exports get distinct names.
                            SaveFileDialog saveFileDialog = new SaveFileDialog()
                            {
                                Filter = "PDF文件|*.pdf",
                                FilterIndex = 0,
                                FileName = DateTime.Now.ToString("'皇家物流'yyyyMMdd_HHmmss")
                            };
                            if (saveFileDialog.ShowDialog() == true)
                            {
                                try
                                {
                                    // JointPdfs receives the collected URLs and the chosen path.
                                    // Any exception from it or from opening the file is shown in a
                                    // message rather than propagated.
                                    LogisticsClientHelper.JointPdfs(urls, saveFileDialog.FileName);
                                    if (!string.IsNullOrWhiteSpace(saveFileDialog.FileName))
                                    {
                                        if (UserInterfaceFactory.Message.ConfirmYesNo("是否打开当前文档？(建议使用PDF阅读器打印文档)"))
                                        {
                                            ProcessHelper.OpenFile(saveFileDialog.FileName);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBoxHelper.ShowMessage(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Every other selection builds the same print page URL as the A4 branch, but with
                // no A4 value after the type parameter.
                StringBuilder urlTemp = new StringBuilder();
                urlTemp.Append(Helper.printUrl);
                urlTemp.Append("?OrderNo=");
                urlTemp.Append(string.Join(",", OrderIds));
                urlTemp.Append("&type=");
                //开启URL连接
                ProcessHelper.OpenUri(urlTemp.ToString());
            }
            // Runs for every branch, including after per-order errors or a cancelled save dialog.
            this.Close();
        }
    }
}
