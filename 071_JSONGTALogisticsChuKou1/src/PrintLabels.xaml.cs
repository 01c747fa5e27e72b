/*
 * A window that builds a shipping-label file for the package IDs passed to its constructor. The
 * user picks a label size, a content layout and optional print fields. Build_Click turns those
 * choices into a JSON request and runs Helper.OnBuildLabel on ThreadProxy while a progress bar
 * shows. BuildLabelCallback then hides the bar and reads the JSON reply. It decodes its base64
 * Label into a file the user saves, opens that file and closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.ChuKou1
{
    public partial class PrintLabels : BaseWindow, INotifyPropertyChanged
    {
        #region static properties

        /// <summary>
        /// Each pair is bound to the labelSize combo box, whose selected value becomes LabelSize in
        /// GetPostData.
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<string, string>> PrintType =
            new[]
            {
                new KeyValuePair<string, string>("经典A4", "ClassicA4"),
                new KeyValuePair<string, string>("经典标签纸", "ClassicLabel")
            };

        /// <summary>
        /// Bound to labelContent; its selected value becomes LabelContent in the request.
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<string, string>> PrintContoms =
            new[]
            {
                new KeyValuePair<string, string>("只打印地址", "Address"),
                new KeyValuePair<string, string>("同一张打印地址与报关单", "AddressCostoms"),
                new KeyValuePair<string, string>("分开打印地址与报关单", "AddressCostomsSplit"),
                new KeyValuePair<string, string>("打印地址与配货清单", "AddressRemark"),
                new KeyValuePair<string, string>("打印地址、报关单与配货清单", "AddressCustomsRemarkSplit")
            };

        #endregion static properties


        /// <summary>
        /// The strings in singns are sent as PackageIds, one entry each.
        /// </summary>
        public PrintLabels(string[] singns)
        {

            InitializeComponent();
            Singns = singns;

            this.labelSize.ItemsSource = PrintType;
            this.labelContent.ItemsSource = PrintContoms;
        }



        #region private methods

        #region catalogs

        private void BuildLabelCallback(ThreadProxyCallbackResult result)
        {
            // Hidden before the branch, so the bar clears on both error and success.
            IsShowProgressBar = false;

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage("错误", result.Error.Message);
            }
            else
            {
                // The result is cast to the raw response bytes, read as UTF-8 JSON.
                var bytes = (byte[])result.Result;
                var JsonString = System.Text.Encoding.UTF8.GetString(bytes);
                try
                {
                    var obj = JObject.Parse(JsonString);

                    var saveFileDialog = new SaveFileDialog();
                    saveFileDialog.DefaultExt = "*.pdf";
                    saveFileDialog.Filter = "txt files(*.pdf)|*.pdf";
                    saveFileDialog.RestoreDirectory = true;

                    // The hh specifier gives 12-hour time, so 14:05:09 yields ...020509 in the
                    // default name.
                    saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // The Label field holds base64 text, which is decoded and written to the
                        // chosen path as raw bytes.
                        System.IO.File.WriteAllBytes(saveFileDialog.FileName, Convert.FromBase64String(obj.Value<string>("Label")));
                        //打开文件
                        Helper.Open(saveFileDialog.FileName);
                    }
                    // Runs even when the dialog is cancelled, so the window closes either way.
                    Close();

                }
                catch
                {
                    // Any failure in parsing, decoding or writing shows the raw response text
                    // instead.
                    MessageBoxHelper.ShowMessage(JsonString);
                }

            }
        }

        private byte[] OnBuildLabel(string postData)
        {
            var accounts = Helper.GetAccounts();

            LogisticsAccount account = null;

            if (accounts != null && accounts.Count > 0)
            {
                //找到默认账号,否则取第一个账号
                account = accounts.FirstOrDefault(t => t.IsDefault) ?? accounts[0];
            }

            using (var webClient = new WebClient())
            {
                webClient.Headers.Add("Content-Type", "application/json; charset=utf-8");
                // The account's AccountId is sent as the bearer token.
                webClient.Headers.Add("Authorization", "Bearer " + account.AccountId);

                try
                {
                    // Posts the UTF-8 JSON body and returns the response body unchanged.
                    var retval = webClient.UploadData((Helper.GetURL + "v1/directExpressOrders/label"), "Post",
                                                      System.Text.Encoding.UTF8.GetBytes(postData));
                    return retval;
                }
                catch (WebException exception)
                {

                    // An HTTP error response is read as UTF-8 JSON. Only the first Errors entry's
                    // Message is kept and rethrown as a plain Exception, so callers see just that
                    // text.
                    using (var sr = new System.IO.StreamReader(exception.Response.GetResponseStream(), System.Text.Encoding.UTF8))
                    {

                        var body = sr.ReadToEnd();

                        JArray js = (JArray)JObject.Parse(body)["Errors"];

                        var message = js[0]["Message"].Value<string>();

                        throw new Exception(message);
                    }
                }
            }
        }

        private string GetPostData()
        {
            // ArrayList fields let the later checks append to the anonymous object. NumberType is
            // fixed, so every ID is sent as a package ID.
            var request = new { CustomPrintOptions = new ArrayList(), LabelSize = labelSize.SelectedValue.ToString(), LabelContent = labelContent.SelectedValue.ToString(), NumberType = "PackageId", PackageIds = new ArrayList() };

            // Each ticked box adds its own name. The options list keeps this fixed order whatever
            // order the boxes were ticked in.
            if (RefNo.IsChecked == true)
                request.CustomPrintOptions.Add("RefNo");

            if (Sku.IsChecked == true)
                request.CustomPrintOptions.Add("Sku");

            if (CustomsTitleEn.IsChecked == true)
                request.CustomPrintOptions.Add("CustomsTitleEn");

            if (CustomsTitleCn.IsChecked == true)
                request.CustomPrintOptions.Add("CustomsTitleCn");

            if (Custom.IsChecked == true)
                request.CustomPrintOptions.Add("Custom");

            if (Remark.IsChecked == true)
                request.CustomPrintOptions.Add("Remark");

            foreach (var sign in Singns)
                request.PackageIds.Add(sign);

            return JsonConvert.SerializeObject(request);
        }

        #endregion catalogs

        #endregion private methods

        #region events
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            this.IsShowProgressBar = true;
            this.ProgressMessage = "正在生成打印标签……";

            // GetPostData reads the controls and runs here on the UI thread before the work is
            // handed to ThreadProxy. BuildLabelCallback receives either the result or the error.
            ThreadProxy.Execute(Helper.OnBuildLabel, GetPostData(), BuildLabelCallback);
        }

        #endregion events

        #region properties

        /// <summary>
        /// Set once in the constructor and read by GetPostData.
        /// </summary>
        private string[] Singns;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion properties

    }
}
