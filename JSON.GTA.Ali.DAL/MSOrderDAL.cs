/*
 * Keeps a shop's marketplace orders in that shop's SQLite order database and converts them to and
 * from AliOrder object graphs. Reads open a plain connection and select order rows. Assemble then
 * attaches merged-order children, products by platform order number, packets by local order ID,
 * packet products and buyers, in that order, because packet products are matched against products
 * already attached. Writes go through Write, which locks per connection string and commits one
 * transaction only after the whole action returns. Mark and logistics-way lists come from callers:
 * unmatched mark ids are dropped, and unmatched service names get a new way object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 速卖通订单库（店铺的 Order.db，建库脚本 order.txt）。
    /// 订单一行一单：合并订单本身 MERGEFLAG=1、ORDER_ID=0，子订单的 OWNID 指向它的本地 ID；
    /// 包裹挂在 ORDER_AUTOID（合并订单挂在合并订单上），订单产品按平台订单号 ORDER_ID 归属，
    /// 包裹产品以 ORDER_PRODUCT_ID 指向订单产品。
    /// </summary>
    public partial class MSOrderDAL : IMSOrderDAL
    {
        #region 连接
        /// <summary>
        /// Every read and write opens a fresh connection here. A null shop fails with
        /// ArgumentNullException before anything is opened, and Db.OrderScript is passed along with
        /// the shop's order connection string.
        /// </summary>
        private static SQLiteConnection Open(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            return Db.Open(shop.OrderConnectionString, Db.OrderScript);
        }

        /// <summary>
        /// Writers to the same order database are serialized on the object Db.GetLock returns for
        /// its connection string, and each action runs in one transaction. Commit happens only
        /// after action returns its result, so an exception thrown inside action leaves nothing
        /// committed, and the lock is released as the exception leaves the block.
        /// </summary>
        private static T Write<T>(OnlineShop shop, Func<SQLiteConnection, SQLiteTransaction, T> action)
        {
            lock (Db.GetLock(shop.OrderConnectionString))
            {
                using (var connection = Open(shop))
                using (var transaction = connection.BeginTransaction())
                {
                    T result = action(connection, transaction);
                    transaction.Commit();
                    return result;
                }
            }
        }

        /// <summary>
        /// Lets actions without a result share the same lock-and-transaction path by wrapping them
        /// in a function that returns true.
        /// </summary>
        private static void Write(OnlineShop shop, Action<SQLiteConnection, SQLiteTransaction> action)
        {
            Write<bool>(shop, (c, t) => { action(c, t); return true; });
        }

        /// <summary>
        /// Reads take no lock and no transaction. The connection is disposed as soon as action
        /// returns, so action must finish all its queries and return fully built objects, as
        /// LoadOrders does with its List.
        /// </summary>
        private static T Read<T>(OnlineShop shop, Func<SQLiteConnection, T> action)
        {
            using (var connection = Open(shop))
                return action(connection);
        }
        #endregion

        #region 标签、物流方式的文本形式
        /// <summary>
        /// 标签存为 "SeqId:yyyyMMddHHmmss" 以逗号分隔。
        /// </summary>
        public static string MarksToString(IEnumerable<MemberMark> marks)
        {
            // A null sequence is stored as an empty string, which ParseMarks turns back into an
            // empty collection.
            if (marks == null)
                return string.Empty;
            // Null marks are skipped, and a mark without a time is written as its bare SeqId.
            // SeqId 3 without a time and SeqId 5 with one give "3,5:" followed by the 14-digit
            // time.
            return string.Join(",", marks.Where(m => m != null).Select(m =>
                m.MarkDateTime.HasValue ? m.SeqId + ":" + m.MarkDateTime.Value.ToString("yyyyMMddHHmmss") : m.SeqId.ToString()));
        }

        /// <summary>
        /// Rebuilds an order's marks from the stored text, keeping only SeqIds that exist in the
        /// caller's marks array. Null or blank text, or a null array, gives an empty
        /// MarkCollection.
        /// </summary>
        public static MarkCollection ParseMarks(string text, MemberMark[] marks)
        {
            var list = new List<MemberMark>();
            if (!string.IsNullOrWhiteSpace(text) && marks != null)
            {
                foreach (string item in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splitting "5:..." on the colon puts the SeqId in the first part and the
                    // optional time in the second. An entry such as "x" fails the integer parse
                    // and is skipped.
                    string[] parts = item.Split(':');
                    int seqId;
                    if (!int.TryParse(parts[0], out seqId))
                        continue;
                    MemberMark mark = marks.FirstOrDefault(m => m.SeqId == seqId);
                    // Entries whose SeqId is unknown to the caller are dropped. A repeated SeqId
                    // keeps only its first entry, so "3,3:..." yields one mark 3 with no time set
                    // from the text.
                    if (mark == null || list.Any(m => m.SeqId == seqId))
                        continue;
                    // The time is set on the result of Clone(false), not on the element of the
                    // caller's array.
                    mark = mark.Clone(false);
                    DateTime time;
                    // The time is applied only when the second part parses exactly as
                    // yyyyMMddHHmmss in the invariant culture. Otherwise the mark is still added,
                    // just without a time being set.
                    if (parts.Length > 1 && DateTime.TryParseExact(parts[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                        mark.MarkDateTime = time;
                    list.Add(mark);
                }
            }
            return new MarkCollection(list);
        }

        /// <summary>
        /// Resolves a stored service name to a logistics way. A blank name gives null. Otherwise
        /// the caller's list is searched ignoring case; with no match or a null list, a new way is
        /// built so the stored name is kept, and its DisplayName falls back to the service name
        /// when displayName is null.
        /// </summary>
        private static MemberAliLogisticsWay FindLogistics(MemberAliLogisticsWay[] logisticses, string serviceName, string displayName)
        {
            if (string.IsNullOrWhiteSpace(serviceName))
                return null;
            MemberAliLogisticsWay way = logisticses == null ? null : logisticses.FirstOrDefault(l => string.Equals(l.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
            return way ?? new MemberAliLogisticsWay { ServiceName = serviceName, DisplayName = displayName ?? serviceName };
        }
        #endregion

        #region 行与实体
        /// <summary>
        /// Column-to-value map shared by insert and update of ALI_ORDER_INFO; ID is absent because
        /// it is the row key. Enums are stored as ints, and OWNID is null for an order with no
        /// OwnOrder, which the read filters treat as top-level through IFNULL(OWNID,0)=0. The order
        /// row keeps only the buyer's login id, marks go through MarksToString, and Memo goes to
        /// the column named Mome. UpdateBasisOrder removes the local-only keys from this map before
        /// using it.
        /// </summary>
        private static Dictionary<string, object> OrderValues(AliOrder order)
        {
            return new Dictionary<string, object>
            {
                { "MERGEFLAG", order.MergeFlag },
                { "OWNID", order.OwnOrder == null ? (object)null : order.OwnOrder.ID },
                { "LOCALSTATE", (int)order.LocalState },
                { "EXCEPTIONINFO", order.ExceptionInfo },
                { "ORDER_ID", order.OrderID },
                { "PRODUCT_AMOUNT", order.ProductAmount },
                { "SHIPPING_COST", order.ShippingCost },
                { "ADJUST_PRICE", order.AdjustPrice },
                { "ORDERAMOUNT", order.OrderAmount },
                { "ESCROW_FEE", order.EscrowFee },
                { "PAID_TO_YOU", order.PayToYou },
                { "RECEIVED_MONEY", order.PayAmount },
                { "PAYMENT_METHOD", order.PaymentMethod },
                { "IBAN", order.IBAN },
                { "ORDER_DATE_BEGIN", order.OrderBeginDate },
                { "PAYTIME", order.OrderPayTime },
                { "REFUNDDATE", order.RefundDate },
                { "EXPIREDDATE", order.ExpiredDate },
                { "REFUND_AMOUNT", order.RefundAmount },
                { "REFUND_REMARK", order.RefundRemark },
                { "ORDER_ONLINE_STATUS", (int)order.OrderState },
                { "IS_DELETE", order.IsDelete },
                { "SELLEROPERATORLOGINID", order.SellerOperatorLoginId },
                { "LOANSTATUS", order.LoanStatus },
                { "LOANTIME", order.LoanTime },
                { "LOANAMOUNT", order.LoanAmount },
                { "DETAILADDRESS", order.DetailAddress },
                { "DETAILADDRESS1", order.DetailAddress1 },
                { "CITY", order.City },
                { "PROVINCE", order.Province },
                { "COUNTY", order.Country },
                { "COUNTY_CODE", order.CountryCode },
                { "ZIP", order.ZIP },
                { "CONTACTNAME", order.ContactName },
                { "MOBILE", order.Mobile },
                { "FAX", order.Fax },
                { "INITORDERAMOUNT", order.InitOrderAmount },
                { "FROZENSTATUS", (int)order.FrozenStatus },
                { "FUNDSTATUS", order.FundStatus },
                { "SENDGOODSTIME", order.SendGoodsTime },
                { "BUYER_LOGINID", order.BuyerInfo == null ? null : order.BuyerInfo.LoginId },
                { "LOCAL_REMARK", order.LocalRemark },
                { "PHONE_COUNTRY", order.PhoneCountry },
                { "PHONE_AREA", order.PhoneArea },
                { "PHONE_NUMBER", order.PhoneNumber },
                { "Marks", MarksToString(order.Marks) },
                { "MsgCount", order.MsgCount },
                { "MsgReadCount", order.MsgReadCount },
                { "IssueStatus", (int)order.IssueStatus },
                { "IsException", order.IsMarksContaiException },
                { "SellerOperator", order.SellerOperator },
                { "OrderGmtReceived", order.OrderGmtReceived },
                { "OrderReceivedStatus", order.OrderReceivedStatus },
                { "GmtTradeEnd", order.GmtTradeEnd },
                { "EstimateFreight", order.EstimateFreight },
                { "CurrencyCode", order.CurrencyCode },
                { "GmtModified", order.GmtModified },
                { "Mome", order.Memo },
                { "IsCod", order.IsCod },
                { "DutyCpf", order.DutyCpf },
                { "TaxAmount", order.TaxAmount },
                { "NoTaxAmount", order.NoTaxAmount },
                { "Oaid", order.Oaid },
                { "EuVat", order.EuVat },
                { "NewOrderOnlineStatus", order.NewOrderOnlineState.HasValue ? (int)order.NewOrderOnlineState.Value : (int?)null },
            };
        }

        /// <summary>
        /// Copies one ALI_ORDER_INFO row onto order. It sets none of OwnOrder, ChildOrders,
        /// products or packets; Assemble fills those afterwards.
        /// </summary>
        private static void FillOrder(AliOrder order, DataRow row, MemberMark[] marks)
        {
            order.ID = Db.Int(row, "ID");
            order.MergeFlag = Db.Bool(row, "MERGEFLAG");
            order.LocalState = Db.Enum(row, "LOCALSTATE", AliOrderLocalState.None);
            order.ExceptionInfo = Db.Str(row, "EXCEPTIONINFO");
            order.OrderID = Db.Long(row, "ORDER_ID");
            order.ProductAmount = Db.Dbl(row, "PRODUCT_AMOUNT");
            order.ShippingCost = Db.Dbl(row, "SHIPPING_COST");
            order.AdjustPrice = Db.Dbl(row, "ADJUST_PRICE");
            order.OrderAmount = Db.Dbl(row, "ORDERAMOUNT");
            order.EscrowFee = Db.Dbl(row, "ESCROW_FEE");
            order.PayToYou = Db.Dbl(row, "PAID_TO_YOU");
            order.PayAmount = Db.Dbl(row, "RECEIVED_MONEY");
            order.PaymentMethod = Db.Str(row, "PAYMENT_METHOD");
            order.IBAN = Db.Str(row, "IBAN");
            // A null ORDER_DATE_BEGIN is read as DateTime.MinValue, so every loaded order has a
            // begin date.
            order.OrderBeginDate = Db.Date(row, "ORDER_DATE_BEGIN") ?? DateTime.MinValue;
            order.OrderPayTime = Db.Date(row, "PAYTIME");
            order.RefundDate = Db.Date(row, "REFUNDDATE");
            order.ExpiredDate = Db.Date(row, "EXPIREDDATE");
            order.RefundAmount = Db.Dbl(row, "REFUND_AMOUNT");
            order.RefundRemark = Db.Str(row, "REFUND_REMARK");
            order.OrderState = Db.Enum(row, "ORDER_ONLINE_STATUS", AliOrderState.All);
            order.IsDelete = Db.Bool(row, "IS_DELETE");
            order.SellerOperatorLoginId = Db.Str(row, "SELLEROPERATORLOGINID");
            order.LoanStatus = Db.Str(row, "LOANSTATUS");
            order.LoanTime = Db.Date(row, "LOANTIME");
            order.LoanAmount = Db.Dbl(row, "LOANAMOUNT");
            order.DetailAddress = Db.Str(row, "DETAILADDRESS");
            order.DetailAddress1 = Db.Str(row, "DETAILADDRESS1");
            order.City = Db.Str(row, "CITY");
            order.Province = Db.Str(row, "PROVINCE");
            order.Country = Db.Str(row, "COUNTY");
            order.CountryCode = Db.Str(row, "COUNTY_CODE");
            order.ZIP = Db.Str(row, "ZIP");
            order.ContactName = Db.Str(row, "CONTACTNAME");
            order.Mobile = Db.Str(row, "MOBILE");
            order.Fax = Db.Str(row, "FAX");
            order.InitOrderAmount = Db.Dbl(row, "INITORDERAMOUNT");
            order.FrozenStatus = Db.Enum(row, "FROZENSTATUS", default(FrozenStatus));
            order.FundStatus = Db.Str(row, "FUNDSTATUS");
            order.SendGoodsTime = Db.Date(row, "SENDGOODSTIME");
            order.LocalRemark = Db.Str(row, "LOCAL_REMARK");
            // When BUYER_LOGINID is set, BuyerInfo gets a new object holding only the login id.
            // Assemble reads that id back through BuyerLoginIdForLoad and swaps in the full buyer
            // row. With an empty value, BuyerInfo is left as it was.
            string loginId = Db.Str(row, "BUYER_LOGINID");
            if (!string.IsNullOrEmpty(loginId))
                order.BuyerInfo = new BuyerPersonInfo(order.CurrentShop) { LoginId = loginId };
            order.PhoneCountry = Db.Str(row, "PHONE_COUNTRY");
            order.PhoneArea = Db.Str(row, "PHONE_AREA");
            order.PhoneNumber = Db.Str(row, "PHONE_NUMBER");
            // Marks are resolved against the caller's marks array, so a null array leaves the
            // order with an empty collection.
            order.Marks = ParseMarks(Db.Str(row, "Marks"), marks);
            order.MsgCount = Db.Int(row, "MsgCount");
            order.MsgReadCount = Db.Int(row, "MsgReadCount");
            order.IssueStatus = Db.Enum(row, "IssueStatus", default(IssueStatus));
            order.SellerOperator = Db.Str(row, "SellerOperator");
            order.OrderGmtReceived = Db.Date(row, "OrderGmtReceived");
            order.OrderReceivedStatus = Db.Str(row, "OrderReceivedStatus");
            order.GmtTradeEnd = Db.Date(row, "GmtTradeEnd");
            order.EstimateFreight = Db.Dbl(row, "EstimateFreight");
            order.CurrencyCode = Db.Str(row, "CurrencyCode");
            order.GmtModified = Db.Date(row, "GmtModified");
            order.Memo = Db.Str(row, "Mome");
            order.IsCod = Db.Bool(row, "IsCod");
            order.DutyCpf = Db.Str(row, "DutyCpf");
            order.TaxAmount = Db.Dbl(row, "TaxAmount");
            order.NoTaxAmount = Db.Dbl(row, "NoTaxAmount");
            order.Oaid = Db.Str(row, "Oaid");
            order.EuVat = Db.Dbl(row, "EuVat");
            // Stays null unless Db.Has reports a value in this column, which keeps an absent state
            // apart from AliOrderState.All.
            order.NewOrderOnlineState = Db.Has(row, "NewOrderOnlineStatus") ? Db.Enum(row, "NewOrderOnlineStatus", AliOrderState.All) : (AliOrderState?)null;
        }

        /// <summary>
        /// orderId is a parameter rather than read from product, so callers choose the platform
        /// order number the row is filed under: InsertProducts prefers the product's own order,
        /// while SaveProducts uses the order being saved. Logistics keeps only the service name,
        /// which ReadProduct resolves again through FindLogistics, and tags are joined with commas.
        /// </summary>
        private static Dictionary<string, object> ProductValues(AliOrderProduct product, long orderId)
        {
            return new Dictionary<string, object>
            {
                { "ORDER_ID", orderId },
                { "REMARK", product.Remark },
                { "LOGISTICS_NAME", product.Logistics == null ? null : product.Logistics.ServiceName },
                { "LOT_NUM", product.LotNum },
                { "TOTAL_AMOUNT", product.TotalAmount },
                { "PRODUCT_SNAPURL", product.ProductSnapUrl },
                { "SKU", product.SKU },
                { "DELIVERYTIME", product.DeliveryTime },
                { "PRODUCT_ID", product.ProductID },
                { "PRODUCT_IMAGE_PATH", product.ProductRelativeImagePath },
                { "PRODUCT_NAME", product.ProductName },
                { "FREIGHTCOMMITDAY", product.FreightCommitDay },
                { "STORECODE", product.StoreCode },
                { "UNITPRICE", product.ProductUnitPrice },
                { "QUANTITY", product.Quantity },
                { "PRODUCT_UNIT", product.ProductUnit },
                { "PRODUCT_IMAGE_URL", product.ProductImageUrl },
                { "IsCustomOrderPro", product.IsCustomOrderPro },
                { "ChildId", product.ChildId },
                { "SellerOperator", product.SellerOperator },
                { "UnitWeight", product.UnitWeight },
                { "CategoryId", product.CategoryId },
                { "PackageWidth", product.PackageWidth },
                { "PackageLength", product.PackageLength },
                { "PackageHeight", product.PackageHeight },
                { "ENDeclareName", product.ENDeclareName },
                { "CHDeclareName", product.CHDeclareName },
                { "UnitCost", product.UnitCost },
                { "DeclaredWeight", product.DeclaredWeight },
                { "DeclaredValue", product.DeclaredValue },
                { "SendGoodsOperator", (int)product.SendGoodsOperator },
                { "TAGS", product.Tags == null ? null : string.Join(",", product.Tags) },
                { "AfflicateFeeRate", product.AfflicateFeeRate },
                { "IsBattery", product.IsBattery },
                { "IsLiquid", product.IsLiquid },
                { "IsPureBattery", product.IsPureBattery },
                { "IsBreakable", product.IsBreakable },
                { "ContainsSpecialGoods", product.ContainsSpecialGoods },
                { "AlreadyTaxed", (int)product.AlreadyTaxed },
                { "OrderSortId", product.OrderSortId },
                { "OldProductId", product.OldProductId },
            };
        }

        /// <summary>
        /// Unit price, total, quantity, image URL and the custom flag go through the
        /// AliOrderProduct constructor together with the owning order; the remaining fields are
        /// assigned afterwards.
        /// </summary>
        private static AliOrderProduct ReadProduct(OnlineShop shop, AliOrder order, DataRow row, MemberAliLogisticsWay[] logisticses)
        {
            var product = new AliOrderProduct(shop, order, Db.Dbl(row, "UNITPRICE"), Db.Dbl(row, "TOTAL_AMOUNT"), Db.Int(row, "QUANTITY"),
                Db.Str(row, "PRODUCT_IMAGE_URL"), Db.Bool(row, "IsCustomOrderPro"));
            product.ID = Db.Int(row, "ID");
            product.Remark = Db.Str(row, "REMARK");
            // No display name is stored for a product's logistics, so a service name missing from
            // the caller's list comes back with the service name as its DisplayName.
            product.Logistics = FindLogistics(logisticses, Db.Str(row, "LOGISTICS_NAME"), null);
            product.LotNum = Db.Int(row, "LOT_NUM");
            product.ProductSnapUrl = Db.Str(row, "PRODUCT_SNAPURL");
            product.SKU = Db.Str(row, "SKU");
            product.DeliveryTime = Db.Str(row, "DELIVERYTIME");
            product.ProductID = Db.Long(row, "PRODUCT_ID");
            product.ProductRelativeImagePath = Db.Str(row, "PRODUCT_IMAGE_PATH");
            product.ProductName = Db.Str(row, "PRODUCT_NAME");
            product.FreightCommitDay = Db.Int(row, "FREIGHTCOMMITDAY");
            product.StoreCode = Db.Str(row, "STORECODE");
            product.ProductUnit = Db.Str(row, "PRODUCT_UNIT");
            product.ChildId = Db.Long(row, "ChildId");
            product.SellerOperator = Db.Str(row, "SellerOperator");
            product.UnitWeight = Db.DblN(row, "UnitWeight");
            product.CategoryId = Db.Long(row, "CategoryId");
            product.PackageWidth = Db.Int(row, "PackageWidth");
            product.PackageLength = Db.Int(row, "PackageLength");
            product.PackageHeight = Db.Int(row, "PackageHeight");
            product.ENDeclareName = Db.Str(row, "ENDeclareName");
            product.CHDeclareName = Db.Str(row, "CHDeclareName");
            product.UnitCost = Db.Dbl(row, "UnitCost");
            product.DeclaredWeight = Db.DblN(row, "DeclaredWeight");
            product.DeclaredValue = Db.Dbl(row, "DeclaredValue");
            product.SendGoodsOperator = Db.Enum(row, "SendGoodsOperator", default(SendGoodsOperator));
            string tags = Db.Str(row, "TAGS");
            // Tags are never null after loading. An empty column gives an empty array, and empty
            // pieces such as the middle one in "a,,b" are dropped.
            product.Tags = string.IsNullOrEmpty(tags) ? new string[0] : tags.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            product.AfflicateFeeRate = Db.Str(row, "AfflicateFeeRate");
            product.IsBattery = Db.Bool(row, "IsBattery");
            product.IsLiquid = Db.Bool(row, "IsLiquid");
            product.IsPureBattery = Db.Bool(row, "IsPureBattery");
            product.IsBreakable = Db.Bool(row, "IsBreakable");
            product.ContainsSpecialGoods = Db.Bool(row, "ContainsSpecialGoods");
            product.AlreadyTaxed = Db.Enum(row, "AlreadyTaxed", default(AlreadyTaxedType));
            product.OrderSortId = Db.Int(row, "OrderSortId");
            product.OldProductId = Db.Long(row, "OldProductId");
            return product;
        }

        /// <summary>
        /// Packets are keyed by ORDER_AUTOID, the local ID of the order that ships them, not by
        /// platform order number. Both logistics names are stored so ReadPacket can rebuild a way
        /// missing from the caller's list. IsRefund is stored as an int, and LogisticsJson holds
        /// the output of GetPackageLogisticsJsonString. A TrackingExpirationTime of
        /// DateTime.MinValue is stored as null.
        /// </summary>
        private static Dictionary<string, object> PacketValues(OrderPacketInfo packet, int orderAutoId)
        {
            return new Dictionary<string, object>
            {
                { "PACKAGE_CODE", packet.PackageCode },
                { "ORDER_AUTOID", orderAutoId },
                { "LOGISTICS_DISPLAY_NAME", packet.Logistics == null ? null : packet.Logistics.DisplayName },
                { "LOGISTICS_SERVICE_NAME", packet.Logistics == null ? null : packet.Logistics.ServiceName },
                { "GOODSSENDTIME", packet.GoodsSendTime },
                { "TRACKINGNUMBER", packet.TrackingNumber },
                { "RECEIVESTATUS", packet.ReceiveStatus },
                { "MEMO", packet.Memo },
                { "THIRDPARTY_LOGISTICS", packet.ThirdpartyLogistics },
                { "TRACKING_WEBSITE", packet.TrackingWebsite },
                { "ERROR_MESSAGE", packet.ErrorMessage },
                { "SUBMIT_SUCCESS_ORDERS", packet.SubmitSuccessOrders },
                { "IS_SUBMIT", packet.IsSubmit },
                { "WEIGHT", packet.Weight },
                { "FREIGHT", packet.Freight },
                { "PostAccountId", packet.PostAccountId },
                { "PostAccountName", packet.PostAccountName },
                { "PostAccountAddress", packet.PostAccountAddress },
                { "ReturnPostOffice", packet.ReturnPostOffice },
                { "DeclareValue", packet.DeclareValue },
                { "GmtReceived", packet.GmtReceived },
                { "DeliveryCount", packet.DeliveryCount },
                { "LogisticsCompany", (int)packet.LogisticsCompany },
                { "LogisticsChannel", packet.LogisticsChannel },
                { "LogisticsClientAccountId", packet.LogisticsClientAccountId },
                { "DRPError", packet.DRPErrorMessage },
                { "PreferredChannel", packet.PreferredChannel },
                { "EstimateFreight", packet.EstimateFreight },
                { "DomesticTrackingNo", packet.DomesticTrackingNo },
                { "DomesticLogisticsCompanyId", packet.DomesticLogisticsCompanyId },
                { "DomesticLogisticsCompany", packet.DomesticLogisticsCompany },
                { "IsRefund", Convert.ToInt32(packet.IsRefund) },
                { "IsPickup", packet.IsPickup },
                { "IsContainsBattery", packet.IsContainsBattery },
                { "IsAneroidMarkup", packet.IsAneroidMarkup },
                { "IsOnlyBattery", packet.IsOnlyBattery },
                { "SenderAddress", packet.SenderAddress },
                { "PickUpAddress", packet.PickUpAddress },
                { "RefundAddress", packet.RefundAddress },
                { "IsBreakable", packet.IsBreakable },
                { "LOGISTICS_ONLINEDELIVERYTIME", packet.LogisticsOnlineDeliveryTime },
                { "LogisticsJson", packet.GetPackageLogisticsJsonString() },
                { "SendGoodsOperator", (int)packet.SendGoodsOperator },
                { "FreightCurrency", packet.FreightCurrency },
                { "OldTrackingNumber", packet.OldTrackingNumber },
                { "IsReceipt", packet.IsReceipt },
                { "IsInsure", packet.IsInsure },
                { "InsuranceValue", packet.InsuranceValue },
                { "LogisticsCarrier", packet.LogisticsCarrier },
                { "TrackingExpirationTime", packet.TrackingExpirationTime == DateTime.MinValue ? (DateTime?)null : packet.TrackingExpirationTime },
                { "ContainsSpecialGoods", packet.ContainsSpecialGoods },
                { "ActualCarrier", packet.ActualCarrier },
            };
        }

        /// <summary>
        /// Rebuilds one packet for order from an ALI_ORDER_PACKET row. PackageID is the row's ID,
        /// which is the value ALI_PACKET_PRODUCT.PACKET_ID refers to.
        /// </summary>
        private static OrderPacketInfo ReadPacket(AliOrder order, DataRow row, MemberAliLogisticsWay[] logisticses)
        {
            var packet = new OrderPacketInfo(order);
            packet.PackageID = Db.Long(row, "ID");
            packet.PackageCode = Db.Str(row, "PACKAGE_CODE");
            // Unlike products, packets pass on their stored display name, so an unknown service
            // keeps its recorded DisplayName.
            packet.Logistics = FindLogistics(logisticses, Db.Str(row, "LOGISTICS_SERVICE_NAME"), Db.Str(row, "LOGISTICS_DISPLAY_NAME"));
            packet.GoodsSendTime = Db.Date(row, "GOODSSENDTIME");
            packet.TrackingNumber = Db.Str(row, "TRACKINGNUMBER");
            packet.ReceiveStatus = Db.Str(row, "RECEIVESTATUS");
            packet.Memo = Db.Str(row, "MEMO");
            packet.ThirdpartyLogistics = Db.Str(row, "THIRDPARTY_LOGISTICS");
            packet.TrackingWebsite = Db.Str(row, "TRACKING_WEBSITE");
            packet.ErrorMessage = Db.Str(row, "ERROR_MESSAGE");
            packet.SubmitSuccessOrders = Db.Str(row, "SUBMIT_SUCCESS_ORDERS");
            packet.IsSubmit = Db.Bool(row, "IS_SUBMIT");
            packet.Weight = Db.DblN(row, "WEIGHT");
            packet.Freight = Db.DblN(row, "FREIGHT");
            packet.PostAccountId = Db.Str(row, "PostAccountId");
            packet.PostAccountName = Db.Str(row, "PostAccountName");
            packet.PostAccountAddress = Db.Str(row, "PostAccountAddress");
            packet.ReturnPostOffice = Db.Str(row, "ReturnPostOffice");
            packet.DeclareValue = Db.Dbl(row, "DeclareValue");
            packet.GmtReceived = Db.Date(row, "GmtReceived");
            packet.DeliveryCount = Db.Int(row, "DeliveryCount");
            packet.LogisticsCompany = Db.Enum(row, "LogisticsCompany", default(LogisticsCompany));
            packet.LogisticsChannel = Db.Str(row, "LogisticsChannel");
            packet.LogisticsClientAccountId = Db.Long(row, "LogisticsClientAccountId");
            packet.DRPErrorMessage = Db.Str(row, "DRPError");
            packet.DomesticTrackingNo = Db.Str(row, "DomesticTrackingNo");
            packet.DomesticLogisticsCompanyId = Db.Long(row, "DomesticLogisticsCompanyId");
            packet.DomesticLogisticsCompany = Db.Str(row, "DomesticLogisticsCompany");
            packet.IsPickup = Db.Bool(row, "IsPickup");
            packet.IsContainsBattery = Db.Bool(row, "IsContainsBattery");
            packet.IsAneroidMarkup = Db.Bool(row, "IsAneroidMarkup");
            packet.IsOnlyBattery = Db.Bool(row, "IsOnlyBattery");
            packet.SenderAddress = Db.Long(row, "SenderAddress");
            packet.PickUpAddress = Db.Long(row, "PickUpAddress");
            packet.RefundAddress = Db.Long(row, "RefundAddress");
            packet.IsBreakable = Db.Bool(row, "IsBreakable");
            packet.LogisticsOnlineDeliveryTime = Db.Date(row, "LOGISTICS_ONLINEDELIVERYTIME");
            packet.SendGoodsOperator = Db.Enum(row, "SendGoodsOperator", default(SendGoodsOperator));
            packet.FreightCurrency = Db.Str(row, "FreightCurrency");
            packet.OldTrackingNumber = Db.Str(row, "OldTrackingNumber");
            packet.IsReceipt = Db.Bool(row, "IsReceipt");
            packet.IsInsure = Db.Bool(row, "IsInsure");
            packet.InsuranceValue = Db.Dbl(row, "InsuranceValue");
            packet.LogisticsCarrier = Db.Str(row, "LogisticsCarrier");
            // Null reads as DateTime.MinValue, the same value PacketValues turns into null, so
            // this field round-trips.
            packet.TrackingExpirationTime = Db.Date(row, "TrackingExpirationTime") ?? DateTime.MinValue;
            packet.ContainsSpecialGoods = Db.Bool(row, "ContainsSpecialGoods");
            packet.ActualCarrier = Db.Str(row, "ActualCarrier");
            // 其余物流字段（优选渠道、地址、保险等）以 JSON 存在 LogisticsJson
            packet.SetPackageForJsonString(Db.Str(row, "LogisticsJson"));
            // These two assignments come after the JSON is applied, so the column values are what
            // the packet ends up with. PreferredChannel is overwritten only when Db.Has reports
            // the column; otherwise it keeps whatever value it had after the JSON was applied.
            if (Db.Has(row, "PreferredChannel"))
                packet.PreferredChannel = Db.Str(row, "PreferredChannel");
            // EstimateFreight is always taken from its column, even though the JSON was applied
            // first.
            packet.EstimateFreight = Db.Dbl(row, "EstimateFreight");
            return packet;
        }

        /// <summary>
        /// Besides the direct link ORDER_PRODUCT_ID, the row keeps the product's order number,
        /// product id, store code and SKU. ReadPacketProduct uses these to find the product when
        /// the direct link no longer matches, for example after SaveProducts inserts a product
        /// again under a new ID. An item with no Product is stored with zero ids and null codes.
        /// </summary>
        private static Dictionary<string, object> PacketProductValues(PacketOrderProduct item, long packetId)
        {
            return new Dictionary<string, object>
            {
                { "PACKET_ID", packetId },
                { "ORDER_ID", item.OrderID },
                { "PRODUCTID", item.Product == null ? 0 : item.Product.ProductID },
                { "ORDER_PRODUCT_ID", item.Product == null ? 0 : item.Product.ID },
                { "STORECODE", item.Product == null ? null : item.Product.StoreCode },
                { "SKU", item.Product == null ? null : item.Product.SKU },
                { "QUANTITY", item.Quantity },
                { "OUTOFSTOCK_NUM", item.OutOfStockNum },
                { "IsSubmitSuccess", item.IsSubmitSuccess },
            };
        }

        /// <summary>
        /// Builds a buyer from an ALI_BUYER_PERSONINFO row. BlackListCount stays null unless Db.Has
        /// reports a value, so an unknown count differs from zero.
        /// </summary>
        private static BuyerPersonInfo ReadBuyer(OnlineShop shop, DataRow row)
        {
            var buyer = new BuyerPersonInfo(shop);
            buyer.LoginId = Db.Str(row, "LOGINID");
            buyer.FirstName = Db.Str(row, "FIRSTNAME");
            buyer.LastName = Db.Str(row, "LASTNAME");
            buyer.CountryCode = Db.Str(row, "COUNTRY");
            buyer.Email = Db.Str(row, "EMAIL");
            buyer.MsgCount = Db.Int(row, "MsgCount");
            buyer.MsgReadCount = Db.Int(row, "MsgReadCount");
            buyer.AccountLevel = Db.Str(row, "AccountLevel");
            buyer.BlackListCount = Db.Has(row, "BlackListCount") ? Db.Int(row, "BlackListCount") : (int?)null;
            return buyer;
        }
        #endregion

        #region 读取订单
        /// <summary>
        /// Ends in a space so a WHERE clause can be appended directly.
        /// </summary>
        private const string OrderSelect = "SELECT * FROM ALI_ORDER_INFO ";

        /// <summary>
        /// 读出订单行（只是顶层订单：不是合并订单的子订单），再装配子订单、产品、包裹、买家。
        /// </summary>
        private static List<AliOrder> LoadOrders(OnlineShop shop, SQLiteConnection connection, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, string where, object parameters)
        {
            // The where text is concatenated as given, and its values are bound from parameters.
            DataTable table = Db.Query(connection, OrderSelect + where, parameters);
            var orders = new List<AliOrder>();
            foreach (DataRow row in table.Rows)
            {
                var order = new AliOrder(shop);
                // Every order row is filled before Assemble runs, because Assemble groups orders
                // by the MergeFlag, ID and OrderID read here.
                FillOrder(order, row, marks);
                orders.Add(order);
            }
            // Assemble runs on the same open connection, so all related rows are read before Read
            // disposes it.
            Assemble(shop, connection, orders, marks, logisticses);
            return orders;
        }

        /// <summary>
        /// Attaches everything that hangs off the given orders using a fixed number of queries
        /// rather than one per order: merged-order children, products, packets and their products,
        /// then buyers. The steps depend on each other. Children must be loaded before products so
        /// their products are fetched too, and products must be attached before packet products
        /// because ReadPacketProduct matches against the order's OrderProducts.
        /// </summary>
        private static void Assemble(OnlineShop shop, SQLiteConnection connection, List<AliOrder> orders, MemberMark[] marks, MemberAliLogisticsWay[] logisticses)
        {
            // An empty list returns at once, so no query runs.
            if (orders.Count == 0)
                return;
            // 合并订单的子订单
            var merged = orders.Where(o => o.MergeFlag).ToList();
            // allOrders grows to include child orders. Products and buyers are loaded for
            // allOrders, while packets are loaded only for the orders passed in.
            var allOrders = new List<AliOrder>(orders);
            if (merged.Count > 0)
            {
                // One query fetches the children of every merged order at once; the IDs are
                // integers joined straight into the IN list.
                DataTable children = Db.Query(connection, OrderSelect + string.Format("WHERE OWNID IN ({0})", string.Join(",", merged.Select(o => o.ID))));
                foreach (var parent in merged)
                {
                    var list = new List<AliOrder>();
                    foreach (DataRow row in children.Rows)
                    {
                        // Each parent scans all fetched child rows and keeps those whose OWNID is
                        // its own ID.
                        if (Db.Long(row, "OWNID") != parent.ID)
                            continue;
                        var child = new AliOrder(shop);
                        FillOrder(child, row, marks);
                        child.OwnOrder = parent;
                        list.Add(child);
                    }
                    // A merged order with no child rows gets an empty array, not null.
                    parent.ChildOrders = list.ToArray();
                    allOrders.AddRange(list);
                }
            }

            // 产品（按平台订单号）
            var byOrderId = allOrders.Where(o => o.OrderID > 0).GroupBy(o => o.OrderID).ToDictionary(g => g.Key, g => g.First());
            var products = new Dictionary<long, List<AliOrderProduct>>();
            // Order numbers are queried 500 at a time, so 1200 numbers take three queries of 500,
            // 500 and 200. byOrderId holds only orders with a positive OrderID, which leaves out
            // merged orders filed with ORDER_ID 0. For a repeated number it keeps the first order.
            foreach (var chunk in Chunk(byOrderId.Keys.ToList(), 500))
            {
                // ORDER BY ID returns products in the order their rows were inserted.
                DataTable table = Db.Query(connection, string.Format("SELECT * FROM ALI_ORDER_PRODUCT WHERE ORDER_ID IN ({0}) ORDER BY ID", string.Join(",", chunk)));
                foreach (DataRow row in table.Rows)
                {
                    long orderId = Db.Long(row, "ORDER_ID");
                    AliOrder owner;
                    // Rows whose ORDER_ID is not among the loaded orders are skipped.
                    if (!byOrderId.TryGetValue(orderId, out owner))
                        continue;
                    List<AliOrderProduct> list;
                    if (!products.TryGetValue(orderId, out list))
                        products[orderId] = list = new List<AliOrderProduct>();
                    // Each product's owning order is the entry in byOrderId, so for a child order
                    // the owner is the child, not the merged parent.
                    list.Add(ReadProduct(shop, owner, row, logisticses));
                }
            }
            // Every non-merged order gets an array, empty when it has no product rows. Orders
            // sharing an OrderID receive the same product objects.
            foreach (var order in allOrders.Where(o => !o.MergeFlag))
            {
                List<AliOrderProduct> list;
                order.OrderProducts = products.TryGetValue(order.OrderID, out list) ? list.ToArray() : new AliOrderProduct[0];
            }
            // A merged order owns no product rows of its own. Its OrderProducts is its children's
            // products joined in ChildOrders order, which is why this runs after the children's
            // arrays are set.
            foreach (var parent in merged)
                parent.OrderProducts = (parent.ChildOrders ?? new AliOrder[0]).SelectMany(c => c.OrderProducts ?? new AliOrderProduct[0]).ToArray();

            // 包裹与包裹产品
            var owners = orders.ToDictionary(o => (long)o.ID);
            // Packets are fetched by the local IDs of the orders passed in. Child orders are not
            // keys here and get no packet list.
            DataTable packets = Db.Query(connection, string.Format("SELECT * FROM ALI_ORDER_PACKET WHERE ORDER_AUTOID IN ({0}) ORDER BY ID", string.Join(",", owners.Keys)));
            var packetList = new Dictionary<long, List<OrderPacketInfo>>();
            var packetById = new Dictionary<long, OrderPacketInfo>();
            foreach (DataRow row in packets.Rows)
            {
                AliOrder owner;
                if (!owners.TryGetValue(Db.Long(row, "ORDER_AUTOID"), out owner))
                    continue;
                // ReadPacket receives the owner, whose OrderProducts are already set;
                // ReadPacketProduct needs them later.
                var packet = ReadPacket(owner, row, logisticses);
                List<OrderPacketInfo> list;
                if (!packetList.TryGetValue(owner.ID, out list))
                    packetList[owner.ID] = list = new List<OrderPacketInfo>();
                list.Add(packet);
                // packetById links packet-product rows to their packet by PackageID.
                packetById[packet.PackageID] = packet;
            }
            // With no packets, the packet-product query is skipped.
            if (packetById.Count > 0)
            {
                var packetProducts = new Dictionary<long, List<PacketOrderProduct>>();
                DataTable rows = Db.Query(connection, string.Format("SELECT * FROM ALI_PACKET_PRODUCT WHERE PACKET_ID IN ({0}) ORDER BY ID", string.Join(",", packetById.Keys)));
                foreach (DataRow row in rows.Rows)
                {
                    OrderPacketInfo packet;
                    if (!packetById.TryGetValue(Db.Long(row, "PACKET_ID"), out packet))
                        continue;
                    // Rows whose product cannot be found on the shipping order come back null and
                    // are left out.
                    var item = ReadPacketProduct(shop, packet, row);
                    if (item == null)
                        continue;
                    List<PacketOrderProduct> list;
                    if (!packetProducts.TryGetValue(packet.PackageID, out list))
                        packetProducts[packet.PackageID] = list = new List<PacketOrderProduct>();
                    list.Add(item);
                }
                foreach (var packet in packetById.Values)
                {
                    List<PacketOrderProduct> list;
                    // Each loaded packet gets an array, empty when it has no item rows.
                    packet.PacketOrderProductList = packetProducts.TryGetValue(packet.PackageID, out list) ? list.ToArray() : new PacketOrderProduct[0];
                }
            }
            foreach (var order in orders)
            {
                List<OrderPacketInfo> list;
                // Each order passed in gets a packet array, empty when none were found.
                order.OrderPacketInfoList = packetList.TryGetValue(order.ID, out list) ? list.ToArray() : new OrderPacketInfo[0];
            }

            // 买家
            var loginIds = allOrders.Select(o => o.BuyerLoginIdForLoad()).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList();
            // Login ids are looked up ignoring case.
            var buyers = new Dictionary<string, BuyerPersonInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var chunk in Chunk(loginIds, 500))
            {
                // Login ids are text, so each chunk of up to 500 is bound as named parameters @p0,
                // @p1 and so on, rather than joined into the SQL.
                var parameters = new Dictionary<string, object>();
                for (int i = 0; i < chunk.Count; i++)
                    parameters["p" + i] = chunk[i];
                DataTable table = Db.Query(connection, string.Format("SELECT * FROM ALI_BUYER_PERSONINFO WHERE LOGINID IN ({0})", string.Join(",", parameters.Keys.Select(k => "@" + k))), parameters);
                foreach (DataRow row in table.Rows)
                {
                    var buyer = ReadBuyer(shop, row);
                    // If two stored rows share a login id in any casing, the later one wins.
                    buyers[buyer.LoginId] = buyer;
                }
            }
            foreach (var order in allOrders)
            {
                string loginId = order.BuyerLoginIdForLoad();
                if (string.IsNullOrEmpty(loginId))
                    continue;
                BuyerPersonInfo buyer;
                // An order whose buyer has no stored row keeps a buyer with only the login id.
                // That buyer is cached so later orders with the same id share it.
                if (!buyers.TryGetValue(loginId, out buyer))
                {
                    buyer = new BuyerPersonInfo(shop) { LoginId = loginId };
                    buyers[loginId] = buyer;
                }
                // Orders with the same login id end up with the same BuyerPersonInfo object.
                order.BuyerInfo = buyer;
            }
            foreach (var parent in merged)
            {
                // A merged order without a buyer of its own takes its first child's buyer.
                if (parent.BuyerInfo == null && parent.ChildOrders != null && parent.ChildOrders.Length > 0)
                    parent.BuyerInfo = parent.ChildOrders[0].BuyerInfo;
            }
        }

        /// <summary>
        /// Finds the order product that a packet-product row refers to, among the products of the
        /// packet's ShipOrder. A positive ORDER_PRODUCT_ID is matched against product IDs first.
        /// Failing that, the first product with the same order number, product id, store code and
        /// SKU is taken, with null codes compared as empty strings. No match gives null, which
        /// Assemble drops.
        /// </summary>
        private static PacketOrderProduct ReadPacketProduct(OnlineShop shop, OrderPacketInfo packet, DataRow row)
        {
            var products = packet.ShipOrder.OrderProducts ?? new AliOrderProduct[0];
            long productAutoId = Db.Long(row, "ORDER_PRODUCT_ID");
            long orderId = Db.Long(row, "ORDER_ID");
            AliOrderProduct product = products.FirstOrDefault(p => productAutoId > 0 && p.ID == productAutoId);
            if (product == null)
            {
                long productId = Db.Long(row, "PRODUCTID");
                string storeCode = Db.Str(row, "STORECODE") ?? string.Empty;
                string sku = Db.Str(row, "SKU") ?? string.Empty;
                product = products.FirstOrDefault(p => p.OrderID == orderId && p.ProductID == productId
                    && (p.StoreCode ?? string.Empty) == storeCode && (p.SKU ?? string.Empty) == sku);
            }
            if (product == null)
                return null;
            // The stored quantity goes through the constructor; ID, out-of-stock count and submit
            // flag are set afterwards.
            var item = new PacketOrderProduct(shop, packet, product, Db.Int(row, "QUANTITY"));
            item.ID = Db.Long(row, "ID");
            item.OutOfStockNum = Db.Int(row, "OUTOFSTOCK_NUM");
            item.IsSubmitSuccess = Db.Bool(row, "IsSubmitSuccess");
            return item;
        }

        /// <summary>
        /// Lazily yields consecutive slices of at most size items. An empty list yields nothing, so
        /// callers run no query for it. With 1200 items and size 500 it yields slices of 500, 500
        /// and 200.
        /// </summary>
        private static IEnumerable<List<T>> Chunk<T>(List<T> source, int size)
        {
            for (int i = 0; i < source.Count; i += size)
                yield return source.GetRange(i, Math.Min(size, source.Count - i));
        }

        /// <summary>
        /// Returns the order that holds this platform order number. When the number belongs to a
        /// child of a merged order, the merged order is loaded by its local ID instead, together
        /// with all its children. No match gives null.
        /// </summary>
        public AliOrder GetOrder(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, long orderId)
        {
            return Read(shop, connection =>
            {
                // 合并订单的子订单：返回所属的合并订单
                object ownId = Db.Scalar(connection, "SELECT OWNID FROM ALI_ORDER_INFO WHERE ORDER_ID=@orderId AND IFNULL(OWNID,0)>0 LIMIT 1", new { orderId });
                // The filter keeps only positive OWNID values, so a found value is the parent's
                // local ID.
                if (ownId != null)
                    return LoadOrders(shop, connection, marks, logisticses, "WHERE ID=@id", new { id = Convert.ToInt64(ownId) }).FirstOrDefault();
                // Otherwise only a top-level row counts, meaning one whose OWNID is null or 0.
                return LoadOrders(shop, connection, marks, logisticses, "WHERE ORDER_ID=@orderId AND IFNULL(OWNID,0)=0", new { orderId }).FirstOrDefault();
            });
        }

        /// <summary>
        /// 载入订单：下单时间不早于 fromDate 的订单，以及还没发货的订单（不论时间）。
        /// 记下这次载入的起点，供 GetLastTimeLoadOrderDate 使用。
        /// </summary>
        public IList<AliOrder> GetOrderList(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, DateTime fromDate)
        {
            // IFNULL makes a null OWNID, IS_DELETE or LOCALSTATE count as 0, so rows never given
            // these values still qualify. Orders are returned newest first.
            var orders = Read(shop, connection => LoadOrders(shop, connection, marks, logisticses,
                "WHERE IFNULL(OWNID,0)=0 AND IFNULL(IS_DELETE,0)=0 AND (ORDER_DATE_BEGIN>=@fromDate OR IFNULL(LOCALSTATE,0) NOT IN (@sendOff,@finish)) ORDER BY ORDER_DATE_BEGIN DESC",
                new { fromDate, sendOff = (int)AliOrderLocalState.SendOff, finish = (int)AliOrderLocalState.Finish }));
            // The load record is written in its own locked transaction after the read has
            // finished. ID is always 1, so INSERT OR REPLACE keeps a single row holding the latest
            // fromDate.
            Write(shop, (c, t) => Db.Execute(c, "INSERT OR REPLACE INTO AliOrderLoadRecord (ID, LastLoadTime) VALUES (1, @fromDate)", new { fromDate }, t));
            return orders;
        }

        /// <summary>
        /// 可归档的订单：已发货、已完成且下单早于 time 的订单；isArchiveEndOrder 时只算已完成的。
        /// </summary>
        public IList<AliOrder> GetOrderList(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, DateTime? time, bool isArchiveEndOrder)
        {
            // A null time means now, so every order in the chosen states placed before now
            // qualifies. Orders are returned oldest first.
            return Read(shop, connection => LoadOrders(shop, connection, marks, logisticses,
                ArchiveWhere(isArchiveEndOrder) + " ORDER BY ORDER_DATE_BEGIN", new { time = time ?? DateTime.Now, sendOff = (int)AliOrderLocalState.SendOff, finish = (int)AliOrderLocalState.Finish }));
        }

        private static string ArchiveWhere(bool onlyFinish)
        {
            return "WHERE IFNULL(OWNID,0)=0 AND ORDER_DATE_BEGIN<@time AND " + (onlyFinish ? "LOCALSTATE=@finish" : "LOCALSTATE IN (@sendOff,@finish)");
        }

        /// <summary>
        /// 下一批（至多 100 个）要归档的订单。
        /// </summary>
        public IList<AliOrder> GetArchiveOrderList(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, DateTime? time)
        {
            // LIMIT 100 counts top-level rows only. The children of any merged order among them
            // are loaded by Assemble on top of that.
            return Read(shop, connection => LoadOrders(shop, connection, marks, logisticses,
                ArchiveWhere(false) + " ORDER BY ORDER_DATE_BEGIN LIMIT 100", new { time = time ?? DateTime.Now, sendOff = (int)AliOrderLocalState.SendOff, finish = (int)AliOrderLocalState.Finish }));
        }

        /// <summary>
        /// Reads the date GetOrderList last recorded. The value may come back as a DateTime or as
        /// text, so both are accepted; no row, or unparsable text, gives DateTime.MinValue.
        /// </summary>
        public DateTime GetLastTimeLoadOrderDate(OnlineShop shop)
        {
            return Read(shop, connection =>
            {
                object value = Db.Scalar(connection, "SELECT LastLoadTime FROM AliOrderLoadRecord WHERE ID=1");
                DateTime time;
                if (value is DateTime)
                    return (DateTime)value;
                // Text is parsed with DateTime.TryParse, which uses the current culture.
                return value != null && DateTime.TryParse(value.ToString(), out time) ? time : DateTime.MinValue;
            });
        }

        public bool Exist(OnlineShop shop, long orderId)
        {
            // Counts every row with this platform order number, including child orders and rows
            // flagged IS_DELETE.
            return Read(shop, connection => Convert.ToInt64(Db.Scalar(connection, "SELECT COUNT(1) FROM ALI_ORDER_INFO WHERE ORDER_ID=@orderId", new { orderId })) > 0);
        }

        /// <summary>
        /// 从库中重新读出订单的全部内容到 order（按本地 ID）。
        /// </summary>
        public void SetOrderInfo(OnlineShop shop, AliOrder order, MemberMark[] marks)
        {
            Read(shop, connection =>
            {
                DataTable table = Db.Query(connection, OrderSelect + "WHERE ID=@id", new { id = order.ID });
                // With no row for order.ID, order is left untouched.
                if (table.Rows.Count == 0)
                    return false;
                // OwnOrder is saved and put back so the caller's link to a parent survives the
                // refill.
                var own = order.OwnOrder;
                FillOrder(order, table.Rows[0], marks);
                order.OwnOrder = own;
                var list = new List<AliOrder> { order };
                // The reload goes through the same Assemble as a normal load, but with a null
                // logistics list. Every stored service name is therefore rebuilt by FindLogistics
                // instead of being matched to the caller's ways.
                Assemble(shop, connection, list, marks, null);
                return true;
            });
        }
        #endregion

        #region 写订单
        /// <summary>
        /// Inserts or updates the buyer row keyed by LoginId; a null buyer or an empty login id
        /// writes nothing. Message counts are never written from here.
        /// </summary>
        private static void SaveBuyer(SQLiteConnection connection, SQLiteTransaction transaction, BuyerPersonInfo buyer)
        {
            if (buyer == null || string.IsNullOrEmpty(buyer.LoginId))
                return;
            object exists = Db.Scalar(connection, "SELECT Id FROM ALI_BUYER_PERSONINFO WHERE LOGINID=@LoginId", new { buyer.LoginId }, transaction);
            var values = new Dictionary<string, object>
            {
                { "LOGINID", buyer.LoginId },
                { "FIRSTNAME", buyer.FirstName },
                { "LASTNAME", buyer.LastName },
                { "COUNTRY", buyer.CountryCode },
                { "EMAIL", buyer.Email },
            };
            // AccountLevel and BlackListCount are written only when they have values, so an update
            // without them leaves the stored ones in place.
            if (!string.IsNullOrEmpty(buyer.AccountLevel))
                values["AccountLevel"] = buyer.AccountLevel;
            if (buyer.BlackListCount.HasValue)
                values["BlackListCount"] = buyer.BlackListCount.Value;
            // exists is the row's Id when a buyer with this login id is already stored.
            if (exists == null)
                Db.InsertRow(connection, "ALI_BUYER_PERSONINFO", values, transaction);
            else
                Db.UpdateRow(connection, "ALI_BUYER_PERSONINFO", values, "Id=@id", new { id = exists }, transaction);
        }

        /// <summary>
        /// Inserts every product as a new row and writes the new row ID back to product.ID. Nothing
        /// is updated or deleted here.
        /// </summary>
        private static void InsertProducts(SQLiteConnection connection, SQLiteTransaction transaction, AliOrder order)
        {
            if (order.OrderProducts == null)
                return;
            foreach (var product in order.OrderProducts)
            {
                // A product is filed under its own order's platform number when that number is
                // positive, otherwise under the order being saved.
                long orderId = product.Order != null && product.Order.OrderID > 0 ? product.Order.OrderID : order.OrderID;
                product.ID = (int)Db.InsertRow(connection, "ALI_ORDER_PRODUCT", ProductValues(product, orderId), transaction);
            }
        }

        private static void InsertPacket(SQLiteConnection connection, SQLiteTransaction transaction, OrderPacketInfo packet, int orderAutoId)
        {
            // The packet row is inserted first, so PackageID holds its new ID before the packet
            // products reference it through PACKET_ID.
            packet.PackageID = Db.InsertRow(connection, "ALI_ORDER_PACKET", PacketValues(packet, orderAutoId), transaction);
            InsertPacketProducts(connection, transaction, packet);
        }

        private static void InsertPacketProducts(SQLiteConnection connection, SQLiteTransaction transaction, OrderPacketInfo packet)
        {
            // PacketOrderProductList must not be null here. Each item's ID is set from its new
            // row.
            foreach (var item in packet.PacketOrderProductList)
                item.ID = Db.InsertRow(connection, "ALI_PACKET_PRODUCT", PacketProductValues(item, packet.PackageID), transaction);
        }

        /// <summary>
        /// Rewrites an order's packets from memory. All stored packets and packet products for its
        /// local ID are deleted and the in-memory ones inserted again, so they get new IDs each
        /// time, and an empty or null list leaves the order with none.
        /// </summary>
        private static void ReplacePackets(SQLiteConnection connection, SQLiteTransaction transaction, AliOrder order)
        {
            DeletePackets(connection, transaction, order.ID);
            foreach (var packet in order.OrderPacketInfoList ?? new OrderPacketInfo[0])
                InsertPacket(connection, transaction, packet, order.ID);
        }

        private static void DeletePackets(SQLiteConnection connection, SQLiteTransaction transaction, int orderAutoId)
        {
            // Packet products go first because they are found through the packet rows; deleting
            // the packets first would leave their items behind.
            Db.Execute(connection, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID IN (SELECT ID FROM ALI_ORDER_PACKET WHERE ORDER_AUTOID=@orderAutoId)", new { orderAutoId }, transaction);
            Db.Execute(connection, "DELETE FROM ALI_ORDER_PACKET WHERE ORDER_AUTOID=@orderAutoId", new { orderAutoId }, transaction);
        }

        private static void InsertOrderRow(SQLiteConnection connection, SQLiteTransaction transaction, AliOrder order)
        {
            // The new local ID is stored on order before anything else uses it: children take it
            // as OWNID, and packets take it as ORDER_AUTOID.
            order.ID = (int)Db.InsertRow(connection, "ALI_ORDER_INFO", OrderValues(order), transaction);
            SaveBuyer(connection, transaction, order.BuyerInfo);
        }

        /// <summary>
        /// 新增订单：订单行、买家、产品；不是合并订单子订单的订单连同它的包裹。
        /// 合并订单连同它的子订单一起写入。
        /// </summary>
        public bool AddOrder(OnlineShop shop, AliOrder order)
        {
            // Everything runs in one transaction, so a failure part-way leaves none of the rows
            // written. Success always returns true.
            return Write(shop, (c, t) =>
            {
                InsertOrderRow(c, t, order);
                if (order.MergeFlag)
                {
                    foreach (var child in order.ChildOrders ?? new AliOrder[0])
                    {
                        // OwnOrder is set before the insert because OrderValues writes OwnOrder.ID
                        // as the child's OWNID, which is the parent ID assigned just above.
                        child.OwnOrder = order;
                        InsertOrderRow(c, t, child);
                        // Children's products are filed under their own order numbers; the merged
                        // order itself gets no product rows.
                        InsertProducts(c, t, child);
                    }
                }
                else
                {
                    InsertProducts(c, t, order);
                }
                // Only an order with no OwnOrder stores packets, under the local ID it was just
                // given.
                if (order.OwnOrder == null)
                {
                    foreach (var packet in order.OrderPacketInfoList ?? new OrderPacketInfo[0])
                        InsertPacket(c, t, packet, order.ID);
                }
                return true;
            });
        }

        /// <summary>
        /// 整单写回：订单行、产品、包裹（合并订单连同子订单）。
        /// </summary>
        public bool UpdateOrder(OnlineShop shop, AliOrder order)
        {
            return Write(shop, (c, t) =>
            {
                // UpdateOrderRow inserts instead when the order has no local ID yet.
                UpdateOrderRow(c, t, order);
                if (order.MergeFlag)
                {
                    foreach (var child in order.ChildOrders ?? new AliOrder[0])
                    {
                        child.OwnOrder = order;
                        UpdateOrderRow(c, t, child);
                        // Each child's products are synced separately, since products belong to
                        // the child's order number.
                        SaveProducts(c, t, child);
                    }
                }
                else
                {
                    SaveProducts(c, t, order);
                }
                // Packets are replaced only for a top-level order; a child's packets are left as
                // stored.
                if (order.OwnOrder == null)
                    ReplacePackets(c, t, order);
                return true;
            });
        }

        /// <summary>
        /// Updates the row by local ID and saves the buyer. An order with an ID of 0 or less is
        /// inserted instead and gets its new ID.
        /// </summary>
        private static void UpdateOrderRow(SQLiteConnection connection, SQLiteTransaction transaction, AliOrder order)
        {
            if (order.ID <= 0)
            {
                InsertOrderRow(connection, transaction, order);
                return;
            }
            Db.UpdateRow(connection, "ALI_ORDER_INFO", OrderValues(order), "ID=@id", new { id = order.ID }, transaction);
            SaveBuyer(connection, transaction, order.BuyerInfo);
        }

        /// <summary>
        /// Syncs the stored products of order.OrderID with OrderProducts. A product whose positive
        /// ID still matches a row is updated; one with no ID, or whose row is gone, is inserted and
        /// gets the new ID. Rows under the same ORDER_ID whose IDs were not kept are then deleted.
        /// For example, with rows 11, 12 and 13 stored, and products 11, 12 plus a new one in
        /// memory, 11 and 12 are updated, 14 is inserted, and 13 is deleted.
        /// </summary>
        private static void SaveProducts(SQLiteConnection connection, SQLiteTransaction transaction, AliOrder order)
        {
            var keep = new List<int>();
            foreach (var product in order.OrderProducts ?? new AliOrderProduct[0])
            {
                var values = ProductValues(product, order.OrderID);
                if (product.ID > 0 && Db.UpdateRow(connection, "ALI_ORDER_PRODUCT", values, "ID=@id", new { id = product.ID }, transaction) > 0)
                {
                    keep.Add(product.ID);
                    continue;
                }
                product.ID = (int)Db.InsertRow(connection, "ALI_ORDER_PRODUCT", values, transaction);
                keep.Add(product.ID);
            }
            // With nothing kept, the filter is dropped, so an empty or null product list deletes
            // every product row of this order number.
            string notIn = keep.Count == 0 ? string.Empty : string.Format(" AND ID NOT IN ({0})", string.Join(",", keep));
            Db.Execute(connection, "DELETE FROM ALI_ORDER_PRODUCT WHERE ORDER_ID=@orderId" + notIn, new { orderId = order.OrderID }, transaction);
        }

        /// <summary>
        /// 同步时更新订单的线上信息（金额、状态、地址、产品的线上字段），本地的包裹、标签、备注不动。
        /// </summary>
        public bool UpdateBasisOrder(OnlineShop shop, AliOrder order)
        {
            return Write(shop, (c, t) =>
            {
                var values = OrderValues(order);
                // These are the locally managed columns. Removing them from the map stops the sync
                // from overwriting them, and without OWNID and MERGEFLAG a merge made locally
                // survives the sync.
                foreach (string local in new[] { "MERGEFLAG", "OWNID", "LOCALSTATE", "EXCEPTIONINFO", "LOCAL_REMARK", "Marks", "IS_DELETE" })
                    values.Remove(local);
                // Rows are matched by platform order number, so every row with this ORDER_ID is
                // updated. If no row matches, false is returned.
                int count = Db.UpdateRow(c, "ALI_ORDER_INFO", values, "ORDER_ID=@orderId", new { orderId = order.OrderID }, t);
                SaveBuyer(c, t, order.BuyerInfo);
                // Only the online product fields are updated, matched by ORDER_ID and ChildId.
                // Products without a stored row are not inserted, and stored products are not
                // deleted.
                foreach (var product in order.OrderProducts ?? new AliOrderProduct[0])
                {
                    var productValues = new Dictionary<string, object>
                    {
                        { "PRODUCT_SNAPURL", product.ProductSnapUrl },
                        { "PRODUCT_NAME", product.ProductName },
                        { "PRODUCT_IMAGE_URL", product.ProductImageUrl },
                        { "UNITPRICE", product.ProductUnitPrice },
                        { "TOTAL_AMOUNT", product.TotalAmount },
                        { "QUANTITY", product.Quantity },
                        { "LOT_NUM", product.LotNum },
                        { "PRODUCT_UNIT", product.ProductUnit },
                        { "DELIVERYTIME", product.DeliveryTime },
                        { "FREIGHTCOMMITDAY", product.FreightCommitDay },
                        { "AfflicateFeeRate", product.AfflicateFeeRate },
                        { "AlreadyTaxed", (int)product.AlreadyTaxed },
                        { "OrderSortId", product.OrderSortId },
                    };
                    Db.UpdateRow(c, "ALI_ORDER_PRODUCT", productValues, "ORDER_ID=@orderId AND ChildId=@childId",
                        new { orderId = order.OrderID, childId = product.ChildId }, t);
                }
                // The result reflects only whether an order row matched, not the product updates.
                return count > 0;
            });
        }

        /// <summary>
        /// Sets the online state on rows by local ID. No ids returns false without opening the
        /// database; otherwise the result says whether any row changed. Unlike SetLocalState, this
        /// does not add the children of merged orders.
        /// </summary>
        public bool UpdateOrderOnlineState(OnlineShop shop, AliOrderState state, params int[] ids)
        {
            if (ids == null || ids.Length == 0)
                return false;
            return Write(shop, (c, t) => Db.Execute(c, string.Format("UPDATE ALI_ORDER_INFO SET ORDER_ONLINE_STATUS=@state WHERE ID IN ({0})", string.Join(",", ids)), new { state = (int)state }, t) > 0);
        }

        public bool SetLocalState(OnlineShop shop, AliOrder order, AliOrderLocalState localState)
        {
            return SetLocalState(shop, new[] { order }, localState);
        }

        /// <summary>
        /// Collects the local IDs of the given orders plus, for merged orders, their children, so a
        /// merged order and its children always share one local state. A null or empty input
        /// returns false without a write.
        /// </summary>
        public bool SetLocalState(OnlineShop shop, IEnumerable<AliOrder> orders, AliOrderLocalState localState)
        {
            var ids = new List<int>();
            foreach (var order in orders ?? new AliOrder[0])
            {
                ids.Add(order.ID);
                if (order.MergeFlag && order.ChildOrders != null)
                    ids.AddRange(order.ChildOrders.Select(o => o.ID));
            }
            if (ids.Count == 0)
                return false;
            // ids.Distinct drops repeats, such as a child passed both on its own and under its
            // parent.
            return Write(shop, (c, t) => Db.Execute(c, string.Format("UPDATE ALI_ORDER_INFO SET LOCALSTATE=@state WHERE ID IN ({0})", string.Join(",", ids.Distinct())), new { state = (int)localState }, t) > 0);
        }

        /// <summary>
        /// 按订单本地 ID 写标签（整组替换）。
        /// </summary>
        public bool SetMark(OnlineShop shop, Dictionary<long, IList<MemberMark>> marks)
        {
            if (marks == null || marks.Count == 0)
                return false;
            return Write(shop, (c, t) =>
            {
                int count = 0;
                foreach (var item in marks)
                {
                    // IsException is true when any of the marks has MType Exception; a null list
                    // clears the marks and stores false. The result says whether any row was
                    // updated.
                    count += Db.Execute(c, "UPDATE ALI_ORDER_INFO SET Marks=@marks, IsException=@isException WHERE ID=@id",
                        new { marks = MarksToString(item.Value), isException = item.Value != null && item.Value.Any(m => m.MType == MarkType.Exception), id = item.Key }, t);
                }
                return count > 0;
            });
        }

        /// <summary>
        /// A null value is stored as an empty string but assigned to LocalRemark as passed. The
        /// in-memory value changes only after the write commits, so an exception leaves it
        /// unchanged.
        /// </summary>
        public void UpdateLocalRemark(OnlineShop shop, AliOrder order, string value)
        {
            Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_INFO SET LOCAL_REMARK=@value WHERE ID=@id", new { value = value ?? string.Empty, id = order.ID }, t));
            order.LocalRemark = value;
        }

        /// <summary>
        /// Writes the memo into the Mome column of every row with this platform order number. No
        /// in-memory order is changed.
        /// </summary>
        public void SaveOrderRemark(OnlineShop shop, long orderId, string memo)
        {
            Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_INFO SET Mome=@memo WHERE ORDER_ID=@orderId", new { memo, orderId }, t));
        }

        /// <summary>
        /// Writes the same contact and address values to the order row and, for a merged order, to
        /// each child row, so the children keep the parent's address.
        /// </summary>
        public void UpdateContact(OnlineShop shop, AliOrder order, string contactName, string detailAddress, string detailAddress1, string city, string province, string country, string countryCode, string mobile, string phoneCountry, string phoneArea, string phoneNumber, string dutyCpf, string zip, string oaid)
        {
            var values = new Dictionary<string, object>
            {
                { "CONTACTNAME", contactName }, { "DETAILADDRESS", detailAddress }, { "DETAILADDRESS1", detailAddress1 },
                { "CITY", city }, { "PROVINCE", province }, { "COUNTY", country }, { "COUNTY_CODE", countryCode },
                { "MOBILE", mobile }, { "PHONE_COUNTRY", phoneCountry }, { "PHONE_AREA", phoneArea }, { "PHONE_NUMBER", phoneNumber },
                { "DutyCpf", dutyCpf }, { "ZIP", zip }, { "Oaid", oaid },
            };
            Write(shop, (c, t) =>
            {
                Db.UpdateRow(c, "ALI_ORDER_INFO", values, "ID=@id", new { id = order.ID }, t);
                if (order.MergeFlag && order.ChildOrders != null)
                {
                    foreach (var child in order.ChildOrders)
                        Db.UpdateRow(c, "ALI_ORDER_INFO", values, "ID=@id", new { id = child.ID }, t);
                }
            });
            // Only order itself is updated in memory, after the transaction commits. Child objects
            // keep their old values until they are reloaded.
            order.ContactName = contactName;
            order.DetailAddress = detailAddress;
            order.DetailAddress1 = detailAddress1;
            order.City = city;
            order.Province = province;
            order.Country = country;
            order.CountryCode = countryCode;
            order.Mobile = mobile;
            order.PhoneCountry = phoneCountry;
            order.PhoneArea = phoneArea;
            order.PhoneNumber = phoneNumber;
            order.DutyCpf = dutyCpf;
            order.ZIP = zip;
            order.Oaid = oaid;
        }

        /// <summary>
        /// Writes PreferredChannel, EstimateFreight and the logistics JSON of every packet of the
        /// given orders, matched by PackageID, so the packets must already be stored. A null array
        /// writes nothing and returns false; otherwise the result says whether any packet row
        /// changed.
        /// </summary>
        public bool UpdateOrderPreferredChannel(OnlineShop shop, AliOrder[] orders)
        {
            return Write(shop, (c, t) =>
            {
                int count = 0;
                foreach (var packet in (orders ?? new AliOrder[0]).SelectMany(o => o.OrderPacketInfoList ?? new OrderPacketInfo[0]))
                {
                    count += Db.Execute(c, "UPDATE ALI_ORDER_PACKET SET PreferredChannel=@PreferredChannel, EstimateFreight=@EstimateFreight, LogisticsJson=@json WHERE ID=@PackageID",
                        new { packet.PreferredChannel, packet.EstimateFreight, json = packet.GetPackageLogisticsJsonString(), packet.PackageID }, t);
                }
                return count > 0;
            });
        }

        /// <summary>
        /// 彻底删除订单（合并订单连同子订单），以及它的包裹和产品。
        /// </summary>
        public bool ShiftDelete(OnlineShop shop, AliOrder order)
        {
            return Write(shop, (c, t) =>
            {
                var orders = new List<AliOrder> { order };
                if (order.MergeFlag && order.ChildOrders != null)
                    orders.AddRange(order.ChildOrders);
                // Packets are removed only under the given order's local ID, which is where the
                // packets of a merged order are stored.
                DeletePackets(c, t, order.ID);
                foreach (var item in orders)
                {
                    // Products are deleted by platform order number, so an order with ORDER_ID 0,
                    // such as a merged order, has none removed here.
                    if (item.OrderID > 0)
                        Db.Execute(c, "DELETE FROM ALI_ORDER_PRODUCT WHERE ORDER_ID=@orderId", new { orderId = item.OrderID }, t);
                    Db.Execute(c, "DELETE FROM ALI_ORDER_INFO WHERE ID=@id", new { id = item.ID }, t);
                }
                // This also removes any stored child rows still pointing at the order that were
                // not in ChildOrders in memory.
                Db.Execute(c, "DELETE FROM ALI_ORDER_INFO WHERE OWNID=@id", new { id = order.ID }, t);
                return true;
            });
        }

        /// <summary>
        /// 合并：mergeOrder 是新的合并订单（MergeFlag、ChildOrders、包裹已在内存中建好），
        /// 它是新订单时先写订单行；子订单挂到它下面，子订单原来的包裹删去，换成合并订单的包裹。
        /// </summary>
        public bool UpdateOrderForMerger(OnlineShop shop, AliOrder mergeOrder, AliOrder[] childOrders)
        {
            return Write(shop, (c, t) =>
            {
                // MergeFlag is forced true before OrderValues writes it, so the row is stored as a
                // merged order.
                mergeOrder.MergeFlag = true;
                // A new merged order is inserted first so its local ID exists before children
                // point OWNID at it.
                if (mergeOrder.ID <= 0)
                    InsertOrderRow(c, t, mergeOrder);
                else
                    Db.UpdateRow(c, "ALI_ORDER_INFO", OrderValues(mergeOrder), "ID=@id", new { id = mergeOrder.ID }, t);
                foreach (var child in childOrders ?? new AliOrder[0])
                {
                    // An existing merged order may appear in its own child list; it is skipped so
                    // it does not become its own child.
                    if (child.ID == mergeOrder.ID)
                        continue;
                    // 子订单本身若是合并订单，它的子订单归到新的合并订单
                    if (child.MergeFlag)
                    {
                        // A merged order being absorbed is flattened: its children are re-pointed
                        // to the new merged order, and its packets and row are deleted, so merges
                        // stay one level deep.
                        Db.Execute(c, "UPDATE ALI_ORDER_INFO SET OWNID=@own WHERE OWNID=@id", new { own = mergeOrder.ID, id = child.ID }, t);
                        DeletePackets(c, t, child.ID);
                        Db.Execute(c, "DELETE FROM ALI_ORDER_INFO WHERE ID=@id", new { id = child.ID }, t);
                        continue;
                    }
                    child.OwnOrder = mergeOrder;
                    DeletePackets(c, t, child.ID);
                    // The child takes the merged order's local state and loses its packets; its
                    // other columns are left as stored.
                    Db.Execute(c, "UPDATE ALI_ORDER_INFO SET OWNID=@own, LOCALSTATE=@state WHERE ID=@id",
                        new { own = mergeOrder.ID, state = (int)mergeOrder.LocalState, id = child.ID }, t);
                }
                // Packets are written last, after the children are linked, from the merged order's
                // in-memory list.
                ReplacePackets(c, t, mergeOrder);
                return true;
            });
        }

        /// <summary>
        /// 拆开合并订单：parentOrder 为空时 order 是合并订单，它的子订单全部独立出来（各自的包裹已在内存中建好），
        /// 合并订单行删去；否则 order 是 parentOrder 的子订单，只把它拆出来。
        /// </summary>
        public bool UpdateOrderForSplit(OnlineShop shop, AliOrder order, AliOrder parentOrder)
        {
            return Write(shop, (c, t) =>
            {
                if (parentOrder == null)
                {
                    // Each child is made top-level and has its own in-memory packets written
                    // before the merged order's packets and row are removed. Products need no
                    // change because they are filed under the children's order numbers.
                    foreach (var child in order.ChildOrders ?? new AliOrder[0])
                        Detach(c, t, child);
                    DeletePackets(c, t, order.ID);
                    Db.Execute(c, "DELETE FROM ALI_ORDER_INFO WHERE ID=@id", new { id = order.ID }, t);
                }
                else
                {
                    Detach(c, t, order);
                    // The parent stays merged, and its packets are rewritten to match whatever
                    // packet list the caller left on parentOrder.
                    ReplacePackets(c, t, parentOrder);
                }
                return true;
            });
        }

        /// <summary>
        /// 把合并订单 parentOrder 中的 splitOrders 拆出来组成新的合并订单 newOrder
        /// （newOrder 只有一个子订单时就是那个订单本身）。
        /// </summary>
        public bool UpdateOrderForSplit(OnlineShop shop, AliOrder parentOrder, AliOrder[] splitOrders, AliOrder newOrder)
        {
            return Write(shop, (c, t) =>
            {
                // newOrder is treated as a new merged order only when MergeFlag is set; otherwise
                // each split order is simply made top-level.
                if (newOrder != null && newOrder.MergeFlag)
                {
                    // A new merged order is inserted first so the children can take its local ID
                    // as OWNID.
                    if (newOrder.ID <= 0)
                        InsertOrderRow(c, t, newOrder);
                    foreach (var child in splitOrders ?? new AliOrder[0])
                    {
                        child.OwnOrder = newOrder;
                        Db.Execute(c, "UPDATE ALI_ORDER_INFO SET OWNID=@own WHERE ID=@id", new { own = newOrder.ID, id = child.ID }, t);
                    }
                    ReplacePackets(c, t, newOrder);
                }
                else
                {
                    foreach (var child in splitOrders ?? new AliOrder[0])
                        Detach(c, t, child);
                }
                // Whether the old parent survives is decided by parentOrder.ChildOrders as the
                // caller left it in memory, not by the rows still pointing at it. With no children
                // left, its packets and row are deleted; otherwise its packets are rewritten.
                if (parentOrder.ChildOrders == null || parentOrder.ChildOrders.Length == 0)
                {
                    DeletePackets(c, t, parentOrder.ID);
                    Db.Execute(c, "DELETE FROM ALI_ORDER_INFO WHERE ID=@id", new { id = parentOrder.ID }, t);
                }
                else
                {
                    ReplacePackets(c, t, parentOrder);
                }
                return true;
            });
        }

        /// <summary>
        /// Makes a child top-level. OwnOrder is cleared, and OWNID is set to NULL so the
        /// IFNULL(OWNID,0)=0 filters list the order again. The child's in-memory packets are then
        /// written under its own local ID.
        /// </summary>
        private static void Detach(SQLiteConnection connection, SQLiteTransaction transaction, AliOrder child)
        {
            child.OwnOrder = null;
            Db.Execute(connection, "UPDATE ALI_ORDER_INFO SET OWNID=NULL WHERE ID=@id", new { id = child.ID }, transaction);
            ReplacePackets(connection, transaction, child);
        }
        #endregion
    }

    /// <summary>
    /// Assemble calls this on every loaded order to read back the login id that FillOrder left on
    /// BuyerInfo. An order without BuyerInfo gives null and is skipped.
    /// </summary>
    internal static class AliOrderLoadExtension
    {
        /// <summary>
        /// 载入时订单行上的买家账号（BUYER_LOGINID）暂存在 BuyerInfo 里。
        /// </summary>
        public static string BuyerLoginIdForLoad(this AliOrder order)
        {
            return order.BuyerInfo == null ? null : order.BuyerInfo.LoginId;
        }
    }
}
