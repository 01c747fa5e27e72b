/*
 * Requests a printable PDF covering the given tracking numbers. Build_Click reads the stored key
 * and has GetXmlDatas turn the key, the chosen language, the label size and the numbers into an
 * XML body. It posts that body as UTF-8 and parses the XML reply. A status of "0" opens PDF_URL
 * and closes the window; any other status shows error_message and leaves the window open for
 * another try.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace JSON.GTA.Logistics.Zalroria
{
    public partial class PrintLabels : BaseWindow
    {
        private string[] printIds;
        private ZalroriaLogistics Client;
        /// <summary>
        /// Each entry pairs display text with a numeric code: the two sizes carry 1 and 2, and the
        /// two languages below carry 2 and 1.
        /// </summary>
        static readonly IEnumerable<KeyValuePair<string, int>> PrintType = new[]
        {
           new KeyValuePair<string, int>("A4", 1),
           new KeyValuePair<string, int>("4x4", 2),
        };
        static readonly IEnumerable<KeyValuePair<string, int>> PrintLanguage = new[]
        {
            new KeyValuePair<string, int>("到达国语",2),
            new KeyValuePair<string, int>("英语",1),
        };
        public PrintLabels(string[] trackings, ZalroriaLogistics client)
        {
            this.Client = client;
            this.printIds = trackings;
            InitializeComponent();

            this.labelSize.ItemsSource = PrintType;
            this.labelLanguage.ItemsSource = PrintLanguage;
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            var datas = Helper.CusIdAndToken();
            string inputStr = GetXmlDatas(this.printIds, datas);

            #region HTTPPOST

            // Stays null unless the POST returns. Any exception from the upload shows a connection
            // message and returns with the window still open.
            string dataStr = null;
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                try
                {
                   var buffer = client.UploadData(Helper.GetPrintUrl, "POST", Encoding.UTF8.GetBytes(inputStr));
                   dataStr = Encoding.UTF8.GetString(buffer);
                }
                catch
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("服务链接失败，请稍后再试或联系优邮客户！");
                    return;
                }
            }

            // A blank reply shows nothing and leaves the window open.
            if (!string.IsNullOrWhiteSpace(dataStr))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser fetches nothing that the reply's markup points to.
                doc.XmlResolver = null;
                doc.LoadXml(dataStr);

                if (string.Compare(doc.GetElementInnerText("status"), "0") == 0)
                {
                    string url = doc.GetElementInnerText("PDF_URL");
                    Uri pdfUri;
                    // Only absolute http or https addresses are opened. A relative path, or a file
                    // or ftp scheme, ends here with the address shown.
                    if (!Uri.TryCreate(url, UriKind.Absolute, out pdfUri)
                        || (pdfUri.Scheme != Uri.UriSchemeHttp && pdfUri.Scheme != Uri.UriSchemeHttps))
                    {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("返回的不是有效的链接地址！" + url);
                        return;
                    }
                    try
                    {
                        ProcessHelper.OpenUri(url);
                        // Close runs only after OpenUri has returned, so a failure to open keeps
                        // the window and reports the address instead.
                        this.Close();
                    }
                    catch
                    {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("返回的不是有效的链接地址！" + doc.GetElementInnerText("PDF_URL"));
                    }
                    return;
                }
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(doc.GetElementInnerText("error_message"));
            }

            #endregion
        }

        /// <summary>
        /// 获取xml数据
        /// </summary>
        /// <param name="trackingNums">运单号数据</param>
        /// <param name="datas">登陆AIP_Key</param>
        /// <returns></returns>
        private string GetXmlDatas(string[] trackingNums, string[] datas)
        {
            string xmlStr = null;
            using (var stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // The true argument makes the writer emit a UTF-8 byte-order mark at the start of
                // the stream.
                settings.Encoding = new UTF8Encoding(true);
                settings.Indent = true;
                // Disposing the writer flushes it, so the bytes are read from the stream only
                // after this block ends.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("root");
                    // Requires a key at index 0 and a selection in both lists. The writer escapes
                    // text values. An empty tracking array yields an empty barcodes element.
                    writer.WriteElementString("api_key", datas[0]);
                    writer.WriteElementString("printlang", this.labelLanguage.SelectedValue.ToString());
                    writer.WriteElementString("printcode", this.labelSize.SelectedValue.ToString());
                    writer.WriteStartElement("barcodes");
                    foreach (string item in trackingNums)
                    {
                        writer.WriteElementString("barcode", item);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                var tmp = Encoding.UTF8.GetString(stream.ToArray());
                // Decoding keeps the byte-order mark as a leading character, and cutting at the
                // first '<' removes it. Build_Click then re-encodes with Encoding.UTF8.GetBytes,
                // which adds no mark.
                xmlStr = tmp.Substring(tmp.IndexOf('<'));
            }
            return xmlStr;
        }
    }
}
