/*
 * Exposes the carrier to the host as an ILogistics2 plug-in with three entry points: order
 * creation, tracking-number lookup and label printing. Order creation hands off to the CreateOrder
 * dialog. Lookup uses Helper to make sure stored credentials exist and to build a SOAP client.
 * Label printing collects the packages' PostAccountId values and passes them to the PrintLabels
 * window. Dispose holds no resources.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.CalraNo.Properties;
using JSON.GTA.Logistics.CalraNo.Service;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// PFC物流(皇家物流)
    /// </summary>
    public class CalraNoLogistics : ILogistics2, IDisposable
    {
        #region ILogistics2 成员
        /// <summary>
        /// 返回物流公司
        /// </summary>
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.CalraNo; }
        }

        #region 创建物流订单(CreateOrders)
        /// <summary>
        /// 创建物流订单
        /// </summary>
        /// <param name="datas">预创建物流订单数据</param>
        /// <param name="type">数据类型</param>
        /// <returns></returns>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Counts only orders with both a receiver and a country. When none qualify, the method
            // returns false without showing any dialog.
            var data = datas.Where(d => d.Receiver != null && d.Receiver.Country != null).ToArray();

            if (data.Length > 0)
            {
                return CreateOrder.ShowDialog(datas, type);
            }
            return false;
        }
        #endregion

        #region 物流运单查询QueryLogisticsInfo
        /// <summary>
        /// 查询物流运单
        /// </summary>
        /// <param name="package">要查询的包件</param>
        /// <param name="type">数据类型</param>
        /// <returns></returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            //如果已经登录
            if (Helper.ValidationLogin())
            {
                // Credentials are read again after ValidationLogin because the login window may
                // just have saved them. Index 0 is the customer code and index 1 the token, in the
                // order LoginWindow stores them.
                var arr = new CusIdAndToken().CusIdToken;

                if (arr != null && arr.Length == 2 && !string.IsNullOrWhiteSpace(arr[0]) && !string.IsNullOrWhiteSpace(arr[1]))
                {
                    var orderNO = package.PostAccountId.Trim();
                    if (!string.IsNullOrWhiteSpace(orderNO))
                    {
                        //创建客户端
                        using (var client = Helper.Create())
                        {
                            //解析返回结果
                            var jsonResult = JArray.Parse(client.getPackage(orderNO, arr[0], arr[1]));
                            // The service returns a JSON array, and the first entry with a
                            // non-blank TrackingNo wins. For example, if the first entry's
                            // TrackingNo is blank and the second is X1, the result carries X1.
                            foreach (JObject trackNo in jsonResult)
                            {
                                string code = trackNo["TrackingNo"].Value<string>();
                                if (!string.IsNullOrWhiteSpace(code))
                                {
                                    // The tracking code becomes the first field, and the original
                                    // PostAccountId is carried along so the caller can match the
                                    // result to its package.
                                    return new LogisticsResult2(code, "", null, null, package.PostAccountId, null, null, null);
                                }
                            }
                        }
                    }
                }
            }
            // Reached when login is refused, credentials are incomplete, the order number is
            // blank, or no entry has a tracking code. All of these are reported as a missing order
            // number.
            throw new Exception("单号不存在");
        }
        #endregion

        /// <summary>
        /// 获取打印面单
        /// </summary>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> temp = new List<string>();
            foreach (var package in packageList)
            {
                temp.Add(package.PostAccountId);
            }
            // Only a dialog result of true counts as success; null or false yields false.
            return new PrintLabels(temp.ToArray(), this).ShowDialog() == true;
        }
        #endregion

        #region IDisposable 成员
        /// <summary>
        /// 销毁对象
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
