/*
 * Reads and replaces the shop's stored freight templates in the product store. ReadAllFreight maps
 * every row of the table to a template. SaveAllFreight empties the table and inserts the given
 * list inside one transaction while holding the store's lock, so after a committed save the table
 * holds only the passed templates.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.DAL
{
    public partial interface IProductDAL
    {
        /// <summary>
        /// 运费模板
        /// </summary>
        IList<AliFreightTemplate> ReadAllFreight();

        /// <summary>
        /// 以这些运费模板换掉本地的全部运费模板
        /// </summary>
        void SaveAllFreight(IList<AliFreightTemplate> templates);
    }

    /// <summary>
    /// 运费模板：店铺商品库的 ALI_FREIGHT_TEMPLATE（033 的 DALFreightTemplate 的表）
    /// </summary>
    internal partial class ProductDAL
    {
        public IList<AliFreightTemplate> ReadAllFreight()
        {
            using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
            {
                return Db.Query(connection, "SELECT [TEMPLATE_ID],[NAME],[IS_DEFAULT] FROM [ALI_FREIGHT_TEMPLATE]").Rows.Cast<System.Data.DataRow>()
                    .Select(r => new AliFreightTemplate { ID = Db.Long(r, "TEMPLATE_ID"), Name = Db.Str(r, "NAME"), IsDefault = Db.Bool(r, "IS_DEFAULT") }).ToList();
            }
        }

        public void SaveAllFreight(IList<AliFreightTemplate> templates)
        {
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                using (var transaction = connection.BeginTransaction())
                {
                    // Clearing first makes this a full replacement, so templates missing from the
                    // list disappear. If anything throws before Commit, the transaction is
                    // disposed uncommitted and the old rows remain.
                    Db.Execute(connection, "DELETE FROM [ALI_FREIGHT_TEMPLATE]", null, transaction);
                    // A null list counts as empty, so the save just clears the table. The trailing
                    // true is the same flag that ProductDetailModuleDAL.Write passes as replace.
                    foreach (var template in templates ?? new List<AliFreightTemplate>())
                        Db.InsertRow(connection, "ALI_FREIGHT_TEMPLATE", new Dictionary<string, object> { { "TEMPLATE_ID", template.ID }, { "NAME", template.Name }, { "IS_DEFAULT", template.IsDefault } }, transaction, true);
                    transaction.Commit();
                }
            }
        }
    }
}
