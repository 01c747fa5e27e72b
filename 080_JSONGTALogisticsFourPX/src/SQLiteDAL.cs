/*
 * Stores 4PX shipping orders and a single default-settings row in a local SQLite database, and
 * keeps the access token in a text file beside it. DataFractory builds the data layer with its
 * database path, and each query method turns that path into a connection string and hands
 * parameterized SQL to SqliteHelper. Orders are keyed by ORDERNO: Add inserts, Update and Del
 * match on it, Exist counts matches, and Get reads a row back into the caller's object through
 * GetEntity. SetDefault and GetDefault both work on SYS_CONFIG row ID 1. DBPath must be set before
 * any call, because the connection string and the token file location both come from it.
 */
using JSON.GTA.Logistics;
using System;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Windows;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// SQLite接口的实现
    /// </summary>
    public class DataFractory
    {
        /// <summary>
        /// Appends the fixed relative path DB\Logistics.db to dir, so a dir of C:\App yields
        /// C:\App\DB\Logistics.db; the token file later lands in that same DB folder.
        /// </summary>
        public static IDAL CreateDAL(object dataselector,string dir)
        {
            IDAL idal = new SQLiteDAL();
            idal.DBPath = System.IO.Path.Combine(dir, "DB\\Logistics.db");
            return idal;
        }
    }

    /// <summary>
    /// SQLite的接口实现
    /// </summary>
    public class SQLiteDAL : IDAL
    {

        /// <summary>
        /// Overwrites every stored column of the row whose ORDERNO matches order.OrderNo; ORDERNO
        /// is set to its own value, so the key cannot change here. Returns true only when at least
        /// one row changed, so false means no stored order has that number.
        /// </summary>
        public bool Update(LogisticsOrderInfo order)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update LOGISTICSORDER set ");
                strSql.Append(" ORDERNO = @ORDERNO , ");
                strSql.Append(" RETURNSIGN = @RETURNSIGN , ");
                strSql.Append(" ISSUCCESS = @ISSUCCESS , ");
                strSql.Append(" INITIAL_COUNTRY_CODE = @INITIAL_COUNTRY_CODE , ");
                strSql.Append(" PIECES = @PIECES , ");
                strSql.Append(" INSURTYPE = @INSURTYPE , ");
                strSql.Append(" INSURVALUE = @INSURVALUE , ");
                strSql.Append(" CUSTOMER_WEIGHT = @CUSTOMER_WEIGHT , ");
                strSql.Append(" SHIPPER_COMPANY_NAME = @SHIPPER_COMPANY_NAME , ");
                strSql.Append(" SHIPPER_NAME = @SHIPPER_NAME , ");
                strSql.Append(" SHIPPER_ADDRESS = @SHIPPER_ADDRESS , ");
                strSql.Append(" TRACKING_NUMBER = @TRACKING_NUMBER , ");
                strSql.Append(" SHIPPER_TELEPHONE = @SHIPPER_TELEPHONE , ");
                strSql.Append(" SHIPPERFAX = @SHIPPERFAX , ");
                strSql.Append(" SHIPPER_POST_CODE = @SHIPPER_POST_CODE , ");
                strSql.Append(" CONSIGNEE_COMPANYNAME = @CONSIGNEE_COMPANYNAME , ");
                strSql.Append(" CONSIGNEE_TELEPHONE = @CONSIGNEE_TELEPHONE , ");
                strSql.Append(" CONSIGNEE_FAX = @CONSIGNEE_FAX , ");
                strSql.Append(" CONSIGNEE_EMAIL = @CONSIGNEE_EMAIL , ");
                strSql.Append(" ORDER_NOTE = @ORDER_NOTE , ");
                strSql.Append(" PAYMENT_CODE = @PAYMENT_CODE , ");
                strSql.Append(" PRODUCTCODE = @PRODUCTCODE , ");
                strSql.Append(" DESTINATION_COUNTRY_CODE = @DESTINATION_COUNTRY_CODE , ");
                strSql.Append(" CONSIGNEE_NAME = @CONSIGNEE_NAME , ");
                strSql.Append(" STREET = @STREET , ");
                strSql.Append(" CITY = @CITY , ");
                strSql.Append(" STATEORPROVINCE = @STATEORPROVINCE , ");
                strSql.Append(" CONSIGNEE_POST_CODE = @CONSIGNEE_POST_CODE  ");
                strSql.Append(" where ORDERNO=@ORDERNO  ");
                // Each parameter name must match a placeholder in the SQL above; parameters bind
                // by name, so their order in this array does not matter, and the char ReturnSign
                // is sent as a string with a declared length of 1.
                SQLiteParameter[] parameters = {
			new SQLiteParameter("@ORDERNO", DbType.String,100){Value=order.OrderNo},
			new SQLiteParameter("@RETURNSIGN", DbType.String,1){Value=order.ReturnSign},
			new SQLiteParameter("@ISSUCCESS", DbType.Boolean){Value=order.IsSuccess},
			new SQLiteParameter("@INITIAL_COUNTRY_CODE", DbType.String,100){Value=order.InitialCountryCode},
			new SQLiteParameter("@PIECES", DbType.Int32,8){Value=order.Pieces},
			new SQLiteParameter("@INSURTYPE", DbType.String,100){Value=order.InsurType},
			new SQLiteParameter("@INSURVALUE", DbType.Decimal,8){Value=order.InsurValue},
			new SQLiteParameter("@CUSTOMER_WEIGHT", DbType.Decimal,8){Value=order.CustomerWeight},
			new SQLiteParameter("@SHIPPER_COMPANY_NAME", DbType.String,200){Value=order.ShipperCompanyName},
			new SQLiteParameter("@SHIPPER_NAME", DbType.String,100){Value=order.ShipperName},
			new SQLiteParameter("@SHIPPER_ADDRESS", DbType.String,200){Value=order.ShipperAddress},
			new SQLiteParameter("@TRACKING_NUMBER", DbType.String,100){Value=order.TrackingNumber},
			new SQLiteParameter("@SHIPPER_TELEPHONE", DbType.String,200){Value=order.ShipperTelephone},
			new SQLiteParameter("@SHIPPERFAX", DbType.String,100){Value=order.ShipperFax},
			new SQLiteParameter("@SHIPPER_POST_CODE", DbType.String,50){Value=order.ShipperPostCode},
			new SQLiteParameter("@CONSIGNEE_COMPANYNAME", DbType.String,500){Value=order.ConsigneeCompanyName},
			new SQLiteParameter("@CONSIGNEE_TELEPHONE", DbType.String,100){Value=order.ConsigneeTelephone},
			new SQLiteParameter("@CONSIGNEE_FAX", DbType.String,100){Value=order.ConsigneeFax},
			new SQLiteParameter("@CONSIGNEE_EMAIL", DbType.String,100){Value=order.ConsigneeEmail},
			new SQLiteParameter("@ORDER_NOTE", DbType.String,100){Value=order.OrderNote},
			new SQLiteParameter("@PAYMENT_CODE", DbType.String,100){Value=order.PaymentCode},
			new SQLiteParameter("@PRODUCTCODE", DbType.String,100){Value=order.ProductCode},
			new SQLiteParameter("@DESTINATION_COUNTRY_CODE", DbType.String,100){Value=order.DestinationCountryCode},
			new SQLiteParameter("@CONSIGNEE_NAME", DbType.String,100){Value=order.ConsigneeName},
			new SQLiteParameter("@STREET", DbType.String,500){Value=order.Street},
			new SQLiteParameter("@CITY", DbType.String,200){Value=order.City},
			new SQLiteParameter("@STATEORPROVINCE", DbType.String,200){Value=order.StateOrProvince},
			new SQLiteParameter("@CONSIGNEE_POST_CODE", DbType.String,100){Value=order.ConsigneePostCode}};
                return SqliteHelper.ExecuteNonQuery(DBConnectionStr, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch
            {
                // Rethrows unchanged, so database errors reach the caller with their original
                // stack trace.
                throw;
            }
        }

        /// <summary>
        /// Deletes by ORDERNO and returns true whenever the statement runs without an exception,
        /// even when no row matched; only a thrown error signals failure.
        /// </summary>
        public bool Del(LogisticsOrderInfo order)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from LOGISTICSORDER ");
                strSql.Append(" where ORDERNO=@ORDERNO ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ORDERNO", DbType.String,100)			};
                parameters[0].Value = order.OrderNo;

                SqliteHelper.ExecuteNonQuery(DBConnectionStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool Add(LogisticsOrderInfo order)
        {
            // Inserts without checking whether the order number already exists, which is what
            // Exist answers; returns true when the insert affected a row, and errors such as
            // constraint violations are rethrown.
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The value placeholders line up by position with this column list, 28 entries
                // each with RETURNSIGN last in both, so adding a column means adding it at the
                // same position in both lists.
                strSql.Append("insert into LOGISTICSORDER(");
                strSql.Append("ORDERNO,TRACKING_NUMBER,ISSUCCESS,INITIAL_COUNTRY_CODE,PIECES,INSURTYPE,INSURVALUE,CUSTOMER_WEIGHT,SHIPPER_COMPANY_NAME,SHIPPER_NAME,SHIPPER_ADDRESS,SHIPPER_TELEPHONE,PRODUCTCODE,SHIPPERFAX,SHIPPER_POST_CODE,CONSIGNEE_COMPANYNAME,CONSIGNEE_TELEPHONE,CONSIGNEE_FAX,CONSIGNEE_EMAIL,ORDER_NOTE,PAYMENT_CODE,DESTINATION_COUNTRY_CODE,CONSIGNEE_NAME,STREET,CITY,STATEORPROVINCE,CONSIGNEE_POST_CODE,RETURNSIGN");
                strSql.Append(") values (");
                strSql.Append("@ORDERNO,@TRACKING_NUMBER,@ISSUCCESS,@INITIAL_COUNTRY_CODE,@PIECES,@INSURTYPE,@INSURVALUE,@CUSTOMER_WEIGHT,@SHIPPER_COMPANY_NAME,@SHIPPER_NAME,@SHIPPER_ADDRESS,@SHIPPER_TELEPHONE,@PRODUCTCODE,@SHIPPERFAX,@SHIPPER_POST_CODE,@CONSIGNEE_COMPANYNAME,@CONSIGNEE_TELEPHONE,@CONSIGNEE_FAX,@CONSIGNEE_EMAIL,@ORDER_NOTE,@PAYMENT_CODE,@DESTINATION_COUNTRY_CODE,@CONSIGNEE_NAME,@STREET,@CITY,@STATEORPROVINCE,@CONSIGNEE_POST_CODE,@RETURNSIGN");
                strSql.Append(") ");
                SQLiteParameter[] parameters = {
			new SQLiteParameter("@ORDERNO", DbType.String,100){Value=order.OrderNo},
			new SQLiteParameter("@TRACKING_NUMBER", DbType.String,100){Value=order.TrackingNumber},
			new SQLiteParameter("@ISSUCCESS", DbType.Boolean){Value=order.IsSuccess},
			new SQLiteParameter("@INITIAL_COUNTRY_CODE", DbType.String,100){Value=order.InitialCountryCode},
			new SQLiteParameter("@PIECES", DbType.Int32,8){Value=order.Pieces},
			new SQLiteParameter("@INSURTYPE", DbType.String,100){Value=order.InsurType},
			new SQLiteParameter("@INSURVALUE", DbType.Decimal,8){Value=order.InsurValue},
			new SQLiteParameter("@CUSTOMER_WEIGHT", DbType.Decimal,8){Value=order.CustomerWeight},
			new SQLiteParameter("@SHIPPER_COMPANY_NAME", DbType.String,200){Value=order.ShipperCompanyName},
			new SQLiteParameter("@SHIPPER_NAME", DbType.String,100){Value=order.ShipperName},
			new SQLiteParameter("@SHIPPER_ADDRESS", DbType.String,200){Value=order.ShipperAddress},
			new SQLiteParameter("@SHIPPER_TELEPHONE", DbType.String,200){Value=order.ShipperTelephone},
			new SQLiteParameter("@PRODUCTCODE", DbType.String,100){Value=order.ProductCode},
			new SQLiteParameter("@SHIPPERFAX", DbType.String,100){Value=order.ShipperFax},
			new SQLiteParameter("@SHIPPER_POST_CODE", DbType.String,50){Value=order.ShipperPostCode},
			new SQLiteParameter("@CONSIGNEE_COMPANYNAME", DbType.String,500){Value=order.ConsigneeCompanyName},
			new SQLiteParameter("@CONSIGNEE_TELEPHONE", DbType.String,100){Value=order.ConsigneeTelephone},
			new SQLiteParameter("@CONSIGNEE_FAX", DbType.String,100){Value=order.ConsigneeFax},
			new SQLiteParameter("@CONSIGNEE_EMAIL", DbType.String,100){Value=order.ConsigneeEmail},
			new SQLiteParameter("@ORDER_NOTE", DbType.String,100){Value=order.OrderNote},
			new SQLiteParameter("@PAYMENT_CODE", DbType.String,100){Value=order.PaymentCode},
			new SQLiteParameter("@DESTINATION_COUNTRY_CODE", DbType.String,100){Value=order.DestinationCountryCode},
			new SQLiteParameter("@CONSIGNEE_NAME", DbType.String,100){Value=order.ConsigneeName},
			new SQLiteParameter("@STREET", DbType.String,500){Value=order.Street},
			new SQLiteParameter("@CITY", DbType.String,200){Value=order.City},
			new SQLiteParameter("@STATEORPROVINCE", DbType.String,200){Value=order.StateOrProvince},
			new SQLiteParameter("@CONSIGNEE_POST_CODE", DbType.String,100){Value=order.ConsigneePostCode},
			new SQLiteParameter("@RETURNSIGN", DbType.String,1){Value=order.ReturnSign}};
               
                return SqliteHelper.ExecuteNonQuery(DBConnectionStr, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates or overwrites Token.txt in the database's folder with Identity.Key, which for a
        /// FourPXIdentity is its token; returns true unless the write throws.
        /// </summary>
        public bool EnsureIdentity(LogisticsIdentityBase Identity)
        {
            string path = System.IO.Path.GetDirectoryName(this.DBPath);
            string fp = System.IO.Path.Combine(path, "Token.txt");
            System.IO.File.WriteAllText(fp, Identity.Key);
                return true;
            
        }
        /// <summary>
        /// 获取数据库的连接字符串
        /// </summary>
        private string DBConnectionStr
        {
            // Builds a SQLite version 3 connection string from DBPath, e.g. C:\App\DB\Logistics.db
            // gives Data Source=C:\App\DB\Logistics.db;Version=3;. An unset path yields an empty
            // string, which SqliteHelper passes on to the connection unchanged.
            get
            {
                if (!string.IsNullOrEmpty(this.DBPath))
                    return string.Format("Data Source={0};Version=3;", this.DBPath) ;
                return string.Empty;
            }
        }
        /// <summary>
        /// 数据库的物理路径
        /// </summary>
        public string DBPath { get; set; }
    

        /// <summary>
        /// 根据订单编号返回实体
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public LogisticsOrderInfo Get(LogisticsOrderInfo order)
        {
            // The column list must contain every column GetEntity reads, because asking a DataRow
            // for a column it lacks throws.
            string sql = " select ORDERNO,TRACKING_NUMBER,PRODUCTCODE,DESTINATION_COUNTRY_CODE,CONSIGNEE_NAME,STREET,CITY,STATEORPROVINCE,CONSIGNEE_POST_CODE,RETURNSIGN,"+
                "ISSUCCESS,INITIAL_COUNTRY_CODE,PIECES,INSURTYPE,INSURVALUE,CUSTOMER_WEIGHT,SHIPPER_COMPANY_NAME,SHIPPER_NAME,SHIPPER_ADDRESS,"+
                "SHIPPER_TELEPHONE,SHIPPERFAX,SHIPPER_POST_CODE,CONSIGNEE_COMPANYNAME,CONSIGNEE_TELEPHONE,CONSIGNEE_FAX,CONSIGNEE_EMAIL,ORDER_NOTE,"+
                "PAYMENT_CODE from LOGISTICSORDER where ORDERNO=@ORDERNO";
            // Only the first matching row is used; ORDERNO is expected to identify a single order.
            using (DataSet dataSet = SqliteHelper.ExecuteDataSet(this.DBConnectionStr, CommandType.Text, sql, new SQLiteParameter("@ORDERNO", DbType.String, 100) { Value = order.OrderNo }))
            {
                DataTable table = dataSet.Tables[0];
                if (table.Rows != null && table.Rows.Count > 0)
                {
                    // The caller's own object is filled and returned; fields that GetEntity
                    // assigns only when the stored value is non-empty keep whatever the caller
                    // had.
                    order = GetEntity(table.Rows[0] , order);
                }
                else
                {
                    // No matching row gives null, and the caller's object is left untouched.
                    return null;
                }
            }
            return order;
        }
        /// <summary>
        /// Copies one row into order, creating a new object when none is given. Text columns are
        /// copied as they are, with DBNull becoming an empty string; the boolean, numeric and char
        /// columns are assigned only when non-empty, otherwise the object's existing value stays.
        /// </summary>
        private LogisticsOrderInfo GetEntity(DataRow dr,LogisticsOrderInfo order =null)
        {
            if (dr == null)
            {
                return null;
            }
            else
            {
                if (order == null)
                {
                    order = new LogisticsOrderInfo();
                }
                order.OrderNo = dr["ORDERNO"].ToString();
                order.TrackingNumber = dr["TRACKING_NUMBER"].ToString();
                if (dr["ISSUCCESS"].ToString() != "")
                {
                    // A stored 1 or any casing of true gives true, so 1, True and TRUE all map to
                    // true, while 0 or false map to false.
                    if ((dr["ISSUCCESS"].ToString() == "1") || (dr["ISSUCCESS"].ToString().ToLower() == "true"))
                    {
                        order.IsSuccess = true;
                    }
                    else
                    {
                        order.IsSuccess = false;
                    }
                }
                order.InitialCountryCode = dr["INITIAL_COUNTRY_CODE"].ToString();
                if (dr["PIECES"].ToString() != "")
                {
                    // PIECES goes through uint.Parse, so a negative or fractional stored value
                    // throws instead of being read.
                    order.Pieces = uint.Parse(dr["PIECES"].ToString());
                }
                order.InsurType = dr["INSURTYPE"].ToString();
                if (dr["INSURVALUE"].ToString() != "")
                {
                    order.InsurValue = double.Parse(dr["INSURVALUE"].ToString());
                }
                if (dr["CUSTOMER_WEIGHT"].ToString() != "")
                {
                    order.CustomerWeight = double.Parse(dr["CUSTOMER_WEIGHT"].ToString());
                }
                order.ShipperCompanyName = dr["SHIPPER_COMPANY_NAME"].ToString();
                order.ShipperName = dr["SHIPPER_NAME"].ToString();
                order.ShipperAddress = dr["SHIPPER_ADDRESS"].ToString();
                order.ShipperTelephone = dr["SHIPPER_TELEPHONE"].ToString();
                order.ProductCode = dr["PRODUCTCODE"].ToString();
                order.ShipperFax = dr["SHIPPERFAX"].ToString();
                order.ShipperPostCode = dr["SHIPPER_POST_CODE"].ToString();
                order.ConsigneeCompanyName = dr["CONSIGNEE_COMPANYNAME"].ToString();
                order.ConsigneeTelephone = dr["CONSIGNEE_TELEPHONE"].ToString();
                order.ConsigneeFax = dr["CONSIGNEE_FAX"].ToString();
                order.ConsigneeEmail = dr["CONSIGNEE_EMAIL"].ToString();
                order.OrderNote = dr["ORDER_NOTE"].ToString();
                order.PaymentCode = dr["PAYMENT_CODE"].ToString();
                order.DestinationCountryCode = dr["DESTINATION_COUNTRY_CODE"].ToString();
                order.ConsigneeName = dr["CONSIGNEE_NAME"].ToString();
                order.Street = dr["STREET"].ToString();
                order.City = dr["CITY"].ToString();
                order.StateOrProvince = dr["STATEORPROVINCE"].ToString();
                order.ConsigneePostCode = dr["CONSIGNEE_POST_CODE"].ToString();
                if (dr["RETURNSIGN"].ToString() != "")
                {
                    // char.Parse accepts exactly one character, so a stored Y or N works while a
                    // longer value throws; empty values are skipped by the check above.
                    order.ReturnSign = char.Parse(dr["RETURNSIGN"].ToString());
                }
                return order;
            }
        }

        /// <summary>
        /// Reads back the Token.txt that EnsureIdentity writes and returns null when the file does
        /// not exist; the whole file content, including any trailing newline, becomes the token.
        /// </summary>
        public LogisticsIdentityBase GetIdentity()
        {
            string path = System.IO.Path.GetDirectoryName(this.DBPath);
            string fp = System.IO.Path.Combine(path, "Token.txt");
            if (System.IO.File.Exists(fp))
            {
                return new FourPXIdentity { Token = System.IO.File.ReadAllText(fp) };
            }
            return null;
        }

        /// <summary>
        /// Writes the defaults into SYS_CONFIG with ID fixed at 1; REPLACE INTO removes any row
        /// that clashes on a unique or primary key before inserting, so with ID as such a key,
        /// repeated calls keep a single row holding the latest values.
        /// </summary>
        public bool SetDefault(LogisticsOrderInfo order)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("replace into SYS_CONFIG(");
            strSql.Append("ID,IS_RETURN,SHIPPING_WAY,INSURTYPE,INSURVALUE");
            strSql.Append(") values (");
            strSql.Append("@ID,@IS_RETURN,@SHIPPING_WAY,@INSURTYPE,@INSURVALUE");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
			new SQLiteParameter("@ID", DbType.Int32,8){Value=1},
			new SQLiteParameter("@IS_RETURN", DbType.Boolean){Value=(order.ReturnSign=='Y')},
			new SQLiteParameter("@SHIPPING_WAY", DbType.String,100){Value=order.ProductCode},
			new SQLiteParameter("@INSURTYPE", DbType.String,100){Value=order.InsurType},
			new SQLiteParameter("@INSURVALUE", DbType.Decimal,8){Value=order.InsurValue}};

            // True when the replace wrote at least one row.
            return SqliteHelper.ExecuteNonQuery(DBConnectionStr, CommandType.Text, strSql.ToString(), parameters) > 0;
        }
        /// <summary>
        /// 判断订单编号是否存在
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool Exist(LogisticsOrderInfo order)
        {
            // Counts rows with this order number; any exception, such as a missing table or an
            // unreadable database file, is swallowed and reported as false, which looks the same
            // as not found.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select count(1) from LOGISTICSORDER");
                strSql.Append(" where ");
                strSql.Append(" ORDERNO = @ORDERNO  ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ORDERNO", DbType.String,100)			};
                parameters[0].Value = order.OrderNo;

                object obj = SqliteHelper.ExecuteScalar(DBConnectionStr, CommandType.Text, strSql.ToString(), parameters);

                // SQLite returns count as a 64-bit integer, which Convert.ToInt32 converts from
                // the boxed value; a null result would convert to 0.
                return Convert.ToInt32(obj) > 0;



            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Reads the defaults from SYS_CONFIG row 1 into a fresh order and returns null when that
        /// row is absent; only the return sign, product code, insurance type and insurance value
        /// are filled.
        /// </summary>
        public LogisticsOrderInfo GetDefault()
        {
            LogisticsOrderInfo info = new LogisticsOrderInfo();
            string sql = "select * from SYS_CONFIG where id=1";
            using (DataSet dataSet = SqliteHelper.ExecuteDataSet(this.DBConnectionStr, CommandType.Text, sql))
            {
                DataTable table = dataSet.Tables[0];
                if (table != null && table.Rows.Count > 0)
                {
                    if (table.Rows[0]["IS_RETURN"].ToString() != "")
                    {
                        // The stored boolean maps back to 'Y' or 'N', mirroring SetDefault, so a
                        // saved 'Y' reads back as 'Y' and anything else as 'N'.
                        info.ReturnSign =Convert.ToBoolean(table.Rows[0]["IS_RETURN"])?'Y':'N';
                    }
                    info.ProductCode = table.Rows[0]["SHIPPING_WAY"].ToString();
                    info.InsurType = table.Rows[0]["INSURTYPE"].ToString();
                    if (table.Rows[0]["INSURVALUE"].ToString() != "")
                    {
                        info.InsurValue = double.Parse(table.Rows[0]["INSURVALUE"].ToString());
                    }
                    return info;
                }
            }
            return null;
      
        }
    }
}
