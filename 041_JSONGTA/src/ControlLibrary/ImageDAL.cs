/*
 * Reads one page of image records from the AliImage2 table in the shop's product SQLite database.
 * GetPageItems builds an optional WHERE clause from group, reference-count and name filters, then
 * counts the matching rows. It then selects one page with LIMIT and OFFSET under the chosen sort
 * and maps each row to an AliImage2 through GetImagesByDataTable. The search text travels as the
 * @SerchText parameter, and CreateParameters builds it fresh for both queries, so the count and
 * the page match the same rows.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Entity;
    using System;
    using System.Data;
    using System.Data.SQLite;

    internal class ImageDAL
    {
        public ImageDAL(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public AliImage2[] GetPageItems(long? groupId, int currentPage, int pageSize, out int totalCount, string SortingWayName, string SerchText, HasReferenceImage filterReference)
        {
            string sQLText = string.Empty;
            bool flag = !string.IsNullOrWhiteSpace(SerchText);
            // Any positive filterReference turns on a reference filter. NotReferenceImage selects
            // unused images, and every other positive value selects images used at least once.
            bool flag2 = filterReference > 0;
            if ((groupId.HasValue || flag) || flag2)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.Append(" where ");
                // The group filter is dropped while a search is active, so a name search covers
                // all groups.
                if (!flag && groupId.HasValue)
                {
                    builder.AppendFormat(" groupid = {0} and", groupId);
                }
                if (flag2)
                {
                    if (filterReference == HasReferenceImage.NotReferenceImage)
                    {
                        builder.Append(" ReferenceCount = 0 and");
                    }
                    else
                    {
                        builder.Append(" ReferenceCount > 0 and");
                    }
                }
                if (flag)
                {
                    builder.Append(" DisplayName like @SerchText ");
                }
                sQLText = builder.ToString();
            }
            // Each clause ends in " and" except the name clause, so a trailing " and" is cut off.
            // Example: group 5 with NotReferenceImage and no search gives " where  groupid = 5 and
            // ReferenceCount = 0 and", which is trimmed to end at "= 0".
            if (!string.IsNullOrWhiteSpace(sQLText) && (sQLText.Substring(sQLText.Length - 4) == " and"))
            {
                sQLText = sQLText.Substring(0, sQLText.Length - 4);
            }

            string query1 = "select count() from aliimage2 " + sQLText;//查询总数            
            // count() with no argument counts every row, like count(*), so totalCount covers all
            // matches and not just the page.
            totalCount = Int32.Parse(SqliteHelper.ExecuteScalar(CurrentShop.ProductConnectionString, CommandType.Text, query1, CreateParameters(SerchText)).ToString());

            int num2 = 0;
            string str2 = null;
            // The default sort name orders by the Sort column ascending. The offset is (page - 1)
            // * pageSize; for example, page 3 with 20 per page skips 40 rows.
            if (SortingWayName == "默认排序")
            {
                if (currentPage != 1)
                {
                    num2 = (currentPage - 1) * pageSize;
                }
                
                str2 = "select * from AliImage2 " + sQLText + " order by Sort asc limit " + pageSize.ToString() + " Offset " + num2.ToString() + " ";
                
                DataTable data = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, str2, CreateParameters(SerchText));
                return this.GetImagesByDataTable(data);
            }
            // Any other sort name must read "label - direction", because the second part is read
            // unconditionally. The label picks a column through GetSort, and only the ascending
            // label gives asc; anything else gives desc. In this branch, page 0 is treated as page
            // 1.
            string[] strArray = SortingWayName.Split(new string[] { " - " }, System.StringSplitOptions.None);
            string str3 = GetSort(strArray);
            string str4 = strArray[1] == "升序" ? "asc" : "desc";
            if (currentPage == 0)
            {
                currentPage = 1;
            }
            if (currentPage != 1)
            {
                num2 = (currentPage - 1) * pageSize;
            }
            
            str2 = "select * from AliImage2 " + sQLText + " order by " + str3 + " " + str4 + " limit " + pageSize.ToString() + " Offset " + num2.ToString() + " ";
            
            DataTable table = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, str2, CreateParameters(SerchText));
            return this.GetImagesByDataTable(table);
        }

        private static SQLiteParameter[] CreateParameters(string serchText)
        {
            if (string.IsNullOrWhiteSpace(serchText))
            {
                return null;
            }
            // Wraps the trimmed text in % so LIKE matches it anywhere in DisplayName. Blank text
            // yields null, because @SerchText then does not appear in the query.
            return new SQLiteParameter[] { new SQLiteParameter("@SerchText", "%" + serchText.Trim() + "%") };
        }

        /// <summary>
        /// Maps the label before " - " to a column name, and any unknown label falls back to
        /// ImageId, so only these four column names reach the ORDER BY.
        /// </summary>
        private static string GetSort(string[] strs)
        {
            string str;
            switch (strs[0])
            {
                case "序号":
                    str = "ImageId";
                    break;

                case "图片名称":
                    str = "DisplayName";
                    break;

                case "图片大小":
                    str = "FileSize";
                    break;

                case "引用次数":
                    str = "ReferenceCount";
                    break;

                default:
                    str = "ImageId";
                    break;
            }
            return str;
        }

        private AliImage2[] GetImagesByDataTable(DataTable data)
        {
            AliImage2 item = null;
            System.Collections.Generic.List<AliImage2> list = new System.Collections.Generic.List<AliImage2>();
            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    // Columns are read by position, so this depends on the table's column order as
                    // returned by select *. Columns 0, 5 and 7 are parsed as long, 3, 4 and 6 as
                    // int, and 1 and 2 are taken as text; they are passed to AliImage2 in the
                    // order 0, 1, 2, 7, 4, 3, 6, 5. An empty table gives an empty array.
                    item = new AliImage2(long.Parse(row[0].ToString()), row[1].ToString(), row[2].ToString(), long.Parse(row[7].ToString()), int.Parse(row[4].ToString()), int.Parse(row[3].ToString()), int.Parse(row[6].ToString()), long.Parse(row[5].ToString()));
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        public JSON.GTA.Entity.OnlineShop CurrentShop { get; set; }
    }
}
