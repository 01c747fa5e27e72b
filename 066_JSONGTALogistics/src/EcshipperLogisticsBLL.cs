/*
 * Talks to a shipping web service that exchanges XML over HTTP, with each endpoint resolved once
 * through LogisticsServer.GetUri when the object is built. GetChannels downloads the list of ship
 * ways. Sumbit posts the order XML and then asks for a tracking number, deleting the order again
 * if that request fails. Print posts a print request and saves the returned PDF through a save
 * dialog. The requests share the current Account: submit sends the account name as APIToken, while
 * print sends the password.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Derives from LogisticsBLL directly; the account it needs is a name and a password, as
    /// ClientAccountFields declares and VeyifyAccount enforces.
    /// </summary>
    public class EcshipperLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// 获取所有发货类型
        /// </summary>
        readonly string getallshipway = LogisticsServer.GetUri("http://61.145.202.114/webservices/userapi/getallshipway");
        /// <summary>
        /// 新增或是修改一个订单
        /// </summary>
        readonly string addorupdateorder = LogisticsServer.GetUri("http://61.145.202.114/webservices/userapi/addorupdateorder");
        /// <summary>
        /// 申请追踪号接口
        /// </summary>
        readonly string applytracking = LogisticsServer.GetUri("http://61.145.202.114/webservices/userapi/applytracking");
        /// <summary>
        /// 删除订单
        /// </summary>
        readonly string deleteorder = LogisticsServer.GetUri("http://61.145.202.114/webservices/userapi/deleteorder");
        /// <summary>
        /// 打印订单
        /// </summary>
        readonly string printorder = LogisticsServer.GetUri("http://61.145.202.114/webservices/userapi/printorder");

        /// <summary>
        /// 不需要指定发货地址
        /// </summary>
        public override bool HasSender { get { return false; } }
        #region 获取发货方式
        /// <summary>
        /// 获取发货方式
        /// </summary>
        /// <returns></returns>
        public override LogisticsChannel[] GetChannels()
        {
            // Any failure inside, whether from the network, malformed XML, a missing ShipWays node
            // or a short child list, is replaced by NotFoundServiceException and the original
            // error is dropped.
            try
            {
                using (WebClient http = new WebClient())
                {
                    // The body is decoded as UTF-8 whatever charset the server declares; despite
                    // the variable name it is parsed as XML.
                    string json = Encoding.UTF8.GetString(http.DownloadData(getallshipway));
                    var xml = new XmlDocument();
                    xml.LoadXml(json);
                    //获取ShipWays节点
                    var nodelist = xml.SelectSingleNode("ShipWays").ChildNodes;

                    var channelist = new List<LogisticsChannel>();

                    foreach (XmlNode node in nodelist)
                    {
                        // The second child's text is passed as the first constructor argument and
                        // the first child's as the second; an element with fewer than two children
                        // throws and ends in NotFoundServiceException.
                        var channel = new LogisticsChannel(node.ChildNodes[1].InnerText, node.ChildNodes[0].InnerText);
                        channelist.Add(channel);
                    }
                    return channelist.ToArray();


                }
            }
            catch
            {
                throw new NotFoundServiceException();
            }
        }
        #endregion 获取发货方式
        #region 提交订单
        /// <summary>
        /// 提交物流订单
        /// </summary>
        /// <param name="logisticsOrder">订单信息</param>
        /// <returns>提交订单返回值LogisticsSubmitReslut</returns>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            // A single WebClient sends the submit, tracking and delete requests, so the headers
            // set below are set only once, before the first request.
            using (WebClient http = new WebClient())
            {
                string errormessage = string.Empty;
                http.Headers["version"] = "1.0";
                // The submit call authenticates with the account name as token, while Print uses
                // the password.
                http.Headers["APIToken"] = Account.AccountName;
                http.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                string postdata = GetPostData(logisticsOrder);
                // The counter rises before each attempt and a failure is retried until it exceeds
                // 3: attempts 1 to 3 loop again, and a failed fourth attempt throws. Every
                // exception type is retried this way.
                int AllowedRetryCount = 0;
                byte[] responseByte;
                string responseData;
                while (true)
                {
                    try
                    {
                        //提交
                        AllowedRetryCount++;
                        responseByte = http.UploadData(addorupdateorder, "POST", Encoding.UTF8.GetBytes(postdata));
                        responseData = Encoding.UTF8.GetString(responseByte);
                        // Leaving the loop only through this break guarantees responseData holds
                        // the body of a successful POST.
                        break;
                    }
                    catch
                    {
                        if (AllowedRetryCount > 3)
                        {
                            throw new Exception("无法访问远程服务器，请检查网络是否正常！");
                        }
                    }
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(responseData);
                // Only a Status text exactly equal to success continues, compared
                // case-sensitively; any other value takes the error branch.
                if (string.Compare(xmlDocument.GetElementInnerText("Status"), "success") == 0)
                {
                    //上传运单号
                    string upTrackingStr = GetPostTrackingData(logisticsOrder.Number, true);
                    // Unlike the order POST, the tracking request is not retried, so a network
                    // error here propagates at once and skips the cleanup delete.
                    byte[] responseTrackingByte = http.UploadData(applytracking, "POST", Encoding.UTF8.GetBytes(upTrackingStr));
                    string responseTrackingData = Encoding.UTF8.GetString(responseTrackingByte);
                    XmlDocument tracking = new XmlDocument();
                    tracking.LoadXml(responseTrackingData);
                    if (string.Compare(tracking.GetElementInnerText("Status"), "success") == 0)
                    {
                        // The tracking number is the only service data returned; the second field
                        // is empty and the company is None.
                        return new LogisticsSubmitReslut(tracking.GetElementInnerText("TrackingNo"), "", LogisticsCompany.None);
                    }
                    else
                    {
                        // Builds a message of the form bracketed ErrorCode followed by ErrorMsg.
                        errormessage = "【" + tracking.GetElementInnerText("ErrorCode") + "】：" + tracking.GetElementInnerText("ErrorMsg");
                        if (string.IsNullOrWhiteSpace(errormessage))
                        {
                            errormessage = tracking.GetElementInnerText("error");
                        }
                        // Passing false builds the same XML without EubPrintProductFormat, which
                        // is posted as the delete request.
                        string deleteStr = GetPostTrackingData(logisticsOrder.Number, false);
                        //请求获取运单号失败后，删除订单
                        byte[] deleteB = http.UploadData(deleteorder, "POST", Encoding.UTF8.GetBytes(deleteStr));
                        // The delete response is read but never inspected; the tracking error is
                        // thrown whether or not the delete worked, and a failing delete POST
                        // throws its own exception in its place.
                        string deleteXml = Encoding.UTF8.GetString(deleteB);
                        throw new Exception(errormessage);
                    }
                }
                else
                {
                    // The capitalised Error element is read first and the lowercase error element
                    // only if that text is empty or whitespace.
                    errormessage = xmlDocument.GetElementInnerText("Error");
                    if (string.IsNullOrWhiteSpace(errormessage))
                    {
                        errormessage = xmlDocument.GetElementInnerText("error");
                    }
                    throw new Exception(errormessage);
                }
            }
        }
        #endregion 提交订单

        #region 组织PostData,获取SubmitOrder的XML
        /// <summary>
        /// 组织PostData,获取SubmitOrder的XML
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private string GetPostData(LogisticsOrder order)
        {
            // A direct cast, so a parameter object of another type throws InvalidCastException,
            // while a null one passes the cast and is caught by the check below.
            var SelectSubmitParameters = (EcshipperSubmitParameter)order.SubmitParameters;
            if (null == SelectSubmitParameters)
            {
                throw new Exception("必要信息为空");
            }
            // The XML is written to memory with indentation and as UTF-8 without a byte-order
            // mark, so the string decoded at the end starts with no BOM character.
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);//无BOM编码
            xmlWriterSettings.Indent = true;
            using (XmlWriter xmlTextWriter = XmlWriter.Create(ms, xmlWriterSettings))
            {
                xmlTextWriter.WriteStartElement("Orders");
                xmlTextWriter.WriteStartElement("Order");
                // The seller account name is a fixed value, not taken from the order.
                xmlTextWriter.WriteElementString("SellerAccountName", "demoseller");//卖家的平台帐号，可以随意填写
                xmlTextWriter.WriteElementString("OrderId", order.Number);
                xmlTextWriter.WriteElementString("ReceiverName", order.Name);
                xmlTextWriter.WriteElementString("AddressLine1", order.Street1);
                xmlTextWriter.WriteElementString("AddressLine2", order.Street2);//非必填，收货地址2.9.16修改非必填
                xmlTextWriter.WriteElementString("Country", order.Country);
                xmlTextWriter.WriteElementString("State", order.Province);
                xmlTextWriter.WriteElementString("City", order.City);
                xmlTextWriter.WriteElementString("PostCode", order.Postcode);
                // Both numbers go into one field, e.g. Tel 123 and Mobile 456 give 123 ,456, and
                // two empty values give just the space and comma.
                xmlTextWriter.WriteElementString("PhoneNumber", order.Tel + " ," + order.Mobile);
                xmlTextWriter.WriteElementString("Email", order.Email);
                xmlTextWriter.WriteElementString("ShipWayCode", order.LogisticsWay);
                //新增追踪号字段，非必填
                xmlTextWriter.WriteElementString("TrackingNo", order.TrackingNumber);
                //订单的货物集合标签,标题内容不能为空、
                xmlTextWriter.WriteStartElement("OrderItems");
                #region 遍历每种订单商品
                // ProductList is walked twice, once here for OrderItems and again for
                // OrderCustoms, so both lists come out in the same order; a null list throws.
                foreach (var item in order.ProductList)
                {
                    xmlTextWriter.WriteStartElement("OrderItem");
                    xmlTextWriter.WriteElementString("Quantity", item.Quantity.ToString());
                    xmlTextWriter.WriteElementString("Sku", item.SkuCode);
                    xmlTextWriter.WriteElementString("Title", item.Subject);
                    xmlTextWriter.WriteEndElement();//闭合OrderItem标签
                }
                #endregion
                xmlTextWriter.WriteEndElement();//闭合OrderItems标签
                xmlTextWriter.WriteStartElement("OrderCustoms");
                // Currency and customs type are written as the ToString text of the selected
                // values; CreateSubmitParameters defaults them to the USD and Gift values.
                xmlTextWriter.WriteElementString("Currency", SelectSubmitParameters.SelectCurrentcys.ToString());
                xmlTextWriter.WriteElementString("CustomsType", SelectSubmitParameters.SelectCustomsTypes.ToString());
                #region  循环每种商品的申报数据
                foreach (var item in order.ProductList)//OrderCustom标签必须紧跟OrderCustoms标签
                {
                    xmlTextWriter.WriteStartElement("OrderCustom");
                    xmlTextWriter.WriteElementString("Quantity", item.Quantity.ToString());
                    xmlTextWriter.WriteElementString("DescriptionEn", item.TradeNameEn);
                    xmlTextWriter.WriteElementString("DescriptionCn", item.TradeNameCn);
                    // Weight and value use the current culture's number format, so the decimal
                    // separator follows the machine's settings.
                    xmlTextWriter.WriteElementString("Weight", item.DeclareWeight.ToString());
                    xmlTextWriter.WriteElementString("Value", item.DeclareValue.ToString());
                    xmlTextWriter.WriteEndElement();//闭合每条OrderCustom标签
                }
                #endregion
                xmlTextWriter.WriteEndElement();//闭合OrderCustoms标签
                xmlTextWriter.WriteEndElement();//闭合Order标签
                xmlTextWriter.WriteEndElement();//闭合Orders标签
            }
            // The bytes are read only after the using block has disposed the writer, which flushes
            // the closing tags into the stream first.
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        /// <summary>
        /// 组织PostTrackingData,获取申请追踪号的XML
        /// </summary>
        /// <param name="orderId">要申请运单号的物流订单的订单号</param>
        /// <param name="isTrackingData">是否生成申请追踪号的xml</param>
        /// <returns></returns>
        private string GetPostTrackingData(string orderId, bool isTrackingData)
        {
            // Builds either the tracking request or the delete request: both hold just Orders,
            // Order and OrderId, and the tracking form adds an empty EubPrintProductFormat
            // element.
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);//无BOM编码
            xmlWriterSettings.Indent = true;
            using (XmlWriter xmlTextWriter = XmlWriter.Create(ms, xmlWriterSettings))
            {
                xmlTextWriter.WriteStartElement("Orders");
                xmlTextWriter.WriteStartElement("Order");
                xmlTextWriter.WriteElementString("OrderId", orderId);
                if (isTrackingData)
                {
                    xmlTextWriter.WriteElementString("EubPrintProductFormat", "");
                }
                xmlTextWriter.WriteEndElement();//闭合Order标签
                xmlTextWriter.WriteEndElement();//闭合Orders标签
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        #endregion 组织PostData,获取SubmitOrder的XML

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            // Always throws; this carrier offers no query.
            throw new NotImplementedException();
        }

        #region 打印订单
        /// <summary>
        /// 打印订单
        /// </summary>
        /// <param name="printParameters">打印参数</param>
        /// <param name="conditions">要打印的订单集合</param>
        /// <returns></returns>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // Both a null argument and a parameter object of another type become null here and
            // throw.
            EcshipperPrintParameter SelectPrintParameters = printParameters as EcshipperPrintParameter;
            if (null == SelectPrintParameters)
            {
                throw new Exception("必填参数为空");
            }
            using (var http = new WebClient())
            {
                http.Headers["version"] = "1.0";
                // The print call authenticates with the account password as token, unlike Sumbit,
                // which sends the account name.
                http.Headers["APIToken"] = Account.AccountPassword;

                // Printing is keyed by each condition's order Number, not its tracking number; a
                // null conditions array makes Select throw.
                string postdata = GetPostData(SelectPrintParameters, conditions.Select(p => p.Number).ToList());
                // Sent once with no retry, unlike the order submission.
                var responseB = http.UploadData(printorder, "POST", Encoding.UTF8.GetBytes(postdata));

                // Any Content-Type without text/xml is taken as the PDF label file; an XML body is
                // taken to be an error report.
                if (http.ResponseHeaders[HttpResponseHeader.ContentType].IndexOf("text/xml") < 0)
                {
                    // The WPF dialog's ShowDialog returns a nullable bool, so comparing with true
                    // treats both cancel and null as not saved.
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.Filter = "PDF文件|*pdf";
                    sfd.FilterIndex = 0;
                    // The prefix and the .pdf extension are quoted literals, so only the
                    // yyyyMMdd_HHmmss part is filled from the local time.
                    sfd.FileName = DateTime.Now.ToString("'东莞邮局_'yyyyMMdd_HHmmss'.pdf'");
                    if (sfd.ShowDialog() == true)
                    {
                        using (FileStream fs = new FileStream(sfd.FileName, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            fs.Write(responseB, 0, responseB.Length);

                        }
                        // The user is shown the saved path before true is returned.
                        UserInterfaceFactory.Message.ShowMessage("提示", "保存成功\r\n已成功保存到" + sfd.FileName);
                        return true;
                    }
                }
                else
                {
                    //返回有错误信息
                    string errormessage = Encoding.UTF8.GetString(responseB);
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(errormessage);
                    throw new Exception(xmlDocument.GetElementInnerText("error"));
                }
            }
            // Reached only when the user cancels the save dialog; the downloaded PDF is then
            // discarded.
            return false;
        }
        #endregion 打印订单

        #region 组织打印请求的Xml
        /// <summary>
        /// 组织打印请求的PostData,获取RequestOrder的Xml
        /// </summary>
        /// <param name="parameters">打印类型</param>
        /// <param name="OrderIds">物流订单的订单号集合</param>
        /// <returns></returns>
        private string GetPostData(EcshipperPrintParameter parameters, List<string> OrderIds)
        {
            // Builds the print Request: the label options, then one Order element per order id.
            // The writer settings match the submit XML.
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);//无BOM编码
            xmlWriterSettings.Indent = true;
            using (XmlWriter xmlTextWriter = XmlWriter.Create(ms, xmlWriterSettings))
            {
                xmlTextWriter.WriteStartElement("Request");
                xmlTextWriter.WriteElementString("LableFormat", parameters.SelectLableFormat.Value);
                xmlTextWriter.WriteElementString("StartPlace", parameters.SelectStartPlace.Value);
                // The output format is fixed to pdf, which matches Print saving every non-XML
                // response as a PDF file.
                xmlTextWriter.WriteElementString("OutPutFormat", "pdf");
                // Boolean flags are written through bool.ToString, so they appear as True or False
                // with a capital letter.
                xmlTextWriter.WriteElementString("PrintBuyer", parameters.IsPrintBuyer.ToString());
                xmlTextWriter.WriteElementString("PrintOrderId", parameters.IsPrintOrderId.ToString());
                xmlTextWriter.WriteElementString("PrintSellerAccount", parameters.IsPrintSellerAccount.ToString());
                xmlTextWriter.WriteElementString("PrintRemark", parameters.IsPrintRemark.ToString());
                xmlTextWriter.WriteElementString("PrintCustoms", parameters.IsPrintCustoms.ToString());
                xmlTextWriter.WriteElementString("PrintProductImg", parameters.IsPrintProductImg.ToString());
                xmlTextWriter.WriteElementString("PrintProductFormat", parameters.SelectProductFormat.Value);
                xmlTextWriter.WriteElementString("PrintProductPosition", parameters.SelectProductPosition.Value);//标识sku名称打印在条码的左面还是右面
                xmlTextWriter.WriteStartElement("Orders");
                #region 循环要打印的物流订单集合的订单号标签
                // Ids are written in the given order, with duplicates kept; an empty list yields
                // an empty Orders element.
                foreach (var item in OrderIds)
                {
                    xmlTextWriter.WriteStartElement("Order");
                    xmlTextWriter.WriteElementString("OrderId", item);
                    xmlTextWriter.WriteEndElement();//闭合Order标签
                }
                #endregion
                xmlTextWriter.WriteEndElement();//闭合Orders标签
                xmlTextWriter.WriteEndElement();//闭合Request标签
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        #endregion 组织打印请求的Xml



        #region 配置账号信息，如用户名密码、accountId等
        /// <summary>
        /// 获取当前控件所需显示的客户端账号字段
        /// </summary>
        /// <returns>因为控件可能显示多个账号信息填写字段</returns>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            //根据具体物流业务实例及环境需求确定
            get { return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password; }
        }

        /// <summary>
        /// 账号验证
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Never returns false: a null account, a blank name or a blank password each throws
            // its own message, and otherwise the result is true.
            if (null == account) throw new Exception("账号名称和密码为空");
            if (string.IsNullOrWhiteSpace(account.AccountName)) throw new Exception("账号名称为空");
            if (string.IsNullOrWhiteSpace(account.AccountPassword)) throw new Exception("密码为空");
            return true;
        }

        /// <summary>
        /// 创建新的打印参数
        /// </summary>
        /// <returns></returns>
        public override PrintParameterBase CreatePrintParameters()
        {
            // Returns a fresh print parameter object with that type's defaults.
            return new EcshipperPrintParameter();
        }

        /// <summary>
        /// 创建新的提交参数
        /// </summary>
        /// <returns></returns>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            // New submit parameters start with the USD currency and the Gift customs type, which
            // GetPostData writes into OrderCustoms.
            return new EcshipperSubmitParameter
            {
                SelectCurrentcys = EcshipperCurrentcys.USD,
                SelectCustomsTypes = EcshipperCustomsTypes.Gift
            };
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // Rebuilds saved submit parameters from JSON, with Json.NET matching the JSON fields
            // to the properties of EcshipperSubmitParameter.
            return JsonConvert.DeserializeObject<EcshipperSubmitParameter>(jsonStr);
        }
        #endregion 配置账号信息，如用户名密码、accountId等
    }
}
