/*
 * Stores and looks up mappings from source category and attribute names to target category and
 * attribute ids in the mapping database. Each method opens its own connection, runs one
 * parameterized statement and disposes it, so the methods keep no state between calls. Source
 * names and values are trimmed both when saved and when read, so lookups match what was stored.
 * Attribute value lists are kept as Base64 text of a binary serialization: SaveAttribute writes
 * that form and ReadAttributeValue decodes it. Lookups that find nothing return 0 or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.SQLiteDAL
{
    public class MappingDAL : IMappingDAL
    {
        #region 类目

        /// <summary>
        /// 读取映射类目
        /// </summary>
        /// <param name="sourceCateName">源类目名称</param>
        /// <returns>如果没找到返回0，否则返回目标类目Id</returns>
        public long ReadCategory(string sourceCateName)
        {
            // Null, empty and whitespace-only names are all rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(sourceCateName)) throw new ArgumentNullException("sourceCateName");

            using (SQLiteConnection conn = new SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.AliMappingDB.ConnectionString))
            {
                conn.Open();
                // limit 1 reads only the first matching row if several exist.
                using (var dbCmd = new SQLiteCommand("select TargetCateId from AliCategoryMapping where SourceCateName = @SourceCateName limit 1", conn))
                {
                    dbCmd.Parameters.AddWithValue("@SourceCateName", sourceCateName.Trim());//类目名称可能会包含空格，要去掉

                    using (SQLiteDataReader rd = dbCmd.ExecuteReader())
                    {
                        if (rd.Read()) return rd.GetInt64("TargetCateId", 0L);
                    }
                }
            }

            // 0 is returned when no row matches, so a target category id of 0 cannot be told apart
            // from a missing mapping.
            return 0;
        }

        /// <summary>
        ///   保存类目映射
        /// </summary>
        /// <param name="sourceCateName">源类目名称</param>
        /// <param name="cateId">目标类目 ID</param>
        public void SaveCategory(string sourceCateName, long cateId)
        {
            if (string.IsNullOrWhiteSpace(sourceCateName)) throw new ArgumentNullException("sourceCateName");
            // Only positive ids are stored, which keeps 0 free to mean "not found" in
            // ReadCategory.
            if (cateId <= 0) throw new ArgumentOutOfRangeException("categoryId");

            using (SQLiteConnection conn = new SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.AliMappingDB.ConnectionString))
            {
                conn.Open();
                // REPLACE overwrites an existing mapping for the same source name when the table
                // has a unique key on it, so saving again updates the target id.
                using (var dbCmd = new SQLiteCommand("replace into AliCategoryMapping (SourceCateName,TargetCateId) values (@SourceCateName,@TargetCateId)", conn))
                {
                    dbCmd.Parameters.AddWithValue("@SourceCateName", sourceCateName.Trim());
                    dbCmd.Parameters.AddWithValue("@TargetCateId", cateId);
                    dbCmd.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 读取属性名称映射
        /// </summary>
        public long ReadAttributeName(long cateId, string sourceAttrName)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            if (string.IsNullOrWhiteSpace(sourceAttrName)) throw new ArgumentNullException("sourceAttrName");

            using (SQLiteConnection conn = new SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.AliMappingDB.ConnectionString))
            {
                conn.Open();
                using (var dbCmd = new SQLiteCommand("select TargetAttrId from AliAttributeMapping where CateId = @CateId and SourceAttrName =@SourceAttrName limit 1", conn))
                {
                    // CateId is bound as a byte value; SaveAttribute and ReadAttributeValue use
                    // the same cast, so reads and saves bind the same value.
                    dbCmd.Parameters.AddWithValue("@CateId", (byte)cateId);
                    dbCmd.Parameters.AddWithValue("@SourceAttrName", sourceAttrName.Trim());//属性名称可能会包含空格，要去掉

                    using (SQLiteDataReader rd = dbCmd.ExecuteReader())
                    {
                        if (rd.Read()) return rd.GetInt64("TargetAttrId", 0L);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// 读取属性值映射
        /// </summary>
        public List<AliProductProperty> ReadAttributeValue(long cateId, string sourceAttrName, string sourceAttrValue)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            if (string.IsNullOrWhiteSpace(sourceAttrName)) throw new ArgumentNullException("sourceAttrName");
            if (string.IsNullOrWhiteSpace(sourceAttrValue)) throw new ArgumentNullException("sourceAttrValue");

            using (SQLiteConnection conn = new SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.AliMappingDB.ConnectionString))
            {
                conn.Open();
                using (var dbCmd = new SQLiteCommand("select TargetAttrValue from AliAttributeMapping where CateId = @CateId and SourceAttrName =@SourceAttrName and SourceAttrValue =@SourceAttrValue limit 1", conn))
                {
                    dbCmd.Parameters.AddWithValue("@CateId", (byte)cateId);
                    dbCmd.Parameters.AddWithValue("@SourceAttrName", sourceAttrName.Trim());//属性名称可能会包含空格，要去掉
                    dbCmd.Parameters.AddWithValue("@SourceAttrValue", sourceAttrValue.Trim());

                    using (SQLiteDataReader rd = dbCmd.ExecuteReader())
                    {
                        if (rd.Read())
                        {
                            // Rows written by SaveAttribute with a null or empty list hold an
                            // empty string, which skips decoding and returns null.
                            string propertyAlias = rd.GetString("TargetAttrValue");
                            if (!string.IsNullOrWhiteSpace(propertyAlias))
                            {
                                try
                                {
                                    // Reverses SaveAttribute: Base64 text back to bytes, then
                                    // binary deserialization into the list.
                                    using (var stream = new MemoryStream(Convert.FromBase64String(propertyAlias)))
                                    {
                                        return stream.Deserialize<List<AliProductProperty>>(SerializeType.Binarry);
                                    }
                                }
                                catch { }
                            }
                            return null;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 保存属性映射
        /// </summary>
        public void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId, List<AliProductProperty> targetAttrValue)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            if (string.IsNullOrWhiteSpace(sourceAttrName)) throw new ArgumentNullException("sourceAttrName");
            if (string.IsNullOrWhiteSpace(sourceAttrValue)) throw new ArgumentNullException("sourceAttrValue");
            using (SQLiteConnection conn = new SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.AliMappingDB.ConnectionString))
            {
                conn.Open();
                using (var dbCmd = new SQLiteCommand("replace into AliAttributeMapping (CateId,SourceAttrName,SourceAttrValue,TargetAttrId,TargetAttrValue) values (@CateId,@SourceAttrName,@SourceAttrValue,@TargetAttrId,@TargetAttrValue)", conn))
                {
                    dbCmd.Parameters.AddWithValue("@CateId", (byte)cateId);
                    dbCmd.Parameters.AddWithValue("@SourceAttrName", sourceAttrName.Trim());//属性名称可能会包含空格，要去掉
                    dbCmd.Parameters.AddWithValue("@SourceAttrValue", sourceAttrValue.Trim());
                    dbCmd.Parameters.AddWithValue("@TargetAttrId", targetAttrId);
                    // A null or empty list is stored as an empty string rather than serialized,
                    // and ReadAttributeValue turns it back into null.
                    if (targetAttrValue != null && targetAttrValue.Count > 0)
                    {
                        using (var stream = new MemoryStream())
                        {
                            targetAttrValue.Serialize(stream, SerializeType.Binarry);
                            // ToArray copies the whole buffer regardless of the stream position,
                            // and Base64 keeps the binary data as plain text in the
                            // TargetAttrValue column.
                            dbCmd.Parameters.AddWithValue("@TargetAttrValue", Convert.ToBase64String(stream.ToArray()));
                        }
                    }
                    else
                    {
                        dbCmd.Parameters.AddWithValue("@TargetAttrValue", string.Empty);
                    }
                    dbCmd.ExecuteNonQuery();
                }
            }
        }

        #endregion
    }
}
