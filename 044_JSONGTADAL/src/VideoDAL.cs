/*
 * Stores, updates, deletes and pages VideoInfo rows in the video SQLite database, opening a new
 * connection from DatabaseInfo.VideoDB on every call. Delete and Saves run one reused command per
 * input item inside a transaction. They commit only when all items succeed; otherwise they roll
 * back, report through StaticConfiguration.DatabaseShowMessage and rethrow. GetPageItems returns
 * one page filtered by shop and optional URL text, together with the total count. GetItems and
 * Update swallow errors and return the rows read so far or false.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;

namespace JSON.GTA.DAL
{
    public class VideoDAL:IVideoDAL
    {
        public bool Delete(List<int> values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.VideoDB.ConnectionString))
            {
                conn.Open();
                // All deletes share this transaction, so a failure on any ID rolls back the IDs
                // already deleted in this call.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(" DELETE FROM VideoInfo where VideoID=@VideoID ;");
                    using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                    {
                        try
                        {
                            SQLiteParameter[] parameters = new SQLiteParameter[] 
                            {
                                new SQLiteParameter("@VideoID",DbType.Int64)
                            };
                            cmd.Parameters.AddRange(parameters);
                            foreach (int idx in values)
                            {
                                // Only the @VideoID value changes between executions. An ID with
                                // no matching row deletes nothing and raises no error, and an
                                // empty list commits an empty transaction and returns true.
                                cmd.Parameters["@VideoID"].Value = idx;
                                cmd.ExecuteNonQuery();
                            }
                            transaction.Commit();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            transaction.Rollback();
                            StaticConfiguration.DatabaseShowMessage(ex.Message, conn.ConnectionString);
                            throw;
                        }
                    }
                }
            }
        }

        public int Saves(List<VideoInfo> values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.VideoDB.ConnectionString))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    StringBuilder sb = new StringBuilder();
                    // VideoID is not supplied, so SQLite assigns it. The trailing select returns
                    // that ID after each execution.
                    sb.AppendLine("REPLACE INTO [VideoInfo] (");
                    sb.AppendLine(" [ShopId], [VideoUrl], [ThumbnailUrl],[VideoUploadId]");
                    sb.AppendLine(") Values ");
                    sb.AppendLine("   (@ShopId , @VideoUrl , @ThumbnailUrl,@VideoUploadId );");
                    sb.AppendLine("select last_insert_rowid() from VideoInfo");
                    using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                    {
                        try
                        {
                            int rows = 0;
                            SQLiteParameter[] parameters = new SQLiteParameter[] 
                            {
                                new SQLiteParameter("@ShopId",DbType.Int64),
                                new SQLiteParameter("@VideoUrl",DbType.String, 256),
                                new SQLiteParameter("@ThumbnailUrl",DbType.String, 256),
                                new SQLiteParameter("@VideoUploadId",DbType.String, 100),
                            };
                            cmd.Parameters.AddRange(parameters);
                            foreach (VideoInfo idx in values)
                            {
                                cmd.Parameters["@ShopId"].Value = idx.ShopId;
                                cmd.Parameters["@VideoUrl"].Value = idx.VideoUrl;
                                cmd.Parameters["@ThumbnailUrl"].Value = idx.ThumbnailUrl;
                                cmd.Parameters["@VideoUploadId"].Value = idx.VideoUploadId;
                                // rows holds the last inserted row ID, not a count. For example,
                                // three videos given IDs 7, 8 and 9 make the method return 9, and
                                // an empty list returns 0.
                                rows = Convert.ToInt32(cmd.ExecuteScalar());
                            }
                            transaction.Commit();
                            return rows;
                        }
                        catch (Exception ex)
                        {
                            transaction.Rollback();
                            StaticConfiguration.DatabaseShowMessage(ex.Message, conn.ConnectionString);
                            throw;
                        }
                    }
                }
            }
        }

        public VideoInfo[] GetPageItems(int ShopId, int currentPage, int pageSize, out int totalCount, String SerchText)
        {
            String condition = String.Empty;

            StringBuilder sbw = new StringBuilder();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();

            // ShopId is an int and is formatted into the text. The search text is passed as a
            // parameter wrapped in % for a contains match, so " mp4 " becomes "%mp4%" after
            // trimming.
            sbw.AppendFormat(" where ShopId = {0} ", ShopId);

            if (!String.IsNullOrWhiteSpace(SerchText))
            {
                sbw.Append(" and VideoUrl like @SerchText ");
                parameters.Add(new SQLiteParameter("@SerchText", "%" + SerchText.Trim() + "%"));
            }

            condition = sbw.ToString();

            string total = "select count() from VideoInfo " + condition + " ; ";
            totalCount = 0;
            int idx = 0;
            // The offset is (currentPage - 1) * pageSize. For example, page 3 with a page size of
            // 20 skips 40 rows, and page 1 skips none.
            if (currentPage != 1) idx = (currentPage - 1) * pageSize;
            string str =
                "select * from VideoInfo " + condition
                + " order by VideoID asc limit " + pageSize.ToString() + " Offset "
                + idx.ToString() + " ";
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.VideoDB.ConnectionString))
            {
                conn.Open();
                try
                {
                    StringBuilder sb = new StringBuilder();
                    // Both selects go into one batch, so the DataSet holds two tables: the count
                    // in Tables[0] and the page rows in Tables[1]. The search parameter serves
                    // both statements.
                    sb.AppendFormat(total);
                    sb.AppendFormat(str);
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        using (DataSet ds = SqliteHelper.ExecuteDataSet(conn, CommandType.Text, sb.ToString(), parameters.ToArray()))
                        {
                            using (DataTable dt1 = ds.Tables[0])
                            {
                                using (DataTable dt = ds.Tables[1])
                                {
                                    // The count covers every matching row, not just this page, so
                                    // callers can compute the page count from it.
                                    totalCount = Convert.ToInt32(dt1.Rows[0][0]);
                                    List<VideoInfo> lists = new List<VideoInfo>();
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        VideoInfo data = new VideoInfo();
                                        data.VideoID = dr["VideoID"].ToInt32(0);
                                        data.ShopId = dr["ShopId"].ToInt32(0);
                                        data.VideoUploadId = dr["VideoUploadId"].ToString();
                                        data.VideoUrl = dr["VideoUrl"].ToString();
                                        data.ThumbnailUrl = dr["ThumbnailUrl"].ToString();
                                        data.VideoSize = dr["VideoSize"].ToDouble(0);
                                        lists.Add(data);
                                    }
                                    return lists.ToArray();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    StaticConfiguration.DatabaseShowMessage(ex.Message, conn.ConnectionString);
                    // throw ex resets the stack trace to this method. totalCount has already been
                    // set to 0, so callers that catch the exception see 0.
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public List<VideoInfo> GetItems(int ShopId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.VideoDB.ConnectionString))
            {
                List<VideoInfo> lists = new List<VideoInfo>();
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // ShopId is formatted into the SQL as an int. All rows for the shop are
                        // returned, without ordering or paging.
                        string sql = String.Format("select * from VideoInfo where ShopId={0}", ShopId);
                        using (DataTable dt = SqliteHelper.ExecuteDataTable(conn, CommandType.Text, sql))
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                VideoInfo data = new VideoInfo();
                                data.VideoID = dr["VideoID"].ToInt32(0);
                                data.ShopId = dr["ShopId"].ToInt32(0);
                                data.VideoUploadId = dr["VideoUploadId"].ToString();
                                data.VideoUrl = dr["VideoUrl"].ToString();
                                data.ThumbnailUrl = dr["ThumbnailUrl"].ToString();
                                data.VideoSize = dr["VideoSize"].ToDouble(0);
                                lists.Add(data);
                            }
                            return lists;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any error returns the list built so far, which may be partial or empty,
                    // instead of throwing, and the error is not reported.
                    return lists;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public bool Update(VideoInfo values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.VideoDB.ConnectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        string sql = "update VideoInfo set VideoUploadId=@VideoUploadId,VideoUrl=@VideoUrl,ThumbnailUrl=@ThumbnailUrl where VideoID=@VideoID";
                        using (SQLiteCommand sCommand = new SQLiteCommand(sql,conn))
                        {
                            // Null strings are stored as empty strings. ShopId and VideoSize are
                            // not changed by this statement.
                            sCommand.Parameters.AddWithValue("@VideoUploadId", values.VideoUploadId ?? String.Empty);
                            sCommand.Parameters.AddWithValue("@VideoUrl", values.VideoUrl ?? String.Empty);
                            sCommand.Parameters.AddWithValue("@ThumbnailUrl", values.ThumbnailUrl ?? String.Empty);
                            sCommand.Parameters.AddWithValue("@VideoID", values.VideoID);
                            sCommand.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure returns false without reporting the error. The affected-row
                    // count is never checked, so a VideoID with no row still returns true.
                    return false;
                }
                finally
                {
                    conn.Close();
                }
            }
            return true;
        }
    }
}
