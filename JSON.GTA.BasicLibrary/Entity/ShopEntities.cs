/*
 * Groups event arguments that carry image addresses, a static helper for the server-side shop
 * authorization flow, and explicit conversions between OnlineShop and the legacy ONLINE_SHOP
 * model. Authorization keeps one process-wide identification: OpenUrl must run first to create it,
 * and GetCode then asks the server for the code stored under that value. The conversions copy shop
 * fields and databases in both directions. The reverse direction returns an already associated
 * shop when one exists instead of building a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 一张图片的地址（例如要翻译的图片）
    /// </summary>
    public class ImageUriEventArgs : EventArgs
    {
        public ImageUriEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// 一组图片地址；处理者可换上选中的图片
    /// </summary>
    public class ImageUrisEventArgs : EventArgs
    {
        public ImageUrisEventArgs(IEnumerable<string> images)
        {
            Images = images;
        }

        public IEnumerable<string> Images { get; set; }
    }

    /// <summary>
    /// 店铺授权：在程序的服务器上打开平台的授权页（以本次的标识号 Identification 区分），
    /// 授权完成后服务器按标识号记下平台给的授权码，GetCode 取回。
    /// </summary>
    public static class Authorization
    {
        /// <summary>
        /// Shared by every caller. Each OpenUrl overwrites it, so GetCode always looks up the most
        /// recently opened authorization.
        /// </summary>
        private static long _identification;

        /// <summary>
        /// 本次授权的标识号；打开授权页前为 0
        /// </summary>
        public static long Identification
        {
            get { return _identification; }
        }

        /// <summary>
        /// 平台（shopClassification 为 ShopType 的值）授权页的地址；extra 为平台要的附加信息（站点、店铺名等）
        /// </summary>
        public static string OpenUrl(int shopClassification, string extra = null)
        {
            // The current tick count serves as the identification; a later call replaces the
            // earlier id, and only the newest one can still be queried.
            _identification = DateTime.Now.Ticks;
            // The path is appended straight to GetApiUri with no separator added; extra is
            // percent-escaped, and null becomes an empty value.
            return string.Format("{0}Authorize/Index?type={1}&id={2}&extra={3}", WebUtility.GetApiUri(), shopClassification, _identification,
                Uri.EscapeDataString(extra ?? string.Empty));
        }

        /// <summary>
        /// 服务器为本次授权记下的授权码；还没有时为空（服务器答 404）
        /// </summary>
        public static string GetCode()
        {
            using (var client = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                try
                {
                    // Surrounding whitespace, such as a trailing newline, is trimmed from the
                    // returned code.
                    return client.DownloadString(string.Format("{0}Authorize/GetCode?id={1}", WebUtility.GetApiUri(), _identification)).Trim();
                }
                catch (System.Net.WebException ex)
                {
                    var response = ex.Response as System.Net.HttpWebResponse;
                    // Only a 404 means the code is not available yet, and it returns empty; other
                    // statuses, and failures with no response such as timeouts, are rethrown.
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        return string.Empty;
                    throw;
                }
            }
        }
    }

    public partial class OnlineShop
    {
        /// <summary>
        /// 旧平台模块用的 ONLINE_SHOP 形式（各数据库成为 DBS，键为库类型）
        /// </summary>
        public static explicit operator ONLINE_SHOP(OnlineShop shop)
        {
            // Null converts to null, matching the reverse operator.
            if (shop == null)
                return null;
            var old = new ONLINE_SHOP
            {
                SHOP_ID = shop.ShopId,
                SHOP_NAME = shop.Nickname,
                SHOP_IDENTITY = shop.ShopIdentity,
                SHOP_AccessToken = shop.AccessToken,
                SHOP_RefreshToken = shop.RefreshToken,
                DefaultFromAddress = shop.DefaultFromAddress,
                IsDisplay = shop.IsDisplay,
                Sort = shop.Sort,
                Currency = shop.Currency == null ? null : new Currency { CurrencyCode = shop.Currency },
                SettingString = shop.SettingString,
                ShopType = shop.ShopType,
            };
            foreach (var database in shop.Databases)
            {
                // Each database is stored twice on the legacy object: as a SHOP_DBS row keyed by
                // the enum's numeric value, and as the original DatabaseInfo. Assigning through
                // the indexer overwrites repeated keys instead of throwing.
                old.DBS[(long)database.Key] = new SHOP_DBS((long)database.Key, database.Value.FilePath, database.Value.Password, shop.ShopId);
                old.Databases[database.Key] = database.Value;
            }
            return old;
        }

        /// <summary>
        /// 旧平台模块的 ONLINE_SHOP 所指的店铺：关联店铺中同编号的那个；不在其中时按它的字段新建
        /// </summary>
        public static explicit operator OnlineShop(ONLINE_SHOP shop)
        {
            if (shop == null)
                return null;
            // An already associated shop with the same id is returned unchanged, so the legacy
            // object's fields are not applied to it.
            var associated = AppContext.FindShop(shop.SHOP_ID);
            if (associated != null)
                return associated;
            // SHOP_ID is narrowed from long to int here, and Authrized becomes true only when
            // Expired equals false.
            var result = new OnlineShop((int)shop.SHOP_ID, shop.ShopType, shop.SHOP_IDENTITY)
            {
                Nickname = shop.SHOP_NAME,
                AccessToken = shop.SHOP_AccessToken,
                RefreshToken = shop.SHOP_RefreshToken,
                DefaultFromAddress = shop.DefaultFromAddress,
                IsDisplay = shop.IsDisplay,
                Sort = shop.Sort,
                Currency = shop.Currency == null ? null : shop.Currency.CurrencyCode,
                SettingString = shop.SettingString,
                Authrized = shop.Expired == false,
            };
            foreach (var database in shop.Databases)
                result.Databases[database.Key] = database.Value;
            // DBS entries are applied after Databases, so for a database type present in both, the
            // SHOP_DBS path and password win.
            foreach (var database in shop.DBS.Values)
                result.Databases[(DatabaseType)database.DB_TYPE] = new DatabaseInfo(database.DB_PATH, database.DB_PASSWORD);
            return result;
        }
    }
}
