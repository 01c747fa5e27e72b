/*
 * Label-printing window: on load it fetches the available label formats in the background and adds
 * three fixed output types to the picker. Pressing build signs one request for all the tracking
 * numbers passed to the constructor and posts it off the UI thread. The callback either saves
 * returned PDF bytes through a save dialog and opens the file, or opens a returned URL, and then
 * closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.LorvaTia.Properties;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// PrintLabelView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabelView : BaseWindow
    {
        /// <summary>
        /// Tracking numbers supplied by the caller; every one goes into a single label request.
        /// </summary>
        private string[] OrderIds;
        
        public PrintLabelView(string[] orderids)
        {
            OrderIds = orderids;
            InitializeComponent();
            // Fetching label types waits for Loaded, so the combo box exists when the callback
            // fills it.
            this.Loaded += new RoutedEventHandler(PrintLabelView_Loaded);
        }
        void PrintLabelView_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute<List<MyType>>(GetLabelType, GetLableTypeCallback); 
        }

        /// <summary>
        /// 生成面单时向服务端发送的请求
        /// </summary>
        /// <returns></returns>
        private string GetAccounString()
        {
            var datas = Helper.GetClientAccount();
            var ts = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds;
            // Signed the same way as the single-label request, with an MD5 over the first account
            // value, the timestamp and the second account value. It reads the combo box selection,
            // so it must run on the UI thread. That is why Build_Click calls it before handing the
            // work to the background.
            a<string, string, long, string, int, string, ArrayList> requestWrapper =
                new a<string, string, long, string, int, string, ArrayList>("sGetLabel", datas[0], ts,
                    Helper.GenMD5(datas[0] + ts + datas[1], Encoding.UTF8), 1,
                    ((MyType) (labelSize.SelectedItem)).Value, new ArrayList());
            foreach (var s in OrderIds)
            {
                // Each stored tracking number is appended to the request object's aNo list,
                // keeping the caller's order.
                requestWrapper.aNo.Add(s);
            }

            return JsonConvert.SerializeObject(requestWrapper);
        }

        //获取标签类型
        private List<MyType> GetLabelType()
        {
            try
            {
                List<MyType> labels = new List<MyType>();
                WebRequest req = WebRequest.Create(Helper.LabelUrl);
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream(), Encoding.UTF8))
                {
                    JObject ret = JObject.Parse(sr.ReadToEnd());
                    // Only ReturnValue 1 fills the list. Any other value yields an empty list,
                    // leaving just the three fixed types in the picker.
                    if (ret.Value<int>("ReturnValue") == 1)
                    {
                        foreach (JObject list in ret["RecList"].Value<JArray>())
                        {
                            // The server's cName serves as both the display text and the submitted
                            // value.
                            labels.Add(new MyType(list.Value<string>("cName"), list.Value<string>("cName")));
                        }
                    }
                    return labels; 
                }
                
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception with only the message, which is all the callback
                // shows.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 获取标签类型回调
        /// </summary>
        /// <param name="obj"></param>
        private void GetLableTypeCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                return;
            }
            // The null-conditional adds let a null result reach ItemsSource without throwing,
            // which leaves the picker empty.
            var result = obj.Result as List<MyType>;
            //加上自定义输出的类型
            result?.Add(new MyType("EMMisPDF文件下载", "FILE_STORE_PDF"));
            result?.Add(new MyType("E邮宝A4纸张输出", "EUB_A4_PDF_BATCH"));
            result?.Add(new MyType("E邮宝4*4标签输出", "EUB_44_PDF_BATCH"));
            labelSize.ItemsSource = result;
        }

        //生成标签
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens, and no message appears, when login validation fails or no label
            // type is chosen.
            if (Helper.ValidationLogin() && labelSize.SelectedIndex != -1)
            {
                IsShowProgressBar = true;
                ProgressMessage = "正在生成打印标签……";
                ThreadProxy.Execute(GenerateLabel, GetAccounString(), PrintLabelCallback);
            }
        }

        private byte[] GenerateLabel(string str)
        {
            byte[] file = null;
            using (var webc = new WebClient())
            {
                webc.Headers.Add("Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
                file = webc.UploadData(Helper.GetLabel, "POST", Encoding.UTF8.GetBytes(str));
                var headers = webc.ResponseHeaders;
                // Handles the reply like the single-label fetch: exact PDF content types return
                // the bytes. Otherwise, a positive JSON reply with "http" in cMess returns the URL
                // text, and anything else throws code and message.
                if (headers.GetValues("Content-Type")[0] == "application/pdf" || headers.GetValues("Content-Type")[0] == "application/pdf;charset=UTF-8")
                {
                    //直接返回pdf文件流
                    return file;
                }
                else
                {
                    JObject ret = JObject.Parse(Encoding.UTF8.GetString(file));
                    int ErrCode = ret.Value<int>("ReturnValue");
                    string ErrMsg = ret.Value<string>("cMess");
                    if (ErrCode > 0 && ErrMsg.Contains("http"))
                    {
                        //返回文件的url
                        return Encoding.UTF8.GetBytes(ErrMsg);
                    }
                    else
                        throw new Exception(ErrCode + ":" + ErrMsg);
                }
            }
        }

        private void PrintLabelCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                return;
            }
            byte[] file = obj.Result as byte[];
            var ret = Encoding.UTF8.GetString(file);
            // PDF bytes are told apart from a URL by their text. Data without "http", or
            // containing the "%PDF" marker, is saved. A URL string has "http" and no marker, so it
            // is opened directly.
            if (!ret.Contains("http")||ret.Contains("%PDF"))
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.DefaultExt = "*.pdf";
                sfd.Filter = "txt files(*.pdf)|*.pdf";
                sfd.RestoreDirectory = true;
                //获取时间戳为文件名
                sfd.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");
                if (sfd.ShowDialog() == true)
                {
                    // The file is written and opened only after the user confirms a path;
                    // cancelling discards the bytes.
                    File.WriteAllBytes(sfd.FileName, file);
                    LogisticsClientHelper.OpenFile(sfd.FileName);
                }
            }
            else
            {
                LogisticsClientHelper.OpenFile(ret);
            }
            // Reached on both the save path and the URL path, and closes the window. The error
            // branch above returns first and leaves the window open.
            DialogResult = false;
        }
    }
}
