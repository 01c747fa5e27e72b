/*
 * Loads the country list from the first sheet of the workbook 标准模板.xls stored beside the running
 * assembly. Each row gives a country code, an English name and a Chinese name from its first three
 * columns.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.IO;
using System.Reflection;
namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// 国家
    /// </summary>
    public class Country
    {
        /// <summary>
        /// 国家代码
        /// </summary>
        public string CountryCode { get; set; }

        
        /// <summary>
        /// 国家英文名
        /// </summary>
        public string EName { get; set; }

        
        /// <summary>
        /// 国家中文名
        /// </summary>
        public string CName { get; set; }

       
        /// <summary>
        /// 获取安装文件夹下标准模板的路径
        /// </summary>
        /// <returns></returns>
        public static string GetdataExcel()
        {
            // Location is the full path of the assembly file, so the template is looked up in the
            // install folder and not in the current working directory.
            string shFilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return System.IO.Path.Combine(shFilePath, "标准模板.xls");
        }
        
        /// <summary>
        /// 获取国家基础数据
        /// </summary>
        /// <param name="datas">代理客户ID和授权码</param>
        /// <returns>国家集合</returns>
        public static List<Country> GetCountrysByJson(string[] datas)
        {
            List<Country> countrylist = new List<Country>();

            // Without the template file the method returns an empty list, not null.
            if (File.Exists(GetdataExcel()))
            {
                using (Stream stream = new FileStream(GetdataExcel(), FileMode.Open))
                {
                    ISheet hws = new HSSFWorkbook(stream).GetSheetAt(0);
                    // Row 0 is a header and is skipped. LastRowNum is zero-based and inclusive, so
                    // a sheet whose last row index is 3 yields rows 1, 2 and 3.
                    for (int i = 1; i <= hws.LastRowNum; i++)
                    {
                        IRow row = hws.GetRow(i);
                        Country country = new Country
                        {
                            CountryCode = row.GetCell(0).StringCellValue,
                            EName = row.GetCell(1).StringCellValue,
                            CName = row.GetCell(2).StringCellValue
                        };
                        countrylist.Add(country);
                    }
                }
            }

            return countrylist;
        }
    }
}
