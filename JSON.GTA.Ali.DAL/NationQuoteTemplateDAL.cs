/*
 * Keeps nation quote templates in the AliNationalQuoteTemplate table of the database named by
 * DatabaseInfo.AliCommandDB, with one row per template keyed by the integer SeqId. The attribute
 * list is stored as JSON text in the Attrs column: SaveOrUpdate serializes it with Newtonsoft.Json
 * and GetAll deserializes it. A null list round-trips as null. Writes hold the lock from
 * Db.GetLock for the connection string, while reads take no lock.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 区域调价模板：公共库 AliCommon.db 的 AliNationalQuoteTemplate（044 的 AliCommon 建表），Attrs 为属性调价的 JSON
    /// </summary>
    public interface INationQuoteTemplateDAL
    {
        List<NewNationQuoteTemplate> GetAll();

        /// <summary>
        /// 没有 SeqId 的新建（随后带上 SeqId），有的改写
        /// </summary>
        bool SaveOrUpdate(NewNationQuoteTemplate template);

        /// <summary>
        /// 删除该编号的模板
        /// </summary>
        bool Delete(int seqId);
    }

    internal class NationQuoteTemplateDAL : INationQuoteTemplateDAL
    {
        private static string ConnectionString
        {
            get { return DatabaseInfo.AliCommandDB.ConnectionString; }
        }

        public List<NewNationQuoteTemplate> GetAll()
        {
            using (var connection = Db.Open(ConnectionString, null))
            {
                // Rows come back ordered by SeqId. A blank Attrs column yields null Attrs rather
                // than an empty array.
                return Db.Query(connection, "SELECT * FROM [AliNationalQuoteTemplate] ORDER BY [SeqId]").Rows.Cast<System.Data.DataRow>().Select(r => new NewNationQuoteTemplate
                {
                    SeqId = Db.Int(r, "SeqId"),
                    CategoryId = Db.LongN(r, "CategoryId"),
                    CategoryName = Db.Str(r, "CategoryName"),
                    TempName = Db.Str(r, "TempName"),
                    ConfigurationType = Db.Enum(r, "ConfigurationType", default(NationalQuoteConfigurationType)),
                    IsSelectCategory = Db.Bool(r, "IsSelectCategory"),
                    IsConverPrice = Db.Bool(r, "IsConverPrice"),
                    Attrs = string.IsNullOrWhiteSpace(Db.Str(r, "Attrs")) ? null : JsonConvert.DeserializeObject<NationQuoteAttrTemplate[]>(Db.Str(r, "Attrs")),
                }).ToList();
            }
        }

        public bool SaveOrUpdate(NewNationQuoteTemplate template)
        {
            // Insert and update use the same set of columns. SeqId is left out of the values and
            // appears only in the update's WHERE clause.
            var values = new Dictionary<string, object>
            {
                { "CategoryId", template.CategoryId }, { "CategoryName", template.CategoryName }, { "TempName", template.TempName },
                { "ConfigurationType", template.ConfigurationType }, { "IsSelectCategory", template.IsSelectCategory },
                { "IsConverPrice", template.IsConverPrice }, { "Attrs", template.Attrs == null ? null : JsonConvert.SerializeObject(template.Attrs) },
            };
            lock (Db.GetLock(ConnectionString))
            {
                using (var connection = Db.Open(ConnectionString, null))
                {
                    // A SeqId above 0 updates that row and returns true only if a row changed, so
                    // a SeqId that no longer exists returns false and inserts nothing. A SeqId of
                    // 0 or less inserts a new row and writes the id that InsertRow returns back
                    // onto template.
                    if (template.SeqId > 0)
                        return Db.UpdateRow(connection, "AliNationalQuoteTemplate", values, "[SeqId] = @SeqId", new { template.SeqId }) > 0;
                    template.SeqId = (int)Db.InsertRow(connection, "AliNationalQuoteTemplate", values);
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns false when no row has that SeqId.
        /// </summary>
        public bool Delete(int seqId)
        {
            lock (Db.GetLock(ConnectionString))
            {
                using (var connection = Db.Open(ConnectionString, null))
                    return Db.Execute(connection, "DELETE FROM [AliNationalQuoteTemplate] WHERE [SeqId] = @SeqId", new { SeqId = seqId }) > 0;
            }
        }
    }
}
