/*
 * Reads and writes the application's SQLite settings store: customs declaration rules, logistics
 * carrier accounts, keyed settings, estimate templates and EU VAT tax entries per shop. Every
 * method opens its own connection from SettingDB.ConnectionString, so calls share no connection or
 * state and can be made in any order. Reads go through SqliteHelper.ExecuteDataSet and map each
 * DataRow onto an entity. Writes build parameterised SQLiteCommands, most of them inside a
 * transaction that is rolled back on error. The declaration and VAT tables are saved by deleting
 * every row and inserting the new set, so what a caller passes in becomes the whole table.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;

namespace JSON.GTA.DAL
{
    /// <summary>
    /// Implements ISettingDAL and holds no fields, so each call stands alone and instances are
    /// interchangeable.
    /// </summary>
    public class SettingDAL : ISettingDAL
    {
        /// <summary>
        /// Builds one DeclareSetterInfo per DeclareSetter row. The ShopInfos column holds
        /// comma-separated shop ids, and these are resolved against AppContext.OnlineAccount.Shops
        /// at call time, so the same rows can give different results for different accounts.
        /// </summary>
        public DeclareSetterInfo[] GetDeclareInfo()
        {
            // Any exception raised while querying or mapping is replaced by a new Exception with a
            // fixed message, so callers see only that message and not the cause.
            try
            {
                // The query uses select *, and every column below is read by name, so the column
                // order in the table does not matter.
                using (DataSet ds = SqliteHelper.ExecuteDataSet(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString, CommandType.Text, "select * from DeclareSetter"))
                {

                    DataTable dt = ds.Tables[0];
                    List<JSON.GTA.Entity.DeclareSetterInfo> lstResult = new List<Entity.DeclareSetterInfo>();
                    // When the table is null the empty list is returned, so this method gives an
                    // empty array rather than null, unlike GetAccounts and GetTemplates.
                    if (dt != null)
                    {
                        foreach (DataRow dataRow in dt.Rows)
                        {
                            DeclareSetterInfo obj = new DeclareSetterInfo();
                            // The read way is stored as text and turned into the enum by ToEmun,
                            // with OfInvoice passed as the default.
                            obj.DecalreReadWay = dataRow.GetString("DecalreReadWay").ToEmun<DeclareSetterInfo.DecalreReadType>(DeclareSetterInfo.DecalreReadType.OfInvoice);
                            obj.TradeName = dataRow.GetString("TradeName");
                            obj.TradeNameCN = dataRow.GetString("TradeNameCN");
                            // GetValue yields a nullable double, so a NULL DeclareValuePer or
                            // DeclareWeightPer becomes 1 through the ?? operator.
                            obj.DeclareValuePer = dataRow.GetValue<double>("DeclareValuePer") ?? 1;
                            obj.DeclareWeightPer = dataRow.GetValue<double>("DeclareWeightPer") ?? 1;
                            // The three Max values are kept as the strings stored in the table and
                            // are not parsed here.
                            obj.MaxProductNumber = dataRow.GetString("MaxProductNumber");
                            obj.MaxDeclareValue = dataRow.GetString("MaxDeclareValue");
                            obj.MaxDeclareWeight = dataRow.GetString("MaxDeclareWeight");
                            // The EU way goes through ToEmun in the same way as the read way, with
                            // TaxUntied passed as the default.
                            obj.DecalreEUWay = dataRow.GetString("DecalreEUWay").ToEmun<DeclareSetterInfo.DecalreTexedType>(DeclareSetterInfo.DecalreTexedType.TaxUntied);
                            
                            var shopInfosString = dataRow.GetString("ShopInfos");
                            // A null or empty ShopInfos column leaves obj.ShopInfos as the
                            // DeclareSetterInfo constructor set it, instead of assigning an empty
                            // array.
                            if (!string.IsNullOrEmpty(shopInfosString))
                            {
                                List<ShopInfo> shopInfos = new List<ShopInfo>();
                                var shopIds = shopInfosString.Split(',');
                                for (int i = 0; i < shopIds.Length; i++)
                                {
                                    var shopId = shopIds[i];
                                    // Each id is kept only when the current account has a shop
                                    // with that Id; for example "4,9" with only shop 4 in the
                                    // account yields a single ShopInfo, and id 9 is dropped
                                    // without notice.
                                    if (AppContext.OnlineAccount.Shops.Contains(o => o.Id == shopId.ToInt32(0)))
                                    {
                                        shopInfos.Add(AppContext.OnlineAccount.Shops.FirstOrDefault(o => o.Id == shopId.ToInt32(0)));
                                    }
                                }
                                // SaveDeclareInfo(DeclareSetterInfo[]) writes this column back
                                // from these objects, so ids dropped here are gone from the table
                                // if the result is saved unchanged.
                                obj.ShopInfos = shopInfos.ToArray();
                            }

                            lstResult.Add(obj);
                        }
                        return lstResult.ToArray();
                    }
                    return lstResult.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("报关设置加载错误,请重启助手");
            }
        }

        /// <summary>
        /// Replaces the whole DeclareSetter table with a single row built from declare. The delete
        /// and insert run as one command inside one transaction, so if the insert fails the
        /// rollback restores the previous rows instead of leaving the table empty.
        /// </summary>
        public bool SaveDeclareInfo(DeclareSetterInfo declare)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                using (SQLiteTransaction sqlTransaction = con.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("delete from DeclareSetter; insert into DeclareSetter(DecalreReadWay,TradeName,TradeNameCN,DeclareValuePer,DeclareWeightPer,MaxProductNumber,MaxDeclareValue,MaxDeclareWeight,DecalreEUWay) values(@DecalreReadWay,@TradeName,@TradeNameCN,@DeclareValuePer,@DeclareWeightPer,@MaxProductNumber,@MaxDeclareValue,@MaxDeclareWeight,@DecalreEUWay)", sqlTransaction.Connection, sqlTransaction))
                        {
                            cmd.Parameters.AddWithValue("@DecalreReadWay", declare.DecalreReadWay);
                            cmd.Parameters.AddWithValue("@TradeName", declare.TradeName);
                            cmd.Parameters.AddWithValue("@TradeNameCN", declare.TradeNameCN);
                            cmd.Parameters.AddWithValue("@DeclareValuePer", declare.DeclareValuePer);
                            cmd.Parameters.AddWithValue("@DeclareWeightPer", declare.DeclareWeightPer);
                            cmd.Parameters.AddWithValue("@MaxProductNumber", declare.MaxProductNumber);
                            cmd.Parameters.AddWithValue("@MaxDeclareValue", declare.MaxDeclareValue);
                            cmd.Parameters.AddWithValue("@MaxDeclareWeight", declare.MaxDeclareWeight);
                            cmd.Parameters.AddWithValue("@DecalreEUWay", declare.DecalreEUWay);
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                        sqlTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        sqlTransaction.Rollback();
                        // The error is reported together with the connection string and then
                        // rethrown, so the caller still fails after the rollback.
                        StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                        throw ex;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the accounts of one logistics company. The result is null when the data set's
        /// first table is null and an empty array when the company has no accounts, so callers must
        /// handle both cases.
        /// </summary>
        public LogisticsAccount[] GetAccounts(int logistCompanyId)
        {
            using (DataSet ds = SqliteHelper.ExecuteDataSet(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString, CommandType.Text, "select * from LogisticsAccount where [LogisticsCompany]=@LogisticsCompany", new SQLiteParameter[] { new SQLiteParameter("@LogisticsCompany", (object)logistCompanyId) }))
            {

                DataTable dt = ds.Tables[0];
                if (dt != null)
                {
                    List<LogisticsAccount> lstRes = new List<Entity.LogisticsAccount>();
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        LogisticsAccount objModel = new LogisticsAccount();
                        // GetValue returns a nullable int, and Convert.ToInt32 turns a null boxed
                        // value into 0, so a NULL SeqID maps to 0, which SaveLogistiAccount treats
                        // as a new account.
                        objModel.LogistCompany = Convert.ToInt32(dataRow.GetValue<int>("LogisticsCompany"));
                        objModel.SeqId = Convert.ToInt32(dataRow.GetValue<int>("SeqID"));
                        objModel.AccountId = dataRow.GetString("AccountId");
                        objModel.AccountPassword = dataRow.GetString("AccountPassword");
                        // A NULL IsDefault is read as false.
                        objModel.IsDefault = dataRow.GetValue<Boolean>("IsDefault") ?? false;
                        objModel.Extend1 = dataRow.GetString("Extend1");
                        objModel.Extend2 = dataRow.GetString("Extend2");
                        objModel.Extend3 = dataRow.GetString("Extend3");
                        objModel.Extend4 = dataRow.GetString("Extend4");
                        objModel.Extend5 = dataRow.GetString("Extend5");
                        lstRes.Add(objModel);
                    }
                    return lstRes.ToArray();

                }
                return null;
            }
        }


        /// <summary>
        /// Makes seqId the only default account of the company. Both updates are sent as one
        /// command in one transaction, so no reader sees the company with two defaults or a
        /// half-applied change.
        /// </summary>
        public bool SetAccountDefault(int logistCompanyId, int seqId)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                using (SQLiteTransaction sqlTransaction = con.BeginTransaction())
                {
                    try
                    {
                        StringBuilder strSql = new StringBuilder();
                        // The clear must run before the set: for company 3 with accounts 5 and 7
                        // and seqId 7, account 5 gets IsDefault=0 and then account 7 gets 1, while
                        // the reverse order would reset account 7 again. The second statement
                        // matches on SeqID alone, so the company filter applies only to the clear.
                        strSql.Append("update LogisticsAccount set IsDefault=0 where LogisticsCompany=@LogisticsCompany;");
                        strSql.Append("update LogisticsAccount set IsDefault=1 where SeqID=@SeqID;");
                        using (SQLiteCommand cmd = new SQLiteCommand(strSql.ToString(), sqlTransaction.Connection, sqlTransaction))
                        {
                            cmd.Parameters.AddWithValue("@LogisticsCompany", logistCompanyId);
                            cmd.Parameters.AddWithValue("@SeqID", seqId);
                            cmd.ExecuteNonQuery();
                            // Commit runs inside the using block before the return, so the command
                            // is disposed only after the transaction has been committed.
                            sqlTransaction.Commit();
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        sqlTransaction.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                        throw ex;
                    }
                }
            }
        }


        /// <summary>
        /// Inserts or overwrites an account depending on SeqId. A positive SeqId writes that exact
        /// key with SQLite's REPLACE, which deletes any row with a conflicting key and inserts the
        /// new one, so a key that no longer exists is recreated rather than rejected. A SeqId of 0
        /// or below inserts a new row and writes the generated id back into account.SeqId, so the
        /// caller's object is updated in place.
        /// </summary>
        public bool SaveLogistiAccount(LogisticsAccount account)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                using (SQLiteTransaction sqlTransaction = con.BeginTransaction())
                {
                    try
                    {
                        string strSql;
                        if (account.SeqId > 0)
                        {
                            strSql = "replace into LogisticsAccount(SeqID,LogisticsCompany,AccountId,AccountPassword,IsDefault,Extend1,Extend2,Extend3,Extend4,Extend5) values(@SeqID,@LogisticsCompany,@AccountId,@AccountPassword,@IsDefault,@Extend1,@Extend2,@Extend3,@Extend4,@Extend5)";
                        }
                        else
                        {
                            // last_insert_rowid() is selected from LogisticsAccount, which yields
                            // one row per table row, all holding the same value; ExecuteScalar
                            // reads only the first column of the first row, so with 3 rows after
                            // the insert it still returns the single new id.
                            strSql = "insert into LogisticsAccount(LogisticsCompany,AccountId,AccountPassword,IsDefault,Extend1,Extend2,Extend3,Extend4,Extend5) values(@LogisticsCompany,@AccountId,@AccountPassword,@IsDefault,@Extend1,@Extend2,@Extend3,@Extend4,@Extend5);select last_insert_rowid() from LogisticsAccount;";
                        }
                        using (SQLiteCommand cmd = new SQLiteCommand(strSql, sqlTransaction.Connection, sqlTransaction))
                        {
                            // @SeqID is bound only for the REPLACE text, because the INSERT text
                            // has no such parameter.
                            if (account.SeqId > 0)
                            {
                                cmd.Parameters.AddWithValue("@SeqID", account.SeqId);
                            }
                            cmd.Parameters.AddWithValue("@LogisticsCompany", account.LogistCompany);
                            cmd.Parameters.AddWithValue("@AccountId", account.AccountId);
                            cmd.Parameters.AddWithValue("@AccountPassword", account.AccountPassword);
                            cmd.Parameters.AddWithValue("@IsDefault", account.IsDefault);
                            cmd.Parameters.AddWithValue("@Extend1", account.Extend1);
                            cmd.Parameters.AddWithValue("@Extend2", account.Extend2);
                            cmd.Parameters.AddWithValue("@Extend3", account.Extend3);
                            cmd.Parameters.AddWithValue("@Extend4", account.Extend4);
                            cmd.Parameters.AddWithValue("@Extend5", account.Extend5);
                            cmd.CommandType = CommandType.Text;
                            if (account.SeqId > 0)
                            {
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                // The new id is assigned before Commit, so if Commit throws,
                                // account.SeqId already holds the id of the rolled-back row.
                                account.SeqId = Convert.ToInt32(cmd.ExecuteScalar());
                            }
                        }
                        sqlTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        sqlTransaction.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                        throw ex;
                    }
                }
            }
        }



        /// <summary>
        /// Deletes one account by SeqID without a transaction and returns false when no row had
        /// that id, for example when the account was already deleted.
        /// </summary>
        public bool DeleteAccount(int seqId)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("delete from LogisticsAccount where SeqID=@SeqID", con))
                    {
                        cmd.Parameters.AddWithValue("@SeqID", seqId);
                        cmd.CommandType = CommandType.Text;
                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
                catch (Exception ex)
                {
                    StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                    throw ex;
                }
            }
        }



        /// <summary>
        /// Stores content under the integer value of key. REPLACE overwrites an earlier value only
        /// when SettingKey is unique or a primary key in GtaSetting, and GetSetting reads just the
        /// first matching row.
        /// </summary>
        public bool SaveSetting(SettingKeys key, string content)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                using (SQLiteTransaction sqlTransaction = con.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("replace into GtaSetting(SettingKey,Content) values(@SettingKey,@Content)", sqlTransaction.Connection, sqlTransaction))
                        {
                            cmd.Parameters.AddWithValue("@SettingKey", (int)key);
                            cmd.Parameters.AddWithValue("@Content", content);
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                        sqlTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        sqlTransaction.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Content of the first row for key, or null when no row matches or the table
        /// is null.
        /// </summary>
        public string GetSetting(SettingKeys key)
        {
            using (DataSet ds = SqliteHelper.ExecuteDataSet(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString, CommandType.Text, "select * from GtaSetting where SettingKey=@SettingKey", new SQLiteParameter[] { new SQLiteParameter("@SettingKey", (object)(int)key) }))
            {

                DataTable dt = ds.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        // Returning from inside the loop ends it after the first row, and the
                        // using block still disposes the DataSet.
                        return dataRow.GetString("Content");
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Replaces the whole DeclareSetter table with declares in one transaction. An empty array
        /// leaves the table empty after the commit, while a null array makes the foreach throw,
        /// which rolls back and keeps the previous rows.
        /// </summary>
        public bool SaveDeclareInfo(DeclareSetterInfo[] declares)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                using (SQLiteTransaction sqlTransaction = con.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("delete from DeclareSetter;", sqlTransaction.Connection, sqlTransaction))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                        // One command and one parameter array are created once and reused: each
                        // pass only rebinds the parameter values and executes, so the indexes used
                        // in the loop must match the order of this list.
                        using (SQLiteCommand cmd = new SQLiteCommand(" insert into DeclareSetter(DecalreReadWay,TradeName,TradeNameCN,DeclareValuePer,DeclareWeightPer,MaxProductNumber,MaxDeclareValue,MaxDeclareWeight,ShopInfos,DecalreEUWay) values(@DecalreReadWay,@TradeName,@TradeNameCN,@DeclareValuePer,@DeclareWeightPer,@MaxProductNumber,@MaxDeclareValue,@MaxDeclareWeight,@ShopInfos,@DecalreEUWay)", sqlTransaction.Connection, sqlTransaction))
                        {
                            SQLiteParameter[] parameters = new SQLiteParameter[]{
                                new SQLiteParameter("@DecalreReadWay", DbType.Int64),
                                new SQLiteParameter("@TradeName", DbType.String),
                                new SQLiteParameter("@TradeNameCN", DbType.String),
                                new SQLiteParameter("@DeclareValuePer", DbType.Double),
                                 new SQLiteParameter("@DeclareWeightPer", DbType.Double),
                                 new SQLiteParameter("@MaxProductNumber", DbType.String),
                                new SQLiteParameter("@MaxDeclareValue", DbType.String),
                                  new SQLiteParameter("@MaxDeclareWeight", DbType.String),
                                new SQLiteParameter("@ShopInfos", DbType.String,1000),
                                new SQLiteParameter("@DecalreEUWay", DbType.Int64)
                            };
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddRange(parameters);
                            foreach (var setter in declares)
                            {

                                parameters[0].Value = setter.DecalreReadWay;
                                parameters[1].Value = setter.TradeName.ToSqlParamterValue();
                                parameters[2].Value = setter.TradeNameCN.ToSqlParamterValue();
                                parameters[3].Value = setter.DeclareValuePer;
                                parameters[4].Value = setter.DeclareWeightPer;
                                parameters[5].Value = setter.MaxProductNumber.ToSqlParamterValue();
                                parameters[6].Value = setter.MaxDeclareValue.ToSqlParamterValue();
                                parameters[7].Value = setter.MaxDeclareWeight.ToSqlParamterValue();
                                // When IsEmptyAndGreaterThanZero holds for ShopInfos, the shop ids
                                // are joined with commas, e.g. shops with Id 4 and 9 give "4,9",
                                // which GetDeclareInfo splits back; otherwise NULL is stored.
                                parameters[8].Value = setter.ShopInfos.IsEmptyAndGreaterThanZero() ? string.Join(",", setter.ShopInfos.Select(o => o.Id)) : null;
                                parameters[9].Value = setter.DecalreEUWay;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        sqlTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        sqlTransaction.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                        throw ex;
                    }
                }
            }
        }



        /// <summary>
        /// Inserts a template and returns its new SeqID using the same last_insert_rowid pattern as
        /// SaveLogistiAccount, without a transaction. template.SeqId is not set here, so callers
        /// must use the return value.
        /// </summary>
        public int SaveEstimateTemplate(EstimateTemplate template)
        {

            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("insert into EstimateTemplate(Name,Content) values(@Name,@Content);select last_insert_rowid() from EstimateTemplate;", con))
                    {
                        // Parameters are bound by name, so adding @Content before @Name does not
                        // matter.
                        cmd.Parameters.AddWithValue("@Content", template.Content);
                        cmd.Parameters.AddWithValue("@Name", template.Name);
                        cmd.CommandType = CommandType.Text;
                        return Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
                catch (Exception ex)
                {
                    StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                    throw ex;
                }
            }
        }




        /// <summary>
        /// Deletes a template by SeqID and returns true only when a row was removed.
        /// </summary>
        public bool DeleteTemplate(int seqId)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("delete from EstimateTemplate where SeqID=@SeqID", con))
                    {
                        cmd.Parameters.AddWithValue("@SeqID", seqId);
                        cmd.CommandType = CommandType.Text;
                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
                catch (Exception ex)
                {
                    StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                    throw ex;
                }
            }
        }



        /// <summary>
        /// Returns every template, or null when the first table is null. The query has no ORDER BY,
        /// so the list is in the order SQLite yields the rows.
        /// </summary>
        public List<EstimateTemplate> GetTemplates()
        {
            using (DataSet ds = SqliteHelper.ExecuteDataSet(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString, CommandType.Text, string.Format("select * from EstimateTemplate")))
            {

                DataTable dt = ds.Tables[0];
                if (dt != null)
                {
                    List<EstimateTemplate> lstRes = new List<Entity.EstimateTemplate>();
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        EstimateTemplate objModel = new EstimateTemplate();
                        objModel.SeqId = Convert.ToInt32(dataRow.GetValue<int>("SeqID"));
                        objModel.Content = dataRow.GetString("Content");
                        objModel.Name = dataRow.GetString("Name");
                        lstRes.Add(objModel);
                    }
                    return lstRes;

                }
                return null;
            }
        }




        /// <summary>
        /// Returns one EUVTATax per row whose ShopID matches a shop in AppContext.AssociatedShops,
        /// and null when the first table is null.
        /// </summary>
        public List<EUVTATax> GetEUVTATaxs()
        {
            using (DataSet ds = SqliteHelper.ExecuteDataSet(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString, CommandType.Text, string.Format("select * from EUVTATax")))
            {

                DataTable dt = ds.Tables[0];
                if (dt != null)
                {
                    List<EUVTATax> lstRes = new List<Entity.EUVTATax>();
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        EUVTATax objModel = new EUVTATax();
                        var shopId = dataRow.GetValue<int>("ShopID");
                        objModel.OnlineShop = AppContext.AssociatedShops.FirstOrDefault(o => o.ShopId == shopId);
                        // Rows for shops outside AssociatedShops are skipped, and because
                        // SaveEUVTATaxs deletes every row before inserting, saving this list back
                        // removes those rows from the database.
                        if (objModel.OnlineShop != null)
                        {
                            // The tax type is stored as text and converted by ToEmun, with
                            // EUVATNumber passed as the default.
                            objModel.EUVTATaxType = dataRow.GetString("EUVTATaxType").ToEmun<EUVTATaxType>(EUVTATaxType.EUVATNumber);
                            objModel.Tax = dataRow.GetString("Tax");
                            lstRes.Add(objModel);
                        }
                    }
                    return lstRes;

                }
                return null;
            }
        }

        /// <summary>
        /// Returns the Tax text of the first row for ShopID, or null when no row matches. It reads
        /// the table directly, so unlike GetEUVTATaxs it does not check AssociatedShops.
        /// </summary>
        public string GetTax(int ShopID)
        {
            using (DataSet ds = SqliteHelper.ExecuteDataSet(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString, CommandType.Text, "select * from EUVTATax where ShopID=@ShopID", new SQLiteParameter[] { new SQLiteParameter("@ShopID", (object)ShopID) }))
            {

                DataTable dt = ds.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        return dataRow.GetString("Tax");
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Replaces every EUVTATax row with eUVTATaxes in one transaction, reusing one command the
        /// way SaveDeclareInfo(DeclareSetterInfo[]) does. Each entry needs a non-null OnlineShop; a
        /// null one throws inside the loop, and the rollback keeps the previous rows.
        /// </summary>
        public bool SaveEUVTATaxs(EUVTATax[] eUVTATaxes)
        {
            using (SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.SettingDB.ConnectionString))
            {
                con.Open();
                using (SQLiteTransaction sqlTransaction = con.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("delete from EUVTATax;", sqlTransaction.Connection, sqlTransaction))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                        using (SQLiteCommand cmd = new SQLiteCommand(" insert into EUVTATax(ShopID,EUVTATaxType,Tax) values(@ShopID,@EUVTATaxType,@Tax);", sqlTransaction.Connection, sqlTransaction))
                        {
                            SQLiteParameter[] parameters = new SQLiteParameter[]{
                                new SQLiteParameter("@ShopID", DbType.Int32),
                                new SQLiteParameter("@EUVTATaxType", DbType.Int32),
                                new SQLiteParameter("@Tax", DbType.String)
                            };
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddRange(parameters);
                            // Entries are inserted in array order, and a duplicate ShopID is
                            // inserted as a second row; GetTax then returns whichever of them
                            // SQLite yields first.
                            foreach (var tax in eUVTATaxes)
                            {

                                parameters[0].Value = tax.OnlineShop.ShopId;
                                parameters[1].Value = tax.EUVTATaxType;
                                parameters[2].Value = tax.Tax;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        sqlTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        sqlTransaction.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, con.ConnectionString);
                        throw ex;
                    }
                }
            }
        }

    }
}
