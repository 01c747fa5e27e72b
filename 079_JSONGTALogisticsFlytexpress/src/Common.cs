/*
 * Holds the Flytexpress account settings and lookup data that the other classes share through the
 * single instance Current, which the static constructor builds once. The two endpoint URIs come
 * from appSettings, with a fixed address used when a key is absent. The private constructor loads
 * the country list from an XML file beside the executable, lists the FlyRegType values, and reads
 * the saved account id, password and label token through LogisticsClientHelper. SetAccount
 * replaces those three values and writes them back through the same helper, and CheckAccount tells
 * callers whether an id and password are present.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web.Security;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.Flytexpress.Entity;

namespace JSON.GTA.Logistics.Flytexpress
{
    class Common
    {
        public static Common Current { get; private set; }

        /// <summary>
        /// 飞特订单接口地址：appSettings FlytexpressServiceUri，否则为飞特的地址
        /// </summary>
        public static readonly Uri ServiceUri = new Uri(System.Configuration.ConfigurationManager.AppSettings["FlytexpressServiceUri"] ?? "https://exorderwebapi.flytcloud.com/");

        /// <summary>
        /// 飞特标签接口地址：appSettings FlytexpressLabelUri，否则为飞特的地址
        /// </summary>
        public static readonly Uri LabelUri = new Uri(System.Configuration.ConfigurationManager.AppSettings["FlytexpressLabelUri"] ?? "http://exapi.flytcloud.com/");
        /// <summary>
        /// Static field initializers run before this body, so ServiceUri and LabelUri already exist
        /// when the instance is built.
        /// </summary>
        static Common()
        {
            Current = new Common();
        }

        #region 飞特在线物流方式对应中文
        /// <summary>
        /// Maps Flytexpress shipping-method codes to their Chinese display names.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> SmtWayDic = new System.Collections.Generic.Dictionary<string, string>() 
        { 
            {"RMPR", "英国专线一类挂号"}, {"FTNAP", "飞特新澳宝"}, {"FGEX", "飞特全球速递专线"}, {"FTAER", "飞特航空经济小包挂号"}, {"DEAM-R", "香港德国专线挂号"}, {"EU-PACKET-R", "欧邮宝挂号"}
        };
        #endregion


        private Common()
        {
            // Data files are looked up under AppUtility.ExecPath, in the Logistics/Flytexpress
            // subfolder.
            string dirPath = Path.Combine(AppUtility.ExecPath, "Logistics", "Flytexpress");
            CountryList = Country2Collection.Create(Path.Combine(dirPath, "CountryList.xml"));
            // Enum.GetValues returns the values sorted by their underlying number, so the list
            // follows that order rather than declaration order.
            RegTypeList = new ReadOnlyCollection<FlyRegType>(Enum.GetValues(typeof(FlyRegType)).Cast<FlyRegType>().ToArray());
            // Any exception while reading the saved credentials is swallowed, so AccountId,
            // AccountPassword and LableToken stay null until SetAccount is called.
            try
            {
                string[] data = LogisticsClientHelper.Read(LogisticsCompany.FLYT);
                if (data.Length >= 2)
                {
                    this.AccountId = data[0];
                    this.AccountPassword = data[1];
                    this.LableToken = data[2];
                }
            }
            catch
            {
            }
        }


        public string AccountId { get; private set; }


        public string AccountPassword { get; private set; }


        public string LableToken { get; private set; }


        public void SetAccount(string accountId, string password, string token)
        {
            if (string.IsNullOrWhiteSpace(accountId))
            {
                throw new System.ArgumentNullException("accountId");
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                throw new System.ArgumentNullException("password");
            }
            AccountId = accountId;
            // A password whose length is not 32 is replaced by its MD5 hash, a 32-character hex
            // string, before it is saved.
            if (password.Length != 32)
            {
                this.AccountPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
            }
            this.LableToken = token;
            // Saves the values in the order id, password, token, which is the order the
            // constructor reads them back by index.
            LogisticsClientHelper.Save(LogisticsCompany.FLYT, new string[] { AccountId, AccountPassword, LableToken });
        }

        /// <summary>
        /// 检查账号密码是否缺失
        /// </summary>
        /// <returns>true：齐全；false：缺失</returns>
        public bool CheckAccount()
        {
            // The label token is not checked here, so this can return true while label requests
            // still lack a token.
            return !string.IsNullOrWhiteSpace(this.AccountId) && !string.IsNullOrWhiteSpace(this.AccountPassword);
        }


        public Country2Collection CountryList { get; private set; }


        public ReadOnlyCollection<FlyRegType> RegTypeList { get; private set; }
    }
}
