/*
 * Stores a shop's eBay invoices in SQLite and rebuilds them as object graphs. An invoice row owns
 * order and package rows, each order owns product and PayPal-transaction rows, and package-product
 * rows tie a package to an order line by OrderLineItemID. Writers are small per-table helpers that
 * share one SQLiteTransaction: the invoice row goes in first, and its new SeqID becomes the
 * InvoiceSeqID of everything beneath it. GetEbayInvoce reads all six tables in one batch and joins
 * them in memory, loading orders and their items before packages because package products are
 * matched against those items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.IDAL;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.DALFactory;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Exceptions;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// 从数据库获取数据
    /// </summary>
    public class OrderDAL : IEbayOrderDAL
    {
        /// <summary>
        /// 当前平台
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OrderDAL(ONLINE_SHOP currentShop)
        {
            // CurrentShop has a private setter and is set only here. Every connection this class
            // opens comes from Helper.CreateConnection(CurrentShop), so one OrderDAL instance
            // reads and writes the database of the shop it was built with.
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// Fetches the Mark definitions through the DAL factory's mark DAL. GetEbayInvoce calls it
        /// once, before opening its own connection, and passes the array down to GetInvoice, which
        /// turns each invoice's stored Marks text into a MarkCollection against this list.
        /// </summary>
        Mark[] GetMarks()
        {
            return Factory.EnsureInstance().CreateMarkDAL().LoadItems();
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="item"></param>
        public void Insert(EbayInvoice item)
        {
            // Writes a new invoice with all its children on a connection opened just for this
            // call. The using blocks dispose the transaction and the connection whether or not the
            // commit is reached.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // InsertInvoice and every helper it calls run their commands on this one
                        // transaction. An exception from any table (invoice, orders, items, PayPal
                        // rows, packages, package products) rolls back every earlier statement, so
                        // no partial invoice is left behind.
                        InsertInvoice(item, transaction);
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        // The bare throw rethrows the original exception with its stack intact
                        // after the rollback, so the caller still sees the SQLite error that
                        // caused it.
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }

            }

        }

        /// <summary>
        /// 插入数据库
        /// </summary>
        /// <param name="invoice">数据</param>
        /// <param name="transaction">事务控制</param>
        private void InsertInvoice(EbayInvoice invoice, SQLiteTransaction transaction)
        {
            // Must run first: it inserts the invoice row and writes the new row id into
            // invoice.SeqID. The next two calls read that SeqID to set InvoiceSeqID on each order
            // and package, so calling them earlier would stamp whatever SeqID the object held
            // before.
            InsertOneInvoice(invoice, transaction);
            ReplaceOrUpdateOrders(invoice.ContainOrders, invoice.SeqID, transaction);
            // Packages come after orders. Each package's product links name an order line by its
            // OrderLineItemID and the package by its PackageId. Neither value is produced by the
            // inserts above, so both must already be filled on the objects.
            ReplacePackages(invoice.ContainPackage, invoice.SeqID, transaction);
        }

        /// <summary>
        /// 将订单保存到数据库，保存之后返回id
        /// 账单的insert语句
        /// </summary>
        /// <param name="invoice"></param>
        private static void InsertOneInvoice(EbayInvoice invoice, SQLiteTransaction transaction)
        {
            // Inserts only the EbayInvoice row; orders and packages are written by other helpers.
            // The statement is assembled from fixed text, and every value travels as a named
            // SQLite parameter.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Append("insert into EbayInvoice(");

            #region 插入项目

            // Column names and the @-names below are matched by position, not by name. Adding a
            // column means inserting its @-name at the same place in the values list and adding a
            // parameter with that name to the array. LocalRemark is not in this list;
            // UpdateLocalRemark fills it later.
            sqlStr.Append("AddressOwner,BuyerUserID,PostalCode,AddressID,CityName,Country,CountryName,ExternalAddressID,Name,Phone,StateOrProvince,Street,Street1,Street2,LocalStatus,Marks,BuyerEmail,FirstName,Currency,LastName,UpdateTime");

            #endregion 插入项目

            sqlStr.Append(") values(");

            #region 插入值

            sqlStr.Append("@AddressOwner,@BuyerUserID,@PostalCode,@AddressID,@CityName,@Country,@CountryName,@ExternalAddressID,@Name,@Phone,@StateOrProvince,@Street,@Street1,@Street2,@LocalStatus,@Marks,@BuyerEmail,@FirstName,@Currency,@LastName,@UpdateTime");

            #endregion 插入值

            sqlStr.Append(");");
            // This is a second statement in the same command. last_insert_rowid() gives the row id
            // SQLite assigned to the insert just made on this connection. With FROM EbayInvoice it
            // is repeated once per table row, all with the same value, and ExecuteScalar keeps the
            // first.
            sqlStr.Append("select last_insert_rowid() from EbayInvoice;");
            // Address fields come from invoice.Address. AddressOwner is saved as the enum member's
            // name through ToString, and GetInvoice turns it back with Enum.Parse. LocalStatus is
            // narrowed to a byte and read back with byte.Parse. The Currency column is filled from
            // invoice.Address.Currency.
            SQLiteParameter[] parameters = new SQLiteParameter[] {
                            new SQLiteParameter("@AddressOwner", DbType.String, 20) { Value = invoice.Address.AddressOwner.ToString() },

                            new SQLiteParameter("@BuyerUserID", DbType.String,200) { Value = invoice.Address.BuyerUserID },
                            new SQLiteParameter("@PostalCode", DbType.String,32) { Value = invoice.Address.PostalCode },
                            new SQLiteParameter("@AddressID", DbType.String,20) { Value = invoice.Address.AddressID ,},
                            new SQLiteParameter("@CityName", DbType.String,100) { Value =invoice.Address.CityName },
                            new SQLiteParameter("@Country", DbType.Int32) { Value = invoice.Address.Country },
                            new SQLiteParameter("@CountryName", DbType.String,100) { Value = invoice.Address.CountryName },
                            new SQLiteParameter("@ExternalAddressID", DbType.String,100) { Value = invoice.Address.ExternalAddressID },
                            new SQLiteParameter("@Name", DbType.String,100) { Value = invoice.Address.Name },
                            new SQLiteParameter("@Phone",DbType.String,100) { Value = invoice.Address.Phone },
                            new SQLiteParameter("@StateOrProvince", DbType.String,100) { Value = invoice.Address.StateOrProvince },
                            new SQLiteParameter("@Street", DbType.String,100) { Value =invoice.Address.Street  },
                            new SQLiteParameter("@Street1", DbType.String,100) { Value = invoice.Address.Street1 ,},
                            new SQLiteParameter("@Street2", DbType.String,100) { Value =invoice.Address.Street2 },
                            new SQLiteParameter("@LocalStatus", DbType.Byte) { Value = (byte)invoice.LocalStatus },
                            new SQLiteParameter("@Marks", DbType.String,1000) { Value =invoice.Marks },
                            new SQLiteParameter("@BuyerEmail", DbType.String,255) { Value =invoice.Address.Email },
                            new SQLiteParameter("@FirstName", DbType.String,255) { Value =invoice.Address.FirstName,},
                            new SQLiteParameter("@LastName", DbType.String,255) { Value =invoice.Address.LastName },
                            new SQLiteParameter("@Currency", DbType.String,8) { Value =invoice.Address.Currency },
                            new SQLiteParameter("@UpdateTime", DbType.DateTime) { Value =invoice.UpdateTime },
            };
            // The command is bound to the caller's transaction and its connection, so the insert
            // only becomes permanent when that transaction commits.
            using (SQLiteCommand command = new SQLiteCommand(sqlStr.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStr.ToString();
                Helper.AddParameter(command, parameters);
                // Writes the new key back onto the caller's object. Example: if SQLite assigns row
                // id 57, invoice.SeqID becomes 57, and the orders and packages written next in the
                // same transaction carry InvoiceSeqID 57.
                invoice.SeqID = Convert.ToInt64(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Writes each order, with its items and PayPal details, in array order under the one
        /// invoice id. The array must not be null. An empty array writes nothing and leaves any
        /// stored orders as they are.
        /// </summary>
        private void ReplaceOrUpdateOrders(EbayOrder[] orders, long invoiceSeqID, SQLiteTransaction transaction)
        {
            foreach (EbayOrder order in orders)
            {
                ReplaceOrUpdateOrder(order, invoiceSeqID, transaction);
            }
        }

        /// <summary>
        /// For each package, writes the package row first and then one EbayPackageProduct row per
        /// entry in its PackageProduct collection. A package whose PackageProduct is null gets only
        /// its own row.
        /// </summary>
        private void ReplacePackages(EbayPackage[] package, long invoiceSeqID, SQLiteTransaction transaction)
        {
            foreach (EbayPackage item in package)
            {
                ReplacePackage(item, invoiceSeqID, transaction);
                if (item.PackageProduct != null)
                {
                    foreach (EbayPackageProduct proper in item.PackageProduct)
                    {
                        // The link row stores the item's OrderLineItemID, not the item, plus the
                        // PackageId of the enclosing package. When GetPackagePro reloads it, that
                        // id is looked up again among the order lines of the same invoice. A link
                        // whose line is not in the invoice's orders therefore makes the read
                        // throw.
                        ReplacePackageProduct(proper.EbayItem.OrderLineItemID, proper.Quantity, proper.ShippingStatus, proper.Message, item.PackageId, transaction);
                    }
                }
            }

        }


        /// <summary>
        /// 插入一条保单，已经存在则替换
        /// </summary>
        /// <param name="order"></param>
        private void ReplaceOrUpdateOrder(EbayOrder order, long invoiceSeqID, SQLiteTransaction transaction)
        {
            // Writes the order row first, then its items and PayPal rows keyed by order.OrderID,
            // so OrderID must be set before this call.
            ReplaceOneOrder(order, invoiceSeqID, transaction);
            // A null ItemArray or PayPalDetails skips that table. Rows stored earlier for this
            // order are neither deleted nor changed, so removing an item from the array does not
            // remove it from the database.
            if (order.ItemArray != null)
            {
                ReplaceItems(order.ItemArray, order.OrderID, transaction);
            }
            if (order.PayPalDetails != null)
            {
                ReplaceOrUpdatePaypal(order.PayPalDetails, order.OrderID, transaction);
            }
        }

        /// <summary>
        /// 替换peypal数据
        /// </summary>
        /// <param name="paypal"></param>
        private void ReplaceOrUpdatePaypal(EbayPayPalTransactionDetails[] paypal, string orderId, SQLiteTransaction transaction)
        {
            // Writes every PayPal transaction under the same order id, one command each, on the
            // caller's transaction.
            foreach (EbayPayPalTransactionDetails payPal in paypal)
            {
                ReplacePayPal(payPal, orderId, transaction);
            }
        }

        /// <summary>
        /// 插入一条pyalpal
        /// </summary>
        /// <param name="paypal"></param>
        private static void ReplacePayPal(EbayPayPalTransactionDetails paypal, string orderID, SQLiteTransaction transaction)
        {
            // REPLACE INTO inserts the row. When its values clash with an existing row on a key
            // the table defines, SQLite first deletes the clashing row, so saving the same
            // transaction again overwrites it instead of failing.
            StringBuilder sqlStrUpdate = new StringBuilder();
            sqlStrUpdate.Append("replace into EbayPayPalTransactionDetails(");
            #region 插入项目
            sqlStrUpdate.Append("ExternalTransactionID,OrderID,ExternalTransactionStatus,ExternalTransactionTime,FeeOrCreditAmount,PaymentOrRefundAmount,TransactionReferenceCodeType,Payee,RefundType");
            #endregion
            sqlStrUpdate.Append(") values(");
            #region 插入值
            sqlStrUpdate.Append("@ExternalTransactionID,@OrderID,@ExternalTransactionStatus,@ExternalTransactionTime,@FeeOrCreditAmount,@PaymentOrRefundAmount,@TransactionReferenceCodeType,@Payee,@RefundType");
            #endregion
            sqlStrUpdate.Append(");");
            // These three enum fields are stored as member names through ToString, unlike the
            // order's status enums, which are stored as numbers. GetPayPal reads them back with
            // Enum.Parse, so renaming an enum member stops rows saved under the old name from
            // loading.
            SQLiteParameter[] updateSql = new SQLiteParameter[] {
                            new SQLiteParameter("@ExternalTransactionID", DbType.String,300) { Value = paypal.ExternalTransactionID },
                            new SQLiteParameter("@OrderID", DbType.String,50) { Value = orderID },
                            new SQLiteParameter("@ExternalTransactionStatus", DbType.String,15) { Value = paypal.ExternalTransactionStatus.ToString() },
                            new SQLiteParameter("@ExternalTransactionTime", DbType.DateTime) { Value = paypal.ExternalTransactionTime },
                            new SQLiteParameter("@FeeOrCreditAmount", DbType.Double) { Value = paypal.FeeOrCreditAmount },
                            new SQLiteParameter("@PaymentOrRefundAmount", DbType.Double) { Value = paypal.PaymentOrRefundAmount },
                            new SQLiteParameter("@TransactionReferenceCodeType", DbType.String,30){ Value = paypal.TransactionReferenceCodeType.ToString() },
                            new SQLiteParameter("@RefundType", DbType.String,20){ Value = paypal.RefundType.ToString() },
                            new SQLiteParameter("@Payee",DbType.String,100){ Value = paypal.Payee },
            };
            using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStrUpdate.ToString();
                Helper.AddParameter(command, updateSql);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes only the EbayOrder row: a copy of the buyer address, the money and time fields,
        /// and the owning invoice id. It does not touch items or PayPal rows. SaveInvoices calls it
        /// directly for that reason, while ReplaceOrUpdateOrder adds the children.
        /// </summary>
        private static void ReplaceOneOrder(EbayOrder order, long invoiceSeqID, SQLiteTransaction transaction)
        {
            StringBuilder sqlStrUpdate = new StringBuilder();
            sqlStrUpdate.Append("replace into EbayOrder(");
            #region 插入项目
            sqlStrUpdate.Append("InvoiceSeqID,OrderID,CheckoutStatus,PaymentStatus,AmountPaid,BuyerCheckoutMessage,BuyerUserID,LastTimeModified,CreatedTime,EIASToken,OrderStatus,PaidTime,RefundAmount,RefundStatus,ShippedTime,Subtotal,Total,Currency,ShippingServiceCost,ShippingService,AddressID,AddressOwner,CityName,Country,CountryName,ExternalAddressID,Name,Phone,StateOrProvince,Street,Street1,Street2,PostalCode,FirstName,LastName,BuyerEmail,Remark,SellingManagerSalesRecordNumber");
            #endregion
            sqlStrUpdate.Append(") values(");
            #region 插入值
            sqlStrUpdate.Append("@InvoiceSeqID,@OrderID,@CheckoutStatus,@PaymentStatus,@AmountPaid,@BuyerCheckoutMessage,@BuyerUserID,@LastTimeModified,@CreatedTime,@EIASToken,@OrderStatus,@PaidTime,@RefundAmount,@RefundStatus,@ShippedTime,@Subtotal,@Total,@Currency,@ShippingServiceCost,@ShippingService,@AddressID,@AddressOwner,@CityName,@Country,@CountryName,@ExternalAddressID,@Name,@Phone,@StateOrProvince,@Street,@Street1,@Street2,@PostalCode,@FirstName,@LastName,@BuyerEmail,@Remark,@SellingManagerSalesRecordNumber");
            #endregion
            sqlStrUpdate.Append(");");



            // CheckoutStatus, PaymentStatus, RefundStatus and Country are cast to int here, and
            // GetEbayOrder rebuilds them with int.Parse, so their stored values are the enum
            // numbers. Changing an enum's numeric values changes what stored rows mean.
            SQLiteParameter[] updateSql = new SQLiteParameter[] {
                            new SQLiteParameter("@InvoiceSeqID", DbType.Int32) { Value = invoiceSeqID },
                            #region 插入值

                            new SQLiteParameter("@OrderID", DbType.String,50) { Value = order.OrderID },
                            new SQLiteParameter("@CheckoutStatus", DbType.Int32) { Value = (int)order.CheckoutStatus },
                            new SQLiteParameter("@PaymentStatus", DbType.Int32) { Value = (int)order.PaymentStatus },
                            new SQLiteParameter("@AmountPaid",DbType.Double) { Value = order.AmountPaid },
                            new SQLiteParameter("@BuyerCheckoutMessage",DbType.String,1000) { Value = order.BuyerCheckoutMessage },
                            new SQLiteParameter("@BuyerUserID",DbType.String,200) { Value = order.Address.BuyerUserID },
                            new SQLiteParameter("@LastTimeModified",DbType.DateTime) { Value = order.LastTimeModified },
                            new SQLiteParameter("@CreatedTime",DbType.DateTime) { Value = order.CreatedTime },
                            new SQLiteParameter("@EIASToken",DbType.String,200) { Value = order.EIASToken },
                            new SQLiteParameter("@OrderStatus",DbType.Int32) { Value = order.OrderStatus },
                            new SQLiteParameter("@PaidTime",DbType.DateTime) { Value = order.PaidTime },
                            new SQLiteParameter("@RefundAmount",DbType.Double) { Value = order.RefundAmount },
                            new SQLiteParameter("@RefundStatus", DbType.Int32) { Value = (int)order.RefundStatus },
                            new SQLiteParameter("@ShippedTime", DbType.DateTime) { Value = order.ShippedTime },
                            new SQLiteParameter("@Subtotal", DbType.Double) { Value = order.Subtotal },
                            new SQLiteParameter("@Total", DbType.Double) { Value = order.Total },
                            new SQLiteParameter("@Currency",DbType.String,10) { Value = order.Address.Currency },
                            new SQLiteParameter("@ShippingServiceCost", DbType.Double) { Value = order.ShippingServiceCost },
                            new SQLiteParameter("@ShippingService",DbType.String,100) { Value = order.ShippingService },

                            new SQLiteParameter("@AddressID", DbType.String) { Value = order.Address.AddressID },
                            new SQLiteParameter("@AddressOwner", DbType.String,20) { Value = order.Address.AddressOwner.ToString() },
                            new SQLiteParameter("@CityName", DbType.String,100) { Value = order.Address.CityName },
                            new SQLiteParameter("@Country", DbType.Int32) { Value = (int)order.Address.Country },
                            new SQLiteParameter("@CountryName", DbType.String,100) { Value = order.Address.CountryName },
                            new SQLiteParameter("@ExternalAddressID", DbType.String,100) { Value = order.Address.ExternalAddressID },
                            new SQLiteParameter("@Name",DbType.String,100) { Value = order.Address.Name },
                            new SQLiteParameter("@Phone", DbType.String,100) { Value = order.Address.Phone },
                            new SQLiteParameter("@StateOrProvince", DbType.String,100) { Value = order.Address.StateOrProvince },
                            new SQLiteParameter("@Street", DbType.String,100) { Value = order.Address.Street },
                            new SQLiteParameter("@Street1", DbType.String,100) { Value = order.Address.Street1 },
                            new SQLiteParameter("@Street2", DbType.String,100) { Value = order.Address.Street2 },
                            new SQLiteParameter("@FirstName",DbType.String,255) { Value = order.Address.FirstName },
                            new SQLiteParameter("@LastName", DbType.String,255){ Value = order.Address.LastName },
                            new SQLiteParameter("@PostalCode", DbType.String,32) { Value = order.Address.PostalCode },
                            new SQLiteParameter("@BuyerEmail", DbType.String,255) { Value = order.Address.Email },
                            new SQLiteParameter("@Remark", DbType.String,1000) { Value = order.Remark },

                            new SQLiteParameter("@SellingManagerSalesRecordNumber", DbType.Int32) { Value = order.SellingManagerSalesRecordNumber },
                            #endregion
            };
            // Executed on the caller's transaction. An exception here propagates, and the caller's
            // rollback undoes the order row along with anything else written so far.
            using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStrUpdate.ToString();
                Helper.AddParameter(command, updateSql);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes one EbayPackage row under the given invoice id on the caller's transaction. The
        /// method is public, but it neither opens nor commits anything itself, so a caller must
        /// supply an open transaction and commit it.
        /// </summary>
        public void ReplacePackage(EbayPackage package, long invoiceSeqID, SQLiteTransaction transaction)
        {
            // IsAlreadyUpload is stored as 1 for true and 2 for false. Example: a package with
            // IsAlreadyUpload false is written as 2, and GetPackage maps 2 back to false and 1 to
            // true. Any other stored value leaves the loaded flag unset.
            int IsAlUp = 2;
            if (package.IsAlreadyUpload)
            {
                IsAlUp = 1;
            }
            StringBuilder sqlStrUpdate = new StringBuilder();
            sqlStrUpdate.Append("Replace into EbayPackage(");
            #region 插入项目
            sqlStrUpdate.Append("InvoiceSeqID,PackageID,TrackingNumber,ShippingType,ShippingCarrierUsed,ShippingRemark,LocalShippingRemark,GrossWeight,ShippingServiceCost,IsAlreadyUpload,UploadErrorMessage");
            #endregion
            sqlStrUpdate.Append(") values(");
            #region 插入值
            sqlStrUpdate.Append("@InvoiceSeqID,@PackageID,@TrackingNumber,@ShippingType,@ShippingCarrierUsed,@ShippingRemark,@LocalShippingRemark,@GrossWeight,@ShippingServiceCost,@IsAlreadyUpload,@UploadErrorMessage");
            #endregion
            sqlStrUpdate.Append(");");

            // Parameters are bound by name, so their order in this array (UploadErrorMessage
            // before IsAlreadyUpload) need not follow the column list.
            SQLiteParameter[] parameters = new SQLiteParameter[] {
                            #region 插入值
                            new SQLiteParameter("@InvoiceSeqID", DbType.Int32) { Value = invoiceSeqID },
                            new SQLiteParameter("@PackageID", DbType.String,50) { Value = package.PackageId },
                            new SQLiteParameter("@TrackingNumber", DbType.String,500) { Value = package.TrackingNumber },
                            new SQLiteParameter("@ShippingType",DbType.String,64) { Value = package.ShippingType },
                            new SQLiteParameter("@ShippingCarrierUsed", DbType.String,255) { Value = package.ShippingCarrierUsed },
                            new SQLiteParameter("@ShippingRemark", DbType.String,500) { Value = package.ShippingRemark },
                            new SQLiteParameter("@LocalShippingRemark", DbType.String,500) { Value = package.LocalShippingRemark},
                            new SQLiteParameter("@GrossWeight", DbType.Double) { Value = package.GrossWeight },
                            new SQLiteParameter("@ShippingServiceCost", DbType.Double) { Value = package.ShippingServiceCost },
                            new SQLiteParameter("@UploadErrorMessage", DbType.String,500) { Value = package.UploadErrorMessage },
                            new SQLiteParameter("@IsAlreadyUpload", DbType.Int32) { Value = IsAlUp },
                            #endregion
            };
            using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStrUpdate.ToString();
                Helper.AddParameter(command, parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 插入物流单中的订单
        /// </summary>
        private void ReplacePackageProduct(string orderLineItemID, int quantity, EbayPackageUploadStatus shippingStatus, string message, string packageID, SQLiteTransaction transaction)
        {
            // Writes the link between a package and one order line. PackageCode holds the package
            // id and EbayProductID holds the line's OrderLineItemID. ShippingStatus is stored as
            // the enum's byte value, which GetPackagePro converts back.
            StringBuilder sqlStrUpdate = new StringBuilder();
            sqlStrUpdate.Append("replace into EbayPackageProduct(");
            #region 插入项目
            sqlStrUpdate.Append("PackageCode,EbayProductID,Quantity,ShippingStatus,Message");
            #endregion
            sqlStrUpdate.Append(") values(");
            #region 插入值
            sqlStrUpdate.Append("@PackageCode,@EbayProductID,@Quantity,@ShippingStatus,@Message");
            #endregion
            sqlStrUpdate.Append(");");

            SQLiteParameter[] parameters = new SQLiteParameter[] {
                           new SQLiteParameter("@PackageCode", DbType.String,50) { Value =packageID },
                            new SQLiteParameter("@EbayProductID", DbType.String,50) { Value = orderLineItemID },
                            new SQLiteParameter("@Quantity", DbType.Int32) { Value = quantity },
                            new SQLiteParameter("@ShippingStatus", DbType.Byte){ Value = (byte)shippingStatus },
                            new SQLiteParameter("@Message", DbType.String,500) { Value = message },
            };
            using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStrUpdate.ToString();
                Helper.AddParameter(command, parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes each item under the same order id. The array must not be null; an empty one
        /// writes nothing.
        /// </summary>
        private void ReplaceItems(EbayItem[] products, string orderID, SQLiteTransaction transaction)
        {
            foreach (EbayItem item in products)
            {
                ReplaceItem(item, orderID, transaction);
            }
        }

        /// <summary>
        /// Writes one EbayProduct row. The order id comes from the argument rather than from
        /// item.OrderID, so the caller decides which order the row belongs to; UpdateItem passes
        /// the owning order's id.
        /// </summary>
        private void ReplaceItem(EbayItem item, string orderID, SQLiteTransaction transaction)
        {


            StringBuilder sqlStrUpdate = new StringBuilder();
            // The table name is bracket-quoted here; other statements name EbayProduct without
            // brackets, and both forms refer to the same table.
            sqlStrUpdate.Append("replace into [EbayProduct](");
            #region 插入项目
            sqlStrUpdate.Append("OrderID,BuyerGuaranteePrice,TransactionID,PaymentMethodUsed,CampaignDisplayName,ItemDiscountAmount,ChippingDiscountAmount,BuyerEmail,BuyerPaidStatus,FinalValueFee,InvoiceSentTime,OrderLineItemID,PayPalEmailAddress,QuantityPurchased,RefundAmount,RefundStatus,SellerPaidStatus,ShippingServiceSelected,Taxes,TotalPrice,TransactionPrice,PaidTime,Platform,TransactionSiteID,ItemID,Title,ISBN,PictureURL,CurrentPrice,BuyItNowPrice,StartPrice,AutoPay,Currency,AvailableQuantity,Variation,SKU,ShippingServiceCost,Weight,WeightUnit,Specification,SellingManagerSalesRecordNumber,Site,LotSize,CategoryName,CategoryNameCN,ViewItemURL");
            #endregion
            sqlStrUpdate.Append(") values(");
            #region 插入值
            sqlStrUpdate.Append("@OrderID,@BuyerGuaranteePrice,@TransactionID,@PaymentMethodUsed,@CampaignDisplayName,@ItemDiscountAmount,@ChippingDiscountAmount,@BuyerEmail,@BuyerPaidStatus,@FinalValueFee,@InvoiceSentTime,@OrderLineItemID,@PayPalEmailAddress,@QuantityPurchased,@RefundAmount,@RefundStatus,@SellerPaidStatus,@ShippingServiceSelected,@Taxes,@TotalPrice,@TransactionPrice,@PaidTime,@Platform,@TransactionSiteID,@ItemID,@Title,@ISBN,@PictureURL,@CurrentPrice,@BuyItNowPrice,@StartPrice,@AutoPay,@Currency,@AvailableQuantity,@Variation,@SKU,@ShippingServiceCost,@Weight,@WeightUnit,@Specification,@SellingManagerSalesRecordNumber,@Site,@LotSize,@CategoryName,@CategoryNameCN,@ViewItemURL");
            #endregion
            sqlStrUpdate.Append(");");

            // AutoPay becomes 1 or 0. GetItem maps 0 back to false and any other number to true.
            int autoPay = 0;
            if (item.AutoPay)
            {
                autoPay = 1;
            }
            else
            {
                autoPay = 0;
            }
            // Enum fields such as PaymentMethodUsed, RefundStatus, Platform, TransactionSiteID,
            // Currency and Site are stored as their int values. Variation is turned into text by
            // DecryptAttr, which gives null when no attribute has a value. Weight is converted to
            // decimal.
            SQLiteParameter[] parameters = new SQLiteParameter[] {
                            #region 插入值
                            new SQLiteParameter("@OrderID", DbType.String,50) { Value = orderID },
                            new SQLiteParameter("@BuyerGuaranteePrice", DbType.Double) { Value = item.BuyerGuaranteePrice },
                            new SQLiteParameter("@TransactionID", DbType.String,38) { Value = item.TransactionID },
                            new SQLiteParameter("@PaymentMethodUsed", DbType.Int32) { Value = (int)item.PaymentMethodUsed },
                            new SQLiteParameter("@CampaignDisplayName",DbType.String,255) { Value = item.CampaignDisplayName },
                            new SQLiteParameter("@ItemDiscountAmount", DbType.Double) { Value = item.ItemDiscountAmount },
                            new SQLiteParameter("@ChippingDiscountAmount", DbType.Double) { Value = item.ChippingDiscountAmount },
                            new SQLiteParameter("@BuyerEmail",DbType.String,255) { Value = item.BuyerEmail },
                            new SQLiteParameter("@BuyerPaidStatus", DbType.Int32){ Value = (int)item.BuyerPaidStatus },
                            new SQLiteParameter("@FinalValueFee", DbType.Double) { Value = item.FinalValueFee },
                            new SQLiteParameter("@InvoiceSentTime", DbType.DateTime) { Value = item.InvoiceSentTime },
                            new SQLiteParameter("@OrderLineItemID", DbType.String,50) { Value = item.OrderLineItemID },
                            new SQLiteParameter("@PayPalEmailAddress",DbType.String,255) { Value = item.PayPalEmailAddress },
                            new SQLiteParameter("@QuantityPurchased",DbType.Int32) { Value = item.QuantityPurchased },
                            new SQLiteParameter("@RefundAmount",DbType.Double) { Value = item.RefundAmount },
                            new SQLiteParameter("@RefundStatus", DbType.Int32) { Value = (int)item.RefundStatus },
                            new SQLiteParameter("@SellerPaidStatus", DbType.Int32) { Value = (int)item.SellerPaidStatus },
                            new SQLiteParameter("@ShippingServiceSelected",DbType.String,100){ Value = item.ShippingServiceSelected },
                            new SQLiteParameter("@Taxes",DbType.Double) { Value = item.Taxes },
                            new SQLiteParameter("@TotalPrice", DbType.Double) { Value = item.TotalPrice },
                            new SQLiteParameter("@TransactionPrice", DbType.Double) { Value = item.TransactionPrice },
                            new SQLiteParameter("@PaidTime", DbType.DateTime) { Value =item.PaidTime },
                            new SQLiteParameter("@Platform", DbType.Int32){ Value = (int)item.Platform },
                            new SQLiteParameter("@TransactionSiteID", DbType.Int32) { Value = (int)item.TransactionSiteID },
                            new SQLiteParameter("@ItemID", DbType.String,38) { Value = item.ItemID },
                            new SQLiteParameter("@Title", DbType.String,255) { Value =item.Title },
                            new SQLiteParameter("@ISBN", DbType.String,13) { Value = item.ISBN },
                            new SQLiteParameter("@PictureURL", DbType.String,255) { Value = item.PictureURL },
                            new SQLiteParameter("@CurrentPrice", DbType.Double) { Value = item.CurrentPrice },
                            new SQLiteParameter("@BuyItNowPrice", DbType.Double) { Value = item.BuyItNowPrice },
                            new SQLiteParameter("@StartPrice", DbType.Double) { Value = item.StartPrice },
                            new SQLiteParameter("@AutoPay", DbType.Int32) { Value = autoPay },
                            new SQLiteParameter("@Currency", DbType.Int32){ Value = (int)item.Currency },
                            new SQLiteParameter("@AvailableQuantity", DbType.Int32) { Value = item.AvailableQuantity },
                            new SQLiteParameter("@Variation", DbType.String,2000) { Value = DecryptAttr(item.Variation) },
                            new SQLiteParameter("@SKU", DbType.String,50) { Value = item.SKU },
                            new SQLiteParameter("@ShippingServiceCost", DbType.Double) { Value = item.ShippingServiceCost },
                            new SQLiteParameter("@Weight",DbType.Decimal) { Value = Convert.ToDecimal( item.Weight)},  
                            new SQLiteParameter("@WeightUnit", DbType.String,10) { Value = item.WeightUnit },
                            new SQLiteParameter("@Specification", DbType.String,500){ Value = item.Specification },
                            new SQLiteParameter("@SellingManagerSalesRecordNumber", DbType.Int32) { Value = item.SellingManagerSalesRecordNumber },
                             new SQLiteParameter("@Site", DbType.Int32){ Value = (int)item.Site },
                            new SQLiteParameter("@LotSize", DbType.Int32) { Value = item.LotSize },
                            new SQLiteParameter("@CategoryName",DbType.String,50) { Value = item.CategoryName   },
                            new SQLiteParameter("@CategoryNameCN", DbType.String,50){ Value = item.CategoryNameCN },
                            new SQLiteParameter("@ViewItemURL", DbType.String,200) {Value= item.ViewItemURL },
                            #endregion
            };
            // Runs on the caller's transaction like the other write helpers, so it commits or
            // rolls back together with the rest of the order.
            using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStrUpdate.ToString();
                Helper.AddParameter(command, parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        string DecryptAttr(EbayItemAttr[] datas)
        {
            // Turns item attributes into the single string stored in the Variation column. A null
            // or empty array returns null as the parameter value, and GetItem skips blank
            // Variation values when reading.
            if (datas == null || datas.Length == 0) { return null; }
            IList<EbayItemAttr> items = new List<EbayItemAttr>();
            foreach (var d in datas)
            {
                // Attributes whose Value array is null are dropped, so they vanish from the stored
                // text.
                if (d.Value != null)
                {
                    items.Add(d);
                }
            }
            if (items != null && items.Count > 0)
            {
                // Only the first string of each attribute's Value is kept, paired with its Name.
                // Example: {Color:[Red, Blue]} and {Size:null} yield the single pair [Color, Red]
                // before Helper.Encrypt turns the pairs into text. Each kept Value needs at least
                // one element, or the index throws. If every attribute was dropped, null is
                // returned.
                return Helper.Encrypt(items.Select(r => new[] { r.Name, r.Value[0] }).ToArray());
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        EbayItemAttr[] EncryptAttr(string source)
        {
            // Reverse of DecryptAttr: Helper.Decrypt turns stored Variation text back into rows of
            // strings, and each row becomes one EbayItemAttr. A null or empty result returns null.
            string[][] t = Helper.Decrypt(source);
            if (t != null && t.Length > 0)
            {
                EbayItemAttr[] attrs = new EbayItemAttr[t.Length];
                for (int i = 0; i < t.Length; i++)
                {
                    attrs[i] = new EbayItemAttr();
                    // Only rows of exactly two strings fill Name and a one-element Value. Any
                    // other row still yields an EbayItemAttr in its slot with nothing set, so the
                    // output length always equals the row count. Example: rows [Color,Red], [X],
                    // [Size,L] give three attributes, the middle one empty.
                    if (t[i].Length == 2)
                    {
                        attrs[i].Name = t[i][0];
                        attrs[i].Value = new string[] { t[i][1] };
                    }
                }
                return attrs.ToArray();
            }
            return null;
        }

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        public EbayInvoice[] GetEbayInvoce()
        {
            // Mark definitions are read through their own DAL before this method opens its
            // connection, and the one array is shared by every invoice built below.
            Mark[] marks = GetMarks();

            EbayInvoice[] items;
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        StringBuilder sqlStr = new StringBuilder();
                        // The six SELECT statements go in one batch so every table is read once.
                        // The code below reads Tables[0] to Tables[5] in the order the statements
                        // are appended, so reordering or inserting a statement means changing
                        // those indexes.
                        sqlStr.Append("select * from EbayInvoice;");
                        sqlStr.Append("select * from EbayOrder;");
                        sqlStr.Append("select * from EbayPackage;");
                        sqlStr.Append("select * from EbayProduct;");
                        sqlStr.Append("select * from EbayPackageProduct;");
                        sqlStr.Append("select * from EbayPayPalTransactionDetails");
                        using (DataSet ds = Helper.GetDataSet(sqlStr.ToString(), command, null, CommandType.Text))
                        {
                            using (DataTable invoiceTable = ds.Tables[0])
                            {
                                using (DataTable orderTable = ds.Tables[1])
                                {
                                    using (DataTable packageTable = ds.Tables[2])
                                    {
                                        using (DataTable itemTable = ds.Tables[3])
                                        {
                                            using (DataTable packageProTable = ds.Tables[4])
                                            {
                                                using (DataTable payPalTable = ds.Tables[5])
                                                {
                                                    // Each invoice row is built with its orders and
                                                    // packages by filtering the already-loaded child
                                                    // tables in memory; no further database call is made
                                                    // per invoice.
                                                    IList<EbayInvoice> results = new List<EbayInvoice>();
                                                    foreach (DataRow row in invoiceTable.Rows)
                                                    {
                                                        // Invoices come out in the order the first SELECT
                                                        // returns them; that statement has no ORDER BY.
                                                        results.Add(GetInvoice(row, orderTable, packageTable, itemTable, packageProTable, payPalTable, marks));
                                                    }
                                                    items = results.ToArray();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }

            }
            // items is assigned only inside the inner block. Any exception leaves the method
            // before this return, so a returned array is complete, and it is empty when there are
            // no invoice rows.
            return items;
        }

        /// <summary>
        /// 获取单个Invoice
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private EbayInvoice GetInvoice(DataRow dr, DataTable orderTable, DataTable packageTable, DataTable itemTable, DataTable packageProTable, DataTable payPalTable, Mark[] allMark)
        {
            // Builds one invoice from its row and attaches its orders and packages from the shared
            // child tables. A column holding a database NULL gives an empty string through
            // ToString. Numeric and date conversions such as Convert.ToInt64 throw on a database
            // NULL, so those columns must hold a value.
            EbayInvoice invoice = new EbayInvoice();
            if (dr["InvoiceSeqID"].ToString() != null)
            {
                invoice.SeqID = Convert.ToInt64(dr["InvoiceSeqID"]);
            }

            if (dr["BuyerUserID"].ToString() != null)
            {
                invoice.Address.BuyerUserID = dr["BuyerUserID"].ToString();
            }
            if (dr["AddressID"].ToString() != null)
            {
                invoice.Address.AddressID = dr["AddressID"].ToString();
            }
            if (dr["PostalCode"].ToString() != null)
            {
                invoice.Address.PostalCode = dr["PostalCode"].ToString();
            }
            // AddressOwner is checked for NULL and blank text before Enum.Parse, because
            // Enum.Parse throws on an empty string. A missing owner leaves the Address default in
            // place.
            if (dr["AddressOwner"] != DBNull.Value && !String.IsNullOrWhiteSpace(dr["AddressOwner"].ToString()))
            {
                invoice.Address.AddressOwner = (AddressOwnerCode)Enum.Parse(typeof(AddressOwnerCode), dr["AddressOwner"].ToString());
            }
            if (dr["CityName"].ToString() != null)
            {
                invoice.Address.CityName = dr["CityName"].ToString();
            }
            if (dr["Country"].ToString() != null)
            {
                // Country is stored as the enum number and is parsed as an int before the cast; a
                // blank value makes int.Parse throw.
                invoice.Address.Country = (EbayCountryCodeType)int.Parse(dr["Country"].ToString());
            }

            if (dr["CountryName"].ToString() != null)
            {
                invoice.Address.CountryName = dr["CountryName"].ToString();
            }

            if (dr["ExternalAddressID"].ToString() != null)
            {
                invoice.Address.ExternalAddressID = dr["ExternalAddressID"].ToString();
            }

            if (dr["Name"].ToString() != null)
            {
                invoice.Address.Name = dr["Name"].ToString();
            }

            if (dr["Phone"].ToString() != null)
            {
                invoice.Address.Phone = dr["Phone"].ToString();
            }

            if (dr["StateOrProvince"].ToString() != null)
            {
                invoice.Address.StateOrProvince = dr["StateOrProvince"].ToString();
            }

            if (dr["Street"].ToString() != null)
            {
                invoice.Address.Street = dr["Street"].ToString();
            }

            if (dr["Street1"].ToString() != null)
            {
                invoice.Address.Street1 = dr["Street1"].ToString();
            }
            if (dr["Street2"].ToString() != null)
            {
                invoice.Address.Street2 = dr["Street2"].ToString();
            }
            if (dr["BuyerEmail"].ToString() != null)
            {
                invoice.Address.Email = dr["BuyerEmail"].ToString();
            }
            if (dr["LocalStatus"].ToString() != null)
            {
                // LocalStatus is written as a byte by InsertOneInvoice and UpdateLocalStatus, so
                // byte.Parse recovers it and the cast restores the enum.
                invoice.LocalStatus = (EbayOrderLoaclStatusCode)byte.Parse(dr["LocalStatus"].ToString());
            }

            if (dr["FirstName"].ToString() != null)
            {
                invoice.Address.FirstName = dr["FirstName"].ToString();
            }

            if (dr["LastName"].ToString() != null)
            {
                invoice.Address.LastName = dr["LastName"].ToString();
            }
            if (dr["Currency"].ToString() != null)
            {
                // The Currency column is read into invoice.Currency, although InsertOneInvoice
                // fills it from invoice.Address.Currency.
                invoice.Currency = dr["Currency"].ToString();
            }
            if (dr["UpdateTime"].ToString() != null)
            {
                invoice.UpdateTime = Convert.ToDateTime(dr["UpdateTime"]);
            }
            // Marks text is resolved only when it is non-empty and a mark list was loaded.
            // Helper.GetMarks maps the stored text to Mark objects from allMark. Otherwise
            // invoice.Marks keeps whatever the constructor gave it.
            if (dr["Marks"].ToString() != null && dr["Marks"].ToString() != "" && allMark != null)
            {
                invoice.Marks = new MarkCollection(Helper.GetMarks(dr["Marks"].ToString(), allMark));
            }

            // LocalRemark is written only by UpdateLocalRemark. A row that never had a remark
            // holds NULL there, which ToString turns into an empty string.
            if (dr["LocalRemark"].ToString() != null)
            {
                invoice.LocalRemark = dr["LocalRemark"].ToString();
            }

            // Children are attached only for a non-zero SeqID. Orders go first because GetPackages
            // hands invoice.ContainOrders to GetPackagePro, which looks up each package product's
            // line in those orders.
            if (invoice.SeqID != 0)
            {
                GetEbayOrders(orderTable, itemTable, payPalTable, invoice);
                GetPackages(packageTable, packageProTable, invoice);
            }
            return invoice;
        }

        /// <summary>
        /// 获取订单
        /// </summary>
        /// <param name="orderTable"></param>
        /// <param name="itemTable"></param>
        /// <param name="payPalTable"></param>
        /// <param name="invoice"></param>
        private void GetEbayOrders(DataTable orderTable, DataTable itemTable, DataTable payPalTable, EbayInvoice invoice)
        {
            IList<EbayOrder> orders = new List<EbayOrder>();
            // In-memory filter on the already-loaded order table. Example: for SeqID 42 the
            // expression is InvoiceSeqID=42, sorted by InvoiceSeqID. No match gives an empty
            // array, so ContainOrders is set to an empty array rather than null.
            DataRow[] rows = orderTable.Select("InvoiceSeqID=" + invoice.SeqID, "InvoiceSeqID");
            foreach (DataRow dr in rows)
            {
                orders.Add(GetEbayOrder(dr, itemTable, payPalTable));
            }
            invoice.ContainOrders = orders.ToArray();
        }

        /// <summary>
        /// 获取产品
        /// </summary>
        /// <param name="itemTable"></param>
        /// <param name="order"></param>
        private void GetItems(DataTable itemTable, EbayOrder order)
        {
            IList<EbayItem> items = new List<EbayItem>();
            // Filters the loaded product rows by order id inside quotes, as in OrderID='110-220'.
            // The result, possibly empty, replaces order.ItemArray, which GetPackagePro later
            // searches.
            DataRow[] rows = itemTable.Select("OrderID='" + order.OrderID + "'", "OrderID");
            foreach (DataRow dr in rows)
            {
                items.Add(GetItem(dr, order));
            }
            order.ItemArray = items.ToArray();
        }

        /// <summary>
        /// 第三方交易
        /// </summary>
        /// <param name="payPalTable"></param>
        /// <param name="order"></param>
        private void GetPayPals(DataTable payPalTable, EbayOrder order)
        {
            IList<EbayPayPalTransactionDetails> payPal = new List<EbayPayPalTransactionDetails>();
            // Same pattern for PayPal rows. Each one is built with the order passed in, so it is
            // linked to its owner.
            DataRow[] rows = payPalTable.Select("OrderID='" + order.OrderID + "'", "OrderID");
            foreach (DataRow dr in rows)
            {
                payPal.Add(GetPayPal(dr, order));
            }
            order.PayPalDetails = payPal.ToArray();
        }

        /// <summary>
        /// 获取物流单
        /// </summary>
        /// <param name="packageTable"></param>
        /// <param name="packageProTable"></param>
        /// <param name="invoice"></param>
        private void GetPackages(DataTable packageTable, DataTable packageProTable, EbayInvoice invoice)
        {
            IList<EbayPackage> package = new List<EbayPackage>();
            // Filters packages by invoice id, as GetEbayOrders does. invoice.ContainOrders must
            // already be filled, because every package passes it down to resolve its product
            // lines.
            DataRow[] rows = packageTable.Select("InvoiceSeqID=" + invoice.SeqID, "InvoiceSeqID");
            foreach (DataRow dr in rows)
            {
                package.Add(GetPackage(dr, packageProTable, invoice.ContainOrders, invoice));
            }
            invoice.ContainPackage = package.ToArray();
            // Both calls come only after ContainPackage is assigned, so they run against the
            // packages just loaded.
            invoice.RefreshShippingStatus();
            invoice.HandLogisticsState();
        }

        private void GetPackagePros(DataTable packageProTable, EbayOrder[] orders, EbayPackage package)
        {
            IList<EbayPackageProduct> proper = new List<EbayPackageProduct>();
            // Filters package-product rows by PackageCode, which holds the package id written by
            // ReplacePackageProduct. The links found are wrapped read-only, and
            // RefreshShippingStatus runs only after they are attached.
            DataRow[] rows = packageProTable.Select("PackageCode='" + package.PackageId + "'", "PackageCode");
            foreach (DataRow dr in rows)
            {
                proper.Add(GetPackagePro(dr, orders, package));
            }
            package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(proper.ToArray());
            package.RefreshShippingStatus();
        }


        /// <summary>
        /// 普通order
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private EbayOrder GetEbayOrder(DataRow dr, DataTable itemTable, DataTable payPalTable)
        {
            // Builds one order from its row. Address fields go into order.Address and the Paypal*
            // columns into order.PaypalAddress. Items and PayPal transactions are attached at the
            // end.
            EbayOrder order = new EbayOrder();
            if (dr["InvoiceSeqID"].ToString() != null)
            {
                // Sets EbayOrder's lower-case invoiceSeqID member from the row's foreign key.
                order.invoiceSeqID = Convert.ToInt64(dr["InvoiceSeqID"]);

            }
            if (dr["OrderID"].ToString() != null)
            {
                order.OrderID = dr["OrderID"].ToString();
            }
            if (dr["BuyerCheckoutMessage"].ToString() != null)
            {
                order.BuyerCheckoutMessage = dr["BuyerCheckoutMessage"].ToString();
            }

            if (dr["BuyerUserID"].ToString() != null)
            {
                order.Address.BuyerUserID = dr["BuyerUserID"].ToString();
            }
            if (dr["CheckoutStatus"].ToString() != null)
            {
                // CheckoutStatus, PaymentStatus, OrderStatus and RefundStatus are stored as
                // numbers, so they are read with int.Parse and a cast rather than Enum.Parse;
                // blank text throws.
                order.CheckoutStatus = (Ebay.Entity.EbayCompleteStatusCodeType)int.Parse(dr["CheckoutStatus"].ToString());
            }

            if (dr["PaymentStatus"].ToString() != null)
            {
                order.PaymentStatus = (Ebay.Entity.EbayPaymentStatusCodeType)int.Parse(dr["PaymentStatus"].ToString());
            }

            // AmountPaid, PaidTime and ShippedTime are read only when their text is non-empty, so
            // a NULL or blank value leaves the order's default instead of throwing in the
            // conversion.
            if (dr["AmountPaid"].ToString() != null && dr["AmountPaid"].ToString() != "")
            {
                order.AmountPaid = Convert.ToDouble(dr["AmountPaid"]);
            }

            if (dr["CreatedTime"].ToString() != null)
            {
                order.CreatedTime = Convert.ToDateTime(dr["CreatedTime"].ToString());
            }

            if (dr["Currency"].ToString() != null)
            {
                order.Address.Currency = dr["Currency"].ToString();
            }
            if (dr["EIASToken"].ToString() != null)
            {
                order.EIASToken = dr["EIASToken"].ToString();
            }

            if (dr["LastTimeModified"] != null)
            {
                order.LastTimeModified = Convert.ToDateTime(dr["LastTimeModified"]);
            }
            if (dr["OrderStatus"].ToString() != null)
            {
                order.OrderStatus = (Ebay.Entity.EbayOrderStatusCodeType)int.Parse(dr["OrderStatus"].ToString());
            }

            if (dr["PaidTime"].ToString() != null && dr["PaidTime"].ToString() != "")
            {
                order.PaidTime = Convert.ToDateTime(dr["PaidTime"]);
            }

            if (dr["RefundAmount"].ToString() != null)
            {
                order.RefundAmount = Convert.ToDouble(dr["RefundAmount"]);
            }

            if (dr["RefundStatus"].ToString() != null)
            {
                order.RefundStatus = (Ebay.Entity.EbayPaymentTransactionStatusCodeType)int.Parse(dr["RefundStatus"].ToString());
            }

            if (dr["ShippedTime"].ToString() != null && dr["ShippedTime"].ToString() != "")
            {
                order.ShippedTime = Convert.ToDateTime(dr["ShippedTime"]);
            }
            if (dr["ShippingService"].ToString() != null)
            {
                order.ShippingService = dr["ShippingService"].ToString();
            }
            if (dr["ShippingServiceCost"].ToString() != null)
            {
                order.ShippingServiceCost = Convert.ToDouble(dr["ShippingServiceCost"]);
            }


            if (dr["Subtotal"].ToString() != null)
            {
                order.Subtotal = Convert.ToDouble(dr["Subtotal"]);
            }

            if (dr["Total"].ToString() != null)
            {
                order.Total = Convert.ToDouble(dr["Total"]);
            }

            if (dr["AddressID"].ToString() != null)
            {
                order.Address.AddressID = dr["AddressID"].ToString();
            }

            if (dr["AddressOwner"].ToString() != null)
            {
                // Unlike GetInvoice, this parses the order's AddressOwner without a blank check,
                // so the column must hold an enum name; ReplaceOneOrder writes one through
                // ToString.
                order.Address.AddressOwner = (AddressOwnerCode)Enum.Parse(typeof(AddressOwnerCode), dr["AddressOwner"].ToString());
            }

            if (dr["CityName"].ToString() != null)
            {
                order.Address.CityName = dr["CityName"].ToString();
            }

            if (dr["Country"].ToString() != null)
            {
                order.Address.Country = (EbayCountryCodeType)int.Parse(dr["Country"].ToString());
            }

            if (dr["CountryName"].ToString() != null)
            {
                order.Address.CountryName = dr["CountryName"].ToString();
            }

            if (dr["ExternalAddressID"].ToString() != null)
            {
                order.Address.ExternalAddressID = dr["ExternalAddressID"].ToString();
            }

            if (dr["Name"].ToString() != null)
            {
                order.Address.Name = dr["Name"].ToString();
            }

            if (dr["Phone"].ToString() != null)
            {
                order.Address.Phone = dr["Phone"].ToString();
            }

            if (dr["StateOrProvince"].ToString() != null)
            {
                order.Address.StateOrProvince = dr["StateOrProvince"].ToString();
            }

            if (dr["Street"].ToString() != null)
            {
                order.Address.Street = dr["Street"].ToString();
            }

            if (dr["Street1"].ToString() != null)
            {
                order.Address.Street1 = dr["Street1"].ToString();
            }

            if (dr["Street2"].ToString() != null)
            {
                order.Address.Street2 = dr["Street2"].ToString();
            }

            if (dr["Remark"].ToString() != null)
            {
                order.Remark = dr["Remark"].ToString();
            }
            if (dr["PostalCode"].ToString() != null)
            {
                order.Address.PostalCode = dr["PostalCode"].ToString();
            }
            if (dr["FirstName"].ToString() != null)
            {
                order.Address.FirstName = dr["FirstName"].ToString();
            }
            if (dr["LastName"].ToString() != null)
            {
                order.Address.LastName = dr["LastName"].ToString();
            }
            if (dr["BuyerEmail"].ToString() != null)
            {
                order.Address.Email = dr["BuyerEmail"].ToString();
            }
            // SellingManagerSalesRecordNumber is read only when present. ReplaceOneOrder writes it
            // as Int32.
            if (dr["SellingManagerSalesRecordNumber"].ToString() != null && dr["SellingManagerSalesRecordNumber"].ToString() != "")
            {
                order.SellingManagerSalesRecordNumber = Convert.ToInt32(dr["SellingManagerSalesRecordNumber"].ToString());
            }
            #region paypal
            // The Paypal* columns are filled by SavePaypalAddress, not by ReplaceOneOrder. For
            // orders never given a PayPal address, they come back as empty strings.
            if (dr["PaypalCityName"].ToString() != null)
            {
                order.PaypalAddress.CityName = dr["PaypalCityName"].ToString();
            }

            if (dr["PaypalProvince"].ToString() != null)
            {
                order.PaypalAddress.StateOrProvince = dr["PaypalProvince"].ToString();
            }

            if (dr["PaypalStreet1"].ToString() != null)
            {
                order.PaypalAddress.Street1 = dr["PaypalStreet1"].ToString();
            }

            if (dr["PaypalStreet2"].ToString() != null)
            {
                order.PaypalAddress.Street2 = dr["PaypalStreet2"].ToString();
            }


            // PaypalCountry is skipped when NULL. Otherwise Enum.Parse accepts either a member
            // name or its number written as text.
            if (dr["PaypalCountry"] != DBNull.Value && dr["PaypalCountry"].ToString() != null)
            {
                order.PaypalAddress.Country = (EbayCountryCodeType)Enum.Parse(typeof(EbayCountryCodeType), dr["PaypalCountry"].ToString());
            }


            if (dr["PaypalCountryName"] != DBNull.Value && dr["PaypalCountryName"].ToString() != null)
            {
                order.PaypalAddress.CountryName = dr["PaypalCountryName"].ToString();
            }



            if (dr["PaypalName"].ToString() != null)
            {
                order.PaypalAddress.Name = dr["PaypalName"].ToString();
            }

            if (dr["PaypalPhone"].ToString() != null)
            {
                order.PaypalAddress.Phone = dr["PaypalPhone"].ToString();
            }

            if (dr["PaypalPostalCode"].ToString() != null)
            {
                order.PaypalAddress.PostalCode = dr["PaypalPostalCode"].ToString();
            }

            if (dr["PaypalEmail"].ToString() != null)
            {
                order.PaypalAddress.Email = dr["PaypalEmail"].ToString();
            }
            #endregion
            // Items are loaded before the order is returned, so GetPackagePro can later find their
            // OrderLineItemIDs through invoice.ContainOrders.
            if (order.OrderID != null)
            {
                GetItems(itemTable, order);
                GetPayPals(payPalTable, order);
            }
            return order;
        }

        /// <summary>
        /// 获取单个平台交易数据
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private EbayPayPalTransactionDetails GetPayPal(DataRow dr, EbayOrder order)
        {
            // The PayPal detail is constructed around the order passed in, so it carries its owner
            // link.
            EbayPayPalTransactionDetails paypal = new EbayPayPalTransactionDetails(order);
            if (dr["ExternalTransactionID"].ToString() != null)
            {
                paypal.ExternalTransactionID = dr["ExternalTransactionID"].ToString();
            }
            if (dr["Payee"].ToString() != null)
            {
                paypal.Payee = dr["Payee"].ToString();
            }
            if (dr["RefundType"].ToString() != null)
            {
                // RefundType, TransactionReferenceCodeType and ExternalTransactionStatus were
                // stored as names by ReplacePayPal, so Enum.Parse reads them; a blank value would
                // throw.
                paypal.RefundType = (RefundSourceTypeCode)Enum.Parse(typeof(RefundSourceTypeCode), dr["RefundType"].ToString());
            }

            if (dr["TransactionReferenceCodeType"].ToString() != null)
            {
                paypal.TransactionReferenceCodeType = (TransactionReferenceCode)Enum.Parse(typeof(TransactionReferenceCode), dr["TransactionReferenceCodeType"].ToString());
            }

            if (dr["ExternalTransactionStatus"].ToString() != null)
            {
                paypal.ExternalTransactionStatus = (EbayPaymentTransactionStatusCodeType)Enum.Parse(typeof(EbayPaymentTransactionStatusCodeType), dr["ExternalTransactionStatus"].ToString());
            }

            if (dr["ExternalTransactionTime"].ToString() != null)
            {
                paypal.ExternalTransactionTime = Convert.ToDateTime(dr["ExternalTransactionTime"]);
            }

            if (dr["FeeOrCreditAmount"].ToString() != null)
            {
                paypal.FeeOrCreditAmount = Convert.ToDouble(dr["FeeOrCreditAmount"]);
            }

            if (dr["PaymentOrRefundAmount"].ToString() != null)
            {
                paypal.PaymentOrRefundAmount = Convert.ToDouble(dr["PaymentOrRefundAmount"]);
            }
            return paypal;
        }

        /// <summary>
        /// 单个产品详情
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private EbayItem GetItem(DataRow dr, EbayOrder order)
        {
            // Builds one product line for the given order. AutoPay is worked out before the field
            // copies and assigned later. Convert.ToInt32 needs a stored value; 0 means false and
            // any other number means true.
            EbayItem product = new EbayItem(order);
            bool autoPay;
            if (Convert.ToInt32(dr["AutoPay"]) == 0)
            {
                autoPay = false;
            }
            else
            {
                autoPay = true;
            }
            if (dr["OrderID"].ToString() != null)
            {
                product.OrderID = dr["OrderID"].ToString();
                // Each product gets a fresh EbayPackage whose PackageId is the order id. This is
                // separate from the invoice's real packages, which link to the product through
                // GetPackagePro.
                product.Package = new EbayPackage() { PackageId = product.OrderID };
            }
            if (dr["BuyerEmail"].ToString() != null)
            {
                product.BuyerEmail = dr["BuyerEmail"].ToString();
            }

            if (dr["BuyerGuaranteePrice"].ToString() != null)
            {
                product.BuyerGuaranteePrice = Convert.ToDouble(dr["BuyerGuaranteePrice"]);
            }

            if (dr["TransactionID"].ToString() != null)
            {
                product.TransactionID = dr["TransactionID"].ToString();
            }

            if (dr["BuyerPaidStatus"].ToString() != null)
            {
                product.BuyerPaidStatus = (EbayPaidStatusCodeType)int.Parse(dr["BuyerPaidStatus"].ToString());
            }

            if (dr["CampaignDisplayName"].ToString() != null)
            {
                product.CampaignDisplayName = dr["CampaignDisplayName"].ToString();
            }

            if (dr["ChippingDiscountAmount"].ToString() != null)
            {
                product.ChippingDiscountAmount = Convert.ToDouble(dr["ChippingDiscountAmount"]);
            }

            if (dr["FinalValueFee"].ToString() != null)
            {
                product.FinalValueFee = Convert.ToDouble(dr["FinalValueFee"]);
            }

            if (dr["InvoiceSentTime"].ToString() != null && dr["InvoiceSentTime"].ToString() != "")
            {
                product.InvoiceSentTime = Convert.ToDateTime(dr["InvoiceSentTime"]);
            }

            if (dr["ItemDiscountAmount"].ToString() != null)
            {
                product.ItemDiscountAmount = Convert.ToDouble(dr["ItemDiscountAmount"]);
            }

            if (dr["ItemID"].ToString() != null)
            {
                product.ItemID = dr["ItemID"].ToString();
            }

            if (dr["OrderLineItemID"].ToString() != null)
            {
                product.OrderLineItemID = dr["OrderLineItemID"].ToString();
            }

            if (dr["PaidTime"].ToString() != null && dr["PaidTime"].ToString() != "")
            {
                product.PaidTime = Convert.ToDateTime(dr["PaidTime"]);
            }

            if (dr["PaymentMethodUsed"].ToString() != null)
            {
                product.PaymentMethodUsed = (EbayBuyerPaymentMethodCodeType)int.Parse(dr["PaymentMethodUsed"].ToString());
            }

            if (dr["PayPalEmailAddress"].ToString() != null)
            {
                product.PayPalEmailAddress = dr["PayPalEmailAddress"].ToString();
            }

            if (dr["Platform"].ToString() != null)
            {
                product.Platform = (EbayTransactionPlatformCodeType)int.Parse(dr["Platform"].ToString());
            }

            if (dr["QuantityPurchased"].ToString() != null)
            {
                product.QuantityPurchased = Convert.ToInt32(dr["QuantityPurchased"]);
            }

            if (dr["RefundAmount"].ToString() != null)
            {
                product.RefundAmount = Convert.ToDouble(dr["RefundAmount"]);
            }

            if (dr["RefundStatus"].ToString() != null)
            {
                product.RefundStatus = (EbayPaymentTransactionStatusCodeType)int.Parse(dr["RefundStatus"].ToString());
            }

            if (dr["SellerPaidStatus"].ToString() != null)
            {
                product.SellerPaidStatus = (EbayPaidStatusCodeType)int.Parse(dr["SellerPaidStatus"].ToString());
            }

            if (dr["ShippingServiceSelected"].ToString() != null)
            {
                product.ShippingServiceSelected = dr["ShippingServiceSelected"].ToString();
            }

            if (dr["Taxes"].ToString() != null)
            {
                product.Taxes = Convert.ToDouble(dr["Taxes"]);
            }

            if (dr["TotalPrice"].ToString() != null)
            {
                product.TotalPrice = Convert.ToDouble(dr["TotalPrice"]);
            }

            if (dr["TransactionPrice"].ToString() != null)
            {
                product.TransactionPrice = Convert.ToDouble(dr["TransactionPrice"]);
            }

            if (dr["TransactionSiteID"].ToString() != null)
            {
                product.TransactionSiteID = (EbaySiteCodeType)int.Parse(dr["TransactionSiteID"].ToString());
            }

            if (dr["AutoPay"].ToString() != null)
            {
                product.AutoPay = autoPay;
            }

            if (dr["BuyItNowPrice"].ToString() != null)
            {
                product.BuyItNowPrice = Convert.ToDouble(dr["BuyItNowPrice"]);
            }

            if (dr["Currency"].ToString() != null)
            {
                // Item Currency is stored as the enum number, whereas the order and invoice store
                // currency as text.
                product.Currency = (EbayCurrencyCodeType)int.Parse(dr["Currency"].ToString());
            }

            if (dr["CurrentPrice"].ToString() != null)
            {
                product.CurrentPrice = Convert.ToDouble(dr["CurrentPrice"]);
            }

            if (dr["ISBN"].ToString() != null)
            {
                product.ISBN = dr["ISBN"].ToString();
            }

            if (dr["ItemID"].ToString() != null)
            {
                product.ItemID = dr["ItemID"].ToString();
            }

            if (dr["PictureURL"].ToString() != null)
            {
                product.PictureURL = dr["PictureURL"].ToString();
            }
            if (dr["AvailableQuantity"].ToString() != null)
            {
                product.AvailableQuantity = Convert.ToInt32(dr["AvailableQuantity"]);
            }

            if (dr["ShippingServiceCost"].ToString() != null)
            {
                product.ShippingServiceCost = Convert.ToDouble(dr["ShippingServiceCost"]);
            }

            if (dr["SKU"].ToString() != null)
            {
                product.SKU = dr["SKU"].ToString();
            }

            if (dr["StartPrice"].ToString() != null)
            {
                product.StartPrice = Convert.ToDouble(dr["StartPrice"]);
            }

            if (dr["Title"].ToString() != null)
            {
                product.Title = dr["Title"].ToString();
            }
            // Variation is turned back into attributes only when the text is non-blank.
            // EncryptAttr may still return entries with nothing set for rows it cannot split into
            // a pair.
            if (!String.IsNullOrWhiteSpace(dr["Variation"].ToString()) && dr["Variation"] != DBNull.Value)
            {
                product.Variation = EncryptAttr(dr["Variation"].ToString());
            }
            // Weight was written as decimal and is read back as double; a blank value leaves the
            // default.
            if (dr["Weight"].ToString() != null && dr["Weight"].ToString() != "")
            {
                product.Weight = Convert.ToDouble(dr["Weight"]);
            }

            if (dr["WeightUnit"].ToString() != null)
            {
                product.WeightUnit = dr["WeightUnit"].ToString();
            }
            if (dr["SellingManagerSalesRecordNumber"].ToString() != null && dr["SellingManagerSalesRecordNumber"].ToString() != "")
            {
                product.SellingManagerSalesRecordNumber = Convert.ToInt32(dr["SellingManagerSalesRecordNumber"].ToString());
            }
            if (dr["Site"].ToString() != null)
            {
                // Site goes through ConvertExt.ToInt32 and its Value; ReplaceItem wrote it as an
                // int.
                product.Site = (EbaySiteCodeType)ConvertExt.ToInt32(dr["Site"]).Value;
            }
            // LotSize is skipped when NULL, so rows without a lot size still load.
            if (dr["LotSize"].ToString() != null && dr["LotSize"] != DBNull.Value)
            {
                product.LotSize = Convert.ToInt32(dr["LotSize"]);
            }

            if (dr["CategoryName"].ToString() != null)
            {
                product.CategoryName = dr["CategoryName"].ToString();
            }

            if (dr["CategoryNameCN"].ToString() != null)
            {
                product.CategoryNameCN = dr["CategoryNameCN"].ToString();
            }

            if (dr["ViewItemURL"] != DBNull.Value && dr["ViewItemURL"].ToString() != null)
            {
                product.ViewItemURL = dr["ViewItemURL"].ToString();
            }
            return product;
        }

        /// <summary>
        /// 获取物流单
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private EbayPackage GetPackage(DataRow dr, DataTable packageProTable, EbayOrder[] orders, EbayInvoice invoice)
        {
            // Builds one package from its row, links it to its invoice and then loads its product
            // lines. The numeric fields GrossWeight and ShippingServiceCost are read only when
            // non-empty.
            EbayPackage packageDetail = new EbayPackage();
            if (dr["GrossWeight"].ToString() != null && dr["GrossWeight"].ToString() != "")
            {
                packageDetail.GrossWeight = Convert.ToDouble(dr["GrossWeight"]);
            }

            if (dr["LocalShippingRemark"].ToString() != null)
            {
                packageDetail.LocalShippingRemark = dr["LocalShippingRemark"].ToString();
            }

            if (dr["PackageId"].ToString() != null)
            {
                packageDetail.PackageId = dr["PackageId"].ToString();
            }

            if (dr["ShippingRemark"].ToString() != null)
            {
                packageDetail.ShippingRemark = dr["ShippingRemark"].ToString();
            }

            if (dr["ShippingType"].ToString() != null)
            {
                packageDetail.ShippingType = dr["ShippingType"].ToString();
            }

            if (dr["ShippingCarrierUsed"].ToString() != null)
            {
                packageDetail.ShippingCarrierUsed = dr["ShippingCarrierUsed"].ToString();
            }

            if (dr["TrackingNumber"].ToString() != null)
            {
                packageDetail.TrackingNumber = dr["TrackingNumber"].ToString();
            }

            if (dr["ShippingServiceCost"].ToString() != null && dr["ShippingServiceCost"].ToString() != "")
            {
                packageDetail.ShippingServiceCost = Convert.ToDouble(dr["ShippingServiceCost"]);
            }

            if (dr["UploadErrorMessage"].ToString() != null)
            {
                packageDetail.UploadErrorMessage = dr["UploadErrorMessage"].ToString();
            }
            // The PostAccount*, ReturnPostOffice and LogisticsCompany columns are written by
            // UpdatePackageInfo, not by ReplacePackage, so packages that never went through it
            // read them as empty strings.
            if (dr["PostAccountId"].ToString() != null)
            {
                packageDetail.AccountID = dr["PostAccountId"].ToString();
            }
            if (dr["PostAccountName"].ToString() != null)
            {
                packageDetail.AccountName = dr["PostAccountName"].ToString();
            }
            if (dr["PostAccountAddress"].ToString() != null)
            {
                packageDetail.AccountAddress = dr["PostAccountAddress"].ToString();
            }
            if (dr["ReturnPostOffice"].ToString() != null)
            {
                packageDetail.ReturnPostOffice = dr["ReturnPostOffice"].ToString();
            }
            if (dr["LogisticsCompany"].ToString() != null)
            {
                packageDetail.LogisticsCompany = dr["LogisticsCompany"].ToString();
            }
            // Reverses the 1/2 encoding used by ReplacePackage and UpdateShippingBasicInfo.
            // Example: a stored 2 gives false, and a stored 0 matches neither branch, leaving the
            // flag at its default.
            if (dr["IsAlreadyUpload"].ToString() != null)
            {
                if (Convert.ToInt32(dr["IsAlreadyUpload"]) == 1)
                {
                    packageDetail.IsAlreadyUpload = true;
                }
                else if (Convert.ToInt32(dr["IsAlreadyUpload"]) == 2)
                {
                    packageDetail.IsAlreadyUpload = false;
                }
            }
            // TradePrice is set by UpdateShippingBasicInfo. A NULL or blank value leaves the
            // default.
            if (dr["TradePrice"] != DBNull.Value && !String.IsNullOrWhiteSpace(dr["TradePrice"].ToString()))
            {
                packageDetail.TradePrice = Convert.ToDouble(dr["TradePrice"].ToString());
            }
            if (dr["TradeName"] != DBNull.Value && dr["TradeName"].ToString() != null)
            {
                packageDetail.TradeName = dr["TradeName"].ToString();
            }
            if (dr["TradeNameCN"] != DBNull.Value && dr["TradeNameCN"].ToString() != null)
            {
                packageDetail.TradeNameCN = dr["TradeNameCN"].ToString();
            }
            // OwnerInvoice is set before GetPackagePros runs, so the package is fully linked when
            // its products are attached and its shipping status is refreshed.
            packageDetail.OwnerInvoice = invoice;
            if (packageDetail.PackageId != null)
            {
                GetPackagePros(packageProTable, orders, packageDetail);
            }
            return packageDetail;
        }

        /// <summary>
        /// 获取物流平台售出的单个产品
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private EbayPackageProduct GetPackagePro(DataRow dr, EbayOrder[] orders, EbayPackage package)
        {
            // Finds the order line whose OrderLineItemID matches the stored EbayProductID by
            // scanning every item of every order of the invoice; the first match wins. Example: a
            // link row naming line A-1 binds to whichever order holds A-1, and its quantity,
            // status byte and message come from the row.
            string iteamId = dr["EbayProductID"].ToString();
            foreach (var o in orders)
            {
                foreach (var i in o.ItemArray)
                {
                    if (iteamId == i.OrderLineItemID)
                    {
                        return new EbayPackageProduct(package, i) { Quantity = Convert.ToInt32(dr["Quantity"]), ShippingStatus = (EbayPackageUploadStatus)ConvertExt.ToByte(dr["ShippingStatus"]).Value, Message = dr["Message"].ToString() };
                    }
                }
            }
            // If no line in any of the invoice's orders matches, loading stops. The exception
            // propagates out of GetEbayInvoce, so one link row without its line stops the whole
            // read.
            throw new Exception(Lang.PackageProductDataIsIncomplete);
        }

        /// <summary>
        /// 获取运送方式
        /// </summary>
        /// <returns></returns>
        public EbayShippingDetails[] GetShippingDetails()
        {
            // Reads the EbayShipping table into EbayShippingDetails objects. Each column is copied
            // only when it is not NULL, so a NULL leaves the object's default.
            EbayShippingDetails[] shippings;
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        string cmdText = "select * from EbayShipping";
                        using (DataSet ds = Helper.GetDataSet(cmdText, command, null, CommandType.Text))
                        {
                            IList<EbayShippingDetails> ships = new List<EbayShippingDetails>();
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                EbayShippingDetails ship = new EbayShippingDetails();
                                // Convert.ToBoolean reads the stored flags, which SaveShipping
                                // writes as Boolean parameters.
                                if (dr["IsChecked"] != DBNull.Value) ship.IsChecked = Convert.ToBoolean(dr["IsChecked"]);
                                if (dr["ShippingServiceName"] != DBNull.Value) ship.ShippingServiceName = dr["ShippingServiceName"].ToString();
                                if (dr["IsUserDefined"] != DBNull.Value) ship.IsUserDefined = Convert.ToBoolean(dr["IsUserDefined"]);
                                if (dr["ShippingServiceId"] != DBNull.Value) ship.ShippingServiceId = Convert.ToInt32(dr["ShippingServiceId"]);
                                if (dr["ShippingAlias"] != DBNull.Value) ship.ShippingAlias = dr["ShippingAlias"].ToString();
                                ships.Add(ship);
                            }
                            shippings = ships.ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
            return shippings;
        }

        /// <summary>
        /// 保存运送方式
        /// </summary>
        /// <param name="shipping"></param>
        public void SaveShipping(EbayShippingDetails[] shipping)
        {
            // Writes every shipping entry with REPLACE INTO in one transaction. If any row fails,
            // all earlier rows of this call are rolled back.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var item in shipping)
                        {
                            StringBuilder sqlStrUpdate = new StringBuilder();
                            sqlStrUpdate.Append("replace into EbayShipping(");
                            #region 插入项目
                            sqlStrUpdate.Append("ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId,ShippingAlias");
                            #endregion
                            sqlStrUpdate.Append(") values(");
                            #region 插入值
                            sqlStrUpdate.Append("@ShippingServiceName,@IsChecked,@IsUserDefined,@ShippingServiceId,@ShippingAlias");
                            #endregion
                            sqlStrUpdate.Append(");");

                            SQLiteParameter[] parameters = new SQLiteParameter[] {
                                new SQLiteParameter("@ShippingServiceName", DbType.String,125) { Value = item.ShippingServiceName },
                                new SQLiteParameter("@IsChecked", DbType.Boolean) { Value = item.IsChecked },
                                new SQLiteParameter("@IsUserDefined", DbType.Boolean) { Value = item.IsUserDefined },
                                new SQLiteParameter("@ShippingServiceId", DbType.Int32) { Value = item.ShippingServiceId },
                                new SQLiteParameter("@ShippingAlias", DbType.String,125) { Value = item.ShippingAlias }
                            };
                            // The SQL is passed to the constructor, so CommandText needs no
                            // separate assignment here.
                            using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
                            {
                                command.CommandType = CommandType.Text;
                                Helper.AddParameter(command, parameters);
                                command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }


        /// <summary>
        /// 删除运送方式
        /// </summary> 
        /// <param name="ship"></param>
        public void DeteleShipping(EbayShippingDetails ship)
        {
            // Deletes the EbayShipping rows whose name and id both match the given entry. A
            // mismatch in either deletes nothing and raises no error.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        string cmdText = "delete from EbayShipping where [ShippingServiceName]=@ShippingServiceName and [ShippingServiceId]=@ShippingServiceId";
                        SQLiteParameter[] parameters = new SQLiteParameter[] {
                            new SQLiteParameter("@ShippingServiceName", DbType.String,125) { Value = ship.ShippingServiceName },
                            new SQLiteParameter("@ShippingServiceId", DbType.Int32) { Value = ship.ShippingServiceId }
                        };
                        command.CommandType = CommandType.Text;
                        command.CommandText = cmdText;
                        Helper.AddParameter(command, parameters);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 更新订单
        /// </summary>
        /// <param name="invoiceSeqId"></param>
        /// <param name="order"></param>
        public void UpdateOrder(long invoiceSeqId, EbayOrder order)
        {
            // Rewrites one order, with its items and PayPal rows, under the given invoice id in
            // one transaction. It leaves the invoice's UpdateTime alone, unlike the address, mark
            // and status updates.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        ReplaceOrUpdateOrder(order, invoiceSeqId, transaction);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 更新订单的更新时间
        /// </summary>
        /// <param name="invoiceSeqId"></param>
        /// <returns></returns>
        public DateTime UpdateInvoiceTime(long invoiceSeqId)
        {
            // Stamps the invoice's UpdateTime with the current time inside its own transaction and
            // returns the stamped value.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // InvoiceUpdateTime throws when no row matches, so the commit is reached
                        // only after an invoice row was actually updated.
                        DateTime now = InvoiceUpdateTime(invoiceSeqId, transaction);
                        transaction.Commit();
                        return now;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Shared by UpdateInvoiceTime, the package updates and SavePackage. It sets UpdateTime to
        /// DateTime.Now (local time) on the caller's transaction and returns that value, so the
        /// caller can copy the exact stored time onto its object.
        /// </summary>
        private static DateTime InvoiceUpdateTime(long invoiceSeqId, SQLiteTransaction transaction)
        {
            DateTime now = DateTime.Now;
            string sql = "update EbayInvoice set UpdateTime=@UpdateTime where InvoiceSeqID=@InvoiceSeqID";
            SQLiteParameter[] sqlPars = new SQLiteParameter[]{
             new SQLiteParameter("@UpdateTime",DbType.DateTime){ Value=now},
             new SQLiteParameter("@InvoiceSeqID",DbType.Int64){ Value=invoiceSeqId},
            };
            using (SQLiteCommand command = new SQLiteCommand(sql, transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sql;
                Helper.AddParameter(command, sqlPars);
                // Zero affected rows means no invoice has that id. The exception makes the
                // enclosing transaction roll back, so a package change is not kept for an invoice
                // that does not exist.
                if (command.ExecuteNonQuery() > 0)
                {
                    return now;
                }
                else
                {
                    throw new NotFoundUpdatedDataException();
                }
            }
        }


        /// <summary>
        /// 保存查询到的订单
        /// </summary>
        /// <param name="newInvoice"></param>
        /// <param name="oldInvoice"></param>
        public void SaveInvoices(EbayInvoice[] newInvoice, EbayInvoice[] oldInvoice)
        {
            // Replaces a set of old invoices with newly fetched ones in one transaction. The steps
            // run in a fixed order: insert the new invoice rows and their order rows, delete the
            // old invoices' packages and invoice rows, then write the new invoices' packages.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Both arrays are required; null in either throws and rolls back. Empty
                        // arrays are accepted.
                        if (newInvoice != null)
                        {
                            foreach (var item in newInvoice)
                            {
                                // Only the invoice rows and bare order rows are written here, not
                                // items or PayPal rows. Because ReplaceOneOrder uses REPLACE, an
                                // order row that clashes with a stored one on its key is rewritten
                                // with the new invoice's SeqID.
                                InsertOneInvoice(item, transaction);
                                foreach (var order in item.ContainOrders)
                                {
                                    ReplaceOneOrder(order, item.SeqID, transaction);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception(Lang.NotMergeData);
                        }
                        if (oldInvoice != null)
                        {
                            foreach (var item in oldInvoice)
                            {
                                // isAll false keeps orders, items and PayPal rows and removes only
                                // package products, packages and the invoice row. Order lines
                                // therefore survive for the new invoices' packages to link to.
                                Delete(item, transaction, false);
                            }
                        }
                        else
                        {
                            throw new Exception(Lang.NotDeleteData);
                        }

                        // Packages are written only after the deletes. When old and new invoices
                        // share a package id, the PackageCode delete would otherwise also remove
                        // the new package's product rows.
                        foreach (var item in newInvoice)
                        {
                            ReplacePackages(item.ContainPackage, item.SeqID, transaction);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 删除invoice
        /// </summary>
        /// <param name="invoice"></param>
        public void DeleteInvoice(EbayInvoice invoice)
        {
            // Removes one invoice and everything under it (package products, packages, PayPal
            // rows, products, orders) in one transaction.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        Delete(invoice, transaction, true);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 生成in列表的参数
        /// </summary>
        private static string InParameters(List<SQLiteParameter> parameters, string prefix, IEnumerable<string> values)
        {
            // Adds one string parameter per value and returns their names joined by commas for an
            // IN list. Names use the list's current count, so repeated calls with the same prefix
            // never collide. Example: an empty list and two ids give @p0,@p1, and a later call
            // with three ids on the same list gives @p2,@p3,@p4.
            IList<string> names = new List<string>();
            foreach (string value in values)
            {
                string name = prefix + parameters.Count;
                parameters.Add(new SQLiteParameter(name, DbType.String) { Value = value });
                names.Add(name);
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Builds every delete for one invoice as a single batch and runs it on the caller's
        /// transaction. With isAll false, orders, products and PayPal rows are kept, and only
        /// packages, their product links and the invoice row are removed.
        /// </summary>
        private static void Delete(EbayInvoice invoice, SQLiteTransaction transaction, bool isAll)
        {
            StringBuilder sqlStr = new StringBuilder();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // ContainPackage must not be null; each package id becomes its own parameter.
            var pStr = InParameters(parameters, "@p", invoice.ContainPackage.Select(p => p.PackageId));
            sqlStr.AppendFormat("delete from EbayPackageProduct where PackageCode in ({0});", pStr);
            // SeqID is a long formatted straight into the text, so it needs no parameter.
            sqlStr.AppendFormat("delete from EbayPackage where InvoiceSeqID = {0};", invoice.SeqID);
            if (isAll)
            {
               // Order ids continue the same numbering, so one parameter list serves the whole
               // batch. Example: with two packages, the order parameters start at @p2.
               var oStr = InParameters(parameters, "@p", invoice.ContainOrders.Select(o => o.OrderID));
               // PayPal rows and products are deleted before their orders, children first, all
               // keyed by the order ids just bound.
               sqlStr.AppendFormat("delete from EbayPayPalTransactionDetails where orderID in ({0});", oStr);
               sqlStr.AppendFormat("delete from EbayProduct where orderID in ({0});", oStr);
               sqlStr.AppendFormat("delete from EbayOrder where InvoiceSeqID = {0};", invoice.SeqID);
            }            
            sqlStr.AppendFormat("delete from EbayInvoice where InvoiceSeqID = {0};", invoice.SeqID);
            using (SQLiteCommand command = new SQLiteCommand(sqlStr.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlStr.ToString();
                Helper.AddParameter(command, parameters.ToArray());
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除一组invoice
        /// </summary>
        /// <param name="invoices"></param>
        public void DeleteInvoice(EbayInvoice[] invoices)
        {
            // Deletes several invoices in one transaction; if any delete fails, none of them is
            // removed.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var invoice in invoices)
                        {
                            Delete(invoice, transaction,true);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 更新订单
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public DateTime UpdateAddress(EbayInvoice invoice, EbayAddress address)
        {
            // Overwrites the buyer address on the EbayInvoice row and stamps UpdateTime in one
            // statement, without a transaction, then returns the stamped time. The address copies
            // on the order rows are not changed.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        DateTime now = DateTime.Now;
                        // Street is not in this SET list; only Street1 and Street2 are written.
                        string sql = "update EbayInvoice set Name=@Name,CityName=@CityName,PostalCode=@PostalCode,BuyerEmail=@BuyerEmail,AddressOwner=@AddressOwner,CountryName=@CountryName,Phone=@Phone,StateOrProvince=@StateOrProvince,Street1=@Street1,Street2=@Street2,UpdateTime=@UpdateTime,Country=@Country where InvoiceSeqID=@InvoiceSeqID";
                       SQLiteParameter[] sqlPars= new SQLiteParameter[]{
                            new SQLiteParameter("@Name",DbType.String,255){ Value=address.Name},
                            new SQLiteParameter("@CityName",DbType.String,100){ Value=address.CityName},
                            new SQLiteParameter("@AddressOwner",DbType.String,20){ Value=address.AddressOwner.ToString()},
                            new SQLiteParameter("@PostalCode",DbType.String,32){ Value=address.PostalCode},
                            new SQLiteParameter("@BuyerEmail",DbType.String,255){ Value=address.Email},
                            new SQLiteParameter("@Country",DbType.Int32){ Value=(int)address.Country},
                            new SQLiteParameter("@CountryName",DbType.String,100){ Value=address.CountryName},
                            new SQLiteParameter("@Phone",DbType.String,100){ Value=address.Phone},
                            new SQLiteParameter("@StateOrProvince",DbType.String,100){ Value=address.StateOrProvince},
                            new SQLiteParameter("@Street1",DbType.String,100){ Value=address.Street1},
                            new SQLiteParameter("@Street2",DbType.String,100){ Value=address.Street2},
                            new SQLiteParameter("@UpdateTime",DbType.DateTime){ Value=now},
                            new SQLiteParameter("@InvoiceSeqID",DbType.Int64){ Value=invoice.SeqID},
                        };
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql.ToString();
                        Helper.AddParameter(command, sqlPars);
                        // Zero affected rows means there is no invoice with that SeqID and raises
                        // NotFoundUpdatedDataException; the bare throw in the catch passes it on
                        // unchanged.
                        if (command.ExecuteNonQuery() > 0)
                        {
                            return now;
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 更新单个物流单数据
        /// </summary>
        /// <returns></returns>
        public DateTime UpdateShippingBasicInfo(long invoiceSeqID, string packageID, string shippingType, string shippingCarrierUsed, string localRemark, string shippingRemark, double? grossWeight, string trackingNumber, double ShippingServiceCost, double tradePrice, bool? isUpload = null, string uploadErrorMessage = null)
        {
            // Updates one package's shipping fields by PackageID, then stamps the invoice's
            // UpdateTime, both in one transaction, and returns that time.
            DateTime time;
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        int IsAlUp = 2;
                        // Null or false becomes 2 and true becomes 1, the same encoding
                        // ReplacePackage uses. Example: leaving isUpload at its default of null
                        // stores 2, which GetPackage reads back as false.
                        if (isUpload == true && isUpload != null)
                        {
                            IsAlUp = 1;
                        }
                        StringBuilder sqlStrUpdate = new StringBuilder();
                        sqlStrUpdate.Append("update EbayPackage set ");
                        sqlStrUpdate.Append("TrackingNumber=@TrackingNumber,");
                        sqlStrUpdate.Append("ShippingType=@ShippingType,");
                        sqlStrUpdate.Append("ShippingCarrierUsed=@ShippingCarrierUsed,");
                        sqlStrUpdate.Append("ShippingRemark=@ShippingRemark,");
                        sqlStrUpdate.Append("LocalShippingRemark=@LocalShippingRemark,");
                        sqlStrUpdate.Append("GrossWeight=@GrossWeight,");
                        sqlStrUpdate.Append("ShippingServiceCost=@ShippingServiceCost,");
                        sqlStrUpdate.Append("TradePrice=@TradePrice,");
                        sqlStrUpdate.Append("IsAlreadyUpload=@IsAlreadyUpload,");
                        sqlStrUpdate.Append("UploadErrorMessage=@UploadErrorMessage ");
                        // Only PackageID selects the row; invoiceSeqID is used afterwards to stamp
                        // the invoice.
                        sqlStrUpdate.Append("where PackageID=@PackageID");
                        SQLiteParameter[] parameters = new SQLiteParameter[] { 
                            new SQLiteParameter("@InvoiceSeqID", DbType.Int32) { Value =invoiceSeqID},
                            new SQLiteParameter("@PackageID", DbType.String,50) { Value = packageID},
                            new SQLiteParameter("@TrackingNumber", DbType.String,500) { Value = trackingNumber},
                            new SQLiteParameter("@ShippingType",DbType.String,64) { Value = shippingType},
                            new SQLiteParameter("@ShippingCarrierUsed", DbType.String,64) { Value = shippingCarrierUsed},
                            new SQLiteParameter("@ShippingRemark",DbType.String,500) {Value=shippingRemark },
                            new SQLiteParameter("@LocalShippingRemark", DbType.String,500) { Value = localRemark},
                            new SQLiteParameter("@GrossWeight",DbType.Double) { Value = grossWeight},
                            new SQLiteParameter("@ShippingServiceCost", DbType.Double) { Value = ShippingServiceCost},
                            new SQLiteParameter("@TradePrice", DbType.Double) { Value = tradePrice},
                            new SQLiteParameter("@IsAlreadyUpload", DbType.Int32) { Value = IsAlUp},
                            new SQLiteParameter("@UploadErrorMessage", DbType.String,500) { Value = uploadErrorMessage}
                        };
                        int result = 0;
                        using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = sqlStrUpdate.ToString();
                            Helper.AddParameter(command, parameters);
                            result = command.ExecuteNonQuery();
                        }
                        // If no package matched, nothing is stamped and the exception rolls the
                        // transaction back.
                        if (result > 0)
                        {
                            time = InvoiceUpdateTime(invoiceSeqID, transaction);
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                        transaction.Commit();
                        return time;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }

            }
        }


        /// <summary>
        /// 更新物流单中的平台物流信息
        /// </summary>
        /// <returns></returns>
        public DateTime UpdatePackageInfo(EbayInvoice invoice, string packageID, string shippingType, string shippingCarrierUsed, string localRemark, string shippingRemark, double? grossWeight, string trackingNumber, double ShippingServiceCost, string logisticsCompany, string AccountId, string AccountName, string AccountAddress, string ReturnPostOffice)
        {
            // Same shape as UpdateShippingBasicInfo, but writes logistics-account fields (company,
            // account id, name, address, return post office) instead of trade price and upload
            // status. The invoice to stamp comes from invoice.SeqID.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        StringBuilder sqlStrUpdate = new StringBuilder();
                        sqlStrUpdate.Append("update EbayPackage set ");
                        sqlStrUpdate.Append("TrackingNumber=@TrackingNumber,");
                        sqlStrUpdate.Append("ShippingType=@ShippingType,");
                        sqlStrUpdate.Append("ShippingCarrierUsed=@ShippingCarrierUsed,");
                        sqlStrUpdate.Append("ShippingRemark=@ShippingRemark,");
                        sqlStrUpdate.Append("LocalShippingRemark=@LocalShippingRemark,");
                        sqlStrUpdate.Append("GrossWeight=@GrossWeight,");
                        sqlStrUpdate.Append("ShippingServiceCost=@ShippingServiceCost,");
                        sqlStrUpdate.Append("LogisticsCompany=@LogisticsCompany,");
                        sqlStrUpdate.Append("PostAccountId=@PostAccountId,");
                        sqlStrUpdate.Append("PostAccountName=@PostAccountName,");
                        sqlStrUpdate.Append("PostAccountAddress=@PostAccountAddress,");
                        sqlStrUpdate.Append("ReturnPostOffice=@ReturnPostOffice ");
                        sqlStrUpdate.Append(" where PackageID=@PackageID");
                        SQLiteParameter[] parameters = new SQLiteParameter[] { 
                            new SQLiteParameter("@PackageID", DbType.String,50) { Value = packageID},
                            new SQLiteParameter("@TrackingNumber", DbType.String,500) { Value = trackingNumber},
                            new SQLiteParameter("@ShippingType",DbType.String,64) { Value = shippingType},
                            new SQLiteParameter("@ShippingCarrierUsed", DbType.String,64) { Value = shippingCarrierUsed},
                            new SQLiteParameter("@ShippingRemark",DbType.String,500) {Value=shippingRemark },
                            new SQLiteParameter("@LocalShippingRemark", DbType.String,500) { Value = localRemark},
                            new SQLiteParameter("@GrossWeight",DbType.Double) { Value = grossWeight},
                            new SQLiteParameter("@ShippingServiceCost", DbType.Double) { Value = ShippingServiceCost},
                            new SQLiteParameter("@LogisticsCompany", DbType.String,50) { Value = logisticsCompany},
                            new SQLiteParameter("@PostAccountId", DbType.String,50) { Value = AccountId},
                            new SQLiteParameter("@PostAccountName", DbType.String,200) { Value = AccountName},
                            new SQLiteParameter("@PostAccountAddress", DbType.String,500) { Value = AccountAddress},
                            new SQLiteParameter("@ReturnPostOffice", DbType.String,200) { Value = ReturnPostOffice}
                        };
                        int result = 0;
                        using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = sqlStrUpdate.ToString();
                            Helper.AddParameter(command, parameters);
                            result = command.ExecuteNonQuery();
                        }
                        DateTime time;
                        if (result > 0)
                        {
                            time = InvoiceUpdateTime(invoice.SeqID, transaction);
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                        transaction.Commit();
                        return time;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }

            }
        }

        /// <summary>
        /// 储存包裹的修改
        /// </summary>
        /// <param name="invoiceSeqID"></param>
        /// <param name="addPackage"></param>
        /// <param name="removePackage"></param>
        /// <returns></returns>
        public DateTime SavePackage(long invoiceSeqID, EbayPackage[] addPackage, EbayPackage[] removePackage)
        {
            // Applies a package edit in one transaction: delete the removed packages with their
            // product links, write the added ones, then stamp the invoice. Both arrays are
            // required; null in either throws and rolls back, while empty arrays are allowed.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        if (removePackage != null)
                        {
                            StringBuilder sqlStr = new StringBuilder();
                            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                            // One set of parameters serves both deletes, because product links
                            // store the package id in PackageCode and packages store it in
                            // PackageID.
                            string o = InParameters(parameters, "@p", removePackage.Select(p => p.PackageId));
                            sqlStr.AppendFormat("delete from EbayPackageProduct where PackageCode in ({0});",o);
                            sqlStr.AppendFormat("delete from EbayPackage where PackageID in ({0});", o);
                            using (SQLiteCommand command = new SQLiteCommand(sqlStr.ToString(), transaction.Connection, transaction))
                            {
                                command.CommandType = CommandType.Text;
                                command.CommandText = sqlStr.ToString();
                                Helper.AddParameter(command, parameters.ToArray());
                                command.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            throw new Exception(Lang.NotDeleteData);
                        }

                        if (addPackage != null)
                        {
                            // Added packages are written with REPLACE after the deletes, so a
                            // package present in both arrays ends up saved with its new data.
                            ReplacePackages(addPackage, invoiceSeqID, transaction);
                        }
                        else
                        {
                            throw new Exception(Lang.NotMergeData);
                        }
                        // The stamp runs last, after every package write has succeeded.
                        var updateTime = InvoiceUpdateTime(invoiceSeqID, transaction);
                        transaction.Commit();
                        return updateTime;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

         /// <summary>
        /// 更新备注
        /// </summary>
        /// <param name="invoiceSeqID"></param>
        /// <param name="marks"></param>
        /// <returns></returns>
        public DateTime UpdateMark(long invoiceSeqID, MarkCollection marks)
        {
            // Saves the invoice's marks as text and stamps UpdateTime in one statement without a
            // transaction, then returns the stamp.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        DateTime updateTime = DateTime.Now;
                        string sql = "update EbayInvoice set Marks=@Marks,UpdateTime=@UpdateTime where InvoiceSeqID=@InvoiceSeqID";
                        // Helper.marksJion turns the collection into the text stored in Marks;
                        // GetInvoice turns it back with Helper.GetMarks.
                        string mStr = Helper.marksJion(marks);
                        SQLiteParameter[] parameters = new SQLiteParameter[]{
                            new SQLiteParameter("@Marks",DbType.String,1000){ Value=mStr},
                            new SQLiteParameter("@UpdateTime",DbType.DateTime){ Value=updateTime},
                            new SQLiteParameter("@InvoiceSeqID",DbType.Int64){ Value=invoiceSeqID}
                         };
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql.ToString();
                        Helper.AddParameter(command, parameters);
                        if (command.ExecuteNonQuery() > 0)
                        {
                            return updateTime;
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="invoiceSeqId"></param>
        /// <param name="localStatus"></param>
        public DateTime SetLocalStatus(long invoiceSeqId, EbayOrderLoaclStatusCode localStatus)
        {
            // Sets one invoice's local status in its own transaction and returns the new
            // UpdateTime.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        var updateTime = UpdateLocalStatus(invoiceSeqId, localStatus, transaction);
                        transaction.Commit();
                        return updateTime;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="invoiceSeqId"></param>
        /// <param name="localStatus"></param>
        /// <param name="transactoin"></param>
        /// <returns></returns>
        private static DateTime UpdateLocalStatus(long invoiceSeqId, EbayOrderLoaclStatusCode localStatus, SQLiteTransaction transactoin)
        {
            // Writes LocalStatus as a byte together with a fresh UpdateTime. Zero affected rows
            // throws NotFoundUpdatedDataException, which rolls back the caller's transaction.
            DateTime updateTime = DateTime.Now;
            string sql = "update EbayInvoice set LocalStatus=@LocalStatus,UpdateTime=@UpdateTime where InvoiceSeqID=@InvoiceSeqID";
           SQLiteParameter[] parameters= new SQLiteParameter[]{
                new SQLiteParameter("@LocalStatus",DbType.Byte){ Value=(byte)localStatus },
                new SQLiteParameter("@UpdateTime",DbType.DateTime){ Value=updateTime},
                new SQLiteParameter("@InvoiceSeqID",DbType.Int64){ Value=invoiceSeqId},
            };
            using (SQLiteCommand command = new SQLiteCommand(sql, transactoin.Connection, transactoin))
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sql.ToString();
                Helper.AddParameter(command,parameters);
                if (command.ExecuteNonQuery() > 0)
                {
                    return updateTime;
                }
                else
                {
                    throw new NotFoundUpdatedDataException();
                }
            }
        }



        /// <summary>
        /// 设状态
        /// </summary>
        /// <param name="invoices"></param>
        /// <param name="localStatus"></param>
        public void SetLocalStatus(EbayInvoice[] invoices, EbayOrderLoaclStatusCode localStatus)
        {
            // Sets the same status on several invoices in one transaction and copies each returned
            // time onto its invoice object.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var invoice in invoices)
                        {
                            // Each invoice's UpdateTime is copied as soon as its row is updated,
                            // before the single commit at the end.
                            invoice.UpdateTime = UpdateLocalStatus(invoice.SeqID, localStatus, transaction);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }


        /// <summary>
        /// 更新产品
        /// </summary>
        /// <param name="item"></param>
        /// <param name="invoice"></param>
        public void UpdateItem(EbayItem item, EbayInvoice invoice)
        {
            // Saves one edited item and syncs its link in the invoice's first package, both in one
            // transaction.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        //更新EbayItem
                        ReplaceItem(item, item.OwnerOrder.OrderID, transaction);
                        StringBuilder sqlStrUpdate = new StringBuilder();
                        List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                        parameters.Add(new SQLiteParameter("@EbayProductID", DbType.String, 50) { Value = item.OrderLineItemID });
                        // A quantity of 0 removes the item's link rows from every package. Any
                        // other quantity replaces the link in the invoice's first package.
                        if (item.QuantityPurchased == 0)
                        {
                            sqlStrUpdate.Append("delete from EbayPackageProduct where EbayProductID=@EbayProductID;");
                        }
                        else
                        {
                            // invoice.ContainPackage must hold at least one package; otherwise
                            // indexing [0] throws and the item write is rolled back.
                            parameters.Add(new SQLiteParameter("@PackageCode", DbType.String, 50) { Value = invoice.ContainPackage[0].PackageId });
                            // Quantity, status and message are formatted into the text. Example:
                            // QuantityPurchased 3 gives
                            // values(@EbayProductID,@PackageCode,3,0,''), so the link's
                            // ShippingStatus is reset to 0 and its Message to empty.
                            sqlStrUpdate.AppendFormat("Replace into EbayPackageProduct(EbayProductID,PackageCode,Quantity,ShippingStatus,Message) values(@EbayProductID,@PackageCode,{0},{1},'{2}');", item.QuantityPurchased, 0, "");
                        }
                        using (SQLiteCommand command = new SQLiteCommand(sqlStrUpdate.ToString(), transaction.Connection, transaction))
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = sqlStrUpdate.ToString();
                            Helper.AddParameter(command, parameters.ToArray());
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites each given package-product link under the given package's id in one
        /// transaction. Links not in the collection are left untouched.
        /// </summary>
        public void UpdatePackageProduct(ReadOnlyCollection<EbayPackageProduct> packageProducts, EbayPackage package)
        {
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var packageProduct in packageProducts)
                        {
                            // Each link carries its own item's OrderLineItemID, quantity, status
                            // and message.
                            ReplacePackageProduct(packageProduct.EbayItem.OrderLineItemID, packageProduct.Quantity, packageProduct.ShippingStatus, packageProduct.Message, package.PackageId, transaction);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 更新本地备注
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="value"></param>
        public void UpdateLocalRemark(EbayInvoice invoice, string value)
        {
            // Saves the local remark and stamps UpdateTime. The invoice object is updated only
            // after the row change succeeds, so it never shows a remark that was not stored.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        DateTime updateTime = DateTime.Now;
                        string sql = "update EbayInvoice set LocalRemark=@LocalRemark,UpdateTime=@UpdateTime where InvoiceSeqID=@InvoiceSeqID";
                      SQLiteParameter[] parameters= new SQLiteParameter[]{
                            new SQLiteParameter("@LocalRemark",DbType.String,1000){ Value=value},
                            new SQLiteParameter("@UpdateTime",DbType.DateTime){ Value=updateTime},
                            new SQLiteParameter("@InvoiceSeqID",DbType.Int64){ Value=invoice.SeqID},
                        };
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql.ToString();
                        Helper.AddParameter(command, parameters);
                        if (command.ExecuteNonQuery() > 0)
                        {
                            invoice.LocalRemark = value;
                            invoice.UpdateTime = updateTime;
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// 更新Invoice
        /// </summary>
        /// <param name="oldInvoice"></param>
        /// <param name="newInvoice"></param>
        public void UpdateInvoice(EbayInvoice oldInvoice, EbayInvoice newInvoice)
        {
            // Replaces an invoice by deleting the old one with all its children and inserting the
            // new one, in one transaction, so either both happen or neither does.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        Delete(oldInvoice, transaction, true);
                        // InsertInvoice writes the new invoice row, sets newInvoice.SeqID, and
                        // also writes its orders and packages.
                        InsertInvoice(newInvoice, transaction);
                        // These two calls write the same orders and packages again under the new
                        // SeqID; with REPLACE, the rows end up holding the same data.
                        ReplaceOrUpdateOrders(newInvoice.ContainOrders, newInvoice.SeqID, transaction);
                        ReplacePackages(newInvoice.ContainPackage, newInvoice.SeqID, transaction);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }
        #region 保存Paypal的地址

        /// <summary>
        /// Writes a PayPal address into the Paypal* columns of one EbayOrder row, without a
        /// transaction.
        /// </summary>
        public void SavePaypalAddress(EbayAddress address, string orderID)
        {
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        DateTime updateTime = DateTime.Now;
                        // The SQL parameter names differ from the column names (@Name feeds
                        // PaypalName). GetEbayOrder reads these columns into order.PaypalAddress.
                        string sql = "update EbayOrder set [PaypalName]=@Name,[PaypalCityName]=@CityName,[PaypalCountry]=@Country,[PaypalPostalCode]=@PostalCode,[PaypalCountryName]=@CountryName,[PaypalPhone]=@Phone,[PaypalProvince]=@StateOrProvince,[PaypalStreet1]=@Street1,[PaypalStreet2]=@Street2,[PaypalEmail]=@PaypalEmail where [OrderID]=@OrderID";
                        SQLiteParameter[] parameters = new SQLiteParameter[]{
                            new SQLiteParameter("@Name",DbType.String,255){ Value=address.Name},
                            new SQLiteParameter("@PaypalEmail",DbType.String,225){ Value=address.Email},
                            new SQLiteParameter("@CityName",DbType.String,100){ Value=address.CityName},
                            new SQLiteParameter("@Country",DbType.String,20){ Value=address.Country},
                            new SQLiteParameter("@PostalCode",DbType.String,32){ Value=address.PostalCode},
                            new SQLiteParameter("@CountryName",DbType.String,100){ Value=address.CountryName},
                            new SQLiteParameter("@Phone",DbType.String,100){ Value=address.Phone},
                            new SQLiteParameter("@StateOrProvince",DbType.String,100){ Value=address.StateOrProvince},
                            new SQLiteParameter("@Street1",DbType.String,100){ Value=address.Street1},
                            new SQLiteParameter("@Street2",DbType.String,100){ Value=address.Street2},
                            new SQLiteParameter("@OrderID",DbType.String,50){ Value=orderID},
                        };
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql.ToString();
                        Helper.AddParameter(command, parameters);
                        // The number of affected rows is not inspected, so an unknown orderID
                        // returns normally.
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        #endregion
        #region paypal邮箱账户获取、保存、更新、删除

        /// <summary>
        /// 获取全部Paypal账户
        /// </summary>
        /// <returns></returns>
        public PaypalEmailInfo[] GetPaypalEmail()
        {
            // Reads the PaypalUserInfo table; each column is copied only when it is not NULL.
            PaypalEmailInfo[] collection;
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        string cmdText = "select * from [PaypalUserInfo];";
                        using (DataSet ds = Helper.GetDataSet(cmdText, command, null, CommandType.Text))
                        {
                            using (DataTable dt = ds.Tables[0])
                            {
                                IList<PaypalEmailInfo> rows = new List<PaypalEmailInfo>();
                                foreach (DataRow dr in dt.Rows)
                                {
                                    PaypalEmailInfo paypal = new PaypalEmailInfo();
                                    if (dr["UserSeqID"] != DBNull.Value)
                                    {
                                        // UserSeqID is the key that UpdatePaypalEmail and
                                        // DeletePaypalEmail target; it is parsed through its text
                                        // form.
                                        paypal.SeqID = Convert.ToInt32(dr["UserSeqID"].ToString());
                                    }
                                    if (dr["PaypalEmail"] != DBNull.Value && dr["PaypalEmail"].ToString() != null)
                                    {
                                        paypal.PaypalEmail = dr["PaypalEmail"].ToString();
                                    }
                                    if (dr["IsValidation"] != DBNull.Value && dr["IsValidation"].ToString() != null)
                                    {
                                        paypal.IsValidation = Convert.ToBoolean(dr["IsValidation"]);
                                    }
                                    if (dr["IsDefault"] != DBNull.Value && dr["IsDefault"].ToString() != null)
                                    {
                                        paypal.IsDefault = Convert.ToBoolean(dr["IsDefault"]);
                                    }
                                    rows.Add(paypal);
                                }
                                collection = rows.ToArray();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
            return collection;
        }

        /// <summary>
        /// 保存paypal
        /// </summary>
        /// <param name="paypal"></param>
        public void SavePaypalEmail(PaypalEmailInfo paypal)
        {
            // Inserts a new PayPal account row and fills paypal.SeqID from the new row id.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        SavePaypalSql(paypal, command);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// paypal插入语句
        /// </summary>
        /// <param name="paypal"></param>
        /// <param name="command"></param>
        private void SavePaypalSql(PaypalEmailInfo paypal, SQLiteCommand command)
        {
            // Insert and last_insert_rowid() share one command text. ExecuteScalar returns the id,
            // and the assignment writes it onto the object so later updates and deletes can target
            // that row.
            string result = "insert into PaypalUserInfo(PaypalEmail,IsValidation,IsDefault) values(@PaypalEmail,@IsValidation,@IsDefault); select last_insert_rowid() from PaypalUserInfo;";
            SQLiteParameter[] parameters = new SQLiteParameter[]{
                            new SQLiteParameter("@PaypalEmail",DbType.String,225){ Value=paypal.PaypalEmail},
                            new SQLiteParameter("@IsValidation",DbType.Boolean){ Value=paypal.IsValidation},
                            new SQLiteParameter("@IsDefault",DbType.Boolean){ Value=paypal.IsDefault},
                        };
            Helper.AddParameter(command, parameters);
            command.CommandType = CommandType.Text;
            command.CommandText = result;
            paypal.SeqID = Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// 更新paypal账户信息
        /// </summary>
        /// <param name="paypal"></param>
        public void UpdatePaypalEmail(PaypalEmailInfo paypal)
        {
            // Rewrites an account row identified by its SeqID, on its own connection.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        PaypalSql(paypal, command);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// REPLACE with an explicit UserSeqID overwrites the row that clashes on a key the table
        /// defines; otherwise it inserts a new row.
        /// </summary>
        private static void PaypalSql(PaypalEmailInfo paypal, SQLiteCommand command)
        {
            StringBuilder result = new StringBuilder();
            result.Append("replace into PaypalUserInfo(UserSeqID,PaypalEmail,IsValidation,IsDefault) values(@UserSeqID,@PaypalEmail,@IsValidation,@IsDefault);");
            SQLiteParameter[] parameters = new SQLiteParameter[]{
                            new SQLiteParameter("@UserSeqID",DbType.Int32){ Value=paypal.SeqID},
                            new SQLiteParameter("@PaypalEmail",DbType.String,225){ Value=paypal.PaypalEmail},
                            new SQLiteParameter("@IsValidation",DbType.Boolean){ Value=paypal.IsValidation},
                            new SQLiteParameter("@IsDefault",DbType.Boolean){ Value=paypal.IsDefault},
                        };
            Helper.AddParameter(command, parameters);
            command.CommandType = CommandType.Text;
            command.CommandText = result.ToString();
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 删除paypal
        /// </summary>
        /// <param name="seqID"></param>
        public void DeletePaypalEmail(int seqID)
        {
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        // seqID is an int, so formatting it into the text yields only digits.
                        string cmdText = string.Format("delete from PaypalUserInfo where UserSeqID={0}", seqID);
                        command.CommandType = CommandType.Text;
                        command.CommandText = cmdText;
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        #endregion
        /// <summary>
        /// 记录包裹的出库次数和出库的错误信息
        /// </summary>
        public void UpdatePackageDeliveryCount(string packageID, int deliveryCount, string errorMessage)
        {
            // Records a package's delivery count and last error message by PackageID, on its own
            // connection and without a transaction. If no package has that id, nothing changes and
            // no error is raised.
            using (SQLiteConnection conn = Helper.CreateConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.CommandText = "update EbayPackage set DeliveryCount=@DeliveryCount,UploadErrorMessage=@UploadErrorMessage where PackageID=@PackageID";
                    Helper.AddParameter(command, new SQLiteParameter[] {
                        new SQLiteParameter("@DeliveryCount", DbType.Int32) { Value = deliveryCount },
                        new SQLiteParameter("@UploadErrorMessage", DbType.String, 500) { Value = errorMessage },
                        new SQLiteParameter("@PackageID", DbType.String, 50) { Value = packageID } });
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
