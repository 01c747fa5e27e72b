/*
 * Connects Flytexpress to the host's logistics interfaces. Order creation and label printing pass
 * the packages to the MainWindow and PrintLabels dialogs. Tracking-number lookup calls
 * QueryTrackNumber once Common.Current confirms that an id and password are set. GetPdfLabel
 * fetches a single label directly: GetJsonStr builds the JSON request for one tracking number,
 * this is posted with the stored label token to the label endpoint under Common.LabelUri, and the
 * Base64 label in the reply is decoded to bytes.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.Flytexpress.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Web;
using JSON.GTA.ControlLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace JSON.GTA.Logistics.Flytexpress
{
    public class FlytexpressLogistics : ILogistics2, IDisposable, ILogistics5
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.FLYT; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return MainWindow.ShowDialog(datas, type);
        }


        /// <summary>
        /// 单号
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Lookups are refused with an exception until an id and password have been stored
            // through SetAccount.
            if (Common.Current.CheckAccount())
            {
                string returnurl;
                #region 请求物流服务获取单号
                // When the call fails, returnurl holds the error text, which becomes the thrown
                // exception's message.
                if (QueryTrackNumber.GetTrackNumber(package.PostAccountId, out returnurl))
                {
                    MessageBoxHelper.ShowMessage("获取成功");
                    // A reply such as "AB123,XY" has two parts: "AB123" becomes the tracking
                    // number and "XY" the fifth constructor argument. For any other part count,
                    // only the second part is passed.
                    string[] result = returnurl.Split(',');
                    if (result.Length == 2)
                    {
                        return new LogisticsResult2(result[0], null, null, null, result[1]);
                    }
                    else {
                        return new LogisticsResult2(result[1], null);
                    }
                }
                else
                {
                    throw new Exception(returnurl);
                }
                #endregion
            }
            else
            {
                throw new Exception("请先输入客户ID及密码后再试！");
            }
        }
        /// <summary>
        /// 打印标签
        /// </summary>
        /// <param name="packageList"></param>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // The PostAccountId of each package is what the label dialog receives as its
            // identifier.
            List<string> ids = new List<string>();
            foreach (var item in packageList)
            {
                ids.Add(item.PostAccountId);
            }

            // Returns the result of the PrintLabels dialog to the caller.
            return (new PrintLabels(ids.ToArray())).ShowDialog().Value;
        }

        public void Dispose()
        {
        }


        /// <summary>
        /// json字符串
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string GetJsonStr(string val)
        {
            // Json.NET writes the KeyValuePair as an object with Key and Value fields. The request
            // therefore carries the template name under Key and "0" under Value, next to a
            // one-element OrderIdlst.
            var data1 = new
            {
                OrderIdlst = new ArrayList() { val },
                Templent = new KeyValuePair<String, String>("标签纸(10*10)", "0"),
                PrintType = false,
                PrintJN = false
            };

            return JsonConvert.SerializeObject(data1);
        }
        /// <summary>
        /// 打印运单数据
        /// </summary>
        /// <param name="package">资料</param>
        /// <param name="type">店铺类型</param>
        /// <returns>返回运单的二进制数据</returns>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            using (NewWebClient webClient = new NewWebClient(6000))
            {
                string postStr = GetJsonStr(package.TrackNumber);
                try
                {
                    // The label service authenticates by this token header, not by the account id
                    // and password.
                    webClient.Headers.Add("token", Common.Current.LableToken);
                    webClient.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                    // The relative path is resolved against LabelUri. If the base address has no
                    // trailing slash, its last path segment is replaced rather than extended.
                    string strValue = Encoding.UTF8.GetString(webClient.UploadData(new Uri(Common.LabelUri, "api/label/LabelProvider/GetLabelBatchExt"), Encoding.UTF8.GetBytes(postStr)));
                    if (!string.IsNullOrWhiteSpace(strValue))
                    {
                        JObject jobj = JObject.Parse(strValue);
                        int status = jobj.Value<int>("Status");
                        // Status 1 marks success. Any other value becomes an exception carrying
                        // the reply's ErrCode and ErrMsg.
                        if (status == 1)
                        {
                            string base64Str = jobj.Value<JObject>("Data")["Label"].Value<string>();
                            // An empty Label means the service reported a problem, and the thrown
                            // message is built from Data.Msg.
                            if (base64Str == null || base64Str.Length < 1)
                            {
                                try
                                {
                                    throw new Exception(jobj.Value<JObject>("Data")["Msg"].Value<string>());
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(jobj.Value<JObject>("Data")["Msg"][0].Value<string>());
                                }
                            }
                            else {
                                return Convert.FromBase64String(base64Str);
                            }
                        }
                        else
                        {
                            throw new Exception($"ErrCode：{jobj.Value<string>("ErrCode")}，ErrMsg：{jobj.Value<string>("ErrMsg")}");
                        }
                    }
                    // A blank response body returns null instead of throwing.
                    return null;
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
