/*
 * Stores and pages through the shop's picture list in the AliImage2 table of the product database.
 * Deleting and bulk saving hold a per-shop lock, so CurrentShop has to be assigned before those
 * calls; the paging and search methods read without the lock. GetPageItems hands off to
 * SearchImagesFromData whenever search text is given. Both turn a display label such as "默认排序" or
 * "图片大小 - 升序" into an ORDER BY column and direction and compute a LIMIT/OFFSET from page number
 * and size. They then convert the returned rows through GetImagesByDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.SQLiteDAL
{
    public class ImageDAL : IImageDAL
    {
        // 数据库同步锁
        private AutoResetEvent DBLock;
        private ONLINE_SHOP _currentShop;

        /// <summary>
        /// 当前店铺。
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get
            {
                return this._currentShop;
            }
            set
            {
                this._currentShop = value;
                if (value != null)
                {
                    // The lock is fetched from CommonDAL by shop name whenever a non-null shop is
                    // assigned. Assigning null keeps the previous lock.
                    this.DBLock = CommonDAL.GetCurrentDBLock(value.SHOP_NAME);
                }
            }
        }

        public void DeleteImages()
        {
            // WaitOne and Set on the AutoResetEvent act as enter and exit. Set releases a single
            // waiter, so it must run in finally or later callers would block.
            this.DBLock.WaitOne();
            try
            {
                var sql = "delete from AliImage2;";
                SqliteHelper.ExecuteNonQuery(this.CurrentShop.ProductConnectionString, CommandType.Text, sql, null);
            }
            finally
            {
                this.DBLock.Set();
            }
        }

        public bool DeleteImage(long imageId)
        {
            if (imageId <= 0L)
                throw new ArgumentOutOfRangeException("imageId");

            this.DBLock.WaitOne();
            try
            {
                // imageId has already been checked as a positive long when it is formatted into
                // the statement. The method reports true when at least one row was removed.
                var sql = string.Format("delete from AliImage2 where ImageId = {0};", imageId);
                return SqliteHelper.ExecuteNonQuery(this.CurrentShop.ProductConnectionString, CommandType.Text, sql, null) > 0;
            }
            finally
            {
                this.DBLock.Set();
            }
        }

        /// <summary>
        /// All images are inserted in one transaction while the lock is held. sort is advanced
        /// before each image, so the first image gets sort+1 and the caller is left with the last
        /// value used. Example: starting at 10 with three images gives 11, 12, 13 and leaves sort
        /// at 13.
        /// </summary>
        public void SaveImages(AliImage2[] images, ref long sort)
        {
            this.DBLock.WaitOne();
            using (var conn = new SQLiteConnection(this.CurrentShop.ProductConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    try
                    {
                        var sql = "insert into AliImage2(ImageId,DisplayName,Url,Height,Width,FileSize,ReferenceCount,GroupId,Sort) values (@ImageId,@DisplayName,@Url,@Height,@Width,@FileSize,@ReferenceCount,@GroupId,@Sort)";
                        foreach (var image in images)
                        {
                            var parames = new SQLiteParameter[]
                            {
								new SQLiteParameter("@ImageId" , DbType.Int64){Value = image.Id},
								new SQLiteParameter("@DisplayName" , DbType.String){Value = image.DisplayName},
								new SQLiteParameter("@Url" , DbType.String){Value=image.Url},
								new SQLiteParameter("@Height" , DbType.Int64){Value = image.Height},
								new SQLiteParameter("@Width" , DbType.Int64){Value = image.Width},
								new SQLiteParameter("@FileSize" , DbType.Int64){Value=image.FileSize},
								new SQLiteParameter("@ReferenceCount" , DbType.Int64){Value=image.ReferenceCount},
								new SQLiteParameter("@GroupId" , DbType.Int64){Value=image.GroupId},
								new SQLiteParameter("@Sort" , DbType.Int64){Value=++sort},
                            };
                            // A row whose insert throws is skipped and the remaining rows
                            // continue. Its sort number stays consumed, so the stored Sort values
                            // can have gaps.
                            try
                            {
                                SqliteHelper.ExecuteNonQuery(trans, CommandType.Text, sql, parames);
                            }
                            catch
                            {
                                continue;
                            }
                            
                        }
                        // The commit happens after the loop, so the rows from this call become
                        // visible together.
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        // Closing the connection and releasing the lock in finally frees the lock
                        // after both commit and rollback.
                        conn.Close();
                        this.DBLock.Set();
                    }
                }
            }
        }

        ///<summary>
        /// 分页取数据
        ///</summary>
        ///<param name="groupId">分组编号</param>
        ///<param name="currentPage">当前页</param>
        ///<param name="pageSize">分页大小</param>
        ///<param name="totalCount">总数目</param>
        ///<param name="SortingWayName">排序方式</param>
        ///<param name="SerchText">搜索条件</param>
        ///<returns>data</returns>
        public AliImage2[] GetPageItems(long? groupId, int currentPage, int pageSize, out int totalCount, string SortingWayName, string SerchText)
        {
            // With non-blank search text the group filter is not applied, and matching runs over
            // all groups.
            if (!string.IsNullOrWhiteSpace(SerchText))
            {
                return SearchImagesFromData(SerchText, out totalCount, currentPage, pageSize, SortingWayName);
            }

            DataTable data = null;
            AliImage2[] images = null;
            string sumstrWhere = "select count() from aliimage2";
            var parameters = new List<SQLiteParameter>();
            // A null or negative groupId means all groups. Only a value of 0 or more restricts the
            // count and the page.
            if (groupId >= 0 && groupId != null)
            {
                sumstrWhere = "select count() from AliImage2 where groupid = @GroupId";
                parameters.Add(new SQLiteParameter("@GroupId", DbType.Int64) { Value = groupId });
            }

            // The count is parsed from the scalar's text form into an int.
            totalCount = int.Parse(SqliteHelper.ExecuteScalar(CurrentShop.ProductConnectionString, CommandType.Text, sumstrWhere, parameters.ToArray()).ToString());

            int beginIndex = 0;
            string sql = null;
            // "默认排序" orders by the stored Sort column ascending, which holds the numbers assigned
            // by SaveImages.
            if (SortingWayName == "默认排序")
            {
                if (currentPage != 1)
                {
                    // Page numbers start at 1, so page 3 with a page size of 20 gives offset 40.
                    beginIndex = (currentPage - 1) * pageSize;
                }
                //根据序号排序
                sql = "select * from AliImage2 order by Sort asc" + " limit " + pageSize + " Offset " + beginIndex + " ";
                if (groupId >= 0 && groupId != null)
                {
                    sql = "select * from AliImage2 where groupid = " + groupId + " order by Sort asc" + " limit " + pageSize + " Offset " + beginIndex + " ";
                }
                data = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, sql, null);
                images = (GetImagesByDataTable(data));
                return images;
            }
            string kind;
            // The label is split on " - " into a field label and a direction; for example, "图片名称 -
            // 降序" gives DisplayName with desc. The label must contain the separator so that
            // strs[1] exists.
            string[] strs = SortingWayName.Split(new string[] { " - " }, StringSplitOptions.None);
            kind = GetSort(strs);

            string ascOrdesc;
            // Only "升序" selects ascending; any other direction text gives desc.
            if (strs[1] == "升序")
            {
                ascOrdesc = "asc";
            }
            else
            {
                ascOrdesc = "desc";
            }

            // In this branch page 0 is treated as page 1.
            if (currentPage == 0)
            {
                currentPage = 1;
            }
            if (currentPage != 1)
            {
                beginIndex = (currentPage - 1) * pageSize;
            }
            sql = "select * from AliImage2 order by " + kind + " " + ascOrdesc + " limit " + pageSize + " Offset " + beginIndex + " ";

            if (groupId >= 0 && groupId != null)
            {
                sql = "select * from AliImage2 where groupid = " + groupId + " order by " + kind + " " + ascOrdesc + " limit " + pageSize + " Offset " + beginIndex + " ";
            }
            data = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, sql, null);
            images = (GetImagesByDataTable(data));
            return images;
        }

        /// <summary>
        /// Maps the field part of the sort label to a column name, and an unknown label falls back
        /// to ImageId. As a result, only these four column names can reach the ORDER BY text.
        /// </summary>
        private static string GetSort(string[] strs)
        {
            string kind;
            switch (strs[0])
            {
                case "序号":
                    kind = "ImageId";
                    break;
                case "图片名称":
                    kind = "DisplayName";
                    break;
                case "图片大小":
                    kind = "FileSize";
                    break;
                case "引用次数":
                    kind = "ReferenceCount";
                    break;
                default:
                    kind = "ImageId";
                    break;
            }
            return kind;
        }

        /// <summary>
        /// Each call builds a new array, because each command gets its own parameter objects. Null
        /// becomes an empty string, which makes the LIKE pattern '%%' and matches every non-null
        /// DisplayName.
        /// </summary>
        private static SQLiteParameter[] CreateSearchParameters(string searchText)
        {
            return new SQLiteParameter[]
            {
                new SQLiteParameter("@SearchText", DbType.String) { Value = searchText ?? string.Empty }
            };
        }

        ///<summary>
        /// 通过搜索条件和当前的页码，读取数据
        ///</summary>
        ///<param name="searchText">搜索条件</param>
        ///<param name="totalCount">总数目</param>
        ///<param name="currentPage">当前页</param>
        ///<param name="pageSize">每一页的数据条数</param>
        ///<param name="SortingWayName">排序方式</param>
        ///<returns>读取到的数据</returns>
        public AliImage2[] SearchImagesFromData(string searchText, out int totalCount, int currentPage, int pageSize, string SortingWayName)
        {
            // The search text is bound as a parameter and joined with % in SQL, so it matches
            // anywhere in DisplayName. Wildcards in the text (% and _) keep their LIKE meaning,
            // and SQLite's LIKE ignores ASCII letter case by default.
            string sumSql = "select count() from aliimage2 where DisplayName like '%' || @SearchText || '%' ";
            totalCount = int.Parse(SqliteHelper.ExecuteScalar(CurrentShop.ProductConnectionString, CommandType.Text, sumSql, CreateSearchParameters(searchText)).ToString());
            int beginIndex = 0;

            string sql = null;
            DataTable data = null;
            AliImage2[] images = null;
            if (SortingWayName == "默认排序")
            {
                if (currentPage != 1)
                {
                    beginIndex = (currentPage - 1) * pageSize;
                }
                //根据序号排序
                sql = "select * from aliimage2 where DisplayName like '%' || @SearchText || '%' " + "order by Sort asc" + " limit " + pageSize + " Offset " + beginIndex + "";
                data = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, sql, CreateSearchParameters(searchText));
                images = (GetImagesByDataTable(data));
                return images;
            }

            string kind;
            string[] strs = SortingWayName.Split(new string[] { " - " }, StringSplitOptions.None);
            kind = GetSort(strs);

            string ascOrdesc;
            if (strs[1] == "升序")
            {
                ascOrdesc = "asc";
            }
            else
            {
                ascOrdesc = "desc";
            }

            if (currentPage == 0)
            {
                currentPage = 1;
            }
            if (currentPage != 1)
            {
                beginIndex = (currentPage - 1) * pageSize;
            }

            sql = "select * from aliimage2 where DisplayName like '%' || @SearchText || '%' " + "order by "
              + kind + " " + ascOrdesc + " limit " + pageSize + " Offset " + beginIndex + "";
            data = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, sql, CreateSearchParameters(searchText));
            images = (GetImagesByDataTable(data));
            return images;

        }

        /// <summary>
        /// Columns are read by position from select *, so the table's column order must stay the
        /// one these indexes assume. Each numeric cell goes through ToString and Parse, so a NULL
        /// or non-numeric value makes the call throw. An empty table gives an empty array, never
        /// null.
        /// </summary>
        private static AliImage2[] GetImagesByDataTable(DataTable data)
        {
            AliImage2 image2 = null;
            var list = new List<AliImage2>();
            if (data.Rows.Count > 0)
            {
                foreach (DataRow dr in data.Rows)
                {
                    image2 = new AliImage2(
                        long.Parse(dr[0].ToString()),
                        dr[1].ToString(),
                        dr[2].ToString(),
                        long.Parse(dr[7].ToString()),
                        int.Parse(dr[4].ToString()),
                        int.Parse(dr[3].ToString()),
                        int.Parse(dr[6].ToString()),
                        long.Parse(dr[5].ToString()));
                    list.Add(image2);
                }
            }
            return list.ToArray();
        }
    }
}
