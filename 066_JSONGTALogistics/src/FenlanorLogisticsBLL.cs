/*
 * Reuses the inherited client and changes only the service root and the account check.
 * VeyifyAccount sends the user name and password to the inherited login path. When the reply's ack
 * is "true", it copies the returned customer id into the account and saves the returned ids and
 * name through LogisticsClientHelper, keeping any fourth field that was already stored.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;


namespace JSON.GTA.Logistics
{
    public class FenlanorLogisticsBLL : HuaLeiLogisticsBLL
    {
        /// <summary>
        /// Root that inherited endpoint paths, such as AuthAccount, are appended to.
        /// </summary>
        public override string ServiceUri
        {
            get
            {
                return "http://www.fenlanor.com:8082/";
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account == null)
                throw new Exception("账号和密码为空");
            if (string.IsNullOrWhiteSpace(account.AccountPassword))
                throw new Exception("密码为空");

            NameValueCollection data = new NameValueCollection();
            data.Add("username", account.AccountName);
            data.Add("password", account.AccountPassword);
            var res = CreateUrl(ServiceUri + AuthAccount, data);
            // The ignore-case compare accepts "true", "True" or "TRUE"; any other ack skips the
            // save.
            if (string.Compare(res["ack"].ToString(), "true", true) == 0)
            {
                var tmp_data = LogisticsClientHelper.Read(LogisticsCompany.Fenlanor);
                // Read returns the stored fields; with four or more, index 3 is saved again,
                // otherwise an empty string is saved in its place.
                if (tmp_data != null && tmp_data.Length > 3)
                {
                    // Convert.ToInt64 throws FormatException when customer_id is not numeric.
                    account.AccountId = Convert.ToInt64(res["customer_id"].ToString());
                    LogisticsClientHelper.Save(LogisticsCompany.Fenlanor, res["customer_userid"].ToString(), res["customer_id"].ToString(), account.AccountName, tmp_data[3]);

                }
                else
                {
                    account.AccountId = Convert.ToInt64(res["customer_id"].ToString());
                    LogisticsClientHelper.Save(LogisticsCompany.Fenlanor, res["customer_userid"].ToString(), res["customer_id"].ToString(), account.AccountName, "");

                }

            }
            return true;
        }

      
    }
}
