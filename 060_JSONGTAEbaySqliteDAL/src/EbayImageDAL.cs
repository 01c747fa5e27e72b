/*
 * Keeps records of listing pictures in the shop's product database and converts local image paths
 * between stored and absolute form. Reads go through Select, which opens a new connection for each
 * call. SaveImage removes any record with the same FullURL, inserts the new one, and writes the
 * new row id back into picture.SeqID. Local images are stored relative to the shop's image folder:
 * GetAbsolutePath rebuilds the full path, and ProccessDetailImage swaps that folder in description
 * text with ImageRootToken on save and restores it on load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// 刊登图片的本地记录（商品库 EbayPictures 表）；本地图片以店铺图片目录的相对路径保存
    /// </summary>
    public class EbayImageDAL : IEbayImageDAL
    {
        /// <summary>
        /// 详情中本地图片所在的店铺图片目录，保存时换成这个记号
        /// </summary>
        private const string ImageRootToken = "{EbayImageRoot}";

        public EbayImageDAL(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// GetImagePath is called on every access; the result is never cached in this class.
        /// </summary>
        private string ImageRoot
        {
            get { return CurrentShop.GetImagePath(); }
        }

        /// <summary>
        /// 按逗号分隔的序号取图片
        /// </summary>
        public EbayPictures[] GetImagesByID(string ids)
        {
            // Ids are split on commas, empty entries are dropped and blanks are trimmed, so "3,
            // 5,,7" gives 3, 5 and 7. A null string yields no ids. A non-numeric entry makes
            // Convert.ToInt32 throw FormatException.
            int[] seqIds = (ids ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => Convert.ToInt32(id.Trim())).ToArray();
            if (seqIds.Length == 0)
                return new EbayPictures[0];
            // Each id is bound as its own parameter, @Id0, @Id1 and so on, so "3,5" produces "in
            // (@Id0,@Id1)" with the values bound rather than written into the SQL.
            var parameters = seqIds.Select((id, i) => new SQLiteParameter("@Id" + i, DbType.Int32) { Value = id }).ToArray();
            string sql = "select * from EbayPictures where SeqID in (" + string.Join(",", parameters.Select(p => p.ParameterName)) + ");";
            // Each requested id is mapped to its row afterwards. Ids with no row are dropped, and
            // a repeated id such as "5,5" returns the same picture twice.
            var rows = Select(sql, parameters);
            // 按传入的顺序返回
            return seqIds.Select(id => rows.FirstOrDefault(p => p.SeqID == id)).Where(p => p != null).ToArray();
        }

        public EbayPictures GetPictures(string imageUrl)
        {
            // The match on FullURL is exact. The method returns null when nothing matches, which
            // includes a null imageUrl, because "= NULL" matches no row.
            return Select("select * from EbayPictures where FullURL=@FullURL;", new SQLiteParameter("@FullURL", DbType.String) { Value = imageUrl }).FirstOrDefault();
        }

        /// <summary>
        /// 保存图片记录（同一地址的记录被替换），并取回它的序号
        /// </summary>
        public void SaveImage(EbayPictures picture)
        {
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    // Deleting first means that, for saves made through this method, there is at
                    // most one record per FullURL. The three statements run as one command text on
                    // a single connection.
                    command.CommandText = "delete from EbayPictures where FullURL=@FullURL;" +
                        "insert into EbayPictures(FullURL,ExternalPictureURL,BaseURL,PictureName,PictureFormat,PictureSet,PictureHeight,PictureWidth,UseByDate,IsUpload) " +
                        "values(@FullURL,@ExternalPictureURL,@BaseURL,@PictureName,@PictureFormat,@PictureSet,@PictureHeight,@PictureWidth,@UseByDate,@IsUpload);" +
                        "select last_insert_rowid();";
                    Helper.AddParameter(command, new SQLiteParameter[] {
                        new SQLiteParameter("@FullURL", DbType.String) { Value = picture.FullURL },
                        new SQLiteParameter("@ExternalPictureURL", DbType.String) { Value = picture.ExternalPictureURL },
                        new SQLiteParameter("@BaseURL", DbType.String) { Value = picture.BaseURL },
                        new SQLiteParameter("@PictureName", DbType.String) { Value = picture.PictureName },
                        new SQLiteParameter("@PictureFormat", DbType.String) { Value = picture.PictureFormat },
                        new SQLiteParameter("@PictureSet", DbType.String) { Value = picture.PictureSet },
                        new SQLiteParameter("@PictureHeight", DbType.Int32) { Value = picture.PictureHeight },
                        new SQLiteParameter("@PictureWidth", DbType.Int32) { Value = picture.PictureWidth },
                        new SQLiteParameter("@UseByDate", DbType.DateTime) { Value = (object)picture.UseByDate ?? DBNull.Value },
                        new SQLiteParameter("@IsUpload", DbType.Boolean) { Value = picture.IsUpload } });
                    // The delete and insert return no rows, so ExecuteScalar yields the value of
                    // last_insert_rowid(). The replaced record's SeqID is not reused on purpose,
                    // so the new SeqID may differ from the old one.
                    picture.SeqID = Convert.ToInt32(command.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Deleting an id that does not exist changes nothing and throws nothing.
        /// </summary>
        public void DeleteImage(int seqID)
        {
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.CommandText = "delete from EbayPictures where SeqID=@SeqID;";
                    Helper.AddParameter(command, new SQLiteParameter[] { new SQLiteParameter("@SeqID", DbType.Int32) { Value = seqID } });
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 网络地址不变；本地图片的相对路径换成店铺图片目录下的完整路径
        /// </summary>
        public string GetAbsolutePath(string url)
        {
            // Null or empty input, web addresses containing "://" and rooted paths are returned
            // unchanged. A relative path is joined to the image root, so "a\b.jpg" under "D:\img"
            // becomes "D:\img\a\b.jpg".
            if (string.IsNullOrEmpty(url) || url.Contains("://") || Path.IsPathRooted(url))
                return url;
            return Path.Combine(ImageRoot, url);
        }

        /// <summary>
        /// 详情中的本地图片路径：保存时（load 为 false）店铺图片目录换成记号，读出时（true）换回
        /// </summary>
        public string ProccessDetailImage(string description, bool load)
        {
            if (string.IsNullOrEmpty(description))
                return description;
            // This is a plain, case-sensitive Replace of every occurrence. Saving with load false
            // and then loading with load true restores the original text, provided the description
            // did not already contain the token.
            return load ? description.Replace(ImageRootToken, ImageRoot) : description.Replace(ImageRoot, ImageRootToken);
        }

        /// <summary>
        /// This is the same per-call connection pattern as the category reader. Here a null
        /// UseByDate becomes null rather than a default date, and a null IsUpload becomes false.
        /// </summary>
        private List<EbayPictures> Select(string sql, params SQLiteParameter[] parameters)
        {
            var list = new List<EbayPictures>();
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand command = conn.CreateCommand())
                using (DataSet ds = Helper.GetDataSet(sql, command, parameters, CommandType.Text))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        list.Add(new EbayPictures
                        {
                            SeqID = Convert.ToInt32(dr["SeqID"]),
                            FullURL = dr["FullURL"] as string,
                            ExternalPictureURL = dr["ExternalPictureURL"] as string,
                            BaseURL = dr["BaseURL"] as string,
                            PictureName = dr["PictureName"] as string,
                            PictureFormat = dr["PictureFormat"] as string,
                            PictureSet = dr["PictureSet"] as string,
                            PictureHeight = dr["PictureHeight"] == DBNull.Value ? 0 : Convert.ToInt32(dr["PictureHeight"]),
                            PictureWidth = dr["PictureWidth"] == DBNull.Value ? 0 : Convert.ToInt32(dr["PictureWidth"]),
                            UseByDate = dr["UseByDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(dr["UseByDate"]),
                            IsUpload = dr["IsUpload"] != DBNull.Value && Convert.ToBoolean(dr["IsUpload"])
                        });
                    }
                }
            }
            return list;
        }
    }
}
