/*
 * Stores and reads pickup handover records in a local SQLite database. Each record is one row in
 * ReceiptRecord. Each of its packages is a row in PackageRecord, whose Data column holds the whole
 * package as JSON beside a few copied columns used for lookups. Writes take a lock got from Db for
 * the connection string and run in one transaction, so a receipt row and its package rows are
 * committed together. Reads load the current member's receipts, attach packages by ReceiptId, then
 * filter and page in memory. The member scope comes from AppContext, so records are listed only
 * for the member whose ID they carry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.SubmitRecord;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 菜鸟揽收交接单的本地记录（ReceiptRecord.db，044 ReceiptRecord 维护的表，本类的脚本 ReceiptRecord.txt 补齐它读写的列）。
    /// 包裹一行一个，整条包裹记录以 JSON 存在 Data 列，物流单号、状态等另存列以便查询。
    /// </summary>
    public class ReceiptRecordDAL : IReceiptRecordDAL
    {
        /// <summary>
        /// Resource name passed to Db.Open with every connection; per the class summary, the script
        /// adds the columns this class reads and writes.
        /// </summary>
        internal const string Script = "JSON.GTA.Ali.DAL.ReceiptRecord.txt";

        /// <summary>
        /// 交接单按会员分开；没有登录的会员时为 0
        /// </summary>
        private static int MemberId
        {
            // Falls back to 0 so saving and listing still work before login; AppContext.MemberId
            // itself reads OnlineAccount without a null check.
            get { return AppContext.OnlineAccount == null ? 0 : AppContext.MemberId; }
        }

        private readonly string _connectionString;

        public ReceiptRecordDAL()
            : this(DatabaseInfo.ReceiptRecordDB.ConnectionString)
        {
        }

        public ReceiptRecordDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Inserts a new receipt and its packages, then writes the generated values back onto the
        /// object: CreateTime when unset, Number, Id, and each package's PackageRecordId. Returns
        /// true or throws, and nothing is committed if an insert fails.
        /// </summary>
        public bool SaveReceiptRecord(AliReceiptRecord aliReceiptRecord)
        {
            if (aliReceiptRecord == null)
                throw new ArgumentNullException("aliReceiptRecord");
            lock (Db.GetLock(_connectionString))
            {
                using (var connection = Db.Open(_connectionString, Script))
                using (var transaction = connection.BeginTransaction())
                {
                    // Set before ToRow so the stored row carries the same creation time as the
                    // object.
                    if (aliReceiptRecord.CreateTime == DateTime.MinValue)
                        aliReceiptRecord.CreateTime = DateTime.Now;
                    var row = ToRow(aliReceiptRecord);
                    // Number is a per-member running number: the highest existing one plus one,
                    // read inside the transaction and under the lock. Example: member rows
                    // numbered 1, 2 and 5 give 6, and no rows give IFNULL(NULL, 0) + 1 = 1. A
                    // nonzero Number is kept as given.
                    if (aliReceiptRecord.Number == 0)
                        aliReceiptRecord.Number = Convert.ToInt32(Db.Scalar(connection, "SELECT IFNULL(MAX([Number]), 0) + 1 FROM [ReceiptRecord] WHERE [MemberID] = @MemberID", new { MemberID = MemberId }, transaction));
                    // ToRow leaves out Number, so it is added here once it has been settled.
                    row["Number"] = aliReceiptRecord.Number;
                    // The new row ID must be on the object before SavePackages runs, because
                    // SavePackages copies receipt.Id into each package's ReceiptId.
                    aliReceiptRecord.Id = (int)Db.InsertRow(connection, "ReceiptRecord", row, transaction);
                    SavePackages(connection, aliReceiptRecord, transaction);
                    transaction.Commit();
                }
            }
            return true;
        }

        /// <summary>
        /// Rewrites the receipt row found by Id and replaces its packages. Returns false when no
        /// row has that Id; leaving the using block without Commit disposes the transaction, which
        /// rolls it back.
        /// </summary>
        public bool UpdateReceiptRecord(AliReceiptRecord aliReceiptRecord)
        {
            if (aliReceiptRecord == null)
                throw new ArgumentNullException("aliReceiptRecord");
            lock (Db.GetLock(_connectionString))
            {
                using (var connection = Db.Open(_connectionString, Script))
                using (var transaction = connection.BeginTransaction())
                {
                    // ToRow takes MemberID from the current login, so an update also stamps the
                    // record with the member who is logged in now.
                    var row = ToRow(aliReceiptRecord);
                    row["Number"] = aliReceiptRecord.Number;
                    if (Db.UpdateRow(connection, "ReceiptRecord", row, "[Id] = @Id", new { Id = aliReceiptRecord.Id }, transaction) == 0)
                        return false;
                    // Packages are deleted and inserted again rather than matched, so every update
                    // gives each package a new PackageRecordId.
                    Db.Execute(connection, "DELETE FROM [PackageRecord] WHERE [ReceiptId] = @Id", new { Id = aliReceiptRecord.Id }, transaction);
                    SavePackages(connection, aliReceiptRecord, transaction);
                    transaction.Commit();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns one page of the current member's receipts, newest Id first, with packages
        /// attached. The filter is applied before paging, so the total passed to ListResult is the
        /// number of matches, not the number of rows.
        /// </summary>
        public ListResult<AliReceiptRecord> GetAliReceiptRecords(int pageIndex, int pageSize, ReceiptFilter receiptFilter)
        {
            using (var connection = Db.Open(_connectionString, Script))
            {
                var receipts = new List<AliReceiptRecord>();
                foreach (DataRow row in Db.Query(connection, "SELECT * FROM [ReceiptRecord] WHERE [MemberID] = @MemberID ORDER BY [Id] DESC", new { MemberID = MemberId }).Rows)
                    receipts.Add(FromRow(row));
                // All package rows are read in one query and grouped by ReceiptId; ordering by Id
                // keeps each receipt's packages in insertion order. Groups whose ReceiptId matches
                // no listed receipt are never looked up.
                var packages = Db.Query(connection, "SELECT [ReceiptId], [Id], [Data] FROM [PackageRecord] ORDER BY [Id]", null).Rows.Cast<DataRow>()
                    .GroupBy(r => Db.Long(r, "ReceiptId"))
                    .ToDictionary(g => g.Key, g => g.Select(ReadPackage).ToArray());
                foreach (var receipt in receipts)
                {
                    PackageRecord[] items;
                    // A receipt with no package rows gets an empty array, never null, so Matches
                    // and callers can enumerate it directly.
                    receipt.PackageRecords = packages.TryGetValue(receipt.Id, out items) ? items : new PackageRecord[0];
                }
                var matched = receipts.Where(r => Matches(r, receiptFilter)).ToArray();
                // Out-of-range paging values are corrected, not rejected. A pageIndex below 1
                // becomes 1, and a pageSize below 1 puts all matches on one page, with a size of
                // at least 1. Example: 25 matches, pageIndex 3 and pageSize 10 skip 20 and return
                // the last 5.
                if (pageIndex < 1)
                    pageIndex = 1;
                if (pageSize < 1)
                    pageSize = Math.Max(1, matched.Length);
                return new ListResult<AliReceiptRecord>(matched.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToArray(), pageIndex, pageSize, matched.Length);
            }
        }

        /// <summary>
        /// True when any package row in the database, under any receipt or member, has this LPL
        /// number.
        /// </summary>
        public bool GetPackageRecord(string LPLNumber)
        {
            using (var connection = Db.Open(_connectionString, Script))
                return Convert.ToInt64(Db.Scalar(connection, "SELECT COUNT(*) FROM [PackageRecord] WHERE [LPLNumber] = @Number", new { Number = LPLNumber })) > 0;
        }

        /// <summary>
        /// Like GetPackageRecord, but counts only rows whose IsSubmitted column is 1.
        /// </summary>
        public bool CheckIsSubmitted(string lplNumber)
        {
            using (var connection = Db.Open(_connectionString, Script))
                return Convert.ToInt64(Db.Scalar(connection, "SELECT COUNT(*) FROM [PackageRecord] WHERE [LPLNumber] = @Number AND [IsSubmitted] = 1", new { Number = lplNumber })) > 0;
        }

        /// <summary>
        /// All criteria that are set must hold. A package criterion passes when at least one
        /// package meets it, and different criteria may be met by different packages. A null filter
        /// matches everything, and a receipt without packages fails every package-only criterion.
        /// </summary>
        private static bool Matches(AliReceiptRecord receipt, ReceiptFilter filter)
        {
            if (filter == null)
                return true;
            var packages = receipt.PackageRecords ?? new PackageRecord[0];
            if (filter.CurrentShop != null && !packages.Any(p => p.CurrentShopId == filter.CurrentShop.ShopId))
                return false;
            // PleaseChoose and Unknown both skip the warehouse criterion.
            if (filter.LanShouWarehouse != CaiNiaoHandoverType.PleaseChoose && filter.LanShouWarehouse != CaiNiaoHandoverType.Unknown
                && !packages.Any(p => p.LanShouWarehouse == filter.LanShouWarehouse))
                return false;
            // The filter value may be a warehouse name or its ID, so both package fields are
            // compared.
            if (!string.IsNullOrWhiteSpace(filter.TransferOfWarehouse) && !packages.Any(p => p.TransferOfWarehouse == filter.TransferOfWarehouse || p.TransferOfWarehouseID == filter.TransferOfWarehouse))
                return false;
            if (!string.IsNullOrWhiteSpace(filter.SearchValue))
            {
                string value = filter.SearchValue.Trim();
                // Case-insensitive substring test on the trimmed search text; null or empty fields
                // never match. Example: searching " lp12 " matches an LPL number containing
                // "LP12".
                Func<string, bool> has = s => !string.IsNullOrEmpty(s) && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                // The search passes when the text appears in the receipt's tracking numbers or
                // handover content code, or in any package's LPL number, packager ID, order number
                // or order ID.
                if (!has(receipt.TrackingNumber) && !has(receipt.DomesticTrackingNo)
                    && !(receipt.HandoverData != null && has(receipt.HandoverData.HandoverContentCode))
                    && !packages.Any(p => has(p.LPLNumber) || has(p.PackagerID) || has(p.OrderNumber) || has(p.OrderID.ToString())))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts one PackageRecord row per package and writes the new row ID into
        /// PackageRecordId. receipt.Id must already hold the stored receipt's ID, and a null
        /// package list inserts nothing.
        /// </summary>
        private static void SavePackages(SQLiteConnection connection, AliReceiptRecord receipt, SQLiteTransaction transaction)
        {
            foreach (var package in receipt.PackageRecords ?? new PackageRecord[0])
            {
                // Only these columns are queried directly; ReadPackage rebuilds the package from
                // Data alone. ExceptionCode is stored as its ToString text and the two states as
                // byte values.
                var row = new Dictionary<string, object>
                {
                    { "ReceiptId", receipt.Id },
                    { "ShopID", package.CurrentShopId },
                    { "ExceptionCode", package.ExceptionCode.ToString() },
                    { "MaxState", (byte)package.MaxState },
                    { "MinState", (byte)package.MinState },
                    { "LPLNumber", package.LPLNumber },
                    { "PackagerID", package.PackagerID },
                    { "OrderID", package.OrderID },
                    { "IsSubmitted", package.IsSubmitted },
                    { "Data", JsonConvert.SerializeObject(package) },
                };
                package.PackageRecordId = (int)Db.InsertRow(connection, "PackageRecord", row, transaction);
            }
        }

        private static PackageRecord ReadPackage(DataRow row)
        {
            // A null Data column deserialises "{}" into a default package. PackageRecordId is then
            // taken from the row's Id, because the JSON was serialised before the ID was assigned.
            var package = JsonConvert.DeserializeObject<PackageRecord>(Db.Str(row, "Data") ?? "{}") ?? new PackageRecord();
            package.PackageRecordId = Db.Int(row, "Id");
            // CurrentShop is relinked to the matching shop object in AssociatedShops by
            // CurrentShopId; when no such shop is there, the deserialised value stays.
            var shop = AppContext.AssociatedShops == null ? null : AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == package.CurrentShopId);
            if (shop != null)
                package.CurrentShop = shop;
            return package;
        }

        /// <summary>
        /// Flattens a receipt into column values for insert or update. Id and Number are left out,
        /// and callers add Number. Null nested objects become NULL columns. Addresses are stored
        /// both as an ID and as full JSON, and the domestic carrier as name, ID and code. An unset
        /// LanShouTime (DateTime.MinValue) is stored as NULL, which FromRow maps back to MinValue.
        /// </summary>
        private static Dictionary<string, object> ToRow(AliReceiptRecord value)
        {
            var handover = value.HandoverData;
            var domestic = value.WlbDomesticLogistic;
            return new Dictionary<string, object>
            {
                { "MemberID", MemberId },
                { "HandoverOrderId", handover == null ? (object)null : handover.HandoverOrderId },
                { "HandoverContentCode", handover == null ? null : handover.HandoverContentCode },
                { "HandoverContentId", handover == null ? (object)null : handover.HandoverContentId },
                { "TrackingNumber", value.TrackingNumber },
                { "PickupAddressID", value.PickupAddress == null ? (object)null : value.PickupAddress.AddressId },
                { "ReturnAddressID", value.ReturnAddress == null ? (object)null : value.ReturnAddress.AddressId },
                { "PickupAddress", value.PickupAddress == null ? null : JsonConvert.SerializeObject(value.PickupAddress) },
                { "ReturnAddress", value.ReturnAddress == null ? null : JsonConvert.SerializeObject(value.ReturnAddress) },
                { "AppointmentType", (byte)value.AppointmentType },
                { "Quantity", value.Quantity },
                { "DomesticLogisticsCompany", domestic == null ? null : domestic.Name },
                { "DomesticLogisticsCompanyId", domestic == null ? (object)null : domestic.Id },
                { "DomesticLogisticsCompanyCode", domestic == null ? null : domestic.Code },
                { "DomesticTrackingNo", value.DomesticTrackingNo },
                { "PackageCount", value.PackageCount },
                { "EstimateWeight", value.EstimateWeight },
                { "PracticalWeight", value.PracticalWeight },
                { "EstimatePrice", value.EstimatePrice },
                { "PracticalPrice", value.PracticalPrice },
                { "CreateTime", value.CreateTime },
                { "LanShouTime", value.LanShouTime == DateTime.MinValue ? (object)null : value.LanShouTime },
                { "State", (byte)value.State },
                { "Message", value.Message },
            };
        }

        /// <summary>
        /// The inverse of ToRow. The enum columns are read with AppointmentType.bigbag and
        /// CaiNiaoHandoverBigPackState.none passed to Db.Enum as fallbacks, and NULL dates become
        /// DateTime.MinValue.
        /// </summary>
        private static AliReceiptRecord FromRow(DataRow row)
        {
            var receipt = new AliReceiptRecord
            {
                Id = Db.Int(row, "Id"),
                Number = Db.Int(row, "Number"),
                TrackingNumber = Db.Str(row, "TrackingNumber"),
                AppointmentType = Db.Enum(row, "AppointmentType", AppointmentType.bigbag),
                DomesticTrackingNo = Db.Str(row, "DomesticTrackingNo"),
                EstimateWeight = Db.Dbl(row, "EstimateWeight"),
                PracticalWeight = Db.Dbl(row, "PracticalWeight"),
                EstimatePrice = Db.Dbl(row, "EstimatePrice"),
                PracticalPrice = Db.Dbl(row, "PracticalPrice"),
                CreateTime = Db.Date(row, "CreateTime") ?? DateTime.MinValue,
                LanShouTime = Db.Date(row, "LanShouTime") ?? DateTime.MinValue,
                State = Db.Enum(row, "State", CaiNiaoHandoverBigPackState.none),
                Message = Db.Str(row, "Message"),
            };
            // HandoverData is rebuilt only when the content code or the order ID is present, so a
            // receipt saved without one reads back with null, as ToRow wrote it.
            if (Db.Has(row, "HandoverContentCode") || Db.LongN(row, "HandoverOrderId") != null)
            {
                receipt.HandoverData = new CaiNiaoHandoverData
                {
                    HandoverOrderId = Db.Long(row, "HandoverOrderId"),
                    HandoverContentCode = Db.Str(row, "HandoverContentCode"),
                    HandoverContentId = Db.Long(row, "HandoverContentId"),
                };
            }
            // Addresses come back from their JSON columns; the address ID columns are not read
            // here.
            string pickup = Db.Str(row, "PickupAddress"), ret = Db.Str(row, "ReturnAddress");
            if (!string.IsNullOrEmpty(pickup))
                receipt.PickupAddress = JsonConvert.DeserializeObject<Address>(pickup);
            if (!string.IsNullOrEmpty(ret))
                receipt.ReturnAddress = JsonConvert.DeserializeObject<Address>(ret);
            // The carrier object is rebuilt only when its ID column is not NULL.
            long? companyId = Db.LongN(row, "DomesticLogisticsCompanyId");
            if (companyId != null)
                receipt.WlbDomesticLogistic = new WlbDomesticLogistics(companyId.Value, Db.Str(row, "DomesticLogisticsCompany"), Db.Str(row, "DomesticLogisticsCompanyCode"));
            receipt.Quantity = Db.Int(row, "Quantity");
            return receipt;
        }
    }
}
