/*
 * Reads local logistics number records through LogisticsBLL, groups them by account, and uploads
 * each account and its unused numbers to the remote LogisticsClient service, then calls Backup on
 * the local store. Grouping builds one DataInfo per distinct combination of account key, name,
 * address and return post office, sorting its numbers into three lists by type. UploadNumbers
 * sends each list in batches of 100 while updating Message with progress. Nothing happens unless
 * Exists returns true, and Backup then runs after the upload loop whatever happened to individual
 * accounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Service;
using JSON.GTA.Service.Contract;

namespace JSON.GTA.DatabaseMaintain
{
    class Logistics : Maintain
    {
        public void CheckAndImprot()
        {
            Title = "检查并上传本地物流单号";
            var bll = new BLL.LogisticsBLL();
            if (bll.Exists())
            {
                var list = bll.QueryNumberList();
                var accounts = new List<DataInfo>();

                // A null or empty list leaves accounts empty, so the client is still opened and
                // Backup still runs.
                if (list != null && list.Count > 0)
                {
                    foreach (var l in list)
                    {
                        // Linear search over the accounts built so far; all four fields must
                        // match, so the same key with a different address yields a separate entry.
                        var account = accounts.FirstOrDefault((d) =>
                            d.CompareTo(l.AccountId, l.AccountName, l.AccountAddress, l.RetrunPostOffice));
                        if (account == null)
                        {
                            account = new DataInfo(l.AccountId, l.AccountName, l.AccountAddress, l.RetrunPostOffice);
                            accounts.Add(account);
                        }
                        // Used numbers still create their account entry above, so an account is
                        // uploaded even when none of its numbers are unused.
                        if (!l.IsUsed)
                            account.AddNumber(l.Number, l.NumberType);
                    }
                }
                using (var client = new LogisticsClient())
                {
                    foreach (var account in accounts)
                    {
                        // An exception for one account skips its remaining number lists and moves
                        // on to the next account; batches already sent are not undone.
                        try
                        {
                            Message = string.Format("正在上传“{0}”邮局帐号", account.AccountKey);
                            // The id returned here is what the numbers are attached to in the
                            // following uploads.
                            int accountId = client.UpdateAccount(new LogisticsAccount()
                            {
                                AccountKey = string.IsNullOrEmpty(account.AccountKey) ? "00000000000000" : account.AccountKey,
                                AccountName = account.AccountName,
                                AccountAddress = account.AccountAddress,
                                ReturnPostOffice = account.ReturnPostOffice,
                            });

                            UploadNumbers(client, accountId, account.AccountKey, LogisticsNumberType.General,
                                account.GeneralNumberList);
                            UploadNumbers(client, accountId, account.AccountKey, LogisticsNumberType.Enhanced,
                                account.EnhancedNumberList);
                            UploadNumbers(client, accountId, account.AccountKey, LogisticsNumberType.Usually,
                                account.UsuallyNumberList);

                        }
                        catch
                        {
                        }
                    }

                }
                bll.Backup();
            }

        }

        private void UploadNumbers(LogisticsClient client, int accountId, string accountKey, LogisticsNumberType numberType, List<string> numberList)
        {
            int su = 100;
            // Ceiling division: 250 numbers give (250 + 99) / 100 = 3 batches of 100, 100 and 50;
            // an empty list gives 0 batches and no call.
            int times = (numberList.Count + su - 1) / su;
            for (int loop = 0; loop < times; loop++)
            {

                // Progress is computed before each batch is sent, so three batches show 0.00,
                // 33.33 and 66.67 and never 100.
                Message = string.Format("正在上传“{0}”邮局帐号中{1}的物流单号……{2:0.00}%", accountKey,
                    DisplayHelper.GetDisplayName(numberType), loop * 100.0 / times);
                client.UploadNumbers(accountId, numberType,
                    numberList.Skip(loop * su).Take(su).ToArray());
            }
        }

        /// <summary>
        /// Accumulates the unused numbers of one distinct account, split by number type.
        /// </summary>
        private class DataInfo
        {
            public string AccountKey { get; private set; }
            public string AccountName { get; private set; }
            public string AccountAddress { get; private set; }
            public string ReturnPostOffice { get; private set; }
            public List<string> GeneralNumberList { get; private set; }
            public List<string> EnhancedNumberList { get; private set; }
            public List<string> UsuallyNumberList { get; private set; }
            public DataInfo(string accountKey, string accountName, string accountAddress, string returnPostOffice)
            {
                AccountKey = accountKey;
                AccountName = accountName;
                AccountAddress = accountAddress;
                ReturnPostOffice = returnPostOffice;
                GeneralNumberList = new List<string>();
                EnhancedNumberList = new List<string>();
                UsuallyNumberList = new List<string>();
            }

            public bool CompareTo(string accountKey, string accountName, string accountAddress, string returnPostOffice)
            {
                // Uses the default string.Compare, which is case-sensitive and culture-sensitive;
                // two null values compare equal.
                return string.Compare(AccountKey, accountKey) == 0 &&
                         string.Compare(AccountName, accountName) == 0 &&
                         string.Compare(AccountAddress, accountAddress) == 0 &&
                         string.Compare(ReturnPostOffice, returnPostOffice) == 0;
            }

            public void AddNumber(string number, byte numberType)
            {
                // Type 2 goes to the enhanced list and 3 to the usually list; any other value
                // falls into the general list.
                switch (numberType)
                {
                    case 2:
                        EnhancedNumberList.Add(number);
                        break;
                    case 3:
                        UsuallyNumberList.Add(number);
                        break;
                    default:
                        GeneralNumberList.Add(number);
                        break;
                }
            }
        }
    }
}
