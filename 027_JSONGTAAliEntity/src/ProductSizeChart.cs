/*
 * Describes a size chart entry and manages the per-category ProductSizeChart.json file under a
 * shop's data folder. GetDataPath builds that file path, creating the category folder as needed.
 * GetDataName and GetDatas read a JSON array of entries from the file. When the requested chart id
 * is positive and absent, they append a placeholder entry named after the id.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    public class ProductSizeChart
    {
        public long SizeChartId { get; set; }

        public bool Default { get; set; }

        public string ModelName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 文件
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public static string GetDataPath(OnlineShop currentShop, string categoryID)
        {
            // Creating the folder is a side effect of asking for the path, so callers can write
            // the file straight away; the file itself is not created.
            var dataPath = Path.Combine(currentShop.GetShopDBPath(false), "CategoryAttrInfo", categoryID);
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
            return Path.Combine(dataPath, "ProductSizeChart.json");
        }

        /// <summary>
        /// 通过商品类目和尺码表获取对应尺码表名
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="categoryID"></param>
        /// <param name="SizeChartId"></param>
        /// <returns></returns>
        public static string GetDataName(OnlineShop currentShop, long categoryID, long SizeChartId)
        {
            // Shops of any other type, a missing file, or a failed parse all end with an empty
            // string.
            if (currentShop.ShopType == ShopType.Ali)
            {
                var dataPath = Path.Combine(currentShop.GetShopDBPath(false), "CategoryAttrInfo", categoryID.ToString());
                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }
                var _datafile = Path.Combine(dataPath, "ProductSizeChart.json");
                if (File.Exists(_datafile))
                {
                    var json = File.ReadAllText(_datafile);
                    var datas = new List<ProductSizeChart>();
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(json))
                        {
                            datas.AddRange(JsonConvert.DeserializeObject<ProductSizeChart[]>(json));
                        }
                        if (datas != null && datas.IndexOf(item => item.SizeChartId == SizeChartId) == -1 && SizeChartId > 0)
                        {
                            // Example: id 123 missing from the file adds an entry whose ModelName
                            // is 自定义尺码表(123), which the lookup below then returns. An id of 0 or
                            // less gets no placeholder and returns empty if absent.
                            datas.Add(new ProductSizeChart { Name = $"自定义尺码表({SizeChartId.ToString()})", SizeChartId = SizeChartId, ModelName = $"自定义尺码表({SizeChartId.ToString()})" });
                        }
                        var found = datas.FirstOrDefault(m => m.SizeChartId == SizeChartId);
                        return found != null ? found.ModelName : string.Empty;
                    }
                    catch (Exception)
                    {
                        // A file that cannot be parsed is deleted, so later calls find no file and
                        // return an empty string until it is written again.
                        File.Delete(_datafile);
                    }
                }


            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike GetDataName, read and parse errors are not caught here, and the placeholder gets
        /// only Name and SizeChartId, leaving ModelName null.
        /// </summary>
        public static List<ProductSizeChart> GetDatas(string dataFile, long SizeChartId)
        {
            var json = File.ReadAllText(dataFile);
            var datas = new List<ProductSizeChart>();

            if (!string.IsNullOrWhiteSpace(json))
            {
                datas.AddRange(JsonConvert.DeserializeObject<ProductSizeChart[]>(json));
            }
            if (datas != null && datas.IndexOf(item => item.SizeChartId == SizeChartId) == -1 && SizeChartId > 0)
            {
                datas.Add(new ProductSizeChart { Name = $"自定义尺码表({SizeChartId.ToString()})", SizeChartId = SizeChartId });
            }
            return datas;
        }
    }
}
