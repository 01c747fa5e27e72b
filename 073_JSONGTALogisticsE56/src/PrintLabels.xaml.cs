/*
 * Lets the user choose a label paper size, a product-text template and six print flags for a set
 * of E56 tracking numbers, then posts them as JSON to the print address and saves the returned
 * PDF. The constructor restores the last choices from an eight-line settings file. WriterFile
 * writes those same eight lines in the same order, so the two must stay in step. Build_Click gets
 * the API token from stored credentials, asking for a login when none is stored, and GetPdfByByte
 * sends the body that GetOrderData builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static JSON.GTA.BasicLibrary.UserInterfaceFactory;


namespace JSON.GTA.Logistics.E56
{
    /// <summary>
    /// Interaction logic for PrintLabels.xaml
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// GetOrderData adds one order entry for each element, in this order.
        /// </summary>
        private readonly string[] trackingNumberList;
        private readonly E56Logistics Client;

        /// <summary>
        /// Lazily built caches behind PrintType, OutPrintProducts and Path; each stays null until
        /// its property is first read.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> _printType = null;
        IEnumerable<KeyValuePair<string, string>> _outPrintProducts = null;
        string _path = null;

        /// <summary>
        /// ItemsSource is set after InitializeComponent, which assigns the named controls, and
        /// before saved values are matched against those lists.
        /// </summary>
        internal PrintLabels(string[] trackings, E56Logistics client)
        {
            this.trackingNumberList = trackings;
            this.Client = client;
            InitializeComponent();
            this.labelSize.ItemsSource = PrintType;
            this.outPrintProduct.ItemsSource = OutPrintProducts;

            // Reading Path creates the settings folder if it is missing, so this check has that
            // side effect.
            if (File.Exists(Path))
            {
                List<string> datas = new List<string>();
                using (StreamReader sr = new StreamReader(Path))
                {
                    while (!sr.EndOfStream)
                    {
                        datas.Add(sr.ReadLine());
                    }
                }

                // Only a file of exactly eight lines is applied. Its order is paper value, product
                // template, then buyer, order id, customs, product image, seller account and
                // remark, matching WriterFile.
                if (datas.Count == 8)
                {
                    //上次选择的值
                    try
                    {
                        // Items are matched on their Value; a saved value not in the list yields a
                        // default pair with null key and value.
                        labelSize.SelectedItem = PrintType.Where(s => s.Value == datas[0]).FirstOrDefault();
                        outPrintProduct.SelectedItem = OutPrintProducts.Where(s => s.Value == datas[1]).FirstOrDefault();
                        // bool.Parse throws on any text other than True or False, including the
                        // empty text a null IsChecked writes. The empty catch then leaves this and
                        // all later boxes unchanged.
                        IsPrintBuyer.IsChecked = bool.Parse(datas[2]);
                        IsPrintOrderId.IsChecked = bool.Parse(datas[3]);
                        IsPrintCustoms.IsChecked = bool.Parse(datas[4]);
                        IsPrintProductImg.IsChecked = bool.Parse(datas[5]);
                        IsPrintSellerAccount.IsChecked = bool.Parse(datas[6]);
                        IsPrintRemark.IsChecked = bool.Parse(datas[7]);
                    }
                    catch { }
                }
                else
                {
                    // With a wrong line count both lists fall back to their first entry.
                    labelSize.SelectedIndex = 0; //标签纸类型
                    outPrintProduct.SelectedIndex = 0; //输出产品信息
                    return;
                }
            }
            else
            {
                labelSize.SelectedIndex = 0; //标签纸类型
                outPrintProduct.SelectedIndex = 0; //输出产品信息
            }
        }

        /// <summary>
        /// Paper choices: Key is the display text and Value is what the first saved line is matched
        /// against.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> PrintType
        {
            get
            {
                return _printType ?? (_printType = new[]
                {
                    new KeyValuePair<string, string>("A4纸每页3行", "A4_3"),
                    new KeyValuePair<string, string>("A4纸每页2行", "A4_2"),
                    new KeyValuePair<string, string>("标签纸100*100MM", "Label_100x100"),
                    new KeyValuePair<string, string>("标签纸100*90MM", "Label_100x90"),
                    new KeyValuePair<string, string>("标签纸100*80MM", "Label_100x80"),
                    new KeyValuePair<string, string>("标签纸90*90MM", "Label_90x90"),
                    new KeyValuePair<string, string>("标签纸90*80MM", "Label_90x80"),
                    new KeyValuePair<string, string>("标签纸80*80MM", "Label_80x80"),
                    new KeyValuePair<string, string>("标签纸80*90MM", "Label_80x90"),
                    new KeyValuePair<string, string>("标签纸70*90MM", "Label_70x90"),
                });
            }
        }

        /// <summary>
        /// The brace placeholders in each Value are plain string content; nothing in this class
        /// replaces them.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> OutPrintProducts
        {
            get
            {
                return _outPrintProducts ?? (_outPrintProducts = new[]
                {
                    new KeyValuePair<string, string>("产品sku", "{sku}"),
                    new KeyValuePair<string, string>("产品sku+销售标题", "{sku}({itemtitle})"),
                    new KeyValuePair<string, string>("产品sku+产品名称", "{sku}({productname})"),
                });
            }
        }

        /// <summary>
        /// Needs stored E56 credentials of one or two entries with a non-blank first entry, used as
        /// the token. Otherwise a login dialog runs and the credentials are read again; cancelling
        /// ends with no request. Every exception, including network and JSON errors from
        /// GetPdfByByte, is dropped without a message.
        /// </summary>
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] logisticsInfo = LogisticsClientHelper.Read(LogisticsCompany.E56);
                if (logisticsInfo != null && logisticsInfo.Length >= 1 && logisticsInfo.Length <= 2 && !string.IsNullOrWhiteSpace(logisticsInfo[0]))
                {
                    GetPdfByByte(logisticsInfo);
                }
                else
                {
                    LoginWindow login = new LoginWindow();
                    bool? dialogResult = login.ShowDialog();
                    // ShowDialog returns a nullable bool; only an explicit true goes on.
                    if (dialogResult is bool)
                    {
                        if ((bool)dialogResult)
                        {
                            string[] logisticsInfo2 = LogisticsClientHelper.Read(LogisticsCompany.E56);
                            if (logisticsInfo2 != null && logisticsInfo2.Length >= 1 && logisticsInfo2.Length <= 2 && !string.IsNullOrWhiteSpace(logisticsInfo2[0]))
                            {
                                GetPdfByByte(logisticsInfo2);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        private void GetPdfByByte(string[] data)
        {
            using (WebClient mywebclient = new WebClient())
            {
                string str = GetOrderData(data[0]);
                // The body is sent as UTF-8, and the whole reply is decoded as text only to tell a
                // PDF from an error.
                byte[] arrData = mywebclient.UploadData(Helper.PrintFormat, "POST", Encoding.UTF8.GetBytes(str));
                string Responseinfo = Encoding.UTF8.GetString(arrData);


                // A reply containing the PDF header marker counts as the label. The raw arrData
                // bytes are written, not the decoded string, so the binary content is kept.
                if (Responseinfo.Contains("%PDF-1.4\n%"))
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "PDF文件|*.pdf";
                    dlg.FilterIndex = 0;
                    // The quoted E56_ is literal, followed by the current time as yyyyMMdd_HHmmss.
                    dlg.FileName = DateTime.Now.ToString("'E56_'yyyyMMdd_HHmmss");
                    if (dlg.ShowDialog() == true)
                    {
                        // Settings are saved only once the user confirms a save location.
                        WriterFile();
                        this.Close();
                        using (FileStream saveFilePdf = new FileStream(dlg.FileName, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            saveFilePdf.Write(arrData, 0, arrData.Length);
                        }
                        Message.ShowMessage("提示", "保存成功\r\n已成功保存到" + dlg.FileName);
                    }
                    // Reached with or without a save, so cancelling the dialog also closes the
                    // window.
                    this.Close();
                }
                else
                {
                    string title = "提示";
                    // Any other reply is parsed as a JSON object and its ErrorMessage is shown. A
                    // non-JSON reply throws, and Build_Click's catch hides that.
                    string tisp = JObject.Parse(Responseinfo)["ErrorMessage"].Value<string>().Replace("内部错误", "货代系统内部错误");
                    Message.ShowMessage(title, tisp);
                }
            }
        }

        private string GetOrderData(string apiToken)
        {
            // Arguments are the token, the paper value, the fixed format pdf, the checkbox states
            // as strings, the product template twice and two fixed false flags. The last argument
            // is an empty list that OrdersList then fills with one TrackingOrder per tracking
            // number.
            OrderPrintRequest<string, string, string, string, string, string, string, string, string, bool, string, bool, string, ArrayList> data = new OrderPrintRequest<string, string, string, string, string, string, string, string, string, bool, string, bool, string, ArrayList>(apiToken, labelSize.SelectedValue.ToString(), "pdf", IsPrintBuyer.IsChecked.ToString(), IsPrintOrderId.IsChecked.ToString(), IsPrintSellerAccount.IsChecked.ToString(), IsPrintRemark.IsChecked.ToString(), IsPrintCustoms.IsChecked.ToString(), outPrintProduct.SelectedValue.ToString(), false, IsPrintProductImg.IsChecked.ToString(), false, outPrintProduct.SelectedValue.ToString(), new ArrayList());
            foreach (string trackingnumber in trackingNumberList)
            {
                TrackingOrder<string> orderlist = new TrackingOrder<string>(trackingnumber);
                data.OrdersList.Add(orderlist);
            }

            return JsonConvert.SerializeObject(data);
        }

        public string Path
        {
            get
            {
                return _path ?? (_path = GetPath());
            }
        }

        /// <summary>
        /// Combines the executable folder with Logistics and Setting, creates that folder when
        /// missing, then appends E56.inf after a backslash.
        /// </summary>
        public string GetPath()
        {
            string path = System.IO.Path.Combine(AppUtility.ExecPath, "Logistics", "Setting");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            path = path + "\\E56.inf";
            return path;
        }

        /// <summary>
        /// Replaces any earlier file with the eight lines the constructor reads, joined by CRLF
        /// with no trailing newline. Nothing is written when either list has no selection.
        /// </summary>
        private void WriterFile()
        {
            if (labelSize.SelectedValue != null && outPrintProduct.SelectedValue != null)
            {
                using (FileStream fsData = new FileStream(Path, FileMode.Create))
                {
                    string data = labelSize.SelectedValue.ToString() + "\r\n" + outPrintProduct.SelectedValue.ToString() + "\r\n" + IsPrintBuyer.IsChecked.ToString() + "\r\n" + IsPrintOrderId.IsChecked.ToString()
                      + "\r\n" + IsPrintCustoms.IsChecked.ToString() + "\r\n" + IsPrintProductImg.IsChecked.ToString() + "\r\n" + IsPrintSellerAccount.IsChecked.ToString() + "\r\n" + IsPrintRemark.IsChecked.ToString();
                    byte[] arrData = Encoding.UTF8.GetBytes(data);
                    fsData.Write(arrData, 0, arrData.Length);
                }
            }
        }
    }
}
