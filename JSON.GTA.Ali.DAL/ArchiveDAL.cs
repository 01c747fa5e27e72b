/*
 * Keeps archived AliExpress orders in SQLite files under one folder. A record database holds one
 * summary row per year, shop and order for searching, and one database per order year holds each
 * order's full content as JSON. SaveOrder writes the content into the year database and then the
 * summary row; Migration writes only the summary, marked IsFile. Every connection goes through
 * Open, which applies the matching CREATE IF NOT EXISTS script, and writes hold the Db.GetLock
 * lock of the target file's connection string. Queries build ArchiveOrderInfo rows through
 * ReadRecords, and GetOrderById reads content back from a given year.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 订单归档库：Data/OrderArchive 下，归档记录库 ArchiveRecord.db（各店铺、各年份的归档订单概要，
    /// 查询用）和每年一个订单库 Archive{年}.db（订单的归档内容，AliOrderTemp 的 JSON）。
    /// 年份 0 是历史备份表；归档到文件的订单（IsFile）只有记录，内容在旧的备份文件里。
    /// </summary>
    public interface IArchiveDAL
    {
        /// <summary>记录库与各年的订单库</summary>
        List<ArchiveDBInfo> GetAllArchiveTable();

        /// <summary>保存订单的归档内容（按下单年份）与其记录，已有的替换</summary>
        bool SaveOrder(AliOrderTemp order, OnlineShop shop, bool isFile);

        /// <summary>旧的备份文件里的订单：只记下它（IsFile），内容留在文件里</summary>
        bool Migration(AliOrder order, OnlineShop shop);

        /// <summary>分页查询归档记录（index 从 1 起；Year 为 0 时不分年份）</summary>
        List<ArchiveOrderInfo> QueryArchiveOrders(AliOrderArchiveSeach searchInfo, int index, int pageSize, out int total);

        /// <summary>历史备份表（年份 0）中有内容的记录</summary>
        List<ArchiveOrderInfo> QueryArchiveOrder();

        /// <summary>某年订单库中订单的归档内容；没有时为 null</summary>
        AliOrderTemp GetOrderById(int year, int shopId, long orderId);

        /// <summary>
        /// Removes only the summary row; the content in the year database stays until
        /// DeleteArchiveOrder is called. The argument order here is year, orderId, shopId, unlike
        /// GetOrderById.
        /// </summary>
        void DeleteArchiveOrderRecord(int year, long orderId, int shopId);

        /// <summary>
        /// Removes only the content row from that year's database, leaving the summary.
        /// </summary>
        void DeleteArchiveOrder(int year, long orderId, int shopId);
    }

    public class ArchiveDAL : IArchiveDAL
    {
        /// <summary>
        /// The unique index on YEAR, SHOP_ID and ORDER_ID makes insert or replace overwrite an
        /// existing summary for the same order instead of adding a second one.
        /// </summary>
        private const string RecordScript = "CREATE TABLE IF NOT EXISTS [ALI_ARCHIVE_RECORD] ([YEAR] int NOT NULL, [SHOP_ID] int NOT NULL, [ORDER_ID] bigint NOT NULL, [CHILD_IDS] varchar(1000), [BUYER_NAME] varchar(200), [COUNTRY_CODE] varchar(20), [CURRENCY_CODE] varchar(20), [MERGE_FLAG] bit, [ORDER_BEGIN_DATE] datetime, [PAY_AMOUNT] double, [ORDER_PAY_TIME] datetime, [TRACKING_NUMBER] varchar(500), [CREATE_TIME] datetime, [IS_FILE] bit); CREATE UNIQUE INDEX IF NOT EXISTS [IX_ALI_ARCHIVE_RECORD] ON [ALI_ARCHIVE_RECORD] ([YEAR], [SHOP_ID], [ORDER_ID])";
        /// <summary>
        /// Each year file keys content by SHOP_ID and ORDER_ID alone, since the year is given by
        /// the file itself.
        /// </summary>
        private const string OrderScript = "CREATE TABLE IF NOT EXISTS [ALI_ARCHIVE_ORDER] ([SHOP_ID] int NOT NULL, [ORDER_ID] bigint NOT NULL, [DATA] text); CREATE UNIQUE INDEX IF NOT EXISTS [IX_ALI_ARCHIVE_ORDER] ON [ALI_ARCHIVE_ORDER] ([SHOP_ID], [ORDER_ID])";
        /// <summary>
        /// Shared by the insert in SaveRecord and by both selects, so the column names that
        /// ReadRecords reads are the ones selected.
        /// </summary>
        private const string RecordColumns = "YEAR, SHOP_ID, ORDER_ID, CHILD_IDS, BUYER_NAME, COUNTRY_CODE, CURRENCY_CODE, MERGE_FLAG, ORDER_BEGIN_DATE, PAY_AMOUNT, ORDER_PAY_TIME, TRACKING_NUMBER, CREATE_TIME, IS_FILE";

        private readonly string _folder;

        /// <summary>
        /// The default location is Data/OrderArchive under DatabaseInfo.RootPath.
        /// </summary>
        public ArchiveDAL()
            : this(Path.Combine(DatabaseInfo.RootPath, "Data", "OrderArchive"))
        {
        }

        public ArchiveDAL(string folder)
        {
            _folder = folder;
        }

        private ArchiveDBInfo RecordDb
        {
            // Builds a new descriptor on each access, with year 0 and the record file
            // ArchiveRecord.db.
            get { return new ArchiveDBInfo(0, Path.Combine(_folder, "ArchiveRecord.db"), ArchiveDbType.ArchiveRecord); }
        }

        private ArchiveDBInfo OrderDb(int year)
        {
            // Year files are named Archive followed by the year digits, the same pattern that
            // GetAllArchiveTable parses back.
            return new ArchiveDBInfo(year, Path.Combine(_folder, "Archive" + year + ".db"), ArchiveDbType.ArchiveOrder);
        }

        private static SQLiteConnection Open(ArchiveDBInfo db)
        {
            // Db.Open gets no script here. The schema, chosen by the database type, is applied
            // right after, so the table and index exist before any statement runs.
            var connection = Db.Open(db.ConnectionString, null);
            Db.EnsureSchema(connection, db.Type == ArchiveDbType.ArchiveRecord ? RecordScript : OrderScript);
            return connection;
        }

        public List<ArchiveDBInfo> GetAllArchiveTable()
        {
            var list = new List<ArchiveDBInfo>();
            // A missing folder gives an empty list, not an error.
            if (!Directory.Exists(_folder))
                return list;
            if (File.Exists(RecordDb.DbPath))
                list.Add(RecordDb);
            // ArchiveRecord.db also matches this file pattern but fails the digits-only regex, so
            // the record database is listed only once, first.
            foreach (var file in Directory.GetFiles(_folder, "Archive*.db"))
            {
                var m = Regex.Match(Path.GetFileNameWithoutExtension(file), @"^Archive(\d+)$");
                if (m.Success)
                    list.Add(OrderDb(int.Parse(m.Groups[1].Value)));
            }
            return list;
        }

        public bool SaveOrder(AliOrderTemp order, OnlineShop shop, bool isFile)
        {
            if (order == null || shop == null)
                return false;
            // The target year comes from the order's start date, so the order's content can only
            // be found again through that year.
            int year = order.OrderBeginDate.Year;
            var db = OrderDb(year);
            // The lock is held while the connection and command are in use. It covers only this
            // year file; the summary row below is written afterwards under the record file's own
            // lock.
            lock (Db.GetLock(db.ConnectionString))
            using (var connection = Open(db))
            using (var command = new SQLiteCommand("insert or replace into ALI_ARCHIVE_ORDER (SHOP_ID, ORDER_ID, DATA) values (@ShopId, @OrderId, @Data)", connection))
            {
                command.Parameters.AddWithValue("@ShopId", shop.ShopId);
                command.Parameters.AddWithValue("@OrderId", order.OrderID);
                // The whole AliOrderTemp is stored as JSON, which GetOrderById deserializes back
                // into the same type.
                command.Parameters.AddWithValue("@Data", JsonConvert.SerializeObject(order));
                command.ExecuteNonQuery();
            }
            // Explicit ChildOrderIds take precedence; otherwise the ids are taken from the
            // ChildOrder list. With neither, the child ids stay null.
            var childIds = order.ChildOrderIds ?? (order.ChildOrder == null ? null : order.ChildOrder.Select(c => c.OrderID).ToArray());
            // Tracking numbers of all packages are joined with commas, skipping empty ones; a null
            // package list stores null.
            SaveRecord(new ArchiveOrderInfo
            {
                Year = year,
                OrderId = order.OrderID,
                CurrentShop = shop,
                ChildIds = childIds == null ? null : childIds.ToList(),
                BuyerName = order.ContactName,
                CountryCode = order.CountryCode,
                CurrencyCode = order.CurrencyCode,
                MergeFlag = order.MergeFlag,
                OrderBeginDate = order.OrderBeginDate,
                PayAmount = order.PayAmount,
                OrderPayTime = order.OrderPayTime,
                TrackingNumber = order.OrderPackage == null ? null : string.Join(",", order.OrderPackage.Select(p => p.TrackingNumber).Where(t => !string.IsNullOrEmpty(t))),
                CreateTime = DateTime.Now,
                IsFile = isFile
            });
            // False is returned only for a null order or shop.
            return true;
        }

        public bool Migration(AliOrder order, OnlineShop shop)
        {
            if (order == null || shop == null)
                return false;
            // Writes only the summary, marked IsFile, with tracking numbers taken from
            // OrderPacketInfoList. No content row is created, so GetOrderById finds nothing for
            // this order.
            SaveRecord(new ArchiveOrderInfo
            {
                Year = order.OrderBeginDate.Year,
                OrderId = order.OrderID,
                CurrentShop = shop,
                ChildIds = order.ChildOrderIds == null ? null : order.ChildOrderIds.ToList(),
                BuyerName = order.ContactName,
                CountryCode = order.CountryCode,
                CurrencyCode = order.CurrencyCode,
                MergeFlag = order.MergeFlag,
                OrderBeginDate = order.OrderBeginDate,
                PayAmount = order.PayAmount,
                OrderPayTime = order.OrderPayTime,
                TrackingNumber = order.OrderPacketInfoList == null ? null : string.Join(",", order.OrderPacketInfoList.Select(p => p.TrackingNumber).Where(t => !string.IsNullOrEmpty(t))),
                CreateTime = DateTime.Now,
                IsFile = true
            });
            return true;
        }

        private void SaveRecord(ArchiveOrderInfo info)
        {
            var db = RecordDb;
            lock (Db.GetLock(db.ConnectionString))
            using (var connection = Open(db))
            using (var command = new SQLiteCommand("insert or replace into ALI_ARCHIVE_RECORD (" + RecordColumns + ") values (@Year, @ShopId, @OrderId, @ChildIds, @BuyerName, @CountryCode, @CurrencyCode, @MergeFlag, @OrderBeginDate, @PayAmount, @OrderPayTime, @TrackingNumber, @CreateTime, @IsFile)", connection))
            {
                command.Parameters.AddWithValue("@Year", info.Year);
                // CurrentShop must be set, since its ShopId is read here.
                command.Parameters.AddWithValue("@ShopId", info.CurrentShop.ShopId);
                command.Parameters.AddWithValue("@OrderId", info.OrderId);
                // Child ids are stored comma-joined (for example, 11 and 12 become "11,12"), which
                // is the form the child-id search in QueryArchiveOrders expects.
                command.Parameters.AddWithValue("@ChildIds", info.ChildIds == null ? null : string.Join(",", info.ChildIds));
                command.Parameters.AddWithValue("@BuyerName", info.BuyerName);
                command.Parameters.AddWithValue("@CountryCode", info.CountryCode);
                command.Parameters.AddWithValue("@CurrencyCode", info.CurrencyCode);
                command.Parameters.AddWithValue("@MergeFlag", info.MergeFlag);
                command.Parameters.AddWithValue("@OrderBeginDate", info.OrderBeginDate);
                command.Parameters.AddWithValue("@PayAmount", info.PayAmount);
                // A missing pay time is bound as DBNull, which ReadRecords turns back into null.
                command.Parameters.AddWithValue("@OrderPayTime", (object)info.OrderPayTime ?? DBNull.Value);
                command.Parameters.AddWithValue("@TrackingNumber", info.TrackingNumber);
                command.Parameters.AddWithValue("@CreateTime", info.CreateTime);
                command.Parameters.AddWithValue("@IsFile", info.IsFile);
                command.ExecuteNonQuery();
            }
        }

        public List<ArchiveOrderInfo> QueryArchiveOrders(AliOrderArchiveSeach searchInfo, int index, int pageSize, out int total)
        {
            total = 0;
            // Without the record file nothing is opened and total stays 0.
            if (!File.Exists(RecordDb.DbPath))
                return new List<ArchiveOrderInfo>();
            // Starting from an always-true condition lets each filter simply append its own " and
            // ..." clause.
            var where = new StringBuilder(" where 1 = 1");
            using (var connection = Open(RecordDb))
            using (var command = new SQLiteCommand(connection))
            {
                if (searchInfo.Year > 0)
                {
                    where.Append(" and YEAR = @Year");
                    command.Parameters.AddWithValue("@Year", searchInfo.Year);
                }
                if (searchInfo.OrderIds != null)
                {
                    // 合并订单也按它的子订单号找到
                    var ors = new List<string>();
                    for (int i = 0; i < searchInfo.OrderIds.Length; i++)
                    {
                        // Wrapping CHILD_IDS in commas makes each id match exactly. For a stored
                        // "11,12" the text becomes ",11,12,", which matches "%,12,%" but not
                        // "%,1,%", so a merged order is found by any of its child ids.
                        ors.Add(string.Format("ORDER_ID = @Id{0} or (',' || CHILD_IDS || ',') like @Child{0}", i));
                        command.Parameters.AddWithValue("@Id" + i, searchInfo.OrderIds[i]);
                        command.Parameters.AddWithValue("@Child" + i, "%," + searchInfo.OrderIds[i] + ",%");
                    }
                    where.Append(ors.Count == 0 ? " and 1 = 0" : " and (" + string.Join(" or ", ors) + ")");
                }
                if (!string.IsNullOrWhiteSpace(searchInfo.CountryCode))
                {
                    where.Append(" and COUNTRY_CODE = @CountryCode");
                    command.Parameters.AddWithValue("@CountryCode", searchInfo.CountryCode.Trim());
                }
                if (!string.IsNullOrWhiteSpace(searchInfo.BuyerName))
                {
                    where.Append(" and BUYER_NAME like @BuyerName");
                    command.Parameters.AddWithValue("@BuyerName", "%" + searchInfo.BuyerName.Trim() + "%");
                }
                if (!string.IsNullOrWhiteSpace(searchInfo.TrackingNumber))
                {
                    where.Append(" and TRACKING_NUMBER like @TrackingNumber");
                    command.Parameters.AddWithValue("@TrackingNumber", "%" + searchInfo.TrackingNumber.Trim() + "%");
                }
                // 6: 付款时间，其余按下单时间
                string timeColumn = searchInfo.SelectedTypeTime == 6 ? "ORDER_PAY_TIME" : "ORDER_BEGIN_DATE";
                DateTime date;
                // Dates that do not parse under the current culture, including null, add no
                // filter; only the date part of a parsed value is used.
                if (DateTime.TryParse(searchInfo.BeginDate, out date))
                {
                    where.Append(" and " + timeColumn + " >= @BeginDate");
                    command.Parameters.AddWithValue("@BeginDate", date.Date);
                }
                if (DateTime.TryParse(searchInfo.EndDate, out date))
                {
                    where.Append(" and " + timeColumn + " < @EndDate");
                    // The end bound is exclusive at the next midnight, so the whole end day is
                    // included.
                    command.Parameters.AddWithValue("@EndDate", date.Date.AddDays(1));
                }
                // As with order ids, null shop ids mean no filter and an empty list matches
                // nothing; the ids are cast to int and written straight into the SQL text.
                if (searchInfo.ShopIds != null)
                {
                    where.Append(searchInfo.ShopIds.Count == 0 ? " and 1 = 0" : " and SHOP_ID in (" + string.Join(",", searchInfo.ShopIds.Select(s => (int)s)) + ")");
                }
                command.CommandText = "select count(*) from ALI_ARCHIVE_RECORD" + where;
                // The count uses the same where clause and parameters before paging, so total
                // covers all matching rows, not just this page.
                total = Convert.ToInt32(command.ExecuteScalar());
                command.CommandText = "select " + RecordColumns + " from ALI_ARCHIVE_RECORD" + where + " order by ORDER_BEGIN_DATE desc limit @Size offset @Offset";
                // The same command is reused; the paging parameters are added only now, after the
                // count has run.
                command.Parameters.AddWithValue("@Size", pageSize);
                // The offset is (index - 1) * pageSize, with an index below 1 treated as 1; for
                // example, index 3 with pageSize 20 skips 40 rows.
                command.Parameters.AddWithValue("@Offset", Math.Max(index - 1, 0) * pageSize);
                return ReadRecords(command);
            }
        }

        public List<ArchiveOrderInfo> QueryArchiveOrder()
        {
            if (!File.Exists(RecordDb.DbPath))
                return new List<ArchiveOrderInfo>();
            // Returns at most 100 summary rows from year 0 that are not IsFile, in no set order.
            using (var connection = Open(RecordDb))
            using (var command = new SQLiteCommand("select " + RecordColumns + " from ALI_ARCHIVE_RECORD where YEAR = 0 and IS_FILE = 0 limit 100", connection))
            {
                return ReadRecords(command);
            }
        }

        private static List<ArchiveOrderInfo> ReadRecords(SQLiteCommand command)
        {
            var list = new List<ArchiveOrderInfo>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // An empty or null CHILD_IDS yields an empty list, so a child-id list saved as
                    // null comes back as an empty list. Each comma-separated part is parsed with
                    // long.Parse.
                    string childIds = reader["CHILD_IDS"] as string;
                    // The shop is looked up through AppContext.FindShop by the stored SHOP_ID
                    // rather than restored from the database.
                    list.Add(new ArchiveOrderInfo
                    {
                        Year = Convert.ToInt32(reader["YEAR"]),
                        CurrentShop = AppContext.FindShop(Convert.ToInt64(reader["SHOP_ID"])),
                        OrderId = Convert.ToInt64(reader["ORDER_ID"]),
                        ChildIds = string.IsNullOrEmpty(childIds) ? new List<long>() : childIds.Split(',').Select(long.Parse).ToList(),
                        BuyerName = reader["BUYER_NAME"] as string,
                        CountryCode = reader["COUNTRY_CODE"] as string,
                        CurrencyCode = reader["CURRENCY_CODE"] as string,
                        MergeFlag = Convert.ToBoolean(reader["MERGE_FLAG"]),
                        OrderBeginDate = Convert.ToDateTime(reader["ORDER_BEGIN_DATE"]),
                        PayAmount = Convert.ToDouble(reader["PAY_AMOUNT"]),
                        OrderPayTime = reader["ORDER_PAY_TIME"] is DBNull ? (DateTime?)null : Convert.ToDateTime(reader["ORDER_PAY_TIME"]),
                        TrackingNumber = reader["TRACKING_NUMBER"] as string,
                        CreateTime = Convert.ToDateTime(reader["CREATE_TIME"]),
                        IsFile = Convert.ToBoolean(reader["IS_FILE"])
                    });
                }
            }
            return list;
        }

        public AliOrderTemp GetOrderById(int year, int shopId, long orderId)
        {
            var db = OrderDb(year);
            // Returns null before any connection is opened when that year has no file.
            if (!File.Exists(db.DbPath))
                return null;
            using (var connection = Open(db))
            using (var command = new SQLiteCommand("select DATA from ALI_ARCHIVE_ORDER where SHOP_ID = @ShopId and ORDER_ID = @OrderId", connection))
            {
                command.Parameters.AddWithValue("@ShopId", shopId);
                command.Parameters.AddWithValue("@OrderId", orderId);
                // A missing row and a null DATA value both give null here.
                string data = command.ExecuteScalar() as string;
                return string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<AliOrderTemp>(data);
            }
        }

        public void DeleteArchiveOrderRecord(int year, long orderId, int shopId)
        {
            var db = RecordDb;
            // Nothing happens when the record file does not exist.
            if (!File.Exists(db.DbPath))
                return;
            lock (Db.GetLock(db.ConnectionString))
            using (var connection = Open(db))
            using (var command = new SQLiteCommand("delete from ALI_ARCHIVE_RECORD where YEAR = @Year and SHOP_ID = @ShopId and ORDER_ID = @OrderId", connection))
            {
                command.Parameters.AddWithValue("@Year", year);
                command.Parameters.AddWithValue("@ShopId", shopId);
                command.Parameters.AddWithValue("@OrderId", orderId);
                // Only the row whose year, shop id and order id all match is removed.
                command.ExecuteNonQuery();
            }
        }

        public void DeleteArchiveOrder(int year, long orderId, int shopId)
        {
            var db = OrderDb(year);
            // Nothing happens when that year has no file.
            if (!File.Exists(db.DbPath))
                return;
            lock (Db.GetLock(db.ConnectionString))
            using (var connection = Open(db))
            using (var command = new SQLiteCommand("delete from ALI_ARCHIVE_ORDER where SHOP_ID = @ShopId and ORDER_ID = @OrderId", connection))
            {
                command.Parameters.AddWithValue("@ShopId", shopId);
                command.Parameters.AddWithValue("@OrderId", orderId);
                command.ExecuteNonQuery();
            }
        }
    }

    public partial class DALFactory
    {
        /// <summary>
        /// 订单归档库的数据层（Data/OrderArchive）。
        /// </summary>
        public IArchiveDAL CreateArchiveDAL()
        {
            // Each call returns a new instance that uses the default archive folder.
            return new ArchiveDAL();
        }
    }
}
