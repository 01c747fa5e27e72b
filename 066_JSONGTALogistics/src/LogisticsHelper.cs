/*
 * Groups helpers for the logistics module. They cover the settings folder path, JSON files that
 * remember how one set of logistics names maps to another, order-number prefixes by shop, lists
 * drawn from packages and a sandbox switch. Mapping and MappingLogisitcs both read the previous
 * mapping, show it in the mapping dialog from UserInterfaceFactory.Common, and write the result
 * back through SaveMapping. The static constructor runs before any member is used, so SettingPath
 * and its folder exist for every caller, including LogisticsConfig.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    public class LogisticsHelper
    {
        public static readonly string SettingPath;// 物流配置文件路径
        /// <summary>
        /// Creating the folder here means code that writes files under SettingPath does not need to
        /// create it first.
        /// </summary>
        static LogisticsHelper()
        {
            SettingPath = Path.Combine(AppUtility.ExecPath, "Logistics", "Setting");// 得到物流配置文件路径
            // 如果该路径下有该文件夹则跳过
            if (!Directory.Exists(SettingPath))
            {
                // 没有则创建物流配置文件
                Directory.CreateDirectory(SettingPath);
            }
        }

        /// <summary>
        /// 得到物流的映射文件，导入到对应的目录
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="company"></param>
        /// <returns></returns>
        private string GetMappingFile(ShopType shopType, LogisticsCompany company)
        {
            // For example, ShopType.Ali with LogisticsCompany.None gives AliToNone.json; both enum
            // values are written by their member names.
            return Path.Combine(SettingPath, shopType.ToString() + "To" + company + ".json");
        }
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="company"></param>
        /// <returns></returns>
        private Dictionary<string, string> ReadMapping(ShopType shopType, LogisticsCompany company)
        {
            // Any failure, such as a missing file on first use or malformed JSON, yields null,
            // which callers treat as having no saved mapping.
            try
            {
                // 反序列化得到物流的映射文件
                return JSON.GTA.Utilities.SerializeHelper.Deserialize<Dictionary<string, string>>(GetMappingFile(shopType, company), JSON.GTA.Utilities.SerializeType.Json);
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// 保存到配置文件
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="company"></param>
        /// <param name="maps"></param>
        /// <returns></returns>
        private bool SaveMapping(ShopType shopType, LogisticsCompany company, Dictionary<string, string> maps)
        {
            // Returns true only when a non-empty map was written. A null or empty map leaves any
            // existing file untouched, and write errors are swallowed and reported as false.
            try
            {
                // 如果内容不为空则将其序列化给对应文件
                if (maps != null && maps.Count > 0)
                {
                    JSON.GTA.Utilities.SerializeHelper.Serialize(maps, GetMappingFile(shopType, company), JSON.GTA.Utilities.SerializeType.Json);
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 显示映射关系
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="company"></param>
        /// <param name="keys"></param>
        /// <param name="values"></param>
        /// <param name="canCancel"></param>
        /// <returns></returns>
        public Dictionary<string, string> Mapping(ShopType shopType, LogisticsCompany company, string[] keys, string[] values, bool canCancel)
        {
            // The dialog is pre-filled with the saved mapping, and its result is saved straight
            // away; a null or empty result is not written, so the old file stays.
            var result = UserInterfaceFactory.Common.Mapping(string.Format(Formats.LogisticsWayMappingTitle, DisplayHelper.GetDisplayName(shopType), DisplayHelper.GetDisplayName(company)), keys, values, canCancel, ReadMapping(shopType, company));
            SaveMapping(shopType, company, result);
            return result;
        }

        /// <summary>
        /// 让用户把外来的物流方式名（导入表、物流商回执）对应到速卖通的物流方式；上次的对应按服务名存在 AliToNone.json，
        /// 再次打开时预先选好。取消时返回 null。
        /// </summary>
        public static Dictionary<string, MemberAliLogisticsWay> MappingLogisitcs(string[] shippingWays, MemberAliLogisticsWay[] logisticses, bool canCancel = false)
        {
            var helper = new LogisticsHelper();
            // Saved values are service names. Each is turned back into the matching way object,
            // and keys whose service is not among the offered logisticses are left out of the
            // pre-selection.
            var saved = helper.ReadMapping(ShopType.Ali, LogisticsCompany.None);
            Dictionary<string, MemberAliLogisticsWay> source = null;
            if (saved != null)
            {
                source = new Dictionary<string, MemberAliLogisticsWay>();
                foreach (var item in saved)
                {
                    var way = logisticses.FirstOrDefault(l => l.ServiceName == item.Value);
                    if (way != null)
                        source[item.Key] = way;
                }
            }
            var result = UserInterfaceFactory.Common.Mapping(string.Format(Formats.LogisticsWayMappingTitle, DisplayHelper.GetDisplayName(ShopType.Ali), DisplayHelper.GetDisplayName(LogisticsCompany.None)),
                shippingWays, logisticses, canCancel, source, null, l => l.DisplayName);
            if (result != null)
            {
                // New choices are merged into the saved map, so keys not shown this time keep
                // their old service. Keys left without a value in the dialog are not written, so
                // any previous entry for them stays.
                var maps = saved ?? new Dictionary<string, string>();
                foreach (var item in result)
                    if (item.Value != null)
                        maps[item.Key] = item.Value.ServiceName;
                helper.SaveMapping(ShopType.Ali, LogisticsCompany.None, maps);
            }
            return result;
        }

        #region 创建物流单号
        /// <summary>
        /// Prefixes the number by shop: 123 becomes S123 for TaoBao, E123 for Ebay, C123 for Ali
        /// and M123 for Wish, and any other shop type returns it unchanged.
        /// </summary>
        public static string CreateNumber(string number, ShopType type)
        {
            switch (type)
            {
                case ShopType.TaoBao:
                    return "S" + number;
                case ShopType.Ebay:
                    return "E" + number;
                case ShopType.Ali:
                    return "C" + number;
                case ShopType.Wish:
                    return "M" + number;
                default:
                    return number;
            }
        }
        #endregion

        /// <summary>
        /// Blank tracking numbers are skipped and duplicates kept once, in order of first
        /// appearance: packages with T1, blank, T2, T1 give T1, T2.
        /// </summary>
        public static string[] GetTrackingNumberList(LogisticsPackage[] packageList)
        {
            List<string> list = new List<string>();
            foreach (var package in packageList)
            {
                if (!string.IsNullOrWhiteSpace(package.TrackingNumber) && !list.Contains(package.TrackingNumber))
                {
                    list.Add(package.TrackingNumber);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Unlike the tracking list, every package contributes its code, so the result has one
        /// entry per package, including null or repeated codes.
        /// </summary>
        public static IList<string> GetPackageCodeList(LogisticsPackage[] packageList)
        {
            var result = new List<string>();
            foreach (var package in packageList)
            {
                result.Add(package.PackageCode);
            }
            return result;
        }

        /// <summary>
        /// Only the file's presence matters; its content is never read.
        /// </summary>
        public static bool IsSandBox()
        {
            return File.Exists(Path.Combine(AppUtility.ExecPath, "Logistics", "sandbox.txt"));
        }
    }
}
