/*
 * Asks a label service to build printable PDF labels for a given set of tracking numbers. The
 * three combo boxes are filled from static option lists. Clicking build reads them into a
 * form-encoded body and hands the upload to ThreadProxy, with BuildLabelCallback receiving the
 * outcome. A successful XML reply carries a link that is opened in the browser, and the window
 * closes. Otherwise the raw reply text is shown as the failure reason and the window stays open.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Collections.Generic;

using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Tracking numbers passed in by the caller; each one becomes one trackingNumber element of
        /// the request.
        /// </summary>
        private string[] TrackNums;

        public PrintLabels(string[] tackingNumbers)
        {
            InitializeComponent();

            TrackNums = tackingNumbers;

            labelSize.ItemsSource = LabelSizes;
            labelType.ItemsSource = LabelTypes;
            printPeihuo.ItemsSource = PrintPeihuos;
        }

        #region Events
        private void BuildLabel_Click(object sender, RoutedEventArgs e)
        {
            this.IsShowProgressBar = true;
            this.ProgressMessage = "正在生成打印标签……";
            // GetPostData runs here, before Execute is called, so the combo boxes are read on the
            // UI thread that handles the click.
            ThreadProxy.Execute<string, bool>(OnBuildLabel, GetPostData(), BuildLabelCallback, null);
        }
        #endregion

        #region Methods
        private bool OnBuildLabel(string postData)
        {
            using (var client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                var result = Encoding.UTF8.GetString(client.UploadData(Helper.PrintUri, "POST", Encoding.UTF8.GetBytes(postData)));
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the parser from fetching external resources referenced
                    // by the reply.
                    doc.XmlResolver = null;
                    doc.LoadXml(result);
                    // A missing element, non-boolean text or a false success all land on the throw
                    // below. So does a failure inside OpenUri, because the empty catch swallows
                    // it.
                    if (bool.Parse(doc.GetElementsByTagName("success")[0].InnerText))
                    {
                        ProcessHelper.OpenUri(doc.GetElementsByTagName("data")[0].InnerText);
                        return true;
                    }
                }
                catch
                {
                }
                // The exception message is the whole reply, which BuildLabelCallback shows to the
                // user as the reason.
                throw new Exception(result);
            }
        }

        private void BuildLabelCallback(ThreadProxyCallbackResult result)
        {
            this.IsShowProgressBar = false;
            // On error the window stays open, so the user can change the options and try again.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(string.Format("生成4PX标签失败，请重试！\r\n原因：{0}", result.Error.Message));
                return;
            }

            MessageBoxHelper.ShowMessage("已成功生成4PX打印标签，已在浏览器打开。");
            this.Close();
        }

        private string GetPostData()
        {
            StringBuilder builder = new StringBuilder();
            // The body is form-encoded: a token field, then a request field holding the XML built
            // below.
            builder.Append("token=" + Helper.Token());
            builder.Append("&request=");
            builder.Append("<labelRequest><printConfig>");
            //文件类型
            builder.Append("<labelFormat>pdf</labelFormat>");
            // Each combo box must have a selection, or SelectedValue is null and ToString throws.
            builder.Append("<labelType>" + labelType.SelectedValue.ToString() + "</labelType>");
            //标签打印样式
            builder.Append("<labelSize>" + labelSize.SelectedValue.ToString() + "</labelSize>");
            builder.Append("<label>");
            builder.Append("<isPrintPeihuo>" + printPeihuo.SelectedValue.ToString() + "</isPrintPeihuo>");
            builder.Append("</label>");
            builder.Append("</printConfig><trackingNumbers>");
            // Numbers are appended in the given order; an empty array gives an empty
            // trackingNumbers element.
            foreach (var tn in TrackNums)
            {
                builder.Append("<trackingNumber>" + tn + "</trackingNumber>");
            }
            builder.Append("</trackingNumbers></labelRequest>");
            return builder.ToString();
        }
        #endregion

        #region Static
        private readonly static IEnumerable<KeyValuePair<string, string>> LabelSizes = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("a4", "a4"),
                new KeyValuePair<string, string>("label_80x90", "label_80x90"),
            };

        /// <summary>
        /// Codes 1 to 4 each select a label layout; the first is the label alone and the others add
        /// further sections to it.
        /// </summary>
        private readonly static IEnumerable<KeyValuePair<string, string>> LabelTypes = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("标签", "1"),
                new KeyValuePair<string, string>("标签+配货", "2"),
                new KeyValuePair<string, string>("标签+报关", "3"),
                new KeyValuePair<string, string>("标签+配货+报关", "4"),
            };

        /// <summary>
        /// N or Y, sent as isPrintPeihuo, decides whether the extra information is printed.
        /// </summary>
        private readonly static IEnumerable<KeyValuePair<string, string>> PrintPeihuos = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("不打印配货信息", "N"),
                new KeyValuePair<string, string>("打印配货信息", "Y"),
            };
        #endregion
    }
}
