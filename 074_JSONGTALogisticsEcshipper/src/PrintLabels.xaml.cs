/*
 * Window that requests shipping labels for a set of order ids as one PDF and lets the user save
 * it. Two combo boxes pick the label_format and start_place values sent in the request. Their
 * choices are stored in a two-line settings file and restored when the window opens. Build_Click
 * checks the login, saves the choices, posts the order list with the token header, then offers a
 * save dialog for the returned bytes and closes the window.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    using JSON.GTA;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics;
    using static JSON.GTA.BasicLibrary.UserInterfaceFactory;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows;

    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Each id becomes one url_list entry, in this order.
        /// </summary>
        private string[] OrderIds;
        private EcshipperLogistics Client;
        private IEnumerable<KeyValuePair<string, string>> _lableFormat;
        private IEnumerable<KeyValuePair<string, string>> _startPlace;
        private string _path;

        public PrintLabels(string[] orderIds, EcshipperLogistics client)
        {
            this.OrderIds = orderIds;
            this.Client = client;
            this.InitializeComponent();
            this.CmbLableFormat.ItemsSource = this.LableFormat;
            this.CmbStartPlace.ItemsSource = this.StartPlace;
            this.CmbLableFormat.SelectedItem = this.LableFormat.FirstOrDefault<KeyValuePair<string, string>>();
            this.CmbStartPlace.SelectedItem = this.StartPlace.FirstOrDefault<KeyValuePair<string, string>>();
            // Restores saved choices. The first-entry defaults set just above stay when the file
            // is missing or has fewer than two lines.
            if (File.Exists(this.Path))
            {
                List<string> vs = new List<string>();
                using (StreamReader seader = new StreamReader(this.Path))
                {
                    while (!seader.EndOfStream)
                    {
                        vs.Add(seader.ReadLine());
                    }
                }
                if (vs.Count > 1)
                {
                    // Saved lines are matched against each pair's Value. An unknown value, such as
                    // "2" for the format, falls back to the first entry instead of leaving nothing
                    // selected.
                    this.CmbLableFormat.SelectedItem = this.LableFormat.Where(p => p.Value == vs[0]).DefaultIfEmpty(this.LableFormat.First()).First();
                    this.CmbStartPlace.SelectedItem = this.StartPlace.Where(p => p.Value == vs[1]).DefaultIfEmpty(this.StartPlace.First()).First();
                }
            }
        }

        /// <summary>
        /// Returns the settings file path under the program folder and creates the
        /// Logistics\Setting directories if they are absent. The file itself may not exist yet.
        /// </summary>
        public string GetPath()
        {
            string p = System.IO.Path.Combine(AppUtility.ExecPath, "Logistics", "Setting");
            if (!Directory.Exists(p))
            {
                Directory.CreateDirectory(p);
            }
            p = p + @"\Ecshipper.inf";
            return p;
        }

        private void WriterFile()
        {
            // FileMode.Create truncates any earlier file. Line one holds the format and line two
            // the start place, the order the constructor reads back. Because the constructor
            // compares with each pair's Value, a choice restores only if SelectedValue is that
            // Value.
            using (System.IO.FileStream fs = new System.IO.FileStream(this.Path, System.IO.FileMode.Create))
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(this.CmbLableFormat.SelectedValue.ToString());
                builder.AppendLine(this.CmbStartPlace.SelectedValue.ToString());
                byte[] bytes = Encoding.UTF8.GetBytes(builder.ToString());
                fs.Write(bytes, 0, bytes.Length);
            }
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] loginInfo;
                string token = null;
                // ValidationLogin may show the login dialog. A false result stops before anything
                // is saved or sent.
                if (Helper.ValidationLogin())
                {
                    loginInfo = LogisticsClientHelper.Read(LogisticsCompany.Ecs);
                    if (((loginInfo != null) && (loginInfo.Length == 2)) && (!string.IsNullOrWhiteSpace(loginInfo[0]) && !string.IsNullOrWhiteSpace(loginInfo[1])))
                    {
                        // token stays null when either saved entry is blank.
                        token = loginInfo[0];
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输入授权密钥！");
                    return;
                }
                // Choices are saved before the request, so they persist even when it fails.
                this.WriterFile();
                using (WebClient web = new WebClient())
                {
                    web.Headers["version"] = "1.0";
                    web.Headers["token"] = token;
                    web.Headers.Add("User-Agent", "Fiddler");
                    web.Headers.Add("Content-Type", "application/json; charset=utf-8");
                    string Post = this.GetPostData();
                    // The reply body is taken as the PDF bytes. Error statuses surface as
                    // WebException and are handled below.
                    byte[] response = web.UploadData(Helper.printorder, "POST", Encoding.UTF8.GetBytes(Post));
                    SaveFileDialog dialog = new SaveFileDialog {
                        Filter = "PDF文件|*pdf",
                        FilterIndex = 0,
                        FileName = DateTime.Now.ToString("'东莞邮局_'yyyyMMdd_HHmmss'.pdf'")
                    };
                    bool? nullable = dialog.ShowDialog();
                    // The file is written only when the user confirms the dialog. Once the request
                    // has succeeded, the window closes either way.
                    if ((nullable.GetValueOrDefault() == true) && nullable.HasValue)
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                        {
                            fs.Write(response, 0, response.Length);
                        }
                        Message.ShowMessage("提示", "保存成功\r\n已成功保存到" + dialog.FileName);
                    }
                    base.Close();
                }
            }
            catch (WebException exp)
            {
                // Without a response, as when there is no connection, the exception's own message
                // is shown. Otherwise the body is parsed and its msg is shown.
                if (exp.Response == null)
                {
                    MessageBoxHelper.ShowMessage(exp.Message);
                    return;
                }
                string message;
                using (Stream respones = exp.Response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(respones))
                    {
                        message = reader.ReadToEnd();
                    }
                }
                JObject resultObject = JObject.Parse(message);
                MessageBoxHelper.ShowMessage(resultObject["msg"].Value<string>());
            }
        }

        /// <summary>
        /// Builds the print request. For example, ids A and B give url_list [{order_id: A},
        /// {order_id: B}], with ext fixed to pdf and both combo values sent as strings.
        /// </summary>
        private string GetPostData()
        {
            ArrayList urlList = new ArrayList();
            foreach (string orderId in this.OrderIds)
            {
                urlList.Add(new { order_id = orderId });
            }
            var obj = new { label_format = this.CmbLableFormat.SelectedValue.ToString(), ext = "pdf", start_place = this.CmbStartPlace.SelectedValue.ToString(), url_list = urlList };
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Computed once and cached, so GetPath and its directory creation run only on first use.
        /// </summary>
        public string Path
        {
            get
            {
                if (this._path == null)
                {
                    this._path = this.GetPath();
                }
                return this._path;
            }
        }

        /// <summary>
        /// Built once. Each pair's Value, "1" or "0", is what the saved settings line is matched
        /// against.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> LableFormat
        {
            get
            {
                if (this._lableFormat == null)
                {
                    this._lableFormat = new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("热敏", "1"), new KeyValuePair<string, string>("普通 A4", "0") };
                }
                return this._lableFormat;
            }
        }

        /// <summary>
        /// Built once. Key and Value are the same label-size text, and the Value is what the saved
        /// settings line is matched against.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> StartPlace
        {
            get
            {
                if (this._startPlace == null)
                {
                    this._startPlace = new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("label_100x100", "label_100x100"), new KeyValuePair<string, string>("label_100x150", "label_100x150") };
                }
                return this._startPlace;
            }
        }
    }
}
