/*
 * Keeps a copy of a shop's image bank in the AliImage2 table of the shop's product database and
 * serves it one page at a time. Every method goes through Use, which takes the lock Db.GetLock
 * gives for the connection string and opens a fresh connection. Calls that get the same lock
 * object therefore run one at a time. GetPageItems builds its WHERE clause from bound parameters
 * and takes its ORDER BY only from a fixed column map. SaveImages numbers rows by continuing the
 * caller's running sort value. DALFactory hands out a new ImageDAL per shop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺图片银行的本地副本（店铺商品库的 AliImage2 表，021 ImageBLL 分页、搜索、同步）
    /// </summary>
    public interface IImageDAL
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 一页图片：groupId 为空或小于 0 时为全部分组；searchText 不为空时按名称搜索（不看分组）；
        /// sortingWayName 为“默认排序”或“字段 - 升序/降序”；reference 按是否被引用筛选
        /// </summary>
        AliImage2[] GetPageItems(long? groupId, int currentPage, int pageSize, out int totalCount, string sortingWayName, string searchText, HasReferenceImage reference);

        /// <summary>
        /// 存入图片，序号从 sort 之后依次编（sort 随之增加）；已有的图片跳过
        /// </summary>
        void SaveImages(AliImage2[] images, ref long sort);

        void DeleteImages();

        void DeleteImageByGroupId(long groupId);

        bool DeleteImage(long imageId);
    }

    internal class ImageDAL : IImageDAL
    {
        public ImageDAL(OnlineShop shop)
        {
            // A null shop is rejected here because every query reads
            // CurrentShop.ProductConnectionString.
            if (shop == null)
                throw new ArgumentNullException("shop");
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Holds the lock while it opens the product database with Db.ProductScript, runs the
        /// action and disposes the connection. The action's result is passed back, so callers with
        /// nothing to return still return a value, as SaveImages does with true.
        /// </summary>
        private T Use<T>(Func<System.Data.SQLite.SQLiteConnection, T> action)
        {
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                    return action(connection);
            }
        }

        /// <summary>
        /// 排序的列只取自这张固定的表，不取调用者的文字
        /// </summary>
        private static string OrderBy(string sortingWayName)
        {
            // Splits for example "图片大小 - 降序" into a column label and a direction. Null and "默认排序"
            // contain no " - ", so they fall back to the stored Sort order ascending.
            string[] parts = (sortingWayName ?? string.Empty).Split(new[] { " - " }, StringSplitOptions.None);
            if (parts.Length != 2)
                return "[Sort] ASC";
            string column;
            switch (parts[0])
            {
                case "图片名称": column = "[DisplayName]"; break;
                case "图片大小": column = "[FileSize]"; break;
                case "引用次数": column = "[ReferenceCount]"; break;
                // An unknown label sorts by ImageId instead of failing.
                default: column = "[ImageId]"; break;
            }
            // Any direction other than 升序 counts as descending.
            return column + (parts[1] == "升序" ? " ASC" : " DESC");
        }

        public AliImage2[] GetPageItems(long? groupId, int currentPage, int pageSize, out int totalCount, string sortingWayName, string searchText, HasReferenceImage reference)
        {
            var where = new List<string>();
            var parameters = new Dictionary<string, object>();
            // A search text takes precedence over the group filter, so a search covers every
            // group.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                where.Add("[DisplayName] LIKE '%' || @SearchText || '%'");
                parameters["SearchText"] = searchText;
            }
            else if (groupId != null && groupId >= 0)
            {
                where.Add("[GroupId] = @GroupId");
                parameters["GroupId"] = groupId.Value;
            }
            if (reference == HasReferenceImage.ReferenceImage)
                where.Add("[ReferenceCount] > 0");
            else if (reference == HasReferenceImage.NotReferenceImage)
                where.Add("[ReferenceCount] <= 0");
            string filter = where.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", where);
            parameters["Size"] = pageSize;
            // Pages start at 1, and a page below 1 is treated as page 1. For example, page 3 with
            // size 20 skips 40 rows, and page 0 skips none.
            parameters["Skip"] = (Math.Max(1, currentPage) - 1) * pageSize;
            int total = 0;
            AliImage2[] images = Use(connection =>
            {
                // The count and the page query run on the same connection under one lock and share
                // the same filter and parameters, so totalCount matches the rows the page was cut
                // from.
                total = Convert.ToInt32(Db.Scalar(connection, "SELECT COUNT(*) FROM [AliImage2]" + filter, parameters));
                return Db.Query(connection, "SELECT * FROM [AliImage2]" + filter + " ORDER BY " + OrderBy(sortingWayName) + " LIMIT @Size OFFSET @Skip", parameters)
                    .Rows.Cast<DataRow>().Select(r => new AliImage2(Db.Long(r, "ImageId"), Db.Str(r, "DisplayName"), Db.Str(r, "Url"), Db.Long(r, "GroupId"),
                        Db.Int(r, "Width"), Db.Int(r, "Height"), Db.Int(r, "ReferenceCount"), Db.Long(r, "FileSize"))).ToArray();
            });
            totalCount = total;
            return images;
        }

        public void SaveImages(AliImage2[] images, ref long sort)
        {
            // next is incremented for every image, including images skipped as already stored, so
            // skipped images still use up a number. For example, sort 10 with three images, the
            // second already present, writes Sort 11 and 13 and hands back 13.
            long next = sort;
            Use(connection =>
            {
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var image in images ?? new AliImage2[0])
                    {
                        next++;
                        // Checks whether the ImageId already exists inside the same transaction,
                        // so an image that is already stored is never inserted twice.
                        if (Db.Scalar(connection, "SELECT 1 FROM [AliImage2] WHERE [ImageId] = @ImageId", new { ImageId = image.Id }, transaction) != null)
                            continue;
                        Db.InsertRow(connection, "AliImage2", new Dictionary<string, object>
                        {
                            { "ImageId", image.Id }, { "DisplayName", image.DisplayName }, { "Url", image.Url }, { "Height", image.Height },
                            { "Width", image.Width }, { "FileSize", image.FileSize }, { "ReferenceCount", image.ReferenceCount },
                            { "GroupId", image.GroupId }, { "Sort", next },
                        }, transaction);
                    }
                    // Commits once after the loop, so the whole batch is written by one commit.
                    transaction.Commit();
                }
                return true;
            });
            // sort is written back only after Use returns. If anything throws, the caller's sort
            // keeps its old value.
            sort = next;
        }

        public void DeleteImages()
        {
            Use(connection => Db.Execute(connection, "DELETE FROM [AliImage2]"));
        }

        public void DeleteImageByGroupId(long groupId)
        {
            Use(connection => Db.Execute(connection, "DELETE FROM [AliImage2] WHERE [GroupId] = @GroupId", new { GroupId = groupId }));
        }

        public bool DeleteImage(long imageId)
        {
            // A non-positive id throws instead of deleting nothing. The result tells whether a row
            // was actually removed.
            if (imageId <= 0L)
                throw new ArgumentOutOfRangeException("imageId");
            return Use(connection => Db.Execute(connection, "DELETE FROM [AliImage2] WHERE [ImageId] = @ImageId", new { ImageId = imageId }) > 0);
        }
    }

    public partial class DALFactory
    {
        public IImageDAL CreateImageDAL(OnlineShop shop)
        {
            return new ImageDAL(shop);
        }
    }
}
