/*
 * Connects one carrier to the host's logistics interfaces. Order creation goes to a dialog,
 * tracking queries are unsupported, and labels come from the carrier's print endpoint, keyed by a
 * user token. The token is read from LogisticsClientHelper under the Company value. When it is
 * blank or missing, LoginWindow collects it and saves it back to the same store. GetPrintLabels
 * passes the label URL to ProcessHelper.OpenUri, while GetPdfLabel downloads that page's bytes.
 * Both build the URL from the stored token and comma-joined package codes.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;

namespace JSON.GTA.Logistics.Alsator
{
    /// <summary>
    /// 深圳俄速达物流代理
    /// </summary>
    public class AlsatorLogistics : ILogistics2, IDisposable, ILogistics5
    {
        /// <summary>
        /// 物流公司
        /// </summary>
        public LogisticsCompany Company
        {
            // Every token read in this plugin uses this same enum value, so the store key and this
            // identity stay in step.
            get { return LogisticsCompany.SZicelogistics; }
        }

        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Goes ahead if at least one order has a receiver with a country set. Orders without
            // one are still passed along in datas, and an empty collection goes straight to the
            // message.
            if (datas.Where(d => d.Receiver != null && d.Receiver.Country != null).ToArray().Length != 0)
            {
                return CreateOrder.ShowDialog(datas, type);
            }
            MessageBoxHelper.ShowMessage(Properties.Resources.OnlyRussianOrdersSupport);
            return false;
        }

        /// <summary>
        /// 查询物流信息
        /// </summary>
        /// <param name="package"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Tracking is not offered, so callers must not route queries here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 打印物流标签
        /// </summary>
        /// <param name="packageList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Exactly one stored entry is required. A null result or any other count returns false
            // without prompting, unlike Helper.ValidationLogin.
            var user = LogisticsClientHelper.Read(LogisticsCompany.SZicelogistics);
            // 帐号存在
            if (user != null && user.Length == 1)
            {
                if (string.IsNullOrWhiteSpace(user[0]))
                {
                    var login = new LoginWindow();
                    if (login.ShowDialog() == true)
                    {
                        // Retries once the login window has saved a token. If the user cancels,
                        // control falls through to return false.
                        return GetPrintLabels(packageList, type);
                    }
                }
                else
                {
                    var builder = new StringBuilder();
                    builder.Append("http://api.goto56.com:8086/apic/client/order_online!print.action?userToken=");
                    builder.Append(user[0]);
                    builder.Append("&orderNo=");
                    // Package codes are comma-joined; for example, codes A1 and B2 give
                    // orderNo=A1,B2.
                    builder.Append(string.Join(",", LogisticsHelper.GetPackageCodeList(packageList)));
                    ProcessHelper.OpenUri(builder.ToString());
                    return true;
                }
            }
            return false;
        }

        #region IDisposable Members

        /// <summary>
        /// Holds no disposable state, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion

        #region 获取电子面单
        /// <summary>
        /// 获取电子面单
        /// </summary>
        /// <param name="package"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            string[] pack = new string[] { package.PackageId };
            // Prompts for a token when none is stored. A cancelled prompt ends in the
            // UnlicensedException at the bottom.
            if (Helper.ValidationLogin())
            {
                if (string.IsNullOrWhiteSpace(package.OrderId))
                {
                    throw new Exception("打印单号不能为空!");
                }

                var request = WebRequest.Create(GetPrintLable(pack));
                using (var response = request.GetResponse())
                {

                    using (var writer = new MemoryStream())
                    {
                        var buff = new byte[2048];
                        int n = 0;
                        using (var stream = response.GetResponseStream())
                        {
                            // Reads in 2048-byte chunks and exits only after a read returns no
                            // data and the collected length has reached the response's
                            // ContentLength.
                            while (true)
                            {
                                n = stream.Read(buff, 0, buff.Length);
                                if (n > 0)
                                    writer.Write(buff, 0, n);
                                else if (writer.Length >= response.ContentLength)
                                    break;
                            }
                            return writer.ToArray();
                        }
                    }
                }
            }
            throw new UnlicensedException();
        }
        /// <summary>
        /// Indexes user[0] without checks, so it relies on ValidationLogin having succeeded first.
        /// </summary>
        string GetPrintLable(string[] pack)
        {
            var user = LogisticsClientHelper.Read(LogisticsCompany.SZicelogistics);
            var builder = new StringBuilder();
            builder.Append("http://api.goto56.com:8086/apic/client/order_online!print.action?userToken=");
            builder.Append(user[0]);
            builder.Append("&orderNo=");
            builder.Append(string.Join(",", pack));
            return builder.ToString();
        }
        #endregion
    }
}
