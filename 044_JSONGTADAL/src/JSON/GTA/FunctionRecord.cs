/*
 * Counts uses of features, keyed by enum type and value, in a SQLite table through one shared
 * instance, Current.
 */
using System;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Entity;

namespace JSON.GTA
{
    /// <summary>
    /// 功能使用次数：每用一次功能，功能记录库（DatabaseInfo.FunctionRecordDB）中该功能的次数加一
    /// </summary>
    public class FunctionRecord
    {
        private static readonly FunctionRecord _current = new FunctionRecord();

        public static FunctionRecord Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 记一次功能的使用（功能枚举的类型全名与值）；记录失败只写日志，不影响界面
        /// </summary>
        public void Record(Enum function)
        {
            Record(function, null);
        }

        /// <summary>
        /// 记一次功能的使用，使用时间为 time（为空时取当前时间）
        /// </summary>
        public void Record(Enum function, DateTime? time)
        {
            // A null enum records nothing and logs nothing.
            if (function == null)
                return;
            try
            {
                // The enum's full type name plus its numeric value form the key, so equal numbers
                // from different enum types are counted apart. The insert seeds a row with Count
                // 0, then the update adds one and stamps LastTime, so a first use ends at Count 1.
                SqliteHelper.ExecuteNonQuery(DatabaseInfo.FunctionRecordDB.ConnectionString, CommandType.Text,
                    "INSERT OR IGNORE INTO FunctionRecord (FunctionType, FunctionId, Count) VALUES (@FunctionType, @FunctionId, 0);" +
                    "UPDATE FunctionRecord SET Count = Count + 1, LastTime = @LastTime WHERE FunctionType = @FunctionType AND FunctionId = @FunctionId;",
                    new SQLiteParameter("@FunctionType", function.GetType().FullName),
                    new SQLiteParameter("@FunctionId", Convert.ToInt64(function)),
                    new SQLiteParameter("@LastTime", time ?? DateTime.Now));
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so a feature never fails because its use could not
                // be counted.
                AppUtility.WriteLog("FunctionRecord", ex);
            }
        }
    }
}
