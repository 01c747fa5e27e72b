/*
 * Stores variant attribute templates for the current shop in the ProductAttrTemplate table, one
 * row per template holding its name and its attribute list as JSON text. Every method opens its
 * own connection from Helper.CreateProductAttrConnection with CurrentShop and disposes it before
 * returning, so no connection or transaction is shared between calls. SaveTemplate writes the new
 * row id back into the template. UpdateTemplate and DeleteTemplate find their row only by that
 * SeqId, so a template must have been read or saved here first.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.IDAL;
using Newtonsoft.Json;

namespace JSON.GTA.Wish.SqliteDAL
{
    /// <summary>
    /// 变体模板（ProductAttrTemplate 表，共用的 WishProductAttr 库；AttrContext 存属性的 JSON）
    /// </summary>
    public class ProductAttrDAL : IProductAttrDAL
    {
        /// <summary>
        /// The shop is kept for the life of the object and is the only input used to open each
        /// connection.
        /// </summary>
        public ProductAttrDAL(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public WishProAttrTemplate[] GetAllTemplate()
        {
            List<WishProAttrTemplate> list = new List<WishProAttrTemplate>();
            using (SQLiteConnection conn = Helper.CreateProductAttrConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select SeqID,TemplateName,AttrContext from ProductAttrTemplate order by SeqID;";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL AttrContext is not a string, so it falls back to "[]" and
                            // becomes an empty array. A stored text of "null", which is what a
                            // null Attrs is saved as, reads back as a null array instead.
                            list.Add(new WishProAttrTemplate
                            {
                                SeqId = reader.GetInt64(0),
                                TemplateName = reader[1] as string,
                                Attrs = JsonConvert.DeserializeObject<WishVariantsAttr[]>(reader[2] as string ?? "[]")
                            });
                        }
                    }
                }
            }
            return list.ToArray();
        }

        public long SaveTemplate(WishProAttrTemplate template)
        {
            using (SQLiteConnection conn = Helper.CreateProductAttrConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Both statements run on the same connection, so last_insert_rowid() gives the
                    // SeqID just assigned by this insert, and ExecuteScalar returns it.
                    cmd.CommandText = "insert into ProductAttrTemplate(TemplateName,AttrContext) values(@TemplateName,@AttrContext);select last_insert_rowid();";
                    cmd.Parameters.AddWithValue("@TemplateName", template.TemplateName);
                    cmd.Parameters.AddWithValue("@AttrContext", JsonConvert.SerializeObject(template.Attrs));
                    // The id is set on the passed template as well as returned, so a later
                    // UpdateTemplate or DeleteTemplate with this object targets the new row.
                    template.SeqId = Convert.ToInt64(cmd.ExecuteScalar());
                    return template.SeqId;
                }
            }
        }

        public void UpdateTemplate(WishProAttrTemplate template)
        {
            using (SQLiteConnection conn = Helper.CreateProductAttrConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "update ProductAttrTemplate set TemplateName=@TemplateName,AttrContext=@AttrContext where SeqID=@SeqID;";
                    cmd.Parameters.AddWithValue("@TemplateName", template.TemplateName);
                    cmd.Parameters.AddWithValue("@AttrContext", JsonConvert.SerializeObject(template.Attrs));
                    cmd.Parameters.AddWithValue("@SeqID", template.SeqId);
                    // If no row has this SeqID, nothing changes and no error is raised, because
                    // the affected row count is ignored.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void DeleteTemplate(WishProAttrTemplate template)
        {
            using (SQLiteConnection conn = Helper.CreateProductAttrConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Only SeqId of the given template is used; its name and attributes may differ
                    // from the stored row.
                    cmd.CommandText = "delete from ProductAttrTemplate where SeqID=@SeqID;";
                    cmd.Parameters.AddWithValue("@SeqID", template.SeqId);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
