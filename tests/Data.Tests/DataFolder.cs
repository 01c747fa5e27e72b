using System;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The stores live under Data/ beside the test assembly (DatabaseInfo's root), so the tests
    /// that touch them run one after another and each starts from an empty folder.
    /// </summary>
    [CollectionDefinition("Data folder", DisableParallelization = true)]
    public class DataFolderCollection { }

    public abstract class DataFolderTest
    {
        protected static readonly string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// AppContext starts a program-long AsyncOperation when first used; started under xunit's
        /// test context that operation would keep the test from finishing, so it starts here.
        /// </summary>
        static DataFolderTest()
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                RuntimeHelpers.RunClassConstructor(typeof(JSON.GTA.AppContext).TypeHandle);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        protected DataFolderTest()
        {
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }

        protected static object Scalar(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        protected static void Execute(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        protected static bool HasColumn(string file, string table, string column)
        {
            return Convert.ToInt32(Scalar(file, "select count(*) from pragma_table_info('" + table + "') where name = '" + column + "'")) == 1;
        }
    }
}
