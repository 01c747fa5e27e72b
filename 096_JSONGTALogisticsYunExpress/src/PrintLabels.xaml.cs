/*
 * Window that fetches shipping label links for a given set of tracking numbers and passes one of
 * them to ProcessHelper.OpenUri. Build_Click checks login, caps the selection at 50, shows a
 * progress message and hands GetPrintLable to ThreadProxy. Its callback hides the progress bar and
 * either shows the error text or closes with DialogResult true. GetPrintLable hand-builds a JSON
 * array of tracking numbers, sends it with a Basic authorization header made from the stored pair,
 * and reads the Code and Item fields of the reply. PingPDF and pdfReader download PDFs listed in
 * Lables and merge their pages into one file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;


namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        public PrintLabels(string[] strArray)
        {
            InitializeComponent();
            TrcArray = strArray;
        }
        #region
        private string[] TrcArray;
        List<string> _lables;
        #endregion

        /// <summary>
        /// 获取标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin())
            {
                Lables = new List<string>();
                this.IsShowProgressBar = true;
                this.ProgressMessage = "正在获取打印标签……";
                // Exactly 50 numbers are allowed; 51 or more show the limit message and send
                // nothing.
                if (TrcArray.Length <= 50)
                {
                    ThreadProxy.Execute<bool>(() =>
                    {
                        return GetPrintLable();
                    }, GetOrdersWayCallback);
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage("一次性最多选择50个订单进行打印!");
                    return;
                }


            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("先登录后，再打印标签！");
                return;
            }
        }

        /// <summary>
        /// 返回的打印标签链接
        /// </summary>
        public List<string> Lables
        {
            get
            {
                return _lables;
            }
            set
            {
                if (_lables != value)
                {
                    _lables = value;
                }
            }
        }

        /// <summary>
        /// 获取返回的标签url
        /// </summary>
        /// <returns></returns>
        private bool GetPrintLable()
        {
            List<string> trcNoArrays = new List<string>(TrcArray.ToArray());


            StringBuilder trackingNumbers = new StringBuilder();
            trackingNumbers.Append("[\"");
            for (int i = 0; i < trcNoArrays.Count; i++)
            {//拼接订单追踪号

                // Skip(i).Take(1) yields just element i, so each number is appended once, in
                // order; for A and B the builder then holds ["A","B"," before trimming.
                foreach (string item in trcNoArrays.Skip(i).Take(1))
                {
                    trackingNumbers.Append(item + "\",\"");
                }
            }
            // Dropping the last two characters removes the trailing comma and quote, so ["A","B","
            // becomes ["A","B" and the bracket closes it; with no numbers it strips the opening
            // bracket and quote instead, leaving just ].
            trackingNumbers.Remove(trackingNumbers.Length - 2, 2);//去掉最后的","
            trackingNumbers.Append("]");

            CusIdAndToken cusidtoken = new CusIdAndToken();
            string[] datas = cusidtoken.CusIdToken;
            // The pair is joined as id&token, encoded with the system default code page, then
            // Base64; both entries are indexed without a length check, so the pair must already
            // hold two items.
            string myAuthroization = Convert.ToBase64String(Encoding.Default.GetBytes(datas[0] + "&" + datas[1]));
            string AuthroizationAll = "Basic " + myAuthroization;


            string[] dataStrings = new string[2] { datas[0], AuthroizationAll };


            string content = null;//返回的内容
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Headers.Add("version", "1.0");
                    wc.Headers.Add("Authorization", dataStrings[1]);
                    wc.Headers.Add("Content-Type", " application/json;charset=UTF-8");
                    // UploadData POSTs the JSON body to the sandbox or production base from
                    // GetSubUri and decodes the reply as UTF-8.
                    content = Encoding.UTF8.GetString(wc.UploadData(Helper.GetSubUri() + "api/Label/Print", "POST", Encoding.UTF8.GetBytes(trackingNumbers.ToString())));

                }
            }
            catch (Exception ex)
            {
                // Failures are told apart only by text: a message containing 401 becomes the
                // credential error, and anything else becomes the connection error.
                if (ex.Message.Contains("401"))
                {
                    throw new Exception("验证码输入错误,请重新输入后再试！");
                }
                else
                    throw new Exception("服务链接失败，请检查网络是否正常或联系云途物流！");

            }
            // An empty reply skips parsing and still returns true.
            if (!string.IsNullOrWhiteSpace(content))
            {//如果返回的内容不为空，则表示创建成功

                JObject jos = null;
                try
                {
                    jos = JObject.Parse(content);
                }
                catch
                {
                    throw new Exception("服务器返回的格式不正确，请联系云途物流！");
                }

                // Only a Code of "0000" with an Item array goes on; any other Code is thrown as
                // the message text.
                if (jos["Code"].Value<string>() == "0000" && jos["Item"].Value<JArray>() != null)
                {
                    // Only the first item is examined: a URL is opened and ends the method, and a
                    // blank URL throws that item's first OrderInfos error.
                    foreach (JObject item in jos["Item"].Value<JArray>())
                    {
                        string url = item["Url"].Value<string>();
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            Uri labelUri;
                            // Only absolute http or https addresses reach ProcessHelper.OpenUri;
                            // any other scheme or a relative string is rejected as a bad reply.
                            if (!Uri.TryCreate(url, UriKind.Absolute, out labelUri)
                                || (labelUri.Scheme != Uri.UriSchemeHttp && labelUri.Scheme != Uri.UriSchemeHttps))
                            {
                                throw new Exception("服务器返回的格式不正确，请联系云途物流！");
                            }
                            ProcessHelper.OpenUri(url);
                            return true;
                        }
                        else
                        {
                            throw new Exception(item["OrderInfos"].Value<JArray>()[0]["Error"].Value<string>());
                        }
                    }
                }
                else
                {
                    throw new Exception(jos["Code"].Value<string>());
                }
            }
            return true;
        }

        /// <summary>
        /// 将数组拼接为JSON字符串数组
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private string GetDatas(string[] datas)
        {
            // Same join as in GetPrintLable: for x and y the result is ["x","y"].
            StringBuilder dataString = new StringBuilder();
            dataString.Append("[\"");
            foreach (string item in datas)
            {
                dataString.Append(item + "\",\"");
            }
            dataString.Remove(dataString.Length - 2, 2);
            dataString.Append("]");
            return dataString.ToString();
        }

        /// <summary>
        /// 获取标签的回调
        /// </summary>
        /// <param name="obj">获取结果</param>
        private void GetOrdersWayCallback(ThreadProxyCallbackResult obj)
        {
            // Hidden before the result is checked, so the progress bar closes on both the error
            // and the success path.
            this.IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Setting DialogResult closes a window opened with ShowDialog; this is the success
            // path.
            DialogResult = true;
        }



        private void PingPDF()
        {
            List<PdfReader> pdfReaders = new List<PdfReader>();
            // 100 mm in points: 100 * 72 / 25.4 ≈ 283.46, since a point is 1/72 inch and an inch
            // is 25.4 mm; the page is square with no margins.
            float width = 100 * 72 / 25.4f;
            float height = 100 * 72 / 25.4f;
            Rectangle pagesize = new Rectangle(width, height);
            if (Lables.Count == 0)
            {
                MessageBoxHelper.ShowMessage("服务商未及时返回标签内容,稍后再试!");
                return;
            }
            using (Document doc = new Document(pagesize, 0, 0, 0, 0))
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Title = "云途物流面单存储";
                sfd.Filter = "PDF面单(*.pdf)|*.pdf";
                sfd.FilterIndex = 0;
                sfd.FileName = "";
                if (sfd.ShowDialog() == true)
                {
                    using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                    {
                        PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                        doc.Open();

                        for (int i = 0; i < Lables.Count; i++)
                        {
                            using (WebClient wc = new WebClient())
                            {
                                // Each label URL is downloaded in turn, and its pages are appended
                                // in list order.
                                byte[] b = wc.DownloadData(Lables[i]);
                                if (b != null)
                                {
                                    pdfReader(pdfReaders, doc, writer, b, i + 1, 1);
                                }
                            }
                        }


                        doc.Close();
                        fs.Close();
                    }
                    MessageBoxHelper.ShowMessage("打印成功!");
                    this.Close();
                    if (MessageBoxHelper.ConfirmYesNo(Lang.IsOpenFileName))
                    {
                        ProcessHelper.OpenFile(sfd.FileName);
                    }
                }

            }

        }
        /// <summary>
        /// 读取PDF文档
        /// </summary>
        /// <param name="pdfReaders"></param>
        /// <param name="document"></param>
        /// <param name="writer"></param>
        /// <param name="b"></param>
        /// <param name="index"></param>
        /// <param name="totalCount"></param>
        private void pdfReader(List<PdfReader> pdfReaders, Document document, PdfWriter writer, byte[] b, int index, int totalCount)
        {
            PdfReader reader = new PdfReader(b);
            pdfReaders.Add(reader);
            int n = reader.NumberOfPages;

            for (int i = 1; i <= n; i++)
            {

                iTextSharp.text.Image inst = iTextSharp.text.Image.GetInstance(writer.GetImportedPage(reader, i));
                // Landscape pages, wider than tall, are turned 90 degrees to fit the square page;
                // square or portrait pages are added as they are.
                if (inst.Width > inst.Height)
                {
                    inst.RotationDegrees = 90;
                }
                // Every imported page starts a new output page, so one source page maps to one
                // label page.
                document.NewPage();
                document.Add(inst);
            }

        }
    }
}
