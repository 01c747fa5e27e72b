/*
 * Reads and writes shop orders in SQLite. An order is a header row in ALI_ORDER_INFO plus its
 * products, packets, packet products, buyer details, messages and issue row. Read methods run one
 * query per related table under the same filter and then attach the rows to the AliOrder objects
 * in memory with DataTable.Select. Along the way they fold the child orders of a merged order into
 * their parent and drop those children from the returned list. Most write methods open their own
 * connection and transaction, and many also wait on a per-shop AutoResetEvent from CommonDAL and
 * release it in finally, which serialises those writers per shop. The connection strings come from
 * CurrentShop.DBS: index 1 for the live order store, index 2 for the store FileOrder moves orders
 * into, and index 0 for ali_product, so CurrentShop must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using System.Threading;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// Implements IOrderDAL. Besides CurrentShop it keeps no state between calls: every method
    /// builds its connection from the shop's connection strings, and the read paths build fresh
    /// entity objects each time.
    /// </summary>
    public class DALOrder : IOrderDAL
    {
        /// <summary>
        /// Supplies the connection strings, the SHOP_NAME that selects the per-shop lock, the
        /// ShopType used in package codes and the currency used for product prices. Members that
        /// dereference it throw NullReferenceException while it is unset.
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }

        /// <summary>
        /// Shared header column list. Callers append their own WHERE clause, and the trailing
        /// spaces keep that clause separated from the table name. GetEntity reads each of these
        /// columns by name, so removing one here makes the DataRow indexer throw ArgumentException
        /// there.
        /// </summary>
        string SelectSQL = "select ID,MERGEFLAG,OWNID,LOCALSTATE,EXCEPTIONINFO,ORDER_ID,PRODUCT_AMOUNT,SHIPPING_COST,ADJUST_PRICE,DISCOUNT,ORDERAMOUNT,ESCROW_FEE,PAID_TO_YOU,RECEIVED_MONEY,PAYMENT_METHOD,IBAN,ORDER_DATE_BEGIN,PAYTIME,REFUNDDATE,EXPIREDDATE,REFUND_AMOUNT,REFUND_REMARK,IS_DELETE,SELLEROPERATORLOGINID,LOANSTATUS,LOANTIME,LOANAMOUNT,DETAILADDRESS,DETAILADDRESS1,CITY,PROVINCE,COUNTY,COUNTY_CODE,ZIP,CONTACTNAME,MOBILE,FAX,INITORDERAMOUNT,FROZENSTATUS,FUNDSTATUS,SENDGOODSTIME,BUYER_LOGINID,LOCAL_REMARK,PHONE_COUNTRY,PHONE_AREA,PHONE_NUMBER,ORDER_ONLINE_STATUS from ALI_ORDER_INFO  ";

        /// <summary>
        /// 根据订单开始时间返回订单
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        private IEnumerable<AliOrder> GetOrder(DateTime fromDate, DateTime toDate,string connectionStr)
        {
            // Loads the headers whose ORDER_DATE_BEGIN lies strictly between the two bounds, with
            // IS_DELETE=0 excluding deleted rows. Both bounds are written into the SQL as
            // 'yyyy-MM-dd HH:mm:ss' literals. The steps below then add products, merge links,
            // packets, packet products, buyer details, messages and issue rows, and finally remove
            // the child orders.
            string queryOrderSql = string.Format(" WHERE ORDER_DATE_BEGIN>'{0}' AND ORDER_DATE_BEGIN<'{1}' and IS_DELETE=0",
                fromDate.ToString("yyyy-MM-dd HH:mm:ss"), toDate.ToString("yyyy-MM-dd HH:mm:ss"));
            string selectSQL = SelectSQL + queryOrderSql;
               
            using (DataSet MainDataSet = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, selectSQL))
            {
                List<AliOrder> orders = new List<AliOrder>();
                DataTable dt = MainDataSet.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // GetEntity is called without an existing order, so each row becomes a new
                        // AliOrder bound to CurrentShop, holding only a stub BuyerInfo and a stub
                        // parent at this point.
                        orders.Add(GetEntity(dr));
                    }
                }
                // 组装合并订单
                List<AliOrder> delOrders = new List<AliOrder>();
                // The filter for the joined queries uses the info alias and has no IS_DELETE test.
                // Rows it returns for deleted headers are never attached to anything, because each
                // lookup below goes through the IDs of orders already in the list.
                queryOrderSql = string.Format(" WHERE info.ORDER_DATE_BEGIN>'{0}' AND info.ORDER_DATE_BEGIN<'{1}'",
               fromDate.ToString("yyyy-MM-dd HH:mm:ss"), toDate.ToString("yyyy-MM-dd HH:mm:ss"));
                // Products join to headers on the online ORDER_ID, and order_seqID exposes the
                // header's local ID so each product row can be matched to an order object. A
                // product whose order_id has no header has a null info side, fails the date
                // comparison and is not returned.
                string productSql = "select pro.*,info.ID order_seqID from ali_order_product pro left join ali_order_info info on pro.order_id=info.order_id" + queryOrderSql;
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text,productSql))
                {
                    DataTable productDt = ds.Tables[0];
                    foreach (AliOrder order in orders)
                    {
                        IList<AliOrderProduct> myList = new List<AliOrderProduct>();
                        // The numeric filter compares against the order's local ID. An order with
                        // no product rows gets an empty array rather than null, which the merge
                        // pass relies on when it enumerates child products.
                        DataRow[] rows = productDt.Select("order_seqID=" + order.ID);
                        foreach (DataRow row in rows)
                        {
                            myList.Add(GetEntityProduct(row));
                        }
                        order.OrderProducts = myList.ToArray();
                    }
                }
                // Merge pass. A flagged parent takes as ChildOrders every loaded order whose OwnID
                // equals its ID, and its product list becomes the children's products
                // concatenated. Example: parent 10 with children 11 and 12 holding 2 and 1
                // products ends with 3 products. Children outside the date range were never
                // loaded, so they do not appear here.
                foreach (AliOrder item in orders)
                {
                    if (item.MergeFlag)
                    {
                        item.ChildOrders = orders.Where(s => s.OwnID == item.ID).ToArray();
                        IList<AliOrderProduct> oproducts = new List<AliOrderProduct>();
                        foreach (AliOrder childOrder in item.ChildOrders)
                        {
                            childOrder.OwnOrder = item;
                            // Children are only queued for removal, because the list is still
                            // being enumerated and the later steps fill in their packets, buyer
                            // details and messages as well.
                            delOrders.Add(childOrder);
                            foreach (AliOrderProduct oproduct in childOrder.OrderProducts)
                            {
                                oproducts.Add(oproduct);
                            }
                        }
                        item.OrderProducts = oproducts.ToArray();
                    }
                }

                // The shop's logistics catalogue is loaded once per call, so resolving each
                // packet's logistics is an in-memory search rather than a query per packet.
                var allLogistices = new DALLogistics
                {
                    CurrentShop = CurrentShop
                }.GetAllLogistics().ToList();
                // Headers are left-joined to packets on ORDER_AUTOID, so every matching header
                // yields at least one row. For a header without packets, that row has null packet
                // columns and still becomes a packet object whose PackageID is not taken from the
                // row.
                string packageSql = "select PACKAGEID,PACKAGE_CODE,LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME,packet.GOODSSENDTIME,TRACKINGNUMBER,TRACKING_WEBSITE,RECEIVESTATUS,MEMO,ERROR_MESSAGE,SUBMIT_SUCCESS_ORDERS,THIRDPARTY_LOGISTICS, info.ID"
                    + " from ALI_ORDER_INFO info left join ali_order_packet packet on info.id= packet.ORDER_AUTOID" + queryOrderSql;
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, packageSql))
                {
                    DataTable orderPacketDt = ds.Tables[0];
                    foreach (var aOrder in orders)
                    {
                        // The rows for each order become packets appended to its
                        // OrderPacketInfoList. That list is used without a null test, so it must
                        // already exist on every order built by GetEntity.
                        DataRow[] rows = orderPacketDt.Select("ID='" + aOrder.ID + "'");
                        SetOrderPacketInfoList(aOrder,rows, allLogistices);
                    }    
                }

                #region 装配包裹商品

                // Collects distinct packet IDs across all orders so that packet products come back
                // from a single IN query. Example: packets 7, 7 and 9 give IN (7,9).
                IList<long> packetIds = new List<long>();
                foreach (var aOrder in orders)
                {
                    foreach (var aPacket in aOrder.OrderPacketInfoList)
                    {
                         if(aPacket!=null&&!packetIds.Contains(aPacket.PackageID))
                            packetIds.Add(aPacket.PackageID);
                    }
                }

                // The packet-product query runs only when at least one packet ID was collected.
                // Otherwise the packets keep whatever product list they were constructed with.
                if (packetIds.Count > 0)
                {
                    string sql =string.Format( "select * from ali_packet_product where packet_id in ({0})",string.Join(",",packetIds));
                    using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql))
                    {
                        DataTable dt1 = ds.Tables[0];
                        foreach (AliOrder aOrder in orders)
                        {
                            foreach (OrderPacketInfo itemx in aOrder.OrderPacketInfoList)
                            {
                                DataRow[] rows = dt1.Select("packet_id='" + itemx.PackageID + "'");
                                // Each packet-product row is paired with the order's products. For
                                // a merged parent these are the children's combined products, so
                                // rows recorded against a child order's ID still find their
                                // product.
                                itemx.PacketOrderProductList = GetPacketOrderProduct(itemx, rows, aOrder.OrderProducts).ToArray();

                            }
                        }
                    }
                }
               
                #endregion
                #region 装配买家信息

                // Buyer rows for the headers in range. The same table is passed to GetMsgList
                // below to resolve the senders and receivers of messages, so it has to be loaded
                // before the message step.
                string personInfoSql = "select LOGINID,FIRSTNAME,LASTNAME,COUNTRY,EMAIL from  ali_buyer_personinfo person left join ALI_ORDER_INFO info on info.BUYER_LOGINID= person.LOGINID"
                    + queryOrderSql;
                DataSet psDs = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, personInfoSql);
                DataTable personInfoDt = psDs.Tables[0];

                foreach (AliOrder order in orders)
                {
                    // After GetEntity, BuyerInfo holds only a LoginId, and only when BUYER_LOGINID
                    // was non-empty. It is replaced by the full record when one matches; otherwise
                    // the stub stays.
                    if (order.BuyerInfo != null)
                    {
                        var personInfos = personInfoDt.Select("LOGINID='" + order.BuyerInfo.LoginId + "'");
                        if (personInfos.Length > 0)
                        {
                            order.BuyerInfo = GetEntityPersonInfo(personInfos[0]);
                        }
                    }
                }
                #endregion

                #region 装配买家留言

                // Only messages with MESSAGE_SOURCE=1 are loaded. They are matched to headers
                // through TYPE_ID, which holds the online order ID.
                string orderMsgSql = "select msg.* from  ALI_ORDER_MSG msg left join ALI_ORDER_INFO info on info.ORDER_ID= msg.TYPE_ID" + queryOrderSql + " AND  MESSAGE_SOURCE=1";
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, orderMsgSql))
                {
                    foreach (AliOrder order in orders)
                    {
                        // Orders without an online OrderID are skipped and keep the MsgList they
                        // already had.
                        if (order.OrderID.HasValue)
                        {
                            DataTable orderMsgDt = ds.Tables[0];
                            // Messages are sorted newest first by CREATEDATETIME; the overload
                            // that loads by owner sorts them by ID instead.
                            DataRow[] rows = orderMsgDt.Select("TYPE_ID='" + order.OrderID + "'", "CREATEDATETIME DESC");
                            List<AliMessageInfo> myList = new List<AliMessageInfo>();
                            foreach (DataRow row in rows)
                            {
                                myList.Add(GetMsgList(row, personInfoDt));
                            }
                            order.MsgList = myList.ToArray();
                        }
                    }
                }
               
                #endregion

                #region 装配退款信息
                // Issue rows are joined to headers on the online order ID, and each order takes at
                // most one of them.
                string issueInfoSql = "select ORDERID,ISSUEMODEL,REASONCATEGORYID,ISSUESTATUS from ali_order_issueinfo issue  left join ALI_ORDER_INFO info on info.ORDER_ID= issue.ORDERID"
                    + queryOrderSql;
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, issueInfoSql))
                {
                    DataTable issueInfoDt = ds.Tables[0];
                    foreach (AliOrder order in orders)
                    {
                        // Merged parents never receive an issue row here. Their children are not
                        // merged, so each child gets its own.
                        if (!order.MergeFlag)
                        {
                            DataRow[] rows = issueInfoDt.Select("ORDERID='" + order.OrderID + "'");
                            if (rows.Length > 0 && !order.MergeFlag)
                            {
                                // Only the first matching row is used. Its IssueInfo is built with
                                // the order's online ID rather than with the ORDERID column.
                                order.IssueInfo = GetIssueInfo(rows[0], order.OrderID.Value);
                            }
                        }
                    }  
                }
                #endregion
                #region 删除子订单

                // Children are removed only after every step has filled them. They stay reachable
                // through their parent's ChildOrders and OwnOrder links.
                foreach (AliOrder item in delOrders)
                {
                    orders.Remove(item);
                }

                #endregion

                return orders;
            }
        }

        /// <summary>
        /// Builds the same object graph as the date-range overload, but for the orders whose OWNID
        /// is the given local ID, that is, the children of one merged parent. It attaches no issue
        /// rows and sorts messages by ID. SetOrderInfo uses it to rebuild ChildOrders.
        /// </summary>
        private IEnumerable<AliOrder> GetOrder(long ownID, string connectionStr)
        {
            // IS_DELETE=0 applies only to the header query; the joined queries below filter on
            // OWNID alone.
            string queryOrderSql = string.Format(" where OWNID ={0} and IS_DELETE=0", ownID);
            string selectSQL = SelectSQL + queryOrderSql;

            using (DataSet MainDataSet = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, selectSQL))
            {
                List<AliOrder> orders = new List<AliOrder>();
                DataTable dt = MainDataSet.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        orders.Add(GetEntity(dr));
                    }
                }
                // 组装合并订单
                List<AliOrder> delOrders = new List<AliOrder>();
                // The info alias is required because every joined query below contains
                // ALI_ORDER_INFO under that name.
                queryOrderSql = string.Format(" WHERE info.OWNID={0}",
                    ownID);
                string productSql = "select pro.*,info.ID order_seqID from ali_order_product pro left join ali_order_info info on pro.order_id=info.order_id" + queryOrderSql;
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, productSql))
                {
                    DataTable productDt = ds.Tables[0];
                    foreach (AliOrder order in orders)
                    {
                        IList<AliOrderProduct> myList = new List<AliOrderProduct>();
                        DataRow[] rows = productDt.Select("order_seqID=" + order.ID);
                        foreach (DataRow row in rows)
                        {
                            myList.Add(GetEntityProduct(row));
                        }
                        order.OrderProducts = myList.ToArray();
                    }
                }
                // This pass changes something only when one of the loaded children is itself
                // flagged as merged, since owners are searched for only within this list.
                foreach (AliOrder item in orders)
                {
                    if (item.MergeFlag)
                    {
                        item.ChildOrders = orders.Where(s => s.OwnID == item.ID).ToArray();
                        IList<AliOrderProduct> oproducts = new List<AliOrderProduct>();
                        foreach (AliOrder childOrder in item.ChildOrders)
                        {
                            childOrder.OwnOrder = item;
                            delOrders.Add(childOrder);
                            foreach (AliOrderProduct oproduct in childOrder.OrderProducts)
                            {
                                oproducts.Add(oproduct);
                            }
                        }
                        item.OrderProducts = oproducts.ToArray();
                    }
                }

                var allLogistices = new DALLogistics
                {
                    CurrentShop = CurrentShop
                }.GetAllLogistics().ToList();
                string packageSql = "select PACKAGEID,PACKAGE_CODE,LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME,packet.GOODSSENDTIME,TRACKINGNUMBER,TRACKING_WEBSITE,RECEIVESTATUS,MEMO,ERROR_MESSAGE,SUBMIT_SUCCESS_ORDERS,THIRDPARTY_LOGISTICS, info.ID"
                    + " from ALI_ORDER_INFO info left join ali_order_packet packet on info.id= packet.ORDER_AUTOID" + queryOrderSql;
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, packageSql))
                {
                    DataTable orderPacketDt = ds.Tables[0];
                    foreach (var aOrder in orders)
                    {
                        DataRow[] rows = orderPacketDt.Select("ID='" + aOrder.ID + "'");
                        SetOrderPacketInfoList(aOrder, rows, allLogistices);
                    }
                }

                #region 装配包裹商品

                IList<long> packetIds = new List<long>();
                foreach (var aOrder in orders)
                {
                    foreach (var aPacket in aOrder.OrderPacketInfoList)
                    {
                        if (aPacket != null && !packetIds.Contains(aPacket.PackageID))
                            packetIds.Add(aPacket.PackageID);
                    }
                }

                if (packetIds.Count > 0)
                {
                    string sql = string.Format("select * from ali_packet_product where packet_id in ({0})", string.Join(",", packetIds));
                    using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql))
                    {
                        DataTable dt1 = ds.Tables[0];
                        foreach (AliOrder aOrder in orders)
                        {
                            foreach (OrderPacketInfo itemx in aOrder.OrderPacketInfoList)
                            {
                                DataRow[] rows = dt1.Select("packet_id='" + itemx.PackageID + "'");
                                itemx.PacketOrderProductList = GetPacketOrderProduct(itemx, rows, aOrder.OrderProducts).ToArray();

                            }
                        }
                    }
                }

                #endregion
                #region 装配买家信息

                string personInfoSql = "select LOGINID,FIRSTNAME,LASTNAME,COUNTRY,EMAIL from  ali_buyer_personinfo person left join ALI_ORDER_INFO info on info.BUYER_LOGINID= person.LOGINID"
                    + queryOrderSql;
                // The buyer table loaded here also resolves message senders and receivers below.
                DataSet psDs = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, personInfoSql);
                DataTable personInfoDt = psDs.Tables[0];

                foreach (AliOrder order in orders)
                {
                    if (order.BuyerInfo != null)
                    {
                        var personInfos = personInfoDt.Select("LOGINID='" + order.BuyerInfo.LoginId + "'");
                        if (personInfos.Length > 0)
                        {
                            order.BuyerInfo = GetEntityPersonInfo(personInfos[0]);
                        }
                    }
                }
                #endregion

                #region 装配买家留言

                string orderMsgSql = "select msg.* from  ALI_ORDER_MSG msg left join ALI_ORDER_INFO info on info.ORDER_ID= msg.TYPE_ID" + queryOrderSql + " AND  MESSAGE_SOURCE=1";
                using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, orderMsgSql))
                {
                    foreach (AliOrder order in orders)
                    {
                        if (order.OrderID.HasValue)
                        {
                            DataTable orderMsgDt = ds.Tables[0];
                            // Messages here are sorted by ID, not by creation time.
                            DataRow[] rows = orderMsgDt.Select("TYPE_ID='" + order.OrderID + "'", "ID");
                            List<AliMessageInfo> myList = new List<AliMessageInfo>();
                            foreach (DataRow row in rows)
                            {
                                myList.Add(GetMsgList(row, personInfoDt));
                            }
                            order.MsgList = myList.ToArray();
                        }
                    }
                }

                #endregion

                #region 删除子订单

                foreach (AliOrder item in delOrders)
                {
                    orders.Remove(item);
                }

                #endregion

                // Any nested children found by the merge pass have been removed, so the list holds
                // the direct children of the given owner.
                return orders;
            }
        }

        /// <summary>
        /// Reads from DBS[1], the live order store used by most members of this class.
        /// </summary>
        public IEnumerable<AliOrder> GetOrder(DateTime fromDate, DateTime toDate)
        {
            return GetOrder(fromDate, toDate, CurrentShop.DBS[1].DBConnString);
        }

 

        /// <summary>
        /// Appends without clearing, so calling it twice for the same order duplicates packets;
        /// SetOrderInfo clears the list before it calls this.
        /// </summary>
        private void SetOrderPacketInfoList(AliOrder order, DataRow[] drs, IList<Logistics> logisList)
        {
            foreach (var item in drs) {

                var orderPacketInfo1 = GetEntityOrderPacket(item,order,logisList);
                order.OrderPacketInfoList.Add(orderPacketInfo1);
            }
        }

        /// <summary>
        /// Rows that match no order product give null and are skipped, so the result can be shorter
        /// than the rows passed in.
        /// </summary>
        private List<PacketOrderProduct> GetPacketOrderProduct(OrderPacketInfo packet,DataRow[] drs, AliOrderProduct[] orderProducts)
        {
            var proPacket = new List<PacketOrderProduct>();
            foreach (var item in drs)
            {
                var packProduct = GetEntityPacketOrderProduct(item, packet, orderProducts);
                if (packProduct != null)
                {
                    proPacket.Add(packProduct);
                }
            }
            return proPacket;
        }

        /// <summary>
        /// 添加订单留言
        /// </summary>
        /// <param name="Olm"></param>
        /// <param name="connection"></param>
        private void AddOrderMsg(AliMessageInfo[] Olm, SQLiteConnection connection)
        {
            // A null array writes nothing. Each message uses SQLite REPLACE, so a row that
            // conflicts on a unique constraint is deleted and rewritten instead of raising an
            // error.
            if (Olm == null)
                return;
            foreach (AliMessageInfo item in Olm)
            {
                StringBuilder strSql1 = new StringBuilder();
                strSql1.Append("REPLACE into ALI_ORDER_MSG(");
                strSql1.Append("ID,HAVE_FILE,RELATION_ID,IMAGE_FILE_PATH,CREATEDATETIME,RECEIVER_LOGINID,SENDER_LOGINID,MESSAGE_TYPE,MESSAGE_SOURCE,CONTENT,TYPE_ID");
                strSql1.Append(") values (");
                strSql1.Append("@ID,@HAVE_FILE,@RELATION_ID,@IMAGE_FILE_PATH,@CREATEDATETIME,@RECEIVER_LOGINID,@SENDER_LOGINID,@MESSAGE_TYPE,@MESSAGE_SOURCE,@CONTENT,@TYPE_ID");
                strSql1.Append(") ");
                // A missing sender or receiver is stored as an empty login ID. The message type
                // and source are stored as int values and cast back to the enums in GetMsgList.
                SQLiteParameter[] parameters = new SQLiteParameter[]{
				        new SQLiteParameter("@ID", DbType.Int64,8){ Value = item.ID},
                        new SQLiteParameter("@HAVE_FILE", DbType.Boolean){ Value = item.HaveFile},
                        new SQLiteParameter("@RELATION_ID", DbType.Int64,8){ Value =item.RelationID},
                        new SQLiteParameter("@IMAGE_FILE_PATH", DbType.String,500){ Value = item.ImageFilePath},
                        new SQLiteParameter("@CREATEDATETIME", DbType.DateTime){ Value =item.CreateDateTime},
                        new SQLiteParameter("@RECEIVER_LOGINID", DbType.String,50){ Value =item.ReceiverInfo==null? string.Empty:item.ReceiverInfo.LoginId},
                        new SQLiteParameter("@SENDER_LOGINID", DbType.String,100){ Value =item.SenderInfo==null?string.Empty:item.SenderInfo.LoginId},
                        new SQLiteParameter("@MESSAGE_TYPE", DbType.Int32,8){ Value = (int)item.MessageType},
                        new SQLiteParameter("@MESSAGE_SOURCE", DbType.Int32,8){ Value=(int)item.MessageSource},
                        new SQLiteParameter("@CONTENT", DbType.String,5000){ Value = item.Content},
                        new SQLiteParameter("@TYPE_ID", DbType.Int64,8){ Value = item.TypeID}};
                // Runs on the caller's connection. SQLite transactions belong to the connection,
                // so this write commits or rolls back together with the caller's transaction.
                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql1.ToString(), parameters);
            }
        }

        /// <summary>
        /// Deletes every issue row for the given online order ID. UpdateOrder calls it when the
        /// order's issue status is NO_ISSUE.
        /// </summary>
        private void DeleteIssue(long orderID,SQLiteConnection connection)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from ALI_ORDER_ISSUEINFO ");
            strSql.Append(" where ORDERID=@ORDERID ");
            SQLiteParameter[] parameters = new SQLiteParameter[]{    new SQLiteParameter("@ORDERID", DbType.Int64,8)
            };
            parameters[0].Value = orderID;
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), parameters);
        }
        /// <summary>
        /// 添加买家信息
        /// </summary>
        /// <param name="personInfo"></param>
        private void EnsurePersonInfo(BuyerPersonInfo personInfo, SQLiteConnection connection)
        {

            // REPLACE overwrites any stored record for the same key with these five fields. The
            // catch rethrows unchanged, so a failure reaches the caller's rollback.
            try
            {
                StringBuilder strSql1 = new StringBuilder();
                strSql1.Append("REPLACE into ALI_BUYER_PERSONINFO(");
                strSql1.Append("LOGINID,FIRSTNAME,LASTNAME,COUNTRY,EMAIL");
                strSql1.Append(") values (");
                strSql1.Append("@LOGINID,@FIRSTNAME,@LASTNAME,@COUNTRY,@EMAIL");
                strSql1.Append(") ");
                SQLiteParameter[] parameters = new SQLiteParameter[]{
						        new SQLiteParameter("@LOGINID", DbType.String,50){ Value = personInfo.LoginId},
                                new SQLiteParameter("@FIRSTNAME", DbType.String,100){ Value = personInfo.FirstName},
                                new SQLiteParameter("@LASTNAME", DbType.String,100){ Value = personInfo.LastName},
                                new SQLiteParameter("@COUNTRY", DbType.String,100){ Value = personInfo.Country},
                                new SQLiteParameter("@EMAIL", DbType.String,100){ Value = personInfo.Email}};
                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql1.ToString(), parameters);
                
            }
            catch
            {
                throw;
            }
        }

        private void EnsureIssueinfo(IssueInfo issueInfo, SQLiteConnection connection)
        {
            // The status is trimmed before the NO_ISSUE comparison, so padded values also match.
            // For that status nothing is written, and UpdateOrder deletes the stored row instead.
            if (issueInfo != null && issueInfo.IssueStatus.Trim() == "NO_ISSUE")
                return;
            try
            {
                StringBuilder strSql1 = new StringBuilder();
                strSql1.Append("REPLACE into ALI_ORDER_ISSUEINFO(");
                strSql1.Append("ORDERID,ISSUEMODEL,REASONCATEGORYID,ISSUESTATUS");
                strSql1.Append(") values (");
                strSql1.Append("@ORDERID,@ISSUEMODEL,@REASONCATEGORYID,@ISSUESTATUS");
                strSql1.Append(") ");
                SQLiteParameter[] parameters = new SQLiteParameter[]{
				        new SQLiteParameter("@ORDERID", DbType.Int64,8){ Value = issueInfo.OrderID},
                        new SQLiteParameter("@ISSUEMODEL", DbType.String,100){ Value = issueInfo.IssueModel},
                        new SQLiteParameter("@REASONCATEGORYID", DbType.String,50){ Value = issueInfo.ReasonCategoryId},
                        new SQLiteParameter("@ISSUESTATUS", DbType.String,100){ Value = issueInfo.IssueStatus}};
                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql1.ToString(), parameters);
             
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up products by online order ID through a bound parameter and returns an empty
        /// list, not null, when none match.
        /// </summary>
        public IList<AliOrderProduct> GetOrderProductByOrderID(long orderID)
        {
            string selectText = "select * from ALI_ORDER_PRODUCT where ORDER_ID=@ORDER_ID";
            SQLiteParameter param = new SQLiteParameter("@ORDER_ID", DbType.Int64,8) { Value = orderID };
            using (DataSet orderProducsDs = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[1].DBConnString, CommandType.Text, selectText, new SQLiteParameter[] { param }))
            {
                IList<AliOrderProduct> myList = new List<AliOrderProduct>();
                DataTable dt = orderProducsDs.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        myList.Add(GetEntityProduct(dr));
                    }
                }
                return myList;
            }
        }

        #region private method
        /// <summary>
        /// 获取订单实例
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public AliOrder GetEntity(DataRow dr, AliOrder order = null)
        {
            // When an existing order is passed, its fields are overwritten in place, which lets
            // SetOrderInfo refresh an object other code already holds; otherwise a new AliOrder
            // for CurrentShop is built.
            AliOrder info = null;

            if (order == null)
            {
                info = new AliOrder(CurrentShop);
            }
            else
            {
                info = order;
            }

            #region 临时处理

            // Every PriceFormat built in this method uses this fixed USD currency with two
            // fraction digits, whereas GetEntityProduct uses CurrentShop.Currency.
            JSON.GTA.Entity.Currency aliCucrrency = new JSON.GTA.Entity.Currency();
            aliCucrrency.CurrencyCode = "USD";
            aliCucrrency.Symbol = "$";
            aliCucrrency.DefaultFractionDigits = 2;

            #endregion
            // Each column is read through ToString, which turns DBNull into an empty string. The
            // != "" tests therefore detect nulls, and a present value is parsed again from its
            // text.
            if (dr["ID"].ToString() != "")
            {
                info.ID = int.Parse(dr["ID"].ToString());
            }
            if (dr["MERGEFLAG"].ToString() != "")
            {
                // Accepts either 1 or true, case-insensitively, because the stored flag may come
                // back as an integer or as a Boolean whose text is True.
                if ((dr["MERGEFLAG"].ToString() == "1") || (dr["MERGEFLAG"].ToString().ToLower() == "true"))
                {
                    info.MergeFlag = true;
                }
                else
                {
                    info.MergeFlag = false;
                }
            }

            if (!string.IsNullOrEmpty(dr["OWNID"].ToString()))
            {
                // OWNID becomes a stub parent that carries only the ID. The merge pass in GetOrder
                // links children to the real loaded parent when it is in the same result.
                info.OwnOrder = new AliOrder(CurrentShop) { ID = Convert.ToInt32(dr["OWNID"].ToString()) };
            }
            if (dr["LOCALSTATE"].ToString() != "")
            {
                // LOCALSTATE is stored as the enum's int value. A number with no matching member
                // still casts without error and yields an unnamed enum value.
                info.LocalState = (AliOrderLocalState)(int.Parse(dr["LOCALSTATE"].ToString()));
            }
            if (dr["EXCEPTIONINFO"].ToString() != "")
            {
                info.ExceptionInfo = dr["EXCEPTIONINFO"].ToString();
            }



            if (dr["ORDER_ID"].ToString() != "")
            {
                info.OrderID = long.Parse(dr["ORDER_ID"].ToString()); ;
            }
            if (dr["PRODUCT_AMOUNT"].ToString() != "")
            {
                info.ProductAmount = decimal.Parse(dr["PRODUCT_AMOUNT"].ToString());
            }
            if (dr["SHIPPING_COST"].ToString() != "")
            {
                // Shipping cost, order amount, escrow fee, received money, loan amount and initial
                // amount are wrapped as PriceFormat. Product amount, adjust price, discount,
                // refund amount and paid-to-you stay plain decimals.
                info.ShippingCostFormat = new Entity.PriceFormat(aliCucrrency, decimal.Parse(dr["SHIPPING_COST"].ToString()));
            }
            if (dr["ADJUST_PRICE"].ToString() != "")
            {
                info.AdjustPrice = decimal.Parse(dr["ADJUST_PRICE"].ToString());
            }
            if (dr["DISCOUNT"].ToString() != "")
            {
                info.Discount = decimal.Parse(dr["DISCOUNT"].ToString());
            }
            if (dr["ORDERAMOUNT"].ToString() != "")
            {
                info.OrderAmountFormat = new Entity.PriceFormat(aliCucrrency, decimal.Parse(dr["ORDERAMOUNT"].ToString()));
            }
            if (dr["ESCROW_FEE"].ToString() != "")
            {
                info.EscrowFeeFormat = new Entity.PriceFormat(aliCucrrency, decimal.Parse(dr["ESCROW_FEE"].ToString()));
            }
            if (dr["PAID_TO_YOU"].ToString() != "")
            {
                info.PayToYou =decimal.Parse(dr["PAID_TO_YOU"].ToString());
            }
            if (dr["RECEIVED_MONEY"].ToString() != "")
            {
                info.PayAmountFormat = new Entity.PriceFormat(aliCucrrency, decimal.Parse(dr["RECEIVED_MONEY"].ToString()));
            }
            if (dr["LOANAMOUNT"].ToString() != "")
            {
                info.LoanAmountFormat = new Entity.PriceFormat(aliCucrrency, decimal.Parse(dr["LOANAMOUNT"].ToString()));
            }
            info.PaymentMethod = dr["PAYMENT_METHOD"].ToString();
            info.IBAN = dr["IBAN"].ToString();
            if (dr["ORDER_DATE_BEGIN"].ToString() != "")
            {
                // Date columns are cast straight to DateTime, so the provider must return them as
                // DateTime; any other runtime type throws InvalidCastException.
                info.OrderBeginDate = (DateTime)(dr["ORDER_DATE_BEGIN"]);
            }
            if (dr["PAYTIME"].ToString() != "")
            {
                info.OrderPayTime = (DateTime)(dr["PAYTIME"]);
            }
            if (dr["REFUNDDATE"].ToString() != "")
            {
                info.RefundDate = (DateTime)(dr["REFUNDDATE"]);
            }
            if (dr["EXPIREDDATE"].ToString() != "")
            {
                info.ExpiredDate = (DateTime)(dr["EXPIREDDATE"]);
            }
            if (dr["REFUND_AMOUNT"].ToString() != "")
            {
                info.RefundAmount = decimal.Parse(dr["REFUND_AMOUNT"].ToString());
            }
            info.RefundRemark = dr["REFUND_REMARK"].ToString();

            if (dr["ID"].ToString() != "")
            {
                info.ID = int.Parse(dr["ID"].ToString());
            }
            if (dr["ORDER_ONLINE_STATUS"].ToString() != "")
            {
                // ORDER_ONLINE_STATUS holds the AliOrderState int value that AddOrder, UpdateOrder
                // and UpdateOrderOnlineState write.
                info.OrderState = (AliOrderState)int.Parse(dr["ORDER_ONLINE_STATUS"].ToString());
            }
            if (dr["IS_DELETE"].ToString() != "")
            {
                if ((dr["IS_DELETE"].ToString() == "1") || (dr["IS_DELETE"].ToString().ToLower() == "true"))
                {
                    info.IsDelete = true;
                }
                else
                {
                    info.IsDelete = false;
                }
            }
            info.DetailAddress = dr["DETAILADDRESS"].ToString();
            info.DetailAddress1 = dr["DETAILADDRESS1"].ToString();
            info.City = dr["CITY"].ToString();
            // The COUNTY column holds what the entity calls Country, and COUNTY_CODE holds
            // CountryCode. The write methods use the same mapping.
            info.Country = dr["COUNTY"].ToString();
            info.CountryCode = dr["COUNTY_CODE"].ToString();
            info.Province = dr["PROVINCE"].ToString();
            info.ZIP = dr["ZIP"].ToString();
            info.ContactName = dr["CONTACTNAME"].ToString();
            info.Mobile = dr["MOBILE"].ToString();
            info.Fax = dr["FAX"].ToString();
            if (dr["INITORDERAMOUNT"].ToString() != "")
            {
                // Converts the raw column value with Convert.ToDecimal instead of reparsing its
                // text as the other amounts do.
                var initOrderAmount = Convert.ToDecimal(dr["INITORDERAMOUNT"]);
                info.InitOrderAmountFormat = new Entity.PriceFormat(aliCucrrency, initOrderAmount);
            }
            info.FrozenStatus = dr["FROZENSTATUS"].ToString();
            if (dr["FUNDSTATUS"].ToString() != null)
            {
                info.FundStatus =
                    (Entity.MoneyState)Convert.ToInt32(dr["FUNDSTATUS"].ToString());
            }
            info.SellerOperatorLoginId = dr["SELLEROPERATORLOGINID"].ToString();
            if (dr["SENDGOODSTIME"].ToString() != "")
            {
                info.SendGoodsTime = (DateTime)(dr["SENDGOODSTIME"]);
            }
            if (dr["BUYER_LOGINID"].ToString() != "")
            {
                // Only the login ID is known from the header. The read paths replace this stub
                // with the full ali_buyer_personinfo record when one exists.
                info.BuyerInfo = new BuyerPersonInfo() { LoginId = dr["BUYER_LOGINID"].ToString() };
            }

            info.LocalRemark = dr["LOCAL_REMARK"].ToString();

            info.PhoneCountry = dr["PHONE_COUNTRY"].ToString();
            info.PhoneArea = dr["PHONE_AREA"].ToString();
            info.PhoneNumber = dr["PHONE_NUMBER"].ToString();
            
            return info;
        }

        /// <summary>
        /// Builds a product from an ali_order_product row. The prices use the shop's currency and
        /// stay null when their column is empty; quantity and order ID default to 0.
        /// </summary>
        private AliOrderProduct GetEntityProduct(DataRow dr)
        {
            PriceFormat unitPrice = null;
            if (dr["UNITPRICE"].ToString() != "")
            {
                unitPrice = new PriceFormat(CurrentShop.Currency,decimal.Parse(dr["UNITPRICE"].ToString()));
            }
            PriceFormat totalAmount = null;
            if (dr["TOTAL_AMOUNT"].ToString() != "")
            {
                totalAmount = new PriceFormat(CurrentShop.Currency, decimal.Parse(dr["TOTAL_AMOUNT"].ToString()));
            }
            int qty = 0;
            if (dr["QUANTITY"].ToString() != "")
            {
                qty = int.Parse(dr["QUANTITY"].ToString());
            }
            long orderID = 0;
            if (dr["ORDER_ID"].ToString() != "")
            {
                orderID = long.Parse(dr["ORDER_ID"].ToString());
            }
            string prImagUrl = dr["PRODUCT_IMAGE_URL"].ToString();
            // Order ID, prices, quantity and image URL go through the constructor; the remaining
            // fields are set afterwards.
            AliOrderProduct info = new AliOrderProduct(CurrentShop,orderID, unitPrice, totalAmount, qty, prImagUrl);
            if (dr["ID"].ToString() != "")
            {
                info.ID = int.Parse(dr["ID"].ToString());
            }
            if (dr["PRODUCT_ID"].ToString() != "")
            {
                // Parsed with int.Parse and then widened, so only values in the 32-bit range are
                // accepted; larger text throws OverflowException.
                info.ProductID = (long)int.Parse(dr["PRODUCT_ID"].ToString());
            }
            if (dr["FREIGHTCOMMITDAY"].ToString() != "")
            {
                info.FreightCommitDay = int.Parse(dr["FREIGHTCOMMITDAY"].ToString());
            }
            info.ProductRelativeImagePath = dr["PRODUCT_IMAGE_PATH"].ToString();
            info.ProductName = dr["PRODUCT_NAME"].ToString();
            info.StoreCode = dr["STORECODE"].ToString();
            info.Remark = dr["REMARK"].ToString();
            if (dr["LOT_NUM"].ToString() != "")
            {
                info.LotNum = int.Parse(dr["LOT_NUM"].ToString());
            }
            info.ProductUnit = dr["PRODUCT_UNIT"].ToString();

            // Each product stores only the logistics display name, so this Logistics object
            // carries no service name.
            info.Logistics = new Logistics {Display_Name=dr["LOGISTICS_NAME"].ToString()};

            info.ProductSnapUrl = dr["PRODUCT_SNAPURL"].ToString();
            info.DeliveryTime = dr["DELIVERYTIME"].ToString();
            info.SKU = dr["SKU"].ToString();

            return info;

        }

        /// <summary>
        /// A null row still yields a packet tied to the order, with none of its fields read from a
        /// row.
        /// </summary>
        private OrderPacketInfo GetEntityOrderPacket(DataRow dr,AliOrder order,IList<Logistics> logistics)
        {
            OrderPacketInfo info = new OrderPacketInfo(order);
            if (dr != null)
            {
                if (dr["PACKAGEID"].ToString() != "")
                {
                    info.PackageID = int.Parse(dr["PACKAGEID"].ToString());
                }
                info.PackageCode = dr["PACKAGE_CODE"].ToString();
                info.ThirdpartyLogistics = dr["THIRDPARTY_LOGISTICS"].ToString();
                string displayName = dr["LOGISTICS_DISPLAY_NAME"].ToString();
                string serviceName = dr["LOGISTICS_SERVICE_NAME"].ToString();
                // A non-empty third-party value selects the catalogue entry whose service name is
                // "other" and gives it the stored display name. That entry is shared by every
                // packet resolved with the same catalogue list.
                if (!string.IsNullOrEmpty(info.ThirdpartyLogistics))
                {
                    info.Logistics = logistics.FirstOrDefault(s => s.Service_Name.ToLower() == "other");
                    if (info.Logistics != null) info.Logistics.Display_Name = displayName;
                }
                else if (!string.IsNullOrEmpty(serviceName))
                {
                    // Prefers an entry whose display and service names both match
                    // case-insensitively. The fallback lowers only the catalogue side, so it
                    // matches only a stored service name that is already lower case, e.g. "post"
                    // matches "POST". With no third-party value and an empty service name,
                    // Logistics stays unset.
                    info.Logistics = logistics.FirstOrDefault(s => s.Display_Name.ToLower() == displayName.ToLower() && s.Service_Name.ToLower() == serviceName.ToLower())
                                 ?? logistics.FirstOrDefault(s => s.Service_Name.ToLower() == serviceName);
                }

                if (dr["GOODSSENDTIME"].ToString() != "")
                {
                    // GOODSSENDTIME is parsed from text with DateTime.Parse, unlike the header
                    // dates in GetEntity, which are cast.
                    info.GoodsSendTime = DateTime.Parse(dr["GOODSSENDTIME"].ToString());
                }
                info.TrackingNumber = dr["TRACKINGNUMBER"].ToString();
                info.TrackingWebsite = dr["TRACKING_WEBSITE"].ToString();
                info.ReceiveStatus = dr["RECEIVESTATUS"].ToString();
                info.Memo = dr["MEMO"].ToString();
                info.ErrorMessage = dr["ERROR_MESSAGE"].ToString();
                info.SubmitSuccessOrders = dr["SUBMIT_SUCCESS_ORDERS"].ToString();
            }
            return info;
        }

        /// <summary>
        /// Returns null for a null row. The row must expose the five buyer columns, as both the
        /// joined query and the table query do.
        /// </summary>
        public BuyerPersonInfo GetEntityPersonInfo(DataRow dr)
        {
            if (dr != null)
            {
                BuyerPersonInfo info = new BuyerPersonInfo();
                info.LoginId = dr["LOGINID"].ToString();
                info.FirstName = dr["FIRSTNAME"].ToString();
                info.LastName = dr["LASTNAME"].ToString();
                info.Country = dr["COUNTRY"].ToString();
                info.Email = dr["EMAIL"].ToString();
                return info;
            }
            return null;
        }
        /// <summary>
        /// The issue keeps the order ID the caller passes, not the value of the row's ORDERID
        /// column.
        /// </summary>
        public IssueInfo GetIssueInfo(DataRow dr, long orderID)
        {
            if (dr == null)
                return null;
            IssueInfo info = new IssueInfo(orderID);
            info.IssueModel = dr["ISSUEMODEL"].ToString();
            info.ReasonCategoryId = dr["REASONCATEGORYID"].ToString();
            info.IssueStatus = dr["ISSUESTATUS"].ToString();
            return info;
        }
        /// <summary>
        /// Builds a message from an ALI_ORDER_MSG row, or returns null for a null row.
        /// </summary>
        public AliMessageInfo GetMsgList(DataRow dr, DataTable dt)
        {
            if (dr != null)
            {
                // TaobaoMessage is the default only when MESSAGE_SOURCE is empty; otherwise the
                // stored int is cast to MsgSources.
                MsgSources sources = MsgSources.TaobaoMessage;
                if (dr["MESSAGE_SOURCE"].ToString() != "")
                {
                    sources = (MsgSources)int.Parse(dr["MESSAGE_SOURCE"].ToString());
                }
                AliMessageInfo info = new AliMessageInfo(sources);
                if (dr["ID"].ToString() != "")
                {
                    info.ID = long.Parse(dr["ID"].ToString());
                }
                if (dr["HAVE_FILE"].ToString() != "")
                {
                    if ((dr["HAVE_FILE"].ToString() == "1") || (dr["HAVE_FILE"].ToString().ToLower() == "true"))
                    {
                        info.HaveFile = true;
                    }
                    else
                    {
                        info.HaveFile = false;
                    }
                }
                if (dr["RELATION_ID"].ToString() != "")
                {
                    info.RelationID = long.Parse(dr["RELATION_ID"].ToString());
                }
                info.ImageFilePath = dr["IMAGE_FILE_PATH"].ToString();
                if (dr["CREATEDATETIME"].ToString() != "")
                {
                    info.CreateDateTime = (DateTime)(dr["CREATEDATETIME"]);
                }
                // With a buyer table, the sender and receiver are looked up by login ID, and a
                // login not in the table leaves that side unset. SetOrderInfo passes null, which
                // skips both lookups.
                if (dt != null)
                {
                    var receivers = dt.Select("LOGINID='" + dr["RECEIVER_LOGINID"].ToString() + "'");
                    if (receivers.Length > 0)
                    {
                        info.ReceiverInfo = GetEntityPersonInfo(receivers[0]);
                    }
                    var senders = dt.Select("LOGINID='" + dr["SENDER_LOGINID"].ToString() + "'");
                    if (senders.Length > 0)
                    {
                        info.SenderInfo = GetEntityPersonInfo(senders[0]);
                    }
                }

                if (dr["MESSAGE_TYPE"].ToString() != "")
                {
                    info.MessageType = (MsgType)int.Parse(dr["MESSAGE_TYPE"].ToString());
                }
                info.Content = dr["CONTENT"].ToString();
                if (dr["TYPE_ID"].ToString() != "")
                {
                    info.TypeID = long.Parse(dr["TYPE_ID"].ToString());
                }
                return info;
            }
            return null;
        }

        /// <summary>
        /// Turns an ali_packet_product row into a packet line bound to the matching order product,
        /// or null when no order product matches. The QUANTITY value, held in outOfStockNum, is
        /// passed to the constructor as the line's count.
        /// </summary>
        public PacketOrderProduct GetEntityPacketOrderProduct(DataRow dr, OrderPacketInfo packet, AliOrderProduct[] orderProducts)
        {
            if (dr == null)
                return null;
            int outOfStockNum = 0;
            if(!string.IsNullOrEmpty(dr["QUANTITY"].ToString()))
            {
                outOfStockNum = Convert.ToInt32(dr["QUANTITY"].ToString());
            }

            // ORDER_ID and PRODUCTID are parsed without empty checks, so a null in either column
            // throws FormatException.
            var orderID = long.Parse(dr["ORDER_ID"].ToString());
            var productID = long.Parse(dr["PRODUCTID"].ToString());
            var StoreCode = dr["STORECODE"].ToString();
            var SKU = dr["SKU"].ToString();
            // Matching needs order ID, product ID, store code and SKU all equal. Empty store codes
            // and SKUs compare as "" on both sides because both are read through ToString.
            AliOrderProduct product = orderProducts.FirstOrDefault(s => s.OrderID == orderID && s.ProductID == productID && s.StoreCode==StoreCode && s.SKU==SKU);

            if(product==null)
            {
                return null;
            }

            var info = new PacketOrderProduct(CurrentShop,packet, product, outOfStockNum);
            if (dr["ID"].ToString() != "")
            {
                info.ID = (long)int.Parse(dr["ID"].ToString());
            }

            // The packet line takes its AnalyzeSku from the matched order product.
            info.AnalyzeSku = product.AnalyzeSku;

            // OUTOFSTOCK_NUM, when present, replaces whatever OutOfStockNum the constructor set.
            if (!string.IsNullOrEmpty(dr["OUTOFSTOCK_NUM"].ToString()))
            {
                info.OutOfStockNum = Convert.ToInt32(dr["OUTOFSTOCK_NUM"].ToString());
            }
            return info;
        }
        #endregion private method

        /// <summary>
        /// Inserts each product on the caller's connection. Each insert writes the new rowid back
        /// into the product's ID.
        /// </summary>
        private void AddOrderProduct(IList<AliOrderProduct> orderProducts, SQLiteConnection connection)
        {
            foreach (var item in orderProducts)
            {
                AddOrderProduct(item, connection);
            }
        }

        /// <summary>
        /// Deletes every product row for the online order ID. A null ID binds as SQL NULL, and
        /// ORDER_ID=NULL matches no row.
        /// </summary>
        private void DeleteOrderProduct(long? orderID, SQLiteConnection connection)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from ALI_ORDER_PRODUCT ");
            strSql.Append(" where ORDER_ID=@ORDER_ID");
            SQLiteParameter[] parameters = new SQLiteParameter[]{    new SQLiteParameter("@ORDER_ID", DbType.Int64,8)
            };
            parameters[0].Value = orderID;
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), parameters);
        }
        /// <summary>
        /// 添加订单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="connectionStr"></param>
        /// <returns></returns>
        public bool AddOrder(AliOrder order,string connectionStr)
        {
            // The per-shop AutoResetEvent acts as a lock. WaitOne blocks until the current holder
            // calls Set, and the finally block here calls Set even when a step throws, which lets
            // the next waiter proceed.
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(connectionStr))
            {
                conn.Open();
                // Every insert for the order shares this transaction. The catch rolls them all
                // back and rethrows if any step fails.
                var trans = conn.BeginTransaction();
                try
                {
                    StringBuilder strSql1 = new StringBuilder();
                    strSql1.Append("insert into ALI_ORDER_INFO(");
                    strSql1.Append("MERGEFLAG,OWNID,LOCALSTATE,EXCEPTIONINFO,ORDER_ID,PRODUCT_AMOUNT,SHIPPING_COST,ADJUST_PRICE,DISCOUNT,ORDERAMOUNT,ESCROW_FEE,PAID_TO_YOU,RECEIVED_MONEY,PAYMENT_METHOD,IBAN,ORDER_DATE_BEGIN,PAYTIME,REFUNDDATE,EXPIREDDATE,REFUND_AMOUNT,REFUND_REMARK,ORDER_ONLINE_STATUS,SELLEROPERATORLOGINID,LOANSTATUS,LOANTIME,LOANAMOUNT,DETAILADDRESS,DETAILADDRESS1,CITY,PROVINCE,COUNTY,ZIP,CONTACTNAME,MOBILE,FAX,INITORDERAMOUNT,FROZENSTATUS,FUNDSTATUS,SENDGOODSTIME,BUYER_LOGINID,PHONE_COUNTRY,PHONE_AREA,PHONE_NUMBER,IS_DELETE,COUNTY_CODE");
                    strSql1.Append(") values (");
                    strSql1.Append("@MERGEFLAG,@OWNID,@LOCALSTATE,@EXCEPTIONINFO,@ORDER_ID,@PRODUCT_AMOUNT,@SHIPPING_COST,@ADJUST_PRICE,@DISCOUNT,@ORDERAMOUNT,@ESCROW_FEE,@PAID_TO_YOU,@RECEIVED_MONEY,@PAYMENT_METHOD,@IBAN,@ORDER_DATE_BEGIN,@PAYTIME,@REFUNDDATE,@EXPIREDDATE,@REFUND_AMOUNT,@REFUND_REMARK,@ORDER_ONLINE_STATUS,@SELLEROPERATORLOGINID,@LOANSTATUS,@LOANTIME,@LOANAMOUNT,@DETAILADDRESS,@DETAILADDRESS1,@CITY,@PROVINCE,@COUNTY,@ZIP,@CONTACTNAME,@MOBILE,@FAX,@INITORDERAMOUNT,@FROZENSTATUS,@FUNDSTATUS,@SENDGOODSTIME,@BUYER_LOGINID,@PHONE_COUNTRY,@PHONE_AREA,@PHONE_NUMBER,@IS_DELETE,@COUNTY_CODE");
                    strSql1.Append("); ");
                    // last_insert_rowid() returns the rowid just assigned on this connection.
                    // Selecting it from ALI_ORDER_INFO repeats the value once per row, and
                    // ExecuteScalar takes the first.
                    strSql1.Append("select last_insert_rowid() from ALI_ORDER_INFO;");
                    // LOCAL_REMARK is not among the inserted columns; UpdateOrder and
                    // UpdateLocalRemark write it.
                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@MERGEFLAG", DbType.Boolean,1){ Value = order.MergeFlag},
                        new SQLiteParameter("@OWNID", DbType.Int32,8){ Value = order.OwnID},
				        new SQLiteParameter("@LOCALSTATE", DbType.Int32,8){ Value = (int)order.LocalState},
                        new SQLiteParameter("@EXCEPTIONINFO", DbType.String,500){ Value = order.ExceptionInfo},
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = order.OrderID},

                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = order.Country},
                        new SQLiteParameter("@PRODUCT_AMOUNT", DbType.Decimal,8){ Value = order.ProductAmount},
                        new SQLiteParameter("@SHIPPING_COST", DbType.Decimal,8){ Value = order.ShippingCost},
                        new SQLiteParameter("@ADJUST_PRICE", DbType.Decimal,8){ Value = order.AdjustPrice},
                        new SQLiteParameter("@DISCOUNT", DbType.Decimal,8){ Value = order.Discount},
                        new SQLiteParameter("@ORDERAMOUNT", DbType.Decimal,8){ Value = order.OrderAmount},
                        new SQLiteParameter("@ESCROW_FEE", DbType.Decimal,8){ Value = order.EscrowFee},
                        new SQLiteParameter("@PAID_TO_YOU", DbType.Decimal,8){ Value = order.PayToYou},
                        new SQLiteParameter("@RECEIVED_MONEY", DbType.Decimal,8){ Value = order.PayAmount},
                        new SQLiteParameter("@PAYMENT_METHOD", DbType.String,100){ Value = order.PaymentMethod},
                        new SQLiteParameter("@IBAN", DbType.String,100){ Value = order.IBAN},
                        new SQLiteParameter("@ORDER_DATE_BEGIN", DbType.DateTime){ Value = order.OrderBeginDate},
                        new SQLiteParameter("@PAYTIME", DbType.DateTime){ Value = order.OrderPayTime},
                        new SQLiteParameter("@REFUNDDATE", DbType.DateTime){ Value = order.RefundDate},
                        new SQLiteParameter("@EXPIREDDATE", DbType.DateTime){ Value = order.ExpiredDate},
                        new SQLiteParameter("@REFUND_AMOUNT", DbType.Decimal,8){ Value = order.RefundAmount},
                        new SQLiteParameter("@REFUND_REMARK", DbType.String,100){ Value = order.RefundRemark},
                        new SQLiteParameter("@ORDER_ONLINE_STATUS", DbType.Int32,8){ Value = (int)order.OrderState},
                        new SQLiteParameter("@SELLEROPERATORLOGINID", DbType.String,100){ Value = order.SellerOperatorLoginId},
                        new SQLiteParameter("@LOANSTATUS", DbType.Int32,8){ Value = (int)order.LoanStatus},
                        new SQLiteParameter("@LOANTIME", DbType.DateTime){ Value = order.LoanTime},
                        new SQLiteParameter("@LOANAMOUNT", DbType.Decimal,8){ Value = order.LoanAmount},
                        new SQLiteParameter("@DETAILADDRESS", DbType.String,500){ Value = order.DetailAddress},
                        new SQLiteParameter("@DETAILADDRESS1", DbType.String,500){ Value = order.DetailAddress1},
                        new SQLiteParameter("@CITY", DbType.String,100){ Value = order.City},
                        new SQLiteParameter("@PROVINCE", DbType.String,100){ Value = order.Province},
                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = order.Country},
                        new SQLiteParameter("@ZIP", DbType.String,100){ Value = order.ZIP},
                        new SQLiteParameter("@CONTACTNAME", DbType.String,500){ Value = order.ContactName},
                        new SQLiteParameter("@MOBILE", DbType.String,500){ Value = order.Mobile},
                        new SQLiteParameter("@FAX", DbType.String,500){ Value = order.Fax},
                        new SQLiteParameter("@INITORDERAMOUNT", DbType.Decimal,8){ Value = order.InitOrderAmount},
                        new SQLiteParameter("@FROZENSTATUS", DbType.String,500){ Value =  order.FrozenStatus},
                        new SQLiteParameter("@FUNDSTATUS", DbType.Int32,8){ Value = (int)order.FundStatus},
                        new SQLiteParameter("@SENDGOODSTIME", DbType.DateTime){ Value = order.SendGoodsTime},
                        new SQLiteParameter("@BUYER_LOGINID", DbType.String,100){ Value =order.BuyerInfo==null?string.Empty: order.BuyerInfo.LoginId},
                        new SQLiteParameter("@PHONE_COUNTRY", DbType.String,100){ Value =order.PhoneCountry},
                        new SQLiteParameter("@PHONE_AREA", DbType.String,100){ Value =order.PhoneArea},
                        new SQLiteParameter("@PHONE_NUMBER", DbType.String,100){ Value =order.PhoneNumber},
                        new SQLiteParameter("@IS_DELETE", DbType.Boolean){ Value =order.IsDelete},
                        new SQLiteParameter("@COUNTY_CODE", DbType.String,20){ Value =order.CountryCode}
                    };

                    object obj = SqliteHelper.ExecuteScalar(conn, CommandType.Text, strSql1.ToString(), parameters);
                    // The new local ID is stored on the order before packets are generated,
                    // because packet rows reference it through ORDER_AUTOID.
                    order.ID = Convert.ToInt64(obj);

                    // Only an order without an OwnID gets packets created here.
                    if (order.OwnID == null)
                    {
                        GeneratePackage(order, conn);
                    }

                    AddOrderMsg(order.MsgList, conn);
                    EnsurePersonInfo(order.BuyerInfo, conn);

                   
                    if (order.OrderProducts != null)
                    {
                        // Products are stamped with the order's online ID, because
                        // ALI_ORDER_PRODUCT links to headers through ORDER_ID rather than the
                        // local ID. OrderID.Value throws when the order has no online ID.
                        foreach (var item in order.OrderProducts)
                        {
                            item.OrderID = order.OrderID.Value;
                        }
                        AddOrderProduct(order.OrderProducts, conn);
                    }

                    if(order.IssueInfo!=null)
                    {
                        EnsureIssueinfo(order.IssueInfo, conn);
                    }

                    // Commit happens only after the header, packets, messages, buyer, products and
                    // issue row have all been written.
                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Inserts into DBS[1], the live store.
        /// </summary>
        public bool AddOrder(AliOrder order)
        {
            return AddOrder(order,CurrentShop.DBS[1].DBConnString);
        }

        /// <summary>
        /// Rewrites the header by local ID with REPLACE, which in SQLite deletes the conflicting
        /// row and inserts a new one. Messages, buyer details and the issue row are written too,
        /// but products and packets are not.
        /// </summary>
        public bool UpdateOrder(AliOrder order)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    StringBuilder strSql1 = new StringBuilder();
                    strSql1.Append("REPLACE into ALI_ORDER_INFO(");
                    strSql1.Append("ID,MERGEFLAG,OWNID,LOCALSTATE,EXCEPTIONINFO,ORDER_ID,PRODUCT_AMOUNT,SHIPPING_COST,ADJUST_PRICE,DISCOUNT,ORDERAMOUNT,ESCROW_FEE,PAID_TO_YOU,RECEIVED_MONEY,PAYMENT_METHOD,IBAN,ORDER_DATE_BEGIN,PAYTIME,REFUNDDATE,EXPIREDDATE,REFUND_AMOUNT,REFUND_REMARK,ORDER_ONLINE_STATUS,SELLEROPERATORLOGINID,LOANSTATUS,LOANTIME,LOANAMOUNT,DETAILADDRESS,DETAILADDRESS1,CITY,PROVINCE,COUNTY,ZIP,CONTACTNAME,MOBILE,FAX,INITORDERAMOUNT,FROZENSTATUS,FUNDSTATUS,SENDGOODSTIME,BUYER_LOGINID,PHONE_COUNTRY,PHONE_AREA,PHONE_NUMBER,IS_DELETE,COUNTY_CODE,LOCAL_REMARK");
                    strSql1.Append(") values (");
                    strSql1.Append("@ID,@MERGEFLAG,@OWNID,@LOCALSTATE,@EXCEPTIONINFO,@ORDER_ID,@PRODUCT_AMOUNT,@SHIPPING_COST,@ADJUST_PRICE,@DISCOUNT,@ORDERAMOUNT,@ESCROW_FEE,@PAID_TO_YOU,@RECEIVED_MONEY,@PAYMENT_METHOD,@IBAN,@ORDER_DATE_BEGIN,@PAYTIME,@REFUNDDATE,@EXPIREDDATE,@REFUND_AMOUNT,@REFUND_REMARK,@ORDER_ONLINE_STATUS,@SELLEROPERATORLOGINID,@LOANSTATUS,@LOANTIME,@LOANAMOUNT,@DETAILADDRESS,@DETAILADDRESS1,@CITY,@PROVINCE,@COUNTY,@ZIP,@CONTACTNAME,@MOBILE,@FAX,@INITORDERAMOUNT,@FROZENSTATUS,@FUNDSTATUS,@SENDGOODSTIME,@BUYER_LOGINID,@PHONE_COUNTRY,@PHONE_AREA,@PHONE_NUMBER,@IS_DELETE,@COUNTY_CODE,@LOCAL_REMARK");
                    strSql1.Append("); ");

                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@ID", DbType.Int64,8){ Value = order.ID},
                        new SQLiteParameter("@MERGEFLAG", DbType.Boolean,1){ Value = order.MergeFlag},
                        new SQLiteParameter("@OWNID", DbType.Int32,8){ Value = order.OwnID},
				        new SQLiteParameter("@LOCALSTATE", DbType.Int32,8){ Value = (int)order.LocalState},
                        new SQLiteParameter("@EXCEPTIONINFO", DbType.String,500){ Value = order.ExceptionInfo},
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = order.OrderID },

                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = order.Country},
                        
                        new SQLiteParameter("@PRODUCT_AMOUNT", DbType.Decimal,8){ Value = order.ProductAmount},
                        new SQLiteParameter("@SHIPPING_COST", DbType.Decimal,8){ Value = order.ShippingCost},
                        new SQLiteParameter("@ADJUST_PRICE", DbType.Decimal,8){ Value = order.AdjustPrice},
                        new SQLiteParameter("@DISCOUNT", DbType.Decimal,8){ Value = order.Discount},
                        new SQLiteParameter("@ORDERAMOUNT", DbType.Decimal,8){ Value = order.OrderAmount},
                        new SQLiteParameter("@ESCROW_FEE", DbType.Decimal,8){ Value = order.EscrowFee},
                        new SQLiteParameter("@PAID_TO_YOU", DbType.Decimal,8){ Value = order.PayToYou},
                        new SQLiteParameter("@RECEIVED_MONEY", DbType.Decimal,8){ Value = order.PayAmount},
                        new SQLiteParameter("@PAYMENT_METHOD", DbType.String,100){ Value = order.PaymentMethod},
                        new SQLiteParameter("@IBAN", DbType.String,100){ Value = order.IBAN},
                        new SQLiteParameter("@ORDER_DATE_BEGIN", DbType.DateTime){ Value = order.OrderBeginDate},
                        new SQLiteParameter("@PAYTIME", DbType.DateTime){ Value = order.OrderPayTime},
                        new SQLiteParameter("@REFUNDDATE", DbType.DateTime){ Value = order.RefundDate},
                        new SQLiteParameter("@EXPIREDDATE", DbType.DateTime){ Value = order.ExpiredDate},
                        new SQLiteParameter("@REFUND_AMOUNT", DbType.Decimal,8){ Value = order.RefundAmount},
                        new SQLiteParameter("@REFUND_REMARK", DbType.String,100){ Value = order.RefundRemark},
                        new SQLiteParameter("@ORDER_ONLINE_STATUS",DbType.Int32,8){ Value = (int)order.OrderState},
                        new SQLiteParameter("@SELLEROPERATORLOGINID", DbType.String){ Value = order.SellerOperatorLoginId},
                        new SQLiteParameter("@LOANSTATUS",DbType.Int32,8){ Value = (int)order.LoanStatus},
                        new SQLiteParameter("@LOANTIME",DbType.DateTime){ Value = order.LoanTime},
                        new SQLiteParameter("@LOANAMOUNT",DbType.Decimal,8){ Value = order.LoanAmount},
                        new SQLiteParameter("@DETAILADDRESS", DbType.String,500){ Value = order.DetailAddress},
                        new SQLiteParameter("@DETAILADDRESS1", DbType.String,500){ Value = order.DetailAddress1},
                        new SQLiteParameter("@CITY", DbType.String,100){ Value = order.City},
                        new SQLiteParameter("@PROVINCE", DbType.String,100){ Value = order.Province},
                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = order.Country},
                        new SQLiteParameter("@ZIP", DbType.String,100){ Value = order.ZIP},
                        new SQLiteParameter("@CONTACTNAME", DbType.String,500){ Value = order.ContactName},
                        new SQLiteParameter("@MOBILE", DbType.String,500){ Value = order.Mobile},
                        new SQLiteParameter("@FAX", DbType.String,500){ Value = order.Fax},
                        new SQLiteParameter("@INITORDERAMOUNT", DbType.Decimal,8){ Value = order.InitOrderAmount},
                        new SQLiteParameter("@FROZENSTATUS",DbType.String,500){ Value = order.FrozenStatus},
                        new SQLiteParameter("@FUNDSTATUS",DbType.Int32,8){ Value = (int)order.FundStatus},
                        new SQLiteParameter("@SENDGOODSTIME", DbType.DateTime){ Value = order.SendGoodsTime},
                        new SQLiteParameter("@BUYER_LOGINID", DbType.String,100){ Value = order.BuyerInfo==null?string.Empty: order.BuyerInfo.LoginId},
                        new SQLiteParameter("@PHONE_COUNTRY", DbType.String,100){ Value =order.PhoneCountry},
                        new SQLiteParameter("@PHONE_AREA", DbType.String,100){ Value =order.PhoneArea},
                        new SQLiteParameter("@PHONE_NUMBER", DbType.String,100){ Value =order.PhoneNumber},
                        new SQLiteParameter("@IS_DELETE", DbType.Boolean){ Value =order.IsDelete},
                        new SQLiteParameter("@COUNTY_CODE", DbType.String,20){ Value =order.CountryCode},
                        new SQLiteParameter("@LOCAL_REMARK", DbType.String,1000){ Value = order.LocalRemark}
                    };
                    // Because of REPLACE, any header column not listed here returns to its default
                    // value.
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, strSql1.ToString(), parameters);
                    AddOrderMsg(order.MsgList, conn);
                    EnsurePersonInfo(order.BuyerInfo, conn);


                    // A NO_ISSUE status deletes the stored issue row. EnsureIssueinfo then writes
                    // nothing for the same status.
                    if (order.IssueInfo != null&&order.IssueInfo.IssueStatus.Trim()=="NO_ISSUE")
                    {
                        DeleteIssue(order.OrderID.Value,conn);
                    }

                    // Merged parents never write an issue row, which matches the read side, where
                    // only non-merged orders receive one.
                    if (!order.MergeFlag)
                    {
                        EnsureIssueinfo(order.IssueInfo, conn);
                    }

                    trans.Commit();
                    return true;
                }
                catch
                {
                    dblock.Set();
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    dblock.Set();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 合并订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        [Obsolete("后期删除")]
        public bool AddOrderToPackage(long[] Ids,AliOrder MergeOrder, List<PacketOrderProduct> packetOrderPro)
        {
            // Runs under the per-shop lock and a single transaction.
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {

                    //将选择的订单合并成功
                    string str = "update ALI_ORDER_INFO set OWNID={0} where ID in ({1});";
                    // Points the given orders at MergeOrder by setting OWNID. The IDs are joined
                    // as bare numbers into the IN list.
                    var sql = string.Format(str, MergeOrder.ID,string.Join(",",Ids));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text,sql.ToString(), new SQLiteParameter[] {});
                    

                    //给合并的订单准备一个包裹
                    var orderIds = new List<long>();
                    orderIds = Ids.ToList();
                    orderIds.Add(MergeOrder.ID);

                    // Deletes every existing packet of the listed orders and of MergeOrder itself
                    // before creating one new packet for MergeOrder.
                    var sqlDelete = string.Format("delete from ALI_ORDER_PACKET where  ORDER_AUTOID in ({0})", string.Join(",", orderIds.Select(s=>s)));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDelete, new SQLiteParameter[] { });

                    // Inserts a packet row with only ORDER_AUTOID set and reads back its rowid for
                    // the in-memory packet.
                    var sqlInsertPacket = string.Format("insert into ALI_ORDER_PACKET (ORDER_AUTOID) VALUES ({0});select last_insert_rowid() from ALI_ORDER_PACKET;",MergeOrder.ID);
                    object obj = SqliteHelper.ExecuteScalar(conn, CommandType.Text, sqlInsertPacket, new SQLiteParameter[] { });
                    var packetId = Convert.ToInt32(obj);
                    var packetInfo =new OrderPacketInfo(MergeOrder);
                    packetInfo.PackageID = packetId;
                    // The in-memory packet takes the supplied products as its list; the rows below
                    // are written under each product's own OwnPacket ID.
                    packetInfo.PacketOrderProductList = packetOrderPro.ToArray();
                    //给合并的订单添加 包裹里面的热卖包
                    foreach (var item in packetOrderPro)
                    {
                        AddPacketOrderProduct(item, conn);
                    }
                    // The in-memory packet list is replaced with the single packet that now exists
                    // for MergeOrder.
                    MergeOrder.OrderPacketInfoList.Clear();
                    MergeOrder.OrderPacketInfoList.Add(packetInfo);
                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// 合并订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool UpdateOrderToPackage(List<AliOrder> orders, AliOrder MergeOrder,bool isMorePacket)
        {
            // Merges several orders under MergeOrder in one transaction: it re-parents the orders,
            // flags MergeOrder as merged, clears old packet products and writes them again in
            // one-packet or many-packet mode.
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    //将选择的订单合并成功
                    string str = "update ALI_ORDER_INFO set OWNID={0} where ID in ({1});update ALI_ORDER_INFO set MERGEFLAG=1 where ID in ({0});";
                    // An order that is already merged contributes its children instead of itself,
                    // so merged groups are flattened. Example: parent P with children 3 and 4 plus
                    // plain order 7 sets OWNID to MergeOrder.ID on 3, 4 and 7, then MERGEFLAG=1 on
                    // MergeOrder.
                    var ids = new List<long>();
                    foreach (var aOrder in orders)
                    {
                        if (aOrder.MergeFlag)
                        {
                            foreach (var childOrder in aOrder.ChildOrders)
                            {
                                ids.Add(childOrder.ID);
                            }
                        }
                        else
                            ids.Add(aOrder.ID);
                    }
                    var sql = string.Format(str, MergeOrder.ID, string.Join(",", ids.Select(s => s)));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql.ToString(), new SQLiteParameter[] { });

                    //删除此包裹以前的热卖品
                    foreach (var order in orders)
                    {
                        // Clears the product rows of every packet of every involved order; they
                        // are written again by the branch below.
                        var sqlDelete = string.Format("delete from ALI_PACKET_PRODUCT where  PACKET_ID in ({0}) ", string.Join(",", order.OrderPacketInfoList.Select(s => s.PackageID)));
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDelete, new SQLiteParameter[] { });
                    }
                    
                    

                    // One-packet mode keeps the products of MergeOrder's first packet, deletes the
                    // involved orders' packet rows and re-inserts those products. Many-packet mode
                    // keeps the packets and moves them to MergeOrder.
                    if (!isMorePacket)
                    {
                        //一包模式
                        var productPacket = new List<PacketOrderProduct>();
                        // A null product list leaves the empty list created above, so nothing is
                        // re-inserted.
                        if (MergeOrder.OrderPacketInfoList[0].PacketOrderProductList != null)
                        {
                            productPacket = MergeOrder.OrderPacketInfoList[0].PacketOrderProductList.ToList();
                        }

                        var packetInfo = MergeOrder.OrderPacketInfoList.FirstOrDefault();
                        packetInfo.PacketOrderProductList = productPacket.ToArray();


                        // The IDs deleted here are the local IDs of the passed orders, not of
                        // their children.
                        var sqlDelete = string.Format("delete from ALI_ORDER_PACKET where  ORDER_AUTOID in ({0})", string.Join(",", orders.Select(s => s.ID)));
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDelete, new SQLiteParameter[] { });
                        
                        foreach (var item in packetInfo.PacketOrderProductList)
                        {
                            AddPacketOrderProduct(item, conn);
                        }
                    }
                    else
                    {
                        //同一接单人多包模式
                        //处理包裹信息
                        foreach (var order in orders)
                        {
                            // Every packet of every involved order is moved under MergeOrder, and
                            // its products are re-inserted.
                            foreach (var packetinfo in order.OrderPacketInfoList)
                            {
                                // The UPDATE moves all packets of this order at once. For a second
                                // packet of the same order it finds no remaining rows to change.
                                var sqlUpdate = string.Format("update ALI_ORDER_PACKET set ORDER_AUTOID={0} where ORDER_AUTOID={1}", MergeOrder.ID, order.ID);

                                packetinfo.ShipOrder = MergeOrder;

                                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlUpdate, new SQLiteParameter[] { });

                                foreach (var item in packetinfo.PacketOrderProductList)
                                {
                                    AddPacketOrderProduct(item, conn);
                                }
                            }
                        }
                    }
                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 生成新包裹
        /// </summary>
        /// <param name="order"></param>
        /// <param name="connection"></param>
        private bool GeneratePackage(AliOrder order, SQLiteConnection connection)
        {
            // Skips all work when any packet row already references the order's local ID.
            // Otherwise AddPacketInfo writes the order's packets, adding a default one when the
            // list is empty, and the first packet receives the products.
            try
            {
                OrderPacketInfo packetInfo = new OrderPacketInfo(order);
                //校验是否已包裹
               
                if (IsExistsPackage(order.ID, connection) == false)
                {
                    #region 生成包裹记录
                    // AddPacketInfo assigns package codes and writes the new rowids into PackageID
                    // before any packet product is inserted, since those rows need the IDs.
                    AddPacketInfo(order, connection);
                    var newPacket = order.OrderPacketInfoList.FirstOrDefault();
                    if (newPacket != null)
                        packetInfo = newPacket;
                    #endregion
                    #region 生成包裹内商品
                    if (order.OrderProducts != null)
                    {
                        // Without products already on the packet, one line per order product is
                        // built with the full ordered quantity. Example: products with quantities
                        // 2 and 3 give packet lines of 2 and 3.
                        if (packetInfo.PacketOrderProductList == null)
                        {
                            PacketOrderProduct[] packetProducts = new PacketOrderProduct[order.OrderProducts.Length];
                            int i = 0;
                            foreach (var item in order.OrderProducts)
                            {
                                
                                var product= new PacketOrderProduct(CurrentShop, packetInfo, item, item.Quantity);
                                product.AnalyzeSku = item.AnalyzeSku;
                                packetProducts[i] = product;
                                i++;
                            }
                            packetInfo.PacketOrderProductList = packetProducts;
                        }

                        // Every line is inserted under the PackageID of its own OwnPacket.
                        foreach (var item in packetInfo.PacketOrderProductList)
                        {
                            AddPacketOrderProduct(item, connection);
                        }
                    }
                    #endregion
                }
                return true;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 生成新包裹
        /// </summary>
        /// <param name="order"></param>
        /// <param name="connection"></param>
        private void AddOrderPacket(OrderPacketInfo orderPacketInfo, SQLiteConnection connection,OrderPacketInfo[] existsPacket)
        {
            // Assigns a new code based on the ship order's existing packets, inserts the packet
            // with ORDER_AUTOID taken from ShipOrderId, and stores the rowid as PackageID.
            try
            {
                orderPacketInfo.PackageCode = GetEffectivePacketID(existsPacket,orderPacketInfo.ShipOrder);

                StringBuilder strSql1 = new StringBuilder();
                strSql1.Append("insert into ALI_ORDER_PACKET(");
                strSql1.Append("PACKAGE_CODE,ORDER_AUTOID,LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME,GOODSSENDTIME,TRACKINGNUMBER,RECEIVESTATUS,MEMO,THIRDPARTY_LOGISTICS,TRACKING_WEBSITE");
                strSql1.Append(") values (");
                strSql1.Append("@PACKAGE_CODE,@ORDER_AUTOID,@LOGISTICS_DISPLAY_NAME,@LOGISTICS_SERVICE_NAME,@GOODSSENDTIME,@TRACKINGNUMBER,@RECEIVESTATUS,@MEMO,@THIRDPARTY_LOGISTICS,@TRACKING_WEBSITE");
                strSql1.Append("); ");
                strSql1.Append("select last_insert_rowid() from ALI_ORDER_PACKET;");
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@PACKAGE_CODE", DbType.String,50){ Value = orderPacketInfo.PackageCode},
                        new SQLiteParameter("@ORDER_AUTOID", DbType.Int32,8){ Value = orderPacketInfo.ShipOrderId},
                        new SQLiteParameter("@LOGISTICS_DISPLAY_NAME", DbType.String,100){ Value = orderPacketInfo.Logistics==null?string.Empty:orderPacketInfo.Logistics.Display_Name},
                        new SQLiteParameter("@LOGISTICS_SERVICE_NAME", DbType.String,100){ Value = orderPacketInfo.Logistics==null?string.Empty:orderPacketInfo.Logistics.Service_Name},
                        new SQLiteParameter("@GOODSSENDTIME", DbType.DateTime){ Value = orderPacketInfo.GoodsSendTime},
                        new SQLiteParameter("@TRACKINGNUMBER", DbType.String,100){ Value = orderPacketInfo.TrackingNumber},
                        new SQLiteParameter("@RECEIVESTATUS", DbType.String,100){ Value = orderPacketInfo.ReceiveStatus},
						new SQLiteParameter("@MEMO", DbType.String,500){ Value = orderPacketInfo.Memo},
                        new SQLiteParameter("@THIRDPARTY_LOGISTICS", DbType.String,100){ Value = orderPacketInfo.ThirdpartyLogistics},
                        new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,100){ Value = orderPacketInfo.TrackingWebsite} };
                object obj = SqliteHelper.ExecuteScalar(connection, CommandType.Text, strSql1.ToString(), parameters);
                orderPacketInfo.PackageID = Convert.ToInt64(obj);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A package code is the online order ID, then the ShopType number, then a two-digit
        /// sequence. A merged order uses its first child's online order ID. Example: order 8001
        /// with shop type 3 and sequence 1 gives 8001301.
        /// </summary>
        private void SetOrderPackageCode(AliOrder order)
        {
            var shopType = (int)CurrentShop.ShopType;
            // The cast throws when the chosen OrderID is null, and a merged order with no children
            // throws when FirstOrDefault returns null.
            var orderId =(long) (order.MergeFlag ?order.ChildOrders.FirstOrDefault().OrderID:order.OrderID);
            if (order.OrderPacketInfoList != null && order.OrderPacketInfoList.Count > 0)
            {
                // A lone packet always receives sequence 01, replacing any code it already had.
                if (order.OrderPacketInfoList.Count == 1)
                {
                    var packetInfo = order.OrderPacketInfoList.FirstOrDefault();
                    var packageCode = orderId.ToString() + shopType + "01";
                    packetInfo.PackageCode = packageCode;
                    return;
                }


                // With several packets, the numbers GetPacketNo reports are skipped. Only packets
                // whose code is empty or exactly 16 characters long receive a new code. Example:
                // with used numbers 1 and 2, the next packet that needs a code gets 03, and the
                // one after it gets 04.
                var existsPacketNos = GetPacketNo(order.OrderPacketInfoList.ToArray());
                int countNo = 1;
                foreach (var packetInfo in order.OrderPacketInfoList)
                {
                    if (existsPacketNos != null)
                    {
                        while (existsPacketNos.Contains(countNo))
                        {
                            countNo++;
                        }
                    }
                    if (string.IsNullOrEmpty(packetInfo.PackageCode)||packetInfo.PackageCode.Length==16)
                    {
                        var packageCode = orderId.ToString() + shopType + countNo.ToString("00");
                        packetInfo.PackageCode = packageCode;
                        countNo++;
                    }
                }
            }
            else
            {
                // An order with no packets gets one default packet coded with sequence 01.
                var packetInfo = new OrderPacketInfo(order);
               packetInfo.PackageCode = orderId.ToString() + shopType + "01";
               order.OrderPacketInfoList.Add(packetInfo);
            }
        }

        /// <summary>
        /// Returns the code with the lowest sequence number not reported by GetPacketNo.
        /// ToString("00") pads numbers below 10 and prints 100 and above as three digits.
        /// </summary>
        private string GetEffectivePacketID(OrderPacketInfo[] existsPacket, AliOrder order)
        {
            var existsPacketNos = GetPacketNo(existsPacket);
            int countNo = 1;
            while (existsPacketNos.Contains(countNo))
            {
                countNo++;
            }
            var shopType =(int)CurrentShop.ShopType;
            var orderID = (long)(order.MergeFlag ?order.ChildOrders.FirstOrDefault().OrderID:order.OrderID);
            return orderID.ToString() + shopType + countNo.ToString("00");
        }

        /// <summary>
        /// Derives the sequence numbers in use from the package codes by the rule below.
        /// </summary>
        private List<int> GetPacketNo(OrderPacketInfo[] existsPacket)
        {
            var packetNo = new List<int>();
            // Matching right to left, the first two-digit match is the code's last two digits. The
            // second pattern tests whether the last three characters are 10 followed by a digit.
            Regex digitRegex = new Regex("\\d{2}", RegexOptions.RightToLeft);
            Regex priocegyRegex = new Regex("^10\\d$");

            foreach (var item in existsPacket)
            {
                // If the last three characters are not 10 plus a digit and the code differs from
                // the ship order ID text, the number 1 is recorded instead of parsing. Example: a
                // code ending 105 yields 5, while a code ending 302 yields 1. Codes shorter than
                // three characters make Substring throw.
                var newCode = item.PackageCode.Substring(item.PackageCode.Length - 3);
                if (!priocegyRegex.IsMatch(newCode))
                {
                    if(item.PackageCode!=item.ShipOrderId.ToString())
                    {
                        packetNo.Add(1);
                        continue;
                    }
                }
                if (item != null&&!string.IsNullOrEmpty(item.PackageCode) )
                {
                    packetNo.Add(int.Parse(digitRegex.Match(item.PackageCode).Value));
                }
            }
            return packetNo;
        }
   

        /// <summary>
        /// Assigns codes through SetOrderPackageCode, then inserts every packet in the list under
        /// the order's local ID and stores each new rowid as PackageID.
        /// </summary>
        private void AddPacketInfo(AliOrder order, SQLiteConnection connection)
        {
            try
            {
               
                SetOrderPackageCode(order);
                foreach (var packet in order.OrderPacketInfoList)
                {
                    StringBuilder strSql1 = new StringBuilder();
                    strSql1.Append("insert into ALI_ORDER_PACKET(");
                    strSql1.Append("PACKAGE_CODE,ORDER_AUTOID,LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME,GOODSSENDTIME,TRACKINGNUMBER,RECEIVESTATUS,MEMO,TRACKING_WEBSITE,THIRDPARTY_LOGISTICS");
                    strSql1.Append(") values (");
                    strSql1.Append("@PACKAGE_CODE,@ORDER_AUTOID,@LOGISTICS_DISPLAY_NAME,@LOGISTICS_SERVICE_NAME,@GOODSSENDTIME,@TRACKINGNUMBER,@RECEIVESTATUS,@MEMO,@TRACKING_WEBSITE,@THIRDPARTY_LOGISTICS");
                    strSql1.Append("); ");
                    strSql1.Append("select last_insert_rowid() from ALI_ORDER_PACKET;");
                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                       
                        new SQLiteParameter("@PACKAGE_CODE", DbType.String,50){ Value = packet.PackageCode},
                        new SQLiteParameter("@ORDER_AUTOID", DbType.Int32,8){ Value = order.ID},
                        new SQLiteParameter("@LOGISTICS_DISPLAY_NAME", DbType.String,100){ Value = packet.Logistics==null?string.Empty:packet.Logistics.Display_Name},
                        new SQLiteParameter("@LOGISTICS_SERVICE_NAME", DbType.String,100){ Value = packet.Logistics==null?string.Empty:packet.Logistics.Service_Name},
                        new SQLiteParameter("@GOODSSENDTIME", DbType.DateTime){ Value = packet.GoodsSendTime },
                        new SQLiteParameter("@TRACKINGNUMBER", DbType.String,100){ Value = packet.TrackingNumber},
                        new SQLiteParameter("@RECEIVESTATUS", DbType.String,100){ Value = packet.ReceiveStatus},
						new SQLiteParameter("@MEMO", DbType.String,500){ Value = packet.Memo},
                        new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,1000){ Value = packet.TrackingWebsite},
                        new SQLiteParameter("@THIRDPARTY_LOGISTICS", DbType.String,100){ Value = packet.ThirdpartyLogistics}
					};
                    object obj = SqliteHelper.ExecuteScalar(connection, CommandType.Text, strSql1.ToString(), parameters);
                    packet.PackageID = Convert.ToInt64(obj);
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Undoes a merge in one transaction. It clears OWNID on each child, gives each child its
        /// own packet rows and re-inserts their products, then deletes the parent through the
        /// connection overload of ShiftDelete.
        /// </summary>
        public bool SplitOrders(AliOrder order)
        {
          
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    // A non-merged order returns false before anything is written. The open
                    // transaction is discarded when the connection is disposed.
                    if (!order.MergeFlag)
                        return false;

                    string sql = string.Format("update ALI_ORDER_INFO set OWNID=null where ID in ({0})",string.Join(",",order.ChildOrders.Select(s=>s.ID)));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql.ToString(), new SQLiteParameter[] { });

                    // AddPacketInfo runs before the product inserts, so each child's packets
                    // already have their new IDs when the products are written.
                    foreach (var childOdr in order.ChildOrders)
                    {
                        AddPacketInfo(childOdr, conn);
                        foreach (var packetInfo in childOdr.OrderPacketInfoList)
                        {
                            foreach (var packetOrderPro in packetInfo.PacketOrderProductList)
                            {
                                AddPacketOrderProduct(packetOrderPro, conn);
                            }
                        }
                    }

                    // Deleting the parent on the same connection places it inside this
                    // transaction, so a failure restores the children's OWNID as well.
                    this.ShiftDelete(order, conn);

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Rewrites each packet row by PACKAGEID with REPLACE. ISSUBMIT, ERROR_MESSAGE and
        /// SUBMIT_SUCCESS_ORDERS are not in the column list, so the rewritten row gets their
        /// default values.
        /// </summary>
        private void UpdatePacketInfo(AliOrder order, SQLiteConnection connection)
        {
            try
            {
                
                foreach (var packet in order.OrderPacketInfoList)
                {

                    StringBuilder strSql1 = new StringBuilder();
                    strSql1.Append("REPLACE into ALI_ORDER_PACKET(");
                    strSql1.Append("PACKAGEID,ORDER_AUTOID,LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME,GOODSSENDTIME,TRACKINGNUMBER,RECEIVESTATUS,MEMO,TRACKING_WEBSITE,THIRDPARTY_LOGISTICS,PACKAGE_CODE");
                    strSql1.Append(") values (");
                    strSql1.Append("@PACKAGEID,@ORDER_AUTOID,@LOGISTICS_DISPLAY_NAME,@LOGISTICS_SERVICE_NAME,@GOODSSENDTIME,@TRACKINGNUMBER,@RECEIVESTATUS,@MEMO,@TRACKING_WEBSITE,@THIRDPARTY_LOGISTICS,@PACKAGE_CODE");
                    strSql1.Append("); ");
                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@PACKAGEID", DbType.Int32,8){ Value = packet.PackageID},
                        new SQLiteParameter("@ORDER_AUTOID", DbType.Int32,8){ Value = order.ID},
                        new SQLiteParameter("@LOGISTICS_DISPLAY_NAME", DbType.String,100){ Value = packet.Logistics==null?string.Empty:packet.Logistics.Display_Name},
                        new SQLiteParameter("@LOGISTICS_SERVICE_NAME", DbType.String,100){ Value = packet.Logistics==null?string.Empty:packet.Logistics.Service_Name},
                        new SQLiteParameter("@GOODSSENDTIME", DbType.DateTime){ Value = packet.GoodsSendTime},
                        new SQLiteParameter("@TRACKINGNUMBER", DbType.String,100){ Value = packet.TrackingNumber},
                        new SQLiteParameter("@RECEIVESTATUS", DbType.String,100){ Value = packet.ReceiveStatus},
						new SQLiteParameter("@MEMO", DbType.String,500){ Value = packet.Memo},
                        new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,1000){ Value = packet.TrackingWebsite},
                        new SQLiteParameter("@THIRDPARTY_LOGISTICS", DbType.String,100){ Value = packet.ThirdpartyLogistics},
                        new SQLiteParameter("@PACKAGE_CODE", DbType.String,100){ Value = packet.PackageCode},
                    };
                    SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql1.ToString(), parameters);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// True when at least one packet row references the local order ID. Runs on the caller's
        /// connection, so it sees uncommitted rows from the caller's transaction.
        /// </summary>
        private bool IsExistsPackage(long order_AutoID, SQLiteConnection connection)
        {
            try
            {
                string sql = string.Format("select count(1) from ALI_ORDER_PACKET where ORDER_AUTOID={0}", order_AutoID);
                object obj = SqliteHelper.ExecuteScalar(connection, CommandType.Text,sql,new SQLiteParameter[] { });
               return Convert.ToInt32(obj) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 订单解包
        /// </summary>
        /// <param name="IDs"></param>
        /// <returns></returns>
        public bool ClearParentOrder(long[] IDs)
        {
            // Detaches the given orders by nulling OWNID. The former parent's MERGEFLAG and all
            // packets are left unchanged.
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    string str = "update ALI_ORDER_INFO set OWNID=null where ID in ({0})";
                    var sql = string.Format(str, string.Join(",", IDs));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql.ToString(), new SQLiteParameter[] { });

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Writes the remark under the per-shop lock and in a transaction.
        /// </summary>
        public void UpdateLocalRemark(AliOrder order, string value)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    string sql = "update ALI_ORDER_INFO set LOCAL_REMARK=@LOCAL_REMARK where ID = @ID;";
                    // A null value is stored as an empty string in the database.
                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@LOCAL_REMARK", DbType.String, 1000) { Value = value ?? string.Empty },
                        new SQLiteParameter("@ID", DbType.Int64, 8) { Value = order.ID }
                    };
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, parameters);

                    // The object receives the value exactly as passed, including null.
                    order.LocalRemark = value;
                    trans.Commit();
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Sets the same exception text on every given order's header with one UPDATE, under the
        /// per-shop lock.
        /// </summary>
        public bool MarkException(IEnumerable<AliOrder> orders, string message)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    string str = "update ALI_ORDER_INFO set EXCEPTIONINFO=@EXCEPTIONINFO where ID in ({0});";
                    var sql = new StringBuilder();
                    // The order IDs are joined into the IN list. An empty sequence gives IN (),
                    // which matches no row, and the method still returns true.
                    sql.AppendFormat(str, string.Join(",", orders.Select(s => s.ID)));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql.ToString(), new SQLiteParameter[] { new SQLiteParameter("@EXCEPTIONINFO", DbType.String, 500) { Value = message ?? string.Empty } });

                    foreach (var item in orders)
                    {
                        item.ExceptionInfo = message;
                    }

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Applies one local state to the given orders and to their children, both in memory and
        /// with a single UPDATE under the per-shop lock.
        /// </summary>
        public bool SetLocalState(IEnumerable<AliOrder> orders, AliOrderLocalState localState)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    // Example: order 5 with children 6 and 7, plus order 9, produces ID
                    // in(5,6,7,9) with the state's int value.
                    var ids = new List<long>();
                    foreach (var aOrder in orders)
                    {
                        ids.Add(aOrder.ID);
                        aOrder.LocalState = localState;
                        if (aOrder.ChildOrders != null && aOrder.ChildOrders.Length > 0)
                        {
                            foreach (var child in aOrder.ChildOrders)
                            {
                                child.LocalState = localState;
                                ids.Add(child.ID);
                            }
                        }

                    }

                    string str = "update ALI_ORDER_INFO set LOCALSTATE={0} where ID in({1});";
                    var sql = new StringBuilder();
                    sql.AppendFormat(str, (int)localState, string.Join(",", ids.Select(s => s)));
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql.ToString(), new SQLiteParameter[] { });



                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Checks the given store for any header carrying this online order ID; a null scalar
        /// counts as false.
        /// </summary>
        private bool ExistOrderByOrderID(long orderID,string connectionStr)
        {
            string sql = string.Format("select count(1) from ali_order_info where order_id={0}",orderID);
            object obj = SqliteHelper.ExecuteScalar(connectionStr, CommandType.Text, sql, new SQLiteParameter[] { });
            if (obj == null)
                return false;

            return Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// Same check, using the local row ID instead of the online order ID.
        /// </summary>
        private bool ExistOrderByID(long id, string connectionStr)
        {
            string sql = string.Format("select count(1) from ali_order_info where id={0}", id);
            object obj = SqliteHelper.ExecuteScalar(connectionStr, CommandType.Text, sql, new SQLiteParameter[] { });
            if (obj == null)
                return false;

            return Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool ShiftDelete(AliOrder order)
        {
            // Deletes from DBS[1], the live store.
            return ShiftDelete(order, CurrentShop.DBS[1].DBConnString);
        }

        /// <summary>
        /// Deletes the order and its dependent rows in one batch, under the per-shop lock and in a
        /// transaction. Only the given order is deleted, not its children.
        /// </summary>
        public bool ShiftDelete(AliOrder order,string connectionStr)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(connectionStr))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    // The issue, MESSAGE_SOURCE=1 messages and product rows are keyed by online
                    // order ID, so they are deleted only when the order has one.
                    if(order.OrderID.HasValue)
                    {
                        strSql.AppendFormat("delete from  ALI_ORDER_ISSUEINFO where ORDERID={0};",order.OrderID);
                        strSql.AppendFormat("delete from  ALI_ORDER_MSG where TYPE_ID={0} AND MESSAGE_SOURCE=1;",order.OrderID);
                        strSql.AppendFormat("delete from ALI_ORDER_PRODUCT where ORDER_ID={0};", order.OrderID);
                    }

                    // The packet IDs come from the in-memory packet list, so product rows of
                    // packets missing from that list are not deleted, while the packet rows
                    // themselves are deleted by ORDER_AUTOID.
                    var packetIds = string.Join(",", order.OrderPacketInfoList.Select(s => s.PackageID));
                    strSql.AppendFormat("delete from ALI_PACKET_PRODUCT where PACKET_ID in ({0});",packetIds);
                    strSql.AppendFormat("delete from  ALI_ORDER_PACKET where ORDER_AUTOID={0};",order.ID);
                    strSql.AppendFormat(" delete from ALI_ORDER_INFO where ID={0};",order.ID);
                    

                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, strSql.ToString(), new SQLiteParameter[] { });

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Runs the same deletion batch on the caller's connection, with no lock and no transaction
        /// of its own. SplitOrders uses it inside its transaction.
        /// </summary>
        public bool ShiftDelete(AliOrder order, SQLiteConnection connection)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (order.OrderID.HasValue)
                {
                    strSql.AppendFormat("delete from  ALI_ORDER_ISSUEINFO where ORDERID={0};", order.OrderID);
                    strSql.AppendFormat("delete from  ALI_ORDER_MSG where TYPE_ID={0} AND MESSAGE_SOURCE=1;", order.OrderID);
                    strSql.AppendFormat("delete from ALI_ORDER_PRODUCT where ORDER_ID={0};", order.OrderID);
                }
                var packetIds = string.Join(",", order.OrderPacketInfoList.Select(s => s.PackageID));
                strSql.AppendFormat("delete from ALI_PACKET_PRODUCT where PACKET_ID in ({0});", packetIds);
                strSql.AppendFormat("delete from  ALI_ORDER_PACKET where ORDER_AUTOID={0};", order.ID);
                strSql.AppendFormat(" delete from ALI_ORDER_INFO where ID={0};", order.ID);

                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), new SQLiteParameter[] { });
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新物流信息
        /// </summary>
        /// <param name="packetInfo"></param>
        /// <param name="trackingNumber"></param>
        /// <param name="shippingWay"></param>
        /// <param name="memo"></param>
        /// <returns></returns>
        public bool UpdateShippingInfo(OrderPacketInfo packetInfo, string trackingNumber, Logistics shippingWay, string memo, string trackingWebsite)
        {
            // Returns false without writing when no logistics is given. Otherwise it overwrites
            // the packet's logistics names, tracking number, memo, website and third-party value,
            // storing null inputs as empty strings; true means a row with that PackageID was
            // changed.
            try
            {
                if (shippingWay == null)
                    return false;
                string sql = "update ALI_ORDER_PACKET set LOGISTICS_DISPLAY_NAME=@LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME=@LOGISTICS_SERVICE_NAME,TRACKINGNUMBER=@TRACKINGNUMBER,MEMO=@MEMO,TRACKING_WEBSITE=@TRACKING_WEBSITE,THIRDPARTY_LOGISTICS=@THIRDPARTY_LOGISTICS where  PACKAGEID=@PACKAGEID";
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@LOGISTICS_DISPLAY_NAME", DbType.String,100){ Value = shippingWay.Display_Name ?? string.Empty},
                        new SQLiteParameter("@LOGISTICS_SERVICE_NAME", DbType.String,100){ Value = shippingWay.Service_Name ?? string.Empty},
                        new SQLiteParameter("@TRACKINGNUMBER", DbType.String,100){ Value = trackingNumber ?? string.Empty},
                        new SQLiteParameter("@MEMO", DbType.String,500){ Value = memo ?? string.Empty},
                        new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,1000){ Value = trackingWebsite ?? string.Empty},
                        new SQLiteParameter("@THIRDPARTY_LOGISTICS", DbType.String,100){ Value = shippingWay.ThirdpartyLogistics ?? string.Empty},
                        new SQLiteParameter("@PACKAGEID", DbType.Int64,8){ Value = packetInfo.PackageID}
                };
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, parameters) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Needs a non-empty tracking number. It always clears THIRDPARTY_LOGISTICS and returns
        /// false on any exception, where the other overload rethrows.
        /// </summary>
        public bool UpdateShippingInfo(OrderPacketInfo orderPacketInfo, string shippingDisplayName, string shippingServiceName, string trackingNum, string memo,  string trackingWebSite)
        {
            try
            {
                if (string.IsNullOrEmpty(trackingNum))
                    return false;

                string sql = "update ALI_ORDER_PACKET set LOGISTICS_DISPLAY_NAME=@LOGISTICS_DISPLAY_NAME,LOGISTICS_SERVICE_NAME=@LOGISTICS_SERVICE_NAME,TRACKINGNUMBER=@TRACKINGNUMBER,MEMO=@MEMO,TRACKING_WEBSITE=@TRACKING_WEBSITE,THIRDPARTY_LOGISTICS=@THIRDPARTY_LOGISTICS where  PACKAGEID=@PACKAGEID";
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@LOGISTICS_DISPLAY_NAME", DbType.String,100){ Value = shippingDisplayName ?? string.Empty},
                        new SQLiteParameter("@LOGISTICS_SERVICE_NAME", DbType.String,100){ Value = shippingServiceName ?? string.Empty},
                        new SQLiteParameter("@TRACKINGNUMBER", DbType.String,100){ Value = trackingNum ?? string.Empty},
                        new SQLiteParameter("@MEMO", DbType.String,500){ Value = memo ?? string.Empty},
                        new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,1000){ Value = trackingWebSite ?? string.Empty},
                        new SQLiteParameter("@THIRDPARTY_LOGISTICS", DbType.String,100){ Value = string.Empty},
                        new SQLiteParameter("@PACKAGEID", DbType.Int64,8){ Value = orderPacketInfo.PackageID}
                };
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, parameters) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the packet's ErrorMessage by PACKAGEID and reports whether a row matched.
        /// </summary>
        public bool UpdateOrderPacketErrorMessage(OrderPacketInfo orderPacketInfo)
        {
            try
            {
                
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update ALI_ORDER_PACKET set ");
                strSql.Append(" ERROR_MESSAGE = @ERROR_MESSAGE  ");
                strSql.Append(" where PACKAGEID=@PACKAGEID ");
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@PACKAGEID", DbType.Int32,8){ Value = orderPacketInfo.PackageID},
                        new SQLiteParameter("@ERROR_MESSAGE", DbType.String,500){ Value = orderPacketInfo.ErrorMessage}
					};
                int rows = SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, strSql.ToString(), parameters); ;
                return rows>0;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Moves products from one packet into a new packet in one transaction. The old packet's
        /// product rows are cleared, the new packet row is inserted, and both packets' current
        /// lists are re-inserted.
        /// </summary>
        public bool SplitPacket(OrderPacketInfo fromPacketInfo, OrderPacketInfo newPacketInfo)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    // Deletes the source packet's product rows, which are re-inserted below from
                    // its current in-memory list.
                    var sqlDelete = string.Format("delete from ALI_PACKET_PRODUCT where  PACKET_ID='{0}'", fromPacketInfo.PackageID);
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDelete, new SQLiteParameter[] { });
                    // The new packet must be inserted before its products, because AddOrderPacket
                    // sets the PackageID those rows use. Its code is chosen against the ship
                    // order's existing packets.
                    AddOrderPacket(newPacketInfo, conn, fromPacketInfo.ShipOrder.OrderPacketInfoList.ToArray());
                    foreach (var item in fromPacketInfo.PacketOrderProductList)
                    {
                        AddPacketOrderProduct(item, conn);
                    }

                    // Each moved line is pointed at the new packet first, so AddPacketOrderProduct
                    // writes it under the new PackageID.
                    foreach (var item in newPacketInfo.PacketOrderProductList)
                    {
                        item.OwnPacket = newPacketInfo;
                        AddPacketOrderProduct(item, conn);
                    }
                    // The new packet is added to the in-memory list only after all rows have been
                    // written.
                    fromPacketInfo.ShipOrder.OrderPacketInfoList.Add(newPacketInfo);
                    trans.Commit();
                    return true;
                }
                catch
                {
                    
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes one packet row and its product rows in a single batch, with no lock and no
        /// transaction of its own.
        /// </summary>
        public bool DeletePacket(long PacketID)
        {
            try
            {
                string str = "delete from ALI_ORDER_PACKET where  PACKAGEID={0};delete from ALI_PACKET_PRODUCT where PACKET_ID={0};";
                var sql = string.Format(str, PacketID);
                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, new SQLiteParameter[] { });
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the listed packets and their products, then rebuilds opi's product rows from its
        /// current list, all in one transaction. The packet row of opi itself is kept.
        /// </summary>
        public bool DeletePacketAndAddNewOrderPacket(long[] PacketID, OrderPacketInfo opi)
        {
            
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    StringBuilder sqlDeleBuild = new StringBuilder();

                    string str = "delete from ALI_ORDER_PACKET where  PACKAGEID={0};delete from ALI_PACKET_PRODUCT where PACKET_ID={0};";
                    foreach (var item in PacketID)
                    {
                        sqlDeleBuild.AppendFormat(str, item);
                    }
                    // Clears opi's old product rows so that the re-insert below does not duplicate
                    // them.
                    sqlDeleBuild.Append("delete from ALI_PACKET_PRODUCT where PACKET_ID=" + opi.PackageID);
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDeleBuild.ToString(), new SQLiteParameter[] { });

                    foreach (var item in opi.PacketOrderProductList)
                    {
                        AddPacketOrderProduct(item, conn);
                    }
                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// PACKET_ID comes from OwnPacket, so the packet row must already be inserted and its
        /// PackageID set. Null store codes and SKUs are stored as empty strings, matching the exact
        /// comparison in GetEntityPacketOrderProduct.
        /// </summary>
        private void AddPacketOrderProduct(PacketOrderProduct packet, SQLiteConnection connection)
        {
            try
            {
                string strSql = "INSERT INTO ALI_PACKET_PRODUCT (PACKET_ID ,ORDER_ID ,PRODUCTID ,STORECODE ,SKU,QUANTITY) VALUES (@PACKET_ID,@ORDER_ID,@PRODUCTID,@STORECODE,@SKU,@QUANTITY);select last_insert_rowid() from ALI_PACKET_PRODUCT;";
                SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@PACKET_ID", DbType.Int64,8){ Value = packet.OwnPacket.PackageID},
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = packet.OrderID},
                        new SQLiteParameter("@PRODUCTID", DbType.Int64,8){ Value = packet.ProductID},
                        new SQLiteParameter("@STORECODE", DbType.String,500){ Value = packet.StoreCode ?? string.Empty},
                        new SQLiteParameter("@SKU", DbType.String,1000){ Value = packet.SKU ?? string.Empty},
                        new SQLiteParameter("@QUANTITY", DbType.Int32,8){ Value = packet.Quantity}
                };
                object obj = SqliteHelper.ExecuteScalar(connection, CommandType.Text, strSql, parameters);
                // The rowid is narrowed to int when it is stored as the line's ID.
                packet.ID = Convert.ToInt32(obj);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Updates a packet line by ID, including OUTOFSTOCK_NUM. Because PACKET_ID comes from
        /// OwnPacket, changing OwnPacket moves the row to another packet.
        /// </summary>
        private void UpdatePacketOrderProduct(PacketOrderProduct op, SQLiteConnection connection)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ALI_PACKET_PRODUCT set ");
            strSql.Append(" PACKET_ID = @PACKET_ID , ");
            strSql.Append(" ORDER_ID = @ORDER_ID , ");
            strSql.Append(" PRODUCTID = @PRODUCTID , ");
            strSql.Append(" STORECODE = @STORECODE , ");
            strSql.Append(" SKU = @SKU , ");
            strSql.Append(" QUANTITY = @QUANTITY , ");
            strSql.Append(" OUTOFSTOCK_NUM = @OUTOFSTOCK_NUM  ");
            strSql.Append(" where ID=@ID ");
            SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@ID", DbType.Int32,8){ Value = op.ID},
                        new SQLiteParameter("@PACKET_ID", DbType.Int32,8){ Value = op.OwnPacket.PackageID},
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = op.OrderID},
                        new SQLiteParameter("@PRODUCTID", DbType.Int32,8){ Value = op.ProductID},
						new SQLiteParameter("@STORECODE", DbType.String,500){ Value = op.StoreCode},
                        new SQLiteParameter("@SKU", DbType.String,1000){ Value = op.SKU},
                        new SQLiteParameter("@QUANTITY", DbType.Int32,8){ Value = op.Quantity},
                        new SQLiteParameter("@OUTOFSTOCK_NUM", DbType.Int32,8){ Value = op.OutOfStockNum}
					};
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// Keyed by the online order ID passed as p, so every header with that ORDER_ID is updated.
        /// Returns whether any row matched.
        /// </summary>
        public bool UpdateOrderOnlineState(long p,AliOrderState aliOrderState)
        {
            try
            {
                string sql = string.Format("update ALI_ORDER_INFO set ORDER_ONLINE_STATUS={0} where ORDER_ID={1}", (int)aliOrderState, p);
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, new SQLiteParameter[] { }) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The flag is written as 1 or 0 into ISSUBMIT for the given PackageID.
        /// </summary>
        public bool UpdatePackageIsSubmit(OrderPacketInfo pkinfo,bool isSubmit)
        {
            try
            {
                string sql = string.Format("update ALI_ORDER_PACKET set ISSUBMIT={0} where PACKAGEID={1}", isSubmit ? 1 : 0,pkinfo.PackageID);
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, new SQLiteParameter[] { }) > 0;
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// A null SubmitSuccessOrders value is stored as an empty string.
        /// </summary>
        public bool UpdateSubmitSuccessOrders(OrderPacketInfo pkinfo)
        {
            try
            {
                string sql = string.Format("update ALI_ORDER_PACKET set SUBMIT_SUCCESS_ORDERS=@SUBMIT_SUCCESS_ORDERS where PACKAGEID={0}", pkinfo.PackageID);
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, new SQLiteParameter[] { new SQLiteParameter("@SUBMIT_SUCCESS_ORDERS", DbType.String) { Value = pkinfo.SubmitSuccessOrders ?? string.Empty } }) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the contact fields under the per-shop lock and in a transaction, storing nulls as
        /// empty strings.
        /// </summary>
        public void UpdateContact(AliOrder Value, string ContactName, string DetailAddress, string DetailAddress1, string City, string Province, string County, string Mobile, string PhoneCountry, string PhoneArea, string PhoneNumber, string Fax, string ZIP)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    string sql = "update ALI_ORDER_INFO set CONTACTNAME=@CONTACTNAME,DETAILADDRESS=@DETAILADDRESS,DETAILADDRESS1=@DETAILADDRESS1,CITY=@CITY,PROVINCE=@PROVINCE,COUNTY=@COUNTY,MOBILE=@MOBILE,PHONE_COUNTRY=@PHONE_COUNTRY,PHONE_AREA=@PHONE_AREA,PHONE_NUMBER=@PHONE_NUMBER,FAX=@FAX,ZIP=@ZIP where ID = @ID;";
                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@CONTACTNAME", DbType.String,500){ Value = ContactName ?? string.Empty},
                        new SQLiteParameter("@DETAILADDRESS", DbType.String,500){ Value = DetailAddress ?? string.Empty},
                        new SQLiteParameter("@DETAILADDRESS1", DbType.String,500){ Value = DetailAddress1 ?? string.Empty},
                        new SQLiteParameter("@CITY", DbType.String,100){ Value = City ?? string.Empty},
                        new SQLiteParameter("@PROVINCE", DbType.String,100){ Value = Province ?? string.Empty},
                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = County ?? string.Empty},
                        new SQLiteParameter("@MOBILE", DbType.String,500){ Value = Mobile ?? string.Empty},
                        new SQLiteParameter("@PHONE_COUNTRY", DbType.String,100){ Value = PhoneCountry ?? string.Empty},
                        new SQLiteParameter("@PHONE_AREA", DbType.String,100){ Value = PhoneArea ?? string.Empty},
                        new SQLiteParameter("@PHONE_NUMBER", DbType.String,100){ Value = PhoneNumber ?? string.Empty},
                        new SQLiteParameter("@FAX", DbType.String,500){ Value = Fax ?? string.Empty},
                        new SQLiteParameter("@ZIP", DbType.String,100){ Value = ZIP ?? string.Empty},
                        new SQLiteParameter("@ID", DbType.Int64,8){ Value = Value.ID}
                    };
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, parameters);

                    // The object receives the raw arguments, nulls included. County goes to
                    // Country, matching the COUNTY column.
                    Value.ContactName = ContactName;
                    Value.DetailAddress = DetailAddress;
                    Value.DetailAddress1 = DetailAddress1;
                    Value.City = City;
                    Value.Province = Province;
                    Value.Country = County;
                    Value.Mobile = Mobile;
                    Value.PhoneCountry = PhoneCountry;
                    Value.PhoneArea = PhoneArea;
                    Value.PhoneNumber = PhoneNumber;
                    Value.Fax = Fax;
                    Value.ZIP = ZIP;

                    trans.Commit();
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// The in-memory count changes only when the UPDATE matched a row.
        /// </summary>
        public bool SetOutOfStockNum(PacketOrderProduct pop, int Num)
        {
            try
            {
                string sql = string.Format("update ALI_PACKET_PRODUCT set OUTOFSTOCK_NUM ={0}  where ID={1}", Num, pop.ID);
                if (SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, sql, new SQLiteParameter[] { }) > 0)
                {
                    pop.OutOfStockNum = Num;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Moves an order from DBS[1] to DBS[2]: ShiftDelete removes it from the live store, then
        /// ProcessFileOrder writes it into DBS[2]. Children of a merged order are moved the same
        /// way, and each step commits separately.
        /// </summary>
        public bool FileOrder(AliOrder order)
        {
            try
            {
                if (ShiftDelete(order))
                {
                   
                    // ProcessFileOrder runs only after the live deletion has succeeded.
                    ProcessFileOrder(order, CurrentShop.DBS[2].DBConnString);
                    if (order.MergeFlag)
                    {
                        foreach (var item in order.ChildOrders)
                        {
                            if (ShiftDelete(item))
                            {
                                ProcessFileOrder(item , CurrentShop.DBS[2].DBConnString);
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deleting is done by filing, so the order's data remains in DBS[2].
        /// </summary>
        public bool Delete(AliOrder order)
        {
            return FileOrder(order);
        }

        /// <summary>
        /// Returns the online order IDs stored in DBS[2], skipping rows whose ORDER_ID is empty.
        /// </summary>
        public IList<long> GetAllFileOrderIds()
        {
            string sql = "select ORDER_ID from ALI_ORDER_INFO  ";
            IList<long> myList = new List<long>();
            using (DataSet MainDataSet = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[2].DBConnString, CommandType.Text, sql))
            {
                DataTable dt = MainDataSet.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if(!string.IsNullOrEmpty(dr["ORDER_ID"].ToString()))
                        myList.Add(long.Parse(dr["ORDER_ID"].ToString()));
                    }
                }
            }
            return myList;
        }

        /// <summary>
        /// Reads DBS[2] with the same date-range logic as live orders, then flags each result with
        /// IsFile.
        /// </summary>
        public IEnumerable<AliOrder> GetFileOrders(DateTime fromDate, DateTime toDate)
        {
            var orders = GetOrder(fromDate, toDate, CurrentShop.DBS[2].DBConnString).ToList();
            foreach (var item in orders)
            {
                item.IsFile = true;
            }
            return orders;
        }

        /// <summary>
        /// Writes an order into the store named by connectionStr under the per-shop lock, keeping
        /// its local ID through REPLACE. FileOrder uses it toward DBS[2] and CancelFile toward
        /// DBS[1]. COUNTY_CODE and LOCAL_REMARK are not among its columns.
        /// </summary>
        public bool ProcessFileOrder(AliOrder order, string connectionStr)
        {
            AutoResetEvent dblock = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            dblock.WaitOne();
            using (SQLiteConnection conn = new SQLiteConnection(connectionStr))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    StringBuilder strSql1 = new StringBuilder();
                    strSql1.Append("REPLACE into ALI_ORDER_INFO(");
                    strSql1.Append("ID,MERGEFLAG,OWNID,LOCALSTATE,EXCEPTIONINFO,ORDER_ID,PRODUCT_AMOUNT,SHIPPING_COST,ADJUST_PRICE,DISCOUNT,ORDERAMOUNT,ESCROW_FEE,PAID_TO_YOU,RECEIVED_MONEY,PAYMENT_METHOD,IBAN,ORDER_DATE_BEGIN,PAYTIME,REFUNDDATE,EXPIREDDATE,REFUND_AMOUNT,REFUND_REMARK,ORDER_ONLINE_STATUS,SELLEROPERATORLOGINID,LOANSTATUS,LOANTIME,LOANAMOUNT,DETAILADDRESS,DETAILADDRESS1,CITY,PROVINCE,COUNTY,ZIP,CONTACTNAME,MOBILE,FAX,INITORDERAMOUNT,FROZENSTATUS,FUNDSTATUS,SENDGOODSTIME,BUYER_LOGINID,PHONE_COUNTRY,PHONE_AREA,PHONE_NUMBER,IS_DELETE");
                    strSql1.Append(") values (");
                    strSql1.Append("@ID,@MERGEFLAG,@OWNID,@LOCALSTATE,@EXCEPTIONINFO,@ORDER_ID,@PRODUCT_AMOUNT,@SHIPPING_COST,@ADJUST_PRICE,@DISCOUNT,@ORDERAMOUNT,@ESCROW_FEE,@PAID_TO_YOU,@RECEIVED_MONEY,@PAYMENT_METHOD,@IBAN,@ORDER_DATE_BEGIN,@PAYTIME,@REFUNDDATE,@EXPIREDDATE,@REFUND_AMOUNT,@REFUND_REMARK,@ORDER_ONLINE_STATUS,@SELLEROPERATORLOGINID,@LOANSTATUS,@LOANTIME,@LOANAMOUNT,@DETAILADDRESS,@DETAILADDRESS1,@CITY,@PROVINCE,@COUNTY,@ZIP,@CONTACTNAME,@MOBILE,@FAX,@INITORDERAMOUNT,@FROZENSTATUS,@FUNDSTATUS,@SENDGOODSTIME,@BUYER_LOGINID,@PHONE_COUNTRY,@PHONE_AREA,@PHONE_NUMBER,@IS_DELETE");
                    strSql1.Append("); ");

                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@ID", DbType.Int32,8){ Value = order.ID},
                        new SQLiteParameter("@MERGEFLAG", DbType.Boolean,1){ Value = order.MergeFlag},
                        new SQLiteParameter("@OWNID", DbType.Int32,8){ Value = order.OwnID},
				        new SQLiteParameter("@LOCALSTATE", DbType.Int32,8){ Value = (int)order.LocalState},
                        new SQLiteParameter("@EXCEPTIONINFO", DbType.String,500){ Value = order.ExceptionInfo},
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = order.OrderID },

                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = order.Country},
                        
                        new SQLiteParameter("@PRODUCT_AMOUNT", DbType.Decimal,8){ Value = order.ProductAmount},
                        new SQLiteParameter("@SHIPPING_COST", DbType.Decimal,8){ Value = order.ShippingCost},
                        new SQLiteParameter("@ADJUST_PRICE", DbType.Decimal,8){ Value = order.AdjustPrice},
                        new SQLiteParameter("@DISCOUNT", DbType.Decimal,8){ Value = order.Discount},
                        new SQLiteParameter("@ORDERAMOUNT", DbType.Decimal,8){ Value = order.OrderAmount},
                        new SQLiteParameter("@ESCROW_FEE", DbType.Decimal,8){ Value = order.EscrowFee},
                        new SQLiteParameter("@PAID_TO_YOU", DbType.Decimal,8){ Value = order.PayToYou},
                        new SQLiteParameter("@RECEIVED_MONEY", DbType.Decimal,8){ Value = order.PayAmount},
                        new SQLiteParameter("@PAYMENT_METHOD", DbType.String,100){ Value = order.PaymentMethod},
                        new SQLiteParameter("@IBAN", DbType.String,100){ Value = order.IBAN},
                        new SQLiteParameter("@ORDER_DATE_BEGIN", DbType.DateTime){ Value = order.OrderBeginDate},
                        new SQLiteParameter("@PAYTIME", DbType.DateTime){ Value = order.OrderPayTime},
                        new SQLiteParameter("@REFUNDDATE", DbType.DateTime){ Value = order.RefundDate},
                        new SQLiteParameter("@EXPIREDDATE", DbType.DateTime){ Value = order.ExpiredDate},
                        new SQLiteParameter("@REFUND_AMOUNT", DbType.Decimal,8){ Value = order.RefundAmount},
                        new SQLiteParameter("@REFUND_REMARK", DbType.String,100){ Value = order.RefundRemark},
                        new SQLiteParameter("@ORDER_ONLINE_STATUS",DbType.Int32,8){ Value = (int)order.OrderState},
                        new SQLiteParameter("@SELLEROPERATORLOGINID", DbType.String){ Value = order.SellerOperatorLoginId},
                        new SQLiteParameter("@LOANSTATUS",DbType.Int32,8){ Value = (int)order.LoanStatus},
                        new SQLiteParameter("@LOANTIME",DbType.DateTime){ Value = order.LoanTime},
                        new SQLiteParameter("@LOANAMOUNT",DbType.Decimal,8){ Value = order.LoanAmount},
                        new SQLiteParameter("@DETAILADDRESS", DbType.String,500){ Value = order.DetailAddress},
                        new SQLiteParameter("@DETAILADDRESS1", DbType.String,500){ Value = order.DetailAddress1},
                        new SQLiteParameter("@CITY", DbType.String,100){ Value = order.City},
                        new SQLiteParameter("@PROVINCE", DbType.String,100){ Value = order.Province},
                        new SQLiteParameter("@COUNTY", DbType.String,100){ Value = order.Country},
                        new SQLiteParameter("@ZIP", DbType.String,100){ Value = order.ZIP},
                        new SQLiteParameter("@CONTACTNAME", DbType.String,500){ Value = order.ContactName},
                        new SQLiteParameter("@MOBILE", DbType.String,500){ Value = order.Mobile},
                        new SQLiteParameter("@FAX", DbType.String,500){ Value = order.Fax},
                        new SQLiteParameter("@INITORDERAMOUNT", DbType.Decimal,8){ Value = order.InitOrderAmount},
                        new SQLiteParameter("@FROZENSTATUS",DbType.String,500){ Value = order.FrozenStatus},
                        new SQLiteParameter("@FUNDSTATUS",DbType.Int32,8){ Value = (int)order.FundStatus},
                        new SQLiteParameter("@SENDGOODSTIME", DbType.DateTime){ Value = order.SendGoodsTime},
                        new SQLiteParameter("@BUYER_LOGINID", DbType.String,100){ Value = order.BuyerInfo==null?string.Empty: order.BuyerInfo.LoginId},
                        new SQLiteParameter("@PHONE_COUNTRY", DbType.String,100){ Value =order.PhoneCountry},
                        new SQLiteParameter("@PHONE_AREA", DbType.String,100){ Value =order.PhoneArea},
                        new SQLiteParameter("@PHONE_NUMBER", DbType.String,100){ Value =order.PhoneNumber},
                        new SQLiteParameter("@IS_DELETE", DbType.Boolean){ Value =order.IsDelete}
                    };
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, strSql1.ToString(), parameters);
                    

                    // Only an order without an OwnID gets packet rows in the target store.
                    if(order.OwnID==null)
                    {
                        EnsurePacketInfoForFile(order, conn);
                    }

                    AddOrderMsg(order.MsgList, conn);
                    EnsurePersonInfo(order.BuyerInfo, conn);

                    // Existing product rows for the online order are removed first, so writing the
                    // same order again does not duplicate them.
                    DeleteOrderProduct(order.OrderID, conn);

                    // Merged parents write no product rows, since their product list is their
                    // children's products and the children are written separately.
                    if (order.OrderProducts != null && !order.MergeFlag)
                    {
                        foreach (var item in order.OrderProducts)
                        {
                            item.OrderID = order.OrderID.Value;
                        }
                        AddOrderProduct(order.OrderProducts, conn);
                    }

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                    dblock.Set();
                }
            }
        }

        /// <summary>
        /// Reverse of FileOrder: deletes the order from DBS[2], then writes it into DBS[1] through
        /// ProcessFileOrder, repeating for each child of a merged order.
        /// </summary>
        public bool CancelFile(AliOrder fOrder)
        {
            try
            {
                if (ShiftDelete(fOrder, CurrentShop.DBS[2].DBConnString))
                {
                    // When JudgeProduct returns true the method returns at once, which skips
                    // ProcessFileOrder for this order and for any remaining children.
                    if (JudgeProduct(fOrder)) return true;

                    ProcessFileOrder(fOrder, CurrentShop.DBS[1].DBConnString);
                    if (fOrder.MergeFlag)
                    {
                        foreach (var item in fOrder.ChildOrders)
                        {
                            if(ShiftDelete(item, CurrentShop.DBS[2].DBConnString))
                            {
                                if (JudgeProduct(item)) return true;

                                ProcessFileOrder(item, CurrentShop.DBS[1].DBConnString);
                            }
                        }
                    }

                 
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// For a non-merged order: returns false if its online ID already exists in DBS[1];
        /// otherwise, if its local ID exists there, the result of AddOrder is returned. For a
        /// merged order whose local ID exists there, it calls AddOrder and returns true. All other
        /// cases return false.
        /// </summary>
        private bool JudgeProduct(AliOrder fOrder)
        {
            // Convert.ToInt64 turns a null OrderID into 0 for the existence check.
            if (!fOrder.MergeFlag)
            {
                if (ExistOrderByOrderID(Convert.ToInt64(fOrder.OrderID), CurrentShop.DBS[1].DBConnString))
                    return false;
                if (ExistOrderByID(fOrder.ID, CurrentShop.DBS[1].DBConnString))
                {
                   return AddOrder(fOrder, CurrentShop.DBS[1].DBConnString);
                }
            }
            else
            {
                if (ExistOrderByID(fOrder.ID, CurrentShop.DBS[1].DBConnString))
                {
                        AddOrder(fOrder);
                        foreach (var childeOrder in fOrder.ChildOrders)
                        {
                            childeOrder.OwnOrder = childeOrder;
                        }
                            return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing for a null order. A packet list without a null reference writes the packets
        /// and then the products of every packet.
        /// </summary>
        private void EnsurePacketInfoForFile(AliOrder order, SQLiteConnection connection)
        {
            if (order == null)
                return;
            if (order.OrderPacketInfoList != null)
            {
                var packetInfo = order.OrderPacketInfoList.FirstOrDefault();
                // Only the first packet decides the mode. A non-zero PackageID rewrites all
                // packets under their existing IDs; zero inserts all of them as new rows with new
                // codes.
                if (packetInfo.PackageID != 0)
                {
                    UpdatePacketInfo(order, connection);
                }
                else
                {
                   AddPacketInfo(order, connection);
                }
                foreach (var packetInfo1 in order.OrderPacketInfoList)
                {
                    if (packetInfo1 != null)
                    {
                        foreach (var packetOrderPro in packetInfo1.PacketOrderProductList)
                        {
                            AddPacketOrderProduct(packetOrderPro, connection);
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Adds one product to an order in one transaction: it inserts the product row, creates the
        /// destination packet row if it has no ID yet, then inserts the packet line.
        /// </summary>
        public bool AddOrderProduct(AliOrder addedOrder, OrderPacketInfo destpkinfo, AliOrderProduct oproduct)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    AddOrderProduct(oproduct, conn);
                    // A PackageID of 0 marks a packet without a row. It is inserted before its
                    // line, because the line's PACKET_ID comes from that packet's ID.
                    if(destpkinfo.PackageID==0)
                    {
                        AddOrderPacket(destpkinfo, conn, addedOrder.OrderPacketInfoList.ToArray());
                    }
                   
                    // The packet line is found by reference equality with this product object, so
                    // the caller must have added a line pointing at this same instance.
                    var pop = destpkinfo.PacketOrderProductList.FirstOrDefault(s => s.Product == oproduct);
                    AddPacketOrderProduct(pop, conn);
                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one product row and writes its rowid back into the product's ID.
        /// </summary>
        private void AddOrderProduct(AliOrderProduct oproduct, SQLiteConnection connection)
        {
            StringBuilder strSql1 = new StringBuilder();
            strSql1.Append("insert into ALI_ORDER_PRODUCT(");
            strSql1.Append("ORDER_ID,REMARK,LOGISTICS_NAME,LOT_NUM,TOTAL_AMOUNT,PRODUCT_SNAPURL,SKU,DELIVERYTIME,PRODUCT_ID,PRODUCT_IMAGE_PATH,PRODUCT_NAME,FREIGHTCOMMITDAY,STORECODE,UNITPRICE,QUANTITY,PRODUCT_UNIT,PRODUCT_IMAGE_URL");
            strSql1.Append(") values (");
            strSql1.Append("@ORDER_ID,@REMARK,@LOGISTICS_NAME,@LOT_NUM,@TOTAL_AMOUNT,@PRODUCT_SNAPURL,@SKU,@DELIVERYTIME,@PRODUCT_ID,@PRODUCT_IMAGE_PATH,@PRODUCT_NAME,@FREIGHTCOMMITDAY,@STORECODE,@UNITPRICE,@QUANTITY,@PRODUCT_UNIT,@PRODUCT_IMAGE_URL");
            strSql1.Append("); ");
            strSql1.Append("select last_insert_rowid() from ALI_ORDER_PRODUCT;");
            // TOTAL_AMOUNT and UNITPRICE come from decimal properties, while the read side wraps
            // the same columns into PriceFormat. PRODUCT_ID is bound as Int32.
            SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = oproduct.OrderID},
                        new SQLiteParameter("@REMARK", DbType.String,500){ Value = oproduct.Remark},
                        new SQLiteParameter("@LOGISTICS_NAME", DbType.String,100){ Value = oproduct.Logistics==null?string.Empty:oproduct.Logistics.Display_Name},
                        new SQLiteParameter("@LOT_NUM", DbType.Int32,8){ Value = oproduct.LotNum },
                        new SQLiteParameter("@TOTAL_AMOUNT", DbType.Decimal,8){ Value = oproduct.TotalAmount},
                        new SQLiteParameter("@PRODUCT_SNAPURL", DbType.String,500){ Value = oproduct.ProductSnapUrl},
                        new SQLiteParameter("@SKU", DbType.String,1000){ Value = oproduct.SKU},
                        new SQLiteParameter("@DELIVERYTIME", DbType.String,100){ Value = oproduct.DeliveryTime},
                        new SQLiteParameter("@PRODUCT_ID", DbType.Int32,8){ Value = oproduct.ProductID},
						new SQLiteParameter("@PRODUCT_IMAGE_PATH", DbType.String,500){ Value = oproduct.ProductRelativeImagePath},
						new SQLiteParameter("@PRODUCT_NAME", DbType.String,1000){ Value = oproduct.ProductName},
						new SQLiteParameter("@FREIGHTCOMMITDAY", DbType.Int32,8){ Value = oproduct.FreightCommitDay},
						new SQLiteParameter("@STORECODE", DbType.String,1000){ Value = oproduct.StoreCode},
						new SQLiteParameter("@UNITPRICE", DbType.Decimal,8){ Value = oproduct.ProductUnitPrice},
						new SQLiteParameter("@QUANTITY", DbType.Int32,8){ Value = oproduct.Quantity},
						new SQLiteParameter("@PRODUCT_UNIT", DbType.String,30){ Value = oproduct.ProductUnit},
                        new SQLiteParameter("@PRODUCT_IMAGE_URL", DbType.String,500){ Value = oproduct.ProductImageUrl}
					};
            object obj = SqliteHelper.ExecuteScalar(connection, CommandType.Text, strSql1.ToString(), parameters);
            oproduct.ID = Convert.ToInt32(obj);
        }

        /// <summary>
        /// Updates one product row by ID, then, in the same transaction, inserts the added packets
        /// with their lines, applies the removals and rewrites the changed lines.
        /// </summary>
        public bool UpdateOrderProduct(AliOrder order, AliOrderProduct orderProduct, IList<OrderPacketInfo> addedPackets, Dictionary<OrderPacketInfo, PacketOrderProduct> removePackets, Dictionary<OrderPacketInfo, PacketOrderProduct> updatePackets)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("update ALI_ORDER_PRODUCT set ");
                    strSql.Append(" ORDER_ID = @ORDER_ID , ");
                    strSql.Append(" REMARK = @REMARK , ");
                    strSql.Append(" LOGISTICS_NAME = @LOGISTICS_NAME , ");
                    strSql.Append(" LOT_NUM = @LOT_NUM , ");
                    strSql.Append(" TOTAL_AMOUNT = @TOTAL_AMOUNT , ");
                    strSql.Append(" PRODUCT_SNAPURL = @PRODUCT_SNAPURL , ");
                    strSql.Append(" SKU = @SKU , ");
                    strSql.Append(" DELIVERYTIME = @DELIVERYTIME , ");
                    strSql.Append(" PRODUCT_ID = @PRODUCT_ID , ");
                    strSql.Append(" PRODUCT_IMAGE_PATH = @PRODUCT_IMAGE_PATH , ");
                    strSql.Append(" PRODUCT_NAME = @PRODUCT_NAME , ");
                    strSql.Append(" FREIGHTCOMMITDAY = @FREIGHTCOMMITDAY , ");
                    strSql.Append(" STORECODE = @STORECODE , ");
                    strSql.Append(" UNITPRICE = @UNITPRICE , ");
                    strSql.Append(" QUANTITY = @QUANTITY , ");
                    strSql.Append(" PRODUCT_UNIT = @PRODUCT_UNIT,");
                    strSql.Append(" PRODUCT_IMAGE_URL = @PRODUCT_IMAGE_URL ");
                    strSql.Append(" where ID=@ID ");

                    SQLiteParameter[] parameters = new SQLiteParameter[]{
                        new SQLiteParameter("@ID", DbType.Int32,8){ Value = orderProduct.ID},
                        new SQLiteParameter("@ORDER_ID", DbType.Int64,8){ Value = orderProduct.OrderID},
                        new SQLiteParameter("@REMARK", DbType.String,500){ Value = orderProduct.Remark},
                        new SQLiteParameter("@LOGISTICS_NAME", DbType.String,100){ Value = orderProduct.Logistics==null?string.Empty:orderProduct.Logistics.Display_Name},
                        new SQLiteParameter("@LOT_NUM", DbType.Int32,8){ Value = orderProduct.LotNum },
                        new SQLiteParameter("@TOTAL_AMOUNT", DbType.Decimal,8){ Value = orderProduct.TotalAmount},
                        new SQLiteParameter("@PRODUCT_SNAPURL", DbType.String,500){ Value = orderProduct.ProductSnapUrl},
                        new SQLiteParameter("@SKU", DbType.String,1000){ Value = orderProduct.SKU},
                        new SQLiteParameter("@DELIVERYTIME", DbType.String,100){ Value = orderProduct.DeliveryTime},
                        new SQLiteParameter("@PRODUCT_ID", DbType.Int32,8){ Value = orderProduct.ProductID},
						new SQLiteParameter("@PRODUCT_IMAGE_PATH", DbType.String,500){ Value = orderProduct.ProductRelativeImagePath},
						new SQLiteParameter("@PRODUCT_NAME", DbType.String,1000){ Value = orderProduct.ProductName},
						new SQLiteParameter("@FREIGHTCOMMITDAY", DbType.Int32,8){ Value = orderProduct.FreightCommitDay},
						new SQLiteParameter("@STORECODE", DbType.String,1000){ Value = orderProduct.StoreCode},
						new SQLiteParameter("@UNITPRICE", DbType.Decimal,8){ Value = orderProduct.ProductUnitPrice},
						new SQLiteParameter("@QUANTITY", DbType.Int32,8){ Value = orderProduct.Quantity},
						new SQLiteParameter("@PRODUCT_UNIT", DbType.String,30){ Value = orderProduct.ProductUnit},
                        new SQLiteParameter("@PRODUCT_IMAGE_URL", DbType.String,500){ Value = orderProduct.ProductImageUrl}
					};
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, strSql.ToString(), parameters);

                    // Each added packet gets a code chosen against the order's current packets and
                    // is inserted before its lines, which need its new PackageID.
                    foreach (var p in addedPackets)
                    {
                        AddOrderPacket(p, conn,order.OrderPacketInfoList.ToArray());
                        foreach (var pop in p.PacketOrderProductList)
                        {
                            AddPacketOrderProduct(pop, conn);
                        }
                    }

                    foreach (KeyValuePair<OrderPacketInfo, PacketOrderProduct> kv in removePackets)
                    {
                        // A null value removes the whole packet: all lines listed on it, then the
                        // packet row. A non-null value deletes only that one line.
                        if (kv.Value == null)
                        {
                            var sql = string.Format("delete from ALI_PACKET_PRODUCT where  ID in ({0});", string.Join(",", kv.Key.PacketOrderProductList.Select(s=>s.ID)));
                            var sqlp = string.Format("delete from ALI_ORDER_PACKET where PACKAGEID={0};", kv.Key.PackageID);
                            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, new SQLiteParameter[] { });
                            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlp, new SQLiteParameter[] { });
                        }
                        else
                        {
                            var sql = string.Format("delete from ALI_PACKET_PRODUCT where  ID ={0};", string.Join(",", new object[] { kv.Value.ID }));
                            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, new SQLiteParameter[] { });
                        }
                    }

                    // Each changed line is rewritten by ID, including its packet, quantity and
                    // out-of-stock count.
                    foreach (KeyValuePair<OrderPacketInfo, PacketOrderProduct> kv in updatePackets)
                    {
                        UpdatePacketOrderProduct(kv.Value, conn);
                    }

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes a product row, then deletes the packets that were emptied together with their
        /// lines, and prunes the lines of the remaining packets, all in one transaction.
        /// </summary>
        public bool RemoveProduct(AliOrder destOrder, AliOrderProduct orderProduct, IList<OrderPacketInfo> removedPackets, IList<OrderPacketInfo> updatePackets)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[1].DBConnString))
            {
                conn.Open();
                var trans = conn.BeginTransaction();
                try
                {

                    var sql = string.Format("delete from ALI_ORDER_PRODUCT where ID={0};",orderProduct.ID);
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, new SQLiteParameter[] { });

                    if (removedPackets != null && removedPackets.Count > 0)
                    {
                        var sqlDeletePopX = "";
                        var sqlDeletePX = "";
                        foreach (var p in removedPackets)
                        {
                            // The deletes are concatenated into two batches, lines first and then
                            // packet rows, and each batch runs as one call.
                            sqlDeletePopX += string.Format("delete from ALI_PACKET_PRODUCT where  ID in ({0});", string.Join(",", p.PacketOrderProductList.Select(s => s.ID)));
                            sqlDeletePX += string.Format("delete from ALI_ORDER_PACKET where PACKAGEID={0};", p.PackageID);
                        }
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDeletePopX, new SQLiteParameter[] { });
                        

                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sqlDeletePX, new SQLiteParameter[] { });
                    }
                    if (updatePackets != null&&updatePackets.Count > 0)
                    {
                        foreach (var p in updatePackets)
                        {
                            var sqlDeletePop = string.Join(",", p.PacketOrderProductList.Select(s => s.ID));                 
                            if (!string.IsNullOrEmpty(sqlDeletePop))
                            {
                                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, string.Format("delete from ALI_PACKET_PRODUCT where  ID not in ({0}) and packet_id ={1}", sqlDeletePop, p.PackageID), new SQLiteParameter[] { });
                            }
                        }
                    }

                    trans.Commit();
                    return true;
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reloads one order in place by local ID: the header through GetEntity into the same
        /// object, the products (the children's products for a merged order), packets and lines,
        /// the buyer record and, for non-merged orders, the messages.
        /// </summary>
        public void SetOrderInfo(AliOrder aliOrder)
        {
            string connectionStr = CurrentShop.DBS[1].DBConnString;
            string queryOrderSql = string.Format(" where ID={0}", aliOrder.ID);
            string selectSQL = SelectSQL + queryOrderSql;
            using (DataSet MainDataSet = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, selectSQL))
            {
                DataTable dt = MainDataSet.Tables[0];
                // Rows[0] assumes the ID exists; an unknown ID throws IndexOutOfRangeException.
                if (dt != null)
                {
                    aliOrder = GetEntity(dt.Rows[0], aliOrder);
                }

                #region 计算订单金额

                List<AliOrderProduct> productList = new List<AliOrderProduct>();
                 // A merged order rebuilds ChildOrders from DBS[1] through the owner-based
                 // GetOrder, and its product list becomes their products concatenated.
                 if (aliOrder.MergeFlag)
                {
                    aliOrder.ChildOrders =  GetOrder(Convert.ToInt64(aliOrder.ID), connectionStr).ToArray();
                    foreach (var childOdr in aliOrder.ChildOrders)
                    {
                        productList.AddRange(childOdr.OrderProducts);
                    }
                    aliOrder.OrderProducts = productList.ToArray();
                  
                }
                else
                {
                    // A non-merged order reloads its products by online order ID.
                    string sql = string.Format("select * from ali_order_product where order_id={0}", aliOrder.OrderID);
                    using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql))
                    {
                        DataTable productDt = ds.Tables[0];
                        foreach (DataRow row in productDt.Rows)
                        {
                            productList.Add(GetEntityProduct(row));
                        }
                        aliOrder.OrderProducts = productList.ToArray();
                    }

                }
                #endregion

                #region 物流
                 var allLogistices = new DALLogistics
                 {
                     CurrentShop = CurrentShop
                 }.GetAllLogistics().ToList();
                // The list is cleared first, because SetOrderPacketInfoList appends.
                aliOrder.OrderPacketInfoList.Clear();
                string sql2 = string.Format("select * from ali_order_packet where order_autoID={0}", aliOrder.ID);
                using (DataSet Ds1 = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql2))
                {
                    DataTable dt1 = Ds1.Tables[0];
                    // The filter (1=1) is always true, which turns every row of the table into a
                    // DataRow array.
                    SetOrderPacketInfoList(aliOrder, dt1.Select("(1=1)"), allLogistices);

                    #region 装配包裹商品

                    IList<long> packetIds = new List<long>();
                    foreach (var aPacket in aliOrder.OrderPacketInfoList)
                    {
                        if (aPacket != null && !packetIds.Contains(aPacket.PackageID))
                            packetIds.Add(aPacket.PackageID);
                    }

                    // Lines are matched against the products loaded above, so a merged order
                    // resolves lines recorded against its children.
                    if (packetIds.Count > 0)
                    {
                        string sql = string.Format("select * from ali_packet_product where packet_id in ({0})", string.Join(",", packetIds));
                        using (DataSet ds = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql))
                        {
                            DataTable packetProductDt = ds.Tables[0];

                            foreach (OrderPacketInfo itemx in aliOrder.OrderPacketInfoList)
                            {
                                DataRow[] rows = packetProductDt.Select("packet_id='" + itemx.PackageID + "'");
                                itemx.PacketOrderProductList = GetPacketOrderProduct(itemx, rows, aliOrder.OrderProducts).ToArray();

                            }
                        }
                    }

                    #endregion
                }
                #endregion

                #region 买家信息
                // The buyer lookup uses a bound parameter; a null login ID is sent as an empty
                // string.
                if (aliOrder.BuyerInfo != null)
                {
                    string sql = " select * from ali_buyer_personinfo where LOGINID=@LOGINID";
                    DataSet personDs = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql, new SQLiteParameter[] { new SQLiteParameter("@LOGINID", DbType.String, 50) { Value = aliOrder.BuyerInfo.LoginId ?? string.Empty } });
                    DataTable personInfoDt = personDs.Tables[0];
                    if (personInfoDt.Rows.Count>0)
                    {
                        aliOrder.BuyerInfo = GetEntityPersonInfo(personInfoDt.Rows[0]);
                    }
                }


                #endregion

                #region 订单留言
                // Messages are loaded only for non-merged orders, with a null buyer table, so
                // senders and receivers stay unresolved.
                if (!aliOrder.MergeFlag)
                {
                    string sql = string.Format(" select * from ALI_ORDER_MSG where TYPE_ID={0} AND MESSAGE_SOURCE=1;", aliOrder.OrderID);
                    using (DataSet msgDs = SqliteHelper.ExecuteDataSet(connectionStr, CommandType.Text, sql))
                    {
                            DataTable orderMsgDt = msgDs.Tables[0];
                            List<AliMessageInfo> myList = new List<AliMessageInfo>();
                            foreach (DataRow row in orderMsgDt.Rows)
                            {
                                myList.Add(GetMsgList(row, null));
                            }
                            aliOrder.MsgList = myList.ToArray();
                       
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Writes the source URL to two stores: ali_product in DBS[0] by product ID, and the order
        /// product row in DBS[1] by its own ID. Each update commits separately, and a null product
        /// returns false without writing.
        /// </summary>
        public bool UpdateProductSoureUrl(AliOrderProduct pop,string sourceUrl)
        {
            if (pop == null)
                return false;
            try
            { 
                #region 更新商品资料上的来源url
                   // Every ali_product row with this product ID gets the new source value.
                   string updateProSql = "update ali_product set source =@source  where  product_id=@product_id";
                   var parameter = new[]
                   {
                       new SQLiteParameter("@source", DbType.String, 500) {Value = sourceUrl},
                       new SQLiteParameter("@product_id", DbType.Int64, 8) {Value = pop.ProductID},
                   };
                   SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, updateProSql, parameter);
                #endregion

                #region 更新订单商品上的来源Url
                   // Only this order product row is updated, not other orders' rows for the same
                   // product.
                   string updateSql = "update ali_order_product set SOURCE_URL=@SOURCE_URL where ID=@ID";
                   var parameter1 = new[]
                   {
                       new SQLiteParameter("@SOURCE_URL", DbType.String, 500) {Value = sourceUrl},
                       new SQLiteParameter("@ID", DbType.Int64, 8) {Value = pop.ID},
                   };
                   SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[1].DBConnString, CommandType.Text, updateSql, parameter1);
                #endregion

                return true;
            }
            catch
            {
                throw;
            }

        }

  
    }
}
