/*
 * Stores a category tree, with the attributes, attribute values and units hung under it, in the
 * shop's common SQLite database, and rebuilds objects from those rows. Category rows live in
 * ALI_PRODUCT_CATEGORY and parent links with an order number in ALI_PRODUCT_CATEGORY_LEVEL.
 * Attributes link to a category or to an attribute value, values link back to attributes, and
 * units belong to attributes, so reads and writes recurse through that chain. Writes mostly use
 * REPLACE, so they insert or overwrite. The "Latest" methods number each list by position from 0
 * before writing, so stored order follows list order. CurrentShop must be set before any call,
 * because every query takes its connection string from it.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using System.Threading;
using System.Xml.Serialization;
using System.Linq;
using JSON.GTA.DAL;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
namespace JSON.GTA.Ali.SQLiteDAL
{
    public    class DALProductCategory:IProductCategory, IBaseDAL
    {
        /// <summary>
        /// Parent ids whose child lists AddAllCategories has already written in the current run.
        /// The public one-argument overload clears it, so it is shared state between the two
        /// overloads.
        /// </summary>
        List<long> recordId = new List<long>();
        /// <summary>
        /// Loads one category with its parent id, or returns null when no category row has this id.
        /// </summary>
        public AliProductCategory GetCategory(long categoryId)
        {
            StringBuilder strSql = new StringBuilder();
             // The left join keeps a category that has no level row; its category_parentID then
             // comes back empty, and GetEntity leaves ParentCategoryId unset.
             strSql.Append("SELECT a.*,b.category_parentID,b.order_Num FROM ALI_PRODUCT_CATEGORY a left join ali_product_category_level b on a.category_id=b.CATEGORY_ID ");
            strSql.Append(" WHERE a.CATEGORY_ID=@CATEGORY_ID ");
            strSql.Append(" order by b.order_Num desc");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int64,4)			};
            parameters[0].Value = categoryId;
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            // A category linked under several parents gives one row per link. The descending
            // order_Num sort means the link with the highest order number is the one read.
            if (ds.Tables[0].Rows.Count > 0)
            {
                //取第一条.
                DataRow row = ds.Tables[0].Rows[0];
                AliProductCategory category = this.GetEntity(row);
                return category;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the direct children of a category as an empty list, never null, when there are
        /// none.
        /// </summary>
        public IList<Entity.AliProductCategory> GetChildCategorys(long categoryId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT a.*,b.category_parentID,b.order_Num FROM ALI_PRODUCT_CATEGORY a left join ali_product_category_level b on a.category_id=b.CATEGORY_ID  ");
            // Filtering on the joined column b.category_parentID means only categories that have a
            // level row under this parent can match.
            strSql.Append(" WHERE b.category_parentID=@CATEGORY_ID ");
            strSql.Append(" order by b.order_Num desc");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int64,4)			};
            parameters[0].Value = categoryId;
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            IList<AliProductCategory> result = new List<AliProductCategory>();
            if (ds.Tables[0].Rows.Count > 0)
            {
                AliProductCategory category=null;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    category = GetEntity(dr);
                    result.Add(category);
                }
            }
            return result;
        }


        /// <summary>
        /// Maps a joined category row to an entity. A database NULL arrives as DBNull, whose text
        /// is empty, so the empty-string checks skip NULL columns. The order number column is not
        /// copied onto the entity.
        /// </summary>
        private AliProductCategory GetEntity(DataRow dr)
        {
            try
            {
                AliProductCategory category = new AliProductCategory();
                // int.Parse throws on text that is not an integer in Int32 range, and the catch
                // below rethrows it unchanged to the caller.
                if (dr["CATEGORY_ID"] != null && dr["CATEGORY_ID"].ToString() != "")
                {
                    category.ID = int.Parse(dr["CATEGORY_ID"].ToString());
                }
                // The leaf flag is true for "1" or any casing of "true" and false for any other
                // non-empty text. For example, "True" gives true and "0" gives false. An empty
                // value leaves the default.
                if (dr["CATEGORY_ISLEAF"].ToString() != "")
                {
                    if ((dr["CATEGORY_ISLEAF"].ToString() == "1") || (dr["CATEGORY_ISLEAF"].ToString().ToLower() == "true"))
                    {
                        category.Isleaf = true;
                    }
                    else
                    {
                        category.Isleaf = false;
                    }
                }

                if (dr["category_parentID"] != null && dr["category_parentID"].ToString() != "")
                {
                    category.ParentCategoryId = int.Parse(dr["category_parentID"].ToString());
                }

                // NAME holds every language's name in one string, and
                // MultiLanguage.ConvertStringToDic turns it into the Names dictionary. AddCategory
                // stores it through ConvertDicToString.
                if (dr["NAME"] != null && dr["NAME"].ToString() != "")
                {
                    category.Names = MultiLanguage.ConvertStringToDic(dr["NAME"].ToString());
                }
                return category;
            }
            catch { throw; }
            
            

        }
        /// <summary>
        /// Inserts a category and its parent link while holding the shop's database lock. It
        /// returns false without writing when the id already exists.
        /// </summary>
        public bool AddCategory(AliProductCategory category)
        {
            // The lock is an AutoResetEvent from CommonDAL for this shop name. WaitOne blocks
            // until it is signalled, and Set in the finally block releases the next waiter, even
            // on the early return false. Of the methods here, only this one waits on it.
            AutoResetEvent autoResetEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();
            try
            {
                // The existence check runs inside the lock, so two callers sharing this lock
                // cannot both pass it for the same id.
                if (ExistCategory(category.ID))
                {
                    return false;
                }
                // Both INSERT statements go in one command text, sharing @CATEGORY_ID. The result
                // is true when the helper reports more than zero affected rows.
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_PRODUCT_CATEGORY(");
                strSql.Append("CATEGORY_ID,CATEGORY_ISLEAF,NAME");
                strSql.Append(") values (");
                strSql.Append("@CATEGORY_ID,@CATEGORY_ISLEAF,@NAME");
                strSql.Append("); ");
                strSql.Append("INSERT INTO ALI_PRODUCT_CATEGORY_LEVEL ( ");
                strSql.Append(" CATEGORY_ID ,CATEGORY_PARENTID,ORDER_NUM ) ");
                strSql.Append(" VALUES (@CATEGORY_ID,@CATEGORY_PARENTID,@ORDER_NUM)");
                
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8){ Value =category.ID},
					new SQLiteParameter("@CATEGORY_ISLEAF", DbType.Boolean,1){ Value =category.Isleaf},
					new SQLiteParameter("@NAME",DbType.String,2000){Value = MultiLanguage.ConvertDicToString(category.Names)},
                    new SQLiteParameter("@ORDER_NUM",DbType.Int32,8){Value=category.OrderNum},
                    new SQLiteParameter("@CATEGORY_PARENTID",DbType.Int32,8){Value=category.ParentCategoryId}	};
                return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch { throw; }
            finally{autoResetEvent.Set();}

            
        }
        /// <summary>
        /// Updates a category's name and leaf flag and adds a parent link if the category has none.
        /// It returns false when no row matched or when anything throws, because the catch swallows
        /// the exception.
        /// </summary>
        public bool UpdateCategory(AliProductCategory category)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update ALI_PRODUCT_CATEGORY set ");
                strSql.Append(" CATEGORY_ID = @CATEGORY_ID, ");
                strSql.Append(" NAME = @NAME, ");
                strSql.Append(" CATEGORY_ISLEAF = @CATEGORY_ISLEAF ");
                strSql.Append(" where CATEGORY_ID=@CATEGORY_ID  ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8){ Value =category.ID},
					new SQLiteParameter("@NAME", DbType.String,2000){ Value=MultiLanguage.ConvertDicToString(category.Names)},
					new SQLiteParameter("@CATEGORY_ISLEAF", DbType.Boolean,1){Value=category.Isleaf}	};

                int rows = SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                if (rows > 0)
                {
                    // An existing level row is kept as it is, so a changed ParentCategoryId or
                    // OrderNum is only written when the category had no link yet.
                    if (!this.ExistCategoryLevel(category.ID))
                    {
                        // AddCategoryLevel writes its first argument to CATEGORY_ID and its second
                        // to CATEGORY_PARENTID, so this call links category.ID under
                        // category.ParentCategoryId.
                        AddCategoryLevel(category.ID, category.ParentCategoryId, category.OrderNum);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }


        }
        /// <summary>
        /// Shop context supplying CommonDBConnStr for every query and SHOP_NAME for the lock in
        /// AddCategory. It must be assigned before use.
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }



        /// <summary>
        /// True when at least one category row has this id. The scalar count is converted with
        /// Convert.ToInt32.
        /// </summary>
        public bool ExistCategory(long categoryId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_PRODUCT_CATEGORY");
            strSql.Append(" where ");
            strSql.Append(" CATEGORY_ID = @CATEGORY_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int64,8)			};
            parameters[0].Value = categoryId;
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            return Convert.ToInt32(obj) > 0;
        }


        /// <summary>
        /// Deletes the level rows whose parent is this id. This removes the links of its children,
        /// not the category's own parent link. It returns true unless the command throws.
        /// </summary>
        public bool DelCategoryLevel(long CategoryId)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_PRODUCT_CATEGORY_LEVEL ");
                strSql.Append(" where CATEGORY_PARENTID=@CATEGORY_ID ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int64,4)			};
                parameters[0].Value = CategoryId;
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch { throw; }
        }

        /// <summary>
        /// True when the category has at least one parent link row.
        /// </summary>
        public bool ExistCategoryLevel(long categoryId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select count(1) from ALI_PRODUCT_CATEGORY_LEVEL ");
            strSql.Append(" where CATEGORY_ID=@CATEGORY_ID ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int64,4)			};
            parameters[0].Value = categoryId;
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            return Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// Writes a whole child list under one parent as a single transaction. It returns false for
        /// a null or empty list, or when any statement fails and the transaction is rolled back.
        /// Children already stored but missing from this list are left as they are.
        /// </summary>
        public bool EnsureChildCategoryLatest(long categoryId, IList<AliProductCategory> childCategorys)
        {
            if (childCategorys == null || childCategorys.Count == 0)
            {
                return false;
            }
            StringBuilder strSql = new StringBuilder();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // Position in the list becomes the order number and the suffix of the name parameter.
            // For children X(5) and Y(7) under 3, the script gets category rows (5,…,@NAME0) and
            // (7,…,@NAME1) and level rows (5,3,0) and (7,3,1).
            int orderNum = 0;
            foreach (AliProductCategory category in childCategorys)
            {
                // The order number is also written back onto the caller's entity.
                category.OrderNum = orderNum;
                // Id and leaf flag are numbers formatted straight into the SQL as 1 or 0. Only the
                // name text goes through a parameter. REPLACE in SQLite removes any row that
                // conflicts on a unique key before inserting.
                strSql.AppendFormat("REPLACE  INTO ALI_PRODUCT_CATEGORY (CATEGORY_ID ,CATEGORY_ISLEAF ,NAME ) VALUES ({0},{1},@NAME{2});\r\n", category.ID, category.Isleaf ? 1 : 0, orderNum);
                parameters.Add(new SQLiteParameter("@NAME" + orderNum, DbType.String) { Value = MultiLanguage.ConvertDicToString(category.Names) });
                strSql.AppendFormat("REPLACE  INTO ALI_PRODUCT_CATEGORY_LEVEL ( CATEGORY_ID ,CATEGORY_PARENTID ,ORDER_NUM ) VALUES ({0},{1},{2});\r\n", category.ID, categoryId, category.OrderNum);
                orderNum++;
            }
            // One connection and transaction covers every statement, so either all children are
            // written or none are.
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.CommonDBConnStr))
            {
                conn.Open();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        SqliteHelper.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters.ToArray());
                        trans.Commit(); return true;
                    }
                    catch { trans.Rollback(); return false; }
                    finally { conn.Close(); }
                }
            }
        }
        /// <summary>
        /// Upserts one category: an existing id goes to UpdateCategory and a new one to
        /// AddCategory. A null category returns false.
        /// </summary>
        private bool EnsureCategory(AliProductCategory category)
        {
            if (category == null)
            {
                return false;
            }
            if (ExistCategory(category.ID))
            {
                return UpdateCategory(category);
            }
            else
            {
                return AddCategory(category);
            }
        }
        /// <summary>
        /// Inserts one level row. The first argument is stored as CATEGORY_ID and the second as
        /// CATEGORY_PARENTID, as the parameter indexes below show.
        /// </summary>
        public bool AddCategoryLevel(long parentCategoryId, long childCategoryId, int orderNum)
        {
            string sql = "INSERT INTO ALI_PRODUCT_CATEGORY_LEVEL (CATEGORY_ID ,CATEGORY_PARENTID,ORDER_NUM ) VALUES (@CATEGORY_ID,@CATEGORY_PARENTID,@ORDER_NUM)";
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8),
                    new SQLiteParameter("@ORDER_NUM",DbType.Int32,8),
                    new SQLiteParameter("@CATEGORY_PARENTID",DbType.Int32,8)	};
            parameters[0].Value = parentCategoryId;
            parameters[1].Value = orderNum;
            parameters[2].Value = childCategoryId;

            return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, sql, parameters) > 0;
        }
        /// <summary>
        /// Writes a full category tree starting from the roots, which are stored under parent 0.
        /// The visited set is cleared first, so each call is a fresh run.
        /// </summary>
        public bool AddAllCategories(IList<AliProductCategory> categories)
        {
            recordId.Clear();
            return AddAllCategories(0, categories);
        }

        /// <summary>
        /// Recursive step. The sibling list under ID is written once, and then each sibling's own
        /// child list is written under that sibling's id. It returns true whatever
        /// EnsureChildCategoryLatest reports.
        /// </summary>
        public bool AddAllCategories(long ID,IList<AliProductCategory> categories)
        {

            if (categories != null && categories.Count > 0)
            {
                foreach (AliProductCategory category in categories)
                {
                    // The check is on the parent ID, not on the sibling, so the list is written on
                    // the first iteration only. For roots A(1) and B(2), with C(3) under A: [A,B]
                    // is written under 0 once, [C] under 1, and B's empty child list writes
                    // nothing.
                    if (!recordId.Contains(ID))
                    {
                        EnsureChildCategoryLatest(ID, categories);
                        recordId.Add(ID);
                    }
                    // A null or empty ChildCategories ends the recursion at that node.
                    AddAllCategories(category.ID, category.ChildCategories);
                }
            }
            return true;
        }
        /// <summary>
        /// Reads every category in one query and builds the tree in memory from the rows with
        /// parent 0. Child lists are null rather than empty where there are no children.
        /// </summary>
        public IList<AliProductCategory> GetAllCategories()
        {
            IList<AliProductCategory> categories = new List<AliProductCategory>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select pc.*,pcl.[CATEGORY_PARENTID],pcl.ORDER_NUM ");
            strSql.Append(" from ali_product_category pc  ");
            strSql.Append(" left join ali_product_category_level  pcl  on pc.[CATEGORY_ID]=pcl.category_ID ");
            strSql.Append(" order by  pcl.order_Num desc");
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString());
            DataTable dt = ds.Tables[0];
            // Roots are sorted by ORDER_NUM ascending here. A category with no level row has a
            // NULL CATEGORY_PARENTID, so it matches neither this filter nor any child filter and
            // is absent from the tree.
            DataRow[] root = dt.Select("CATEGORY_PARENTID=0","ORDER_NUM");
            AliProductCategory aliProductCategory;
            IList<AliProductCategory> aliChildProductCategory;
            foreach (DataRow dr in root)
            {
                aliProductCategory = new AliProductCategory();
                aliProductCategory = this.GetEntity(dr);
                // Children are found in the same DataTable, so building the tree runs no more SQL.
                aliChildProductCategory = GetChildCategories(aliProductCategory.ID, dt);
                if (aliChildProductCategory == null)
                {
                    aliProductCategory.ChildCategories = null;
                }
                else
                {
                    aliProductCategory.ChildCategories = aliChildProductCategory.ToArray();
                }
                categories.Add(aliProductCategory);
            }
            return categories;
        }

        /// <summary>
        /// Recursively collects the children of categoryID from the preloaded table. It returns
        /// null when there are none, and callers store that null as ChildCategories.
        /// </summary>
        private IList<AliProductCategory> GetChildCategories(long categoryID, DataTable dt)
        {
            IList<AliProductCategory> categorys=new List<AliProductCategory>();
            // categoryID is a long, so concatenating it into the filter expression yields a plain
            // numeric comparison such as CATEGORY_PARENTID=12.
            DataRow[] childs = dt.Select("CATEGORY_PARENTID=" + categoryID);
            if (childs.Length==0)
            {
                return null;
            }
            AliProductCategory category;
            IList<AliProductCategory> childCategorys;
            foreach (DataRow drRoot in childs)
            {
                category = new AliProductCategory();
                category = this.GetEntity(drRoot);
                childCategorys=GetChildCategories(category.ID, dt);
                if (childCategorys == null)
                {
                    category.ChildCategories = null;
                }
                else
                {
                    category.ChildCategories = childCategorys.ToArray();    
                }
                categorys.Add(category);
            }
            return categorys;
        }


        /// <summary>
        /// Tells whether any category row exists. LIMIT 1 stops at the first row, and an empty
        /// table makes the scalar null, which returns false.
        /// </summary>
        public bool HasCategory()
        {
            string sql = " select 1 from ali_product_category limit 1";
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, sql);
            if (obj == null)
            {
                return false;
            }
            int result = Convert.ToInt32(obj);
            if (result > 0)
            {
                return true;
            }
            return false;
        }

        #region
        /// <summary>
        /// Inserts a link from an attribute value to an attribute that hangs under it, without an
        /// order number.
        /// </summary>
        public bool AddValueAttributes(long valueId, long attrId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ALI_PRODUCT_CATEGORY_VALUE_ATTR(");
            strSql.Append("ATTRVALUE_ID,ATTR_ID");
            strSql.Append(") values (");
            strSql.Append("@ATTRVALUE_ID,@ATTR_ID");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int32,8){ Value =valueId},
					new SQLiteParameter("@ATTR_ID", DbType.Int32,8){ Value =attrId}};
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            return Convert.ToInt32(obj) > 0;
        }
        /// <summary>
        /// Insert-or-overwrite of the value-to-attribute link with its order number. AddAttribute
        /// and UpdateAttribute call it for attributes whose parent is an attribute value.
        /// </summary>
        private bool AddValueAttributes(long valueId, long attrId, int orderNum)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("REPLACE into ALI_PRODUCT_CATEGORY_VALUE_ATTR(");
            strSql.Append("ATTRVALUE_ID,ATTR_ID,ORDER_NUM");
            strSql.Append(") values (");
            strSql.Append("@ATTRVALUE_ID,@ATTR_ID,@ORDER_NUM");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int64,4){ Value =valueId},
					new SQLiteParameter("@ATTR_ID", DbType.Int64,4){ Value =attrId},
                    new SQLiteParameter("@ORDER_NUM",DbType.Int32,8){Value=orderNum}	};
            object obj= SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            return Convert.ToInt32(obj) > 0;
        }
        /// <summary>
        /// Loads the attributes hanging under one attribute value, ordered by order_num, each with
        /// its units and its own values. Through GetAttributeValue this recurses down the
        /// value-attribute chain until a level has no links.
        /// </summary>
        public ProductAttributeCollection GetValueAttributes(AttributeValue value)
        {
            
              //新增的属性可能没有子属性.所以必须左连.
            string sql = "select * from ALI_PRODUCT_CATEGORY_VALUE_ATTR  a left join ALI_CATEGORY_ATTRIBUTE b on a.attr_ID=b.attr_ID where a.ATTRVALUE_ID=@ATTRVALUE_ID order by order_num";
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int64,8){ Value =value.Id}
			};
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, sql, parameters);
            ProductAttributeCollection result = new ProductAttributeCollection();
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The value is passed as the parent with ParentType.ATTR_VALUE. On a later
                    // save, AddAttribute reads this type to write the link into the
                    // value-attribute table rather than the category-attribute table.
                    AliCategoryAttribute attribute = new AliCategoryAttribute((object)value, ParentType.ATTR_VALUE);
                    if (dr["ATTR_ID"] != null && dr["ATTR_ID"].ToString() != "")
                    {
                        attribute.Id = Convert.ToInt32(dr["attr_id"]);
                    }
                    if (dr["ATTR_KEYATTR"] != null && dr["ATTR_KEYATTR"].ToString() != "")
                    {
                        // bool.Parse accepts only "true" or "false" in any casing, so these flag
                        // columns must read back as such text. A stored 1 or 0 would throw, unlike
                        // the leaf flag in GetEntity.
                        attribute.KeyAttribute = bool.Parse(dr["ATTR_KEYATTR"].ToString());
                    }
                    if (dr["ATTR_REQUIRED"] != null && dr["ATTR_REQUIRED"].ToString() != "")
                    {
                        attribute.Required = bool.Parse(dr["ATTR_REQUIRED"].ToString());

                    }
                    if (dr["ATTR_SKU"] != null && dr["ATTR_SKU"].ToString() != "")
                    {
                        attribute.SKU = bool.Parse(dr["ATTR_SKU"].ToString());
                    }
                    if (dr["ATTR_SPEC"] != null && dr["ATTR_SPEC"].ToString() != "")
                    {
                        // ATTR_SPEC is read as an integer, not a flag.
                        attribute.Spec = int.Parse(dr["ATTR_SPEC"].ToString());
                    }
                    if (dr["ATTR_VISIBLE"] != null && dr["ATTR_VISIBLE"].ToString() != "")
                    {
                        attribute.Visible = bool.Parse(dr["ATTR_VISIBLE"].ToString());
                    }
                    if (dr["ATTR_SHOWTYPE"] != null && dr["ATTR_SHOWTYPE"].ToString() != "")
                    {
                        attribute.AttributeShowTypeValue = dr["ATTR_SHOWTYPE"].ToString();
                    }
                    if (dr["ATTR_CUSTNAME"] != null && dr["ATTR_CUSTNAME"].ToString() != "")
                    {
                        attribute.CustomizedName = bool.Parse(dr["ATTR_CUSTNAME"].ToString());
                    }
                    if (dr["ATTR_CUSTPIC"] != null && dr["ATTR_CUSTPIC"].ToString() != "")
                    {
                        attribute.CustomizedPic = bool.Parse(dr["ATTR_CUSTPIC"].ToString());
                    }
                    if (dr["NAMES"] != null && dr["NAMES"].ToString() != "")
                    {
                        attribute.Names = MultiLanguage.ConvertStringToDic(dr["NAMES"].ToString());
                    }
                    // Units and values are loaded per attribute with separate queries, so one call
                    // issues a query for each attribute at each level.
                    attribute.Units = this.GetPropertyUnityList(attribute);//获取属性单位
                    attribute.Values = GetAttributeValue(attribute);
                    result.Add(attribute);
                }
            }
            return result;
        }
        /// <summary>
        /// Removes every attribute link of an attribute value. The attribute rows themselves stay.
        /// It returns true unless the command throws.
        /// </summary>
        public bool DelValueAttributes(long valueId)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_PRODUCT_CATEGORY_VALUE_ATTR ");
                strSql.Append(" where ATTRVALUE_ID=@ATTRVALUE_ID ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int32,8){Value=valueId}	};
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch { throw; }
        }
        /// <summary>
        /// Saves the attributes hanging under a value in list order, then each one's values and
        /// units. It stops at the first failure and returns false, and earlier writes are kept.
        /// Each link row comes from the attribute's own ParentId and ParentType.
        /// </summary>
        public bool EnsureValueAttributesLatest(long valueId, ProductAttributeCollection attrs)
        {
            int orderNum = 0;
            foreach (AliCategoryAttribute attribute in attrs)
            {
                // The order number is set before EnsureAttribute because AddAttribute copies it
                // into the link row. Attributes [P, Q] get 0 and 1.
                attribute.OrderNum = orderNum;
                orderNum++;
                if (!EnsureAttribute(attribute))
                {
                    return false;
                }

                #region 属性ValueChanged
                // Values are written by a separate call because EnsureAttribute saves the
                // attribute with deep set to false.
                if (attribute.Values != null && attribute.Values.Count > 0)
                {
                    if (!EnsureAttributeValueLatest(attribute.Id, attribute.Values))
                    {
                        return false;
                    }
                }
                #endregion

                // Units are replaced as a set: all stored units of the attribute are deleted and
                // the list is inserted again. An empty or null list leaves the stored units
                // untouched.
                if (attribute.Units != null && attribute.Units.Count > 0)
                {
                    this.DeletePropertyUnit(attribute.Id);
                    foreach (AliPropertyUnit unit in attribute.Units)
                    {
                        this.AddPropertyUnit(unit);
                    }
                }
            }
            return true;
        }
        #endregion

        #region
        /// <summary>
        /// Loads the attributes linked to a category, ordered by order_num, each with its units and
        /// values. The field mapping matches GetValueAttributes.
        /// </summary>
        public ProductAttributeCollection GetCategoryAttribute(AliProductCategory aliProductCategory)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from ALI_PRODUCT_CATEGORY_ATTR a left join ali_category_attribute b on a.category_attr_id=b.attr_id where a.category_id=@category_id order by order_num ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@category_id", DbType.Int64,8){Value=aliProductCategory.ID}	};
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            ProductAttributeCollection result = new ProductAttributeCollection();
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The category becomes the parent with ParentType.CATEGORY, so saving this
                    // attribute later writes a category link.
                    AliCategoryAttribute attribute = new AliCategoryAttribute(aliProductCategory, ParentType.CATEGORY);
                    if (dr["ATTR_ID"] != null && dr["ATTR_ID"].ToString() != "")
                    {
                        attribute.Id = Convert.ToInt32(dr["attr_id"]);
                    }
                    if (dr["ATTR_KEYATTR"] != null && dr["ATTR_KEYATTR"].ToString() != "")
                    {
                        attribute.KeyAttribute = bool.Parse(dr["ATTR_KEYATTR"].ToString());
                    }
                    if (dr["ATTR_REQUIRED"] != null && dr["ATTR_REQUIRED"].ToString() != "")
                    {
                        attribute.Required = bool.Parse(dr["ATTR_REQUIRED"].ToString());

                    }
                    if (dr["ATTR_SKU"] != null && dr["ATTR_SKU"].ToString() != "")
                    {
                        attribute.SKU = bool.Parse(dr["ATTR_SKU"].ToString());
                    }
                    if (dr["ATTR_SPEC"] != null && dr["ATTR_SPEC"].ToString() != "")
                    {
                        attribute.Spec = int.Parse(dr["ATTR_SPEC"].ToString());
                    }
                    if (dr["ATTR_VISIBLE"] != null && dr["ATTR_VISIBLE"].ToString() != "")
                    {
                        attribute.Visible = bool.Parse(dr["ATTR_VISIBLE"].ToString());
                    }
                    if (dr["ATTR_SHOWTYPE"] != null && dr["ATTR_SHOWTYPE"].ToString() != "")
                    {
                        attribute.AttributeShowTypeValue = dr["ATTR_SHOWTYPE"].ToString();
                    }
                    if (dr["ATTR_CUSTNAME"] != null && dr["ATTR_CUSTNAME"].ToString() != "")
                    {
                        attribute.CustomizedName = bool.Parse(dr["ATTR_CUSTNAME"].ToString());
                    }
                    if (dr["ATTR_CUSTPIC"] != null && dr["ATTR_CUSTPIC"].ToString() != "")
                    {
                        attribute.CustomizedPic = bool.Parse(dr["ATTR_CUSTPIC"].ToString());
                    }
                    if (dr["NAMES"] != null && dr["NAMES"].ToString() != "")
                    {
                        attribute.Names = MultiLanguage.ConvertStringToDic(dr["NAMES"].ToString());
                    }
                    attribute.Units = this.GetPropertyUnityList(attribute);//获取属性单位
                    attribute.Values = this.GetAttributeValue(attribute);
                    result.Add(attribute);
                }
            }
            return result;
        }
        /// <summary>
        /// Saves an attribute together with its values.
        /// </summary>
        public bool AddAttribute(AliCategoryAttribute attribute)
        {
            return AddAttribute(attribute, true);
        }
        /// <summary>
        /// Insert-or-overwrite of the attribute row, then its link to the parent, then its values
        /// if deep is true. It returns false when the row write affects nothing or a value write
        /// fails.
        /// </summary>
        private bool AddAttribute(AliCategoryAttribute attribute,bool deep)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("REPLACE into ALI_CATEGORY_ATTRIBUTE(");
            strSql.Append("ATTR_ID,ATTR_SKU,ATTR_SPEC,ATTR_VISIBLE,ATTR_CUSTNAME,ATTR_CUSTPIC,ATTR_KEYATTR,ATTR_REQUIRED,ATTR_SHOWTYPE,NAMES,INPUT_TYPE,SKU_TYLE_VALUE");
            strSql.Append(") values (");
            strSql.Append("@ATTR_ID,@ATTR_SKU,@ATTR_SPEC,@ATTR_VISIBLE,@ATTR_CUSTNAME,@ATTR_CUSTPIC,@ATTR_KEYATTR,@ATTR_REQUIRED,@ATTR_SHOWTYPE,@NAMES,@INPUT_TYPE,@SKU_TYLE_VALUE");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int32,8){ Value =attribute.Id},
					new SQLiteParameter("@ATTR_SKU", DbType.Boolean,1){ Value =attribute.SKU},
					new SQLiteParameter("@ATTR_SPEC", DbType.Int32,8){ Value =attribute.Spec},
					new SQLiteParameter("@ATTR_VISIBLE", DbType.Boolean,1){ Value =attribute.Visible},
					new SQLiteParameter("@ATTR_CUSTNAME", DbType.Boolean,1){ Value =attribute.CustomizedName},
					new SQLiteParameter("@ATTR_CUSTPIC", DbType.Boolean,1){Value=attribute.CustomizedPic},
					new SQLiteParameter("@ATTR_KEYATTR", DbType.Boolean,1){Value=attribute.KeyAttribute},
					new SQLiteParameter("@ATTR_REQUIRED", DbType.Boolean,1){Value=attribute.Required},
					new SQLiteParameter("@ATTR_SHOWTYPE", DbType.String,50){Value=attribute.AttributeShowTypeValue},
					new SQLiteParameter("@NAMES", DbType.String,50){Value=MultiLanguage.ConvertDicToString(attribute.Names)},
			        new SQLiteParameter("@INPUT_TYPE", DbType.String,200){Value=attribute.InputType},
                    new SQLiteParameter("@SKU_TYLE_VALUE", DbType.String,50){Value=attribute.SkuStyleValue}
            };

            if (SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0)
            {
                // ParentType chooses the link table: CATEGORY links through
                // ALI_PRODUCT_CATEGORY_ATTR, and every other type through
                // ALI_PRODUCT_CATEGORY_VALUE_ATTR. Convert.ToInt32 throws if ParentId is outside
                // Int32 range. The link call's result is not checked.
                if (attribute.ParentType == ParentType.CATEGORY)
                {
                    AddCategoryAttribute(Convert.ToInt32(attribute.ParentId), attribute.Id,attribute.OrderNum);
                }
                else
                {
                    AddValueAttributes(Convert.ToInt32(attribute.ParentId), attribute.Id,attribute.OrderNum);
                }

                #region 属性值
                // EnsureAttribute passes false here, and its callers write the values themselves
                // afterwards.
                if (deep && attribute.Values != null && attribute.Values.Count > 0)
                {
                    if (!EnsureAttributeValueLatest(attribute.Id, attribute.Values))
                    {
                        return false;
                    }
                }
                #endregion
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Plain insert of a category-to-attribute link without an order number.
        /// </summary>
        public bool AddCategoryAttribute(long categoryId, long attributeId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ALI_PRODUCT_CATEGORY_ATTR(");
            strSql.Append("CATEGORY_ID,CATEGORY_ATTR_ID");
            strSql.Append(") values (");
            strSql.Append("@CATEGORY_ID,@CATEGORY_ATTR_ID");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8){Value=categoryId},
					new SQLiteParameter("@CATEGORY_ATTR_ID", DbType.Int32,8){Value=attributeId}};

            return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        /// <summary>
        /// Insert-or-overwrite of a category-to-attribute link carrying the order number, used by
        /// AddAttribute and UpdateAttribute.
        /// </summary>
        private bool AddCategoryAttribute(long categoryId, long attributeId,int orderNum)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("REPLACE into ALI_PRODUCT_CATEGORY_ATTR(");
            strSql.Append("CATEGORY_ID,CATEGORY_ATTR_ID,ORDER_NUM");
            strSql.Append(") values (");
            strSql.Append("@CATEGORY_ID,@CATEGORY_ATTR_ID,@ORDER_NUM");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8){Value=categoryId},
					new SQLiteParameter("@CATEGORY_ATTR_ID", DbType.Int32,8){Value=attributeId},
                    new SQLiteParameter("@ORDER_NUM",DbType.Int32,8){Value=orderNum}	};

            return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        /// <summary>
        /// Builds a count query for one category-attribute pair and compares the helper's
        /// ExecuteNonQuery result with zero.
        /// </summary>
        private bool ExistsCategoryAttribut(long categoryID,long attributeId)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_PRODUCT_CATEGORY_ATTR");
            strSql.Append(" where ");
            strSql.Append(" CATEGORY_ID = @CATEGORY_ID and  ");
            strSql.Append(" CATEGORY_ATTR_ID = @CATEGORY_ATTR_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8),
			new SQLiteParameter("@CATEGORY_ATTR_ID", DbType.Int32,8)
			};
            parameters[0].Value = categoryID;
            parameters[1].Value = attributeId;
            return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        /// <summary>
        /// Removes every attribute link of a category. The attribute rows stay. It returns true
        /// unless the command throws.
        /// </summary>
        public bool DelCategoryAttribute(long categoryId)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_PRODUCT_CATEGORY_ATTR ");
                strSql.Append(" where CATEGORY_ID=@CATEGORY_ID ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8)			};
                parameters[0].Value = categoryId;
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch { throw; }
        }
        /// <summary>
        /// Updates the stored fields of an existing attribute and rewrites its parent link with the
        /// current order number. INPUT_TYPE and SKU_TYLE_VALUE are not touched. It returns false
        /// when no attribute row has this id, and then no link is written.
        /// </summary>
        public bool UpdateAttribute(AliCategoryAttribute attribute)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ALI_CATEGORY_ATTRIBUTE set ");
            strSql.Append(" ATTR_ID = @ATTR_ID , ");
            strSql.Append(" ATTR_SKU = @ATTR_SKU , ");
            strSql.Append(" ATTR_SPEC = @ATTR_SPEC , ");
            strSql.Append(" ATTR_VISIBLE = @ATTR_VISIBLE , ");
            strSql.Append(" ATTR_CUSTNAME = @ATTR_CUSTNAME , ");
            strSql.Append(" ATTR_CUSTPIC = @ATTR_CUSTPIC , ");
            strSql.Append(" ATTR_KEYATTR = @ATTR_KEYATTR , ");
            strSql.Append(" ATTR_REQUIRED = @ATTR_REQUIRED , ");
            strSql.Append(" ATTR_SHOWTYPE = @ATTR_SHOWTYPE, ");
            strSql.Append(" NAMES = @NAMES ");
            strSql.Append(" where ATTR_ID=@ATTR_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int32,8){ Value =attribute.Id},
					new SQLiteParameter("@ATTR_SKU", DbType.Boolean,1){ Value=attribute.SKU},
					new SQLiteParameter("@ATTR_SPEC", DbType.Int32,8){ Value=attribute.Spec},
					new SQLiteParameter("@ATTR_VISIBLE", DbType.Boolean,1){ Value=attribute.Visible},
					new SQLiteParameter("@ATTR_CUSTNAME", DbType.Boolean,1){ Value=attribute.CustomizedName},
					new SQLiteParameter("@ATTR_CUSTPIC", DbType.Boolean,1){Value=attribute.CustomizedPic},
					new SQLiteParameter("@ATTR_KEYATTR", DbType.Boolean,1){ Value=attribute.KeyAttribute},
					new SQLiteParameter("@ATTR_REQUIRED", DbType.Boolean,1){Value=attribute.Required},
					new SQLiteParameter("@ATTR_SHOWTYPE", DbType.String,50){Value=attribute.AttributeShowTypeValue},
					new SQLiteParameter("@NAMES", DbType.String,2000){Value= MultiLanguage.ConvertDicToString(attribute.Names)}};


            int rows = SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            if (rows > 0)
            {
                if (attribute.ParentType == ParentType.CATEGORY)
                {
                    AddCategoryAttribute(Convert.ToInt32(attribute.ParentId), attribute.Id, attribute.OrderNum);
                }
                else
                {
                    AddValueAttributes(Convert.ToInt32(attribute.ParentId), attribute.Id, attribute.OrderNum);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when an attribute row with this id exists.
        /// </summary>
        public bool ExistAttribute(long attributeId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_CATEGORY_ATTRIBUTE");
            strSql.Append(" where ");
            strSql.Append(" ATTR_ID = @ATTR_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int32,8)			};
            parameters[0].Value = attributeId;
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            return Convert.ToInt32(obj) > 0;
        }
        /// <summary>
        /// Saves one attribute and its parent link but not its values. Because AddAttribute uses
        /// REPLACE, no existence check is needed. A null attribute returns false.
        /// </summary>
        public bool EnsureAttribute(AliCategoryAttribute attr)
        {
            if (attr == null)
            {
                return false;
            }
            return AddAttribute(attr,false);
        }
        /// <summary>
        /// Saves a category's attribute list in order, then each attribute's values and units,
        /// stopping at the first failure with false. Each category link is written from the
        /// attribute's own ParentId, so the list must carry the right parent.
        /// </summary>
        public bool EnsureCategoryAttributeLatest(long categoryId, ProductAttributeCollection attrs)
        {
            int orderNum = 0;
            foreach (AliCategoryAttribute attribute in attrs)
            {
                // Position in the list becomes the order number stored in the link row, so the
                // read-back order_num sort returns them in this order.
                attribute.OrderNum = orderNum;
                orderNum++;
                if (!EnsureAttribute(attribute))
                {
                    return false;
                }

                #region 属性ValueChanged
                if (attribute.Values != null && attribute.Values.Count > 0)
                {
                    if (!EnsureAttributeValueLatest(attribute.Id, attribute.Values))
                    {
                        return false;
                    }
                }
                #endregion
                
                // Same unit handling as EnsureValueAttributesLatest: a non-empty list replaces
                // every stored unit of the attribute.
                if (attribute.Units != null && attribute.Units.Count > 0)
                {
                    this.DeletePropertyUnit(attribute.Id);
                    foreach (AliPropertyUnit unit in attribute.Units)
                    {
                        this.AddPropertyUnit(unit);

                    }
                }
            }
            return true;
            
        }
        #endregion
        #region 属性单位
        /// <summary>
        /// Deletes every unit row of one attribute. It returns true unless the command throws.
        /// </summary>
        private bool DeletePropertyUnit(long ATTR_ID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_PROPERTYUNIT ");
                strSql.Append(" where ATTR_ID=@ATTR_ID");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int64,8)			};
                parameters[0].Value = ATTR_ID;
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch { throw; }
        }
        /// <summary>
        /// Inserts one unit row keyed by the id of the unit's CategoryAttribute. Because it is a
        /// plain insert, callers delete old units first to avoid keeping them.
        /// </summary>
        private bool AddPropertyUnit(AliPropertyUnit propertyUnit)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ALI_PROPERTYUNIT(");
            strSql.Append("ATTR_ID,IS_SELECTED,RATE,UNIT_NAME");
            strSql.Append(") values (");
            strSql.Append("@ATTR_ID,@IS_SELECTED,@RATE,@UNIT_NAME");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int32,8){Value=propertyUnit.CategoryAttribute.Id},
					new SQLiteParameter("@IS_SELECTED", DbType.Boolean,1){Value=propertyUnit.IsSelected},
					new SQLiteParameter("@RATE", DbType.Double,8){Value=propertyUnit.Rate},
					new SQLiteParameter("@UNIT_NAME", DbType.String){Value=propertyUnit.UnitName}	};

            object obj = SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            if (obj == null)
            {
                return false;
            }
            else
            {
                return Convert.ToInt32(obj) > 0;
            }
        }
        /// <summary>
        /// Loads an attribute's units and returns an empty list when it has none. It returns null
        /// only when the helper returns no DataSet.
        /// </summary>
        private IList<AliPropertyUnit> GetPropertyUnityList(AliCategoryAttribute categoryAttr)
        {
            string strSql = "select * from ali_propertyunit where attr_id=@attr_id";
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@attr_id", DbType.Int64,8){Value=categoryAttr.Id}	};
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            if (ds != null)
            {
                IList<AliPropertyUnit> propertyUnits = new List<AliPropertyUnit>();
                DataTable dt = ds.Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        propertyUnits.Add(this.GetPropertyUnitEntity(dr, categoryAttr));
                    }
                }
                return propertyUnits;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Builds a unit from a row. The row must hold a numeric RATE, since a NULL would read as
        /// empty text and make double.Parse throw. The selected flag follows the same 1-or-true
        /// rule as the category leaf flag.
        /// </summary>
        private AliPropertyUnit GetPropertyUnitEntity(DataRow dr, AliCategoryAttribute categoryAttr)
        {
            if (dr != null)
            {
                string unitName = "";
                double rate = 0;
                if (dr["UNIT_NAME"] != null)
                {
                    unitName = dr["UNIT_NAME"].ToString();
                }
                if (dr["RATE"] != null)
                {
                    rate = double.Parse(dr["RATE"].ToString());
                }
                AliPropertyUnit propertyUnit = new AliPropertyUnit(categoryAttr, rate, unitName);
                if (dr["IS_SELECTED"].ToString() != "")
                {
                    if ((dr["IS_SELECTED"].ToString() == "1") || (dr["IS_SELECTED"].ToString().ToLower() == "true"))
                    {
                        propertyUnit.IsSelected = true;
                    }
                    else
                    {
                        propertyUnit.IsSelected = false;
                    }
                }
                return propertyUnit;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region 属性值
        /// <summary>
        /// Insert-or-overwrite of a value row, then its link to value.Attribute with the value's
        /// order number. The result reflects only the value row write.
        /// </summary>
        public bool AddValue(AttributeValue value)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("REPLACE into ALI_CATEGORY_ATTRVALUE(");
            strSql.Append("ATTRVALUE_ID,NAMES");
            strSql.Append(") values (");
            strSql.Append("@ATTRVALUE_ID,@NAMES");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int32,8){Value=value.Id},
					new SQLiteParameter("@NAMES", DbType.String,2000){Value=MultiLanguage.ConvertDicToString(value.Names)}
			};
            if (SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0)
            {
                AddAttributeValue(value.Attribute.Id, value.Id, value.OrderNum);
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Plain insert of an attribute-to-value link without an order number.
        /// </summary>
        public bool AddAttributeValue(long attrId, long valueId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ALI_PRODUCT_CATEGORY_ATTR_VALUE(");
            strSql.Append("ATTR_ID,ATTRVALUE_ID");
            strSql.Append(") values (");
            strSql.Append("@ATTR_ID,@ATTRVALUE_ID");
            strSql.Append("); ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int32,8){ Value =attrId},
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int32,8){ Value =valueId}
            };
            return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        /// <summary>
        /// Insert-or-overwrite of an attribute-to-value link with its order number, called by
        /// AddValue and UpdateAttributeValue.
        /// </summary>
        private bool AddAttributeValue(long attrId, long valueId, int orderNum)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("REPLACE into ALI_PRODUCT_CATEGORY_ATTR_VALUE(");
            strSql.Append("ATTR_ID,ATTRVALUE_ID,ORDER_NUM");
            strSql.Append(") values (");
            strSql.Append("@ATTR_ID,@ATTRVALUE_ID,@ORDER_NUM");
            strSql.Append("); ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTR_ID", DbType.Int64,8){ Value =attrId},
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int64,8){ Value =valueId},
                    new SQLiteParameter("@ORDER_NUM",DbType.Int32,8){Value=orderNum}
            };
            return SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        /// <summary>
        /// Removes every value link of an attribute. The value rows stay. It returns true unless
        /// the command throws.
        /// </summary>
        public bool DelAttributeValue(long attrId)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ali_product_category_attr_value ");
                strSql.Append(" where attr_id=@attr_id ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@attr_id", DbType.Int64,4){Value=attrId}	};
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch { throw; }
        }
        /// <summary>
        /// Loads an attribute's values in link order, and for each value the attributes hanging
        /// under it. This recurses with GetValueAttributes until a level has no links.
        /// </summary>
        public IList<AttributeValue> GetAttributeValue(AliCategoryAttribute attr)
        {
            // Only the value table's columns are selected. A link whose value row is missing gives
            // an all-NULL row, so that entry keeps a default Id and no names.
            string sql = "select b.* from ALI_PRODUCT_CATEGORY_ATTR_VALUE a left join ALI_CATEGORY_ATTRVALUE b on a.ATTRVALUE_ID=b.attrvalue_id where a.attr_ID=@attr_ID order by a.[ORDER_NUM]";
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@attr_ID", DbType.Int32,8){Value=attr.Id}	};
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, sql, parameters);
            IList<AttributeValue> values = new List<AttributeValue>();
            AttributeValue value;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                value = new AttributeValue(attr);
                if (dr["ATTRVALUE_ID"] != null && dr["ATTRVALUE_ID"].ToString() != "")
                {
                    value.Id = long.Parse(dr["ATTRVALUE_ID"].ToString());
                }
                if (dr["NAMES"] != null && dr["NAMES"].ToString() != "")
                {
                    value.Names = MultiLanguage.ConvertStringToDic(dr["NAMES"].ToString());
                }
                value.Attributes = this.GetValueAttributes(value);//获取值属性
                values.Add(value);
            }
            return values;
        }
        /// <summary>
        /// Saves one value through AddValue. A null value returns false.
        /// </summary>
        public bool EnsureAttributeValue(AttributeValue value)
        {
            if (value == null)
            {
                return false;
            }
            return AddValue(value);
        }
        /// <summary>
        /// Saves an attribute's values in list order, then the attributes under each value. It
        /// stops at the first failure with false, and earlier writes are kept.
        /// </summary>
        public bool EnsureAttributeValueLatest(long attrId, IList<AttributeValue> values)
        {
            int orderNum = 0;
            foreach (AttributeValue value in values)
            {
                // The order number is set before saving because AddValue copies it into the link
                // row. Values [a, b, c] get 0, 1 and 2.
                value.OrderNum = orderNum;
                orderNum++;
                if (!EnsureAttributeValue(value))
                {
                    return false;
                }

                
                #region 值属性

                if(value.Attributes != null && value.Attributes.Count >0)
                {
                    // The value's sub-attributes are skipped when the value has exactly one, whose
                    // only value has this same id. For value 42 with attributes [A] and A.Values
                    // [42], nothing below is written, so the walk does not come back to id 42.
                    if (value.Attributes.Count == 1 && value.Attributes[0].Values!=null && value.Attributes[0].Values.Count==1 && value.Attributes[0].Values[0].Id == value.Id)
                    {}
                    else{
                    if (!EnsureValueAttributesLatest(value.Id, value.Attributes))
                    {
                        return false;
                    }}
                }   
                #endregion
                
            }
            return true;
        }
        /// <summary>
        /// True when a value row with this id exists.
        /// </summary>
        public bool ExistValue(long valueId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_CATEGORY_ATTRVALUE");
            strSql.Append(" where ");
            strSql.Append(" ATTRVALUE_ID = @ATTRVALUE_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int32,8)			};
            parameters[0].Value = valueId;
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            return Convert.ToInt32(obj) > 0;
        }
        /// <summary>
        /// Updates the names of an existing value and rewrites its link under value.Attribute with
        /// the current order number. It returns false without writing when the id is not stored.
        /// </summary>
        public bool UpdateAttributeValue(AttributeValue value)
        {
            if (ExistValue(value.Id))
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update ALI_CATEGORY_ATTRVALUE set ");
                strSql.Append(" ATTRVALUE_ID = @ATTRVALUE_ID , ");
                strSql.Append(" NAMES = @NAMES  ");
                strSql.Append(" where ATTRVALUE_ID=@ATTRVALUE_ID  ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ATTRVALUE_ID", DbType.Int32,8){ Value =value.Id},
					new SQLiteParameter("@NAMES", DbType.String,2000){Value=MultiLanguage.ConvertDicToString(value.Names)}};

                // The affected-row count is not checked, so true is returned once the existence
                // check has passed.
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                AddAttributeValue(value.Attribute.Id, value.Id, value.OrderNum);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

    }
}
