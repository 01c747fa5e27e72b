/*
 * Reads and deletes rows of the ALI_LOGISTICS table with plain SQLiteConnection and SQLiteCommand
 * objects. Each call opens its own connection and takes no lock. GetAllLogistics returns every
 * row, ordered by RECOMMEND_ORDER, as a MemberAliLogisticsWay.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 本地物流方式（公共库 AliCommon.db 的 ALI_LOGISTICS 表，044 建表并写入内置物流）。
    /// </summary>
    public interface ILogisticsDAL
    {
        /// <summary>
        /// 全部物流方式（IS_SERVER 为内置）。
        /// </summary>
        IEnumerable<MemberAliLogisticsWay> GetAllLogistics();

        bool DeleteLogistics(int id);
    }

    public class LogisticsDAL : ILogisticsDAL
    {
        private readonly string _connectionString;

        public LogisticsDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        public IEnumerable<MemberAliLogisticsWay> GetAllLogistics()
        {
            var result = new List<MemberAliLogisticsWay>();
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand("select ID, LOGISTICS_COMPANY, DISPLAY_NAME, SERVICE_NAME, TRACKINGNO_REGEX, IS_SERVER, REMARK, TRACKING_WEBSITE from ALI_LOGISTICS order by RECOMMEND_ORDER", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The text columns use "as string", so NULL becomes null rather than
                        // throwing. IsSystem is true only when IS_SERVER is non-null and equals 1.
                        // ID goes through Convert.ToInt32, which does not accept DBNull, so every
                        // row is expected to have one.
                        result.Add(new MemberAliLogisticsWay
                        {
                            SeqId = Convert.ToInt32(reader["ID"]),
                            LogisticsCarrier = reader["LOGISTICS_COMPANY"] as string,
                            DisplayName = reader["DISPLAY_NAME"] as string,
                            ServiceName = reader["SERVICE_NAME"] as string,
                            TrackingNoRegex = reader["TRACKINGNO_REGEX"] as string,
                            IsSystem = !(reader["IS_SERVER"] is DBNull) && Convert.ToInt32(reader["IS_SERVER"]) == 1,
                            Remark = reader["REMARK"] as string,
                            TrackingWebSite = reader["TRACKING_WEBSITE"] as string,
                        });
                    }
                }
            }
            return result;
        }

        public bool DeleteLogistics(int id)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand("delete from ALI_LOGISTICS where ID = @ID", connection))
                {
                    command.Parameters.AddWithValue("@ID", id);
                    // Returns true only when a row with that ID existed. The delete makes no
                    // IS_SERVER check, so built-in rows are removed like any other.
                    return command.ExecuteNonQuery() > 0;
                }
            }
        }
    }
}
