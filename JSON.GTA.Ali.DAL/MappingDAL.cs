/*
 * Stores and looks up two kinds of mapping in the SQLite database named by
 * DatabaseInfo.AliMappingDB. The first maps a source category name to a target category id. The
 * second maps a source attribute name and value within a category to a target attribute id and a
 * list of target properties. Each public method opens its own connection through Open, runs one
 * statement through Db and disposes the connection, so calls share no state. Names and values are
 * trimmed both before reading and before writing, so a lookup with surrounding spaces finds a row
 * that was saved without them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 类目、属性映射，SQL 同 033 的 MappingDAL：名称与值去掉首尾空格后存取；类目编号如 033 以 (byte) 存取，
    /// 与旧版写下的行一致；目标属性值是 List&lt;AliProductProperty&gt; 的二进制序列化的 Base64，空表存为空串。
    /// </summary>
    internal class MappingDAL : IMappingDAL
    {
        /// <summary>
        /// Returns a connection that is already open; the caller owns it and must dispose it, which
        /// every caller here does with using.
        /// </summary>
        private static SQLiteConnection Open()
        {
            var connection = new SQLiteConnection(DatabaseInfo.AliMappingDB.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Returns the target category id saved for the trimmed name, or 0 when the query yields
        /// null because no row matches. A blank name throws rather than returning 0.
        /// </summary>
        public long ReadCategory(string sourceCateName)
        {
            if (string.IsNullOrWhiteSpace(sourceCateName)) throw new ArgumentNullException("sourceCateName");
            using (var connection = Open())
                return Convert.ToInt64(Db.Scalar(connection, "select TargetCateId from AliCategoryMapping where SourceCateName = @SourceCateName limit 1", new { SourceCateName = sourceCateName.Trim() }) ?? 0L);
        }

        /// <summary>
        /// Ids of zero or less are rejected, so a stored id can never be confused with the 0 that
        /// ReadCategory returns for a missing name. Replace into overwrites any existing row that
        /// conflicts on a unique constraint instead of failing.
        /// </summary>
        public void SaveCategory(string sourceCateName, long cateId)
        {
            if (string.IsNullOrWhiteSpace(sourceCateName)) throw new ArgumentNullException("sourceCateName");
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            using (var connection = Open())
                Db.Execute(connection, "replace into AliCategoryMapping (SourceCateName,TargetCateId) values (@SourceCateName,@TargetCateId)", new { SourceCateName = sourceCateName.Trim(), TargetCateId = cateId });
        }

        /// <summary>
        /// Returns the target attribute id for a source attribute name in one category, or 0 when
        /// none is saved. Rows are stored per source value, so several can match; limit 1 returns
        /// only the first one found.
        /// </summary>
        public long ReadAttributeName(long cateId, string sourceAttrName)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            if (string.IsNullOrWhiteSpace(sourceAttrName)) throw new ArgumentNullException("sourceAttrName");
            using (var connection = Open())
                return Convert.ToInt64(Db.Scalar(connection, "select TargetAttrId from AliAttributeMapping where CateId = @CateId and SourceAttrName = @SourceAttrName limit 1", new { CateId = (byte)cateId, SourceAttrName = sourceAttrName.Trim() }) ?? 0L);
        }

        /// <summary>
        /// Reverse lookup that lists each distinct source attribute name mapped to targetAttrId in
        /// the category. An empty list means there is no match, and targetAttrId itself is not
        /// range-checked.
        /// </summary>
        public List<string> ReadAttributeName(long cateId, long targetAttrId)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            using (var connection = Open())
            {
                DataTable table = Db.Query(connection, "select distinct SourceAttrName from AliAttributeMapping where CateId = @CateId and TargetAttrId = @TargetAttrId", new { CateId = (byte)cateId, TargetAttrId = targetAttrId });
                return table.Rows.Cast<DataRow>().Select(r => Db.Str(r, "SourceAttrName")).ToList();
            }
        }

        /// <summary>
        /// Returns null in three cases: when no row matches, when the stored text is blank (the
        /// form SaveAttribute writes for a null or empty list), and when the text cannot be
        /// decoded. A caller cannot tell these cases apart.
        /// </summary>
        public List<AliProductProperty> ReadAttributeValue(long cateId, string sourceAttrName, string sourceAttrValue)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            if (string.IsNullOrWhiteSpace(sourceAttrName)) throw new ArgumentNullException("sourceAttrName");
            if (string.IsNullOrWhiteSpace(sourceAttrValue)) throw new ArgumentNullException("sourceAttrValue");
            string value;
            using (var connection = Open())
                value = Db.Scalar(connection, "select TargetAttrValue from AliAttributeMapping where CateId = @CateId and SourceAttrName = @SourceAttrName and SourceAttrValue = @SourceAttrValue limit 1",
                    new { CateId = (byte)cateId, SourceAttrName = sourceAttrName.Trim(), SourceAttrValue = sourceAttrValue.Trim() }) as string;
            if (string.IsNullOrWhiteSpace(value))
                return null;
            try
            {
                // The text is Base64 of the binary serialization written by SaveAttribute. Invalid
                // Base64, or bytes that no longer deserialize to this list type, end in the catch
                // and yield null.
                using (var stream = new MemoryStream(Convert.FromBase64String(value)))
                    return stream.Deserialize<List<AliProductProperty>>(SerializeType.Binarry);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A non-empty list is serialized and stored as one Base64 string. A null or empty list is
        /// stored as an empty string, the same as the four-argument overload, and so reads back as
        /// null rather than as an empty list.
        /// </summary>
        public void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId, List<AliProductProperty> targetAttrValue)
        {
            string value = string.Empty;
            if (targetAttrValue != null && targetAttrValue.Count > 0)
            {
                using (var stream = new MemoryStream())
                {
                    targetAttrValue.Serialize(stream, SerializeType.Binarry);
                    // ToArray copies the whole written buffer whatever the stream position is, so
                    // no rewind is needed before encoding.
                    value = Convert.ToBase64String(stream.ToArray());
                }
            }
            Save(cateId, sourceAttrName, sourceAttrValue, targetAttrId, value);
        }

        /// <summary>
        /// Saves a mapping that has a target attribute id but no target properties;
        /// ReadAttributeValue returns null for it.
        /// </summary>
        public void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId)
        {
            Save(cateId, sourceAttrName, sourceAttrValue, targetAttrId, string.Empty);
        }

        /// <summary>
        /// The shared write path for both SaveAttribute overloads. Arguments are checked here,
        /// after any serialization, so invalid keys still throw; targetAttrId is stored as given,
        /// even when it is 0 or negative. The row is keyed by the trimmed name and value and
        /// stamped with local time in UpdateTime. Replace into overwrites an earlier row that
        /// conflicts on a unique constraint.
        /// </summary>
        private static void Save(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId, string targetAttrValue)
        {
            if (cateId <= 0) throw new ArgumentOutOfRangeException("cateId");
            if (string.IsNullOrWhiteSpace(sourceAttrName)) throw new ArgumentNullException("sourceAttrName");
            if (string.IsNullOrWhiteSpace(sourceAttrValue)) throw new ArgumentNullException("sourceAttrValue");
            using (var connection = Open())
                Db.Execute(connection, "replace into AliAttributeMapping (CateId,SourceAttrName,SourceAttrValue,TargetAttrId,TargetAttrValue,UpdateTime) values (@CateId,@SourceAttrName,@SourceAttrValue,@TargetAttrId,@TargetAttrValue,@UpdateTime)",
                    new { CateId = (byte)cateId, SourceAttrName = sourceAttrName.Trim(), SourceAttrValue = sourceAttrValue.Trim(), TargetAttrId = targetAttrId, TargetAttrValue = targetAttrValue, UpdateTime = DateTime.Now });
        }
    }
}
