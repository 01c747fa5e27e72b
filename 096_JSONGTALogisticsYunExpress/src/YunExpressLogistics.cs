/*
 * Connects the shop's logistics layer to the carrier's HTTP API to create waybills, look up
 * tracking numbers, fetch label URLs and download label PDFs. Every request uses a base URI from
 * Helper.GetSubUri, a "version: 1.0" header and a Basic Authorization header built from the
 * customer id and token held by CusIdAndToken. Submit must refresh the Address property through
 * GetAddress before GetOrderData runs, because the sender block of the order JSON is read from
 * that property. Responses are parsed with JObject and count as successful only when a status code
 * field equals "0000". The field is "ResultCode" or "Code" depending on the endpoint.
 */
namespace JSON.GTA.Logistics.YunExpress
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows;

    public class YunExpressLogistics : ILogistics2, IDisposable, ILogistics4, ILogistics5
    {
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.YunExpress;
            }
        }

        /// <summary>
        /// Returns false without opening the dialog when no order has both a receiver and a
        /// receiver country. The dialog itself is given the full datas collection, not the filtered
        /// array, and its result becomes the return value.
        /// </summary>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            LogisticsOrder2[] orders = datas.Where<LogisticsOrder2>(d => ((d.Receiver != null) && (d.Receiver.Country != null))).ToArray<LogisticsOrder2>();
            return ((orders.Length > 0) && CreateOrder.ShowDialog(datas, type));
        }

        /// <summary>
        /// Sends a GET to api/Waybill/GetTrackingNumber keyed by the package code and builds the
        /// result from the first entry in "Items" only. Any transport failure becomes a
        /// NotFoundServiceException. A non-"0000" Code throws with the service's ResultDesc. An
        /// empty Items array, or a null body, falls through to the final "please retry" exception.
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            if (Helper.ValidationLogin())
            {
                string[] cusIdAndToken = this.GetCusIdAndToken();
                StringBuilder sb = new StringBuilder();
                sb.Append(Helper.GetSubUri() + "api/Waybill/GetTrackingNumber");
                sb.Append("?CustomerOrderNumber=" + package.PackageCode);
                WebRequest request = WebRequest.Create(sb.ToString());
                request.Method = "Get";
                request.Headers.Add("version", "1.0");
                request.Headers.Add("Authorization", cusIdAndToken[1]);
                string responseResult = null;
                try
                {
                    using (WebResponse webResponse = request.GetResponse())
                    {
                        using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                        {
                            responseResult = streamReader.ReadToEnd();
                        }
                    }
                }
                catch
                {
                    throw new NotFoundServiceException();
                }
                if (responseResult != null)
                {
                    JObject json = JObject.Parse(responseResult);
                    if (json["Code"].Value<string>() == "0000")
                    {
                        foreach (JToken item in json["Items"].Value<JArray>())
                        {
                            JObject obj = (JObject) item;
                            string num = obj["TrackingNumber"].Value<string>();
                            string num2 = obj["WayBillNumber"].Value<string>();
                            // When no tracking number exists yet, the waybill number becomes the
                            // primary number and the blank tracking value goes to the fifth
                            // argument. Otherwise the two values swap places.
                            if (string.IsNullOrWhiteSpace(num))
                            {
                                return new LogisticsResult2(num2, null, null, null, num, null, null, null);
                            }
                            return new LogisticsResult2(num, null, null, null, num2, null, null, null);
                        }
                    }
                    else
                    {
                        throw new Exception(json["ResultDesc"].Value<string>());
                    }
                }
            }
            else
            {
                // Reached only when Helper.ValidationLogin reports no login. The message asks the
                // user to log in first and then retry.
                throw new Exception("请先登录后，再试！");
            }
            throw new Exception("请稍后重试！");
        }

        /// <summary>
        /// Opens the PrintLabels dialog for the package codes in packageList order. Returns true
        /// only when the nullable dialog result is true. A null or false result returns false.
        /// </summary>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> list = new List<string>();
            foreach (LogisticsPackage package in packageList)
            {
                list.Add(package.PackageCode);
            }
            bool? nullable = new PrintLabels(list.ToArray()).ShowDialog();
            return ((nullable == true) && nullable.HasValue);
        }

        /// <summary>
        /// Builds a JSON string array by hand. For ["a","b"] it appends ["a"," then b","; removing
        /// the last two characters leaves ["a","b", and adding ] gives ["a","b"]. With an empty
        /// input, the two removed characters are the opening [" itself, so the result is just ].
        /// </summary>
        private string GetDatas(string[] datas)
        {
            StringBuilder allDatas = new StringBuilder();
            allDatas.Append("[\"");
            foreach (string data in datas)
            {
                allDatas.Append(data + "\",\"");
            }
            allDatas.Remove(allDatas.Length - 2, 2);
            allDatas.Append("]");
            return allDatas.ToString();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns a two-element array: the raw customer id, then "Basic " plus the Base64 of
        /// "id&amp;token". The text is encoded with Encoding.Default, so the bytes depend on the
        /// machine's default code page.
        /// </summary>
        private string[] GetCusIdAndToken()
        {
            CusIdAndToken idAndToken = new CusIdAndToken();
            string[] cusIdAndToken = idAndToken.CusIdToken;
            string toen = Convert.ToBase64String(Encoding.Default.GetBytes(cusIdAndToken[0] + "&" + cusIdAndToken[1]));
            string basicToken = "Basic " + toen;
            string[] datas = new string[] { cusIdAndToken[0], basicToken };
            return datas;
        }

        /// <summary>
        /// Serializes one order as a one-element JSON array for api/WayBill/CreateOrder. The sender
        /// fields come from the Address property, not from the Sender argument, so GetAddress must
        /// have run first.
        /// </summary>
        private string GetOrderData(YunExpressOrders order, SendAddressInfo Sender)
        {
            string str = order.Source.Receiver.Country.Code;
            string str2 = order.ShippingLastName;
            string str4 = order.ShippingCompan;
            // Only the first non-empty CRLF-separated line of ShippingAddress becomes Street,
            // while the full text is sent later as FullAddress. An address with no non-empty line
            // makes the [0] index throw.
            string str5 = order.ShippingAddress.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)[0];
            string str6 = order.ShippingAddress1;
            string str7 = order.ShippingAddress2;
            string str8 = order.ShippingCity;
            string str9 = order.ShippingState;
            string str10 = order.ShippingZip;
            string str11 = order.ShippingPhone;
            var rsRecipient = new { TaxId = "", CountryCode = str, FirstName = str2, LastName = "", Company = str4, Street = str5, Street1 = str6, Street2 = str7, City = str8, State = str9, Zip = str10, Phone = str11 };
            // Total weight is the sum of weight times count per product. For example, 0.25 × 3
            // plus 1.1 × 1 gives 1.85. The "0.##" format keeps at most two decimals and drops
            // trailing zeros, so 2.0 is sent as "2".
            double weight = 0.0;
            foreach (OrderProduct product2 in order.ContainProduct)
            {
                weight += product2.Weight * product2.Count;
            }
            var sShipper = new { CountryCode = "CN", FirstName = "", LastName = Address.SendContact, Company = Address.SendCompany, Street = Address.SendAddress, City = Address.SendCity, State = Address.SendProvince, Zip = Address.SendPostCode, Phone = Address.SendMobile };
            string str13 = string.Empty;
            // IsReturn is sent as the string "false" only for ID 0. Any other ID is sent as
            // "true".
            if (order.IsReturn.ID == 0)
            {
                str13 = "false";
            }
            else
            {
                str13 = "true";
            }
            var info = new
            {
                WayBillNumber = "",
                TrackingNumber = order.TrackingNumber,
                OrderNumber = order.OrderNumber,
                ShippingMethodCode = order.Source.ThirdChannel.ChannelCode,
                Weight = weight.ToString("0.##"),
                Length = "",
                Width = "",
                Height = "",
                PackageNumber = 1,
                GoodsQuantity = 1,
                BoxQuantity = 1,
                PieceQuantity = 1,
                Receiver = rsRecipient,
                Sender = sShipper,
                IsReturn = str13,
                ApplicationType = order.ApplicationType.ID,
                CompanyName = order.ShippingCompan,
                FullAddress = order.ShippingAddress,
                InsuranceType = order.InsuranceType.ID,
                InsureAmount = order.InsureAmount,
                ApplicationInfos = new ArrayList(),
                SourceCode = "QZS"
            };
            // One declaration entry is added per product, in ContainProduct order. Qty, UnitPrice
            // and UnitWeight are per-unit values taken straight from the product.
            foreach (OrderProduct product in order.ContainProduct)
            {
                var infos2 = new { ApplicationName = product.Name, HsCode = "", Qty = product.Count, UnitPrice = product.Amount, UnitWeight = product.Weight, PickingName = product.CnName, Sku = product.Sku, Remark = product.Remark };
                info.ApplicationInfos.Add(infos2);
            }
            return ("[" + JsonConvert.SerializeObject(info) + "]");
        }

        public SendAddressInfo Address { get; private set; }

        /// <summary>
        /// Always replaces Address with a new instance. When the current shop has no default
        /// address, every field stays at its default value. SendAddress joins province, city and
        /// street with no separator between them.
        /// </summary>
        public void GetAddress()
        {
            Addresser shopDefaultAddress = AddresserBLL.EnsureInstance().GetShopDefaultAddress(JSON.GTA.AppContext.CurrentShop);
            this.Address = new SendAddressInfo();
            if (shopDefaultAddress != null)
            {
                this.Address.SendCity = shopDefaultAddress.City;
                this.Address.SendAddress = shopDefaultAddress.Province + shopDefaultAddress.City + shopDefaultAddress.Address;
                this.Address.SendContact = shopDefaultAddress.Name;
                this.Address.SendCountry = shopDefaultAddress.Country;
                this.Address.SendPostCode = shopDefaultAddress.Zip;
                this.Address.SendProvince = shopDefaultAddress.Province;
                this.Address.SendTel = shopDefaultAddress.Tel;
                this.Address.SendMobile = shopDefaultAddress.Mobile;
            }
        }

        /// <summary>
        /// Wraps the generic order in a YunExpressOrders built for the shop type, then delegates to
        /// Submit, which also updates the original order's submit state and message.
        /// </summary>
        public LogisticsResult2 SubmitSingle(LogisticsOrder2 order, ShopType shopType)
        {
            YunExpressOrders orders = new YunExpressOrders(order, shopType);
            return this.Submit(orders, order);
        }

        /// <summary>
        /// Posts one order to api/WayBill/CreateOrder and returns the stored LogisticsResult2 on
        /// "0000". It returns null on every other path: missing credentials, transport failure, or
        /// a non-"0000" result code. Failure details reach the user through a message box or
        /// through order2.Message.
        /// </summary>
        public LogisticsResult2 Submit(YunExpressOrders order, LogisticsOrder2 order2)
        {
            this.GetAddress();
            string[] cusIdAndToken = this.GetCusIdAndToken();
            if (((cusIdAndToken != null) && (cusIdAndToken.Length == 2)) && (!string.IsNullOrWhiteSpace(cusIdAndToken[0]) && !string.IsNullOrWhiteSpace(cusIdAndToken[1])))
            {
                string url = null;
                string data = this.GetOrderData(order, this.Address);
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        wc.Headers.Add("version", "1.0");
                        wc.Headers.Add("Authorization", cusIdAndToken[1]);
                        wc.Headers.Add("Content-Type", " application/json;charset=UTF-8");
                        url = Encoding.UTF8.GetString(wc.UploadData(Helper.GetSubUri() + "api/WayBill/CreateOrder", "POST", Encoding.UTF8.GetBytes(data)));
                    }
                }
                catch (Exception exception)
                {
                    // The HTTP status is detected only by searching the exception message for
                    // "401". That case tells the user the verification entry was wrong. Every
                    // other failure shows a network or contact message, and neither case throws.
                    if (exception.Message.Contains("401"))
                    {
                        MessageBoxHelper.ShowMessage("验证码输入错误,请重新输入后再试！");
                        return null;
                    }
                    MessageBoxHelper.ShowDialogMessage("服务链接失败，请检查网络是否正常或联系云途物流！", null);
                    return null;
                }
                if (url != null)
                {
                    JObject json = JObject.Parse(url);
                    if (json["ResultCode"].Value<string>() == "0000")
                    {
                        // Only the first element of "Item" is read. OrderId is used as the
                        // logistics number, and WayBillNumber fills in when OrderId is blank.
                        int num = json["Item"].Value<JArray>()[0]["Status"].Value<int>();
                        string str2 = json["Item"].Value<JArray>()[0]["OrderId"].Value<string>();
                        if (string.IsNullOrWhiteSpace(str2))
                        {
                            str2 = json["Item"].Value<JArray>()[0]["WayBillNumber"].Value<string>();
                        }
                        string str3 = json["Item"].Value<JArray>()[0]["CustomerOrderId"].Value<string>();
                        double num2 = 0.0;
                        double num3 = 0.0;
                        // Declared value and weight are recomputed here for the result. For
                        // example, products with Amount 5 × Count 2 and Amount 3 × Count 1 give
                        // 13.
                        foreach (OrderProduct product in order.ContainProduct)
                        {
                            num2 += product.Amount * product.Count;
                            num3 += product.Weight * product.Count;
                        }
                        // Both branches mark the order as submitted. Only Status 1 stores a
                        // logistics number; any other status stores null as the number, but still
                        // records the channel name and totals.
                        if (num == 1)
                        {
                            order.Source.NewLogistics = new LogisticsResult2(str2, order.Source.ThirdChannel.ChannelName, new double?(num2), new double?(num3));
                            order2.IsSubmited = true;
                        }
                        else
                        {
                            order.Source.NewLogistics = new LogisticsResult2(null, order.Source.ThirdChannel.ChannelName, new double?(num2), new double?(num3));
                            order2.IsSubmited = true;
                        }
                        return order.Source.NewLogistics;
                    }
                    // For code "1001" the message combines ResultDesc with the first item's
                    // Feedback, and IsSubmited is left as it was. For any other code the message
                    // shows the code with ResultDesc, and IsSubmited is set to false.
                    if (json["ResultCode"].Value<string>() == "1001")
                    {
                        order2.Message = "【" + json["ResultDesc"].Value<string>() + "】" + json["Item"].Value<JArray>()[0]["Feedback"].Value<string>();
                    }
                    else
                    {
                        order2.Message = "【" + json["ResultCode"].Value<string>() + "】" + json["ResultDesc"].Value<string>();
                        order2.IsSubmited = false;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The owner window is not used; the login window is shown on its own.
        /// </summary>
        public void SetAccouct(Window owner)
        {
            LoginWindow.ShowWindow();
        }

        public bool ValidationLogin()
        {
            return Helper.ValidationLogin();
        }

        /// <summary>
        /// Requests label URLs in batches of two tracking numbers. For 5 numbers, num is 2, num2 is
        /// 1 and num3 is 3, so the batches are items 0–1, 2–3 and 4. The URLs from all batches are
        /// returned in request order.
        /// </summary>
        private List<string> GetPrintLable(string[] TrcArray)
        {
            List<string> list = new List<string>(TrcArray.ToArray<string>());
            int num = list.Count / 2;
            int num2 = ((list.Count % 2) > 0) ? 1 : 0;
            int num3 = num + num2;
            List<string> list2 = new List<string>();
            for (int i = 0; i < num3; i++)
            {
                StringBuilder allDatas = new StringBuilder();
                allDatas.Append("[\"");
                foreach (string str in list.Skip<string>(i * 2).Take<string>(2))
                {
                    allDatas.Append(str + "\",\"");
                }
                allDatas.Remove(allDatas.Length - 2, 2);
                allDatas.Append("]");
                // The credential header is rebuilt for every batch in the same way
                // GetCusIdAndToken builds it.
                CusIdAndToken idAndToken = new CusIdAndToken();
                string[] cusIdAndToken = idAndToken.CusIdToken;
                string toen = Convert.ToBase64String(Encoding.Default.GetBytes(cusIdAndToken[0] + "&" + cusIdAndToken[1]));
                string basicToken = "Basic " + toen;
                string[] strArray3 = new string[] { cusIdAndToken[0], basicToken };
                string url = null;
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        wc.Headers.Add("version", "1.0");
                        wc.Headers.Add("Authorization", strArray3[1]);
                        wc.Headers.Add("Content-Type", " application/json;charset=UTF-8");
                        url = Encoding.UTF8.GetString(wc.UploadData(Helper.GetSubUri() + "api/Label/Print", "POST", Encoding.UTF8.GetBytes(allDatas.ToString())));
                    }
                }
                catch (Exception exception)
                {
                    // Unlike Submit, failures here throw, so the caller gets the login or network
                    // message as an exception and none of the URLs collected so far.
                    if (exception.Message.Contains("401"))
                    {
                        throw new Exception("验证码输入错误,请重新输入后再试！");
                    }
                    throw new Exception("服务链接失败，请检查网络是否正常或联系云途物流！");
                }
                // A blank response body skips that batch silently. A body that is not valid JSON
                // throws a format error.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    JObject obj2 = null;
                    try
                    {
                        obj2 = JObject.Parse(url);
                    }
                    catch
                    {
                        throw new Exception("服务器返回的格式不正确，请联系云途物流！");
                    }
                    if ((obj2["ResultCode"].Value<string>() != "0000") || (obj2["Item"].Value<JArray>() == null))
                    {
                        throw new Exception(obj2["ResultDesc"].Value<string>());
                    }
                    // Any item without a Url aborts the whole call with the first LabelPrintInfos
                    // ErrorBody, even if earlier items succeeded.
                    foreach (JToken item in obj2["Item"].Value<JArray>())
                    {
                        JObject obj3 = (JObject) item;
                        string str2 = obj3["Url"].Value<string>();
                        if (!string.IsNullOrWhiteSpace(str2))
                        {
                            list2.Add(str2);
                            continue;
                        }
                        throw new Exception(obj3["LabelPrintInfos"].Value<JArray>()[0]["ErrorBody"].Value<string>());
                    }
                }
            }
            return list2;
        }

        /// <summary>
        /// Fetches the label for one tracking number through api/Label/Print and returns the
        /// downloaded bytes of the first item's Url.
        /// </summary>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            List<string> list = new List<string> { package.TrackNumber };
            StringBuilder allDatas = new StringBuilder();
            allDatas.Append("[\"");
            // The list always holds one element, so the loop produces a single-element array such
            // as ["X"]. The same trim-and-close step as GetDatas follows.
            for (int i = 0; i < list.Count; i++)
            {
                using (IEnumerator<string> enumerator = list.Skip<string>(i).Take<string>(1).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        allDatas.Append(enumerator.Current + "\",\"");
                    }
                }
            }
            allDatas.Remove(allDatas.Length - 2, 2);
            allDatas.Append("]");
            CusIdAndToken idAndToken = new CusIdAndToken();
            string[] cusIdAndToken = idAndToken.CusIdToken;
            string toen = Convert.ToBase64String(Encoding.Default.GetBytes(cusIdAndToken[0] + "&" + cusIdAndToken[1]));
            string basicToken = "Basic " + toen;
            string[] strArray3 = new string[] { cusIdAndToken[0], basicToken };
            string url = null;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Headers.Add("version", "1.0");
                    wc.Headers.Add("Authorization", strArray3[1]);
                    wc.Headers.Add("Content-Type", " application/json;charset=UTF-8");
                    url = Encoding.UTF8.GetString(wc.UploadData(Helper.GetSubUri() + "api/Label/Print", "POST", Encoding.UTF8.GetBytes(allDatas.ToString())));
                }
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("401"))
                {
                    throw new Exception("验证码输入错误,请重新输入后再试！");
                }
                throw new Exception("服务链接失败，请检查网络是否正常或联系云途物流！");
            }
            if (!string.IsNullOrWhiteSpace(url))
            {
                JObject json = null;
                try
                {
                    json = JObject.Parse(url);
                }
                catch
                {
                    throw new Exception("服务器返回的格式不正确，请联系云途物流！");
                }
                // This endpoint's success check reads the "Code" field. On failure the exception
                // message is that code value rather than a description.
                if ((json["Code"].Value<string>() != "0000") || (json["Item"].Value<JArray>() == null))
                {
                    throw new Exception(json["Code"].Value<string>());
                }
                // Only the first item matters. It either returns its downloaded file, or throws
                // with the first OrderInfos Error when it has no Url.
                foreach (JToken item in json["Item"].Value<JArray>())
                {
                    JObject obj3 = (JObject) item;
                    string address = obj3["Url"].Value<string>();
                    if (!string.IsNullOrWhiteSpace(address))
                    {
                        using (WebClient wc = new WebClient())
                        {
                            return wc.DownloadData(address);
                        }
                    }
                    throw new Exception(obj3["OrderInfos"].Value<JArray>()[0]["Error"].Value<string>());
                }
            }
            // Reached when the response body is blank or the Item array is empty. The exception
            // carries no specific message.
            throw new Exception();
        }
    }
}
