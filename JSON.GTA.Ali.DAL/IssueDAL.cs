/*
 * Stores disputes in the IssueInfo table of one database whose connection string is given at
 * construction. GetAll reads every row newest first, gets each row's shop through the caller's
 * shopOf and rebuilds its marks with MSOrderDAL.ParseMarks. Save updates the downloaded columns of
 * an existing dispute and writes the local Mark and LocalRemake columns only when it inserts;
 * UpdateMarks and UpdateLocalRemark change those two columns afterwards. Writes hold Db.GetLock
 * for the connection string, while GetAll reads without it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 纠纷单的本地库（AliIssue.db 的 IssueInfo 表，库由程序启动时的维护程序（AliIssueDB）建立和升级）
    /// </summary>
    public interface IIssueDAL
    {
        /// <summary>
        /// 全部纠纷单；shopOf 由店铺编号给出店铺（找不到店铺的纠纷单不取），标签按 marks 还原
        /// </summary>
        IList<AliIssueInfo> GetAll(Func<long, OnlineShop> shopOf, MemberMark[] marks);

        /// <summary>
        /// 保存（新增或覆盖）纠纷单；本地的标签和客服备注不被下载的数据覆盖
        /// </summary>
        void Save(AliIssueInfo issue);

        void Delete(long issueId);

        void UpdateMarks(AliIssueInfo issue);

        void UpdateLocalRemark(long issueId, string remark);
    }

    internal class IssueDAL : IIssueDAL
    {
        /// <summary>
        /// Every method opens its own connection from this string, calling Db.Open with a null
        /// script argument.
        /// </summary>
        private readonly string _connectionString;

        public IssueDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        public IList<AliIssueInfo> GetAll(Func<long, OnlineShop> shopOf, MemberMark[] marks)
        {
            var result = new List<AliIssueInfo>();
            using (var connection = Db.Open(_connectionString, null))
            {
                // A row whose shop lookup returns null is left out rather than returned without a
                // shop, so disputes of an unknown shop stay in the table but are not listed.
                foreach (DataRow row in Db.Query(connection, "SELECT * FROM [IssueInfo] ORDER BY [GmtCreate] DESC").Rows)
                {
                    OnlineShop shop = shopOf(Db.Long(row, "ShopID"));
                    if (shop != null)
                        result.Add(Read(row, shop, marks));
                }
            }
            return result;
        }

        public void Save(AliIssueInfo issue)
        {
            // The status is stored by name through ToString. Mark and LocalRemake are absent from
            // this dictionary, so updating an existing dispute leaves its local marks and remark
            // as they were.
            var values = new Dictionary<string, object>
            {
                { "IssueID", issue.IssueID }, { "ShopID", issue.CurrentShop.ShopId }, { "OrderID", issue.OrderID }, { "ChildOrderID", issue.ChildOrderID },
                { "IssueStatus", issue.IssueStatus.ToString() }, { "GmtModified", issue.GmtModified }, { "GmtCreate", issue.GmtCreate },
                { "LimitRefundAmount", issue.LimitRefundAmount }, { "LimitRefundAmountCurrencyCode", issue.LimitRefundAmountCurrencyCode },
                { "LimitRefundLocalAmount", issue.LimitRefundLocalAmount }, { "ActualRefundAmount", issue.ActualRefundAmount },
                { "BuyerName", issue.BuyerName }, { "BuyerID", issue.BuyerID }, { "BuyerMobile", issue.BuyerMobile }, { "BuyerPhone", issue.BuyerPhone },
                { "Country", issue.Country }, { "CountryName", issue.CountryName }, { "ReceiptCountry", issue.ReceiptCountry },
                { "ProductID", issue.ProductID }, { "ProductName", issue.ProductName }, { "ProductImageURI", issue.ProductImageURI }, { "ProductURI", issue.ProductURI },
                { "ProductAmount", issue.ProductAmount }, { "ProductQuantity", issue.ProductQuantity }, { "SkuCode", issue.SkuCode }, { "SkuProperties", issue.SkuProperties },
                { "ProductUnit", issue.ProductUnit }, { "LotNum", issue.LotNum }, { "ReasonChinese", issue.ReasonChinese }, { "ReasonEnglish", issue.ReasonEnglish },
                { "TrackNumber", issue.TrackNumber }, { "LogisticsType", issue.LogisticsType }, { "AfterSaleWarranty", issue.AfterSaleWarranty },
                { "BuyerReturnLogisticsCompany", issue.BuyerReturnLogisticsCompany }, { "BuyerReturnLogisticsLpNo", issue.BuyerReturnLogisticsLpNo },
                { "SendGoodsTime", issue.SendGoodsTime }, { "ExpiredDate", issue.ExpiredDate },
            };
            // The lock is held across the update and the possible insert. Two saves that share
            // this lock therefore cannot both find no row and insert the same IssueID twice.
            lock (Db.GetLock(_connectionString))
            using (var connection = Db.Open(_connectionString, null))
            {
                // Zero changed rows means the dispute is not stored yet, so it is inserted
                // instead.
                if (Db.UpdateRow(connection, "IssueInfo", values, "[IssueID] = @id", new { id = issue.IssueID }) == 0)
                {
                    // Only a new row takes its marks and remark from the object being saved.
                    values["Mark"] = MSOrderDAL.MarksToString(issue.Marks);
                    values["LocalRemake"] = issue.LocalRemake;
                    Db.InsertRow(connection, "IssueInfo", values);
                }
            }
        }

        public void Delete(long issueId)
        {
            lock (Db.GetLock(_connectionString))
            using (var connection = Db.Open(_connectionString, null))
                Db.Execute(connection, "DELETE FROM [IssueInfo] WHERE [IssueID] = @id", new { id = issueId });
        }

        public void UpdateMarks(AliIssueInfo issue)
        {
            lock (Db.GetLock(_connectionString))
            using (var connection = Db.Open(_connectionString, null))
                Db.Execute(connection, "UPDATE [IssueInfo] SET [Mark] = @mark WHERE [IssueID] = @id", new { mark = MSOrderDAL.MarksToString(issue.Marks), id = issue.IssueID });
        }

        /// <summary>
        /// A null remark is stored as an empty string, so the column never reads back null from
        /// this call.
        /// </summary>
        public void UpdateLocalRemark(long issueId, string remark)
        {
            lock (Db.GetLock(_connectionString))
            using (var connection = Db.Open(_connectionString, null))
                Db.Execute(connection, "UPDATE [IssueInfo] SET [LocalRemake] = @remark WHERE [IssueID] = @id", new { remark = remark ?? string.Empty, id = issueId });
        }

        /// <summary>
        /// Builds a dispute from one row. Missing GmtModified or GmtCreate become
        /// DateTime.MinValue, while SendGoodsTime and ExpiredDate stay nullable.
        /// </summary>
        private static AliIssueInfo Read(DataRow row, OnlineShop shop, MemberMark[] marks)
        {
            return new AliIssueInfo(shop)
            {
                IssueID = Db.Long(row, "IssueID"),
                OrderID = Db.Long(row, "OrderID"),
                ChildOrderID = Db.Long(row, "ChildOrderID"),
                IssueStatus = ParseStatus(Db.Str(row, "IssueStatus")),
                GmtModified = Db.Date(row, "GmtModified") ?? DateTime.MinValue,
                GmtCreate = Db.Date(row, "GmtCreate") ?? DateTime.MinValue,
                LimitRefundAmount = Db.Dbl(row, "LimitRefundAmount"),
                LimitRefundAmountCurrencyCode = Db.Str(row, "LimitRefundAmountCurrencyCode"),
                LimitRefundLocalAmount = Db.Dbl(row, "LimitRefundLocalAmount"),
                ActualRefundAmount = Db.Dbl(row, "ActualRefundAmount"),
                BuyerName = Db.Str(row, "BuyerName"),
                BuyerID = Db.Str(row, "BuyerID"),
                BuyerMobile = Db.Str(row, "BuyerMobile"),
                BuyerPhone = Db.Str(row, "BuyerPhone"),
                Country = Db.Str(row, "Country"),
                CountryName = Db.Str(row, "CountryName"),
                ReceiptCountry = Db.Str(row, "ReceiptCountry"),
                ProductID = Db.Long(row, "ProductID"),
                ProductName = Db.Str(row, "ProductName"),
                ProductImageURI = Db.Str(row, "ProductImageURI"),
                ProductURI = Db.Str(row, "ProductURI"),
                ProductAmount = Db.Dbl(row, "ProductAmount"),
                ProductQuantity = Db.Int(row, "ProductQuantity"),
                SkuCode = Db.Str(row, "SkuCode"),
                SkuProperties = Db.Str(row, "SkuProperties"),
                ProductUnit = Db.Str(row, "ProductUnit"),
                LotNum = Db.Int(row, "LotNum"),
                ReasonChinese = Db.Str(row, "ReasonChinese"),
                ReasonEnglish = Db.Str(row, "ReasonEnglish"),
                TrackNumber = Db.Str(row, "TrackNumber"),
                LogisticsType = Db.Str(row, "LogisticsType"),
                AfterSaleWarranty = Db.Bool(row, "AfterSaleWarranty"),
                BuyerReturnLogisticsCompany = Db.Str(row, "BuyerReturnLogisticsCompany"),
                BuyerReturnLogisticsLpNo = Db.Str(row, "BuyerReturnLogisticsLpNo"),
                SendGoodsTime = Db.Date(row, "SendGoodsTime"),
                ExpiredDate = Db.Date(row, "ExpiredDate"),
                Marks = MSOrderDAL.ParseMarks(Db.Str(row, "Mark"), marks),
                LocalRemake = Db.Str(row, "LocalRemake"),
            };
        }

        /// <summary>
        /// 状态存为名称（033 的写法）；旧数据的数值也认
        /// </summary>
        private static AliIssueStatusEnum ParseStatus(string text)
        {
            // TryParse with ignoreCase accepts the stored name in any letter case and also a
            // numeric string. Text it cannot parse falls back to WAIT_SELLER_CONFIRM_REFUND
            // instead of throwing.
            AliIssueStatusEnum status;
            return Enum.TryParse(text, true, out status) ? status : AliIssueStatusEnum.WAIT_SELLER_CONFIRM_REFUND;
        }
    }
}
