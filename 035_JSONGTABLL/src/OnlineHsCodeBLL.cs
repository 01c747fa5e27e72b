/*
 * Supplies the keyword-to-HS-code list, built once on first access. It comes from a local JSON
 * file that is reused for up to seven days and otherwise downloaded again and saved.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using JSON.GTA.Utilities;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.BLL
{
    public static class OnlineHsCodeBLL
    {
        private static List<HsCodeCommonModel> _onlineHsCodeData;

        public static List<HsCodeCommonModel> OnlineHsCodeData
        {
            get
            {
                if (_onlineHsCodeData == null)
                    _onlineHsCodeData = DatasConvert();
                return _onlineHsCodeData;
            }
        }

        /// <summary>
        /// 海关编码数据文件分析
        /// </summary>
        /// <returns></returns>
        private static List<HsCodeCommonModel> DatasConvert()
        {
            string dataFilePath = AppUtility.DataPath + "\\HSCodes.json";
            string fileData = null;

            FileInfo finofatherJsonFile = new FileInfo(dataFilePath);

            if (finofatherJsonFile.Exists)
            {
                TimeSpan ts = DateTime.Now - finofatherJsonFile.LastWriteTime;
                // ts.Days counts whole days, so a file 6 days 23 hours old is still used and one 7
                // days old is fetched again.
                if (ts.Days < 7)
                {
                    try
                    {
                        fileData = File.ReadAllText(dataFilePath);
                    }
                    catch
                    {
                        // An unreadable file is deleted; the recursive call then finds no file and
                        // downloads a fresh copy.
                        File.Delete(dataFilePath);
                        return DatasConvert();
                    }
                }
            }
            if (fileData == null)
            {
                using (WebClient wc = new WebClient())
                {
                    // Download and write errors are not caught. They reach the first reader of
                    // OnlineHsCodeData, and the field stays null so the next access tries again.
                    fileData = wc.DownloadString(JSON.GTA.Utilities.WebUtility.GetOpenUri() + "data/HSCodes.json");
                    File.WriteAllText(dataFilePath, fileData);
                }
            }

            //处理数据
            var hsCodes = new List<HsCodeCommonModel>();

            var jarray = JArray.Parse(fileData);
            foreach (JObject jo in jarray)
            {
                // Each array element must carry Keyword and HsCode, and both are lower-cased
                // before being stored, so the list holds only lower-case values.
                hsCodes.Add(new HsCodeCommonModel(jo.Value<string>("Keyword").ToLower(), jo.Value<string>("HsCode").ToLower()));
            }

            return hsCodes;
        }
    }
}
