using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺商品库：表 ALI_PRODUCT，PRODUCT_ID 为线上编号，ONLINE_STATE 为 ProductOnlineState
    /// </summary>
    internal partial class ProductDAL : IProductDAL
    {
        public ProductDAL(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public void OnlineAeProducts(long[] productIds)
        {
            SetOnlineState(productIds, ProductOnlineState.onSelling);
        }

        public void OfflineAeProducts(long[] productIds)
        {
            SetOnlineState(productIds, ProductOnlineState.offline);
        }

        private void SetOnlineState(long[] productIds, ProductOnlineState state)
        {
            if (productIds == null || productIds.Length == 0)
                return;
            var parameters = new Dictionary<string, object> { { "ONLINE_STATE", state } };
            for (int i = 0; i < productIds.Length; i++)
                parameters["p" + i] = productIds[i];
            string sql = string.Format("UPDATE [ALI_PRODUCT] SET [ONLINE_STATE] = @ONLINE_STATE WHERE [PRODUCT_ID] IN ({0})",
                string.Join(",", productIds.Select((id, i) => "@p" + i)));
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                    Db.Execute(connection, sql, parameters);
            }
        }

        public IList<AliProductGroup> ReadAllGroup()
        {
            using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
            {
                var rows = Db.Query(connection, "SELECT [GROUP_ID],[GROUP_NAME],[PARENT_ID] FROM [ALI_PRODUCT_GROUP] ORDER BY [ID]").Rows.Cast<System.Data.DataRow>().ToList();
                // 一级分组的 PARENT_ID 为 0，子分组挂在其上
                return rows.Where(r => Db.Long(r, "PARENT_ID") == 0)
                    .Select(r => new AliProductGroup(Db.Long(r, "GROUP_ID"), Db.Str(r, "GROUP_NAME"),
                        rows.Where(c => Db.Long(c, "PARENT_ID") == Db.Long(r, "GROUP_ID")).Select(c => new AliProductGroup(Db.Long(c, "GROUP_ID"), Db.Str(c, "GROUP_NAME"), null)).ToList()))
                    .ToList();
            }
        }

        public void SaveAllGroup(IList<AliProductGroup> groups)
        {
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                using (var transaction = connection.BeginTransaction())
                {
                    Db.Execute(connection, "DELETE FROM [ALI_PRODUCT_GROUP]", null, transaction);
                    foreach (var group in groups ?? new List<AliProductGroup>())
                    {
                        Db.InsertRow(connection, "ALI_PRODUCT_GROUP", new Dictionary<string, object> { { "GROUP_ID", group.Id }, { "GROUP_NAME", group.Name }, { "PARENT_ID", 0L } }, transaction);
                        foreach (var child in group.ChildGroups ?? Enumerable.Empty<AliProductGroup>())
                            Db.InsertRow(connection, "ALI_PRODUCT_GROUP", new Dictionary<string, object> { { "GROUP_ID", child.Id }, { "GROUP_NAME", child.Name }, { "PARENT_ID", group.Id } }, transaction);
                    }
                    transaction.Commit();
                }
            }
        }

        public IList<AliPromiseTemplate> ReadAllPromise()
        {
            using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
            {
                return Db.Query(connection, "SELECT [ID],[NAME] FROM [ALI_PROMISETEMPLATE]").Rows.Cast<System.Data.DataRow>()
                    .Select(r => new AliPromiseTemplate { OnineID = Db.Long(r, "ID"), Name = Db.Str(r, "NAME") }).ToList();
            }
        }

        public void SaveAllPromise(IList<AliPromiseTemplate> templates)
        {
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                using (var transaction = connection.BeginTransaction())
                {
                    Db.Execute(connection, "DELETE FROM [ALI_PROMISETEMPLATE]", null, transaction);
                    foreach (var template in templates ?? new List<AliPromiseTemplate>())
                        Db.InsertRow(connection, "ALI_PROMISETEMPLATE", new Dictionary<string, object> { { "ID", template.OnineID }, { "NAME", template.Name } }, transaction, true);
                    transaction.Commit();
                }
            }
        }

    }
}
