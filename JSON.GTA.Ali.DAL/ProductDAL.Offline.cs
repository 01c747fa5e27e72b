/*
 * Stores offline publishing tasks in ALI_OFFLINE_PRODUCT and reports the highest local product
 * number. Each task is kept as JSON in the TASK column, next to separate status, title, local id
 * and delete-flag columns that GetOfflineProducts filters on. SaveOfflineProduct writes both the
 * JSON and those columns. It can also keep the product to publish as JSON in DATA, which
 * GetOfflineProductData reads back by task id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.OfflineProduct;

namespace JSON.GTA.Ali.DAL
{
    public partial interface IProductDAL
    {
        /// <summary>
        /// 店铺商品库中最大的本地编号（没有商品时为 0）
        /// </summary>
        int GetMaxProductLocalId();

        /// <summary>
        /// 离线发布任务：category 有值时只取该状态的，search 不为空时只取标题或商品编号含它的，ids 不为空时只取这些；不含已删除的，新的在前
        /// </summary>
        IList<OfflineProduct> GetOfflineProducts(OfflineCategory? category, string search = null, int[] ids = null);

        /// <summary>
        /// 保存离线发布任务（Id 为 0 时新增并填上 Id）；product 不为空时一并存下要发布的商品
        /// </summary>
        int SaveOfflineProduct(OfflineProduct task, AliProduct product = null);

        /// <summary>
        /// 离线发布任务存下的商品
        /// </summary>
        AliProduct GetOfflineProductData(int taskId);
    }

    internal partial class ProductDAL
    {
        public int GetMaxProductLocalId()
        {
            return Read(connection => Convert.ToInt32(Db.Scalar(connection, "SELECT MAX([ID]) FROM [ALI_PRODUCT]") ?? 0));
        }

        public IList<OfflineProduct> GetOfflineProducts(OfflineCategory? category, string search = null, int[] ids = null)
        {
            var parameters = new Dictionary<string, object>();
            // Deleted tasks are always excluded, and a NULL delete flag counts as not deleted.
            var where = new List<string> { "([IS_DELETE] IS NULL OR [IS_DELETE] = 0)" };
            if (category != null)
            {
                parameters["STATUS"] = category.Value;
                where.Add("[STATUS] = @STATUS");
            }
            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search is trimmed and wrapped for a contains match, so " box " becomes
                // "%box%". It is tested against the title and against the local id read as text.
                parameters["SEARCH"] = "%" + search.Trim() + "%";
                where.Add("([TITLE] LIKE @SEARCH OR CAST([LOCAL_ID] AS TEXT) LIKE @SEARCH)");
            }
            if (ids != null)
            {
                for (int i = 0; i < ids.Length; i++)
                    parameters["id" + i] = ids[i];
                where.Add(ids.Length == 0 ? "0" : "[ID] IN (" + string.Join(",", ids.Select((id, i) => "@id" + i)) + ")");
            }
            string sql = "SELECT [ID],[TASK] FROM [ALI_OFFLINE_PRODUCT] WHERE " + string.Join(" AND ", where) + " ORDER BY [ID] DESC";
            return Read(connection => Db.Query(connection, sql, parameters).Rows.Cast<DataRow>().Select(r =>
            {
                // A TASK value that deserializes to null still yields a task. The Id always comes
                // from the row's ID column, not from the JSON.
                var task = FromJson<OfflineProduct>(Db.Str(r, "TASK")) ?? new OfflineProduct();
                task.Id = Db.Int(r, "ID");
                return task;
            }).ToList());
        }

        public int SaveOfflineProduct(OfflineProduct task, AliProduct product = null)
        {
            return Write(connection =>
            {
                int localId;
                // LOCAL_ID is ProductId parsed as an int, so "1024" stores 1024. An empty or
                // non-numeric ProductId stores NULL.
                var values = new Dictionary<string, object>
                {
                    { "LOCAL_ID", int.TryParse(task.ProductId, out localId) ? (object)localId : null },
                    { "STATUS", task.ReleaseTaskStatus },
                    { "TITLE", task.Title },
                    { "SCHEDULED_TIME", task.ScheduledTime },
                    { "UPDATE_TIME", task.UpdateTime },
                    { "IS_DELETE", task.IsDelete },
                    { "TASK", ToJson(task) },
                };
                // DATA is in the values only when a product is passed, so GetOfflineProductData
                // finds data only for tasks saved with one.
                if (product != null)
                    values["DATA"] = ToJson(product);
                // An Id of 0 means a new task, and the inserted row's key is cast to int and
                // written back into task. TASK was serialized before that, so on insert its JSON
                // holds Id 0; readers take the Id from the ID column instead.
                if (task.Id == 0)
                    task.Id = (int)Db.InsertRow(connection, "ALI_OFFLINE_PRODUCT", values);
                else
                    Db.UpdateRow(connection, "ALI_OFFLINE_PRODUCT", values, "[ID] = @ID", new { ID = task.Id });
                return task.Id;
            });
        }

        public AliProduct GetOfflineProductData(int taskId)
        {
            return Read(connection => FromJson<AliProduct>(Convert.ToString(Db.Scalar(connection, "SELECT [DATA] FROM [ALI_OFFLINE_PRODUCT] WHERE [ID] = @ID", new { ID = taskId }))));
        }
    }
}
