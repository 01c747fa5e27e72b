/*
 * Connects the logistics layer to the Chukou1 carrier in two ways. Form-encoded POSTs go to a v3
 * REST interface for channels, locations and label PDFs, and hand-built SOAP envelopes go to a
 * v2.1 web service for submitting and looking up parcels. Every request sends Account.AccountName
 * as the token and Account.AccountPassword as the user key. Sumbit returns the OrderSign as the
 * tracking number and stores the ItemSign in PostAccountId. Query and Print later read that
 * ItemSign back from each condition's Other1 to find the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics
{
    public class ChuKou1LogisticsBLL : LogisticsBLL
    {
        #region LogisticsBLL Members

        /// <summary>
        /// These are the demo-host addresses used by default. The constructor replaces all three
        /// with live-host addresses when not in sandbox mode.
        /// </summary>
        string GetChannelUri = "http://demo.chukou1.cn/v3/direct-express/misc/list-all-service";
        string GetLocationUri = "http://demo.chukou1.cn/v3/system/geography/list-location";
        string GerPrintLableUri = "http://demo.chukou1.cn/v3/direct-express/package/print-label";

        public ChuKou1LogisticsBLL()
        {
            // The sandbox check runs once per instance, so each instance keeps the host chosen at
            // construction.
            if (!LogisticsHelper.IsSandBox())
            {
                GetChannelUri = "http://api.chukou1.cn/v3/direct-express/misc/list-all-service";
                GetLocationUri = "http://api.chukou1.cn/v3/system/geography/list-location";
                GerPrintLableUri = "http://api.chukou1.cn/v3/direct-express/package/print-label";
            }
        }

        /// <summary>
        /// No sender address is collected, and GetSubmitString never writes sender data.
        /// </summary>
        public override bool HasSender
        {
            get{return false;}
        }

        public override LogisticsChannel[] GetChannels()
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                // The token and user key form the whole form body, with no other fields.
                var str = "token=" + Account.AccountName + "&user_key=" + Account.AccountPassword;
                var result = webClient.UploadData(GetChannelUri, "POST", Encoding.UTF8.GetBytes(str));
                var jObj = JObject.Parse(Encoding.UTF8.GetString(result));

                // A meta.code of exactly "200" yields one channel per body entry, with name as
                // display text and symbol_code as value. Any other code throws UnlicensedException
                // carrying meta.description.
                if (string.Compare(jObj["meta"].Value<JObject>()["code"].Value<string>(), "200") == 0)
                {
                    var jArray = jObj["body"].Value<JArray>();
                    var channels = new List<LogisticsChannel>();
                    foreach (JObject obj in jArray)
                    {
                        channels.Add(new LogisticsChannel(obj["name"].Value<string>(), obj["symbol_code"].Value<string>()));
                    }
                    return channels.ToArray();
                }
                else
                {
                    throw new UnlicensedException(jObj["meta"].Value<JObject>()["description"].Value<string>());
                }
            }
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            using (WebClient webClient = new WebClient())
            {
                var methodName = "ExpressAddOrderNew";
                var uri = "http://demo.chukou1.cn/client/ws/v2.1/ck1.asmx";
                webClient.Headers.Add("Content-Type", "text/xml; charset=utf-8");
                webClient.Headers["SOAPAction"] = "http://www.chukou1.com/ExpressAddOrderNew";
                // The order fragment from GetSubmitString is wrapped in an ExpressAddOrderNew
                // envelope before posting.
                var str = this.InsertHeadAndEndString(methodName, this.GetSubmitString(logisticsOrder));
                var result = webClient.UploadData(uri, "POST", Encoding.UTF8.GetBytes(str));
                // GetTrackNumber already throws when Ack is not Success, so an empty result here
                // can only mean a Success reply with no OrderSign text.
                var trackNumber = this.GetTrackNumber(Encoding.UTF8.GetString(result),out var other1);
                if (!string.IsNullOrWhiteSpace(trackNumber))
                {
                    // Order Number must parse as a 64-bit integer, or Convert.ToInt64 throws. The
                    // ItemSign goes into PostAccountId so Query and Print can address the package
                    // later.
                    return new LogisticsSubmitReslut(trackNumber, logisticsOrder.LogisticsWay, logisticsOrder.Company, this.Account.SeqId, Convert.ToInt64(logisticsOrder.Number), LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark) { PostAccountId = other1 };
                }
                else
                {
                    throw new Exception("提交出现错误");
                }
            }
        }

        private string GetSubmitString(LogisticsOrder logisticsOrder)
        {
            var customs = string.Empty;
            var weight = new decimal(0);
            // The cast throws InvalidCastException if SubmitParameters is another parameter type,
            // so only a null value reaches the check below.
            var chukoSubmitParameter = (Chukou1SubmitParameter)logisticsOrder.SubmitParameters;
            if (chukoSubmitParameter == null)
            {
                throw new Exception("相关参数为空");
            }
            var str = new StringBuilder();
            // A name without ':' gets a fixed suffix appended to form the token. A name that
            // already contains ':' is sent as the full token.
            if(!Account.AccountName.Contains(":")){
                str.Append(StringBuilderFormat("Token", Account.AccountName + ":YOUR_CHUKOU1_APP_TOKEN"));
            }else{
                str.Append(StringBuilderFormat("Token", Account.AccountName));   
            }
            
            str.Append(StringBuilderFormat("UserKey", Account.AccountPassword));
            str.Append("<OrderDetail>");
            str.Append(StringBuilderFormat("ExpressType", "UNKNOWN"));
            // A null SelectLocation, or the blank default entry from GetLocations, produces an
            // empty Location element.
            str.Append(StringBuilderFormat("Location", chukoSubmitParameter.SelectLocation?.Value));
            str.Append(StringBuilderFormat("IsTracking", "true"));
            str.Append(StringBuilderFormat("PickupType", "0"));
            str.Append("<PackageList>");
            str.Append("<ExpressPackage>");
            str.Append("<ShipToAddress>");
            //收件人
            str.Append(StringBuilderFormat("Contact", logisticsOrder.Name));
            //收件人地址
            str.Append(StringBuilderFormat("Street1", logisticsOrder.Street1 + " , " + logisticsOrder.Street2));
            //收件人城市
            str.Append(StringBuilderFormat("City", logisticsOrder.City));
            //收件人省
            str.Append(StringBuilderFormat("Province", logisticsOrder.Province));
            //收件人国家
            str.Append(StringBuilderFormat("Country", logisticsOrder.Country));
            str.Append(StringBuilderFormat("PostCode", logisticsOrder.Postcode));
            // Tel and Mobile are always joined with " , ". Because that separator is not
            // whitespace, the element is never written in its empty form, even when both numbers
            // are blank.
            str.Append(StringBuilderFormat("Phone", logisticsOrder.Tel + " , " + logisticsOrder.Mobile));
            str.Append(StringBuilderFormat("Email", logisticsOrder.Email));
            str.Append("</ShipToAddress>");
            str.Append("<Packing>");
            // Packing dimensions are fixed at 1 x 1 x 1 and are not taken from the order.
            str.Append(StringBuilderFormat("Length", "1"));
            str.Append(StringBuilderFormat("Width", "1"));
            str.Append(StringBuilderFormat("Height", "1"));
            str.Append("</Packing>");
            str.Append("<ProductList>");
            // Each product adds one ExpressProduct element, appends a "SKU | Chinese name *
            // quantity/" segment to the customs summary, and adds its declared weight to the
            // package total.
            foreach (var product in logisticsOrder.ProductList)
            {
                customs += product.SkuCode + " | " + product.TradeNameCn + " * " + product.Quantity.ToString() + "/";
                weight=weight + product.DeclareWeight;
                str.Append("<ExpressProduct>");
                str.Append(StringBuilderFormat("SKU", product.SkuCode));
                str.Append(StringBuilderFormat("StorageNo", string.Empty));
                str.Append(StringBuilderFormat("DeclareValue", product.DeclareValue.ToString()));
                // The per-product weight is scaled by 1000, while the package Weight below is the
                // unscaled sum. For example, products weighing 0.25 and 0.5 are sent as 250.00 and
                // 500.0, with a package Weight of 0.75.
                str.Append(StringBuilderFormat("Weight", (product.DeclareWeight * 1000).ToString()));
                str.Append(StringBuilderFormat("Quantity", product.Quantity.ToString()));
                str.Append(StringBuilderFormat("CustomsTitleCN", product.TradeNameCn));
                str.Append(StringBuilderFormat("CustomsTitleEN", product.TradeNameEn));
                str.Append("</ExpressProduct>");
            }
            // Drops the trailing '/' after the last segment. For example, "A1 | Cup * 2/B2 | Plate
            // * 1/" becomes "A1 | Cup * 2/B2 | Plate * 1". With no products the summary stays
            // empty and Custom is written as an empty element.
            if (!string.IsNullOrWhiteSpace(customs))
            {
                customs = customs.Substring(0, customs.Length - 1);
            }
            str.Append("</ProductList>");
            str.Append(StringBuilderFormat("Weight", weight.ToString()));
            // The order Number is sent as both ClientPackageId and RefNo, with CheckRepeatRefNo
            // set to true.
            str.Append(StringBuilderFormat("ClientPackageId", logisticsOrder.Number));
            str.Append(StringBuilderFormat("Status", "Initial"));
            str.Append(StringBuilderFormat("TrackCode", logisticsOrder.TrackingNumber));
            str.Append(StringBuilderFormat("Remark", logisticsOrder.Remark));
            str.Append(StringBuilderFormat("SendedStatus", "Initial"));
            str.Append(StringBuilderFormat("RefNo", logisticsOrder.Number));
            str.Append(StringBuilderFormat("CheckRepeatRefNo", "true"));
            str.Append(StringBuilderFormat("Custom", customs));
            str.Append("</ExpressPackage>");
            str.Append("</PackageList>");
            // The xsi prefix used here is declared on the s:Body element that
            // InsertHeadAndEndString writes, so this fragment is only well-formed inside that
            // envelope.
            str.Append("<IsGzShare xsi:nil=\"true\"/>");
            str.Append("</OrderDetail>");
            str.Append(StringBuilderFormat("Submit", "true"));
            // The chosen channel travels in ExpressTypeNew, while ExpressType inside OrderDetail
            // is fixed to "UNKNOWN".
            str.Append(StringBuilderFormat("ExpressTypeNew", logisticsOrder.LogisticsWay));
            return str.ToString();
        }

        private string HttpUtilityHtmlEncode(string source)
        {
            return HttpUtility.HtmlEncode(source);
        }

        /// <summary>
        /// Nests the content as Envelope, then Body, then a method element in the Chukou1
        /// namespace, then request. For example, "ExpressGetPackage" yields &lt;ExpressGetPackage
        /// xmlns=...&gt;&lt;request&gt;content&lt;/request&gt;&lt;/ExpressGetPackage&gt; inside the
        /// body.
        /// </summary>
        private string InsertHeadAndEndString(string methodName, string content)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb.AppendFormat("<s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            sb.AppendFormat("<{0} xmlns=\"http://www.chukou1.com/\">",methodName);
            sb.Append("<request>");
            sb.Append(content);
            sb.Append("</request>");
            sb.AppendFormat("</{0}>",methodName);
            sb.AppendFormat("</s:Body></s:Envelope>");
            return sb.ToString();
        }

        /// <summary>
        /// Null, empty or whitespace values become a self-closing element such as &lt;Email/&gt;.
        /// Other values are HTML-encoded, so "A &amp; B" is written as &lt;Contact&gt;A &amp;amp;
        /// B&lt;/Contact&gt;.
        /// </summary>
        private string StringBuilderFormat(string propertyName, string propretyValue)
        {
            return string.IsNullOrWhiteSpace(propretyValue) ? string.Format("<{0}/>", propertyName) : string.Format("<{0}>{1}</{0}>", propertyName, HttpUtilityHtmlEncode(propretyValue));
        }

        /// <summary>
        /// Reads the first Ack text. If it is "Success" in any letter case, the method sets other1
        /// to the first ItemSign text and returns the first OrderSign text. Any other Ack,
        /// including a missing one, throws with the first Message text, which is an empty message
        /// when the reply has no Message element.
        /// </summary>
        private string GetTrackNumber(string content,out string other1)
        {
          var reg = new Regex("<Ack>([^<]+)<", RegexOptions.IgnoreCase);
            other1 = string.Empty;
            var str = string.Empty;
            // A failed match yields an empty group value, so a reply without Ack leaves str empty
            // and takes the error branch.
            try{    str= reg.Match(content).Groups[1].Value;}
            catch{}
          if(string.Compare(str,"Success",true)==0){
             reg = new Regex("<ItemSign>([^<]+)</ItemSign>", RegexOptions.IgnoreCase);
              other1=reg.Match(content).Groups[1].Value;
              reg = new Regex("<OrderSign>([^<]+)<", RegexOptions.IgnoreCase);
              return reg.Match(content).Groups[1].Value;
          }else{
               reg = new Regex("<Message>([^<]+)<", RegexOptions.IgnoreCase);
                throw new Exception(reg.Match(content).Groups[1].Value);
          }
        }

        /// <summary>
        /// Looks up the package by the ItemSign held in condition.Other1. The result carries only
        /// the tracking number and PostAccountId, with other fields blank, None or zero.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            using (WebClient webClient = new WebClient())
            {
                var url = "http://demo.chukou1.cn/client/ws/v2.1/ck1.asmx";
                webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                webClient.Headers["SOAPAction"] = "http://www.chukou1.com/ExpressGetPackage";
                var str = new StringBuilder();
                // Unlike GetSubmitString, this always appends the fixed token suffix, even when
                // AccountName already contains ':'.
                str.Append(StringBuilderFormat("Token", Account.AccountName + ":YOUR_CHUKOU1_APP_TOKEN"));
                str.Append(StringBuilderFormat("UserKey", Account.AccountPassword));
                str.Append(StringBuilderFormat("ItemSign", condition.Other1));
                var result=webClient.UploadData(url, "POST", Encoding.UTF8.GetBytes(this.InsertHeadAndEndString("ExpressGetPackage", str.ToString())));
                // The ".*?" lets the opening TrackCode tag carry attributes. An empty or
                // self-closing TrackCode does not match, because [^<]+ needs at least one
                // character, so the method throws until the service has a code.
                var reg = new Regex("<TrackCode.*?>([^<]+)<", RegexOptions.IgnoreCase);
                if (reg.IsMatch(Encoding.UTF8.GetString(result)))
                {
                    return new LogisticsSubmitReslut(reg.Match(Encoding.UTF8.GetString(result)).Groups[1].Value, "", LogisticsCompany.None, 0, 0, "", "","") { PostAccountId =condition.Other1 };
                }
                else
                {
                    throw new Exception("获取失败,稍后获取");
                }
            }
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            var printPara = printParameters as Chukou1PrintParameter;
            if (printPara == null)
            {
                throw new ArgumentNullException("打印参数为null");
            }
            var strBuild = new StringBuilder();
            strBuild.Append("token=" + Account.AccountName + ":YOUR_CHUKOU1_APP_TOKEN&user_key=" + Account.AccountPassword);
            // Each condition adds a repeated package_sn field carrying its Other1, so one request
            // can cover several packages.
            foreach (var condition in conditions.Select(p => p.Other1).ToList())
            {
                strBuild.Append("&package_sn=" + condition);
            }
            strBuild.Append("&format="+printPara.SelectPrintPaperType.Value);
            strBuild.Append("&content=" + printPara.SelectPrintContoms.Value);
            // Print options are appended as a '|'-separated list, one entry per flag set on the
            // print parameters.
            strBuild.Append("&custom_print_options=");
            if (printPara.IsRefNo)
            {
                strBuild.Append( "RefNo|");
            }
            if (printPara.IsSku)
            {
                strBuild.Append( "Sku|");
            }
            if (printPara.IsCustomsTitleEn)
            {
                strBuild.Append( "CustomsTitleEn|");
            }
            if (printPara.IsCustomsTitleCn)
            {
                strBuild.Append( "CustomsTitleCn|");
            }
            if (printPara.IsCustom)
            {
                strBuild.Append( "Custom|");
            }
            if (printPara.IsRemark)
            {
                strBuild.Append( "Remark|");
            }
            var lastStr = strBuild.ToString();
            // Only one trailing '|' is removed. For example, with IsSku and IsRemark set the
            // options become "Sku|Remark". With no flags set the body ends in
            // "custom_print_options=", and nothing is trimmed.
            if (lastStr.Substring(lastStr.Length-1,1) == "|")
            {
                lastStr = lastStr.Substring(0,lastStr.Length - 1);
            }

            using (WebClient webClient = new WebClient())
            {
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                var result = new byte[] { };
                // Every failure in this block is replaced by the same network-error message,
                // including the service's own "code:description" exception for a non-PDF reply.
                try
                {
                    result = webClient.UploadData(GerPrintLableUri, "POST", Encoding.UTF8.GetBytes(lastStr));
                    var str = Encoding.UTF8.GetString(result, 0, result.Length);
                    // A reply containing the text "PDF" anywhere is treated as the label file.
                    // Anything else is parsed as a JSON error body.
                    if (!str.Contains("PDF"))
                    {
                        var obj = JObject.Parse(str);
                        throw new Exception(obj["meta"].Value<JObject>()["code"].Value<string>() + ":" + obj["meta"].Value<JObject>()["description"].Value<string>());
                    }
                }
                catch
                {
                    throw new Exception("无法访问远程服务器，请检查网络是否正常！");
                }

                // The raw reply bytes are saved as the PDF only after the user picks a file.
                var savePdfDialog = new SaveFileDialog();
                savePdfDialog.DefaultExt = "*.pdf";
                savePdfDialog.Filter = "txt files(*.pdf)|*.pdf";
                savePdfDialog.RestoreDirectory = true;
                // The default file name is the current local time as year, month, day, hour,
                // minute and second digits.
                savePdfDialog.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");
                // ShowDialog returns a nullable bool, so only an explicit true saves and opens the
                // file. Cancelling falls through to return false.
                if (savePdfDialog.ShowDialog() == true)
                {
                    using (FileStream fs = new System.IO.FileStream(savePdfDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        fs.Write(result, 0, result.Length);
                    }
                    LogisticsClientHelper.OpenFile(savePdfDialog.FileName);
                    return true;
                }
            }
            return false;
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            // Only a name and a password are collected, and they serve as the token and user key
            // in every request.
            get { return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password; }
        }

        /// <summary>
        /// Throws on a null account or a blank name or password, and otherwise returns true, so it
        /// never returns false.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account == null)
            {
                throw new Exception("账号名称和密码为空");
            }
            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                throw new Exception("账号名称为空");
            }
            if (string.IsNullOrWhiteSpace(account.AccountPassword))
            {
                throw new Exception("密码为空");
            }
            return true;
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new Chukou1PrintParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new Chukou1SubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<Chukou1SubmitParameter>(jsonStr);
        }

        /// <summary>
        /// The list always starts with a default entry whose code is empty. Service locations are
        /// appended only when meta.code is "200", so a rejected call still returns that single
        /// default entry instead of throwing.
        /// </summary>
        public List<ChukouLocation> GetLocations()
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                var str = "token=" + Account.AccountName + "&user_key=" + Account.AccountPassword;
                var result = webClient.UploadData(GetLocationUri, "POST", Encoding.UTF8.GetBytes(str));
                var jObj = JObject.Parse(Encoding.UTF8.GetString(result));
                var list = new List<ChukouLocation>();
                list.Add(new ChukouLocation("默认", ""));
                if (string.Compare(jObj["meta"].Value<JObject>()["code"].Value<string>(), "200") == 0)
                {
                    foreach (JObject jObject in jObj["body"].Value<JArray>())
                    {
                        list.Add(new ChukouLocation(jObject.Value<string>("name"), jObject.Value<string>("code")));
                    }
                }
                return list;
            }
        }
        #endregion
    }
}
