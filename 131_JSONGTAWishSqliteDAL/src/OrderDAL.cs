/*
 * Reads and writes the packages (WishInvoice rows) and their orders (WishOrderInfo rows) in the
 * current shop's SQLite database, and declaration rows in a separate declaration database. Reads
 * load the matching packages first, then fetch all their orders in one query, and attach the
 * orders and the package receiver to each package. Multi-row writes go through Execute, which runs
 * them in one transaction, so a package and its orders are stored or dropped together.
 * Single-statement updates go through Update, which reports the affected row count. The column
 * lists are comma-separated constants whose order must match the value arrays built for insert and
 * update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.IDAL;
using Newtonsoft.Json;

namespace JSON.GTA.Wish.SqliteDAL
{
    /// <summary>
    /// 订单库（WishInvoice 包裹，WishOrderInfo 订单；店铺的订单库）与报关库（WishSDeclare）
    /// </summary>
    public class OrderDAL : IOrderDAL
    {
        private const string InvoiceColumns = "ShopSeqID,LocalStatus,OnlineState,Marks,LocalUpdateTime,LocalRemark,PackageID,ShipNote,ShippingDate,TrackingNumber,ShippingProvider,ShippingCost,Weight,ShippingError,ShippingStatus,LogisticsCompany,PostAccountId,PostAccountName,PostAccountAddress,ReturnPostOffice,AddressIsConsistent,ShippingIsConsistent,DeliveryCount,TemporaryCountry,CountryName,CountryNameCn,ReceiverName,Street1,Street2,City,State,Country,ZipCode,PhoneNumber";
        /// <summary>
        /// Order columns in the order SaveOrder supplies values (53 in all). InvoiceSeqID comes
        /// first, and LoadOrders relies on that when it reads column 0 as the owning package.
        /// </summary>
        private const string OrderColumns = "InvoiceSeqID,OrderID,TransactionID,ProductID,VariantID,Quantity,SKU,Size,Color,OnlineState,ShippingProvider,TrackingNumber,ShippingDate,ShipNote,LastUpdate,OrderTotal,DaysToFulfill,Price,Cost,Shipping,ShippingCost,ProductName,ProductImageUrl,Weight,OrderTime,ReferencenNo,BuyerID,RefundedBy,RefundedReason,RefundedTime,DeclarePrice,DeclareWeight,DeclareCost,DeclareTradeName,DeclareTradeNameCN,DeclareRemark,CountryName,CountryNameCn,IsWishExpress,IsCombinedOrder,IsFbw,CurrencyCode,PremiumcarrierUpgraded,TrackingConfirmed,TrackingConfirmedDate,ConfirmedDelivery,DateShippingCarrierConfirmedDelivery,AdvancedLogistics,IsFbs,OrderType,FulfillmentRecords,ExpectedShipTime,ExpectedDeliveryTime";

        /// <summary>
        /// Every shop-database connection this instance opens is created from this shop by
        /// Helper.CreateConnection. The declaration methods open their own database instead.
        /// </summary>
        public OrderDAL(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        #region 读取

        /// <summary>
        /// 启用账号的包裹：未完结的（待处理、处理中等）全部，其余只取下单时间在 startTime 之后的
        /// </summary>
        public WishInvoice[] GetAllInvoice(WishShop[] shops, MemberMark[] allMarks, DateTime startTime)
        {
            // Open packages, whose status is neither SendOff nor Finish, are returned whatever
            // their age. Sent-off and finished packages are returned only when at least one of
            // their orders has an OrderTime at or after startTime.
            return LoadInvoices(shops, allMarks, "(i.LocalStatus not in (@SendOff,@Finish) or exists(select 1 from WishOrderInfo o where o.InvoiceSeqID = i.SeqID and o.OrderTime >= @StartTime))", startTime);
        }

        /// <summary>
        /// 已发货、已完成的包裹（下单时间在 startTime 之后）
        /// </summary>
        public WishInvoice[] GetSendOffOrFinish(WishShop[] shops, MemberMark[] allMarks, DateTime startTime)
        {
            // Only SendOff or Finish packages that have at least one order at or after startTime.
            // These are exactly the closed packages that GetAllInvoice also includes.
            return LoadInvoices(shops, allMarks, "(i.LocalStatus in (@SendOff,@Finish) and exists(select 1 from WishOrderInfo o where o.InvoiceSeqID = i.SeqID and o.OrderTime >= @StartTime))", startTime);
        }

        private WishInvoice[] LoadInvoices(WishShop[] shops, MemberMark[] allMarks, string where, DateTime startTime)
        {
            // With no shops there is no IN list to build, so the method returns before opening the
            // database.
            if (shops == null || shops.Length == 0)
            {
                return new WishInvoice[0];
            }
            // Duplicate shops are collapsed by ShopSeqID, keeping the first one. Each id is then
            // bound once and later used to fill ShopName.
            Dictionary<int, WishShop> shopById = shops.GroupBy(s => s.ShopSeqID).ToDictionary(g => g.Key, g => g.First());
            List<WishInvoice> invoices = new List<WishInvoice>();
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // One parameter is created per shop id; for example, ids 3 and 7 give
                    // "ShopSeqID in (@Shop0,@Shop1)". SeqID is selected first because ReadInvoice
                    // reads it by position.
                    cmd.CommandText = "select i.SeqID," + InvoiceColumns + " from WishInvoice i where i.ShopSeqID in (" + string.Join(",", shopById.Keys.Select((k, n) => "@Shop" + n)) + ") and " + where + " order by i.SeqID;";
                    int index = 0;
                    // The loop walks the same Keys sequence as the Select above, so @ShopN
                    // receives the N-th key.
                    foreach (int key in shopById.Keys)
                    {
                        cmd.Parameters.AddWithValue("@Shop" + index++, key);
                    }
                    cmd.Parameters.AddWithValue("@SendOff", (int)WishOrderLocalStatus.SendOff);
                    cmd.Parameters.AddWithValue("@Finish", (int)WishOrderLocalStatus.Finish);
                    cmd.Parameters.AddWithValue("@StartTime", startTime);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            invoices.Add(ReadInvoice(reader, allMarks, shopById));
                        }
                    }
                }
                // Orders are fetched after the package reader has closed. They use the same
                // connection and a single query for all package ids, not one query per package.
                Dictionary<long, List<WishOrder>> orders = LoadOrders(conn, invoices.Select(i => i.InvoiceSeqID).ToArray());
                foreach (WishInvoice invoice in invoices)
                {
                    List<WishOrder> list;
                    if (orders.TryGetValue(invoice.InvoiceSeqID, out list))
                    {
                        // Each order is given the package's Receiver, so code that reads an order
                        // on its own still sees the delivery address.
                        list.ForEach(o => o.Receiver = invoice.Receiver);
                        invoice.OrderList = list.ToArray();
                    }
                    else
                    {
                        // A package without stored orders gets an empty array rather than null, so
                        // callers can iterate OrderList without a check.
                        invoice.OrderList = new WishOrder[0];
                    }
                }
            }
            return invoices.ToArray();
        }

        /// <summary>
        /// Maps one row of the package query. The caller must select SeqID first and then
        /// InvoiceColumns. The shops map supplies ShopName; the query is filtered to those same
        /// ids.
        /// </summary>
        private static WishInvoice ReadInvoice(SQLiteDataReader r, MemberMark[] allMarks, Dictionary<int, WishShop> shops)
        {
            WishInvoice invoice = new WishInvoice();
            invoice.InvoiceSeqID = r.GetInt64(0);
            invoice.ShopSeqID = Int(r, "ShopSeqID");
            WishShop shop;
            if (shops.TryGetValue(invoice.ShopSeqID, out shop))
            {
                invoice.ShopName = shop.ShopName;
            }
            invoice.LocalStatus = (WishOrderLocalStatus)Int(r, "LocalStatus");
            // The marks text is resolved against allMarks, and ids missing from that list are
            // dropped (see ReadMarks).
            invoice.Marks = ReadMarks(Str(r, "Marks"), allMarks);
            invoice.LocalRemark = Str(r, "LocalRemark");
            invoice.PackageID = Str(r, "PackageID");
            invoice.ShipNote = Str(r, "ShipNote");
            invoice.ShippingDate = Date(r, "ShippingDate");
            invoice.ShippingProvider = Str(r, "ShippingProvider");
            invoice.TrackingNumber = Str(r, "TrackingNumber");
            invoice.ShippingCost = Dbl(r, "ShippingCost");
            // A NULL Weight becomes 0 and a NULL LocalUpdateTime becomes DateTime.MinValue,
            // because those properties are not nullable. ShippingDate stays null.
            invoice.Weight = Dbl(r, "Weight") ?? 0;
            invoice.ShippingError = Str(r, "ShippingError");
            // Enum casts take the stored integer as it is, and a NULL becomes member 0 through
            // Int.
            invoice.ShippingStatus = (WishShippingStatus)Int(r, "ShippingStatus");
            invoice.LogisticsCompany = Str(r, "LogisticsCompany");
            invoice.PostAccountId = Str(r, "PostAccountId");
            invoice.PostAccountName = Str(r, "PostAccountName");
            invoice.PostAccountAddress = Str(r, "PostAccountAddress");
            invoice.ReturnPostOffice = Str(r, "ReturnPostOffice");
            invoice.AddressIsConsistent = (AddressIsConsistentEunm)Int(r, "AddressIsConsistent");
            invoice.ShippingIsConsistent = (AddressIsConsistentEunm)Int(r, "ShippingIsConsistent");
            invoice.DeliveryCount = Int(r, "DeliveryCount");
            invoice.TemporaryCountry = Str(r, "TemporaryCountry");
            invoice.Receiver = new WishReceiver
            {
                ReceiverName = Str(r, "ReceiverName"),
                Street1 = Str(r, "Street1"),
                Street2 = Str(r, "Street2"),
                City = Str(r, "City"),
                State = Str(r, "State"),
                Country = Str(r, "Country"),
                ZipCode = Str(r, "ZipCode"),
                PhoneNumber = Str(r, "PhoneNumber"),
                CountryName = Str(r, "CountryName"),
                CountryCnName = Str(r, "CountryNameCn")
            };
            invoice.LocalUpdateTime = Date(r, "LocalUpdateTime") ?? DateTime.MinValue;
            return invoice;
        }

        /// <summary>
        /// Groups the orders of the given packages by InvoiceSeqID, keeping SeqID order inside each
        /// group. Packages without orders get no key, which LoadInvoices handles.
        /// </summary>
        private static Dictionary<long, List<WishOrder>> LoadOrders(SQLiteConnection conn, long[] invoiceSeqIDs)
        {
            Dictionary<long, List<WishOrder>> result = new Dictionary<long, List<WishOrder>>();
            // An empty id list returns before any query is run.
            if (invoiceSeqIDs.Length == 0)
            {
                return result;
            }
            using (SQLiteCommand cmd = conn.CreateCommand())
            {
                // The ids travel as one JSON array parameter, such as [5,9,12], which json_each
                // expands into rows. The statement text therefore stays the same whatever the
                // number of packages.
                cmd.CommandText = "select " + OrderColumns + " from WishOrderInfo where InvoiceSeqID in (select value from json_each(@Ids)) order by SeqID;";
                cmd.Parameters.AddWithValue("@Ids", JsonConvert.SerializeObject(invoiceSeqIDs));
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        // Column 0 is InvoiceSeqID because OrderColumns begins with it.
                        long invoiceSeqID = r.GetInt64(0);
                        List<WishOrder> list;
                        if (!result.TryGetValue(invoiceSeqID, out list))
                        {
                            result[invoiceSeqID] = list = new List<WishOrder>();
                        }
                        list.Add(ReadOrder(r));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps one order row by column name. Receiver is not set here; LoadInvoices assigns it
        /// afterwards.
        /// </summary>
        private static WishOrder ReadOrder(SQLiteDataReader r)
        {
            WishOrder order = new WishOrder();
            order.OrderID = Str(r, "OrderID");
            order.TransactionID = Str(r, "TransactionID");
            order.ProductID = Str(r, "ProductID");
            order.VariantID = Str(r, "VariantID");
            order.Quantity = Int(r, "Quantity");
            order.SKU = Str(r, "SKU");
            order.Size = Str(r, "Size");
            order.Color = Str(r, "Color");
            order.OnlineState = (WishOrderOnlineState)Int(r, "OnlineState");
            order.ShippingProvider = Str(r, "ShippingProvider");
            order.TrackingNumber = Str(r, "TrackingNumber");
            order.ShippingDate = Date(r, "ShippingDate");
            order.ShipNote = Str(r, "ShipNote");
            order.LastUpdate = Date(r, "LastUpdate") ?? DateTime.MinValue;
            order.OrderTotal = Dbl(r, "OrderTotal") ?? 0;
            order.DaysToFulfill = Int(r, "DaysToFulfill");
            order.Price = Dbl(r, "Price") ?? 0;
            order.Cost = Dbl(r, "Cost") ?? 0;
            order.Shipping = Dbl(r, "Shipping");
            order.ShippingCost = Dbl(r, "ShippingCost");
            order.ProductName = Str(r, "ProductName");
            order.ProductImageUrl = Str(r, "ProductImageUrl");
            order.Weight = Dbl(r, "Weight") ?? 0;
            order.OrderTime = Date(r, "OrderTime") ?? DateTime.MinValue;
            order.ReferencenNo = Int(r, "ReferencenNo");
            order.BuyerID = Str(r, "BuyerID");
            order.RefundedBy = Str(r, "RefundedBy");
            order.RefundedReason = Str(r, "RefundedReason");
            order.RefundedTime = Date(r, "RefundedTime");
            order.DeclarePrice = Dbl(r, "DeclarePrice");
            order.DeclareWeight = Dbl(r, "DeclareWeight");
            order.DeclareCost = Dbl(r, "DeclareCost");
            order.DeclareTradeName = Str(r, "DeclareTradeName");
            order.DeclareTradeNameCN = Str(r, "DeclareTradeNameCN");
            order.DeclareRemark = Str(r, "DeclareRemark");
            // Flags are stored as integers. Any non-zero value reads as true, and NULL reads as
            // false through Int.
            order.IsWishExpress = Int(r, "IsWishExpress") != 0;
            order.IsCombinedOrder = Int(r, "IsCombinedOrder") != 0;
            order.IsFbw = Int(r, "IsFbw") != 0;
            order.CurrencyCode = Str(r, "CurrencyCode");
            order.PremiumcarrierUpgraded = Int(r, "PremiumcarrierUpgraded") != 0;
            order.TrackingConfirmed = Int(r, "TrackingConfirmed") != 0;
            order.TrackingConfirmedDate = Date(r, "TrackingConfirmedDate");
            order.ConfirmedDelivery = Int(r, "ConfirmedDelivery") != 0;
            order.DateShippingCarrierConfirmedDelivery = Date(r, "DateShippingCarrierConfirmedDelivery");
            order.AdvancedLogistics = Int(r, "AdvancedLogistics") != 0;
            order.IsFbs = Int(r, "IsFbs") != 0;
            order.OrderType = (WishOrderType)Int(r, "OrderType");
            // NULL or empty text leaves FulfillmentRecords unassigned. Otherwise the JSON written
            // by SaveOrder is parsed and wrapped in a read-only collection.
            string records = Str(r, "FulfillmentRecords");
            if (!string.IsNullOrEmpty(records))
            {
                order.FulfillmentRecords = new ReadOnlyCollection<OrderFulfillmentRecord>(JsonConvert.DeserializeObject<List<OrderFulfillmentRecord>>(records));
            }
            order.ExpectedShipTime = Date(r, "ExpectedShipTime");
            order.ExpectedDeliveryTime = Date(r, "ExpectedDeliveryTime");
            return order;
        }

        #endregion

        #region 保存

        /// <summary>
        /// 新增包裹及其订单，InvoiceSeqID 写回包裹
        /// </summary>
        public void SaveInvoice(WishInvoice invoice)
        {
            // Runs Insert inside a transaction, so the package and its orders are committed
            // together. Afterwards invoice.InvoiceSeqID holds the new row id.
            Execute(tr => Insert(tr, invoice));
        }

        /// <summary>
        /// 保存包裹（isUpdateOrders 时连同订单），返回本地更新时间
        /// </summary>
        public DateTime UpdateInvoice(WishInvoice invoice, bool isUpdateOrders)
        {
            // The timestamp is set on the object before the write, so the stored LocalUpdateTime
            // and the returned value are the same instant.
            invoice.LocalUpdateTime = DateTime.Now;
            Execute(tr =>
            {
                using (SQLiteCommand cmd = tr.Connection.CreateCommand())
                {
                    cmd.Transaction = tr;
                    // Builds "Col=@Col" for every package column, for example
                    // "ShopSeqID=@ShopSeqID,LocalStatus=@LocalStatus,...". AddInvoiceParameters
                    // then supplies the matching parameters.
                    cmd.CommandText = "update WishInvoice set " + string.Join(",", InvoiceColumns.Split(',').Select(c => c + "=@" + c)) + " where SeqID=@SeqID;";
                    AddInvoiceParameters(cmd, invoice);
                    cmd.Parameters.AddWithValue("@SeqID", invoice.InvoiceSeqID);
                    cmd.ExecuteNonQuery();
                }
                // When this is false only the package row changes, and stored orders stay as they
                // are even if OrderList differs.
                if (isUpdateOrders)
                {
                    SaveOrders(tr, invoice);
                }
            });
            return invoice.LocalUpdateTime;
        }

        /// <summary>
        /// Replaces the stored row for this OrderID and attaches it to invoiceSeqID, inside a
        /// transaction.
        /// </summary>
        public void UpdateOrder(long invoiceSeqID, WishOrder order)
        {
            Execute(tr => SaveOrder(tr, invoiceSeqID, order));
        }

        public void UpdateDeliveryCount(long invoiceSeqID, int deliveryCount, string shippingError)
        {
            // A null shippingError is written as NULL, because Update turns null parameter values
            // into DBNull. LocalUpdateTime is not touched here.
            Update("update WishInvoice set DeliveryCount=@DeliveryCount,ShippingError=@ShippingError where SeqID=@SeqID;", invoiceSeqID,
                new SQLiteParameter("@DeliveryCount", deliveryCount), new SQLiteParameter("@ShippingError", shippingError));
        }

        /// <summary>
        /// Each package is updated by a separate call on its own connection, not in one
        /// transaction, so a failure partway leaves the earlier packages already changed. An empty
        /// array does nothing.
        /// </summary>
        public void UpdateLocalState(WishInvoice[] invoices, WishOrderLocalStatus localStatus)
        {
            foreach (WishInvoice invoice in invoices)
            {
                UpdateLocalState(invoice, localStatus);
            }
        }

        /// <summary>
        /// Also stamps LocalUpdateTime with the current time. The stamp is not copied back to the
        /// invoice object.
        /// </summary>
        public void UpdateLocalState(WishInvoice invoice, WishOrderLocalStatus localStatus)
        {
            Update("update WishInvoice set LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime where SeqID=@SeqID;", invoice.InvoiceSeqID,
                new SQLiteParameter("@LocalStatus", (int)localStatus), new SQLiteParameter("@LocalUpdateTime", DateTime.Now));
        }

        /// <summary>
        /// Returns the time it wrote, so the caller can keep its LocalUpdateTime in step with the
        /// row.
        /// </summary>
        public DateTime UpdateMarks(long invoiceSeqID, MarkCollection marks)
        {
            DateTime now = DateTime.Now;
            // A null result from Helper.marksJion is stored as NULL.
            Update("update WishInvoice set Marks=@Marks,LocalUpdateTime=@LocalUpdateTime where SeqID=@SeqID;", invoiceSeqID,
                new SQLiteParameter("@Marks", (object)Helper.marksJion(marks) ?? DBNull.Value), new SQLiteParameter("@LocalUpdateTime", now));
            return now;
        }

        /// <summary>
        /// 保存物流信息，包裹不存在时返回 null
        /// </summary>
        public DateTime? UpdatePackage(long invoiceSeqID, AddressIsConsistentEunm shippingIsConsistent, string shippingProvider, string trackingNumber, string shipNote, double weight, string shippingError, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice, string logisticsCompany)
        {
            // Every shipping field passed in is overwritten, with nulls stored as NULL.
            // ShippingDate and ShippingStatus are not among them.
            DateTime now = DateTime.Now;
            int count = Update("update WishInvoice set ShippingIsConsistent=@ShippingIsConsistent,ShippingProvider=@ShippingProvider,TrackingNumber=@TrackingNumber,ShipNote=@ShipNote,Weight=@Weight,ShippingError=@ShippingError,PostAccountId=@PostAccountId,PostAccountName=@PostAccountName,PostAccountAddress=@PostAccountAddress,ReturnPostOffice=@ReturnPostOffice,LogisticsCompany=@LogisticsCompany,LocalUpdateTime=@LocalUpdateTime where SeqID=@SeqID;", invoiceSeqID,
                new SQLiteParameter("@ShippingIsConsistent", (int)shippingIsConsistent), new SQLiteParameter("@ShippingProvider", shippingProvider),
                new SQLiteParameter("@TrackingNumber", trackingNumber), new SQLiteParameter("@ShipNote", shipNote), new SQLiteParameter("@Weight", weight),
                new SQLiteParameter("@ShippingError", shippingError), new SQLiteParameter("@PostAccountId", postAccountId), new SQLiteParameter("@PostAccountName", postAccountName),
                new SQLiteParameter("@PostAccountAddress", postAccountAddress), new SQLiteParameter("@ReturnPostOffice", returnPostOffice),
                new SQLiteParameter("@LogisticsCompany", logisticsCompany), new SQLiteParameter("@LocalUpdateTime", now));
            // Zero affected rows means no package has this SeqID, and that is reported as null
            // instead of a time.
            return count > 0 ? now : (DateTime?)null;
        }

        /// <summary>
        /// 拆分、合并：删除原包裹（及其订单），保存新的包裹
        /// </summary>
        public void SplitAndMergeOrder(WishInvoice[] oldInvoices, params WishInvoice[] newInvoices)
        {
            // All old packages are deleted and all new ones inserted within one transaction, so if
            // any step throws, nothing is committed. Each new package gets a fresh SeqID, written
            // back to it by Insert.
            Execute(tr =>
            {
                foreach (WishInvoice invoice in oldInvoices)
                {
                    Delete(tr, invoice.InvoiceSeqID);
                }
                foreach (WishInvoice invoice in newInvoices)
                {
                    Insert(tr, invoice);
                }
            });
        }

        /// <summary>
        /// Removes each package together with its orders in one transaction.
        /// </summary>
        public void DeleteInvoice(WishInvoice[] invoices)
        {
            Execute(tr =>
            {
                foreach (WishInvoice invoice in invoices)
                {
                    Delete(tr, invoice.InvoiceSeqID);
                }
            });
        }

        public void UpdatePackageWeight(long invoiceSeqID, double packageWeight)
        {
            // Unlike UpdateLocalState and UpdatePackage, this does not change LocalUpdateTime.
            Update("update WishInvoice set Weight=@Weight where SeqID=@SeqID;", invoiceSeqID, new SQLiteParameter("@Weight", packageWeight));
        }

        /// <summary>
        /// Sets the package's PackageID and, for each order key, ReferencenNo. Orders are matched
        /// within this package only, so an OrderID belonging to another package changes nothing.
        /// </summary>
        public void UpdatePackageCode(long invoiceSeqID, string packageID, Dictionary<string, long> orderPackageCodes)
        {
            Execute(tr =>
            {
                using (SQLiteCommand cmd = tr.Connection.CreateCommand())
                {
                    cmd.Transaction = tr;
                    cmd.CommandText = "update WishInvoice set PackageID=@PackageID where SeqID=@SeqID;";
                    cmd.Parameters.AddWithValue("@PackageID", packageID);
                    cmd.Parameters.AddWithValue("@SeqID", invoiceSeqID);
                    cmd.ExecuteNonQuery();
                    // The same command object is reused with new text. Clearing the parameters on
                    // each pass drops the previous values, including the @SeqID bound for the
                    // first statement, which is why it is added again.
                    cmd.CommandText = "update WishOrderInfo set ReferencenNo=@ReferencenNo where InvoiceSeqID=@SeqID and OrderID=@OrderID;";
                    foreach (KeyValuePair<string, long> item in orderPackageCodes)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@ReferencenNo", item.Value);
                        cmd.Parameters.AddWithValue("@SeqID", invoiceSeqID);
                        cmd.Parameters.AddWithValue("@OrderID", item.Key);
                        cmd.ExecuteNonQuery();
                    }
                }
            });
        }

        /// <summary>
        /// Inserts one package row, reads its generated id and then writes its orders. It must run
        /// within the transaction Execute provides.
        /// </summary>
        private static void Insert(SQLiteTransaction tr, WishInvoice invoice)
        {
            using (SQLiteCommand cmd = tr.Connection.CreateCommand())
            {
                cmd.Transaction = tr;
                // last_insert_rowid() in the same command returns the rowid of the row just
                // inserted on this connection, and ExecuteScalar yields that value.
                cmd.CommandText = "insert into WishInvoice(" + InvoiceColumns + ") values(" + string.Join(",", InvoiceColumns.Split(',').Select(c => "@" + c)) + ");select last_insert_rowid();";
                AddInvoiceParameters(cmd, invoice);
                // The id is written back before SaveOrders runs, so the orders are stored under
                // the new package id and not under whatever id the object held before.
                invoice.InvoiceSeqID = Convert.ToInt64(cmd.ExecuteScalar());
            }
            SaveOrders(tr, invoice);
        }

        private static void Delete(SQLiteTransaction tr, long invoiceSeqID)
        {
            using (SQLiteCommand cmd = tr.Connection.CreateCommand())
            {
                cmd.Transaction = tr;
                // Orders are deleted first, then the package, in a single command that runs within
                // the caller's transaction.
                cmd.CommandText = "delete from WishOrderInfo where InvoiceSeqID=@SeqID;delete from WishInvoice where SeqID=@SeqID;";
                cmd.Parameters.AddWithValue("@SeqID", invoiceSeqID);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 包裹的订单：不在包裹中的删除，其余按订单号新增或覆盖
        /// </summary>
        private static void SaveOrders(SQLiteTransaction tr, WishInvoice invoice)
        {
            // A null order list is treated as empty, which makes the delete below remove every
            // stored order of the package.
            WishOrder[] orders = invoice.OrderList ?? new WishOrder[0];
            using (SQLiteCommand cmd = tr.Connection.CreateCommand())
            {
                cmd.Transaction = tr;
                // Removes stored orders of this package that are no longer in the list. For
                // example, with A and B stored and a list of B and C, A is deleted, then the loop
                // replaces B and inserts C. With an empty list the JSON is [], and all orders of
                // the package are removed.
                cmd.CommandText = "delete from WishOrderInfo where InvoiceSeqID=@SeqID and OrderID not in (select value from json_each(@Ids));";
                cmd.Parameters.AddWithValue("@SeqID", invoice.InvoiceSeqID);
                cmd.Parameters.AddWithValue("@Ids", JsonConvert.SerializeObject(orders.Select(o => o.OrderID)));
                cmd.ExecuteNonQuery();
            }
            foreach (WishOrder order in orders)
            {
                // Orders without a receiver take the package's receiver, so their CountryName
                // columns are filled. This changes the order object itself.
                if (order.Receiver == null)
                {
                    order.Receiver = invoice.Receiver;
                }
                SaveOrder(tr, invoice.InvoiceSeqID, order);
            }
        }

        /// <summary>
        /// Saves by delete-then-insert on OrderID. A stored row with this OrderID is removed
        /// whichever package held it, so saving an order under another package moves it there.
        /// </summary>
        private static void SaveOrder(SQLiteTransaction tr, long invoiceSeqID, WishOrder order)
        {
            using (SQLiteCommand cmd = tr.Connection.CreateCommand())
            {
                cmd.Transaction = tr;
                cmd.CommandText = "delete from WishOrderInfo where OrderID=@OrderID;insert into WishOrderInfo(" + OrderColumns + ") values(" + string.Join(",", OrderColumns.Split(',').Select(c => "@" + c)) + ");";
                // There is one value per OrderColumns entry, in the same order. A new column needs
                // its value at the same position, or parameters receive the wrong values. Enums
                // are stored as int and FulfillmentRecords as JSON text.
                object[] values =
                {
                    invoiceSeqID, order.OrderID, order.TransactionID, order.ProductID, order.VariantID, order.Quantity, order.SKU, order.Size, order.Color, (int)order.OnlineState,
                    order.ShippingProvider, order.TrackingNumber, order.ShippingDate, order.ShipNote, order.LastUpdate, order.OrderTotal, order.DaysToFulfill, order.Price, order.Cost, order.Shipping,
                    order.ShippingCost, order.ProductName, order.ProductImageUrl, order.Weight, order.OrderTime, order.ReferencenNo, order.BuyerID, order.RefundedBy, order.RefundedReason, order.RefundedTime,
                    order.DeclarePrice, order.DeclareWeight, order.DeclareCost, order.DeclareTradeName, order.DeclareTradeNameCN, order.DeclareRemark, order.Receiver?.CountryName, order.Receiver?.CountryCnName, order.IsWishExpress, order.IsCombinedOrder,
                    order.IsFbw, order.CurrencyCode, order.PremiumcarrierUpgraded, order.TrackingConfirmed, order.TrackingConfirmedDate, order.ConfirmedDelivery, order.DateShippingCarrierConfirmedDelivery, order.AdvancedLogistics, order.IsFbs, (int)order.OrderType,
                    order.FulfillmentRecords == null ? null : JsonConvert.SerializeObject(order.FulfillmentRecords), order.ExpectedShipTime, order.ExpectedDeliveryTime
                };
                AddParameters(cmd, OrderColumns, values);
                cmd.ExecuteNonQuery();
            }
        }

        private static void AddInvoiceParameters(SQLiteCommand cmd, WishInvoice i)
        {
            // A missing receiver is replaced by a new WishReceiver, so the address values below
            // can be read without null checks.
            WishReceiver receiver = i.Receiver ?? new WishReceiver();
            // OnlineState is written as 0 for a package without orders, and as the package's
            // OnlineState otherwise.
            object[] values =
            {
                i.ShopSeqID, (int)i.LocalStatus, i.OrderList != null && i.OrderList.Length > 0 ? (int)i.OnlineState : 0, Helper.marksJion(i.Marks), i.LocalUpdateTime, i.LocalRemark, i.PackageID, i.ShipNote, i.ShippingDate, i.TrackingNumber,
                i.ShippingProvider, i.ShippingCost, i.Weight, i.ShippingError, (int)i.ShippingStatus, i.LogisticsCompany, i.PostAccountId, i.PostAccountName, i.PostAccountAddress, i.ReturnPostOffice,
                (int)i.AddressIsConsistent, (int)i.ShippingIsConsistent, i.DeliveryCount, i.TemporaryCountry, receiver.CountryName, receiver.CountryCnName, receiver.ReceiverName, receiver.Street1, receiver.Street2, receiver.City,
                receiver.State, receiver.Country, receiver.ZipCode, receiver.PhoneNumber
            };
            AddParameters(cmd, InvoiceColumns, values);
        }

        private static void AddParameters(SQLiteCommand cmd, string columns, object[] values)
        {
            string[] names = columns.Split(',');
            for (int n = 0; n < names.Length; n++)
            {
                cmd.Parameters.AddWithValue("@" + names[n], values[n] ?? DBNull.Value);
            }
        }

        private int Update(string sql, long invoiceSeqID, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    foreach (SQLiteParameter p in parameters)
                    {
                        // Parameters created with a null value are switched to DBNull, so the
                        // statement stores NULL.
                        if (p.Value == null) p.Value = DBNull.Value;
                        cmd.Parameters.Add(p);
                    }
                    cmd.Parameters.AddWithValue("@SeqID", invoiceSeqID);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Commits only after the action returns. If the action throws, Commit is skipped, and
        /// disposing the transaction rolls back everything the action did. Commands inside must set
        /// Transaction to tr, as every caller here does.
        /// </summary>
        private void Execute(Action<SQLiteTransaction> action)
        {
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction tr = conn.BeginTransaction())
                {
                    action(tr);
                    tr.Commit();
                }
            }
        }

        #endregion

        #region 报关（WishSDeclare，共用的报关库）

        /// <summary>
        /// Reads declarations for the given SKUs from the declaration database, not the shop
        /// database. A null list behaves as an empty one and returns no rows. Only SKU and the
        /// declaration fields are filled.
        /// </summary>
        public List<ProductDeclare> LoadOrderDeclare(List<string> listSku)
        {
            List<ProductDeclare> list = new List<ProductDeclare>();
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.WSDeclareDB.ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select SKU,DECLAREPRICE,DECLAREWEIGHT,DECLARECOST,DECLARETRADENAME,DECLARETRADENAMECN,DECLAREREMARK from WishSDeclare where SKU in (select value from json_each(@Skus));";
                    cmd.Parameters.AddWithValue("@Skus", JsonConvert.SerializeObject(listSku ?? new List<string>()));
                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            list.Add(new ProductDeclare
                            {
                                SKU = Str(r, "SKU"),
                                DeclarePrice = Dbl(r, "DECLAREPRICE"),
                                DeclareWeight = Dbl(r, "DECLAREWEIGHT"),
                                DeclareCost = Dbl(r, "DECLARECOST"),
                                DeclareTradeName = Str(r, "DECLARETRADENAME"),
                                DeclareTradeNameCN = Str(r, "DECLARETRADENAMECN"),
                                DeclareRemark = Str(r, "DECLAREREMARK")
                            });
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Writes every entry with a non-blank SKU in one transaction, and nullable values become
        /// NULL.
        /// </summary>
        public void SaveOrderDeclare(ProductDeclare[] datas)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.WSDeclareDB.ConnectionString))
            {
                conn.Open();
                using (SQLiteTransaction tr = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = tr;
                    // "insert or replace" replaces any existing row that conflicts with the new
                    // one on a unique constraint of the table.
                    cmd.CommandText = "insert or replace into WishSDeclare(SKU,DECLAREPRICE,DECLAREWEIGHT,DECLARECOST,DECLARETRADENAME,DECLARETRADENAMECN,DECLAREREMARK) values(@SKU,@Price,@Weight,@Cost,@Name,@NameCN,@Remark);";
                    // Entries with a null or blank SKU are skipped without notice.
                    foreach (ProductDeclare item in datas.Where(d => !string.IsNullOrWhiteSpace(d.SKU)))
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@SKU", item.SKU);
                        cmd.Parameters.AddWithValue("@Price", (object)item.DeclarePrice ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Weight", (object)item.DeclareWeight ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Cost", (object)item.DeclareCost ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Name", (object)item.DeclareTradeName ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@NameCN", (object)item.DeclareTradeNameCN ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Remark", (object)item.DeclareRemark ?? DBNull.Value);
                        cmd.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the first declaration found for the SKU, or null when there is none.
        /// </summary>
        public ProductDeclare GetProductDeclareBySku(string sku)
        {
            return LoadOrderDeclare(new List<string> { sku }).FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Turns the stored marks text, whose items are separated by '|', into the matching marks
        /// from allMarks, in the text's order. An item that is not a number, or whose number
        /// matches no mark, is skipped.
        /// </summary>
        private static MarkCollection ReadMarks(string text, MemberMark[] allMarks)
        {
            // Empty text or a null mark list yields an empty collection, never null.
            if (string.IsNullOrEmpty(text) || allMarks == null)
            {
                return new MarkCollection();
            }
            List<MemberMark> marks = new List<MemberMark>();
            foreach (string item in text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // 打印类标记前面带10位时间（yyMMddHHmm），见 Helper.marksJion
                int id;
                // Any item longer than 10 characters loses its first 10 characters. For example, a
                // 12-character item is parsed from its last 2 characters, while "15" is parsed
                // whole.
                if (int.TryParse(item.Length > 10 ? item.Substring(10) : item, out id))
                {
                    // If several marks share the id, only the first is used.
                    MemberMark mark = allMarks.FirstOrDefault(m => m.SeqId == id);
                    if (mark != null)
                    {
                        marks.Add(mark);
                    }
                }
            }
            return new MarkCollection(marks);
        }

        /// <summary>
        /// These readers look up a column by name and turn DBNull into null (Str, Dbl, Date) or 0
        /// (Int). Other values are converted, so an integer column read with Str returns its digits
        /// as text.
        /// </summary>
        private static string Str(SQLiteDataReader r, string name)
        {
            object value = r[name];
            return value == DBNull.Value ? null : value.ToString();
        }

        private static int Int(SQLiteDataReader r, string name)
        {
            object value = r[name];
            // Convert.ToInt32 also accepts other numeric storage, such as long, but throws for
            // values outside int range.
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private static double? Dbl(SQLiteDataReader r, string name)
        {
            object value = r[name];
            // Integers stored in a real column convert too; for example, a stored 2 reads as 2.0.
            return value == DBNull.Value ? (double?)null : Convert.ToDouble(value);
        }

        private static DateTime? Date(SQLiteDataReader r, string name)
        {
            object value = r[name];
            // Convert.ToDateTime accepts a DateTime value or a parsable date string, and throws
            // for anything else.
            return value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value);
        }
    }
}
