/*
 * Stores forecast records for order packets in one database table, one row per saved record, with
 * SeqId as its generated key. Every method opens its own connection through Db.Open with the table
 * script, and each write holds the lock that Db.GetLock returns for the connection string. Records
 * are looked up and updated by packet id plus shop id but deleted by SeqId, and ToRow and FromRow
 * map between the entity and the table columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 订单预报记录：AliForecasRecord.db 的 AliForecasRecord 表（044 AliForecasRecord 建库，表由本类的脚本 AliForecasRecord.txt 建）
    /// </summary>
    internal class AliForecasRecordDAL : IAliForecasRecordDAL
    {
        /// <summary>
        /// Name of the table script that every Db.Open call in this class is given.
        /// </summary>
        internal const string Script = "JSON.GTA.Ali.DAL.AliForecasRecord.txt";

        private readonly string _connectionString;

        public AliForecasRecordDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void TimerDelete(int day)
        {
            // Deletes by ForecasTime relative to today's midnight: day = -7 removes every record
            // forecast before midnight seven days ago.
            lock (Db.GetLock(_connectionString))
            {
                using (var connection = Db.Open(_connectionString, Script))
                    Db.Execute(connection, "DELETE FROM [AliForecasRecord] WHERE [ForecasTime] < @Time", new { Time = DateTime.Today.AddDays(day) });
            }
        }

        public IEnumerable<AliForecasRecord> GetList()
        {
            using (var connection = Db.Open(_connectionString, Script))
                return Db.Query(connection, "SELECT * FROM [AliForecasRecord] ORDER BY [SeqId]", null).Rows.Cast<DataRow>().Select(FromRow).ToList();
        }

        public int Save(AliForecasRecord record)
        {
            if (record == null)
                throw new ArgumentNullException("record");
            lock (Db.GetLock(_connectionString))
            {
                // The generated row id is written back into record.SeqId, so a later Delete of the
                // same object removes this row. ToRow leaves SeqId out, so the database assigns
                // it.
                using (var connection = Db.Open(_connectionString, Script))
                    record.SeqId = (int)Db.InsertRow(connection, "AliForecasRecord", ToRow(record));
            }
            return record.SeqId;
        }

        public bool Update(AliForecasRecord record)
        {
            if (record == null)
                throw new ArgumentNullException("record");
            lock (Db.GetLock(_connectionString))
            {
                // Matches on PacketId and ShopId, not SeqId, so every row with that pair is
                // overwritten; true means at least one row was.
                using (var connection = Db.Open(_connectionString, Script))
                    return Db.UpdateRow(connection, "AliForecasRecord", ToRow(record), "[PacketId] = @PacketId AND [ShopId] = @ShopId", new { PacketId = record.PacketId, ShopId = record.ShopId }) > 0;
            }
        }

        public bool Delete(AliForecasRecord record)
        {
            if (record == null)
                throw new ArgumentNullException("record");
            lock (Db.GetLock(_connectionString))
            {
                using (var connection = Db.Open(_connectionString, Script))
                {
                    // 还没保存过的待预报记录（SeqId 为 0）本地没有，删除即成功
                    if (record.SeqId == 0)
                        return true;
                    // False when no row has that SeqId.
                    return Db.Execute(connection, "DELETE FROM [AliForecasRecord] WHERE [SeqId] = @SeqId", new { SeqId = record.SeqId }) > 0;
                }
            }
        }

        public bool Exist(string packetId, int shopId)
        {
            // True when any row has this packet id and shop id.
            return GetByPackCode(packetId, shopId) != null;
        }

        public AliForecasRecord GetByPackCode(string packetId, int shopId)
        {
            using (var connection = Db.Open(_connectionString, Script))
            {
                // Sorted newest first by SeqId, so when a packet has several rows for a shop the
                // latest saved one is returned.
                var table = Db.Query(connection, "SELECT * FROM [AliForecasRecord] WHERE [PacketId] = @PacketId AND [ShopId] = @ShopId ORDER BY [SeqId] DESC", new { PacketId = packetId, ShopId = shopId });
                return table.Rows.Count == 0 ? null : FromRow(table.Rows[0]);
            }
        }

        private static Dictionary<string, object> ToRow(AliForecasRecord record)
        {
            // The status enum is stored as its byte value; SeqId is not part of the row, so
            // updates never change it.
            return new Dictionary<string, object>
            {
                { "OrderId", record.OrderId },
                { "PacketId", record.PacketId },
                { "Tracking", record.Tracking },
                { "ShopId", record.ShopId },
                { "SourceLogisticsServiceName", record.SourceLogisticsServiceName },
                { "TargeLogisticsComplany", record.TargeLogisticsComplany },
                { "TargeLogisticsComplanyCode", record.TargeLogisticsComplanyCode },
                { "TargeLogisticsChannel", record.TargeLogisticsChannel },
                { "LogisticsAccountId", record.LogisticsAccountId },
                { "TargeCountry", record.TargeCountry },
                { "ForecasStatus", (byte)record.ForecasStatus },
                { "ForecasTime", record.ForecasTime },
                { "ErrorMessage", record.ErrorMessage },
            };
        }

        private static AliForecasRecord FromRow(DataRow row)
        {
            // NotForecas is the default handed to Db.Enum for the status column.
            return new AliForecasRecord
            {
                SeqId = Db.Int(row, "SeqId"),
                OrderId = Db.Str(row, "OrderId"),
                PacketId = Db.Str(row, "PacketId"),
                Tracking = Db.Str(row, "Tracking"),
                ShopId = Db.Int(row, "ShopId"),
                SourceLogisticsServiceName = Db.Str(row, "SourceLogisticsServiceName"),
                TargeLogisticsComplany = Db.Str(row, "TargeLogisticsComplany"),
                TargeLogisticsComplanyCode = Db.Str(row, "TargeLogisticsComplanyCode"),
                TargeLogisticsChannel = Db.Str(row, "TargeLogisticsChannel"),
                LogisticsAccountId = Db.Int(row, "LogisticsAccountId"),
                TargeCountry = Db.Str(row, "TargeCountry"),
                ForecasStatus = Db.Enum(row, "ForecasStatus", ForecasStatusEnum.NotForecas),
                ForecasTime = Db.Date(row, "ForecasTime"),
                ErrorMessage = Db.Str(row, "ErrorMessage"),
            };
        }
    }
}
