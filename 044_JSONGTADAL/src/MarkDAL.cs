/*
 * Reads and writes mark records in the main SQLite database and links local mark IDs to online IDs
 * for each member. LoadItems joins MARK with the current member's MarkRelate rows and turns each
 * row into a Mark through GetEntity. GetAllMarkRelate returns that member's local-to-online map.
 * Save inserts through AddMark when Id is 0 and otherwise replaces the row by Id. UpdateMark adds
 * a link row, and Delete removes a mark by Id. Errors are reported through
 * StaticConfiguration.DatabaseShowMessage and then rethrown, except that a constraint violation in
 * Save becomes a UniqueException.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
namespace JSON.GTA.DAL
{
    /// <summary>
    /// 标记数据交互类
    /// </summary>
    public class MarkDAL : IMarkDAL
    {
        /// <summary>
        /// 读取所有标记信息
        /// </summary>
        /// <returns></returns>
        public GTA.Entity.Mark[] LoadItems()
        {
            // The member ID is formatted straight into the SQL text. The left join keeps marks
            // that have no link for this member, and for those marks the r.* columns come back as
            // DBNull.
            string str = string.Format("select Mark.* ,r.* from MARK left join MarkRelate r  " +
                    " on r.[LocalId]=Mark.Id and  r.[MemberId]={0}; ", AppContext.OnlineAccount.GetMemberId());
            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, str).Tables[0];
            // The array is sized from the row count and filled in the order the query returns
            // rows.
            Entity.Mark[] items = new Entity.Mark[dt.Rows.Count];
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                items[i] = GetEntity(dr);
                i++;
            }   
            return items;
        }

        /// <summary>
        /// 将数据从DataRow转换成对象
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private Entity.Mark GetEntity(DataRow dr)
        {
            // Every column is read through ToString, so DBNull becomes an empty string and the
            // matching property keeps its default. Numeric columns use int.Parse, which throws on
            // non-numeric text.
            Entity.Mark item = new Entity.Mark();
            if (dr["ID"].ToString() != "")
            {
                item.Id = int.Parse(dr["ID"].ToString());
            }
            //远程ID
            if (dr["OnlineId"] != null && dr["OnlineId"].ToString() != "")
            {
                // OnlineId comes from the joined MarkRelate row. When the mark has no link for
                // this member, the value is empty and OnlineSeqId stays unset.
                item.OnlineSeqId = int.Parse(dr["OnlineId"].ToString());
            }
            //标题
            item.Title = dr["TITLE"].ToString();
            //简标题
            if (dr["SHORT_TITLE"].ToString() != "")
            {
                item.ShortTitle = dr["SHORT_TITLE"].ToString();
            }
            //是否为系统标记
            if (dr["ISSYSTEM"].ToString() != "")
            {
                // "1" or "true" in any case gives true. Any other non-empty value, such as "0" or
                // "false", gives false.
                if ((dr["ISSYSTEM"].ToString() == "1") || (dr["ISSYSTEM"].ToString().ToLower() == "true"))
                {
                    item.IsSystem = true;
                }
                else
                {
                    item.IsSystem = false;
                }
            }
            //是否为异常标记
            if (dr["ISEXCEPTION"].ToString() != "")
            {
                if ((dr["ISEXCEPTION"].ToString() == "1") || (dr["ISEXCEPTION"].ToString().ToLower() == "true"))
                {
                    item.IsException = true;
                }
                else
                {
                    item.IsException = false;
                }
            }
            //前景色
            item.Foreground = dr["FORECOLOR"].ToString();
            //背景色
            item.Background = dr["BACKGROUND"].ToString();
            //排序
            if (dr["SORT"].ToString() != "")
            {
                item.Sort = int.Parse(dr["SORT"].ToString());
            }
            if (dr["MARKTYPE"].ToString() != "")
            {
                // The text is parsed as int, narrowed to byte and then cast to MarkType. For
                // example, "3" gives the MarkType whose value is 3.
                item.Type = (GTA.API.Contract.MarkType)(byte)int.Parse(dr["MARKTYPE"].ToString());
            }
            return item;
        }
        /// <summary>
        /// 获取所有绑定关系
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, int> GetAllMarkRelate()
        {
            // Keys are local mark IDs and values are online IDs, for the current member only.
            string str = string.Format("select * from MarkRelate where MemberId={0}", AppContext.OnlineAccount.GetMemberId());
            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, str).Tables[0];
            Dictionary<int, int> rlt = new Dictionary<int, int>();
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    // Rows whose IDs fail to parse, or whose LocalId is already in the dictionary,
                    // are dropped by the empty catch. As a result, the first row for each LocalId
                    // is the one kept.
                    rlt.Add(int.Parse(dr["LocalId"].ToString()), int.Parse(dr["OnlineId"].ToString()));
                }
                catch { }
            }
            return rlt;
        }
        /// <summary>
        /// 保存标记
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Save(Entity.Mark item)
        {
            try
            {
                // An Id of 0 means the mark is not stored yet. AddMark inserts it and writes the
                // new row ID back into item.Id.
                if (item.Id == 0)
                {
                    return AddMark(item);
                }
                else
                {
                    #region SQL
                    StringBuilder strSql = new StringBuilder();
                    // SQLite's REPLACE deletes any row that conflicts on a unique key and then
                    // inserts this one. An Id that is not yet in the table is therefore inserted
                    // with that exact Id.
                    strSql.Append("REPLACE into MARK(");
                    strSql.Append("ID,TITLE,SHORT_TITLE,ISSYSTEM,ISEXCEPTION,FORECOLOR,BACKGROUND,SORT,MARKTYPE)");
                    strSql.Append(" values (");
                    strSql.Append("@ID,@TITLE,@SHORT_TITLE,@ISSYSTEM,@ISEXCEPTION,@FORECOLOR,@BACKGROUND,@SORT,@MARKTYPE);");
                    // Parameters are matched by name in the SQL, so their order here only matters
                    // for the index-based assignments below, where @ID is index 8.
                    SQLiteParameter[] parameters ={
					new SQLiteParameter("@TITLE",DbType.String,100),
					new SQLiteParameter("@SHORT_TITLE",DbType.String,20),
					new SQLiteParameter("@ISSYSTEM",DbType.Boolean),
					new SQLiteParameter("@ISEXCEPTION",DbType.Boolean),
					new SQLiteParameter("@FORECOLOR",DbType.String,20),
					new SQLiteParameter("@BACKGROUND",DbType.String,20),
					new SQLiteParameter("@SORT",DbType.Int32,4),
                    new SQLiteParameter("@MARKTYPE",DbType.Int32,4),
					new SQLiteParameter("@ID",DbType.Int32,4)};
                    #endregion
                    #region Values
                    parameters[0].Value = item.Title;
                    parameters[1].Value = item.ShortTitle;
                    parameters[2].Value = item.IsSystem;
                    parameters[3].Value = item.IsException;
                    parameters[4].Value = item.Foreground;
                    parameters[5].Value = item.Background;
                    parameters[6].Value = item.Sort;
                    parameters[7].Value = (int)item.Type;
                    parameters[8].Value = item.Id;
                    #endregion

                    return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0;
                }
            }
            catch (Exception ex)
            {
                //记录数据库错误日志
                if (ex.Message.Contains("Abort due to constraint violation"))
                {
                    // The SQLite constraint-failure message is matched as text and turned into
                    // UniqueException. Other errors are reported and rethrown by the bare throw,
                    // which keeps the original stack trace.
                    throw new GTA.Exceptions.UniqueException();
                }
                else
                {
                    StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB);
                    throw;
                }
            }
        }
        /// <summary>
        /// 新建绑定关系
        /// </summary>
        /// <param name="LocalId"></param>
        /// <param name="OnlineId"></param>
        /// <returns></returns>
        public bool UpdateMark(int LocalId, int OnlineId)
        {
            try
            {
                #region SQL
                // Inserts a new MarkRelate row that links LocalId to OnlineId under the current
                // member. No existing row is updated.
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into MarkRelate(");
                strSql.Append("LocalId,MemberId,OnlineId)");
                strSql.Append(" values (");
                strSql.Append("@LocalId,@MemberId,@OnlineId);");
                SQLiteParameter[] parameters ={
					  new SQLiteParameter("@LocalId",DbType.Int32,4),
					  new SQLiteParameter("@MemberId",DbType.Int32,4),
					  new SQLiteParameter("@OnlineId",DbType.Int32,4)
                    };
                #endregion
                #region Values
                parameters[0].Value = LocalId;
                parameters[1].Value = AppContext.OnlineAccount.GetMemberId();
                parameters[2].Value = OnlineId;
                #endregion
                return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (Exception ex)
            {
                StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB);
                // throw ex resets the exception's stack trace to this method, unlike the bare
                // throw used in Save, AddMark and Delete.
                throw ex;
            }
        }

        /// <summary>
        /// 添加标记
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool AddMark(GTA.Entity.Mark item)
        {
            try
            {
                #region SQL
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into MARK(");
                strSql.Append("TITLE,SHORT_TITLE,ISSYSTEM,ISEXCEPTION,FORECOLOR,BACKGROUND,SORT,MARKTYPE)");
                strSql.Append(" values (");
                strSql.Append("@TITLE,@SHORT_TITLE,@ISSYSTEM,@ISEXCEPTION,@FORECOLOR,@BACKGROUND,@SORT,@MARKTYPE);");
                // The insert and last_insert_rowid run as one batch through ExecuteScalar, which
                // returns the first column of the first result row. The select returns one row per
                // MARK row, all holding the same new ID, so only the first row is used.
                strSql.Append("select last_insert_rowid() from MARK;");
                SQLiteParameter[] parameters ={
					new SQLiteParameter("@TITLE",DbType.String,100),
					new SQLiteParameter("@SHORT_TITLE",DbType.String,20),
					new SQLiteParameter("@ISSYSTEM",DbType.Boolean),
					new SQLiteParameter("@ISEXCEPTION",DbType.Boolean),
					new SQLiteParameter("@FORECOLOR",DbType.String,20),
					new SQLiteParameter("@BACKGROUND",DbType.String,20),
					new SQLiteParameter("@SORT",DbType.Int32,4),
                    new SQLiteParameter("@MARKTYPE",DbType.Int32,4)
                    };
                #endregion
                #region Values
                parameters[0].Value = item.Title;
                parameters[1].Value = item.ShortTitle;
                parameters[2].Value = item.IsSystem;
                parameters[3].Value = item.IsException;
                parameters[4].Value = item.Foreground;
                parameters[5].Value = item.Background;
                parameters[6].Value = item.Sort;
                parameters[7].Value = (int)item.Type;
                #endregion

                object rlt = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters);
                // A null result returns false and leaves item.Id unchanged.
                if (rlt == null)
                {
                    return false;
                }
                // For example, a result of 12 sets item.Id to 12 and returns true.
                item.Id = Convert.ToInt32(rlt);
                return (item.Id > 0);
            }
            catch (Exception ex)
            {
                //记录数据库错误日志
                StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB);
                throw;
            }
        }

        /// <summary>
        /// 删除标记
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Delete(GTA.Entity.Mark item)
        {
            try
            {
                #region SQL
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from MARK ");
                strSql.Append(" where ID=@ID");
                SQLiteParameter[] parameters ={
					new SQLiteParameter("@ID",DbType.Int32,4)};
                #endregion
                #region Values
                parameters[0].Value = item.Id;
                #endregion
                // Returns false when no MARK row has item.Id. This statement leaves any MarkRelate
                // rows for that Id in place.
                if (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                //记录数据库错误日志
                StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB);
                throw ;
            }
        }


    }
}
