/*
 * Wraps the Magento SOAP sales-order calls for one shop. It turns service entities into MgtOrder,
 * MgtOrderInfo and related entity types, and turns booleans into the 1/0 flags the service
 * expects. Every public method gets a client from MgtServerHelper.GetClient by
 * CurrentShop.SHOP_IDENTITY and sends CurrentShop.SHOP_AccessToken as the session, so CurrentShop
 * must be populated by the time a method body runs. GetSingle and GetInfo both fetch
 * salesOrderInfo and share the private GetInfo mapper, which calls GetAddress, GetOrderItems,
 * GetStatusHistory and GetCustomerGroupName; the last keeps the group list in the _customerGroups
 * field, which only GetList clears. The try blocks all translate faults the same way.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ServiceModel;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Security.AutoLogin;
using AutoLogin = JSON.GTA.Security.AutoLogin;
using JSON.GTA.Magento.IAPI.MagentoService;

using System.Linq;

namespace JSON.GTA.Magento.SoapAPI
{
    /// <summary>
    /// Marked with AutoLogin.Authorize and derived from ContextBoundObject, so methods tagged
    /// AutoLogin("CurrentShop") run inside a .NET context where such attributes can act on a call
    /// before its body runs.
    /// </summary>
    [AutoLogin.Authorize]
    public class MgtOrderApi : ContextBoundObject, IMgtOrderApi
    {
        #region IMgtOrderApi Members

        /// <summary>
        /// Shop whose SHOP_IDENTITY chooses the SOAP client and whose SHOP_AccessToken is sent as
        /// the session on every call; the AutoLogin attributes name this property.
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }


        [AutoLogin.AutoLogin("CurrentShop")]
        public MgtOrder[] GetList()
        {
            try
            {
                // Clears the cached customer groups so the next GetCustomerGroupName lookup on
                // this instance fetches a fresh list.
                _customerGroups = null;
                // A null filter asks salesOrderList for orders without restriction; a null result
                // makes the method return null rather than an empty array.
                var results = MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderList(this.CurrentShop.SHOP_AccessToken, null);
                if (results != null)
                {
                    MgtOrder[] ret = new MgtOrder[results.Length];
                    for (int i = 0; i < ret.Length; i++)
                    {
                        var result = results[i];
                        MgtOrder item = new MgtOrder();
                        // Reading .Value means an order_id that ApiConverter.ToInt32 cannot
                        // convert throws InvalidOperationException rather than a translated fault.
                        item.OrderId = ApiConverter.ToInt32(result.order_id).Value;
                        item.IncrementId = result.increment_id;
                        item.BillingName = result.billing_name;
                        item.ShippingName = result.shipping_name;
                        item.CreatedAt = result.created_at.ToDateTime();
                        item.UpdatedAt = result.updated_at.ToDateTime();
                        // Status strings that GetStatus does not know come back as Canceled.
                        item.Status = GetStatus(result.status);
                        item.StoreName = result.store_name;
                        item.CurrencyCode = result.order_currency_code;
                        double d;
                        // Amounts are parsed with double.TryParse under the current culture; a
                        // value that fails to parse leaves the property at its default instead of
                        // failing the whole list.
                        if (double.TryParse(result.subtotal, out d)) item.Subtotal = d;
                        if (double.TryParse(result.shipping_amount, out d)) item.Shipping = d;
                        if (double.TryParse(result.grand_total, out d)) item.GrandTotal = d;
                        if (double.TryParse(result.total_paid, out d)) item.TotalPaid = d;
                        if (double.TryParse(result.total_refunded, out d)) item.TotalRefunded = d;

                        ret[i] = item;
                    }

                    return ret;
                }
                return null;
            }
            catch (EntryPointNotFoundException e)
            {
                // An EntryPointNotFoundException from the client becomes a RequestWebException;
                // the original exception is not passed on.
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                // Expired sessions are recognised only by the fault message prefix: a message
                // beginning "Session expired" gives UnauthorizedException, and any other fault
                // text is wrapped in ApiException with the fault as inner exception.
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        /// <summary>
        /// Maps credit memo entities to MgtOrderCreditmemo in input order, taking the refund from
        /// base_grand_total and the shipping refund from base_shipping_amount; amounts that fail to
        /// parse stay at their defaults.
        /// </summary>
        MgtOrderCreditmemo[] GetCreditMemos(IEnumerable<salesOrderCreditmemoEntity> datas)
        {
            List<MgtOrderCreditmemo> lst = new List<MgtOrderCreditmemo>();
            foreach (var data in datas)
            {
                MgtOrderCreditmemo item = new MgtOrderCreditmemo();
                double d;
                if (double.TryParse(data.base_grand_total, out d)) item.RefundAmount = d;
                if (double.TryParse(data.base_shipping_amount, out d)) item.ShippingRefund = d;
                item.CreatedAt = data.created_at.ToDateTime();
                lst.Add(item);
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Customer group list cached per instance by GetCustomerGroupName; null means not yet
        /// fetched.
        /// </summary>
        customerGroupEntity[] _customerGroups;
        private string GetCustomerGroupName(string customerGroupId)
        {
            // The first lookup makes a customerGroupList call; later lookups reuse the array until
            // GetList resets it.
            if (_customerGroups == null)
                _customerGroups = MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).customerGroupList(this.CurrentShop.SHOP_AccessToken);
            if (_customerGroups != null)
            {
                int groupId;
                // A non-numeric customer_group_id, or one absent from the list, yields an empty
                // string; "1" matching a group with id 1 returns that group's customer_group_code.
                if (int.TryParse(customerGroupId, out groupId))
                {
                    var item = _customerGroups.FirstOrDefault(tmp => tmp.customer_group_id == groupId);
                    if (item != null) return item.customer_group_code;
                }
            }
            return string.Empty;
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public bool Hold(string orderIncrementId)
        {
            try
            {
                // Passes the service's boolean result straight through.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderHold(this.CurrentShop.SHOP_AccessToken, orderIncrementId);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message,e,null);
            }
        }
        [AutoLogin.AutoLogin("CurrentShop")]
        public bool Unhold(string orderIncrementId)
        {
            try
            {
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderUnhold(this.CurrentShop.SHOP_AccessToken, orderIncrementId);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public bool Cancel(string orderIncrementId)
        {
            try
            {
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderCancel(this.CurrentShop.SHOP_AccessToken, orderIncrementId);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public bool AddComment(string orderIncrementId, MgtOrderStatus orderStatus, string comment, bool notify)
        {
            try
            {
                // ApiConverter.ToApiValue turns the status and the notify flag into the values
                // this service call takes.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderAddComment(this.CurrentShop.SHOP_AccessToken, orderIncrementId, ApiConverter.ToApiValue(orderStatus), comment, ApiConverter.ToApiValue(notify));
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }


        [AutoLogin.AutoLogin("CurrentShop")]
        public MgtOrder GetSingle(string incrementId)
        {
            try
            {
                var result = MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderInfo(this.CurrentShop.SHOP_AccessToken, incrementId);
                MgtOrder ret = new MgtOrder();
                // Mapped like GetList, except that names are built from the address records rather
                // than billing_name and shipping_name, and a missing address leaves the name null.
                ret.OrderId = ApiConverter.ToInt32(result.order_id).Value;
                ret.IncrementId = result.increment_id;
                if (result.billing_address != null)
                    ret.BillingName = result.billing_address.firstname + " " + result.billing_address.lastname;
                if (result.shipping_address != null)
                    ret.ShippingName = result.shipping_address.firstname + " " + result.shipping_address.lastname;
                ret.CreatedAt = result.created_at.ToDateTime();
                ret.UpdatedAt = result.updated_at.ToDateTime();
                ret.Status = GetStatus(result.status);
                ret.StoreName = result.store_name;
                ret.CurrencyCode = result.order_currency_code;
                double d;
                if (double.TryParse(result.subtotal, out d)) ret.Subtotal = d;
                if (double.TryParse(result.shipping_amount, out d)) ret.Shipping = d;
                if (double.TryParse(result.grand_total, out d)) ret.GrandTotal = d;
                if (double.TryParse(result.total_paid, out d)) ret.TotalPaid = d;
                if (double.TryParse(result.total_refunded, out d)) ret.TotalRefunded = d;
                // Reuses the same salesOrderInfo entity to fill Info, so GetSingle costs one order
                // call plus, on first use, a customer group list call.
                ret.Info = GetInfo(result);

                return ret;
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public MgtOrderInfo GetInfo(string incrementId)
        {
            try
            {
                var result = MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderInfo(this.CurrentShop.SHOP_AccessToken, incrementId);
                // Returns only the detail part that GetSingle puts into Info, built from the same
                // service call.
                return GetInfo(result);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public string Invoice(string orderIncrementId, Entity.MgtOrderItemModify[] datas, string comment, bool email, bool includeComment)
        {
            try
            {
                // The invoice flags go as the strings "1"/"0", while Ship and Refunded send
                // integers, matching each call's signature; the invoice id string from the service
                // is returned as given.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderInvoiceCreate(this.CurrentShop.SHOP_AccessToken, orderIncrementId, ConvertTo(datas), comment, email ? "1" : "0", includeComment ? "1" : "0");
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        /// <summary>
        /// Builds the item/quantity pairs shared by Invoice, Ship and Refunded: one orderItemIdQty
        /// per entry, with the same order and length, taking the item id from each entry's
        /// Value.ItemId and the quantity from Quantity.
        /// </summary>
        static orderItemIdQty[] ConvertTo(MgtOrderItemModify[] datas)
        {
            var ret = new orderItemIdQty[datas.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new orderItemIdQty();
                ret[i].order_item_id = datas[i].Value.ItemId;
                ret[i].qty = datas[i].Quantity;
            }
            return ret;
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public bool Ship(string orderIncrementId, Entity.MgtOrderItemModify[] datas, MgtOrderTrackInfo[] tracks, string comment, bool email, bool includeComment)
        {
            try
            {
                // The shipment is created first because each tracking number is attached to the
                // shipment increment id this call returns.
                var shipmentIncrementId = MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderShipmentCreate(this.CurrentShop.SHOP_AccessToken, orderIncrementId, ConvertTo(datas), comment, email ? 1 : 0, includeComment ? 1 : 0);
                if (tracks != null)
                {
                    foreach (var track in tracks)
                    {
                        // Null entries are skipped; a failing track call still raises an exception
                        // even though the shipment was already created.
                        if (track != null)
                            AddTrack(shipmentIncrementId, track);
                    }
                }
                // true is returned whenever no exception occurred; the shipment id itself is not
                // handed back.
                return true;
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        void AddTrack(string shipmentIncrementId, MgtOrderTrackInfo track)
        {
            try
            {
                // CarrierCode.Value is read, so each track must have a carrier code set.
                MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderShipmentAddTrack(this.CurrentShop.SHOP_AccessToken, shipmentIncrementId, track.CarrierCode.Value,track.Title,track.TrackingNumber);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        /// <summary>
        /// Builds MgtOrderInfo from an order entity that has already been fetched; GetAddress reads
        /// the billing and shipping addresses field by field, and the customer group name may
        /// trigger a remote lookup.
        /// </summary>
        MgtOrderInfo GetInfo(salesOrderEntity value)
        {
            MgtOrderInfo ret = new MgtOrderInfo();
            ret.UpdatedAt = value.updated_at.ToDateTime();
            ret.BillingAddress = GetAddress(value.billing_address, MgtOrderAdressType.Billing);
            ret.ShippingAddress = GetAddress(value.shipping_address, MgtOrderAdressType.Shipping);
            ret.CustomerName = value.customer_firstname + " " + value.customer_lastname;
            ret.CustomerGroupName = GetCustomerGroupName(value.customer_group_id);
            ret.CustomerEmail = value.customer_email;
            ret.Items = GetOrderItems(value.items);
            ret.StatusHistory = GetStatusHistory(value.status_history);
            // Payment method stays null when the order carries no payment record.
            if (value.payment != null)
                ret.PaymentMethod = value.payment.method;
            return ret;
        }

        /// <summary>
        /// Null history gives null, not an empty array; IsCustomerNotified is true only when
        /// is_customer_notified is exactly "1".
        /// </summary>
        MgtOrderStatusHistory[] GetStatusHistory(salesOrderStatusHistoryEntity[] values)
        {
            if (values != null)
            {
                MgtOrderStatusHistory[] ret = new MgtOrderStatusHistory[values.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = new MgtOrderStatusHistory();
                    ret[i].Comment = values[i].comment;
                    ret[i].CreatedAt = values[i].created_at.ToDateTime();
                    ret[i].Status = GetStatus(values[i].status);
                    ret[i].IsCustomerNotified = values[i].is_customer_notified == "1";
                }
                return ret;
            }
            return null;
        }
        /// <summary>
        /// Null items give null. Ids use int.Parse, so a non-numeric item_id or product_id throws
        /// FormatException, whereas money fields that fail TryParse stay at their defaults.
        /// </summary>
        MgtOrderItem[] GetOrderItems(salesOrderItemEntity[] datas)
        {
            if (datas != null)
            {
                MgtOrderItem[] ret = new MgtOrderItem[datas.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = new MgtOrderItem();
                    ret[i].ItemId = int.Parse(datas[i].item_id);
                    ret[i].ProductId = int.Parse(datas[i].product_id);
                    ret[i].Title = datas[i].name;
                    ret[i].Sku = datas[i].sku;
                    double d;
                    if (double.TryParse(datas[i].base_original_price, out d)) ret[i].Subtotal = d;
                    if (double.TryParse(datas[i].tax_amount, out d)) ret[i].TaxAmount = d;
                    if (double.TryParse(datas[i].discount_amount, out d)) ret[i].DiscountAmount = d;
                    if (double.TryParse(datas[i].row_total, out d)) ret[i].Total = d;
                    if (double.TryParse(datas[i].base_price, out d)) ret[i].Price = d;

                    var t = datas[i].qty_ordered.ToDouble();
                    if (t != null) ret[i].QtyToOrdered = (int)t.Value;
                    t = datas[i].qty_invoiced.ToDouble();
                    if (t != null) ret[i].QtyToInvoice = (int)t.Value;
                    t = datas[i].qty_shipped.ToDouble();
                    if (t != null) ret[i].QtyToShipped = (int)t.Value;
                    t = datas[i].qty_refunded.ToDouble();
                    if (t != null) ret[i].QtyToRefunded = (int)t.Value;

                    ret[i].Options = GetOptions(datas[i].product_options);
                }
                return ret;
            }
            return null;
        }

        private static MgtOrderItemOption[] GetOptions(string json)
        {
            // Matches pairs shaped like s:5:"label";s:5:"Color";s:5:"value";s:3:"Red", giving Key
            // Color from group 2 and Value Red from group 3; \1 requires the value key to carry
            // the same s:5 prefix as the label key. Label and value must be word characters only,
            // and the length before the value must be a single digit, so "Dark red" or a
            // ten-letter value is not picked up.
            var matchs = Regex.Matches(json, "(s:\\s*5):\\s*\"label\";s:.*?\\d:\\s*\"(\\w+)\";\\1:\\s*\"value\";s:\\s*\\d:\\s*\"(\\w+)\"");
            // No matches gives null rather than an empty array.
            if (matchs != null && matchs.Count > 0)
            {
                MgtOrderItemOption[] items = new MgtOrderItemOption[matchs.Count];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new MgtOrderItemOption();
                    items[i].Key = matchs[i].Groups[2].Value;
                    items[i].Value = matchs[i].Groups[3].Value;
                }
                return items;
            }
            return null;
        }

        /// <summary>
        /// Maps Magento status codes to MgtOrderStatus; any other code, including null, falls
        /// through to Canceled.
        /// </summary>
        private static MgtOrderStatus GetStatus(string status)
        {
            switch (status)
            {
                case "canceled":
                    return MgtOrderStatus.Canceled;
                case "closed":
                    return MgtOrderStatus.Closed;
                case "complete":
                    return MgtOrderStatus.Complete;
                case "fraud":
                    return MgtOrderStatus.Fraud;
                case "holded":
                    return MgtOrderStatus.Holded;
                case "payment_review":
                    return MgtOrderStatus.PaymentReview;
                case "pending":
                    return MgtOrderStatus.Pending;
                case "pending_payment":
                    return MgtOrderStatus.PendingPayment;
                case "pending_paypal":
                    return MgtOrderStatus.PendingPayPal;
                case "processing":
                    return MgtOrderStatus.Processing;
            }
            return MgtOrderStatus.Canceled;
        }

        private static MgtOrderAddress GetAddress(salesOrderAddressEntity item, MgtOrderAdressType type)
        {
            // Every address field is copied as given, and the name is joined as first name, a
            // space, then last name.
            return new MgtOrderAddress()
            {
                City = item.city,
                Company = item.company,
                Country = item.country_id,
                Fax = item.fax,
                Name = item.firstname + " " + item.lastname,
                PostCode = item.postcode,
                Region = item.region,
                Street = item.street,
                Telephone = item.telephone,
            };
        }

        #endregion


        #region IMgtOrderApi Members

        [AutoLogin.AutoLogin("CurrentShop")]
        public string Refunded(string orderIncrementId, Entity.MgtOrderItemModify[] datas, string comment, double shippingRefunded, double adjustmentRefund, bool email, bool includeComment)
        {
            try
            {
                // Item quantities and the shipping refund go into the credit memo data as passed.
                salesOrderCreditmemoData data = new salesOrderCreditmemoData();
                data.qtys = ConvertTo(datas);
                data.shipping_amount = shippingRefunded;

                // The sign of adjustmentRefund picks the side: 5 sets adjustment_negative to 5, -3
                // sets adjustment_positive to 3, and 0 sets adjustment_positive to 0.
                if (adjustmentRefund > 0)
                    data.adjustment_negative = adjustmentRefund;
                else
                    data.adjustment_positive = -adjustmentRefund;

                // No refund-to-store-credit amount is sent; the credit memo increment id from the
                // service is returned.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderCreditmemoCreate(this.CurrentShop.SHOP_AccessToken, orderIncrementId, data, comment, email ? 1 : 0, includeComment ? 1 : 0, null);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        #endregion
    }
}
