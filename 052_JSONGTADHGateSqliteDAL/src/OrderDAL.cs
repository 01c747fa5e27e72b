/*
 * Maps the shop's SQLite order data to the invoice object graph and back. GetInvoices loads the
 * DHInvoice, DHOrder, DHOrderProduct, DHPackage and DHPackageProduct tables in one batch and nests
 * them in memory: invoice to orders to order products, and invoice to packages to package
 * products, with each package product tied to an order product by its SeqId. Writes run in the
 * reverse order: the invoice row first to get its SeqId, then orders and their products so the
 * products get SeqIds, then packages. Each public method opens its own connection for CurrentShop,
 * and the methods that write several rows do so in one transaction that rolls back on any
 * exception, except CancelMergeMark, whose updates each stand alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using JSON.GTA.DALFactory;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.IDAL;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.DHGate.SqliteDAL
{
    /// <summary>
    /// OrderDAL 数据访问类。
    /// </summary>
    public class OrderDAL : IOrderDAL
    {
        /// <summary>
        /// 当前店铺。
        /// </summary>
        /// <param name="currentShop">当前店铺。</param>
        public OrderDAL(ONLINE_SHOP currentShop) { this.CurrentShop = currentShop; }

        /// <summary>
        /// 当前店铺。
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 获取所有的系统标记。
        /// </summary>
        /// <returns>所有的系统标记数组</returns>
        Mark[] GetMarks()
        {
            // Returns every mark through the factory's mark DAL. GetInvoices fetches them once per
            // load and passes the same array to every row it maps, where Helper.GetMarks matches
            // an invoice's stored mark text against it.
            return Factory.EnsureInstance().CreateMarkDAL().LoadItems();
        }

        /// <summary>
        /// 查询所有订单集。
        /// </summary>
        /// <returns>订单对象集。</returns>
        public DHInvoice[] GetInvoices()
        {
            // Marks are loaded before the order database is opened, so a failure here leaves no
            // order connection open.
            Mark[] marks = GetMarks();

            #region 从库中读取数据

            // Stays null until every row has been mapped; if an exception escapes, nothing is
            // returned.
            DHInvoice[] invoices = null;
            // Helper.CreateOrderCollection gives a connection to the order database of
            // CurrentShop. Every public method opens its own in the same way, so no connection is
            // held between calls.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The finally closes the connection even when mapping a row throws, and the
                    // exception still reaches the caller.
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        // The five selects run as one batch. The table indexes used below (0
                        // invoice, 1 order, 2 order product, 3 package, 4 package product) depend
                        // on the result sets coming back in this statement order.
                        sb.Append("select * from DHInvoice;");
                        sb.Append("select * from DHOrder;");
                        sb.Append("select * from DHOrderProduct;");
                        sb.Append("select * from DHPackage;");
                        sb.Append("select * from DHPackageProduct;");
                        // All child rows are held in memory as DataTables and filtered per parent
                        // with DataTable.Select, so one round trip loads the whole store and no
                        // further queries run while mapping.
                        using (DataSet ds = Helper.GetDataSet(sb.ToString(), cmd, null, CommandType.Text))
                        {
                            using (DataTable dtInvoice = ds.Tables[0])
                            {
                                using (DataTable dtOrder = ds.Tables[1])
                                {
                                    using (DataTable dtOrderProduct = ds.Tables[2])
                                    {
                                        using (DataTable dtPackage = ds.Tables[3])
                                        {
                                            using (DataTable dtPackageProduct = ds.Tables[4])
                                            {

                                                // Each invoice row becomes a full DHInvoice with its
                                                // orders and packages attached. An empty DHInvoice
                                                // table gives an empty array, not null.
                                                IList<DHInvoice> allInvoices = new List<DHInvoice>();
                                                foreach (DataRow row in dtInvoice.Rows)
                                                {
                                                    allInvoices.Add(GetInvoice(row, dtOrder, dtOrderProduct, dtPackage, dtPackageProduct, marks));
                                                }
                                                // ToArray copies the list, so the returned array is
                                                // not tied to the list built here.
                                                invoices = allInvoices.ToArray<DHInvoice>();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception) { throw; }
                    finally { conn.Close(); }
                }
            }
            // Returned after the using blocks have disposed the command, the DataSet and the
            // connection.
            return invoices;

            #endregion
        }

        /// <summary>
        /// 获取数据库中某行的数据。
        /// </summary>
        /// <param name="row"><see cref="DataRow"/></param>
        /// <param name="orderDataTable"><see cref="DataTable"/></param>
        /// <param name="orderProductDataTable"><see cref="DataTable"/></param>
        /// <param name="packageDataTable"><see cref="DataTable"/></param>
        /// <param name="packageProductDataTable"><see cref="DataTable"/></param>
        /// <param name="AllMarks">本系统所有标记</param>
        /// <returns><see cref="DHInvoice"/></returns>
        DHInvoice GetInvoice(DataRow row,
            DataTable orderDataTable, DataTable orderProductDataTable, DataTable packageDataTable, DataTable packageProductDataTable,
            Mark[] AllMarks)
        {
            // Fills a new DHInvoice from one DHInvoice row, then attaches children from the other
            // tables. A text column holding NULL yields an empty string, because DBNull.ToString()
            // returns "", so such receiver fields come back as "" rather than null.
            DHInvoice invoice = new DHInvoice();
            // SeqId is the key that DHOrder.InvoiceSeqId and DHPackage.InvoiceSeqId point at, and
            // it drives the child lookups below.
            if (row["SeqId"].ToString() != null) invoice.SeqId = Convert.ToInt32(row["SeqId"]);
            // LocalStatus is stored as a byte (InsertInvoice writes (byte)invoice.LocalStatus) and
            // parsed back through its text form into the enum; a NULL or non-numeric value makes
            // byte.Parse throw and aborts the whole GetInvoices call.
            if (row["LocalStatus"].ToString() != null) invoice.LocalStatus = (DHOrderLocalStatus)byte.Parse(row["LocalStatus"].ToString());
            // The receiver fields are copied into invoice.Receiver, which DHInvoice must provide
            // before this point.
            if (row["FirstName"].ToString() != null) invoice.Receiver.FirstName = row["FirstName"].ToString();
            if (row["LastName"].ToString() != null) invoice.Receiver.LastName = row["LastName"].ToString();
            if (row["Email"].ToString() != null) invoice.Receiver.Email = row["Email"].ToString();
            if (row["AddressLine1"].ToString() != null) invoice.Receiver.AddressLine1 = row["AddressLine1"].ToString();
            if (row["AddressLine2"].ToString() != null) invoice.Receiver.AddressLine2 = row["AddressLine2"].ToString();
            if (row["City"].ToString() != null) invoice.Receiver.City = row["City"].ToString();
            if (row["State"].ToString() != null) invoice.Receiver.State = row["State"].ToString();
            if (row["Country"].ToString() != null) invoice.Receiver.Country = row["Country"].ToString();
            if (row["Tel"].ToString() != null) invoice.Receiver.Tel = row["Tel"].ToString();
            if (row["PostalCode"].ToString() != null) invoice.Receiver.PostalCode = row["PostalCode"].ToString();
            // Remark is written only by SetRemark; InsertInvoice leaves the column out, so a new
            // invoice reads back "" here.
            invoice.Remark = row["Remark"].ToString();
            // UpdateTime is written as DateTime.Ticks by InsertInvoice, UpdateInvoiceTime and the
            // Set methods, and is read back through Helper.ToTicks and Convert.ToDateTime.
            if (row["UpdateTime"].ToString() != null) invoice.UpdateTime = Convert.ToDateTime(Helper.ToTicks(row["UpdateTime"].ToInt64()));

            // Marks are parsed only when the column has text and the mark list is present;
            // otherwise invoice.Marks keeps whatever DHInvoice sets by itself. The stored text is
            // what Helper.marksJion produces in InsertInvoice and SetMarks.
            if (row["Marks"].ToString() != null && row["Marks"].ToString() != string.Empty
                && AllMarks != null)
            {
                // Helper.GetMarks matches the stored text against AllMarks to build the
                // collection.
                invoice.Marks = new MarkCollection(Helper.GetMarks(row["Marks"].ToString(), AllMarks));
            }

            // A SeqId of 0 skips child loading, leaving the order and package collections as
            // DHInvoice creates them.
            if (invoice.SeqId != 0)
            {
                // Orders must be loaded before packages: selectPackage passes
                // invoice.ContainOrders down so each package product can find its order product by
                // SeqId.
                selectOrder(orderDataTable, orderProductDataTable, invoice);
                selectPackage(packageDataTable, packageProductDataTable, invoice);
            }

            return invoice;
        }

        /// <summary>
        /// 查询所有包含订单明细。
        /// </summary>
        /// <param name="orderDataTable">订单数据表。</param>
        /// <param name="orderProductDataTable">订单明细数据表。</param>
        /// <param name="invoice">所属合单。</param>
        void selectOrder(DataTable orderDataTable, DataTable orderProductDataTable, DHInvoice invoice)
        {
            IList<DHOrder> orders = new List<DHOrder>();
            // Filters the in-memory DHOrder table by the invoice key and sorts by OrderId
            // ascending; for SeqId 7 the filter text is "InvoiceSeqId=7". No match gives an empty
            // collection.
            DataRow[] orderRows = orderDataTable.Select(string.Concat("InvoiceSeqId=", invoice.SeqId), "OrderId");
            foreach (DataRow orderRow in orderRows)
            {
                // Each order brings its own products, filtered from the same order product table.
                orders.Add(GetOrder(orderRow, orderProductDataTable));
            }

            // The orders are exposed through a ReadOnlyCollection, so callers can't add or remove
            // orders through the invoice.
            invoice.ContainOrders = new ReadOnlyCollection<DHOrder>(orders);
        }

        /// <summary>
        /// 得到指定行的订单。
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="dtOrderProduct">包含一个合单明细的DataTable。</param>
        /// <returns>新Order对象。</returns>
        DHOrder GetOrder(DataRow row, DataTable dtOrderProduct)
        {
            // OrderId and OrderKey go through the DHOrder constructor; OrderId is also the key
            // that DHOrderProduct rows use.
            DHOrder order = new DHOrder(Convert.ToInt64(row["OrderId"]), row["OrderKey"].ToString());
            // Status has no guard, so a NULL Status gives "" and int.Parse throws, aborting the
            // whole load.
            order.Status = (DHOrderStatus)int.Parse(row["Status"].ToString());
            // Date columns are Int64 values written by Helper.ToTicks in ReplaceOrder and
            // converted back by Helper.ToTicks here.
            if (row["StartedDate"].ToString() != null) order.StartedDate = Helper.ToTicks(row["StartedDate"].ToInt64());
            if (row["PayDate"].ToString() != null) order.PayDate = Helper.ToTicks(row["PayDate"].ToInt64());
            if (row["ProcessingTime"].ToString() != null) order.ProcessingTime = Helper.ToTicks(row["ProcessingTime"].ToInt64());
            if (row["PayConfirmDate"].ToString() != null) order.PayConfirmDate = Helper.ToTicks(row["PayConfirmDate"].ToInt64());
            if (row["BuyerCoDate"].ToString() != null) order.BuyerCoDate = Helper.ToTicks(row["BuyerCoDate"].ToInt64());
            if (row["ShippingType"].ToString() != null) order.ShippingType = row["ShippingType"].ToString();
            if (row["Shipcost"].ToString() != null) order.Shipcost = Convert.ToDouble(row["Shipcost"]);
            if (row["TotalPrice"].ToString() != null) order.TotalPrice = Convert.ToDouble(row["TotalPrice"]);
            if (row["Save"].ToString() != null) order.Save = Convert.ToDouble(row["Save"]);
            if (row["BuyerId"].ToString() != null) order.BuyerId = row["BuyerId"].ToString();
            // The order keeps its own receiver copy, separate from the invoice's; SetReceiver
            // changes only the invoice columns.
            if (row["FirstName"].ToString() != null) order.Receiver.FirstName = row["FirstName"].ToString();
            if (row["LastName"].ToString() != null) order.Receiver.LastName = row["LastName"].ToString();
            if (row["Email"].ToString() != null) order.Receiver.Email = row["Email"].ToString();
            if (row["AddressLine1"].ToString() != null) order.Receiver.AddressLine1 = row["AddressLine1"].ToString();
            if (row["AddressLine2"].ToString() != null) order.Receiver.AddressLine2 = row["AddressLine2"].ToString();
            if (row["City"].ToString() != null) order.Receiver.City = row["City"].ToString();
            if (row["State"].ToString() != null) order.Receiver.State = row["State"].ToString();
            if (row["Country"].ToString() != null) order.Receiver.Country = row["Country"].ToString();
            if (row["Tel"].ToString() != null) order.Receiver.Tel = row["Tel"].ToString();
            if (row["PostalCode"].ToString() != null) order.Receiver.PostalCode = row["PostalCode"].ToString();
            if (row["Remark"].ToString() != null) order.Remark = row["Remark"].ToString();
            if (row["DeliverTime"].ToString() != null) order.DeliverTime = Helper.ToTicks(row["DeliverTime"].ToInt64());
            // Only a boxed bool true sets HasMerge; DBNull or a value of any other type gives
            // false. CancelMergeMark clears this column, and ReplaceOrder does not write it.
            order.HasMerge = row["HasMerge"] is bool && (bool)row["HasMerge"];

            // Products are loaded only for a nonzero OrderId; an order with OrderId 0 keeps the
            // product collection DHOrder creates.
            if (order.OrderId != 0)
            {
                selectOrderProduct(dtOrderProduct, order);
            }

            return order;
        }

        /// <summary>
        /// 查询包含一个合单明细。
        /// </summary>
        /// <param name="dtOrderProduct">包含合单明细的DataTable。</param>
        /// <param name="order">所属合单;不能为null.</param>
        void selectOrderProduct(DataTable dtOrderProduct, DHOrder order)
        {
            IList<DHOrderProduct> orderProducts = new List<DHOrderProduct>();
            // Selects this order's product rows by OrderId, sorted by SeqId ascending; SeqId is
            // the rowid that InsertOrderProduct read back after each insert.
            DataRow[] rows = dtOrderProduct.Select("OrderId=" + order.OrderId, "SeqId");
            foreach (DataRow row in rows)
            {
                // Passing the order makes it the owner object of each product.
                orderProducts.Add(GetOrderProduct(row, order));
            }
            // Read-only for the same reason as the invoice's order collection.
            order.ContainProducts = new ReadOnlyCollection<DHOrderProduct>(orderProducts);
        }

        /// <summary>
        /// 生成DHOrderProduct对象信息
        /// </summary>
        /// <param name="row">包含DHOrderProduct对象信息</param>
        /// <param name="ownerOrder">所属的Order对象</param>
        /// <returns>DHOrderProduct对象信息</returns>
        DHOrderProduct GetOrderProduct(DataRow row, DHOrder ownerOrder)
        {
            // Maps one DHOrderProduct row onto a product owned by ownerOrder.
            DHOrderProduct orderProduct = new DHOrderProduct(ownerOrder);
            // SeqId is the value that DHPackageProduct.ProductSeqId points at, so
            // GetPackageProduct finds this product only through this field.
            if (row["SeqId"].ToString() != null) orderProduct.SeqId = Convert.ToInt32(row["SeqId"]);
            if (row["ProductId"].ToString() != null) orderProduct.ProductId = Convert.ToInt64(row["ProductId"]);
            if (row["ProductKey"].ToString() != null) orderProduct.ProductKey = row["ProductKey"].ToString();
            if (row["GrossWeight"].ToString() != null) orderProduct.GrossWeight = Convert.ToDouble(row["GrossWeight"]);
            if (row["ImageUrl"].ToString() != null) orderProduct.ImageUrl = row["ImageUrl"].ToString();
            if (row["MeasureId"].ToString() != null) orderProduct.MeasureId = Convert.ToInt64(row["MeasureId"]);
            if (row["Lots"].ToString() != null) orderProduct.Lots = Convert.ToInt64(row["Lots"]);
            if (row["PackingQuantity"].ToString() != null) orderProduct.PackingQuantity = Convert.ToInt64(row["PackingQuantity"]);
            if (row["ProductDiscount"].ToString() != null) orderProduct.ProductDiscount = Convert.ToDouble(row["ProductDiscount"]);
            if (row["ProductName"].ToString() != null) orderProduct.ProductName = row["ProductName"].ToString();
            if (row["Quantity"].ToString() != null) orderProduct.Quantity = Convert.ToInt32(row["Quantity"]);
            if (row["Shipcost"].ToString() != null) orderProduct.Shipcost = Convert.ToDouble(row["Shipcost"]);
            if (row["ShippingType"].ToString() != null) orderProduct.ShippingType = row["ShippingType"].ToString();
            if (row["SkuCode"].ToString() != null) orderProduct.SkuCode = row["SkuCode"].ToString();
            if (row["Specification"].ToString() != null) orderProduct.Specification = row["Specification"].ToString();
            if (row["SupplierPrice"].ToString() != null) orderProduct.SupplierPrice = Convert.ToDouble(row["SupplierPrice"]);
            if (row["TargetPrice"].ToString() != null) orderProduct.TargetPrice = Convert.ToDouble(row["TargetPrice"]);
            if (row["Width"].ToString() != null) orderProduct.Width = Convert.ToDouble(row["Width"]);
            if (row["Height"].ToString() != null) orderProduct.Height = Convert.ToDouble(row["Height"]);
            if (row["Length"].ToString() != null) orderProduct.Length = Convert.ToDouble(row["Length"]);
            // The attribute column holds the text built by DecryptAttr on insert; EncryptAttr
            // turns it back into attribute objects.
            if (row["ProAttrDTOLst"].ToString() != null) orderProduct.ProAttrDTOLst = EncryptAttr(row["ProAttrDTOLst"].ToString());
            // DeclareJson is written only by UpdateOrderProduct; SetDeclare receives "" when the
            // column is NULL.
            orderProduct.SetDeclare(row["DeclareJson"].ToString());

            return orderProduct;
        }

        /// <summary>
        /// 订单明细集
        /// </summary>
        /// <param name="datas">订单明细集</param>
        /// <returns>订单明细集</returns>
        string DecryptAttr(DHOrderProductAttr[] datas)
        {
            // Builds the stored attribute text: each attribute becomes a four-string array in the
            // order Name, NameCN, Value, ValueCN, and the array of arrays is passed to
            // Helper.Encrypt. A null or empty attribute array returns null instead.
            if (datas == null || datas.Length == 0)
            {
                return null;
            }
            return Helper.Encrypt(datas.Select(r => new string[] { r.Name, r.NameCN, r.Value, r.ValueCN }).ToArray());
        }

        /// <summary>
        /// 订单明细集
        /// </summary>
        /// <param name="source">订单明细集</param>
        /// <returns>订单明细集</returns>
        DHOrderProductAttr[] EncryptAttr(string source)
        {
            // Reverses DecryptAttr: Helper.Decrypt yields one string array per attribute, read
            // back in the order Name, NameCN, Value, ValueCN. Null or zero rows give null.
            string[][] values = Helper.Decrypt(source);
            if (values != null && values.Length > 0)
            {
                DHOrderProductAttr[] attrs = new DHOrderProductAttr[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    attrs[i] = new DHOrderProductAttr();
                    // An inner array of any other length still produces an attribute at that
                    // index, with its fields left at their defaults, so attrs has one entry per
                    // row.
                    if (values[i].Length == 4)
                    {
                        attrs[i].Name = values[i][0];
                        attrs[i].NameCN = values[i][1];
                        attrs[i].Value = values[i][2];
                        attrs[i].ValueCN = values[i][3];
                    }
                }
                // ToArray returns a copy of attrs.
                return attrs.ToArray<DHOrderProductAttr>();
            }
            return null;
        }

        /// <summary>
        /// 查询所有包含的包裹。
        /// </summary>
        /// <param name="packageDataTable">package数据表。</param>
        /// <param name="packageProductDataTable">包裹商品表。</param>
        /// <param name="invoice">所属合单。</param>
        void selectPackage(DataTable packageDataTable, DataTable packageProductDataTable, DHInvoice invoice)
        {
            IList<DHPackage> packages = new List<DHPackage>();
            // Packages of this invoice sorted by PackageId ascending; for SeqId 7 with packages 12
            // and 9 stored, they come back as 9, 12.
            DataRow[] rows = packageDataTable.Select("InvoiceSeqId=" + invoice.SeqId, "PackageId");
            foreach (DataRow row in rows)
            {
                // The invoice's orders, already loaded by selectOrder, go along so each package
                // product can be matched to its order product.
                packages.Add(GetPackage(invoice, row, packageProductDataTable, invoice.ContainOrders));
            }

            // Read-only, like the invoice's order collection.
            invoice.ContainPackages = new ReadOnlyCollection<DHPackage>(packages);
        }

        /// <summary>
        /// 获取包裹。
        /// </summary>
        /// <param name="invoice">所属的合单。</param>
        /// <param name="row">package表行数据。</param>
        /// <param name="packageProductDataTable">包裹商品表。</param>
        /// <param name="order">订单信息。</param>
        /// <returns>新package对象。</returns>
        DHPackage GetPackage(DHInvoice invoice, DataRow row, DataTable packageProductDataTable, ReadOnlyCollection<DHOrder> order)
        {
            // Text columns are copied without guards, so NULL comes back as "". DeliveryCount and
            // ErrorMessage are written only by UpdatePackageDeliveryCount, and DeliveryCount is
            // narrowed from Int64 to int here.
            DHPackage package = new DHPackage(Convert.ToInt64(row["PackageId"]), invoice);
            package.TrackingNumber = row["TrackingNumber"].ToString();
            package.ShippingType = row["ShippingType"].ToString();
            package.ShippingRemark = row["ShippingRemark"].ToString();
            if (row["GrossWeight"].ToString() != null) package.GrossWeight = row["GrossWeight"].ToDouble();
            package.LocalRemark = row["LocalRemark"].ToString();
            package.PostAccountId = row["PostAccountId"].ToString();
            package.PostAccountName = row["PostAccountName"].ToString();
            package.PostAccountAddress = row["PostAccountAddress"].ToString();
            package.ReturnPostOffice = row["ReturnPostOffice"].ToString();
            package.DeliveryCount = (int)row["DeliveryCount"].ToInt64();
            package.ErrorMessage = row["ErrorMessage"].ToString();
            // A package with PackageId 0 gets no product rows loaded.
            if (package.PackageId != 0)
            {
                selectPackageProduct(packageProductDataTable, order, package);
            }

            return package;
        }

        /// <summary>
        /// 获取包含在某个package中的packageProduct。
        /// </summary>
        /// <param name="packageProductDataTable">package products 数据表。</param>
        /// <param name="order">合单订单信息。</param>
        /// <param name="package">待设置包裹商品信息。</param>
        void selectPackageProduct(DataTable packageProductDataTable, ReadOnlyCollection<DHOrder> order, DHPackage package)
        {
            IList<DHPackageProduct> packageProducts = new List<DHPackageProduct>();
            // Package products are keyed by PackageId and sorted by ProductSeqId, which holds the
            // SeqId of an order product in the same invoice.
            DataRow[] rows = packageProductDataTable.Select("PackageId=" + package.PackageId, "ProductSeqId");
            foreach (DataRow row in rows)
            {
                // Each row is resolved against the invoice's orders; one unresolved row throws and
                // stops the load.
                packageProducts.Add(GetPackageProduct(package, row, order));
            }

            package.ContainProducts = new ReadOnlyCollection<DHPackageProduct>(packageProducts);
        }

        /// <summary>
        /// 按参数获取包裹明细。
        /// </summary>
        /// <param name="package">所属包裹。</param>
        /// <param name="row">package products数据表中的一行记录。</param>
        /// <param name="order">合单订单信息。</param>
        /// <returns>新包裹明细对象。</returns>
        DHPackageProduct GetPackageProduct(DHPackage package, DataRow row, ReadOnlyCollection<DHOrder> order)
        {
            // Looks up the order product whose SeqId equals ProductSeqId by scanning every product
            // of every order in the invoice; the first match wins. Quantity, shipping status and
            // message come from the package row, and all other product data comes from the matched
            // order product.
            int ProductSeqId = Convert.ToInt32(row["ProductSeqId"]);

            //找对应包裹商品的订单商品
            foreach (DHOrder orderitem in order)
            {
                foreach (DHOrderProduct orderProduct in orderitem.ContainProducts)
                {
                    if (orderProduct.SeqId == ProductSeqId)
                    {
                        // The package product wraps the existing order product object instead of a
                        // copy, so both sides of the invoice share it.
                        return new DHPackageProduct(package, orderProduct)
                        {
                            Quantity = Convert.ToInt32(row["Quantity"]),
                            ShippingStatus = (DHShippingStatus)Convert.ToByte(row["ShippingStatus"]),
                            Message = row["Message"].ToString(),
                        };
                    }
                }
            }
            // No matching order product means the row points at a product outside this invoice.
            // The plain Exception, with lang.PackageProductDataIsIncomplete as its message, aborts
            // the whole GetInvoices call, so one such row keeps every invoice from loading.
            throw new Exception(lang.PackageProductDataIsIncomplete);
        }

        /// <summary>
        /// 添加合单。
        /// </summary>
        /// <param name="invoice">新合单。</param>
        public void Insert(DHInvoice invoice)
        {
            GetMarks();
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                // The invoice, its orders, their products, its packages and their product rows are
                // written in one transaction, so a failure at any step rolls all of them back.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // true makes InsertInvoice also write the orders and packages.
                        this.InsertInvoice(invoice, transaction, true);
                        // Commit runs only after every child row has been written.
                        transaction.Commit();
                    }
                    catch (Exception) { transaction.Rollback(); throw; }
                    finally { conn.Close(); }
                }
            }
        }

        /// <summary>
        /// 向数据库中插入合单的基本信息。
        /// <remarks>在插入的过程中需要注意，该方法并不插入包裹和订单数据。</remarks>
        /// </summary>
        /// <param name="invoice">待入库的合单。</param>
        /// <param name="transaction">事务。</param>
        /// <param name="isInsertOrderAndPackage">包含订单和包裹；否则为false。</param>
        private void InsertInvoice(DHInvoice invoice, SQLiteTransaction transaction, bool isInsertOrderAndPackage)
        {
            // Inserts the invoice row, reads its new rowid back into invoice.SeqId and, when
            // isInsertOrderAndPackage is true, writes orders and then packages under that SeqId.
            // Remark is not part of the insert. It runs on the caller's transaction and commits
            // nothing itself.
            StringBuilder sbInsert = new StringBuilder();
            sbInsert.Append("insert into DHInvoice(");
            sbInsert.Append("LocalStatus,FirstName,LastName,Email,AddressLine1,AddressLine2,City,State,Country,Tel,PostalCode,Marks,UpdateTime");
            sbInsert.Append(") values(");
            sbInsert.Append("@LocalStatus,@FirstName,@LastName,@Email,@AddressLine1,@AddressLine2,@City,@State,@Country,@Tel,@PostalCode,@Marks,@UpdateTime");
            sbInsert.Append(");");
            // last_insert_rowid() gives the rowid just inserted on this connection; selected from
            // DHInvoice it repeats once per table row, and ExecuteScalar takes the first, so the
            // value is the new key either way.
            sbInsert.Append("select last_insert_rowid() from DHInvoice;");

            SQLiteParameter[] parameters = new SQLiteParameter[] {
                new SQLiteParameter("@LocalStatus", DbType.Byte) { Value = (byte)invoice.LocalStatus },
                new SQLiteParameter("@FirstName", DbType.String, 255) { Value = invoice.Receiver.FirstName },
                new SQLiteParameter("@LastName", DbType.String, 255) { Value = invoice.Receiver.LastName },
                new SQLiteParameter("@Email", DbType.String, 255) { Value = invoice.Receiver.Email },
                new SQLiteParameter("@AddressLine1", DbType.String, 255) { Value = invoice.Receiver.AddressLine1 },
                new SQLiteParameter("@AddressLine2", DbType.String, 255) { Value = invoice.Receiver.AddressLine2 },
                new SQLiteParameter("@City", DbType.String, 100) { Value = invoice.Receiver.City },
                new SQLiteParameter("@State", DbType.String, 100) { Value = invoice.Receiver.State },
                new SQLiteParameter("@Country", DbType.String, 100) { Value = invoice.Receiver.Country },
                new SQLiteParameter("@Tel", DbType.String, 100) { Value = invoice.Receiver.Tel },
                new SQLiteParameter("@PostalCode", DbType.String, 32) { Value = invoice.Receiver.PostalCode },
                new SQLiteParameter("@Marks", DbType.String,1000) { Value = Helper.marksJion(invoice.Marks) },
                new SQLiteParameter("@UpdateTime",invoice.UpdateTime.Ticks),
            };
            // The command joins the caller's transaction, so the insert is undone if any later
            // step fails.
            using (SQLiteCommand cmInsert = new SQLiteCommand(sbInsert.ToString(), transaction.Connection, transaction))
            {
                Helper.AddParameters(cmInsert, parameters);
                // SeqId is set on the invoice before its children are written: InsertOrder takes
                // it as InvoiceSeqId, and InsertPackages reads it through each package's
                // OwnerInvoice.
                invoice.SeqId = Convert.ToInt32(cmInsert.ExecuteScalar());
            }
            // Orders go first because InsertOrderProduct assigns the order product SeqIds that
            // package product rows store.
            if (isInsertOrderAndPackage)
            {
                this.InsertOrder(invoice.ContainOrders, invoice.SeqId, transaction);
                // Each package must have this invoice as its OwnerInvoice for its row to carry the
                // new SeqId.
                this.InsertPackages(invoice.ContainPackages, transaction);
            }
        }

        /// <summary>
        /// 向数据库中插入一组package数据。
        /// </summary>
        /// <param name="packages">待插入数据库的packages.</param>
        /// <param name="transaction">事务。</param>
        private void InsertPackages(ReadOnlyCollection<DHPackage> packages, SQLiteTransaction transaction)
        {
            // For each package the package row is written first, then its product rows. The
            // InvoiceSeqId comes from package.OwnerInvoice, not from a parameter, so the owner
            // must already carry its SeqId.
            foreach (DHPackage package in packages)
            {
                ReplackPackage(transaction, package.OwnerInvoice.SeqId, package.PackageId, package.TrackingNumber, package.ShippingType,
                    package.LogisticsCompany, package.ShippingRemark, package.GrossWeight, package.LocalRemark, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);

                // Package product rows store packageProduct.OrderProduct.SeqId, so the order
                // products must already hold their current SeqIds from insert or load.
                this.ReplacePackageProduct(package.ContainProducts, transaction);
            }
        }

        /// <summary>
        /// 向数据插入或新增一个包裹。
        /// </summary>
        /// <param name="transaction">事务。</param>
        /// <param name="invoiceSeqId">所属合单顺序编号。</param>
        /// <param name="packageId">包裹编号</param>
        /// <param name="trackingNumber">运单编号。</param>
        /// <param name="shippingType">运送方式。</param>
        /// <param name="logisitcsCompany">物流公司。</param>
        /// <param name="shippingRemark">备注。</param>
        /// <param name="grossWeight">总重量。</param>
        /// <param name="localRemark">本地备注信息。</param>
        /// <param name="postAccountId">退货寄样帐号ID</param>
        /// <param name="postAccountName">退货寄样帐号名称</param>
        /// <param name="postAccountAddress">退货寄样帐号地址</param>
        /// <param name="returnPostOffice">退货邮局</param>
        private static void ReplackPackage(SQLiteTransaction transaction, int invoiceSeqId, long packageId, string trackingNumber,
            string shippingType, string logisitcsCompany, string shippingRemark, double? grossWeight, string localRemark, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            // Writes one DHPackage row with replace into: in SQLite a row that clashes with an
            // existing one on a unique key is deleted and the new one inserted, so the same call
            // both adds and overwrites a package. Columns not listed, such as DeliveryCount and
            // ErrorMessage, take their column defaults on a replaced row.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("replace into [DHPackage](");
            sbSql.Append(" PackageId, InvoiceSeqId, ShippingType, TrackingNumber, LogisticsCompany, ShippingRemark, GrossWeight, LocalRemark, PostAccountId, PostAccountName, PostAccountAddress, ReturnPostOffice");
            sbSql.Append(") values (");
            sbSql.Append("@PackageId,@InvoiceSeqId,@ShippingType,@TrackingNumber,@LogisticsCompany,@ShippingRemark,@GrossWeight,@LocalRemark,@PostAccountId,@PostAccountName,@PostAccountAddress,@ReturnPostOffice");
            sbSql.Append(");");

            SQLiteParameter[] parameters = new SQLiteParameter[] { 
                new SQLiteParameter("@PackageId",DbType.Int64){Value=packageId},
                new SQLiteParameter("@InvoiceSeqId",DbType.Int64){Value=invoiceSeqId},
                new SQLiteParameter("@ShippingType",DbType.String){Value=shippingType},
                new SQLiteParameter("@TrackingNumber",DbType.String,32){Value=trackingNumber},
                new SQLiteParameter("@LogisticsCompany",DbType.String,50){Value=logisitcsCompany},
                new SQLiteParameter("@ShippingRemark",DbType.String,500){Value=shippingRemark},
                new SQLiteParameter("@GrossWeight",DbType.Double){ Value= grossWeight},
                new SQLiteParameter("@LocalRemark",DbType.String,500){Value=localRemark},
                new SQLiteParameter("@PostAccountId",DbType.String,50){Value=postAccountId},
                new SQLiteParameter("@PostAccountName",DbType.String,200){Value=postAccountName},
                new SQLiteParameter("@PostAccountAddress",DbType.String,500){Value=postAccountAddress},
                new SQLiteParameter("@ReturnPostOffice",DbType.String,200){Value=returnPostOffice},
            };
            // The command joins the caller's transaction; the caller owns and closes the
            // connection.
            using (SQLiteCommand cmInsert = new SQLiteCommand(sbSql.ToString(), transaction.Connection, transaction))
            {
                Helper.AddParameters(cmInsert, parameters);
                // No row count is checked, because replace into always writes a row.
                cmInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 向数据库中插入一个合单订单数据。
        /// </summary>
        /// <param name="orders">待插入订单集。</param>
        /// <param name="invoiceSeqID">顺序编号。</param>
        /// <param name="transaction">事务。</param>
        private void InsertOrder(ReadOnlyCollection<DHOrder> orders, int invoiceSeqID, SQLiteTransaction transaction)
        {
            // For each order, the order row is written before its products, and the products take
            // the order's OrderId.
            foreach (DHOrder order in orders)
            {
                #region 构造SQL和参数

                // Using replace means an order row that clashes on a unique key is overwritten
                // rather than rejected.
                ReplaceOrder(order, invoiceSeqID, transaction);

                #endregion

                // InsertOrderProduct inserts new product rows and gives each product a new SeqId.
                this.InsertOrderProduct(order.ContainProducts, order.OrderId, transaction);
            }
        }

        /// <summary>
        /// 更新一个合单订单。找不到订单或异常原因更新失败。
        /// </summary>
        /// <param name="order">合单订单.</param>
        /// <param name="invoiceSeqID">合单的唯一编号。</param>
        /// <param name="transaction">事务。</param>
        private void ReplaceOrder(DHOrder order, int invoiceSeqID, SQLiteTransaction transaction)
        {
            // Writes the full order row with replace into. It serves first inserts, UpdateOrder
            // and SaveInvoices, where passing another invoiceSeqID moves the order under that
            // invoice. HasMerge and Remark are not in the column list, so on a replaced row they
            // take the column defaults. Products are not touched.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("replace into DHOrder(");
            sbSql.Append("InvoiceSeqId,Status,StartedDate,OrderKey,OrderId,ProcessingTime,BuyerCoDate,PayConfirmDate,ShippingType,Shipcost,TotalPrice,Save,BuyerId,PayDate,DeliverTime,FirstName,LastName,AddressLine1,AddressLine2,City,State,Country,PostalCode,Tel,Email");
            sbSql.Append(") values (");
            sbSql.Append("@InvoiceSeqId,@Status,@StartedDate,@OrderKey,@OrderId,@ProcessingTime,@BuyerCoDate,@PayConfirmDate,@ShippingType,@Shipcost,@TotalPrice,@Save,@BuyerId,@PayDate,@DeliverTime,@FirstName,@LastName,@AddressLine1,@AddressLine2,@City,@State,@Country,@PostalCode,@Tel,@Email");
            sbSql.Append(");");

            // Dates are turned into Int64 values by Helper.ToTicks, the helper that GetOrder uses
            // to read them back; the parameter order does not have to match the column list
            // because binding is by name.
            SQLiteParameter[] parameters = new SQLiteParameter[] { 
                new SQLiteParameter("@InvoiceSeqId", DbType.Int64) { Value = invoiceSeqID },
                new SQLiteParameter("@Status", DbType.Int32) { Value = Convert.ToInt32(order.Status) },
                new SQLiteParameter("@StartedDate", DbType.Int64) { Value = Helper.ToTicks(order.StartedDate) },
                new SQLiteParameter("@OrderKey", DbType.String, 64) { Value = order.OrderKey },
                new SQLiteParameter("@PayConfirmDate", DbType.Int64) { Value = Helper.ToTicks(order.PayConfirmDate) },
                new SQLiteParameter("@OrderId", DbType.Int64) { Value = order.OrderId },
                new SQLiteParameter("@ProcessingTime", DbType.Int64) { Value = Helper.ToTicks(order.ProcessingTime) },
                new SQLiteParameter("@BuyerCoDate", DbType.Int64) { Value = Helper.ToTicks(order.BuyerCoDate) },
                new SQLiteParameter("@ShippingType", DbType.String, 64) { Value = order.ShippingType },
                new SQLiteParameter("@Shipcost", DbType.Double) { Value = order.Shipcost },
                new SQLiteParameter("@TotalPrice", DbType.Double) { Value = order.TotalPrice },
                new SQLiteParameter("@Save", DbType.Double) { Value = order.Save },
                new SQLiteParameter("@BuyerId", DbType.String, 64) { Value = order.BuyerId },
                new SQLiteParameter("@PayDate", DbType.Int64) { Value = Helper.ToTicks(order.PayDate) },
                new SQLiteParameter("@DeliverTime", DbType.Int64) { Value = Helper.ToTicks(order.DeliverTime) },
                new SQLiteParameter("@FirstName", DbType.String, 255) { Value = order.Receiver.FirstName },
                new SQLiteParameter("@LastName", DbType.String, 255) { Value = order.Receiver.LastName },
                new SQLiteParameter("@AddressLine1", DbType.String, 255) { Value = order.Receiver.AddressLine1 },
                new SQLiteParameter("@AddressLine2", DbType.String, 255) { Value = order.Receiver.AddressLine2 },
                new SQLiteParameter("@City", DbType.String, 100) { Value = order.Receiver.City },
                new SQLiteParameter("@State", DbType.String, 100) { Value = order.Receiver.State },
                new SQLiteParameter("@Country", DbType.String, 100) { Value = order.Receiver.Country },
                new SQLiteParameter("@PostalCode", DbType.String, 32) { Value = order.Receiver.PostalCode },
                new SQLiteParameter("@Tel", DbType.String, 100) { Value = order.Receiver.Tel },
                new SQLiteParameter("@Email", DbType.String, 255) { Value = order.Receiver.Email },
            };

            using (SQLiteCommand cmInsert = new SQLiteCommand(sbSql.ToString(), transaction.Connection, transaction))
            {
                Helper.AddParameters(cmInsert, parameters);
                // Runs on the caller's transaction; the replace itself never fails for a missing
                // row.
                cmInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 合单订单明细入库。
        /// </summary>
        /// <param name="orderProducts">订单明细</param>
        /// <param name="orderId">包含明细信息的合单订单编号.</param>
        /// <param name="transaction">事务。</param>
        private void InsertOrderProduct(ReadOnlyCollection<DHOrderProduct> orderProducts, long orderId, SQLiteTransaction transaction)
        {
            // Each product is a plain insert followed by last_insert_rowid(), so every call
            // creates new rows; calling it twice for the same order leaves two sets of product
            // rows. The new rowid is written back into orderProduct.SeqId.
            foreach (DHOrderProduct orderProduct in orderProducts)
            {
                StringBuilder sbInsert = new StringBuilder();
                sbInsert.Append("insert into DHOrderProduct(");
                sbInsert.Append("orderId,ProductId,ProductKey,GrossWeight,ImageUrl,MeasureId,Lots,ProAttrDTOLst,PackingQuantity,ProductDiscount,ProductName,Quantity,Shipcost,ShippingType,SkuCode,Specification,SupplierPrice,TargetPrice,Length,Width,Height");
                sbInsert.Append(") values (");
                sbInsert.Append("@orderId,@ProductId,@ProductKey,@GrossWeight,@ImageUrl,@MeasureId,@Lots,@ProAttrDTOLst,@PackingQuantity,@ProductDiscount,@ProductName,@Quantity,@Shipcost,@ShippingType,@SkuCode,@Specification,@SupplierPrice,@TargetPrice,@Length,@Width,@Height");
                sbInsert.Append(");");
                sbInsert.Append("select last_insert_rowid() from DHOrderProduct;");
                // ProAttrDTOLst is stored in the text form produced by DecryptAttr; DeclareJson is
                // left out here and is written later by UpdateOrderProduct.
                SQLiteParameter[] parameters = new SQLiteParameter[] {
                    new SQLiteParameter("@orderId", DbType.Int64) { Value = orderId },
                    new SQLiteParameter("@ProductId", DbType.Int32) { Value = orderProduct.ProductId },
                    new SQLiteParameter("@ProductKey", DbType.String, 64) { Value = orderProduct.ProductKey },
                    new SQLiteParameter("@GrossWeight", DbType.Double) { Value = orderProduct.GrossWeight },
                    new SQLiteParameter("@ImageUrl", DbType.String, 255) { Value = orderProduct.ImageUrl },
                    new SQLiteParameter("@MeasureId", DbType.Int64) { Value = orderProduct.MeasureId },
                    new SQLiteParameter("@Lots", DbType.Int32) { Value = orderProduct.Lots },
                    new SQLiteParameter("@ProAttrDTOLst", DbType.String, 2000) { Value = this.DecryptAttr(orderProduct.ProAttrDTOLst) },
                    new SQLiteParameter("@PackingQuantity", DbType.Int64) { Value = orderProduct.PackingQuantity },
                    new SQLiteParameter("@ProductDiscount", DbType.Double) { Value = orderProduct.ProductDiscount },
                    new SQLiteParameter("@ProductName", DbType.String, 255) { Value = orderProduct.ProductName },
                    new SQLiteParameter("@Quantity", DbType.Int64) { Value = orderProduct.Quantity },
                    new SQLiteParameter("@Shipcost", DbType.Double) { Value = orderProduct.Shipcost },
                    new SQLiteParameter("@ShippingType", DbType.String, 64) { Value = orderProduct.ShippingType },
                    new SQLiteParameter("@SkuCode", DbType.String, 64) { Value = orderProduct.SkuCode },
                    new SQLiteParameter("@Specification", DbType.String, 500) { Value = orderProduct.Specification },
                    new SQLiteParameter("@SupplierPrice", DbType.Double) { Value = orderProduct.SupplierPrice },
                    new SQLiteParameter("@TargetPrice", DbType.Double) { Value = orderProduct.TargetPrice },
                    new SQLiteParameter("@Length", DbType.Double) { Value = orderProduct.Length },
                    new SQLiteParameter("@Width", DbType.Double) { Value = orderProduct.Width },
                    new SQLiteParameter("@Height", DbType.Double) { Value = orderProduct.Height }
                };

                using (SQLiteCommand cmInsert = new SQLiteCommand(sbInsert.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameters(cmInsert, parameters);
                    // ExecuteScalar returns the first column of the first row of the trailing
                    // select, which is the rowid of the row just inserted.
                    int seqId = Convert.ToInt32(cmInsert.ExecuteScalar());
                    // Package product rows written after this point refer to this SeqId through
                    // ProductSeqId.
                    orderProduct.SeqId = seqId;
                }
            }
        }

        /// <summary>
        /// 将一组数据插入到数据库的DHPackageProduct表中。
        /// </summary>
        /// <param name="packageProducts">待入库的数据。</param>
        /// <param name="transaction">事务。</param>
        private void ReplacePackageProduct(ReadOnlyCollection<DHPackageProduct> packageProducts, SQLiteTransaction transaction)
        {
            foreach (DHPackageProduct packageProduct in packageProducts)
            {
                // Each row is keyed by the owner package's PackageId and the order product's
                // SeqId, and carries the item's own quantity, status and message.
                ReplacePackageProduct(transaction, packageProduct.OwnerPackage.PackageId, packageProduct.OrderProduct.SeqId, packageProduct.Quantity, packageProduct.ShippingStatus, packageProduct.Message);
            }
        }

        /// <summary>
        /// 将数据插入到数据库的DHPackageProduct表中。
        /// </summary>
        /// <param name="transaction">事务。</param>
        /// <param name="packageId">包裹编号。</param>
        /// <param name="productSeqId">顺序编号。</param>
        /// <param name="quantity">数量。</param>
        /// <param name="shippingStatus">发送状态。</param>
        /// <param name="message">信息。</param>
        private static void ReplacePackageProduct(SQLiteTransaction transaction, long packageId, long productSeqId, int quantity, DHShippingStatus shippingStatus, string message)
        {
            // Upserts one package product row linking a package to an order product
            // (ProductSeqId), with the quantity in that package, the shipping status stored as a
            // byte, and a message.
            StringBuilder sbInsert = new StringBuilder();
            sbInsert.Append("replace into DHPackageProduct(");
            sbInsert.Append("PackageId,ProductSeqId,Quantity,ShippingStatus,Message");
            sbInsert.Append(") values (");
            sbInsert.Append("@PackageId,@ProductSeqId,@Quantity,@ShippingStatus,@Message");
            sbInsert.Append(");");
            sbInsert.ToString();
            SQLiteParameter[] parameters = new SQLiteParameter[] { 
                new SQLiteParameter("@PackageId", DbType.Int64) ,
                new SQLiteParameter("@ProductSeqId", DbType.Int64) ,
                new SQLiteParameter("@Quantity",  DbType.Int32) ,
                new SQLiteParameter("@ShippingStatus", DbType.Byte) ,
                new SQLiteParameter("@Message", DbType.String,500) ,
            };
            parameters[0].Value = packageId;
            parameters[1].Value = productSeqId;
            parameters[2].Value = quantity;
            parameters[3].Value = (byte)shippingStatus;
            if (string.IsNullOrWhiteSpace(message))
            {
                // A null, empty or whitespace message is stored as SQL NULL; GetPackageProduct
                // later reads it back as "".
                parameters[4].Value = DBNull.Value;
            }
            else
            {
                parameters[4].Value = message;
            }
            using (SQLiteCommand cmd = new SQLiteCommand(sbInsert.ToString(), transaction.Connection, transaction))
            {
                // Parameters are added straight to the command; the shared transaction makes this
                // write part of the caller's unit of work.
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 更新订单信息。为确保一致性需要一并更新顺序编号。
        /// </summary>
        /// <remarks>
        ///     根据订单编号更新订单信息。
        /// </remarks>
        /// <param name="invoiceSeqId">合单的唯一编号。</param>
        /// <param name="order">待更新的订单信息</param>
        public void UpdateOrder(int invoiceSeqId, DHOrder order)
        {
            // Rewrites one order row in its own transaction; its products and packages are not
            // touched. A replace that matches no existing row inserts a new one instead of
            // failing.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        this.ReplaceOrder(order, invoiceSeqId, transaction);
                        // Commits the single replace; the invoice's UpdateTime is not changed
                        // here.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally { conn.Close(); }
                }
            }
        }

        /// <summary>
        /// 设置合单的修改时间
        /// </summary>
        /// <param name="invoiceSeqId">合单顺序编号。</param>
        /// <returns>修改时间。</returns>
        public DateTime SetInvoiceUpdateTime(int invoiceSeqId)
        {
            // Sets UpdateTime to the current time in a transaction and returns that time;
            // NotFoundUpdatedDataException from UpdateInvoiceTime rolls back and propagates.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // The returned time is the exact value stored, so callers can keep their
                        // copy in step with the database.
                        DateTime time = UpdateInvoiceTime(invoiceSeqId, transaction);
                        transaction.Commit();
                        return time;
                    }
                    catch (Exception) { transaction.Rollback(); throw; }
                    finally { conn.Close(); }
                }
            }
        }

        /// <summary>
        /// 更新合单修改时间。
        /// </summary>
        /// <param name="invoiceSeqId">合单顺序编号。</param>
        /// <param name="transaction">事务。</param>
        /// <returns>新的修改时间。</returns>
        private static DateTime UpdateInvoiceTime(int invoiceSeqId, SQLiteTransaction transaction)
        {
            // Stores DateTime.Now as Ticks and returns the same DateTime. It runs on the caller's
            // transaction, so inside UpdatePackageBasicInfo and SavePackages the time changes only
            // if the other writes commit too.
            string sql = "update DHInvoice set UpdateTime=@UpdateTime where SeqId=@SeqId;";
            DateTime time = DateTime.Now;
            SQLiteParameter[] parameters = new SQLiteParameter[] { 
                new SQLiteParameter("@SeqId", DbType.Int32){Value=invoiceSeqId},
                new SQLiteParameter("@UpdateTime", DbType.Int64){Value=time.Ticks}
            };
            using (SQLiteCommand cmd = new SQLiteCommand(sql, transaction.Connection, transaction))
            {
                Helper.AddParameters(cmd, parameters);
                cmd.ExecuteNonQuery();
                // A count of 0 means no invoice has this SeqId; the exception makes the caller's
                // transaction roll back.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    return time;
                }
                else
                {
                    throw new NotFoundUpdatedDataException();
                }
            }
        }

        /// <summary>
        /// 设置合单的本地状态。
        /// </summary>
        /// <param name="invoiceSeqId">合单顺序编号。</param>
        /// <param name="localStatus">本地状态。</param>
        /// <returns>修改时间。</returns>
        public DateTime SetLocalStatus(int invoiceSeqId, DHOrderLocalStatus localStatus)
        {
            // A single update without an explicit transaction: status and UpdateTime change
            // together in one statement, and the new time is returned.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        string sql = "update DHInvoice set LocalStatus=@LocalStatus,UpdateTime=@UpdateTime where SeqId=@SeqId";
                        DateTime time = DateTime.Now;
                        SQLiteParameter[] parameters = new SQLiteParameter[] { 
                            new SQLiteParameter("@LocalStatus",DbType.Byte){Value=(byte)localStatus},
                            new SQLiteParameter("@SeqId", DbType.Int32) { Value = invoiceSeqId },
                            new SQLiteParameter("@UpdateTime",DbType.Int64){Value=time.Ticks}
                            };
                        // The enum is stored as a byte, the form GetInvoice parses back with
                        // byte.Parse.
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sql;
                        Helper.AddParameters(cmd, parameters);
                        int value = cmd.ExecuteNonQuery();
                        // No matching SeqId throws NotFoundUpdatedDataException instead of
                        // returning a time.
                        if (value > 0)
                        {
                            return time;
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally { conn.Close(); }
            }

        }

        /// <summary>
        /// 修改合单的标记数组。
        /// </summary>
        /// <param name="invoiceSeqId">合单顺序编号。</param>
        /// <param name="marks">待设置的标记数组。</param>
        /// <returns>修改时间。</returns>
        public DateTime SetMarks(int invoiceSeqId, MarkCollection marks)
        {
            // Stores the marks in the text form that InsertInvoice writes and GetInvoice parses
            // with Helper.GetMarks, and bumps UpdateTime in the same statement.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {

                        #region 构造修改的SQL和参数
                        string permissionMarkValue = string.Empty;
                        // Helper.marksJion builds the stored text from the collection.
                        permissionMarkValue = Helper.marksJion(marks);
                        #endregion

                        string sql = "update DHInvoice set marks=@Marks,UpdateTime=@UpdateTime where seqid=@seqId";
                        // The time is taken before the update so the returned value equals the
                        // stored Ticks.
                        DateTime time = DateTime.Now;
                        SQLiteParameter[] parameters = new SQLiteParameter[] {
                            new SQLiteParameter("@Marks", DbType.String) { Value = permissionMarkValue },
                            new SQLiteParameter("@UpdateTime", DbType.Int64) { Value = time.Ticks },
                            new SQLiteParameter("@SeqId", DbType.Int32) { Value = invoiceSeqId } };

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sql;
                        Helper.AddParameters(cmd, parameters);
                        // Zero rows changed means no such invoice, reported with
                        // NotFoundUpdatedDataException.
                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            return time;
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally { conn.Close(); }
            }
        }

        /// <summary>
        /// 设置收货人信息。
        /// </summary>
        /// <param name="invoiceSeqId">合单顺序编号。</param>
        /// <param name="receiver">待设置的收货人信息。</param>
        /// <returns>修改时间。</returns>
        public DateTime SetReceiver(int invoiceSeqId, DHReceiver receiver)
        {
            // Replaces all receiver fields of the invoice row in one statement and bumps
            // UpdateTime; the receiver copies on DHOrder rows are left as they are.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        string sql = "update DHInvoice set FirstName=@FirstName,LastName=@LastName,AddressLine1=@AddressLine1,AddressLine2=@AddressLine2,City=@City,State=@State,Country=@Country,PostalCode=@PostalCode,Tel=@Tel,Email=@Email,UpdateTime=@UpdateTime where SeqId=@InvoiceSeqId;";
                        DateTime time = DateTime.Now;
                        SQLiteParameter[] parameters = new SQLiteParameter[] { 
                            new SQLiteParameter("@FirstName", DbType.String, 255) { Value = receiver.FirstName },
                            new SQLiteParameter("@LastName", DbType.String, 255) { Value = receiver.LastName },
                            new SQLiteParameter("@AddressLine1", DbType.String, 255) { Value = receiver.AddressLine1 },
                            new SQLiteParameter("@AddressLine2", DbType.String, 255) { Value = receiver.AddressLine2 },
                            new SQLiteParameter("@City", DbType.String, 100) { Value = receiver.City },
                            new SQLiteParameter("@State", DbType.String, 100) { Value = receiver.State },
                            new SQLiteParameter("@Country", DbType.String, 100) { Value = receiver.Country },
                            new SQLiteParameter("@PostalCode", DbType.String, 32) { Value = receiver.PostalCode },
                            new SQLiteParameter("@Tel", DbType.String, 100) { Value = receiver.Tel },
                            new SQLiteParameter("@Email", DbType.String, 255) { Value = receiver.Email },
                            new SQLiteParameter("@UpdateTime", DbType.Int64) { Value = time.Ticks },
                            new SQLiteParameter("@InvoiceSeqId", DbType.Int32) { Value = invoiceSeqId }};

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sql;
                        Helper.AddParameters(cmd, parameters);
                        // Any matched row returns the new time; no match throws
                        // NotFoundUpdatedDataException.
                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            return time;
                        }
                        else
                        {
                            throw new NotFoundUpdatedDataException();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally { conn.Close(); }
            }
        }

        /// <summary>
        /// 删除合单信息。
        /// </summary>
        /// <param name="invoice">待删除的合单。</param>
        public void Delete(DHInvoice invoice)
        {
            // Deletes the invoice together with its orders, order products, packages and package
            // products in one transaction.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // true also removes the orders and their products.
                        DeleteInvoice(invoice, transaction, true);
                        // Commit runs only after the whole delete batch has succeeded.
                        transaction.Commit();
                    }
                    catch (Exception) { transaction.Rollback(); throw; }
                    finally { conn.Close(); }
                }
            }
        }

        /// <summary>
        /// 删除合单。
        /// </summary>
        /// <param name="invoice">待删除的合单。</param>
        /// <param name="transaction">事务。</param>
        /// <param name="isDeleteOrder">删除合单订单；否则为false。</param>
        /// <remarks>
        /// 删除合单：删除合单明细、删除合单订单、删除合单订单明细。
        /// 为有效删除，可根据合单编号删除合单订单明细、合单订单、合单明细、合单。
        /// </remarks>
        private static void DeleteInvoice(DHInvoice invoice, SQLiteTransaction transaction, bool isDeleteOrder)
        {
            // Builds one batch of deletes from the in-memory invoice: package products by the ids
            // in invoice.ContainPackages, then packages and the invoice row by SeqId, and, when
            // isDeleteOrder is true, order products by the ids in invoice.ContainOrders and orders
            // by InvoiceSeqId. Child rows are deleted before their parents.
            StringBuilder sb = new StringBuilder();
            // For packages 11 and 12 this gives "11,12", so the first statement becomes delete
            // from DHPackageProduct where packageId in (11,12);
            string packageIds = string.Join<long>(",", invoice.ContainPackages.Select<DHPackage, long>(s => s.PackageId));
            sb.AppendFormat("delete from DHPackageProduct where packageId in ({0});", packageIds);
            sb.AppendFormat("delete from DHPackage where InvoiceSeqId = {0}; ", invoice.SeqId);
            sb.AppendFormat("delete from DHInvoice where SeqId={0}; ", invoice.SeqId);

            // SaveInvoices passes false because it has already moved these orders to new invoices
            // with ReplaceOrder, so they must stay.
            if (isDeleteOrder)
            {
                // Order ids are joined the same way; for orders 501 and 502 the statement reads
                // delete from DHOrderProduct where OrderId in (501,502);
                string orderIds = string.Join<long>(",", invoice.ContainOrders.Select<DHOrder, long>(s => s.OrderId));
                sb.AppendFormat("delete from DHOrderProduct where OrderId in ({0}); ", orderIds);
                sb.AppendFormat("delete from DHOrder where InvoiceSeqId ={0}; ", invoice.SeqId);
            }

            // All statements run as one command on the caller's transaction.
            using (SQLiteCommand cmInsert = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 更新包裹基本信息。
        /// </summary>
        public DateTime UpdatePackageBasicInfo(int invoiceSeqId, long packageId, string trackingNumber, string shippingType, string logisitcsCompany, string shippingRemark, double? grossWeight, string localRemark, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            // Rewrites the package row and bumps the invoice's UpdateTime in one transaction. If
            // invoiceSeqId matches no invoice, UpdateInvoiceTime throws and the package write is
            // rolled back too; otherwise the new UpdateTime is returned.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        ReplackPackage(transaction, invoiceSeqId, packageId, trackingNumber, shippingType, logisitcsCompany, shippingRemark, grossWeight, localRemark, postAccountId, postAccountName, postAccountAddress, returnPostOffice);
                        DateTime time = UpdateInvoiceTime(invoiceSeqId, transaction);
                        transaction.Commit();
                        return time;
                    }
                    catch (Exception) { transaction.Rollback(); throw; }
                    finally { conn.Close(); }
                }
            }
        }

        /// <summary>
        /// 合并合单、分割合单。
        /// </summary>
        /// <param name="newInvoices">待新增的合单集。</param>
        /// <param name="oldInvoices">待删除的合单集。</param>
        public void SaveInvoices(DHInvoice[] newInvoices, DHInvoice[] oldInvoices)
        {
            // Commits merges and splits as a unit: new invoices are inserted, their orders are
            // rewritten under the new SeqIds, the old invoices are deleted while their orders are
            // kept, and the new packages are written last. Both arrays must be non-null; either
            // one being null throws and rolls everything back.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // A null newInvoices throws before anything is deleted; the catch below
                        // rolls back.
                        if (newInvoices != null)
                        {
                            foreach (DHInvoice invoice in newInvoices)
                            {
                                //设置每一个的合单、合单订单的本地修改的时间.
                                invoice.UpdateTime = DateTime.Now;
                                // false keeps InsertInvoice from writing orders and packages; the
                                // orders are rewritten just below and the packages only after the
                                // old invoices are gone.
                                this.InsertInvoice(invoice, transaction, false);
                                foreach (DHOrder order in invoice.ContainOrders)
                                {
                                    // ReplaceOrder points each order at the new invoice's SeqId;
                                    // the order products keep their OrderId and SeqIds, so they
                                    // need no rewrite.
                                    this.ReplaceOrder(order, invoice.SeqId, transaction);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception(lang.OrderNoDataCaneMerged);
                        }
                        // A null oldInvoices throws after the new invoices were inserted; the
                        // rollback removes them again.
                        if (oldInvoices != null)
                        {
                            foreach (DHInvoice invoice in oldInvoices)
                            {
                                // Removes the old invoice rows and their package data but not
                                // their orders, which now belong to the new invoices.
                                DeleteInvoice(invoice, transaction, false);
                            }
                        }
                        else
                        {
                            throw new Exception(lang.NoCanEraseData);
                        }
                        //新增的合单包裹一并在此方法增加。
                        foreach (DHInvoice invoice in newInvoices)
                        {
                            // Packages go in after the deletions: DeleteInvoice removes DHPackage
                            // rows by the old InvoiceSeqId and DHPackageProduct rows by the old
                            // package ids, so a new package reusing an old PackageId, if written
                            // earlier, would be deleted again.
                            this.InsertPackages(invoice.ContainPackages, transaction);
                        }
                        // Nothing is visible to other connections until this commit.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally { conn.Close(); }
                }
            }
        }

        /// <summary>
        /// 保存包裹。
        /// </summary>
        /// <param name="invoiceSeqId">合单的顺序编号。</param>
        /// <param name="addPackages">新增的包裹集；否则为null。</param>
        /// <param name="removePackages">删除的包裹集；否则为null。</param>
        /// <returns>新合单的编辑时间。</returns>
        public DateTime SavePackages(int invoiceSeqId, DHPackage[] addPackages, DHPackage[] removePackages)
        {
            // Removes, adds and timestamps packages for one invoice in a single transaction and
            // returns the new UpdateTime.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Removal runs before additions, so a package that appears in both arrays
                        // ends up written.
                        if (removePackages != null)
                        {
                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {
                                // For packages 11 and 12 the ids are "11,12", and the batch
                                // deletes the product rows before the package rows under the same
                                // filter.
                                string ids = string.Join(",", removePackages.Select(s => s.PackageId));
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("delete from DHPackageProduct where PackageId in ({0});", ids);
                                sb.AppendFormat("delete from DHPackage where PackageId in ({0});", ids);
                                cmd.CommandType = CommandType.Text;
                                cmd.CommandText = sb.ToString();
                                cmd.ExecuteNonQuery();
                            }
                        }
                        if (addPackages != null)
                        {
                            foreach (DHPackage package in addPackages)
                            {
                                // Each added package is written under the invoiceSeqId argument,
                                // not its OwnerInvoice, followed by its product rows.
                                ReplackPackage(transaction, invoiceSeqId, package.PackageId, package.TrackingNumber, package.ShippingType,
                             package.LogisticsCompany, package.ShippingRemark, package.GrossWeight, package.LocalRemark, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);

                                this.ReplacePackageProduct(package.ContainProducts, transaction);
                            }
                        }

                        // If the invoice does not exist this throws and the package changes are
                        // rolled back too.
                        DateTime time = UpdateInvoiceTime(invoiceSeqId, transaction);
                        // The returned time is the invoice's new UpdateTime.
                        transaction.Commit();
                        return time;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally { conn.Close(); }
                }
            }

        }

        /// <summary>
        /// 更新包裹内商品明细物流信息。
        /// </summary>
        /// <param name="packageProducts">待更新的商品明细集。</param>
        /// <param name="shippingStatus">物流状态码。</param>
        /// <param name="message">物流信息。</param>
        public void UpdatePackageProductShipInfo(DHPackageProduct[] packageProducts, DHShippingStatus shippingStatus, string message)
        {
            // The shop's order database, opened as the other methods open it (the old
            // OrderConnectionString names a database the shop no longer records).
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Every listed product gets the same shippingStatus and message, while its
                        // quantity and keys come from the item, and each row is rewritten with
                        // replace into. A null array throws inside the try, so the transaction is
                        // rolled back.
                        foreach (DHPackageProduct newOne in packageProducts)
                        {
                            ReplacePackageProduct(transaction, newOne.OwnerPackage.PackageId, newOne.OrderProduct.SeqId, newOne.Quantity, shippingStatus, message);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        // Any failure undoes the rows already replaced in this call.
                        transaction.Rollback();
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
        /// 执行一条修改语句；没有修改到行时抛出 NotFoundUpdatedDataException。
        /// </summary>
        void ExecuteUpdate(string sql, params SQLiteParameter[] parameters)
        {
            // Runs one statement on its own connection without an explicit transaction and throws
            // NotFoundUpdatedDataException when no row is affected; the using blocks close the
            // connection either way.
            using (SQLiteConnection conn = Helper.CreateOrderCollection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    Helper.AddParameters(cmd, parameters);
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new NotFoundUpdatedDataException();
                }
            }
        }

        /// <summary>
        /// 设置合单的本地备注。
        /// </summary>
        public void SetRemark(int invoiceSeqId, string remark)
        {
            // Unlike SetMarks and SetReceiver, this leaves UpdateTime unchanged.
            ExecuteUpdate("update DHInvoice set Remark=@Remark where SeqId=@SeqId",
                new SQLiteParameter("@Remark", DbType.String) { Value = remark },
                new SQLiteParameter("@SeqId", DbType.Int32) { Value = invoiceSeqId });
        }

        /// <summary>
        /// 取消订单的合并标志并保存合单的标记。
        /// </summary>
        /// <returns>修改时间。</returns>
        public DateTime CancelMergeMark(int invoiceSeqId, IList<long> orderIds, MarkCollection marks)
        {
            // Each order is updated by its own ExecuteUpdate call, with no transaction around the
            // loop: if an OrderId matches no row, the exception stops the loop, orders already
            // cleared stay cleared, and the marks are not saved.
            foreach (long orderId in orderIds)
            {
                ExecuteUpdate("update DHOrder set HasMerge=0 where OrderId=@OrderId",
                    new SQLiteParameter("@OrderId", DbType.Int64) { Value = orderId });
            }
            // The marks and UpdateTime are written last, and the new UpdateTime is returned.
            return SetMarks(invoiceSeqId, marks);
        }

        /// <summary>
        /// 保存订单商品的报关信息。
        /// </summary>
        public void UpdateOrderProduct(DHOrderProduct product, long orderId)
        {
            // The row is matched on both SeqId and OrderId, so a product whose SeqId belongs to
            // another order is not found and throws NotFoundUpdatedDataException. GetDeclareJson
            // gives the text that GetOrderProduct later hands back to SetDeclare.
            ExecuteUpdate("update DHOrderProduct set DeclareJson=@DeclareJson where SeqId=@SeqId and OrderId=@OrderId",
                new SQLiteParameter("@DeclareJson", DbType.String) { Value = product.GetDeclareJson() },
                new SQLiteParameter("@SeqId", DbType.Int64) { Value = product.SeqId },
                new SQLiteParameter("@OrderId", DbType.Int64) { Value = orderId });
        }

        /// <summary>
        /// 保存包裹的配货次数和错误消息。
        /// </summary>
        public void UpdatePackageDeliveryCount(long packageId, int deliveryCount, string errorMessage)
        {
            // Writes only DeliveryCount and ErrorMessage, the two package columns that
            // ReplackPackage leaves out; the invoice's UpdateTime is not changed.
            ExecuteUpdate("update DHPackage set DeliveryCount=@DeliveryCount,ErrorMessage=@ErrorMessage where PackageId=@PackageId",
                new SQLiteParameter("@DeliveryCount", DbType.Int32) { Value = deliveryCount },
                new SQLiteParameter("@ErrorMessage", DbType.String) { Value = errorMessage },
                new SQLiteParameter("@PackageId", DbType.Int64) { Value = packageId });
        }
    }
}
