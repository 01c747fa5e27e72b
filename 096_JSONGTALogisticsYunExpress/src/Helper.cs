/*
 * Supplies shared pieces for the carrier integration: lines from local config text files, an API
 * base address picked by the sandbox flag, and a login check. ValidationLogin reads the saved pair
 * through a new CusIdAndToken, so each call sees the current stored values. It falls back to the
 * modal login window when the pair is incomplete. Both base addresses end in a slash because
 * callers append relative paths such as api/Label/Print.
 */
using System;
using System.IO;
using System.Text;

namespace JSON.GTA.Logistics.YunExpress
{
    public static class Helper
    {
        /// <summary>
        /// Built from the process working directory when the class initialises, not from the
        /// executable's folder.
        /// </summary>
        public static readonly string ConfigPath = Path.Combine(Environment.CurrentDirectory, @"Config\yunExpress-config");



        /// <summary>
        /// 获取配置数据（是从云途服务商获取的一些信息）
        /// </summary>
        /// <param name="type">类型（行邮类型，目的地区域，支持的申报类型等保存文件名）</param>
        /// <returns></returns>
        public static string[] GetConfigDatas(string type)
        {
            // Each line of the UTF-8 file <type>.txt becomes one entry; a missing file or folder
            // throws.
            return File.ReadAllLines(Path.Combine(ConfigPath, type + ".txt"), Encoding.UTF8);
        }

        /// <summary>
        /// 获取接口根地址（区分沙盒环境）
        /// </summary>
        /// <returns></returns>
        public static string GetSubUri()
        {
            if (LogisticsHelper.IsSandBox())
            {
                return "http://omsapi.uat.yunexpress.com/";//沙箱环境，（参考云途）
            }
            return "http://oms.api.yunexpress.com/";
        }

        /// <summary>
        /// 是否已经登录
        /// </summary>
        public static bool ValidationLogin()
        {
            CusIdAndToken cusidtoken = new CusIdAndToken();
            string[] datas = cusidtoken.CusIdToken;
            if (datas != null && datas.Length == 2
                && !string.IsNullOrWhiteSpace(datas[0])
                && !string.IsNullOrWhiteSpace(datas[1]))
            {
                return true;
            }

            var result = LoginWindow.ShowWindow();
            return result;
        }


        //云途s API接口
        public static readonly string BatchAddUrl = "http://oms.api.yunexpress.com/api/WayBill/CreateOrder";
        public static readonly string GetGoodsTypeUrl = "http://oms.api.yunexpress.com/api/Common/GetGoodsType";
        public static readonly string GetCountryUrl = "http://oms.api.yunexpress.com/api/Common/GetCountry";
        public static readonly string GetChannelsUrl = "http://oms.api.yunexpress.com/api/Common/GetShippingMethods";
        public static readonly string GetTrackingNoUrl = "http://oms.api.yunexpress.com/api/Waybill/GetTrackingNumber";
        public static readonly string GetPrintUrl = "http://oms.api.yunexpress.com/api/Label/Print";
    }

}
