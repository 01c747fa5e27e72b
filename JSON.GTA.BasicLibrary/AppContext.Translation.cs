/*
 * Fetches the translation service balance for the logged-in account and keeps the raw reply and
 * the balance in yuan in two static properties. ReadData makes a synchronous HTTP GET and catches
 * every exception, resetting both properties on failure.
 */
using System;
using System.Net;
using System.Text;
using GTA.AliTranslate.Models;
using JSON.GTA.BasicLibrary;
using Newtonsoft.Json;

namespace JSON.GTA
{
    public static partial class AppContext
    {
        /// <summary>
        /// 翻译服务的可用余额（元），ReadData 读取
        /// </summary>
        public static double CharactersRemaining { get; private set; }

        /// <summary>
        /// 翻译服务最近一次返回的余额
        /// </summary>
        public static UserDepositModel staticDepositModelShow { get; private set; }

        /// <summary>
        /// 从翻译服务（HwApiHelper.loginApi）读取当前账号的余额：Deposit 为万分之一元。没有服务地址或读取失败时余额为 0。
        /// </summary>
        public static void ReadData()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(HwApiHelper.loginApi))
                {
                    // Thrown only to reach the catch block, so a missing service address resets
                    // the balance like any other failure.
                    throw new InvalidOperationException("no translation service");
                }
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // The URL is the service address with trailing slashes removed, then
                    // /api/Recharge/SelectDeposit with AccountId as UserId. Deposit is divided by
                    // 10000 and rounded to 4 places: 123456 gives 12.3456. A null model fails at
                    // model.Deposit and lands in the catch.
                    var model = JsonConvert.DeserializeObject<UserDepositModel>(client.DownloadString(HwApiHelper.loginApi.TrimEnd('/') + "/api/Recharge/SelectDeposit?UserId=" + AccountId));
                    staticDepositModelShow = model;
                    CharactersRemaining = Math.Round(model.Deposit / 10000d, 4);
                }
            }
            catch (Exception)
            {
                staticDepositModelShow = null;
                CharactersRemaining = 0;
            }
        }
    }
}
