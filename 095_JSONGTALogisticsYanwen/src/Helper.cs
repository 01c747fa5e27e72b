/*
 * Static helpers for a logistics client module: they locate configuration files, read the country
 * list and country mapping, store a waybill number text and label settings, and manage saved
 * accounts. Accounts are stored as flat lines, three per account (name, password, open flag).
 * GetAccounts parses these lines into YWType objects, and WriteAccounts rebuilds the lines from
 * that parsed list, so both must agree on the layout. GetUrL builds a signed request address from
 * an account, a method name and a payload, using Md5, GetTimestamp and GetServiceUri. The static
 * constructor loads Countries once, so the country file must be readable when the class is first
 * used.
 */
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JSON.GTA.Logistics.Yanwen
{
    static class Helper
    {
        public static readonly string ConfigPath ;
        private static readonly DateTime _startDate;
        /// <summary>
        /// ConfigPath is assigned first because GetConfigDatas, called for Countries on the next
        /// line, builds its file path from it. If that file is missing or unreadable, the exception
        /// escapes the static constructor, and every later use of Helper fails with a
        /// TypeInitializationException.
        /// </summary>
        static Helper()
        {
            ConfigPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Yanwen");
            Countries = new ReadOnlyCollection<string>(GetConfigDatas("国家列表").ToList());
            // Unix epoch reference that GetTimestamp subtracts from the current UTC time.
            _startDate = new DateTime(1970, 1, 1, 0, 0, 0);
        }

        /// <summary>
        /// 验证是否已登陆，未登录弹出登录窗口
        /// </summary>
        /// <param name="viewModels"></param>
        /// <returns></returns>
        public static bool ValidationLogin(ViewModel viewModels)
        {
            var logisticsCustomer = LogisticsClientHelper.Read(LogisticsCompany.YANWEN);
            // A stored record counts as logged in once it holds at least three lines, one full
            // name/password/flag group; otherwise the login dialog decides the result.
            if (logisticsCustomer != null && logisticsCustomer.Length >= 3) return true;
            return LoginWindow.Login(viewModels);
        }

        public static string GetServiceUri()
        {
            // Sandbox mode selects the test host and otherwise the production host; GetUrL puts
            // this value in front of every request address.
            if (LogisticsHelper.IsSandBox())
            {
                return "https://ejf-fat.yw56.com.cn";
            }
            else
            {
                return "https://open.yw56.com.cn";
            }
        }

        /// <summary>
        /// 获取配置数据
        /// </summary>
        /// <returns></returns>
        public static string[] GetConfigDatas(string type)
        {
            // Reads the UTF-8 file named type plus .txt under ConfigPath, one array element per
            // line; a missing file throws rather than returning an empty array.
            return System.IO.File.ReadAllLines(System.IO.Path.Combine(Helper.ConfigPath, type + ".txt"), Encoding.UTF8);
        }

        public static Dictionary<string, string> GetDictionary()
        {
            // Any failure, such as a missing or malformed CountryMapping.json, yields null instead
            // of an exception, so callers must check for null.
            try
            {
                return SerializeHelper.Deserialize<Dictionary<string, string>>(System.IO.Path.Combine(Helper.ConfigPath, "CountryMapping.json"), SerializeType.Json);
            }
            catch
            {
                return null;
            }
        }

        public static void SaveDictionary(Dictionary<string, string> countryMapping)
        {
            SerializeHelper.Serialize(countryMapping, System.IO.Path.Combine(Helper.ConfigPath, "CountryMapping.json"),SerializeType.Json);
        }

        /// <summary>
        /// 获取中国国家信息
        /// </summary>
        public static ReadOnlyCollection<string> Countries
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps a country record to the Chinese name used by the country list. A null source, or a
        /// name that no entry matches, gives an empty string.
        /// </summary>
        public static string GetCountry(Country2 source)
        {
            if (source != null)
            {
                // These five codes are resolved before the name lookup, so their fixed names are
                // returned whatever NameCN holds.
                if (source.Code == "ID")
                {
                    return "印度尼西亚";
                }
                if (source.Code == "RE")
                {
                    return "留尼汪岛";
                }
                if (source.Code == "BA")
                {
                    return "波黑";
                }
                if (source.Code == "NC")
                {
                    return "新喀里多尼亚";
                }
                if (source.Code == "GP")
                {
                    return "瓜德罗普";
                }

                // The predicate tests each Countries entry for NameCN as a substring; the three
                // names in the array then get 中国 in front, e.g. NameCN 香港 becomes 中国香港.
                if (Countries.Contains(t => t.Contains(source.NameCN)))
                {
                    if (new[] { "香港", "澳门", "台湾" }.Contains(source.NameCN))
                    {
                        return "中国" + source.NameCN;
                    }
                    return source.NameCN;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        #region 运单号数据
        public static string GetNumberWay()
        {
            // A missing NumberWays.txt reads as an empty string; SetNumberWay writes the same
            // file.
            var localNumberWayPath = System.IO.Path.Combine(ConfigPath, "NumberWays.txt");
            if (System.IO.File.Exists(localNumberWayPath))
            {
                return System.IO.File.ReadAllText(localNumberWayPath);
            }
            else
                return string.Empty;
        }

        public static void SetNumberWay(string numberWay)
        {
            // Write failures such as a missing folder, a locked file or no permission are
            // swallowed, so the caller cannot tell whether the value was saved.
            try
            {
                System.IO.File.WriteAllText(System.IO.Path.Combine(ConfigPath, "NumberWays.txt"), numberWay);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// 验证是否已登陆，未登录弹出登录窗口
        /// </summary>
        /// <returns></returns>
        public static bool VerifyLogin(ViewModel _viewModel)
        {
            // Unlike ValidationLogin, this checks the accounts already loaded into the view model
            // rather than the stored record; a null view model also leads to the dialog.
            if (_viewModel != null && _viewModel.Accounts != null && _viewModel.Accounts.Count > 0)
            {
                return true;
            }
            else
            {
                return LoginWindow.Login(_viewModel);
            }
        }

        /// <summary>
        /// 保存打印面单信息
        /// </summary>
        /// <param name="data"></param>
        public static void SavePrintLabelConfig(PrintLabelConfig data)
        {
            try
            {
                // Writes the three lines from PrintLabelConfig.ToArray; any IO error is ignored.
                System.IO.File.WriteAllLines(System.IO.Path.Combine(ConfigPath, "PrintLabelConfig.txt"), data.ToArray());
            }
            catch { }
        }

        
        /// <summary>
        /// 获取账号
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<YWType> GetAccounts()
        {
            var ywaccountLines = LogisticsClientHelper.Read(LogisticsCompany.YANWEN);
            List<YWType> ywCustomer = new List<YWType>();
            // Fewer than two lines give no account. Two or three lines give one account from the
            // first two lines, always marked open, and any third line is ignored. Longer records
            // are read in groups of name, password and flag, and a trailing partial group is
            // dropped, e.g. 7 lines give two accounts. bool.Parse throws on a flag that is not
            // True or False text.
            if (ywaccountLines != null && ywaccountLines.Length >= 2)
            {
                if (ywaccountLines.Length == 2 || ywaccountLines.Length == 3)
                {
                    ywCustomer.Add(new YWType(ywaccountLines[0], ywaccountLines[1], true));
                }
                else
                {
                    for (int i = 0; i < ywaccountLines.Length / 3; i++)
                    {
                        ywCustomer.Add(new YWType(ywaccountLines[i * 3], ywaccountLines[i * 3 + 1], bool.Parse(ywaccountLines[i * 3 + 2])));
                    }
                }
               
            }
            // Drops entries with the same name and password as an earlier one, keeping the first
            // occurrence and its open flag; the same name with a different password stays as a
            // separate entry.
            var n_ywCustomer = new List<YWType>();
            foreach (var item in ywCustomer)
            {
                if (n_ywCustomer == null || n_ywCustomer.Count == 0)
                {
                    n_ywCustomer.Add(item);
                }
                else if (n_ywCustomer.FirstOrDefault(t => t.AccountName == item.AccountName && t.AccountPwd == item.AccountPwd) == null)
                {
                    n_ywCustomer.Add(item);
                }
            }
            return new ObservableCollection<YWType>(n_ywCustomer);
        }

        /// <summary>
        /// 添加账户信息
        /// </summary>
        /// <param name="company"></param>
        /// <param name="datas"></param>
        public static void WriteAccounts(LogisticsCompany company, bool isAdd, params string[] datas)
        {
            // When the file exists, the record is rebuilt from GetAccounts, so duplicates
            // disappear and every flag is rewritten. Example: with A and B stored, a call with
            // isAdd false and datas B, p2, true writes A, pwdA, false, B, p2, true. When the file
            // is absent, datas is written as given.
            string configPath = GetConfigPath(company);
            if (System.IO.File.Exists(configPath))
            {
                //存在账户,更新账户信息,其他账户全部不打开

                //读取信息
                List<string> customer = new List<string>();
                var allaccounts = GetAccounts();
                foreach (var item in allaccounts)
                {
                    // Matching is by name only, so this replaces the stored password and makes
                    // this account the only open one.
                    if (datas != null && item.AccountName == datas[0])
                    {
                        customer.Add(datas[0]);
                        customer.Add(datas[1]);
                        customer.Add("true");//true为打开
                    }
                    else
                    {
                        customer.Add(item.AccountName);
                        customer.Add(item.AccountPwd);
                        customer.Add("false");//false为不打开
                    }
                }
                // Appended after the rewritten list without looking for the name. If the name
                // already exists it appears twice, and GetAccounts later drops the second copy
                // when the passwords match.
                if (isAdd)
                {
                    customer.Add(datas[0]);
                    customer.Add(datas[1]);
                    customer.Add(datas[2]);
                }

                //写入
                System.IO.File.WriteAllLines(configPath, customer);
            }
            else
            {
                System.IO.File.WriteAllLines(configPath, datas);
            }
        }


        public static bool DeleteFile()
        {
            try
            {
                // File.Delete does not throw for an absent file, so false means an IO or access
                // error.
                System.IO.File.Delete(GetConfigPath(LogisticsCompany.YANWEN));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取配置文件绝对路径
        /// </summary>
        /// <param name="company"></param>
        /// <returns></returns>
        public static string GetConfigPath(LogisticsCompany company)
        {
            // The folder under the application's execution path is created on demand, so callers
            // can write to the returned path directly; the file name is the enum member name plus
            // .config.
            string configPath = System.IO.Path.Combine(JSON.GTA.AppUtility.ExecPath, "Logistics", "Config");
            if (!System.IO.Directory.Exists(configPath))
            {
                System.IO.Directory.CreateDirectory(configPath);
            }
            return System.IO.Path.Combine(configPath, company.ToString() + ".config");
        }

        public static string Md5(string strText)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bt = md5.ComputeHash(Encoding.UTF8.GetBytes(strText));
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < bt.Length; i++)
            {
                // x2 writes each byte as two lowercase hex digits, giving a 32-character digest.
                strBuilder.Append(bt[i].ToString("x2"));
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        private static long GetTimestamp()
        {
            // Milliseconds since the Unix epoch, truncated to a whole number.
            TimeSpan ts = DateTime.UtcNow - _startDate;
            return (long)ts.TotalMilliseconds;
        }

        /// <summary>
        /// 获取Url
        /// </summary>
        /// <param name="account"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetUrL(YWType account, string method, string data)
        {
            // One timestamp goes into both the sign and the query. The sign is the MD5 of these
            // parts joined in order: password, user name, payload, the literal json, method,
            // timestamp, V1.0, and the password again. The payload itself is not placed in the
            // URL.
            var timestamp = GetTimestamp();
            var sign = Md5(account.AccountPwd + account.AccountName + data + "json" +
                method + timestamp + "V1.0" + account.AccountPwd);
            return string.Format("{0}/api/order?user_id={1}&method={2}&format=json&timestamp={3}&sign={4}&version=V1.0", GetServiceUri(), account.AccountName, method, timestamp, sign).ToString();


        }
    }
}
