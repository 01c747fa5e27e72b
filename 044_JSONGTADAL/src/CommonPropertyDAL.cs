/*
 * Stores SKU property definitions in CommonSkuProperty and their allowed values in
 * CommonSkuPropertyValue, linked by PropertyId. SaveCommonProperty opens one transaction and
 * passes one shared SQLiteCommand to private helpers. The helpers first insert or update the
 * property row and then rewrite its value rows, so they must run in that order on the same
 * command. SelectCommonProperty loads both tables in one batch and attaches the values to their
 * property in memory. DeleteCommonProperty removes a property together with its values, and errors
 * go to StaticConfiguration.DatabaseShowMessage before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    public class CommonPropertyDAL : ICommonPropertyDAL
    {

        /// <summary>
        /// 根据属性Id删除属性
        /// </summary>
        /// <param name="propertyId"></param>
        /// <returns></returns>
        public bool DeleteCommonProperty(int propertyId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.CommonPropertyDB.ConnectionString))
            {
                conn.Open();
                try
                {
                    StringBuilder commandSql = new StringBuilder();
                    // Both DELETE statements travel in one command text. For propertyId 5 it reads
                    // "...PropertyId=5;" twice, once per table, and a single ExecuteNonQuery runs
                    // both.
                    commandSql.AppendFormat("Delete from CommonSkuProperty where PropertyId={0};", propertyId);
                    commandSql.AppendFormat("Delete from CommonSkuPropertyValue where PropertyId={0};", propertyId);

                    using (SQLiteCommand command = new SQLiteCommand(commandSql.ToString(), conn))
                    {
                        command.ExecuteNonQuery();
                    }

                    return true;
                }
                catch (Exception err)
                {
                    StaticConfiguration.DatabaseShowMessage(err.Message, conn.ConnectionString);
                    throw err;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 根据属性对象，保存
        /// </summary>
        /// <param name="property"></param>
        public void SaveCommonProperty(CommonSkuProperty property)
        {            
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.CommonPropertyDB.ConnectionString))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    try
                    {
                        // One command object carries the transaction through every helper. Its
                        // Parameters collection is not cleared between helpers, so each helper
                        // adds to whatever the previous one left.
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            command.Transaction = tran;
                            command.Connection = conn;

                            // A PropertyId above zero marks an existing row, which is updated.
                            // Zero or below inserts a new row, and its generated id is written
                            // back into property.PropertyId before the values are saved with that
                            // id.
                            if (property.PropertyId > 0)
                            {
                                this.UpdateCommonSkuProperty(command, property);
                                this.SaveCommonSkuPropertyValue(command, property);
                            }
                            else
                            {
                                this.SaveCommonSkuProperty(command, property);
                                this.SaveCommonSkuPropertyValue(command, property);
                            }

                            // Commit comes only after both the property row and its values are
                            // written. An exception in any helper reaches the catch, which rolls
                            // back everything.
                            tran.Commit();
                        }
                    }
                    catch (Exception err)
                    {
                        tran.Rollback();
                        StaticConfiguration.DatabaseShowMessage(err.Message, conn.ConnectionString);
                        throw err;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 更新系统属性的信息操作
        /// </summary>
        /// <param name="command"></param>
        /// <param name="property"></param>
        private void UpdateCommonSkuProperty(SQLiteCommand command, CommonSkuProperty property)
        {
            // Overwrites the names and IsSystem of the row matching property.PropertyId. The
            // affected-row count is ignored, so an id with no row changes nothing and raises no
            // error.
            command.CommandText = @"update CommonSkuProperty set PropertyName=@PropertyName,IsSystem=@IsSystem,PropertyCnName=@PropertyCnName,OtherName=@OtherName where PropertyId=@PropertyId";
           
            SQLiteParameter[] param = new SQLiteParameter[]{
                new SQLiteParameter("@PropertyName",DbType.String){Value=property.PropertyName},
                new SQLiteParameter("@PropertyCnName",DbType.String){Value=property.PropertyCnName},
                new SQLiteParameter("@OtherName",DbType.String){Value=property.OtherName},
                 new SQLiteParameter("@IsSystem",DbType.Boolean){Value=property.IsSystem},
                 new SQLiteParameter("@PropertyId",DbType.Int32){Value=property.PropertyId},
            };

            command.Parameters.AddRange(param);

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 保存属性系统信息
        /// </summary>
        /// <param name="command"></param>
        /// <param name="property"></param>
        private void SaveCommonSkuPropertyValue(SQLiteCommand command, CommonSkuProperty property)
        {
            // Runs only when there is at least one value. A null or empty PropertyValues leaves
            // the stored values of the property as they were.
            if (property.PropertyValues != null && property.PropertyValues.Length > 0)
            {
                // Existing values of the property are removed first, so the inserts below replace
                // the whole set rather than adding to it.
                command.CommandText = string.Format("delete from CommonSkuPropertyValue  where PropertyId={0}", property.PropertyId);
                command.ExecuteNonQuery();

                command.CommandText = @"insert  into CommonSkuPropertyValue (PropertyId,PropertyValue,PropertyCnValue,OtherValue,IsSelect) VALUES (@PropertyId,@PropertyValue,@PropertyCnValue,@OtherValue,@IsSelect);";
                // Parameters are created once, and only their Value is reassigned per item. Three
                // values produce three inserts through the same command text.
                command.Parameters.Add(new SQLiteParameter("@PropertyId", DbType.Int32) { Value = property.PropertyId });
                command.Parameters.Add(new SQLiteParameter("@PropertyValue", DbType.String));
                command.Parameters.Add(new SQLiteParameter("@PropertyCnValue", DbType.String));
                command.Parameters.Add(new SQLiteParameter("@OtherValue", DbType.String));
                command.Parameters.Add(new SQLiteParameter("@IsSelect", DbType.Boolean));

                foreach (CommonSkuPropertyValue value in property.PropertyValues)
                {
                    command.Parameters["@PropertyValue"].Value = value.PropertyValue;
                    command.Parameters["@PropertyCnValue"].Value = value.PropertyCnValue;
                    command.Parameters["@OtherValue"].Value = value.OtherValue;
                    command.Parameters["@IsSelect"].Value = value.IsSelect;

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 保存系统属性
        /// </summary>
        /// <param name="command"></param>
        /// <param name="property"></param>
        private void SaveCommonSkuProperty(SQLiteCommand command, CommonSkuProperty property)
        {
            // The batch inserts the row and then selects last_insert_rowid() once per row of
            // CommonSkuProperty. Every result carries the same id, the last one inserted on this
            // connection, and ExecuteScalar keeps the first. With ten rows in the table, it still
            // yields just the new id.
            command.CommandText = @"insert  into CommonSkuProperty (PropertyName,PropertyCnName,OtherName,IsSystem) VALUES (@PropertyName,@PropertyCnName,@OtherName,@IsSystem);select last_insert_rowid() from CommonSkuProperty;";
            command.Parameters.Add(new SQLiteParameter("@PropertyName", DbType.String) { Value = property.PropertyName });
            command.Parameters.Add(new SQLiteParameter("@PropertyCnName", DbType.String) { Value = property.PropertyCnName });
            command.Parameters.Add(new SQLiteParameter("@OtherName", DbType.String) { Value = property.OtherName });
            command.Parameters.Add(new SQLiteParameter("@IsSystem", DbType.Boolean) { Value = property.IsSystem });

            command.CommandType = CommandType.Text;
            // The new id is stored in the caller's object, and SaveCommonSkuPropertyValue then
            // uses it as the PropertyId of every value row.
            property.PropertyId = Convert.ToInt32(command.ExecuteScalar());
        }
        /// <summary>
        /// 获取所有属性
        /// </summary>
        public CommonSkuProperty[] SelectCommonProperty()
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.CommonPropertyDB.ConnectionString))
            {
                conn.Open();
                try
                {
                    // The two SELECT statements in one batch come back as two tables: index 0
                    // holds the properties and index 1 holds all values.
                    StringBuilder commandSql = new StringBuilder();
                    commandSql.AppendFormat("select * from CommonSkuProperty ;");
                    commandSql.AppendFormat("select * from CommonSkuPropertyValue ;");

                    using (SQLiteCommand SQcommand = conn.CreateCommand())
                    {
                        using (DataSet ds = SqliteHelper.ExecuteDataSet(conn, CommandType.Text, commandSql.ToString()))
                        {
                            using (DataTable dataPorperty = ds.Tables[0])
                            {
                                using (DataTable dataPortypeValue = ds.Tables[1])
                                {
                                    List<CommonSkuProperty> propertys = new List<CommonSkuProperty>();
                                    foreach (DataRow dr in dataPorperty.Rows)
                                    {
                                        propertys.Add(GetCommonProperty(dr, dataPortypeValue));
                                    }

                                    return propertys.ToArray();
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    StaticConfiguration.DatabaseShowMessage(err.Message, conn.ConnectionString);
                    throw err;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 获取实体信息
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="commonSkuPropertyValue"></param>
        /// <returns></returns>
        private CommonSkuProperty GetCommonProperty(DataRow dr, DataTable commonSkuPropertyValue)
        {
            // Text columns that come back empty are skipped, leaving the entity's defaults.
            // IsSystem is converted from its text form with Convert.ToBoolean, which accepts True
            // or False in any letter case, and a DBNull IsSystem is left unset.
            CommonSkuProperty entity = new CommonSkuProperty();

            if (dr["PropertyName"].ToString() != "")
            {
                entity.PropertyName = dr["PropertyName"].ToString();
            }
            if (dr["PropertyCnName"].ToString() != "")
            {
                entity.PropertyCnName = dr["PropertyCnName"].ToString();
            }
            if (dr["OtherName"].ToString() != "")
            {
                entity.OtherName = dr["OtherName"].ToString();
            }
            if (dr["IsSystem"] != DBNull.Value && dr["IsSystem"].ToString() != null)
            {
                entity.IsSystem = Convert.ToBoolean(dr["IsSystem"].ToString());
            }
            if (dr["PropertyId"].ToString() != null && dr["PropertyId"].ToString() != "")
            {
                entity.PropertyId = Convert.ToInt32(dr["PropertyId"].ToString());
            }

            DataTable dtCommonSkuPropertyValue = commonSkuPropertyValue;
            // Filters the value table in memory by this property's id, sorted by PropertyId. For
            // PropertyId 5 the filter string is PropertyId='5'.
            DataRow[] drvalues = dtCommonSkuPropertyValue.Select("PropertyId='" + entity.PropertyId + "'", "PropertyId");
            List<CommonSkuPropertyValue> values = new List<CommonSkuPropertyValue>();
            foreach (DataRow drValue in drvalues)
            {
                values.Add(GetcommonSkuPropertyValue(drValue));
            }
            entity.PropertyValues = values.ToArray();

            return entity;
        }

        /// <summary>
        /// 获取实体对应属性值操作
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private CommonSkuPropertyValue GetcommonSkuPropertyValue(DataRow row)
        {
            // Maps one value row the same way: empty text leaves a field unset, and IsSelect is
            // read only when the column is not DBNull.
            CommonSkuPropertyValue entity = new CommonSkuPropertyValue();

            if (row["PropertyValue"].ToString() != "")
            {
                entity.PropertyValue = row["PropertyValue"].ToString();
            }
            if (row["PropertyCnValue"].ToString() != "")
            {
                entity.PropertyCnValue = row["PropertyCnValue"].ToString();
            }
            if (row["OtherValue"].ToString() != "")
            {
                entity.OtherValue = row["OtherValue"].ToString();
            }
            if (row["IsSelect"] != DBNull.Value && row["IsSelect"].ToString() != null)
            {
                entity.IsSelect = Convert.ToBoolean(row["IsSelect"].ToString());
            }
            return entity;
        }

    }
}
