/*
 * Stores a shop's image bank in SQLite, with a tree of image groups in ALI_IMAGE_GROUP and image
 * records in ALI_IMAGE. Every query uses the connection string of CurrentShop.DBS[0], so
 * CurrentShop must be set before any call. Each write method waits on the event CommonDAL returns
 * for the shop name and sets it again in finally; the read methods skip this lock. Group trees are
 * written by turning ChildGroups into a batch of REPLACE statements and read back by matching
 * PARENT_GROUP_ID, starting from -1. Group writes catch exceptions and return false, while image
 * writes rethrow them.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// Data access for one shop's image groups and images; the shop is chosen by the CurrentShop
    /// property rather than by method arguments.
    /// </summary>
    public class DALImageBank : JSON.GTA.Ali.IDAL.IImageBankDAL
    {
        #region IBaseDAL Members
        /// <summary>
        /// Writes the group and all of its descendants in one transaction, so either the whole
        /// subtree is stored or, after a rollback, none of it is.
        /// </summary>
        public bool AddGroup(JSON.GTA.Ali.Entity.AliImageGroup group)
        {

            // Every write in this class waits on this per-shop event and sets it in finally, which
            // lets only one write for the same shop name run at a time.
            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            // The SQL is built before the connection opens, and the batch holds one REPLACE
            // statement per group in the subtree.
            string sql = GetGroupSql(group);

            SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[0].DBConnString);
            conn.Open();
            SQLiteTransaction dbTrans = conn.BeginTransaction();

            try
            {
                SqliteHelper.ExecuteNonQuery(dbTrans, CommandType.Text, sql);

                dbTrans.Commit();

                return true;
            }
            catch
            {
                // Undoes any REPLACE statements in the batch that ran before the failing one, then
                // reports failure as false instead of throwing.
                dbTrans.Rollback();

                return false;
            }
            finally
            {
                // The connection is closed before the event is set, so the next waiting writer
                // never overlaps with this connection.
                conn.Close();
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Builds the REPLACE statements in pre-order, one per group, each ending in "; ". For
        /// example, group 1 "A" under parent 0 with child 2 "B" gives "REPLACE ... values
        /// (1,'A',0); REPLACE ... values (2,'B',1); ". REPLACE overwrites a row whose key already
        /// exists, which is why AddGroup and UpdateGroup can share this method.
        /// </summary>
        private string GetGroupSql(JSON.GTA.Ali.Entity.AliImageGroup group)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.Append("REPLACE into ALI_IMAGE_GROUP(");
            strSql.Append("GROUP_ID,GROUP_NAME,PARENT_GROUP_ID");
            strSql.Append(") values (");
            // The ids are written as bare numbers, and the name goes through
            // CommonDAL.ReplaceString before it is placed between single quotes.
            strSql.AppendFormat("{0},'{1}',{2}", group.GroupId, CommonDAL.ReplaceString(group.Name), group.ParentGroupId);
            strSql.Append("); ");

            // A null ChildGroups is treated as a leaf, so the recursion stops there.
            if (group.ChildGroups != null)
            {
                foreach (var item in group.ChildGroups)
                {
                    strSql.Append(GetGroupSql(item));
                }
            }

            return strSql.ToString();
        }

        /// <summary>
        /// Removes every group row in one statement with no transaction; images keep whatever
        /// GROUP_ID they had.
        /// </summary>
        public bool DelAllGroups()
        {

            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_IMAGE_GROUP ");

                // This overload takes a connection string rather than a transaction.
                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString());

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Deletes only the row whose GROUP_ID matches. Rows of child groups and images in the
        /// group are left as they are.
        /// </summary>
        public bool DelGroup(JSON.GTA.Ali.Entity.AliImageGroup group)
        {

            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_IMAGE_GROUP ");
                strSql.Append(" where GROUP_ID=@GROUP_ID ");
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@GROUP_ID", DbType.Int32,8)
                    };
                parameters[0].Value = group.GroupId;

                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Does the same work as AddGroup, because REPLACE inserts or overwrites each group in the
        /// subtree by its key.
        /// </summary>
        public bool UpdateGroup(JSON.GTA.Ali.Entity.AliImageGroup group)
        {

            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            string sql = GetGroupSql(group);

            SQLiteConnection conn = new SQLiteConnection(CurrentShop.DBS[0].DBConnString);
            conn.Open();
            SQLiteTransaction dbTrans = conn.BeginTransaction();

            try
            {
                SqliteHelper.ExecuteNonQuery(dbTrans, CommandType.Text, sql);

                dbTrans.Commit();

                return true;
            }
            catch
            {
                dbTrans.Rollback();

                return false;
            }
            finally
            {
                conn.Close();
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Loads the whole table once and builds the tree in memory, so building the tree needs no
        /// further queries.
        /// </summary>
        public IList<JSON.GTA.Ali.Entity.AliImageGroup> GetAllGroups()
        {

            string strSql = "select GROUP_ID,GROUP_NAME,PARENT_GROUP_ID from ALI_IMAGE_GROUP ";

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql);


            // -1 is used as the parent id of top-level groups; rows with any other parent id are
            // reached only through their parent.
            return GetAllGroups(-1, ds);
        }



        /// <summary>
        /// Recursively gathers the groups whose PARENT_GROUP_ID equals groupID, and each group's
        /// children are found the same way. For example, rows (1,A,-1), (2,B,1) and (3,C,1) give a
        /// single root A whose ChildGroups holds B and C; B and C each get an empty collection. A
        /// null DataSet gives null.
        /// </summary>
        private ObservableCollection<JSON.GTA.Ali.Entity.AliImageGroup> GetAllGroups(long groupID, DataSet ds)
        {
            if (ds != null)
            {
                var list = new ObservableCollection<JSON.GTA.Ali.Entity.AliImageGroup>();
                DataTable dt = ds.Tables[0];
                // DataTable.Select filters the loaded table in memory, and groupID is inserted as
                // a number.
                DataRow[] rows = dt.Select("PARENT_GROUP_ID=" + groupID);
                JSON.GTA.Ali.Entity.AliImageGroup group;
                foreach (DataRow row in rows)
                {
                    // The object created here is replaced at once by the one GetEntity returns.
                    group = new JSON.GTA.Ali.Entity.AliImageGroup();
                    group = GetEntity(row);
                    group.ChildGroups = GetAllGroups(group.GroupId, ds);
                    list.Add(group);
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Maps one group row. A NULL column turns into "" through ToString, so the parse is
        /// skipped and the property keeps its default.
        /// </summary>
        private JSON.GTA.Ali.Entity.AliImageGroup GetEntity(DataRow dr)
        {
            JSON.GTA.Ali.Entity.AliImageGroup group = new JSON.GTA.Ali.Entity.AliImageGroup();

            if (dr["GROUP_ID"].ToString() != "")
            {
                group.GroupId = int.Parse(dr["GROUP_ID"].ToString());
            }
            group.Name = dr["GROUP_NAME"].ToString();
            if (dr["PARENT_GROUP_ID"].ToString() != "")
            {
                group.ParentGroupId = int.Parse(dr["PARENT_GROUP_ID"].ToString());
            }
            return group;
        }

        /// <summary>
        /// Supplies both the lock key (SHOP_NAME) and the connection string (DBS[0]) used by every
        /// method.
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }


        /// <summary>
        /// The id is passed as a parameter, and, like the other reads, this method runs without the
        /// shop lock.
        /// </summary>
        public bool ExistGroup(long groupId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_IMAGE_GROUP");
            strSql.Append(" where ");
            strSql.Append(" GROUP_ID = @GROUP_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8)			};
            parameters[0].Value = groupId;

            return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        #endregion

        #region IImageBankDAL Members
        /// <summary>
        /// Inserts or replaces an image row, then reads back the row id SQLite assigned. That id is
        /// written into image.ID, since IMAGE_ID is not among the inserted columns.
        /// </summary>
        public bool AddImage(JSON.GTA.Ali.Entity.AliImage image)
        {

            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("REPLACE into ALI_IMAGE(");
                strSql.Append("GROUP_ID,SRC_FILE_NAME,HEIGHT,WIDTH,URL,MD5,LOCAL_FILE_NAME,IMAGE_TYPE,IMAGE_STATE,FILE_SIZE,IMAGE_WEB_ID,REFER_COUNT,ADDED_WATER_MARK");
                strSql.Append(") values (");
                strSql.Append("@GROUP_ID,@SRC_FILE_NAME,@HEIGHT,@WIDTH,@URL,@MD5,@LOCAL_FILE_NAME,@IMAGE_TYPE,@IMAGE_STATE,@FILE_SIZE,@IMAGE_WEB_ID,@REFER_COUNT,@ADDED_WATER_MARK");
                strSql.Append("); ");
                // Runs in the same command as the REPLACE so that last_insert_rowid() refers to
                // the row just written; ExecuteScalar keeps the first value.
                strSql.Append("select last_insert_rowid() from ALI_IMAGE ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8){Value=image.GroupID},
					new SQLiteParameter("@SRC_FILE_NAME", DbType.String,500){Value=image.SrcFileName},
					new SQLiteParameter("@HEIGHT", DbType.Int32,4){Value=image.Height},
					new SQLiteParameter("@WIDTH", DbType.Int32,4){Value=image.Width},
					new SQLiteParameter("@URL", DbType.String,500){Value=image.Url},
					new SQLiteParameter("@MD5", DbType.String,100){Value=image.MD5},
					new SQLiteParameter("@LOCAL_FILE_NAME", DbType.String,1000){Value=image.LocalFileName},
					new SQLiteParameter("@IMAGE_TYPE", DbType.Int32,4){Value=image.ImageType},
					new SQLiteParameter("@IMAGE_STATE", DbType.Int32,4){Value=(int)image.ImageState},
					new SQLiteParameter("@FILE_SIZE", DbType.Int32,4){Value=image.FileSize},
					new SQLiteParameter("@IMAGE_WEB_ID", DbType.Int32,4){Value=image.ImageID},
					new SQLiteParameter("@REFER_COUNT", DbType.Int32,4){Value=image.ReferenceCount},
					new SQLiteParameter("@ADDED_WATER_MARK", DbType.Boolean){Value=image.AddedWaterMark}
		};

                object objResult = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);

                // A null scalar is reported as false and leaves image.ID unchanged.
                if (objResult == null)
                {
                    return false;
                }
                else
                {
                    image.ID = Convert.ToInt32(objResult);

                    return true;
                }
            }
            catch
            {
                // Unlike the group methods, image writes let the exception reach the caller, and
                // the finally block still sets the event.
                throw;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Overwrites every column of the row chosen by img.ID and returns true only when the
        /// update affected at least one row.
        /// </summary>
        public bool UpdateImage(JSON.GTA.Ali.Entity.AliImage img)
        {

            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("Update ALI_IMAGE SET ");
                strSql.Append("GROUP_ID=@GROUP_ID,SRC_FILE_NAME=@SRC_FILE_NAME,HEIGHT=@HEIGHT,WIDTH=@WIDTH,URL=@URL,MD5=@MD5,LOCAL_FILE_NAME=@LOCAL_FILE_NAME,IMAGE_TYPE=@IMAGE_TYPE,IMAGE_STATE=@IMAGE_STATE,FILE_SIZE=@FILE_SIZE,IMAGE_WEB_ID=@IMAGE_WEB_ID,REFER_COUNT=@REFER_COUNT,ADDED_WATER_MARK=@ADDED_WATER_MARK");
                strSql.Append(" WHERE IMAGE_ID=@IMAGE_ID ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IMAGE_ID", DbType.Int32,8){Value=img.ID},
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8){Value=img.GroupID},
					new SQLiteParameter("@SRC_FILE_NAME", DbType.String,500){Value=img.SrcFileName},
					new SQLiteParameter("@HEIGHT", DbType.Int32,4){Value=img.Height},
					new SQLiteParameter("@WIDTH", DbType.Int32,4){Value=img.Width},
					new SQLiteParameter("@URL", DbType.String,500){Value=img.Url},
					new SQLiteParameter("@MD5", DbType.String,100){Value=img.MD5},
					new SQLiteParameter("@LOCAL_FILE_NAME", DbType.String,1000){Value=img.LocalFileName},
					new SQLiteParameter("@IMAGE_TYPE", DbType.Int32,4){Value=img.ImageType},
					new SQLiteParameter("@IMAGE_STATE", DbType.Int32,4){Value=(byte)img.ImageState},
					new SQLiteParameter("@FILE_SIZE", DbType.Int32,4){Value=img.FileSize},
					new SQLiteParameter("@IMAGE_WEB_ID", DbType.Int32,4){Value=img.ImageID},
					new SQLiteParameter("@REFER_COUNT", DbType.Int32,4){Value=img.ReferenceCount},
					new SQLiteParameter("@ADDED_WATER_MARK", DbType.Boolean){Value=img.AddedWaterMark}
 };

                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch
            {
                throw;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// 获取列表图片
        /// </summary>
        /// <returns></returns>
        public IList<JSON.GTA.Ali.Entity.AliImage> GetGroupImages(long groupId)
        {
            IList<JSON.GTA.Ali.Entity.AliImage> list = new List<JSON.GTA.Ali.Entity.AliImage>();

            StringBuilder strSql = new StringBuilder();
            strSql.Append(SelectImageSQL);

            // The Inactive value is inserted into the SQL as its integer, while the group id is
            // passed as a parameter.
            strSql.Append(" where GROUP_ID=@GROUP_ID" + " and IMAGE_STATE<>" + (int)ImageState.Inactive);

            SQLiteParameter[] parameters = {
                     new SQLiteParameter("@GROUP_ID", DbType.Int32,8){Value=groupId}
                };

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);

            if (ds != null)
            {
                DataTable dt = ds.Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(this.GetImageEntity(dr));
                }

            }

            return list;
        }

        /// <summary>
        /// Yields images lazily, so the query runs only when enumeration begins. Skipped are every
        /// FDCImage, every MainImage whose state is not DeleteFailed, and every SKUImage whose
        /// state is Inactive; all other rows are yielded.
        /// </summary>
        public IEnumerable<JSON.GTA.Ali.Entity.AliImage> GetAllImages()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(SelectImageSQL);

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString());

            if (ds.Tables[0] != null)
            {
                DataTable dt = ds.Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    JSON.GTA.Ali.Entity.AliImage img = GetImageEntity(dr);
                    // Worked cases: a MainImage in DeleteFailed is yielded, a MainImage in any
                    // other state is skipped, and an SKUImage in a state other than Inactive is
                    // yielded.
                    if (!(img.ImageType == ImageType.FDCImage
                        ||
                        (img.ImageType == ImageType.MainImage && img.ImageState != ImageState.DeleteFailed)
                        ||
                        (img.ImageType == ImageType.SKUImage && img.ImageState == ImageState.Inactive)
                        ))
                    {
                        yield return img;
                    }
                }

            }

        }


        /// <summary>
        /// Turns one ALI_IMAGE row into an AliImage, built from the shop and URL. Columns whose
        /// text is "" (NULL) keep the object's defaults, and IMAGE_WEB_ID goes into ImageID while
        /// IMAGE_ID goes into ID.
        /// </summary>
        private JSON.GTA.Ali.Entity.AliImage GetImageEntity(DataRow dr)
        {
            if (dr != null)
            {
                string url = dr["URL"].ToString();
                JSON.GTA.Ali.Entity.AliImage img = new JSON.GTA.Ali.Entity.AliImage(this.CurrentShop, url);
                if (dr["GROUP_ID"].ToString() != "")
                {
                    img.GroupID = int.Parse(dr["GROUP_ID"].ToString());
                }
                if (dr["IMAGE_ID"].ToString() != null)
                {
                    img.ID = Convert.ToInt32(dr["IMAGE_ID"].ToString());
                }
                img.SrcFileName = dr["SRC_FILE_NAME"].ToString();
                if (dr["HEIGHT"].ToString() != "")
                {
                    img.Height = int.Parse(dr["HEIGHT"].ToString());
                }
                if (dr["WIDTH"].ToString() != "")
                {
                    img.Width = int.Parse(dr["WIDTH"].ToString());
                }

                img.MD5 = dr["MD5"].ToString();
                img.LocalFileName = dr["LOCAL_FILE_NAME"].ToString();
                if (dr["IMAGE_TYPE"].ToString() != "")
                {
                    // The stored integers are cast back to the ImageType and ImageState enums with
                    // no range check.
                    img.ImageType = (JSON.GTA.Ali.Entity.ImageType)int.Parse(dr["IMAGE_TYPE"].ToString());
                }
                if (dr["IMAGE_STATE"].ToString() != "")
                {
                    img.ImageState = (JSON.GTA.Ali.Entity.ImageState)int.Parse(dr["IMAGE_STATE"].ToString());
                }
                if (dr["FILE_SIZE"].ToString() != "")
                {
                    img.FileSize = int.Parse(dr["FILE_SIZE"].ToString());
                }
                //取web ID
                if (dr["IMAGE_WEB_ID"].ToString() != "")
                {
                    img.ImageID = int.Parse(dr["IMAGE_WEB_ID"].ToString());
                }
                if (dr["REFER_COUNT"].ToString() != "")
                {
                    img.ReferenceCount = int.Parse(dr["REFER_COUNT"].ToString());
                }
                if (dr["ADDED_WATER_MARK"].ToString() != "")
                {
                    // The watermark flag is true for "1" or for "true" in any letter case; any
                    // other non-empty text gives false.
                    if ((dr["ADDED_WATER_MARK"].ToString() == "1") || (dr["ADDED_WATER_MARK"].ToString().ToLower() == "true"))
                    {
                        img.AddedWaterMark = true;
                    }
                    else
                    {
                        img.AddedWaterMark = false;
                    }
                }

                return img;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first row whose URL matches exactly, or null when no row matches or the
        /// DataSet is null.
        /// </summary>
        public JSON.GTA.Ali.Entity.AliImage GetImageByUrl(string imgUrl)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(SelectImageSQL);
            strSql.Append(" where URL=@URL ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@URL", DbType.String,100)
			};
            parameters[0].Value = imgUrl;


            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            if (ds != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return GetImageEntity(ds.Tables[0].Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup as GetImageByUrl, keyed on MD5; if several rows share a hash, only the first
        /// one returned is used.
        /// </summary>
        public JSON.GTA.Ali.Entity.AliImage GetImageByMD5(string md5)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(SelectImageSQL);
            strSql.Append(" where MD5=@MD5 ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@MD5", DbType.String,100)
			};
            parameters[0].Value = md5;


            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            if (ds != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return GetImageEntity(ds.Tables[0].Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up by the local row id, which AddImage writes into image.ID.
        /// </summary>
        public JSON.GTA.Ali.Entity.AliImage GetImageByID(int ID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(SelectImageSQL);
            strSql.Append(" where IMAGE_ID=@IMAGE_ID ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@IMAGE_ID", DbType.Int32,8)
			};
            parameters[0].Value = ID;


            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            if (ds != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return GetImageEntity(ds.Tables[0].Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Upserts an image. It first matches on the local ID, then falls back to the URL; a match
        /// copies the stored ID into the image and updates that row, otherwise a new row is added.
        /// The method takes no lock of its own, and AddImage and UpdateImage each take the shop
        /// lock on their own.
        /// </summary>
        public bool EnsureImage(JSON.GTA.Ali.Entity.AliImage image)
        {
            try
            {
                JSON.GTA.Ali.Entity.AliImage imgExists = null;
                imgExists = this.GetImageByID(image.ID);
                if (imgExists == null)
                {
                    imgExists = this.GetImageByUrl(image.Url);
                }

                if (imgExists == null)
                {
                    return AddImage(image);
                }
                else
                {
                    // The stored ID has to be copied first, because UpdateImage picks its row by
                    // img.ID.
                    image.ID = imgExists.ID;
                    return UpdateImage(image);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes by local row id and returns true even when no row matched; errors are rethrown.
        /// </summary>
        public bool DelImage(int localId)
        {
            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_IMAGE ");
                strSql.Append(" where IMAGE_ID=@IMAGE_ID ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IMAGE_ID", DbType.Int32,8)			};
                parameters[0].Value = localId;

                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);

                return true;
            }
            catch
            {
                throw;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }
        #endregion

        #region IImageBankDAL Members


        /// <summary>
        /// Returns one page of images, with pageIndex counted from 1. For example, pageIndex 3 and
        /// pageCount 20 give "Limit 20 Offset 40", which covers rows 41 to 60. total holds the
        /// count of all rows, with no filter on state or type.
        /// </summary>
        public IList<AliImage> GetImages(int pageIndex, int pageCount, out int total)
        {
            IList<JSON.GTA.Ali.Entity.AliImage> list = new List<JSON.GTA.Ali.Entity.AliImage>();

            // SelectImageSQL ends with a space, so the LIMIT clause can be added straight after
            // it.
            string strSql = string.Format("{2} Limit {0} Offset {1}",
                pageCount
                , (pageIndex - 1) * pageCount, SelectImageSQL);

            string strSqlTotal = "SELECT count(1) from ALI_IMAGE";

            var totalObj = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, System.Data.CommandType.Text, strSqlTotal);

            // When the count is null or zero, the method returns null rather than an empty list,
            // with total set to 0.
            if (totalObj == null)
            {
                total = 0;
                return null;
            }
            else
            {
                total = Convert.ToInt32(totalObj);
                if (total == 0)
                {
                    return null;
                }
            }

            // The count and the page come from two separate queries, so a write between them can
            // make total disagree with the page.
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString());

            if (ds != null)
            {
                DataTable dt = ds.Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(this.GetImageEntity(dr));
                }

            }

            return list;
        }



        /// <summary>
        /// This is the shared column list for every image read. GetImageEntity reads the columns by
        /// name, and the trailing space lets where and limit clauses be appended directly.
        /// </summary>
        readonly string SelectImageSQL = "select IMAGE_ID," +
                          "GROUP_ID, " +
                          "SRC_FILE_NAME, " +
                          "HEIGHT, " +
                          "WIDTH, " +
                          "URL, " +
                          "MD5, " +
                          "LOCAL_FILE_NAME, " +
                          "IMAGE_TYPE," +
                          "IMAGE_STATE,FILE_SIZE,IMAGE_WEB_ID,REFER_COUNT,ADDED_WATER_MARK FROM ALI_IMAGE ";
        #endregion

        #region IImageBankDAL Members


        /// <summary>
        /// Moves the images of the given groups to group 0. Only the listed groups are used, not
        /// their ChildGroups, and the group rows themselves are left in place.
        /// </summary>
        public bool MoveGroupImagesToNoGroup(IList<AliImageGroup> delGroups)
        {
            var autoResetEvent = CommonDAL.GetCurrentDBLock(this.CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();


            // The group ids are joined into an IN list; for groups 5 and 7 the SQL ends with
            // "GROUP_ID IN (5,7)".
            string groupIds = string.Join(",", delGroups.Select(s => s.GroupId));

            string sql = "update ali_image set group_ID=0 WHERE  GROUP_ID IN (" + groupIds + ")";
            try
            {
                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, sql);
                return true;
            }
            catch
            {
                throw;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        #endregion
    }
}
