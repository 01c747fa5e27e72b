/*
 * Lets the user pick a label format and fetch labels for a fixed set of tracking numbers. The
 * constructor keeps the numbers and fills the labelSize list from GetPrintTypes, which merges
 * types from the server with three fixed entries. Build_Click posts the chosen key with the
 * numbers and then acts on the response. It either opens a returned link, saves the returned bytes
 * as a PDF, or shows the server's error text.
 */
namespace JSON.GTA.Logistics.ylexp
{
    using JSON.GTA.ControlLibrary;
    using Microsoft.Win32;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Tracking numbers passed to the constructor; every Build_Click sends this same set.
        /// </summary>
        private string[] TrcArray;

        public PrintLabels(string[] strArray)
        {
            this.InitializeComponent();
            this.TrcArray = strArray;
            this.labelSize.ItemsSource = this.GetPrintTypes();
        }

        /// <summary>
        /// Maps a format id to its display name. A network or parse failure is shown in a message
        /// box and swallowed, so the result still holds the three fixed entries. Dictionary.Add
        /// throws on a repeated key. Inside the try, that stops the server list early. A server id
        /// equal to a fixed key instead makes the trailing Add calls throw out of this method.
        /// </summary>
        public Dictionary<string, string> GetPrintTypes()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            Random random = new Random();
            string requestUriString = string.Format(Helper.printTypeUri, random.NextDouble());
            string str2 = null;
            try
            {
                using (StreamReader reader = new StreamReader(WebRequest.Create(requestUriString).GetResponse().GetResponseStream(), Encoding.UTF8))
                {
                    str2 = reader.ReadToEnd();
                    JObject obj3 = JObject.Parse(str2);
                    // Only a ReturnValue of "1" counts as success; any other value shows the whole
                    // raw response.
                    if (obj3["ReturnValue"].Value<string>() == "1")
                    {
                        foreach (JToken token in obj3["RecList"].Value<JArray>())
                        {
                            JObject obj2 = (JObject) token;
                            string str4 = obj2["iID"].Value<string>();
                            string str5 = obj2["cName"].Value<string>();
                            dictionary.Add(str4, str5);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(str2);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBoxHelper.ShowMessage(exception.Message);
            }
            dictionary.Add("EUB_A4_PDF_BATCH", "EUBA4纸张输出");
            dictionary.Add("EUB_44_PDF_BATCH", "EUB4*4标签输出");
            dictionary.Add("FILE_STORE_PDF", "面单池标签");
            return dictionary;
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            string[] clientAccount = Helper.GetClientAccount();
            long timestamp = Helper.ToTimestamp();
            // The selected item is unboxed back to the key/value pair built by GetPrintTypes, so
            // an entry must be selected first.
            string josnStr = Helper.GetJosnStr(timestamp, clientAccount, this.TrcArray, (KeyValuePair<string, string>) this.labelSize.SelectedItem);
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
                    byte[] buffer = client.UploadData(Helper.printTypeUri2, "POST", Encoding.UTF8.GetBytes(josnStr));
                    WebHeaderCollection responseHeaders = client.ResponseHeaders;
                    // Both PDF and JSON content types enter this branch. The body is then sorted
                    // by whether its text contains ".pdf": if it does, it is parsed as JSON and
                    // cMess is opened as a link. Otherwise the raw bytes are offered for saving.
                    if ((responseHeaders.GetValues("Content-Type")[0] == "application/pdf") || (responseHeaders.GetValues("Content-Type")[0] == "application/json"))
                    {
                        string str2 = Encoding.UTF8.GetString(buffer);
                        if (str2.Contains(".pdf"))
                        {
                            JObject obj3 = JObject.Parse(str2);
                            if (obj3["ReturnValue"].Value<string>() == "1")
                            {
                                ProcessHelper.OpenUri(obj3["cMess"].Value<string>());
                            }
                        }
                        else
                        {
                            SaveFileDialog dialog = new SaveFileDialog {
                                DefaultExt = "*.pdf",
                                Filter = "txt files(*.pdf)|*.pdf",
                                RestoreDirectory = true,
                                FileName = DateTime.Now.ToString("yyyyMMddhhmmss")
                            };
                            if (dialog.ShowDialog() == true)
                            {
                                using (FileStream stream = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
                                {
                                    stream.Write(buffer, 0, buffer.Length);
                                }
                                Helper.Open(dialog.FileName);
                            }
                        }
                        // The window closes after either sub-branch, even when saving is cancelled
                        // or ReturnValue is not "1".
                        base.Close();
                    }
                    else
                    {
                        // Any other content type is read as a JSON error and shown as
                        // ReturnValue:cMess.
                        JObject obj2 = JObject.Parse(Encoding.UTF8.GetString(buffer));
                        MessageBoxHelper.ShowMessage(obj2["ReturnValue"].Value<string>() + ":" + obj2["cMess"].Value<string>());
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBoxHelper.ShowMessage(exception.Message);
            }
        }
    }
}
