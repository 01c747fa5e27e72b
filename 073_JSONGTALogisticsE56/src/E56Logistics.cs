/*
 * Connects the carrier to the host program's logistics interface. Order creation and label
 * printing are handed to dialogs, while tracking-number lookup is done here over HTTP. A lookup
 * first makes sure an account token is stored, prompting a login if needed, and then rereads that
 * token. It serializes the token with the package code into a JSON body, posts it to the tracking
 * endpoint and reads the first entry of the JSON reply. Network failures surface as
 * NotFoundServiceException, while service-side errors and missing results surface as plain
 * exceptions.
 */
using System;
using System.Linq;
using System.Text;
using JSON.GTA.BLL;
using System.Collections.ObjectModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.E56;
using JSON.GTA;
using System.Windows;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;

namespace JSON.GTA.Logistics.E56
{
    internal class E56Logistics : ILogistics2
    {
        public LogisticsCompany Company { get { return LogisticsCompany.E56; } }
        
        /// <summary>
        /// Delegates entirely to the order dialog and passes its return value straight back.
        /// </summary>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type);
        }
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            if (Helper.ValidationLogin())
            {
                // Read again after ValidationLogin, because the login dialog may just have saved a
                // token; the same check (one or two entries, first non-blank) guards the use of
                // logisticsToken[0].
                string[] logisticsToken = LogisticsClientHelper.Read(LogisticsCompany.E56);
                if (logisticsToken != null && (logisticsToken.Length == 1 || logisticsToken.Length == 2) && !string.IsNullOrWhiteSpace(logisticsToken[0]))
                {
                    string xmls = GetXmlStrs(package.PackageCode, logisticsToken[0]);
                    using (WebClient webclient = new WebClient())
                    {
                        string result = null;
                        try
                        {
                            // Any failure of the POST, including an HTTP error status, is replaced
                            // by NotFoundServiceException, so the original error is not kept.
                            result = Encoding.UTF8.GetString(webclient.UploadData(Helper.Getordertrackingno, "POST", Encoding.UTF8.GetBytes(xmls)));
                        }
                        catch
                        {
                            throw new NotFoundServiceException();
                        }
                        if (result != null)
                        {
                            JObject obj = JObject.Parse(result);
                            if (obj["Status"].Value<string>() == "success")
                            {
                                // Only the first entry is ever used: it either returns its
                                // tracking number or throws its ErrorMessage. An empty Result
                                // array falls through to the final exception.
                                foreach (JToken json in obj["Result"].Value<JArray>())
                                {
                                    string ordernumber = json.Value<string>("OrderID");
                                    string trackingnumber = json.Value<string>("TrackingNo");
                                    string ErrorMessage = json.Value<string>("ErrorMessage");
                                    if (string.IsNullOrWhiteSpace(ErrorMessage))
                                    {
                                        return new LogisticsResult2(trackingnumber, null);
                                    }
                                    else
                                    {
                                        throw new Exception(ErrorMessage);
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception(obj["ErrorMessage"].Value<string>());
                            }
                        }
                    }

                }
            }
            // Reached when login is declined, when the stored token fails the check, or when the
            // reply holds no entries.
            throw new Exception("单号不存在");
        }

        /// <summary>
        /// Puts the token and a number1 built from the package code into a payproname, adds the
        /// order to its OrdersList and serializes the whole object to JSON with Json.NET.
        /// </summary>
        private string GetXmlStrs(string number,string token)
        {
            payproname js = new payproname(token, new ArrayList());
            number1 order = new number1 (number);
            js.OrdersList.Add(order);
            return JsonConvert.SerializeObject(js);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Yields true only when the dialog returned true; false and null both give false.
            return (new PrintLabels(LogisticsHelper.GetPackageCodeList(packageList).ToArray(), this).ShowDialog() == true);
        }

        public void Dispose()
        {

        }

    }
}
