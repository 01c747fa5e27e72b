/*
 * Fetches a shop's seller orders from the eBay Trading API and turns the XML replies into
 * EbayOrder objects with their line items. GetOrderList builds a GetOrdersRequest with
 * GetOrderData, sends it through Helper.GetResponse, and walks each Order element. Every
 * transaction inside an order goes to GetOrderItem, which reads the transaction and then makes a
 * separate GetItem call, built by GetItemData, to fill in price, weight, category and picture
 * data. Every request carries CurrentShop.AccessToken, read again each time a request body is
 * built. If the orders reply fails with either of two listed error codes, the shop's login event
 * is raised and the request is sent once more. For orders whose country is in
 * AppContext.EUCountryCode, each item's declared value is rescaled so that the items share the
 * paid amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using eBay.Service.Core.Sdk;
using eBay.Service.Util;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System.IO;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// eBayAPI
    /// </summary>
    [AuthorizeAttribute]
    public class OrderAPI : ContextBoundObject
    {
        /// <summary>
        /// Holds the shop whose AccessToken goes into every request body built by this class. The
        /// token is not read here; it is read from CurrentShop each time a request is built.
        /// </summary>
        public OrderAPI(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// Set only by the constructor. The AutoLogin attribute on GetOrderList is given this
        /// property's name as a string, and the retry path in GetOrderList reads its AccessToken
        /// again when it rebuilds the request.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        #region 获得order的请求报文
        /// <summary>
        /// GetOrderData
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="status"></param>
        /// <param name="pageIndex"></param>
        /// <param name="orderID"></param>
        /// <param name="modStartTime"></param>
        /// <param name="modEndTime"></param>
        /// <returns></returns>
        private string GetOrderData(DateTime? startTime, DateTime?
            endTime, EbayOrderStatusCodeType status, int pageIndex, string[] orderID, DateTime? modStartTime, DateTime? modEndTime)
        {
            // Writes the GetOrders request into an in-memory stream. The stream is read only after
            // the using block has closed the writer, because closing flushes the buffered XML;
            // reading it any earlier could return a truncated body.
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter xwFinal = XmlWriter.Create(ms, settings)) //按UTF-8 生成XML到XmlWriter
            {
                // The root element carries the eBay namespace as its default namespace. Child
                // elements written below without a namespace inherit it, so the whole body sits in
                // that one namespace.
                xwFinal.WriteStartElement("GetOrdersRequest", "urn:ebay:apis:eBLBaseComponents");
                xwFinal.WriteStartElement("RequesterCredentials");
                // CreateXmlElement drops blank values. A shop with an empty or whitespace
                // AccessToken therefore produces an empty RequesterCredentials element instead of
                // a blank token element.
                CreateXmlElement(xwFinal, "eBayAuthToken", CurrentShop.AccessToken);
                xwFinal.WriteEndElement();

                if (startTime.HasValue)
                {
                    // Only the calendar date of startTime is used. The format writes the literal
                    // text 00:00:00 in place of its time, so any time of day passed in is ignored.
                    // The end bounds use 23:59:59 the same way, which makes each range cover whole
                    // days.
                    xwFinal.WriteElementString("CreateTimeFrom", startTime.Value.ToString("yyyy-MM-dd '00:00:00'"));
                }

                if (endTime.HasValue)
                {
                    CreateXmlElement(xwFinal, "CreateTimeTo", endTime.Value.ToString("yyyy-MM-dd '23:59:59'"));
                }

                // Modification-time bounds follow the same whole-day rule. They can be combined
                // with the creation-time bounds or used instead of them, and any bound left null
                // is not written at all.
                if (modStartTime.HasValue)
                {
                    CreateXmlElement(xwFinal, "ModTimeFrom", modStartTime.Value.ToString("yyyy-MM-dd '00:00:00'"));
                }

                if (modEndTime.HasValue)
                {
                    CreateXmlElement(xwFinal, "ModTimeTo", modEndTime.Value.ToString("yyyy-MM-dd '23:59:59'"));
                }

                //OrderIDArray
                if (orderID != null)
                {
                    // Written only when an array is passed. An empty array still writes an empty
                    // OrderIDArray element, and blank IDs inside the array are skipped by
                    // CreateXmlElement.
                    xwFinal.WriteStartElement("OrderIDArray");
                    foreach (var item in orderID)
                    {
                        CreateXmlElement(xwFinal, "OrderID", item);
                    }
                    xwFinal.WriteEndElement();
                }

                // OrderRole is always Seller, so the reply lists orders in which this shop is the
                // seller.
                CreateXmlElement(xwFinal, "OrderRole", "Seller");
                // The All value means no status filter, so OrderStatus is left out. Any other
                // value is sent by its enum name, so that name has to match the text eBay expects.
                if (status != EbayOrderStatusCodeType.All)
                {
                    CreateXmlElement(xwFinal, "OrderStatus", status.ToString());
                }

                // Pages are fixed at 20 orders. pageIndex is passed through unchanged, so callers
                // step it up to the totalPage count that GetOrderList reports.
                xwFinal.WriteStartElement("Pagination");
                CreateXmlElement(xwFinal, "EntriesPerPage", "20");
                CreateXmlElement(xwFinal, "PageNumber", pageIndex.ToString());
                xwFinal.WriteEndElement();

                // ReturnAll is requested so the reply includes the nested checkout, address,
                // transaction and monetary blocks that GetOrderList reads.
                CreateXmlElement(xwFinal, "DetailLevel", "ReturnAll");
                CreateXmlElement(xwFinal, "Version", Helper.Version);
                xwFinal.WriteEndElement();
            }

            // The bytes are decoded as UTF-8 into the string that GetOrderList hands to
            // Helper.GetResponse.
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// CreateNode
        /// </summary>
        /// <param name="writerElement"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static void CreateXmlElement(XmlWriter writerElement, string name, string value)
        {
            // Leaves out the element entirely, tags included, when the value is null, empty or
            // whitespace only. Callers rely on this to drop optional fields without checking them
            // themselves.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writerElement.WriteElementString(name, value);
            }

        }
        #endregion

        /// <summary>
        /// GetOrderList
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public EbayOrder[] GetOrderList(DateTime? startTime, DateTime? endTime, EbayOrderStatusCodeType status, int pageIndex, out int totalPage, string[] orderID, DateTime? modStartTime, DateTime? modEndTime) 
        {
            //授权失效重新进行授权后请求
            int errorCount = 0;
            // Sends the request at most twice. errorCount starts at zero, and the Failure branch
            // is entered only while it is still zero. After one re-login, a second token failure
            // falls through and returns an empty array.
            while (true)
            {
                try
                {
                    // The request is rebuilt on every pass, so a retry after re-login reads
                    // CurrentShop.AccessToken again.
                    var requestXml = GetOrderData(startTime,endTime,status, pageIndex, orderID, modStartTime, modEndTime);
                    // The call name GetOrders goes with the body. Loading the reply into an
                    // XmlDocument throws on malformed XML, and the catch blocks below rethrow that
                    // exception.
                    string data = Helper.GetResponse(requestXml, "GetOrders");
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(data);
                    string totalPage1 = doc.GetElementInnerText("TotalNumberOfPages");
                    // totalPage is set before Ack is checked, so the caller receives it even from
                    // a failed reply. A missing or blank TotalNumberOfPages gives 0.
                    totalPage = string.IsNullOrWhiteSpace(totalPage1) ? 0 : Convert.ToInt32(totalPage1);
                    // Success and Warning are both treated as usable replies, and Failure goes to
                    // the error scan. Any other Ack value skips both branches and returns an empty
                    // array.
                    var Ack = doc.GetElementInnerText("Ack");
                    var orderList = new List<EbayOrder>();
                    // Set by the error scan when a listed error code is found. It stops the scan
                    // and makes the loop send the request again.
                    bool relogin = false;
                    //请求成功
                    if (Ack == "Success" || Ack == "Warning")
                    {
                        // Each Order element is read child by child in document order, and that
                        // order matters. Items built from TransactionArray copy the OrderID, the
                        // ShippingService and the address country from the order. Those values
                        // reach the items only if their elements come before TransactionArray in
                        // the reply.
                        foreach (XmlNode xmlOrder in doc.GetElementsByTagName("Order"))
                        {
                            var order = new EbayOrder();

                            // Collects the line items kept from TransactionArray. It becomes
                            // ItemArray once all children of the order have been read.
                            var itemList = new List<EbayItem>();
                            foreach (XmlNode childNode in xmlOrder)
                            {
                                switch (childNode.Name)
                                {
                                    case "OrderID":
                                        order.OrderID = childNode.InnerText;
                                        break;
                                    case "AmountPaid":
                                        order.AmountPaid = Convert.ToDouble(childNode.InnerText);
                                        break;
                                    case "BuyerCheckoutMessage":
                                        order.BuyerCheckoutMessage = childNode.InnerText;
                                        break;
                                    case "CreatedTime":
                                        // Time texts go through Convert.ToDateTime before
                                        // IsNullOrTime, so text that does not parse throws before
                                        // IsNullOrTime is reached.
                                        order.CreatedTime = Convert.ToDateTime(childNode.InnerText).IsNullOrTime();
                                        break;
                                    case "EIASToken":
                                        order.EIASToken = childNode.InnerText;
                                        break;
                                    case "PaidTime":
                                        order.PaidTime = Convert.ToDateTime(childNode.InnerText).IsNullOrTime();
                                        break;
                                    case "ShippedTime":
                                        order.ShippedTime = Convert.ToDateTime(childNode.InnerText).IsNullOrTime();
                                        break;
                                    case "OrderStatus":
                                        // Enum.Parse is case-sensitive and throws on a name the
                                        // enum does not define. A status text missing from
                                        // EbayOrderStatusCodeType therefore aborts the whole call.
                                        order.OrderStatus = (EbayOrderStatusCodeType)Enum.Parse(typeof(EbayOrderStatusCodeType), childNode.InnerText);
                                        break;
                                    case "CheckoutStatus":
                                        // Only Status, eBayPaymentStatus and LastModifiedTime are
                                        // read from CheckoutStatus; its other children are
                                        // ignored.
                                        foreach (XmlNode cNode in childNode)
                                        {
                                            switch (cNode.Name)
                                            {
                                                case "Status":
                                                    order.CheckoutStatus = (EbayCompleteStatusCodeType)Enum.Parse(typeof(EbayCompleteStatusCodeType), cNode.InnerText);
                                                    break;
                                                case "eBayPaymentStatus":
                                                    order.PaymentStatus = (EbayPaymentStatusCodeType)Enum.Parse(typeof(EbayPaymentStatusCodeType), cNode.InnerText);
                                                    break;
                                                case "LastModifiedTime":
                                                    order.LastTimeModified = Convert.ToDateTime(cNode.InnerText).IsNullOrTime();
                                                    break;
                                            }
                                        }
                                        break;
                                    case "RefundAmount":
                                        order.RefundAmount = Convert.ToDouble(childNode.InnerText);
                                        break;
                                    case "RefundStatus":
                                        order.RefundStatus = (EbayPaymentTransactionStatusCodeType)Enum.Parse(typeof(EbayPaymentTransactionStatusCodeType), childNode.InnerText);
                                        break;
                                    case "Subtotal":
                                        order.Subtotal = Convert.ToDouble(childNode.InnerText);
                                        break;
                                    case "Total":
                                        order.Total = Convert.ToDouble(childNode.InnerText);
                                        // The currencyID attribute of Total is the only place the
                                        // order's currency is read from, and it is stored on the
                                        // address object.
                                        order.Address.Currency = childNode.GetAttributeValue("currencyID");
                                        break;
                                    case "ShippingServiceSelected":
                                        foreach (XmlNode cNode in childNode)
                                        {
                                            switch (cNode.Name)
                                            {
                                                case "ShippingService":
                                                    // This order-level ShippingService is copied later
                                                    // into each item's package as ShippingType, provided
                                                    // this element comes before TransactionArray.
                                                    order.ShippingService = cNode.InnerText;
                                                    break;
                                                case "ShippingServiceCost":
                                                    order.ShippingServiceCost = Convert.ToDouble(cNode.InnerText);
                                                    break;
                                            }
                                        }
                                        break;
                                    case "ShippingDetails":
                                        foreach (XmlNode cNode in childNode)
                                        {
                                            // Only the sales record number is taken from the
                                            // order-level ShippingDetails. Tracking data is read
                                            // per transaction in GetOrderItem.
                                            if (cNode.Name == "SellingManagerSalesRecordNumber")
                                            {
                                                order.SellingManagerSalesRecordNumber = Convert.ToInt32(cNode.InnerText);
                                            }
                                        }

                                        break;
                                    case "ShippingAddress":
                                        foreach (XmlNode cNode in childNode)
                                        {
                                            switch (cNode.Name)
                                            {
                                                case "AddressOwner":
                                                    order.Address.AddressOwner = (AddressOwnerCode)Enum.Parse(typeof(AddressOwnerCode), cNode.InnerText);
                                                    break;
                                                case "AddressID":
                                                    order.Address.AddressID = cNode.InnerText;
                                                    break;
                                                case "CityName":
                                                    order.Address.CityName = cNode.InnerText;
                                                    break;
                                                case "Country":
                                                    // The parsed country drives the EU check after the
                                                    // loop and is copied onto each item by GetOrderItem.
                                                    // A country text that the enum does not define
                                                    // throws here.
                                                    order.Address.Country = (EbayCountryCodeType)Enum.Parse(typeof(EbayCountryCodeType), cNode.InnerText);
                                                    break;
                                                case "CountryName":
                                                    order.Address.CountryName = cNode.InnerText;
                                                    break;
                                                case "ExternalAddressID":
                                                    order.Address.ExternalAddressID = cNode.InnerText;
                                                    break;
                                                case "Name":
                                                    order.Address.Name = cNode.InnerText;
                                                    break;
                                                case "Phone":
                                                    order.Address.Phone = cNode.InnerText;
                                                    break;
                                                case "StateOrProvince":
                                                    order.Address.StateOrProvince = cNode.InnerText;
                                                    break;
                                                case "Street":
                                                    order.Address.Street = cNode.InnerText;
                                                    break;
                                                case "Street1":
                                                    order.Address.Street1 = cNode.InnerText;
                                                    break;
                                                case "Street2":
                                                    order.Address.Street2 = cNode.InnerText;
                                                    break;
                                                case "PostalCode":
                                                    order.Address.PostalCode = cNode.InnerText;
                                                    break;
                                                case "FirstName":
                                                    order.Address.FirstName = cNode.InnerText;
                                                    break;
                                                case "LastName":
                                                    order.Address.LastName = cNode.InnerText;
                                                    break;
                                            }
                                        }
                                        break;
                                    case "BuyerUserID":
                                        // The buyer's user ID is stored on the address, next to
                                        // the e-mail that is taken from the first item after the
                                        // loop.
                                        order.Address.BuyerUserID = childNode.InnerText;
                                        break;
                                    case "TransactionArray":
                                        foreach (XmlNode cNode in childNode)
                                        {
                                            // Each transaction triggers a GetItem round trip
                                            // inside GetOrderItem, so an order with three
                                            // transactions costs three extra requests. A
                                            // transaction without an OrderLineItemID is dropped
                                            // only after that request has been made.
                                            var item = GetOrderItem(cNode, order);
                                            if(string.IsNullOrWhiteSpace(item.OrderLineItemID))
                                            {
                                                continue;
                                            }
                                            itemList.Add(item);
                                        }
                                        break;
                                    case "MonetaryDetails":
                                        // Payments and Refunds are read into transaction records
                                        // that refer back to the order. A record is kept only when
                                        // it carries a ReferenceID.
                                        foreach (XmlNode cNode in childNode)
                                        {
                                            var details = new List<EbayPayPalTransactionDetails>();
                                            switch (cNode.Name)
                                            {
                                                case "Payments":
                                                    foreach (XmlNode paymentNode in cNode)
                                                    {
                                                        // A record is created for every child of Payments,
                                                        // but only Payment children fill it. The check below
                                                        // then discards any record left without an
                                                        // ExternalTransactionID.
                                                        var transaction = new EbayPayPalTransactionDetails(order);
                                                        if (paymentNode.Name == "Payment")
                                                        {
                                                            foreach (XmlNode item in paymentNode)
                                                            {
                                                                switch (item.Name)
                                                                {
                                                                    case "ReferenceID":
                                                                        transaction.ExternalTransactionID = item.InnerText;
                                                                        // The type attribute of ReferenceID is parsed into
                                                                        // TransactionReferenceCode, and this throws if the
                                                                        // attribute holds a name that enum does not define.
                                                                        transaction.TransactionReferenceCodeType = (TransactionReferenceCode)Enum.Parse(typeof(TransactionReferenceCode), item.GetAttributeValue("type"));
                                                                        break;
                                                                    case "PaymentStatus":
                                                                        transaction.ExternalTransactionStatus = (EbayPaymentTransactionStatusCodeType)Enum.Parse(typeof(EbayPaymentTransactionStatusCodeType), item.InnerText);
                                                                        break;
                                                                    case "PaymentTime":
                                                                        transaction.ExternalTransactionTime = Convert.ToDateTime(item.InnerText).IsNullOrTime();
                                                                        break;
                                                                    case "FeeOrCreditAmount":
                                                                        transaction.FeeOrCreditAmount = Convert.ToDouble(item.InnerText);
                                                                        break;
                                                                    case "PaymentAmount":
                                                                        // Payments and refunds share the
                                                                        // PaymentOrRefundAmount field. The EU split below
                                                                        // sums this field over PayPalDetails to get the paid
                                                                        // amount.
                                                                        transaction.PaymentOrRefundAmount = Convert.ToDouble(item.InnerText);
                                                                        break;
                                                                    case "Payee":
                                                                        transaction.Payee = item.InnerText;
                                                                        break;
                                                                }
                                                            }
                                                        }
                                                        //记录交易
                                                        if (!string.IsNullOrEmpty(transaction.ExternalTransactionID))
                                                        {
                                                            details.Add(transaction);
                                                        }
                                                    }
                                                    break;
                                                case "Refunds":
                                                    foreach (XmlNode refundNode in cNode)
                                                    {
                                                        var transaction = new EbayPayPalTransactionDetails(order);
                                                        if (refundNode.Name == "Refund")
                                                        {
                                                            foreach (XmlNode item in refundNode)
                                                            {
                                                                switch (item.Name)
                                                                {
                                                                    case "ReferenceID":
                                                                        transaction.ExternalTransactionID = item.InnerText;
                                                                        transaction.TransactionReferenceCodeType = (TransactionReferenceCode)Enum.Parse(typeof(TransactionReferenceCode), item.GetAttributeValue("type"));
                                                                        break;
                                                                    case "RefundStatus":
                                                                        transaction.ExternalTransactionStatus = (EbayPaymentTransactionStatusCodeType)Enum.Parse(typeof(EbayPaymentTransactionStatusCodeType), item.InnerText);
                                                                        break;
                                                                    case "RefundTime":
                                                                        transaction.ExternalTransactionTime = Convert.ToDateTime(item.InnerText).IsNullOrTime();
                                                                        break;
                                                                    case "FeeOrCreditAmount":
                                                                        transaction.FeeOrCreditAmount = Convert.ToDouble(item.InnerText);
                                                                        break;
                                                                    case "RefundAmount":
                                                                        transaction.PaymentOrRefundAmount = Convert.ToDouble(item.InnerText);
                                                                        break;
                                                                    case "RefundTo":
                                                                        // For refunds the RefundTo value is stored in Payee,
                                                                        // so Payee names the receiving side for both kinds
                                                                        // of record.
                                                                        transaction.Payee = item.InnerText;
                                                                        break;
                                                                    case "RefundType":
                                                                        transaction.RefundType = (RefundSourceTypeCode)Enum.Parse(typeof(RefundSourceTypeCode), item.InnerText); ;
                                                                        break;
                                                                }
                                                            }
                                                        }
                                                        //记录交易
                                                        if (!string.IsNullOrEmpty(transaction.ExternalTransactionID))
                                                        {
                                                            details.Add(transaction);
                                                        }
                                                    }
                                                    break;
                                            }
                                            order.PayPalDetails = details.ToArray();
                                        }
                                        break;
                                }
                            }

                            order.Address.Email = itemList[0].BuyerEmail;
                            order.ItemArray = itemList.ToArray();
                            //欧盟国家，按实付金额分摊申报价值
                            var O31200019 = AppContext.EUCountryCode;
                            // The name of the country enum value is looked up as a string.
                            // AppContext.EUCountryCode therefore has to hold names that match
                            // EbayCountryCodeType members for the rescaling to run.
                            if (O31200019.Contains(order.Address.Country.ToString()))
                            {
                                //实付金额
                                var paidValue = order.PayPalDetails?.Sum(o => o.PaymentOrRefundAmount);
                                //商品总值
                                var itemsValue = order.ItemArray.Sum(o => o.QuantityPurchased * (o.DeclaredValue == 0 ? o.CurrentPrice : o.DeclaredValue));
                                // A zero item total would mean dividing by zero below, so the
                                // rescaling is skipped and the declared values are left unchanged.
                                if (itemsValue != 0)
                                {
                                    foreach (var item in order.ItemArray)
                                    {
                                        // An item's base value is its DeclaredValue, or its
                                        // CurrentPrice when that is 0. Base value times quantity
                                        // gives the item's share of itemsValue, and that share of
                                        // the paid amount is divided back by quantity and rounded
                                        // to three places. Example: paid 30, item A is 2 × 10 and
                                        // item B is 1 × 20, so itemsValue is 40. A becomes 30 ×
                                        // 20/40 / 2 = 7.5 and B becomes 30 × 20/40 / 1 = 15, which
                                        // again total 30.
                                        item.DeclaredValue = Math.Round((paidValue ?? 1) * ((item.DeclaredValue == 0 ? item.CurrentPrice : item.DeclaredValue) * item.QuantityPurchased / itemsValue) / item.QuantityPurchased, 3);
                                    }
                                }
                            }
                            orderList.Add(order);
                        }
                    }
                    else if (Ack == "Failure" && errorCount <= 0)
                    {
                        // Scans the children of each Errors element in document order. If a listed
                        // code is seen first, relogin is set and the scan stops before that
                        // error's LongMessage is checked. If a LongMessage comes first and is
                        // neither of the two token messages, its text is thrown as an Exception.
                        // When neither case occurs, the call returns an empty array.
                        foreach (XmlNode xmlErrors in doc.GetElementsByTagName("Errors"))
                        {
                            if (xmlErrors.Name == "Errors")
                            {
                                foreach (XmlNode error in xmlErrors)
                                {
                                    switch (error.Name)
                                    {
                                        case "ErrorCode":
                                            // Only these two codes trigger a re-login. errorCount
                                            // is raised so that a later Failure reply does not
                                            // enter this branch again.
                                            if (error.InnerText == "931" || error.InnerText == "932")
                                            {
                                                errorCount++;
                                                // The shop's login event is raised with false before
                                                // the request is sent again. Any token that a
                                                // handler stores on CurrentShop is therefore picked
                                                // up by the rebuilt request.
                                                CurrentShop.RaiseLoginEvent(false);
                                                relogin = true;
                                            }
                                            break;
                                        case "LongMessage":
                                            // The two token messages are let through without
                                            // throwing. A token error whose LongMessage comes
                                            // before its ErrorCode therefore still reaches the
                                            // code check instead of ending the call.
                                            if (error.InnerText != "Validation of the authentication token in API request failed." && error.InnerText != "Auth token is hard expired, User needs to generate a new token for this application.")
                                            {
                                                throw new Exception(error.InnerText);
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    if (relogin)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (relogin)
                            {
                                break;
                            }
                        }
                    }
                    if (relogin)
                    {
                        // Restarts the while loop, which rebuilds and resends the same page
                        // request.
                        continue;
                    }
                    return orderList.ToArray();
                }
                catch (ApiException apiex)
                {
                    // Both handlers rethrow, so no exception leads to a retry. Only the Failure
                    // reply path above loops.
                    throw apiex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        #region 获得Item信息
        /// <summary>
        /// GetOrderItem
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        private EbayItem GetOrderItem(XmlNode transaction, EbayOrder order)
        {
            #region 获得xmlOrder的值
            // Builds one EbayItem from a Transaction element, then fills in listing data with a
            // GetItem call. The package and the country are copied from the order as it stands at
            // this moment, so they reflect only order elements read before TransactionArray. Tax
            // reference values found here are written onto the order itself, so when several
            // transactions carry them, the last one read wins.
            var item = new EbayItem(order);
            // A fresh package is made for each transaction, keyed by the order's ID and shipping
            // service. It collects the tracking numbers and carriers of this transaction only.
            var package = new EbayPackage();
            package.PackageId = order.OrderID;
            package.ShippingType = order.ShippingService;
            item.Country = order.Address.Country;

            foreach (XmlNode childNode in transaction)
            {
                switch (childNode.Name)
                {
                    case "Variation":
                        foreach (XmlNode cNode in childNode)
                        {
                            var attr = new List<EbayItemAttr>();
                            switch (cNode.Name)
                            {
                                case "SKU":
                                    item.SKU = cNode.InnerText;
                                    break;
                                case "VariationSpecifics":
                                    foreach (XmlNode cChildNode in cNode)
                                    {
                                        if (cChildNode.Name == "NameValueList")
                                        {
                                            // Each NameValueList becomes one attribute holding a
                                            // single value. If a list repeats Value, the last one
                                            // read is kept.
                                            var subattr = new EbayItemAttr();
                                            foreach (XmlNode ccNode in cChildNode)
                                            {
                                                switch (ccNode.Name)
                                                {
                                                    case "Name":
                                                        subattr.Name = ccNode.InnerText;
                                                        break;
                                                    case "Value":
                                                        subattr.Value = new string[] { ccNode.InnerText };
                                                        break;
                                                }
                                            }
                                            attr.Add(subattr);
                                        }
                                    }
                                    break;
                            }
                            // Variation is assigned only when the current child produced
                            // attributes, so a SKU child leaves any Variation already set in
                            // place.
                            if (attr != null && attr.Count > 0)
                            {
                                item.Variation = attr.ToArray();
                            }
                        }
                        break;
                    case "Item":
                        foreach (XmlNode cNode in childNode)
                        {
                            if (cNode.Name == "ItemID")
                            {
                                item.ItemID = cNode.InnerText;
                            }
                        }
                        break;
                    case "Buyer":
                        foreach (XmlNode cNode in childNode)
                        {
                            // The text Invalid Request is treated as no e-mail and leaves
                            // BuyerEmail unset.
                            if (cNode.Name == "Email" && cNode.InnerText != "Invalid Request")
                            {
                                item.BuyerEmail = cNode.InnerText;
                            }
                        }
                        break;
                    case "BuyerGuaranteePrice":
                        item.BuyerGuaranteePrice = Convert.ToDouble(childNode.InnerText);
                        break;
                    case "BuyerPaidStatus":
                        item.BuyerPaidStatus = (EbayPaidStatusCodeType)Enum.Parse(typeof(EbayPaidStatusCodeType), childNode.InnerText);
                        break;
                    case "FinalValueFee":
                        item.FinalValueFee = Convert.ToDouble(childNode.InnerText);
                        break;
                    case "InvoiceSentTime":
                        item.InvoiceSentTime = Convert.ToDateTime(childNode.InnerText).IsNullOrTime();
                        break;
                    case "OrderLineItemID":
                        item.OrderLineItemID = childNode.InnerText;
                        break;
                    case "PayPalEmailAddress":
                        item.PayPalEmailAddress = childNode.InnerText;
                        break;
                    case "Platform":
                        item.Platform = (EbayTransactionPlatformCodeType)Enum.Parse(typeof(EbayTransactionPlatformCodeType), childNode.InnerText);
                        break;
                    case "QuantityPurchased":
                        item.QuantityPurchased = Convert.ToInt32(childNode.InnerText);
                        break;
                    case "RefundAmount":
                        item.RefundAmount = Convert.ToDouble(childNode.InnerText);
                        break;
                    case "RefundStatus":
                        item.RefundStatus = (EbayPaymentTransactionStatusCodeType)Enum.Parse(typeof(EbayPaymentTransactionStatusCodeType), childNode.InnerText);
                        break;
                    case "SellerPaidStatus":
                        item.SellerPaidStatus = (EbayPaidStatusCodeType)Enum.Parse(typeof(EbayPaidStatusCodeType), childNode.InnerText);
                        break;
                    case "ShippingServiceSelected":
                        foreach (XmlNode cNode in childNode)
                        {
                            if (cNode.Name == "ShippingService")
                            {
                                item.ShippingServiceSelected = cNode.InnerText;
                            }
                        }
                        break;
                    case "TotalPrice":
                        item.TotalPrice = Convert.ToDouble(childNode.InnerText);
                        break;
                    case "TransactionPrice":
                        item.TransactionPrice = Convert.ToDouble(childNode.InnerText);
                        break;
                    case "TransactionSiteID":
                        item.TransactionSiteID = (EbaySiteCodeType)Enum.Parse(typeof(EbaySiteCodeType), childNode.InnerText);
                        break;
                    case "TransactionID":
                        item.TransactionID = childNode.InnerText;
                        break;
                    case "ShippingDetails":
                        foreach (XmlNode cNode in childNode)
                        {
                            switch (cNode.Name)
                            {
                                case "ShipmentTrackingDetails":
                                    foreach (XmlNode ccNode in cNode)
                                    {
                                        switch (ccNode.Name)
                                        {
                                            // Tracking numbers and carriers are each appended
                                            // followed by a comma. Two tracking blocks with
                                            // numbers A and B build "A,B,", and the trailing comma
                                            // is cut after the loop to give "A,B".
                                            case "ShipmentTrackingNumber":
                                                package.TrackingNumber = package.TrackingNumber + ccNode.InnerText + ",";
                                                break;
                                            case "ShippingCarrierUsed":
                                                package.ShippingCarrierUsed = package.ShippingCarrierUsed + ccNode.InnerText + ",";
                                                break;
                                        }
                                    }
                                    break;
                                case "SellingManagerSalesRecordNumber":
                                    item.SellingManagerSalesRecordNumber = Convert.ToInt32(cNode.InnerText);
                                    break;
                            }
                        }
                        break;
                    case "eBayCollectAndRemitTaxes":
                        foreach (XmlNode taxNode in childNode)
                        {
                            if (taxNode.Name == "eBayReference")
                            {
                                // The name attribute is read without a check, so an eBayReference
                                // element without it throws a NullReferenceException. Both values
                                // are stored on the order, not on the item.
                                order.EBayTaxReferenceValueName = taxNode.Attributes["name"].Value;
                                order.EBayTaxReferenceValue = taxNode.InnerText;
                            }
                        }
                        break;
                }
            }

            // The trim runs only when a tracking number was collected. The carrier string is cut
            // by one character in the same step and stays null if no carrier was recorded.
            if (!string.IsNullOrWhiteSpace(package.TrackingNumber))
            {
                package.TrackingNumber = package.TrackingNumber.Substring(0, package.TrackingNumber.Length - 1);
                package.ShippingCarrierUsed = package.ShippingCarrierUsed?.Substring(0, package.ShippingCarrierUsed.Length - 1);
            }
            item.Package = package;
            #endregion

            //获得Item信息
            GetOrderItem(item);
            return item;
        }

        /// <summary>
        /// 获得具体的Item信息
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private void GetOrderItem(EbayItem item)
        {
            // Sends a GetItem request for the item's ItemID, adding the variation SKU when there
            // is one, and copies listing data onto the item. When Ack is neither Success nor
            // Warning, the item is left as the transaction parsing set it, and no error is raised.
            var data = GetItemData(item);
            string responseStr = Helper.GetResponse(data, "GetItem");
            XmlDocument docItem = new XmlDocument();
            docItem.LoadXml(responseStr);
            var Ack = docItem.GetElementInnerText("Ack");
            if (Ack == "Success" || Ack == "Warning")
            {
                // The SKU from the transaction's Variation takes precedence. The listing SKU is
                // used only for items that have none.
                if (string.IsNullOrWhiteSpace(item.SKU))
                {
                    item.SKU = docItem.GetElementInnerText("SKU");
                }

                //BuyItNowPrice
                if (!string.IsNullOrWhiteSpace(docItem.GetElementInnerText("BuyItNowPrice")))
                {
                    item.BuyItNowPrice = Convert.ToDouble(docItem.GetElementInnerText("BuyItNowPrice"));
                }

                //Currency
                item.Currency = (EbayCurrencyCodeType)Enum.Parse(typeof(EbayCurrencyCodeType), docItem.GetElementInnerText("Currency"));

                //Weight
                var WeightMajor = docItem.GetElementInnerText("WeightMajor");
                var WeightMinor = docItem.GetElementInnerText("WeightMinor");
                // Each part counts as 0 when it is blank; otherwise it is scaled by its own factor
                // and the two results are added. Example: WeightMajor 2 and WeightMinor 8 give 2 ×
                // 0.453 + 8 × 0.0283495 = 0.906 + 0.226796 = 1.132796.
                item.Weight = (string.IsNullOrWhiteSpace(WeightMajor) ? 0 : Convert.ToDouble(WeightMajor) * 0.453) + (string.IsNullOrWhiteSpace(WeightMinor) ? 0 : Convert.ToDouble(WeightMinor) * 0.0283495);

                //ViewItemURL
                item.ViewItemURL = docItem.GetElementInnerText("ViewItemURL");

                //CategoryName
                var CategoryName = docItem.GetElementInnerText("CategoryName");
                // Keeps only the text after the last colon of the category path, so "A:B:C" gives
                // "C". A name without a colon is kept whole, because LastIndexOf returns -1 and
                // the substring then starts at 0.
                if (!string.IsNullOrWhiteSpace(CategoryName))
                {
                    item.CategoryName = CategoryName.Substring(CategoryName.LastIndexOf(':') + 1);
                }

                //PictureURL
                item.PictureURL = docItem.GetElementInnerText("GalleryURL");

                //CurrentPrice
                if (!string.IsNullOrWhiteSpace(docItem.GetElementInnerText("CurrentPrice")))
                {
                    // CurrentPrice is the base value that the EU declared-value split falls back
                    // to when DeclaredValue is 0. It is left as it was when the reply has no
                    // CurrentPrice.
                    item.CurrentPrice = Convert.ToDouble(docItem.GetElementInnerText("CurrentPrice"));
                }

                //StartPrice
                if (!string.IsNullOrWhiteSpace(docItem.GetElementInnerText("StartPrice")))
                {
                    item.StartPrice = Convert.ToDouble(docItem.GetElementInnerText("StartPrice"));
                }

                //Title
                item.Title = docItem.GetElementInnerText("Title");

                //LotSize
                if (!string.IsNullOrWhiteSpace(docItem.GetElementInnerText("LotSize")))
                {
                    item.LotSize = Convert.ToInt32(docItem.GetElementInnerText("LotSize"));
                }

                //Site
                item.Site = (EbaySiteCodeType)Enum.Parse(typeof(EbaySiteCodeType), docItem.GetElementInnerText("Site"));

                //variation item image and subject
                if (item.Variation != null && item.Variation.Count() > 0 && !string.IsNullOrWhiteSpace(docItem.GetElementInnerText("Pictures")))
                {
                    // For variation listings the picture is chosen by matching. The reply's
                    // VariationSpecificName picks the item attribute with that name, and that
                    // attribute's first value is compared with the VariationSpecificValue of each
                    // picture set. The first matching set replaces the GalleryURL picture only if
                    // it has a non-blank PictureURL.
                    var attrName = docItem.GetElementInnerText("VariationSpecificName");
                    if (!string.IsNullOrWhiteSpace(attrName))
                    {
                        var attr = item.Variation.FirstOrDefault(v => v.Name == attrName);
                        if (attr != null && attr.Value != null && attr.Value.FirstOrDefault() != null)
                        {
                            var VariationSpecificPictureSets = docItem.GetElementsByTagName("VariationSpecificPictureSet");
                            if (VariationSpecificPictureSets != null && VariationSpecificPictureSets.Count > 0)
                            {
                                foreach (XmlNode item1 in VariationSpecificPictureSets)
                                {
                                    if (item1["VariationSpecificValue"]?.InnerText == attr.Value.First())
                                    {
                                        if (item1["PictureURL"] != null && !string.IsNullOrWhiteSpace(item1["PictureURL"].InnerText))
                                        {
                                            item.PictureURL = item1["PictureURL"].InnerText;
                                        }
                                        // Stops at the first match even when that set has no
                                        // usable picture, so later sets with the same value are
                                        // never checked.
                                        break;
                                    }

                                }
                            }
                        }
                    }
                }

                //main picture in PictureDetails, used only when no picture was found above
                if (!string.IsNullOrWhiteSpace(docItem.GetElementInnerText("PictureDetails")) && string.IsNullOrWhiteSpace(item.PictureURL))
                {
                    // Reached only when PictureDetails has text and no picture was set from
                    // GalleryURL or from a variation picture set.
                    item.PictureURL = docItem.GetElementInnerText("PictureURL");
                }
            }
        }

        /// <summary>
        /// 根据获得xmlOrder的值获得item的请求报文
        /// </summary>
        /// <returns></returns>
        private string GetItemData(EbayItem item)
        {
            #region 获得item的请求报文
            // Builds the GetItem request body the same way GetOrderData builds its body: written
            // to memory through an XmlWriter, and decoded only after the writer has been closed
            // and flushed.
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter xwFinal = XmlWriter.Create(ms, settings)) //按UTF-8 生成XML到XmlWriter
            {
                xwFinal.WriteStartElement("GetItemRequest", "urn:ebay:apis:eBLBaseComponents");
                xwFinal.WriteStartElement("RequesterCredentials");
                CreateXmlElement(xwFinal, "eBayAuthToken", this.CurrentShop.AccessToken);
                xwFinal.WriteEndElement();

                CreateXmlElement(xwFinal, "ItemID", item.ItemID);
                // VariationSKU is sent only for items that have variations and a SKU, so the reply
                // describes that variation; other items are looked up by ItemID alone.
                if (item.Variation != null && item.Variation.Count() > 0 && !string.IsNullOrWhiteSpace(item.SKU))
                {
                    CreateXmlElement(xwFinal, "VariationSKU", item.SKU);
                }
                CreateXmlElement(xwFinal, "DetailLevel", "ItemReturnAttributes");
                // ErrorLanguage and Version come from Helper and DetailLevel is fixed, so ItemID
                // and VariationSKU are the only parts of the body that depend on the item.
                CreateXmlElement(xwFinal, "ErrorLanguage", Helper.ErrorLanguage);
                CreateXmlElement(xwFinal, "Version", Helper.Version);
                xwFinal.WriteEndElement();
            }
            #endregion

            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
        #endregion
    }
}
