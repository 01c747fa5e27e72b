/*
 * Persists a shop's marketing promotions in the ALI_PROMOTION table of the product database whose
 * connection string comes from the OnlineShop passed at construction. Every method opens a fresh
 * connection through Db.Open, passing the name held in Script. The two writing methods hold the
 * lock that Db.GetLock returns for that connection string, so writes to the same database wait for
 * each other; reads take no lock. Row turns a promotion into column values for both writes, and
 * GetPromotions maps the columns back, with enums stored as their integer values.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺的营销活动（产品库的 ALI_PROMOTION 表，建表脚本 Marketing.txt）
    /// </summary>
    public interface IMarketingDAL
    {
        /// <summary>
        /// 本地保存的全部活动，开始时间新的在前
        /// </summary>
        IList<MarketingPromotion> GetPromotions();

        /// <summary>
        /// 以下载到的活动替换这些类型的本地活动
        /// </summary>
        void ReplacePromotions(PromotionType[] types, IEnumerable<MarketingPromotion> promotions);

        /// <summary>
        /// 保存（新增或覆盖）一个活动
        /// </summary>
        void Save(MarketingPromotion promotion);
    }

    internal class MarketingDAL : IMarketingDAL
    {
        /// <summary>
        /// This name is handed to Db.Open alongside the connection string on every call in this
        /// class.
        /// </summary>
        internal const string Script = "JSON.GTA.Ali.DAL.Marketing.txt";
        private readonly OnlineShop _shop;

        public MarketingDAL(OnlineShop shop)
        {
            _shop = shop;
        }

        public IList<MarketingPromotion> GetPromotions()
        {
            using (var connection = Db.Open(_shop.ProductConnectionString, Script))
            {
                // A null START_TIME or END_TIME becomes default(DateTime), which is
                // DateTime.MinValue, instead of failing. That value therefore stands for a missing
                // time in the results.
                return Db.Query(connection, "SELECT * FROM [ALI_PROMOTION] ORDER BY [START_TIME] DESC").Rows.Cast<DataRow>().Select(r => new MarketingPromotion
                {
                    PromotionId = Db.Long(r, "PROMOTION_ID"),
                    PromotionName = Db.Str(r, "PROMOTION_NAME"),
                    MarketingType = (PromotionType)Db.Int(r, "PROMOTION_TYPE"),
                    Status = (PromotionStatus)Db.Int(r, "STATUS"),
                    StartTime = Db.Date(r, "START_TIME") ?? default(System.DateTime),
                    EndTime = Db.Date(r, "END_TIME") ?? default(System.DateTime),
                    ProductCount = Db.Int(r, "PRODUCT_COUNT"),
                }).ToList();
            }
        }

        /// <summary>
        /// Runs as one transaction: it first deletes every stored promotion of the listed types,
        /// then inserts the given ones, and commits only after all statements succeed. If any
        /// statement throws, the transaction is disposed without a commit and rolls back, leaving
        /// the table as it was. Promotions whose type is not in types are inserted as well, and an
        /// empty types array deletes nothing.
        /// </summary>
        public void ReplacePromotions(PromotionType[] types, IEnumerable<MarketingPromotion> promotions)
        {
            lock (Db.GetLock(_shop.ProductConnectionString))
            using (var connection = Db.Open(_shop.ProductConnectionString, Script))
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var type in types)
                    Db.Execute(connection, "DELETE FROM [ALI_PROMOTION] WHERE [PROMOTION_TYPE] = @type", new { type = (int)type }, transaction);
                foreach (var promotion in promotions)
                    Db.InsertRow(connection, "ALI_PROMOTION", Row(promotion), transaction, true);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Writes a single promotion under the same lock but outside any transaction, passing
        /// InsertRow the same arguments that ReplacePromotions uses.
        /// </summary>
        public void Save(MarketingPromotion promotion)
        {
            lock (Db.GetLock(_shop.ProductConnectionString))
            using (var connection = Db.Open(_shop.ProductConnectionString, Script))
                Db.InsertRow(connection, "ALI_PROMOTION", Row(promotion), null, true);
        }

        /// <summary>
        /// The dictionary keys must match the column names that GetPromotions reads. Enums are
        /// stored as int so they can be cast back there.
        /// </summary>
        private static Dictionary<string, object> Row(MarketingPromotion promotion)
        {
            return new Dictionary<string, object>
            {
                { "PROMOTION_ID", promotion.PromotionId },
                { "PROMOTION_NAME", promotion.PromotionName },
                { "PROMOTION_TYPE", (int)promotion.MarketingType },
                { "STATUS", (int)promotion.Status },
                { "START_TIME", promotion.StartTime },
                { "END_TIME", promotion.EndTime },
                { "PRODUCT_COUNT", promotion.ProductCount },
            };
        }
    }
}
