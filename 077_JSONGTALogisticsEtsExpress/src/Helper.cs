using System;
using System.Linq;
using JSON.GTA.Logistics.EtsExpress.Service;
using System.ServiceModel;

namespace JSON.GTA.Logistics.EtsExpress
{
    public static class Helper
    {
        public static readonly string GetChannelsUrl = "http://api.ets-express.com/OrderOnline/products.xml";
        public static readonly string MultPrintUrl = "http://label.ets.ralvivan.cc/orderprint/multiple";
        public static readonly string PeihuoPrintUrl = "http://label.ets.ralvivan.cc/orderprint/peihuo";
        /// <summary>
        /// 验证privateKey是否存储
        /// </summary>
        public static bool ValidationLogin()
        {
            var acc = GetAccountPw();
            if (acc != null && acc.Length == 1 && !string.IsNullOrWhiteSpace(acc[0]))
                return true;
            return LoginWindow.ShowWindow();
        }
        /// <summary>
        /// 获取账户数据
        /// 0 privateKey
        /// </summary>
        public static string[] GetAccountPw()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.EtsLogistics);
        }
        public static OrderOnlineServiceClient CreateServiceClient()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            EndpointAddress endpointAddress = new EndpointAddress("http://api.ets-express.com/OrderOnline/ws/OrderOnlineServiceExt.dll");

            return new OrderOnlineServiceClient(binding, endpointAddress);
        }
        /// <summary>
        /// 获取错误信息字符串
        /// </summary>
        public static string GetErrorMessage(error[] errors)
        {
            if (errors != null)
                return string.Join(Environment.NewLine, errors
                    .Select(e => string.Format("{0}({1})", e.cnMessage, e.cnAction))
                    .Distinct());
            return Lang.UnknownExceptionMessage;
        }
    }
}
