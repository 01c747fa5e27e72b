/*
 * Serves a car-model hierarchy from read-only binary files under AppUtility.DataPath, and keeps
 * named car-model templates in the AliCommandDB SQLite database. Query finds a parent's entry in
 * the index file, which holds fixed 12-byte records at parentID × 12, each an Int64 offset and an
 * Int32 child count. It then reads that many child records in a row from the data file, each one
 * level below the parent. QueryLevel joins the records of two level files. Templates are saved
 * with a check that titles are unique, listed newest first with a fallback for content that won't
 * parse, and deleted by ID.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using Newtonsoft.Json;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using System.Data.SQLite;

namespace JSON.GTA.DAL
{
    public class CarCascadeDAL
    {
        /// <summary>
        /// One index record is an 8-byte Int64 position followed by a 4-byte Int32 child count, 12
        /// bytes in all.
        /// </summary>
        private static readonly int _indexSize = 12;

        /// <summary>
        /// Runs once, at the first use of the class, so every path is fixed from the
        /// AppUtility.DataPath value at that moment.
        /// </summary>
        static CarCascadeDAL() {
            DataFile = Path.Combine(AppUtility.DataPath, "CarCascade.dat");
            IndexFile = Path.Combine(AppUtility.DataPath, "CarCascade.idx");
            LevelFile = Path.Combine(AppUtility.DataPath, "CarCascade.lvl");
            LevelFile1 = Path.Combine(AppUtility.DataPath, "CarCascade1.lvl");
            ConfigFile = Path.Combine(AppUtility.DataPath, "CarCascade.ini");
        }

        /// <summary>
        /// 数据文件名称
        /// </summary>
        public static string DataFile { get; }

        /// <summary>
        /// 索引文件名称
        /// </summary>
        public static string IndexFile { get; }

        /// <summary>
        /// 层次文件名称
        /// </summary>
        public static string LevelFile { get; }

        /// <summary>
        /// 层次文件名称
        /// </summary>
        public static string LevelFile1 { get; }

        /// <summary>
        /// 配置文件名称
        /// </summary>
        public static string ConfigFile { get; }

        /// <summary>
        /// Read-only access with FileShare.Read lets several readers open the same file at once.
        /// FileMode.Open throws if the file does not exist.
        /// </summary>
        private static FileStream OpenFile(string fileName)
        {
            return new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Looks up the index record of parentID. For example, ID 3 gives offset 36, so the file
        /// must be longer than 36 bytes. If the offset lies past the end, the method returns false
        /// with position and length both 0.
        /// </summary>
        private bool TryGetPosition(int parentID, out long position, out int length)
        {
            using (FileStream stream = OpenFile(IndexFile))
            {
                long newIndex = parentID * _indexSize;
                if (stream.Length > newIndex)
                {
                    stream.Position = newIndex;
                    position = CarCascadeDAL.GetInt64(stream);
                    length = CarCascadeDAL.GetInt32(stream);

                    return true;
                }
            }

            position = 0;
            length = 0;
            return false;
        }

        /// <summary>
        /// 获取指定流中下一个带长度的字符串
        /// </summary>
        /// <param name="stream">IO流</param>
        /// <returns>UTF-8 字符串</returns>
        private static string GetString(FileStream stream)
        {
            if (stream.CanRead)
            {
                // The length prefix is a single byte, so a string holds at most 255 UTF-8 bytes. A
                // prefix of 0, or -1 at the end of the stream, gives null and reads nothing more.
                int strLength = stream.ReadByte();

                if (strLength > 0)
                {
                    byte[] strData = new byte[strLength];

                    stream.Read(strData, 0, strData.Length);

                    // For example, the prefix 3 followed by three bytes decodes those three bytes
                    // only, and the stream is left just past them.
                    return Encoding.UTF8.GetString(strData);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// 获取指定流中下一个 Int64 类型值
        /// </summary>
        /// <param name="stream">IO流</param>
        /// <returns>Int64 值</returns>
        private static long GetInt64(FileStream stream)
        {
            // The eight bytes are converted by BitConverter in the byte order of the machine
            // running the code. GetInt32 works the same way with four bytes.
            byte[] data = new byte[8];

            stream.Read(data, 0, data.Length);

            return BitConverter.ToInt64(data, 0);
        }

        /// <summary>
        /// 获取指定流中下一个 Int32 类型值
        /// </summary>
        /// <param name="stream">IO流</param>
        /// <returns>Int32 值</returns>
        private static int GetInt32(FileStream stream)
        {
            byte[] data = new byte[4];

            stream.Read(data, 0, data.Length);

            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// 查询指定父节点的子节点数组
        /// </summary>
        /// <param name="parent">指定的父节点</param>
        /// <returns>所有子节点的数组</returns>
        public CarCascadeAttr[] Query(CarCascadeAttr parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            // Children sit one level below their parent, so the level taken from the parent is
            // raised by one before the records are built.
            byte level = parent.Level;

            level++;

            long position;

            int length;

            // A parent with no index record and a parent whose record has a count of 0 both give
            // an empty array.
            if (this.TryGetPosition(parent.ID, out position, out length) && length > 0)
            {
                using (FileStream stream = OpenFile(CarCascadeDAL.DataFile))
                {
                    CarCascadeAttr[] attrArray = new CarCascadeAttr[length];

                    // The children of one parent are stored back to back from this offset. Each
                    // record is an Int32 ID, an Int64 position, an Int64 length, then a name
                    // string and a data string, each with its own length prefix. For example, a
                    // 3-byte name and empty data make 4 + 8 + 8 + (1 + 3) + 1 = 25 bytes.
                    stream.Position = position;

                    for (int i = 0; i < attrArray.Length; i++)
                    {
                        // 当前节点ID
                        int attrID = CarCascadeDAL.GetInt32(stream);
                        // 起始位置
                        long attrPosition = CarCascadeDAL.GetInt64(stream);
                        // 节点数据长度
                        long attrLength = CarCascadeDAL.GetInt64(stream);
                        // 车型名称
                        string attrName = CarCascadeDAL.GetString(stream);
                        // 节点数据
                        string attrData = CarCascadeDAL.GetString(stream);

                        attrArray[i] = new CarCascadeAttr(parent, attrID, attrPosition, attrLength, attrName, attrData, level);
                    }

                    return attrArray;
                }
            }
            else
            {
                return new CarCascadeAttr[0];
            }
        }

        /// <summary>
        /// 查询层次及编号文件
        /// </summary>
        /// <returns>结果集合</returns>
        public CarCascadeLevel[] QueryLevel()
        {
            // Records from LevelFile come first and those from LevelFile1 follow, in file order.
            List<CarCascadeLevel> cascadeLevelList = new List<CarCascadeLevel>();

            using (FileStream stream = OpenFile(CarCascadeDAL.LevelFile))
            {
                while (stream.Position < stream.Length)
                {
                    // Each level record is an Int64 position, an Int32 byte count and then that
                    // many bytes. For example, a count of 6 makes an 18-byte record.
                    long position = CarCascadeDAL.GetInt64(stream);
                    int length = CarCascadeDAL.GetInt32(stream);
                    byte[] byteArray = new byte[length];

                    // A short read means the file is cut off. The exception abandons the whole
                    // query and discards any records gathered so far.
                    if ((stream.Read(byteArray, 0, byteArray.Length)) != length)
                    {
                        throw new Exception("无效的车型库层次文件");
                    }

                    cascadeLevelList.Add(new CarCascadeLevel(position, byteArray));
                }
            }

            using (FileStream stream = OpenFile(LevelFile1))
            {
                while (stream.Position < stream.Length)
                {
                    long position = GetInt64(stream);
                    int length = GetInt32(stream);
                    byte[] byteArray = new byte[length];

                    if ((stream.Read(byteArray, 0, byteArray.Length)) != length)
                    {
                        throw new Exception("无效的车型库层次文件");
                    }

                    cascadeLevelList.Add(new CarCascadeLevel(position, byteArray));
                }
            }

            return cascadeLevelList.ToArray();
        }

        /// <summary>
        /// 保存一个车型库模版
        /// </summary>
        /// <param name="temp">保存模版结果</param>
        /// <returns>如果成功则为 true 否则为 false</returns>
        public static bool InsertOrUpdateTemp(CarCascadeTemp temp)
        {
            if (temp == null)
            {
                throw new ArgumentNullException("temp");
            }

            var dburi = DatabaseInfo.AliCommandDB;
            using (SQLiteConnection conn = new SQLiteConnection(dburi.ConnectionString))
            {
                conn.Open();
                // The check allows a match on the template's own ID, so saving an existing
                // template under its current title passes. For a new template, whose ID is 0, any
                // existing row with the title throws.
                using (SQLiteCommand command = new SQLiteCommand("select ID from CarCascadeTemplates where Title = @Title limit 1;", conn))
                {
                    command.Parameters.AddWithValue("@Title", temp.Title);
                    // An INTEGER column comes back as a boxed long. With no matching row,
                    // ExecuteScalar gives null and the as-cast leaves id null.
                    long? id = command.ExecuteScalar() as long?;
                    if (id != null && id != temp.ID)
                    {
                        throw new NameAlreadyExistsException("当前模版名称已存在。");
                    }
                }
                string SQL;

                if (temp.ID > 0)
                {
                    SQL = "update CarCascadeTemplates set [Title] = @Title,[Content] = @Content,[ModifyTime] = @ModifyTime where [ID] = @ID;";
                }
                else
                {
                    // CreateTime and ModifyTime both take the same @ModifyTime value. IsMotorbike
                    // is written only here, because the update statement leaves it as stored.
                    SQL = "insert into CarCascadeTemplates ([Title],[Content],[ModifyTime],[CreateTime],[IsMotorbike]) values (@Title ,@Content ,@ModifyTime ,@ModifyTime,@IsMotorbike); select last_insert_rowid();";
                }

                using (SQLiteCommand command = new SQLiteCommand(SQL, conn))
                {
                    command.Parameters.AddWithValue("@Title", temp.Title);
                    // Content is stored as JSON text, and QueryTemplates parses it back through
                    // GetContent.
                    command.Parameters.AddWithValue("@Content", temp.Content.ToJsonData());
                    command.Parameters.AddWithValue("@ModifyTime", DateTime.Now);
                    command.Parameters.AddWithValue("@ID", temp.ID);
                    command.Parameters.AddWithValue("@IsMotorbike", temp.IsMotorbike);

                    if (temp.ID == 0)
                    {
                        // A null from ToInt64 means the batch returned no rowid, and that is
                        // raised as an exception instead of returning false.
                        temp.ID = command.ExecuteScalar().ToInt64() ?? throw new Exception("无法获取模版自增长ID");
                        return temp.ID > 0;
                    }
                    else if (command.ExecuteNonQuery() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        // An update that matches no row means the template was deleted meanwhile
                        // or never existed.
                        throw new Exception("当前模版不存在或已被删除。");
                    }
                }
               
                
            }

            
        }

        /// <summary>
        /// 删除一个现有的车型库模版
        /// </summary>
        /// <param name="id"></param>
        public static void DelTempate(long id)
        {
            var dburi = JSON.GTA.Entity.DatabaseInfo.AliCommandDB;
            using (SQLiteConnection conn = new SQLiteConnection(dburi.ConnectionString))
            {
                conn.Open();
                string SQL = "delete from CarCascadeTemplates where ID = @ID;";
                using (SQLiteCommand command = new SQLiteCommand(SQL, conn))
                {
                    command.Parameters.AddWithValue("@ID", id);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 得到所有的车型库模版
        /// </summary>
        /// <returns></returns>
        public static  CarCascadeTemp[] QueryTemplates()
        {
            var dburi = JSON.GTA.Entity.DatabaseInfo.AliCommandDB;
            using (SQLiteConnection conn = new SQLiteConnection(dburi.ConnectionString))
            {
                conn.Open();
                // Orders by ModifyTime, newest first, so the last template saved is listed first.
                string SQL = "select * from CarCascadeTemplates order by ModifyTime desc;";
                using (SQLiteCommand command = new SQLiteCommand(SQL, conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        List<CarCascadeTemp> list = new List<CarCascadeTemp>();
                        while (reader.Read())
                        {
                            string title = SqliteHelper.GetString(reader, "Title");
                            // If anything in this block throws, most often JSON in Content that
                            // won't parse, the row is rebuilt from the raw Content text through
                            // the other constructor. This keeps the template in the list instead
                            // of failing the whole query.
                            try
                            {
                                var contentlist = GetContent(reader);
                                var isMotor = SqliteHelper.GetBoolean(reader, "IsMotorbike", false);
                                var item = new CarCascadeTemp(title, contentlist, isMotor);
                                item.ID = SqliteHelper.GetInt64(reader, "ID");
                                item.ModifyTime = SqliteHelper.GetDateTime(reader, "ModifyTime");
                                list.Add(item);
                            }
                            catch (Exception)
                            {
                                var content1 = SqliteHelper.GetString(reader, "Content");
                                var isMotor1 = SqliteHelper.GetBoolean(reader, "IsMotorbike", false);
                                var item = new CarCascadeTemp(title, content1);
                                item.ID = SqliteHelper.GetInt64(reader, "ID");
                                item.ModifyTime = SqliteHelper.GetDateTime(reader, "ModifyTime");
                                list.Add(item);
                            }
                        }
                        return list.ToArray();
                    }


                }
               
                
            }


        }

        private static  CarCascadeValCollection GetContent(SQLiteDataReader reader)
        {
            // Content is parsed as an array of read-only CarCascadeVal collections and wrapped in
            // a CarCascadeValCollection. Malformed JSON throws here, and QueryTemplates catches
            // that to use its fallback.
            var jsondata = JsonConvert.DeserializeObject<ReadOnlyCollection<CarCascadeVal>[]>(SqliteHelper.GetString(reader, "Content"));

            return new CarCascadeValCollection(jsondata);
        }
    }
}
