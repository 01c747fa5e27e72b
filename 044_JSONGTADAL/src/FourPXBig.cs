/*
 * Reads and writes bag receipts and their packages in the database behind FourPXBigDB. GetList
 * runs both table selects in one batch, then GetProudcts turns each receipt row into a record and
 * attaches the package rows whose InfoId matches its Id. Save inserts the receipt header, reads
 * back its new row id, and passes it to SavePackageRecord so each package row points at that
 * header, all inside one transaction. Each public call opens and closes its own connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Entity.FourPXBig;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Entity;
using JSON.GTA.DAL.IDAL;
using static JSON.GTA.Entity.DatabaseInfo;

namespace JSON.GTA.DAL
{
    public class FourPXBig: IFourPXBig
    {
        #region 获取连接
        /// <summary>
        /// Every call returns a new, unopened connection, which the caller opens and disposes.
        /// </summary>
        private SQLiteConnection createSQLiteConnection()
        {
            return new SQLiteConnection(FourPXBigDB.ConnectionString);
        }
        #endregion

        #region 获取数据信息集

        //获取单据及其包裹
        private FourPXReceiptRecord GetProudcts(DataRow dr, DataTable packageRecord, int index)
        {
            var item = new FourPXReceiptRecord();
            item.Number = index;
            // The receipt fields must be read first, because GetPackageRecord filters the package
            // table by item.Id, which is set here.
            GetReceiptRecord(dr, item);
            GetPackageRecord(packageRecord, item);
            return item;
        }

        //获取包裹
        private void GetPackageRecord(DataTable itemTable, FourPXReceiptRecord item)
        {
            var items = new List<FourPXPackageRecord>();
            // Picks the package rows whose InfoId equals this receipt's Id, sorted by InfoId; for
            // a receipt with Id 5 the filter text is InfoId='5'.
            var packageTable = itemTable.Select("InfoId='" + item.Id.ToString() + "'", "InfoId");
            // Package numbers restart at 1 for each receipt, so three matching rows get 1, 2 and
            // 3.
            int number = 1;
            foreach (var dr in packageTable)
            {
                items.Add(GetPackageRecord(dr, number));
                number++;
            }
            // A receipt without matching package rows gets an empty array, not null.
            item.PackageRecords = items.ToArray();
        }

        //获取包裹
        private FourPXPackageRecord GetPackageRecord(DataRow dr, int index)
        {
            FourPXPackageRecord record = new FourPXPackageRecord();
            record.Number = index;
            if (dr["ID"] != null)
            {
                // Values are read through their text form and parsed, so text that does not parse
                // as an integer makes the call throw.
                record.PackageRecordId = int.Parse(dr["ID"].ToString());
            }

            if (dr["OrderNumber"] != null)
            {
                record.OrderNumber = dr["OrderNumber"].ToString();
            }
            if (dr["PackagerID"] != null)
            {
                record.PackagerID = dr["PackagerID"].ToString();
            }
            if (dr["LPLNumber"] != null)
            {
                record.LPLNumber = dr["LPLNumber"].ToString();
            }
            if (dr["Weight"] != null)
            {
                record.Weight = Double.Parse(dr["Weight"].ToString());
            }
            // ShopID is converted with 0 as the default value, and the shop object is then looked
            // up from that id through AppContext.
            var shopId = ConvertExt.ToInt32(dr["ShopID"], 0);
            record.CurrentShop = AppContext.FindShop(shopId);
            return record;
        }

        //获取单据
        private void GetReceiptRecord(DataRow dr, FourPXReceiptRecord item)
        {
            if (dr["ID"] != null)
            {
                item.Id = int.Parse(dr["ID"].ToString());
            }
            if (dr["LogisticsProviders"] != null)
            {
                item.LogisticsProviders = dr["LogisticsProviders"].ToString();
            }
            if (dr["CreateTime"] != null)
            {
                // The time is parsed from its text form, so DateTime.Parse must accept the stored
                // format.
                item.CreateTime = DateTime.Parse(dr["CreateTime"].ToString());
            }
            if (dr["BagCollectNo"] != null)
            {
                item.BagCollectNo = dr["BagCollectNo"].ToString();
            }
        }
        #endregion

        #region 非查询数据操作

        /// <summary>
        /// 用给定的Command执行查询并返回DataSet
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="command"></param>
        /// <param name="param"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DataSet GetDataSet(string sql, SQLiteCommand command, SQLiteParameter[] param, CommandType type)
        {
            // The caller's command is reused: its text and type are overwritten on each call. Its
            // parameters are replaced only when param is not null; when param is null, any
            // parameters already on the command stay.
            command.CommandText = sql;
            command.CommandType = type;
            if (param != null)
            {
                command.Parameters.Clear();   //sqlCommand ，先clear，再Addrange
                command.Parameters.AddRange(param);
            }
            var data = new DataSet();
            // Each result set of a batch becomes its own table in the DataSet, in statement order,
            // which is why GetList can read Tables[0] and Tables[1].
            new SQLiteDataAdapter()
            {
                SelectCommand = command
            }.Fill(data);
            return data;
        }
        #endregion
        #region IFourPXReceipt 成员

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public FourPXReceiptRecord[] GetList()
        {
            using (var con = createSQLiteConnection())
            {
                con.Open();
                try
                {
                    using (var command = con.CreateCommand())
                    {
                        var sql = new System.Text.StringBuilder();
                        // Both selects go into one batch, so a single adapter fill yields the
                        // receipts table first and the package table second.
                        sql.Append("select * from FourPXBigInfo ;");

                        sql.AppendFormat("select * from FourPXPackage ;");
                        using (var dataset = GetDataSet(sql.ToString(), command, null, CommandType.Text))
                        {
                            using (DataTable basicInfos = dataset.Tables[0])
                            {
                                using (DataTable packageInfos = dataset.Tables[1])
                                {
                                    var items = new List<FourPXReceiptRecord>();
                                    // Receipts are numbered downwards: with 3 rows, the first gets
                                    // Number 3 and the last gets 1.
                                    int rowIndex = basicInfos.Rows.Count;
                                    foreach (DataRow dr in basicInfos.Rows)
                                    {
                                        // The whole package table is passed for every receipt, and
                                        // each call filters out its own rows.
                                        items.Add(GetProudcts(dr, packageInfos, rowIndex));
                                        rowIndex--;
                                    }
                                    return items.ToArray();
                                }
                            }
                        }
                    }
                }
                catch (Exception m)
                {
                    // The message is shown together with the connection string, then the exception
                    // is rethrown so callers still receive it.
                    StaticConfiguration.DatabaseShowMessage(m.Message, con.ConnectionString);
                    throw;
                }
            }      
        }
        
        /// <summary>
        /// 保存4PX大包单据到数据库中
        /// </summary>
        /// <returns></returns>
        public bool Save(FourPXReceiptRecord fourPXReceipt)
        {
            using (var con = createSQLiteConnection())
            {
                con.Open();
                using (var transaction = con.BeginTransaction()) //开始事务
                {
                    try
                    {
                        #region 保存单据基本信息
                        var sql = new System.Text.StringBuilder();
                        sql.Append("INSERT into FourPXBigInfo (");
                        sql.Append(" BagCollectNo,LogisticsProviders,CreateTime,MemberID ");
                        sql.Append(") VALUES (");
                        sql.Append("@BagCollectNo,@LogisticsProviders,@CreateTime,@MemberID ");
                        sql.Append(");");
                        // The select runs in the same command and on the same connection right
                        // after the insert, so last_insert_rowid() yields the id of the header
                        // just written. ExecuteScalar takes the first value returned.
                        sql.Append("select last_insert_rowid() from FourPXBigInfo;");

                        // The provider is always stored as 4PX and the time as the current time,
                        // whatever the record holds. MemberID comes from AppContext.AccountId.
                        var parms = new SQLiteParameter[] 
                        {
                        new SQLiteParameter("@BagCollectNo",  System.Data.DbType.String)       {  Value = fourPXReceipt.BagCollectNo},
                        new SQLiteParameter("@LogisticsProviders",  System.Data.DbType.String)       {  Value = "4PX"},
                        new SQLiteParameter("@CreateTime",  System.Data.DbType.DateTime)       {  Value = System.DateTime.Now},
                        new SQLiteParameter("@MemberID", System.Data.DbType.Int64)            {  Value = AppContext.AccountId},
                        };

                        using (var cmd = new SQLiteCommand(sql.ToString(), con, transaction))
                        {
                            cmd.Parameters.AddRange(parms);
                            // The new id is written back into the record, and SavePackageRecord
                            // uses it as the InfoId of every package row.
                            fourPXReceipt.Id = Convert.ToInt32(cmd.ExecuteScalar());
                        }
                        #endregion

                        #region 保存包列表
                        // Packages are written on the same transaction, so a failure in any
                        // package insert also undoes the header insert.
                        SavePackageRecord(transaction, fourPXReceipt, fourPXReceipt.PackageRecords);
                        #endregion

                        // Commit happens only after the header and all packages are written; the
                        // method either returns true or throws.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception m)
                    {
                        // Rollback happens before the message and rethrow, so nothing written by
                        // this call stays in the database.
                        transaction.Rollback();
                        StaticConfiguration.DatabaseShowMessage(m.Message, con.ConnectionString);
                        throw;
                    }
                    finally
                    {
                        // The connection is closed on both success and failure; the using blocks
                        // then dispose the transaction and the connection.
                        con.Close();
                    }
                }
            }      
        }

        /// <summary>
        /// 保存包裹
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="aliReceipt">头信息</param>
        /// <param name="packageRecords">子项</param>
        private void SavePackageRecord(SQLiteTransaction transaction, FourPXReceiptRecord aliReceipt, FourPXPackageRecord[] packageRecords)
        {
            // One command, bound to the caller's transaction and its connection, serves all
            // package inserts.
            using (var command = new SQLiteCommand("", transaction.Connection, transaction))
            {
                #region 保存单据包裹信息
                // Nothing is inserted unless IsEmptyAndGreaterThanZero returns true for the array.
                if (packageRecords.IsEmptyAndGreaterThanZero())
                {
                    command.CommandText = "INSERT INTO FourPXPackage (InfoId,PackagerID,OrderNumber,LPLNumber,Weight,[ShopID]) " +
                        "VALUES (@InfoId,@PackagerID,@OrderNumber,@LPLNumber,@Weight,@ShopID); ";
                    // InfoId is set once, since every package belongs to the same header. The
                    // other parameters are declared without values and filled for each package.
                    command.Parameters.Add(new SQLiteParameter("@InfoId", System.Data.DbType.Int32) { Value = aliReceipt.Id });
                    command.Parameters.Add(new SQLiteParameter("@PackagerID", System.Data.DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@OrderNumber", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@LPLNumber", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@Weight", System.Data.DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ShopID", System.Data.DbType.Int32));
                    // Each pass overwrites the parameter values and runs the insert, so N packages
                    // mean N executed statements.
                    for (int i = 0; i < packageRecords.Length; i++)
                    {
                        command.Parameters["@PackagerID"].Value = packageRecords[i].PackagerID;
                        command.Parameters["@OrderNumber"].Value = packageRecords[i].OrderNumber;
                        command.Parameters["@LPLNumber"].Value = packageRecords[i].LPLNumber;
                        command.Parameters["@Weight"].Value = packageRecords[i].Weight;
                        // The ShopID comes from CurrentShop, so each package record needs a shop
                        // assigned before saving.
                        command.Parameters["@ShopID"].Value = packageRecords[i].CurrentShop.ShopId;
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
            }
        }
        #endregion
    }
}
