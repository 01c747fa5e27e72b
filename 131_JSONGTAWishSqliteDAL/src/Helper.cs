/*
 * Static SQLite data-access helpers. Some methods build unopened connections from a shop's
 * database settings, and others run commands into DataSets. Two more convert between a
 * "|"-separated mark string and Mark objects: GetMarks parses the stored text, and marksJion
 * writes it back in the same stamp-plus-number form.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

#endregion

namespace JSON.GTA.Wish.SqliteDAL
{
    public static class Helper
    {
        /// <summary>
        /// The connection string comes from the shop's SqlLite2 database entry. The caller must
        /// open and dispose the returned connection.
        /// </summary>
        public static SQLiteConnection CreateConnection(OnlineShop currendShop)
        {
            return new SQLiteConnection(currendShop.Databases[DatabaseType.SqlLite2].ConnectionString);
        }

        public static SQLiteConnection CreateProductAttrConnection(OnlineShop currentShop)
        {
            // The connection string comes from DatabaseInfo.WsAttributeDB, the same for every
            // shop.
            return new SQLiteConnection(DatabaseInfo.WsAttributeDB.ConnectionString);
        }
        public static SQLiteConnection CreateProductConnection(OnlineShop currentShop)
        {
            return new SQLiteConnection(currentShop.Databases[DatabaseType.SQLite].ConnectionString);
        }
        public static DataSet GetDataSet(string sql, SQLiteCommand command, SQLiteParameter[] param, CommandType type)
        {
            command.CommandText = sql;
            command.CommandType = type;
            // When param is null, the parameters already on the command are kept and reused.
            if (param != null)
            {
                command.Parameters.Clear();
                command.Parameters.AddRange(param);
            }
            DataSet ds = new DataSet();

            SQLiteDataAdapter adapter = new SQLiteDataAdapter();
            adapter.SelectCommand = command;
            // Fill opens and closes the command's connection itself if it was closed.
            adapter.Fill(ds);

            return ds;
        }

        public static void AddParameter(this SQLiteCommand command, SQLiteParameter[] param)
        {
            // Parameters are always cleared, so a null array leaves the command with none, unlike
            // GetDataSet.
            command.Parameters.Clear();
            if (param != null)
            {
                foreach (var parameter in param)
                {
                    command.Parameters.Add(parameter);
                }
            }
        }
        /// <summary>
        /// 从数据库中提取商品的时间 组成数组
        /// </summary>
        /// <param name="Marks"></param>
        /// <returns></returns>
        public static IList<Mark> GetMarks(string Marks, Mark[] AllMarks)
        {
            string source = Marks;
            string[] parameters = source.Split('|');
            IList<Mark> markStrings = new List<Mark>();
            Regex r = new Regex(@"^\d+$"); // 正则表达式判断是否为数字
            for (int i = 0; i < parameters.Length; i++)
            {
                string mark = parameters[i];
                // Tokens that are empty or not all digits are skipped silently.
                if (r.IsMatch(mark))
                {
                    string dateString = "";
                    string markStr = "";
                    int markId = 0;
                    // Longer tokens carry a 10-character yyMMddHHmm stamp before the id. For
                    // example, "24031512307" gives dateString "2403151230" and markId 7. Short
                    // tokens are just the id.
                    if (mark.Length > 4) 
                    {
                        dateString = mark.Substring(0, 10);
                        markStr = mark.Substring(10);
                        markId = Convert.ToInt32(markStr);
                    }
                    else
                    {
                        markId = Convert.ToInt32(mark);
                    }

                    // Ids not found in AllMarks are dropped from the result.
                    Mark m = AllMarks.FirstOrDefault(s => s.Id == markId);
                    if (m != null)
                    {
                        if (m.IsPrintMark())
                        {
                            Mark clone = m.Clone(false);
                            // Only print marks keep the parsed stamp. Other marks are cloned
                            // without one, even if the token had one.
                            if (!String.IsNullOrEmpty(dateString))
                            {
                                DateTime markDateTime = DateTime.ParseExact(dateString, "yyMMddHHmm", CultureInfo.CurrentCulture);
                                clone.MarkDateTime = markDateTime;
                            }

                            markStrings.Add(clone);
                        }
                        else 
                        {
                            Mark clone = m.Clone(false);
                            markStrings.Add(clone);
                        }
                    }
                }
            }
            return markStrings;
        }
        public static string marksJion(MarkCollection marks)
        {
            if (marks != null)
            {
                // Each mark is written as its optional yyMMddHHmm stamp followed by SeqId. An
                // empty collection gives an empty string.
                return string.Join("|", marks.Select(s => (s.MarkDateTime.HasValue ? s.MarkDateTime.Value.ToString("yyMMddHHmm") : string.Empty) + s.SeqId));
            }
            return null;
        }
    }
}
