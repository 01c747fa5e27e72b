/*
 * Talks to the GardeVia order service over SOAP, posting hand-built envelopes to one fixed service
 * address with a different SOAPAction header per operation. GetChannels sends GetProductService
 * and turns the nodes found at a fixed depth of the reply into channels. Sumbit builds a
 * ShipService envelope from the order, the account credentials and a GardeViaSubmitParameter
 * carrying the sender address and a type selection, then posts it and loads the reply as XML.
 * Query, Print and print-parameter creation throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics
{
    public class GardeViaLogisticsBLL : LogisticsBLL
    {
        #region LogisticsBLL Members


        public override LogisticsChannel[] GetChannels()
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    string compareString = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><GetProductService xmlns=\"http://tempuri.org/\"/></s:Body></s:Envelope>";
                    webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    webClient.Headers["SOAPAction"] = "http://tempuri.org/IOrderService/GetProductService";
                    // WebClient.UploadData without a method argument sends a POST.
                    string result = Encoding.UTF8.GetString(webClient.UploadData(ServerUrl, Encoding.UTF8.GetBytes(compareString)));
                    XmlDocument xmlDoc = new XmlDocument();
                    // A null XmlResolver keeps LoadXml from fetching external DTDs or entities
                    // referenced by the reply.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(result);
                    // Takes the first child node at each of five levels below the document. This
                    // assumes the reply begins directly with the envelope element. An XML
                    // declaration would shift the path, and an empty level yields a null node
                    // whose ChildNodes access throws NullReferenceException, which the catch below
                    // rewraps.
                    XmlNode xmlNode = xmlDoc.ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0];
                  var channels=new List<LogisticsChannel>();
                    foreach (XmlNode item in xmlNode.ChildNodes)
                  {
                      // Each node's inner text serves as both the channel's display name and its
                      // value.
                      channels.Add(new LogisticsChannel(item.InnerText, item.InnerText));
                  }
                  return channels.ToArray();
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, so the original exception type and stack trace are not
                // passed on.
                throw new Exception(e.Message);
            }
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            using (WebClient webClient = new WebClient())
            {


                webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                webClient.Headers["SOAPAction"] = "http://tempuri.org/IOrderService/ShipService";
                // The ShipService envelope from GetRequestString is posted with the same SOAP
                // content type as GetChannels.
                string result = Encoding.UTF8.GetString(webClient.UploadData(ServerUrl, Encoding.UTF8.GetBytes(this.GetRequestString(logisticsOrder))));
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // LoadXml throws XmlException when the reply is not well-formed, so a malformed
                // reply surfaces as an exception from Sumbit.
                xmlDoc.LoadXml(result);
                return null;
            }
        }

        private string GetRequestString(LogisticsOrder order)
        {
            // The cast throws InvalidCastException for another parameter type, so only a null
            // value reaches the check below.
            var parameters = (GardeViaSubmitParameter)order.SubmitParameters;
            if (parameters == null)
            {
                throw new Exception("必填参数为空");
            }

            // A sender address is required because the envelope fills the s-prefixed sender fields
            // from it.
            if (parameters.SenderAddress == null)
            {
                throw new Exception("寄件人信息为空");
            }
            decimal totalDeclareWeight = new decimal();
            System.Text.StringBuilder builder = new StringBuilder();

            builder.Append("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            builder.Append("<s:Body>");
            builder.Append("<ShipService xmlns=\"http://tempuri.org/\">");

            builder.Append(StringBuilderValue("UserName", Account.AccountName));
            builder.Append(StringBuilderValue("PassWord", Account.AccountPassword));
            builder.Append("<orderRequests xmlns:a=\"http://schemas.datacontract.org/2004/07/xml\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">");
            builder.Append("<a:OrderRequest>");
            builder.Append("<a:OrderDetails xmlns:b=\"http://schemas.datacontract.org/2004/07/GlobalMail.Model.parcel\">");
            // Each product adds one OrderDetail element and adds its declared weight to the total.
            // For example, weights 0.2 and 0.35 give an a:totalweight of 0.55.
            foreach (var product in order.ProductList)
            {
                totalDeclareWeight += product.DeclareWeight;
                builder.Append("<b:OrderDetail>");
                builder.Append(StringBuilderValue("b:CnName", product.TradeNameCn));
                builder.Append("<b:CustomcCode i:nil=\"true\" />");
                builder.Append(StringBuilderValue("b:EnName", product.TradeNameEn));
                builder.Append(StringBuilderValue("b:MaterialQuantity", product.Quantity.ToString()));
                // The reference joins SKU and properties with '|'. For example, "A1" with
                // properties "Red" gives "A1|Red", and with null properties it gives "A1|".
                builder.Append(StringBuilderValue("b:MaterialRefNo", product.SkuCode + "|" + product.SkuProperties));
                builder.Append(StringBuilderValue("b:Price", product.UnitPrice.ToString()));
                builder.Append("<b:ProducingArea  i:nil=\"true\" />");
                builder.Append(StringBuilderValue("b:Weight", product.DeclareWeight.ToString()));
                builder.Append("</b:OrderDetail>");
            }

            builder.Append("</a:OrderDetails>");
            builder.Append("<a:cmemo   i:nil=\"true\" />");
            // SelectCtypes must be set, because its Value is read for both ctype and electrle.
            builder.Append(StringBuilderValue("a:ctype", parameters.SelectCtypes.Value));
            builder.Append(StringBuilderValue("a:electrle", parameters.SelectCtypes.Value));
            // The origin country is fixed to "CHINA", and pquantity and ptvalu are fixed to "0".
            builder.Append(StringBuilderValue("a:occode", "CHINA"));
            builder.Append("<a:pcurrencycode i:nil=\"true\" />");
            builder.Append(StringBuilderValue("a:pquantity", "0"));
            builder.Append(StringBuilderValue("a:ptvalu", "0"));
            builder.Append(StringBuilderValue("a:raddr1", order.Street1));
            builder.Append(StringBuilderValue("a:raddr2", order.Street2));
            builder.Append("<a:raddr3  i:nil=\"true\" />");
            builder.Append(StringBuilderValue("a:rccode", order.Country));
            builder.Append(StringBuilderValue("a:rcity", order.City));
            //收件人备注
            builder.Append("<a:rcontent i:nil=\"true\" />");
            //收件人姓名
            builder.Append(StringBuilderValue("a:rname", order.Name));
            // Tel and Mobile are joined by " / ", so the element is non-empty even when both are
            // blank.
            builder.Append(StringBuilderValue("a:rphone", string.Format(order.Tel + " / " + order.Mobile)));
            builder.Append(StringBuilderValue("a:rpostcode", order.Postcode));
            //收件人州\省
            builder.Append(StringBuilderValue("a:rprovince", order.Province));
            builder.Append(StringBuilderValue("a:rreference", order.Number));
            // Only the sender's street goes into saddr1, and the other two sender address lines
            // are sent as nil.
            builder.Append(StringBuilderValue("a:saddr1", parameters.SenderAddress.Street));
            builder.Append("<a:saddr2 i:nil=\"true\" />");
            builder.Append("<a:saddr3  i:nil=\"true\" />");
            builder.Append(StringBuilderValue("a:sccode", parameters.SenderAddress.Country));
            builder.Append(StringBuilderValue("a:scity", parameters.SenderAddress.City));
            // The chosen logistics way, matching a value returned by GetChannels, is sent as the
            // service code.
            builder.Append(StringBuilderValue("a:servercode", order.LogisticsWay));
            builder.Append(StringBuilderValue("a:sname", parameters.SenderAddress.Name));
            builder.Append(StringBuilderValue("a:sphone", string.Format(parameters.SenderAddress.Tel + " / " + parameters.SenderAddress.Mobile)));
            builder.Append(StringBuilderValue("a:spostcode", parameters.SenderAddress.Postcode));
            builder.Append(StringBuilderValue("a:sprovince", parameters.SenderAddress.Province));
            builder.Append(StringBuilderValue("a:totalweight", totalDeclareWeight.ToString()));


            builder.Append("</a:OrderRequest></orderRequests></ShipService></s:Body></s:Envelope>");
            return builder.ToString();
        }

        private string StringBuilderValue(string name, string content)
        {
            // Blank values become a self-closing element such as <a:rname/>. Other values go
            // through SecurityElement.Escape, so "A & B" is written as A &amp; B.
            return string.IsNullOrWhiteSpace(content) ? string.Format("<{0}/>", name) : string.Format("<{0}>{1}</{0}>", name, System.Security.SecurityElement.Escape(content));
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            throw new NotSupportedException();
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException();
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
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
            throw new NotSupportedException();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new GardeViaSubmitParameter();
        }

        /// <summary>
        /// A fixed address, including its wsdl query string, used for every SOAP post in this
        /// class.
        /// </summary>
        private readonly string ServerUrl = "http://wcf.gardevia.com/OrderService.svc?wsdl";


        #endregion


        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<GardeViaSubmitParameter>(jsonStr);
        }
    }
}
