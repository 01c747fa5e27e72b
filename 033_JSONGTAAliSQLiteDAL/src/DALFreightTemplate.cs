/*
 * Stores and loads freight templates for the current shop in its SQLite database. A template row
 * owns setting rows in ALI_FREIGHT_SETTING. Each setting has one logistics row, plus self-define
 * and self-standard rows that are linked back to it through type-tagged rows in
 * ALI_FREIGHT_SETTING_SELF. On save, each setting row is inserted first, and its generated rowid
 * becomes the key for every child insert. On load, the reads follow the same chain: template row,
 * then setting ids, then children per setting id. The methods that write hold the shop's
 * AutoResetEvent from CommonDAL, so writes to one shop are serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;


namespace JSON.GTA.Ali.SQLiteDAL 
{
	/// <summary>
	/// 运费模板Sqllite的DAL层
	/// </summary>
	public class DALFreightTemplate : JSON.GTA.Ali.IDAL.IFreightTemplateDAL, JSON.GTA.Ali.IDAL.IBaseDAL
	{
        /// <summary>
        /// Must be set before any call. SHOP_NAME selects the write lock, and DBS[0].DBConnString
        /// is the only connection string used by every query here.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }

        /// <summary>
        /// 删除所有运费模板信息
        /// </summary>
        /// <returns></returns>
        public bool DelAllFreightTemplates()
        {
            AutoResetEvent autoEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            // Blocks until no other writer for the same shop holds the event. The finally block
            // below must always call Set, or later writers for this shop wait forever.
            autoEvent.WaitOne();
            SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString);
            connection.Open();
            // Runs all six deletes in one transaction, so either every freight table is emptied or
            // none of them is.
            SQLiteTransaction tran = connection.BeginTransaction();
            try
            {
                StringBuilder strSql1 = new StringBuilder();
                // Link and detail tables are emptied first, then settings, and the template table
                // last.
                strSql1.Append("delete from  ali_freight_setting_self; ");
                strSql1.Append("delete from  ali_freight_selfdefine; ");
                strSql1.Append("delete from ali_freight_selfstandard; ");
                strSql1.Append("delete from ali_freight_logistics; ");
                strSql1.Append("delete from ali_freight_setting; ");
                strSql1.Append("delete from ali_freight_template; ");
                // All six statements go as one command text on the transaction's connection.
                SqliteHelper.ExecuteNonQuery( tran, CommandType.Text, strSql1.ToString(), new SQLiteParameter[0]);
                tran.Commit();
                return true;
            }
            catch
            {
                // Any exception rolls back every delete, and the caller sees false instead of an
                // exception.
                tran.Rollback();
                return false;
            }
            finally
            {
                // Runs on success, on failure and after either return. It closes the connection
                // and then releases the shop lock.
                connection.Close();
                autoEvent.Set();
            }
        }
        #region 运费模版设置相关
        /// <summary>
            /// 判断是否已经存在运费模板
            /// </summary>
            /// <param name="template"></param>
            /// <returns></returns>
            public bool Exist(AliFreightTemplate template)
            {
                // Counts the ALI_FREIGHT_TEMPLATE rows whose TEMPLATE_ID matches. Any count above
                // zero means the template exists. This read takes no shop lock.
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("select count(1) from ALI_FREIGHT_TEMPLATE");
                    strSql.Append(" where ");
                    strSql.Append(" TEMPLATE_ID = @TEMPLATE_ID  ");

                    SQLiteParameter[] parameters = {
					new SQLiteParameter("@TEMPLATE_ID", DbType.Int32,8)};
                    // template.ID is bound as a 32-bit integer parameter.
                    parameters[0].Value = template.ID;

                    object obj = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                    return (Convert.ToInt32(obj) > 0);
                }
                catch
                {
                    throw;
                }
            }

        /// <summary>
        /// 获取运费模板信息
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public AliFreightTemplate GetByID(long templateID)
        {
            try
            {
                // If no row matches, this empty entity is returned rather than null. So a missing
                // id gives a template with default field values.
                AliFreightTemplate entity = new AliFreightTemplate();
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select * from ALI_FREIGHT_TEMPLATE");
                strSql.Append(" where ");
                strSql.Append(" TEMPLATE_ID = @TEMPLATE_ID  ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@TEMPLATE_ID", DbType.Int32,8)};
                parameters[0].Value = templateID;

                DataSet dataSet = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                if (dataSet != null)
                {
                    DataTable dt = dataSet.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first matching row is mapped, through GetEntity.
                        entity = GetEntity(dt.Rows[0]);
                    }
                }
                return entity;
            }
            catch
            {
                throw;
            }
      }

      /// <summary>
        /// 添加运费模版
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool AddFreightTemplate(AliFreightTemplate template)
        {
            //判断是否已经存在
            if (Exist(template))
            {
                // A template whose ID is already stored is left untouched, and the method reports
                // false. This check runs before the lock is taken.
                return false;
            }
            AutoResetEvent autoEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            // The lock is held across the template insert and all of its child inserts, and is
            // released in the finally block.
            autoEvent.WaitOne();
            try
            {
                //添加主表
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_FREIGHT_TEMPLATE(");
                strSql.Append("TEMPLATE_ID,NAME,IS_DEFAULT");
                strSql.Append(") values (");
                strSql.Append("@TEMPLATE_ID,@NAME,@IS_DEFAULT");
                strSql.Append(") ");
                SQLiteParameter[] parameters = {
					    new SQLiteParameter("@TEMPLATE_ID", DbType.Int64,4){ Value=template.ID},
					    new SQLiteParameter("@NAME", DbType.String,200){ Value=template.Name},
                        new SQLiteParameter("@IS_DEFAULT", DbType.Boolean,1){ Value=template.IsDefault}};

                // Each insert below runs as its own command on the connection string, with no
                // shared transaction. An exception partway through leaves the rows already written
                // in place, rethrows, and still releases the lock. Children are written only when
                // the template insert affected at least one row.
                if (SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0)
                {
                    //先添加物流信息
                    foreach (AliFreightTemplate.FreightSetting item in template.FreightSettingList)
                    {
                        // Every FreightSetting item gets its own new ALI_FREIGHT_SETTING row. The
                        // returned rowid ties the logistics, self-define and self-standard rows to
                        // that one item.
                        int settingID = AddSettingRelation(template.ID);
                        // An item whose setting id is not positive gets no child rows.
                        if (settingID>0)
                        {
                            // Writes the item's single logistics record under the new setting id.
                            AddLogisticsInfo(item.Templates, settingID);

                            //定义模版信息
                            foreach (AliFreightTemplate.Selfdefine selfDef in item.Selfdefines)
                            {
                                // Each detail row is inserted first for its rowid, then linked
                                // with its type. So a SETTING_TYPE value tells which table a
                                // SELF_ID belongs to.
                                int selfID = AddSelfDefine(selfDef, settingID);
                                AddSelfSettingRelation(selfID, settingID, SelfType.Self_Define);
                            }
                            //自定义不包邮国家运费及折扣
                            foreach (AliFreightTemplate.Selfstandard selfStandard in item.Selfstandards)
                            {
                                int selfID = AddSelfStandard(selfStandard, settingID);
                                AddSelfSettingRelation(selfID, settingID, SelfType.Self_Standard);
                            }
                        }
                    }
                }
                // Returns true whenever no exception occurred, including when the template insert
                // affected no rows.
                return true;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Releases the shop lock on every path, including when the exception above is
                // rethrown.
                autoEvent.Set();
            }
        }
        /// <summary>
        /// 添加物流信息
        /// </summary>
        /// <param name="logistics"></param>
        /// <param name="settingID"></param>
        /// <returns></returns>
        bool AddLogisticsInfo(AliFreightTemplate.Template logistics,long settingID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Writes one logistics row keyed by the setting id. The discount values are bound
                // as Int32 and the country lists as strings.
                strSql.Append("insert into ALI_FREIGHT_LOGISTICS(");
                strSql.Append("FREIGHT_SETTING_ID,LOGISTICS_COMPANY,ALL_STANDARD_SHIPPING,ALL_STANDARD_DIS,ALL_FREE_SHIPPING,FREE_SHIPPING_CTY,STANDARD_SHIPPING_CTY,STANDARD_SHIPPING_DIS");
                strSql.Append(") values (");
                strSql.Append("@FREIGHT_SETTING_ID,@LOGISTICS_COMPANY,@ALL_STANDARD_SHIPPING,@ALL_STANDARD_DIS,@ALL_FREE_SHIPPING,@FREE_SHIPPING_CTY,@STANDARD_SHIPPING_CTY,@STANDARD_SHIPPING_DIS");
                strSql.Append(") ");
                SQLiteParameter[] parameters = {
					    new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int64,4){ Value=settingID},
					    new SQLiteParameter("@LOGISTICS_COMPANY", DbType.String,100){ Value=logistics.LogisticsCompany},
                          new SQLiteParameter("@ALL_STANDARD_SHIPPING", DbType.Boolean,1){ Value=logistics.AllStandardShipping},
                          new SQLiteParameter("@ALL_STANDARD_DIS", DbType.Int32,8){ Value=logistics.AllStandardDiscount},
                          new SQLiteParameter("@ALL_FREE_SHIPPING", DbType.Boolean,1){ Value=logistics.AllFreeShipping},
                          new SQLiteParameter("@FREE_SHIPPING_CTY", DbType.String,300){ Value=logistics.FreeShippingCountry},
                          new SQLiteParameter("@STANDARD_SHIPPING_CTY", DbType.String,300){ Value=logistics.StandardShippingCountry},
                          new SQLiteParameter("@STANDARD_SHIPPING_DIS", DbType.Int32,8){ Value= logistics.StandardShippingDiscount}};

                // True when at least one row was inserted.
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加运费模板和设置信息的关系
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        int AddSettingRelation(long templateID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_FREIGHT_SETTING(");
                strSql.Append("TEMPLATE_ID");
                strSql.Append(") values (");
                strSql.Append("@TEMPLATE_ID");
                strSql.Append("); ");
                // last_insert_rowid() is tracked per connection, so it has to run in the same
                // command as the insert. Selecting it from the table yields the same value once
                // per row, and ExecuteScalar keeps the first. With an empty table before the
                // insert, that is the one new row.
                strSql.Append("select last_insert_rowid() from ALI_FREIGHT_SETTING");
                SQLiteParameter[] parameters = {
					    new SQLiteParameter("@TEMPLATE_ID", DbType.Int32,8){ Value=templateID}};
                object obj = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                // Convert.ToInt32 throws OverflowException if the rowid exceeds Int32.MaxValue.
                return Convert.ToInt32(obj);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加自定义运费信息
        /// </summary>
        /// <param name="selfDefine"></param>
        /// <param name="settingID"></param>
        /// <returns></returns>
        int AddSelfDefine(AliFreightTemplate.Selfdefine selfDefine, long settingID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_FREIGHT_SELFDEFINE(");
                strSql.Append("FREIGHT_SETTING_ID,START_ORDER_NUM,END_ORDER_NUM,MIN_FREIGHT,PER_ADD_NUM,ADD_FREIGHT,SHIPPING_CTY");
                strSql.Append(") values (");
                strSql.Append("@FREIGHT_SETTING_ID,@START_ORDER_NUM,@END_ORDER_NUM,@MIN_FREIGHT,@PER_ADD_NUM,@ADD_FREIGHT,@SHIPPING_CTY");
                strSql.Append("); ");
                // Same pattern as AddSettingRelation: the insert and the rowid query share one
                // command, so the id returned is the one this insert generated.
                strSql.Append("select last_insert_rowid() from ALI_FREIGHT_SELFDEFINE");
                // MinFreight and AddFreight are bound as Decimal, and GetSelfdefineBySettingID
                // reads them back as float.
                SQLiteParameter[] parameters = {
					    new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int32,8){Value = settingID},
					    new SQLiteParameter("@START_ORDER_NUM", DbType.Int32,8){ Value = selfDefine.StartOrderNum},
                        new SQLiteParameter("@END_ORDER_NUM", DbType.Int32,8){ Value = selfDefine.EndOrderNum},
                        new SQLiteParameter("@MIN_FREIGHT", DbType.Decimal,8){ Value = selfDefine.MinFreight},
                        new SQLiteParameter("@PER_ADD_NUM", DbType.Int32,8){ Value = selfDefine.PerAddNum},
                        new SQLiteParameter("@ADD_FREIGHT", DbType.Decimal,8){ Value = selfDefine.AddFreight},
                        new SQLiteParameter("@SHIPPING_CTY", DbType.String,300){ Value = selfDefine.ShippingCountry}};
                object obj = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                return Convert.ToInt32(obj);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加自定义不包邮国家运费及折扣
        /// </summary>
        /// <param name="selfstandard"></param>
        /// <param name="settingID"></param>
        /// <returns></returns>
        int AddSelfStandard(AliFreightTemplate.Selfstandard selfstandard, long settingID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_FREIGHT_SELFSTANDARD(");
                strSql.Append("FREIGHT_SETTING_ID,SELF_STANDARD_CTY,SELF_STANDARD_DIS");
                strSql.Append(") values (");
                strSql.Append("@FREIGHT_SETTING_ID,@SELF_STANDARD_CTY,@SELF_STANDARD_DIS");
                strSql.Append("); ");
                // Returns the new ALI_FREIGHT_SELFSTANDARD rowid through the same same-command
                // last_insert_rowid() query.
                strSql.Append("select last_insert_rowid() from ALI_FREIGHT_SELFSTANDARD");
                SQLiteParameter[] parameters = {
					    new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int32,8){ Value = settingID},
					    new SQLiteParameter("@SELF_STANDARD_CTY", DbType.String,300){ Value = selfstandard.SelfStandardCountry},
                        new SQLiteParameter("@SELF_STANDARD_DIS", DbType.Int32,8){ Value = selfstandard.SelfStandardDiscount}};
                object obj = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString,CommandType.Text, strSql.ToString(), parameters);
                return Convert.ToInt32(obj);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加关系
        /// </summary>
        /// <param name="selfID"></param>
        /// <param name="settingID"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool AddSelfSettingRelation(long selfID, long settingID, SelfType type)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_FREIGHT_SETTING_SELF(");
                strSql.Append("FREIGHT_SETTING_ID,SELF_ID,SETTING_TYPE");
                strSql.Append(") values (");
                strSql.Append("@FREIGHT_SETTING_ID,@SELF_ID,@SETTING_TYPE");
                strSql.Append(") ");
                SQLiteParameter[] parameters = {
					    new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int32,8){ Value = settingID},
					    new SQLiteParameter("@SELF_ID", DbType.Int32,8){ Value = selfID},
                        new SQLiteParameter("@SETTING_TYPE", DbType.Int32,8){ Value = (int)type}};
                // True when the link row was inserted.
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取全部运费模板列表
        /// </summary>
        /// <param name="containDetail"></param>
        /// <returns></returns>
        public IList<AliFreightTemplate> GetAll(bool containDetail)
        {
            StringBuilder strSql = new StringBuilder();
            // Reads every template row with no filter or ordering, so the list keeps the order
            // SQLite returns.
            strSql.Append("select * ");
            strSql.Append(" FROM ALI_FREIGHT_TEMPLATE ");
            IList<AliFreightTemplate> list = new List<AliFreightTemplate>();
            DataSet dataSet = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), new SQLiteParameter[0]);
            if (dataSet != null)
            {
                // Each row is mapped through GetEntity. A null DataSet gives an empty list.
                foreach (DataRow dr in dataSet.Tables[0].Rows)
                {
                    AliFreightTemplate entity = GetEntity(dr);
                    list.Add(entity);
                }
            }
            if (!containDetail)
            {
                // Without detail, FreightSettingList keeps whatever value a new AliFreightTemplate
                // gives it.
                return list;
            }
            foreach (AliFreightTemplate entity in list)
            {
                // Loading detail issues one query per template for its setting ids, then three
                // more per setting.
                entity.FreightSettingList =GetFreightSetting(entity.ID);
            }
            return list;
        }

        AliFreightTemplate GetEntity(DataRow dr)
        {
            AliFreightTemplate entity = new AliFreightTemplate();
            if (dr != null)
            {
                // DBNull.ToString() returns an empty string, so this check skips NULL columns.
                // int.Parse throws on non-numeric text and on values outside Int32.
                if (dr["TEMPLATE_ID"].ToString() != "")
                {
                    entity.ID = int.Parse(dr["TEMPLATE_ID"].ToString());
                }
                entity.Name = dr["NAME"].ToString();
                if (dr["IS_DEFAULT"].ToString() != "")
                {
                    // Accepts "1", or "true" in any letter case, as true. For example, "0" or
                    // "False" set false, and a NULL column leaves IsDefault at its default.
                    if ((dr["IS_DEFAULT"].ToString() == "1") || (dr["IS_DEFAULT"].ToString().ToLower() == "true"))
                    {
                        entity.IsDefault = true;
                    }
                    else
                    {
                        entity.IsDefault = false;
                    }
                }
                return entity;
            }
            // Null is returned only when the row itself is null.
            return null;
        }
        #endregion 运费模版设置相关
        #region 获取详细信息
        /// <summary>
        /// 获取运费模板详细信息
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        IList<AliFreightTemplate.FreightSetting> GetFreightSetting(long templateID)
        {
            IList<AliFreightTemplate.FreightSetting> list = new List<AliFreightTemplate.FreightSetting>();
            // Each setting id found for the template becomes one FreightSetting. Its Templates is
            // null when no logistics row exists, and Selfdefines and Selfstandards are null when
            // they have no rows.
            int[] settingIDArray = GetRelationSettingID(templateID);
            for (int i = 0; i < settingIDArray.Length; i++)
            {
                AliFreightTemplate.FreightSetting freightSetting = new AliFreightTemplate.FreightSetting();
                int settingID = settingIDArray[i];
                freightSetting.Templates = GetLogistics(settingID);
                freightSetting.Selfdefines = GetSelfdefineBySettingID(settingID);
                freightSetting.Selfstandards = GetSelfStandardBySettingID(settingID);
                list.Add(freightSetting);
            }
            return list;
        }
        /// <summary>
        /// 设置信息中定义自定义信息
        /// </summary>
        /// <param name="settingID"></param>
        /// <returns></returns>
        IList<AliFreightTemplate.Selfstandard> GetSelfStandardBySettingID(int settingID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SELFSTANDARD_ID, FREIGHT_SETTING_ID, SELF_STANDARD_CTY, SELF_STANDARD_DIS  ");
            strSql.Append("  from ALI_FREIGHT_SELFSTANDARD ");
            strSql.Append(" where FREIGHT_SETTING_ID=@FREIGHT_SETTING_ID");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int32,4)};
            parameters[0].Value = settingID;
            IList<AliFreightTemplate.Selfstandard> list = new List<AliFreightTemplate.Selfstandard>();
            DataSet dataSet = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            // An empty result returns null rather than an empty list, so callers must check for
            // null before iterating.
            if (dataSet.Tables[0].Rows.Count>0)
            {
                AliFreightTemplate.Selfstandard selfStandard;
                foreach (DataRow dr in dataSet.Tables[0].Rows)
                {
                    selfStandard = new AliFreightTemplate.Selfstandard();
                    selfStandard.SelfStandardCountry = dr["SELF_STANDARD_CTY"].ToString();
                    if (dr["SELF_STANDARD_DIS"].ToString() != "")
                    {
                        // uint.Parse throws on a negative or non-numeric stored discount. A NULL
                        // column leaves the default value.
                        selfStandard.SelfStandardDiscount = uint.Parse(dr["SELF_STANDARD_DIS"].ToString());
                    }
                    list.Add(selfStandard);
                }
                return list;
            }
            return null;
        }
        /// <summary>
        /// 获取运费模板关联的设置ID
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        int[] GetRelationSettingID(long templateID)
        {
            try
            {
                List<int> list = new List<int>();
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select  FREIGHT_SETTING_ID  ");
                strSql.Append("  from ALI_FREIGHT_SETTING ");
                strSql.Append(" where TEMPLATE_ID=@TEMPLATE_ID");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@TEMPLATE_ID", DbType.Int32,4)};
                parameters[0].Value = templateID;
                DataSet dataSet = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
               if (dataSet != null)
                {
                    foreach (DataRow dr in dataSet.Tables[0].Rows)
                    {
                        // Rows whose FREIGHT_SETTING_ID is NULL are skipped, because DBNull
                        // converts to an empty string.
                        if ((dr["FREIGHT_SETTING_ID"] != null) && (dr["FREIGHT_SETTING_ID"].ToString() != ""))
                        {
                            // int.Parse throws if a stored id does not fit in Int32.
                            list.Add(int.Parse(dr["FREIGHT_SETTING_ID"].ToString()));
                        }
                    }
                }
                return list.ToArray();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取模板的物流信息
        /// </summary>
        /// <param name="settingID"></param>
        /// <returns></returns>
        AliFreightTemplate.Template GetLogistics(int settingID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FREIGHT_SETTING_ID, LOGISTICS_ID, LOGISTICS_COMPANY, ALL_STANDARD_SHIPPING, ALL_STANDARD_DIS, ALL_FREE_SHIPPING, FREE_SHIPPING_CTY, STANDARD_SHIPPING_CTY, STANDARD_SHIPPING_DIS  ");
            strSql.Append("  from ALI_FREIGHT_LOGISTICS ");
            strSql.Append(" where FREIGHT_SETTING_ID=@FREIGHT_SETTING_ID");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int32,4)};
            parameters[0].Value = settingID;
            AliFreightTemplate.Template template = new AliFreightTemplate.Template();
            DataSet dataSet = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            // Only the first logistics row for the setting is read. Any further rows with the same
            // FREIGHT_SETTING_ID are ignored.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                if (dataSet.Tables[0].Rows[0]["LOGISTICS_COMPANY"] != null)
                {
                    template.LogisticsCompany = dataSet.Tables[0].Rows[0]["LOGISTICS_COMPANY"].ToString();
                }
                // Same boolean rule as GetEntity: "1" or case-insensitive "true" means true, any
                // other non-empty text means false, and NULL leaves the default.
                if (dataSet.Tables[0].Rows[0]["ALL_STANDARD_SHIPPING"].ToString() != "")
                {
                    if ((dataSet.Tables[0].Rows[0]["ALL_STANDARD_SHIPPING"].ToString() == "1") || (dataSet.Tables[0].Rows[0]["ALL_STANDARD_SHIPPING"].ToString().ToLower() == "true"))
                    {
                        template.AllStandardShipping = true;
                    }
                    else
                    {
                        template.AllStandardShipping = false;
                    }
                }
                if (dataSet.Tables[0].Rows[0]["ALL_STANDARD_DIS"].ToString() != "")
                {
                    // uint.Parse on the stored discount throws for negative values.
                    template.AllStandardDiscount = uint.Parse(dataSet.Tables[0].Rows[0]["ALL_STANDARD_DIS"].ToString());
                }
                if (dataSet.Tables[0].Rows[0]["ALL_FREE_SHIPPING"].ToString() != "")
                {
                    if ((dataSet.Tables[0].Rows[0]["ALL_FREE_SHIPPING"].ToString() == "1") || (dataSet.Tables[0].Rows[0]["ALL_FREE_SHIPPING"].ToString().ToLower() == "true"))
                    {
                        template.AllFreeShipping = true;
                    }
                    else
                    {
                        template.AllFreeShipping = false;
                    }
                }
                if (dataSet.Tables[0].Rows[0]["FREE_SHIPPING_CTY"] != null)
                {
                    template.FreeShippingCountry = dataSet.Tables[0].Rows[0]["FREE_SHIPPING_CTY"].ToString();
                }
                if (dataSet.Tables[0].Rows[0]["STANDARD_SHIPPING_CTY"] != null)
                {
                    template.StandardShippingCountry = dataSet.Tables[0].Rows[0]["STANDARD_SHIPPING_CTY"].ToString();
                }
                // The standard shipping discount is parsed as uint the same way. A NULL column
                // leaves its default.
                if (dataSet.Tables[0].Rows[0]["STANDARD_SHIPPING_DIS"].ToString() != "")
                {
                    template.StandardShippingDiscount = uint.Parse(dataSet.Tables[0].Rows[0]["STANDARD_SHIPPING_DIS"].ToString());
                }
                return template;
            }
            // No logistics row for the setting gives null, not an empty Template.
            return null;
        }

        /// <summary>
        /// 根据设置类型获取自定义运费信息
        /// </summary>
        /// <param name="settingID"></param>
        /// <returns></returns>
        IList<AliFreightTemplate.Selfdefine> GetSelfdefineBySettingID(int settingID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SELFDEFINE_ID, FREIGHT_SETTING_ID, START_ORDER_NUM, END_ORDER_NUM, MIN_FREIGHT, PER_ADD_NUM, ADD_FREIGHT, SHIPPING_CTY  ");
            strSql.Append("  from ALI_FREIGHT_SELFDEFINE ");
            strSql.Append(" where FREIGHT_SETTING_ID=@FREIGHT_SETTING_ID");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@FREIGHT_SETTING_ID", DbType.Int32,4)};
            parameters[0].Value = settingID;
            IList<AliFreightTemplate.Selfdefine> list = new List<AliFreightTemplate.Selfdefine>();
            DataSet dataSet=SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            // Returns null when the setting has no self-define rows, just as
            // GetSelfStandardBySettingID does.
            if (dataSet.Tables[0].Rows.Count>0)
            {
                  AliFreightTemplate.Selfdefine selfDefine;
                foreach (DataRow dr in dataSet.Tables[0].Rows)
                {
                    selfDefine = new AliFreightTemplate.Selfdefine();
                    if (dr["START_ORDER_NUM"].ToString() != "")
                    {
                        // The order-count bounds are read as uint, while PerAddNum below is read
                        // as int, so a negative stored bound throws here.
                        selfDefine.StartOrderNum = uint.Parse(dr["START_ORDER_NUM"].ToString());
                    }
                    if (dr["END_ORDER_NUM"].ToString() != "")
                    {
                        selfDefine.EndOrderNum = uint.Parse(dr["END_ORDER_NUM"].ToString());
                    }
                    if (dr["MIN_FREIGHT"].ToString() != "")
                    {
                        // float.Parse reads the text with the current thread culture, and the
                        // value is returned as float, not as the Decimal it was bound with.
                        selfDefine.MinFreight = float.Parse(dr["MIN_FREIGHT"].ToString());
                    }
                    if (dr["PER_ADD_NUM"].ToString() != "")
                    {
                        selfDefine.PerAddNum = int.Parse(dr["PER_ADD_NUM"].ToString());
                    }
                    if (dr["ADD_FREIGHT"].ToString() != "")
                    {
                        selfDefine.AddFreight = float.Parse(dr["ADD_FREIGHT"].ToString());
                    }
                    // A NULL SHIPPING_CTY becomes an empty string, not null.
                    selfDefine.ShippingCountry = dr["SHIPPING_CTY"].ToString();
                    list.Add(selfDefine);
                }
                return list;
            }
            return null;
        }

        #endregion 获取详细信息

    }
}
