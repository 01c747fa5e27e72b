/*
 * Makes sure a shop has its three SQLite database files and connection strings ready. EnsureDB
 * walks slots 0, 1 and 2. A slot whose recorded file exists only gets its connection string
 * rebuilt. Any other slot gets a new file from CreateDatabase, a random password and a SHOP_DBS
 * record, which are saved through Shop.UpdateDB before its connection string is set.
 * CreateDatabase fills the file from an embedded SQL script and then applies the password.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using JSON.GTA.Entity;
using JSON.GTA.DAL;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using System.Reflection;

namespace JSON.GTA.Ali.SQLiteDAL
{
    public class DB : IDB
    {
        /// <summary>
        /// File names for slots 0, 1 and 2, each combined with the shop's database folder in
        /// EnsureDB.
        /// </summary>
        private string dbFileName = "Ali.db";
        private string orderDbFileName = "Order.db";
        private string fileOrderDbFileName = "FileOrder.db";
        /// <summary>
        /// 创建数据库库文件
        /// </summary>
        public Dictionary<long, SHOP_DBS> EnsureDB(ONLINE_SHOP shop)
        {
            // The slot number is both the key into shop.DBS and the dbType passed to
            // CreateDatabase.
            for (int i = 0; i < 3; i++)
            {
                if (shop != null && shop.DBS != null && shop.DBS.ContainsKey(i))
                {
                    //有数据库
                    if (!string.IsNullOrEmpty(shop.DBS[i].DB_PATH) && System.IO.File.Exists(GetAbsolutePath(shop, shop.DBS[i].DB_PATH)))
                    {
                        //存在该数据库
                        shop.DBS[i].DBConnString = GetConnectionString(i, shop);
                        continue;
                    }
                }
                
                string shopFolder = AppContext.GetShopDBPath(shop, false);
                string databaseFileName = string.Empty;
                if (i == 0)
                {
                    databaseFileName = System.IO.Path.Combine(shopFolder, dbFileName);
                }
                else if (i == 1)
                {
                    databaseFileName = System.IO.Path.Combine(shopFolder, orderDbFileName);
                }
                else
                {
                    databaseFileName = System.IO.Path.Combine(shopFolder, fileOrderDbFileName);
                }

                string databasePassword =null;
                // Each newly created database gets its own six-character password, which is stored
                // in the SHOP_DBS record and applied by CreateDatabase.
                databasePassword = StringUtility.BuildRandomString(6);

                // The returned name can differ from the one passed in, for example Order_1.db when
                // Order.db could not be deleted, so it replaces databaseFileName before being
                // recorded.
                databaseFileName = CreateDatabase(i, shop, databaseFileName, databasePassword);

                if (shop.DBS == null)
                    shop.DBS = new Dictionary<long, SHOP_DBS>();
                // An existing entry whose file was missing is overwritten, since Add would throw
                // on the duplicate key.
                if (shop.DBS.ContainsKey(i))
                    shop.DBS[i] = new SHOP_DBS(i, databaseFileName, databasePassword,shop.SHOP_ID);
                else
                    shop.DBS.Add(i, new SHOP_DBS(i, databaseFileName, databasePassword, shop.SHOP_ID));
                Shop shopDal = new Shop();
                // The connection string is set only after the new path and password are saved; a
                // failed save throws and skips the remaining slots.
                if (shopDal.UpdateDB(shop))
                {
                    shop.DBS[i].DBConnString = GetConnectionString(i, shop);
                }
                else
                {
                    throw new Exception("创建数据库失败！");
                }
            }
            return shop.DBS;
        }

        private string GetConnectionString(int dbType,ONLINE_SHOP shop)
        {
            return GetConnectionString(shop, shop.DBS[dbType].DB_PATH, shop.DBS[dbType].DB_PASSWORD);
        }

        private string GetConnectionString(ONLINE_SHOP  shop,string dbFile, string passWord)
        {
            // With no password the connection string omits the Password key.
            if (!string.IsNullOrEmpty(passWord))
            {
                return string.Format("Data Source={0};Version=3;Password={1};",GetAbsolutePath(shop,dbFile), passWord);
            }
            else
            {
                return string.Format("Data Source={0};Version=3;", GetAbsolutePath(shop, dbFile));
            }
        }

        private string GetAbsolutePath(ONLINE_SHOP shop,string dbFile, bool onlinefilename = false)
        {
            // With onlinefilename the path is resolved in the GetShopDBPath(shop, true) folder,
            // otherwise under AppContext.ExecPath.
            if(onlinefilename)
            {
                return System.IO.Path.Combine(AppContext.GetShopDBPath(shop, true), dbFile);
            }
            return System.IO.Path.Combine(AppContext.ExecPath, dbFile);
        }


        private string GetAbsolutePath(ONLINE_SHOP shop, string dbFielName, string extension)
        {
            return GetAbsolutePath(shop, dbFielName + extension, true);
        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="dbType"></param>
        /// <param name="shop"></param>
        /// <param name="databaseFileName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private string CreateDatabase(int dbType, ONLINE_SHOP shop, string databaseFileName, string password)
        {
            int outIndex = 0;
            string newFileNameNoExt = string.Empty;
            string dirName = System.IO.Path.GetDirectoryName(databaseFileName);
            string ext = System.IO.Path.GetExtension( databaseFileName);
            string fileNameNoExt = System.IO.Path.GetFileNameWithoutExtension(databaseFileName);
            newFileNameNoExt = fileNameNoExt + ext;
            // The file is always created in the GetShopDBPath(shop, true) folder, whatever folder
            // databaseFileName came from.
            databaseFileName = System.IO.Path.Combine(AppContext.GetShopDBPath(shop, true), newFileNameNoExt);
            
            // An existing file is deleted so the schema starts empty; if deletion throws, the loop
            // tries Ali_1.db, Ali_2.db and so on until a name is free or deletable.
            while (System.IO.File.Exists(databaseFileName))
            {
                try
                {
                    System.IO.File.Delete(databaseFileName);
                    break;
                }
                catch
                {
                    outIndex++;
                    newFileNameNoExt = fileNameNoExt + "_" + outIndex.ToString() + ext;
                    databaseFileName = GetAbsolutePath(shop, newFileNameNoExt, true);
                }
            }

            string path = System.IO.Path.GetDirectoryName(databaseFileName);
            //路径不存在，则创建新路径
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            SQLiteConnection.CreateFile(databaseFileName);
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + databaseFileName))
            {
                connection.Open();
                // Slot 0 runs the Ali.txt script; slots 1 and 2 both run order.txt and so share
                // one schema.
                using (System.IO.Stream ins = JSON.GTA.Utilities.AssemblyUtility.GetFileFromAssembly(Assembly.GetExecutingAssembly(), dbType == 0 ? "JSON.GTA.Ali.SQLiteDAL.Ali.txt" : "JSON.GTA.Ali.SQLiteDAL.order.txt"))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(ins))
                    {
                        string sql = sr.ReadToEnd();
                        using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                        {
                            command.ExecuteNonQuery();
                            // The password is set only after the script has run on the connection
                            // opened without one.
                            if (!string.IsNullOrEmpty(password))
                            {
                                connection.ChangePassword(password);
                            }
                            connection.Close();
                        }
                    }
                }
            }
            // The returned path joins the folder of the name passed in with the chosen file name,
            // not the folder the file was created in.
            return System.IO.Path.Combine( dirName,newFileNameNoExt);
        }
    }
}
