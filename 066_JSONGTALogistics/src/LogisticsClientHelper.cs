/*
 * Gathers static client-side helpers for logistics: per-company config files and an isCombine.txt
 * file under the executable's Logistics\Config folder, pass-through calls to SettingBLL for
 * settings and logistics accounts, PDF merging with iTextSharp, the shop's default sender address,
 * and opening URLs or files. No state is kept between calls. Each settings call gets its own
 * SettingBLL.CreateInstance() result, and each file helper rebuilds its path from
 * AppUtility.ExecPath. Save(company, ...) and Read(company) use the same file, as do Save(string),
 * Read() and Exists().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using LogisticsAccount = JSON.GTA.API.Contract.Entity.LogisticsAccount;
using WebUtility = JSON.GTA.Utilities.WebUtility;

namespace JSON.GTA.Logistics
{
    public class LogisticsClientHelper
    {
        /// <summary>
        /// Any failure, including a missing file, returns null instead of throwing, so callers must
        /// check for null before using the lines. Building the path also creates the config folder
        /// if it is absent.
        /// </summary>
        public static string[] Read(LogisticsCompany company)
        {
            try
            {
                return File.ReadAllLines(GetConfigFile(company));
            }
            catch
            {
                return null;

            }
        }

        /// <summary>
        /// 判断是否合单处理货物物品方式是否为合单
        /// </summary>
        /// <returns></returns>
        public static string[] Read()
        {
            // This path is built without GetConfigPath, so reading it never creates the folder.
            string path = Path.Combine(Path.Combine(AppUtility.ExecPath, "Logistics", "Config"), "isCombine.txt");
            try
            {
                return File.ReadAllLines(path);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The file name is the enum value's text plus ".config", so renaming an enum member leaves
        /// its existing file unused.
        /// </summary>
        private static string GetConfigFile(LogisticsCompany company)
        {
            return Path.Combine(GetConfigPath(), (company.ToString() + ".config"));
        }

        /// <summary>
        /// Creates the folder on first use, so per-company reads and writes never meet a missing
        /// directory.
        /// </summary>
        public static string GetConfigPath()
        {
            string logisticsSettingPath = Path.Combine(AppUtility.ExecPath, "Logistics", "Config");
            if (!Directory.Exists(logisticsSettingPath))
            {
                Directory.CreateDirectory(logisticsSettingPath);
            }
            return logisticsSettingPath;
        }

        public static bool SaveSettingClient(SettingKeys key, string content)
        {
            return SettingBLL.CreateInstance().SaveSettingClient(key, content);
        }

        public static string GetSettingClient(SettingKeys key)
        {
            return SettingBLL.CreateInstance().GetSettingClient(key);

        }

        /// <summary>
        /// The Client methods work on the API contract's LogisticsAccount type, while
        /// SaveLogistiAccount, GetAccounts and DeleteAccount below use the JSON.GTA.Entity type.
        /// Both sets go through SettingBLL.
        /// </summary>
        public static bool SaveLogistiAccountsClient(LogisticsAccount[] accounts)
        {
            return SettingBLL.CreateInstance().SaveLogistiAccountsClient(accounts);
        }

        public static bool SaveLogistiAccountClient(LogisticsAccount account)
        {
            return SettingBLL.CreateInstance().SaveLogistiAccountClient(account);
        }

        public static LogisticsAccount[] GetAccountsClient(LogisticsCompany logistCompanyId)
        {
            // The company enum is passed to the business layer as its integer value.
            return SettingBLL.CreateInstance().GetAccountsClient((int)logistCompanyId);
        }

        public static bool DeleteAccountClient(int seqId)
        {
            return SettingBLL.CreateInstance().DeleteAccountClient(seqId);
        }

        public static bool SaveLogistiAccount(JSON.GTA.Entity.LogisticsAccount[] accounts)
        {
            return SettingBLL.CreateInstance().SaveLogistiAccount(accounts);
        }

        public static bool SaveLogistiAccount(JSON.GTA.Entity.LogisticsAccount account)
        {
            return SettingBLL.CreateInstance().SaveLogistiAccount(account);
        }


        public static JSON.GTA.Entity.LogisticsAccount[] GetAccounts(LogisticsCompany logistCompanyId)
        {
            return SettingBLL.CreateInstance().GetAccounts((int)logistCompanyId);
        }

        public static bool DeleteAccount(int seqId)
        {
            return SettingBLL.CreateInstance().DeleteAccount(seqId);
        }

        /// <summary>
        /// Overwrites the company's config file with one line per argument. The path lookup makes
        /// sure the folder exists first.
        /// </summary>
        public static void Save(LogisticsCompany company, params string[] datas)
        {
            File.WriteAllLines(GetConfigFile(company), datas);
        }

        /// <summary>
        /// Replaces the whole content of isCombine.txt with the given text. It creates the folder
        /// itself because this path does not go through GetConfigPath.
        /// </summary>
        public static void Save(string datas)
        {

            string path = Path.Combine(AppUtility.ExecPath, "Logistics", "Config");
            string filename = Path.Combine(path, "isCombine.txt");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            File.WriteAllText(filename, datas);

        }

        /// <summary>
        /// Only checks that isCombine.txt is present; its content is not read.
        /// </summary>
        public static bool Exists()
        {
            var data = Path.Combine(Path.Combine(AppUtility.ExecPath, "Logistics", "Config"), "isCombine.txt");
            if (File.Exists(data))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 递四方  合并本地PDF文件
        /// </summary>
        ///<param name="fileName">需要导出的文件名称</param> 
        public static void JointPdfs(List<string> List, string fileName)
        {
            // An empty list is rejected before the output file is created, so no empty PDF is left
            // behind.
            if (List != null && List.Count == 0)
            {
                throw new Exception("pdf错误");
            }
            using (Document document = new Document())
            {
                // FileMode.Create overwrites any existing file with this name.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (PdfCopy pdfCopy = new PdfCopy(document, fileStream))
                    {
                        // The document must be open before PdfCopy can append pages. Each URL is
                        // downloaded fully into memory, and its pages are appended in list order.
                        document.Open();
                        foreach (var item in List)
                        {
                            pdfCopy.AddDocument(new PdfReader(getBety(item)));
                        }
                        // Closing the document here finishes the PDF before the using blocks
                        // dispose the copy and the stream.
                        document.Close();
                    }
                }
            }

        }

        /// <summary>
        /// 合并pdf字节数组
        /// </summary>
        /// <param name="List">字节数组 集合</param>
        public static void JointBytes(List<byte[]> List, string name)
        {
            if (List != null && List.Count == 0)
            {
                throw new Exception("pdf错误");
            }
            using (Document document = new Document())
            {
                using (FileStream fileStream = new FileStream(name, FileMode.Create))
                {
                    using (PdfCopy pdfCopy = new PdfCopy(document, fileStream))
                    {
                        document.Open();
                        foreach (var item in List)
                        {
                            // Works like JointPdfs, but each array already holds PDF content, so
                            // nothing is downloaded.
                            pdfCopy.AddDocument(new PdfReader(item));
                        }
                        document.Close();
                    }
                }
            }

        }

        public static byte[] getBety(string item)
        {
            using (WebClient webClient = new WebClient())
            {
                // Downloads the whole resource synchronously into a byte array, with a new
                // WebClient for each call. Network errors reach the caller.
                return webClient.DownloadData(item);
            }
        }

        public static JSON.GTA.Entity.Addresser GetDefaultAddresser()
        {
            // Looks up the default sender address of the shop held in AppContext.CurrentShop.
            return AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
        }


        /// <summary>
        /// 操作链接
        /// </summary>
        /// <param name="uriString">链接</param>
        public static void OpenUri(string uriString)
        {
            // Null, empty or whitespace input is rejected before any parsing.
            if (string.IsNullOrWhiteSpace(uriString))
            {
                throw new ArgumentNullException("uriString");
            }
            Uri uriResult;
            // The completed string must parse as an absolute URI; otherwise nothing is opened.
            if (Uri.TryCreate(StringUtility.CompletionUri(uriString), UriKind.Absolute, out uriResult))
            {
                try
                {
                    WebUtility.OpenUri(uriResult, false);
                }
                catch
                {
                    // When opening fails, the original input, not the completed URI, goes to the
                    // clipboard, and the caller gets an exception asking the user to open it by
                    // hand.
                    ClipboardUtility.SetText(uriString);
                    throw new NotImplementedException("打开URL异常，已将URL地址复制到剪切板，请手动通过浏览器打开。");
                }
            }
            else
            {
                ClipboardUtility.SetText(uriString);
                throw new NotImplementedException("打开URL异常，已将URL地址复制到剪切板，请手动通过浏览器打开。");
            }
        }

        /// <summary>
        /// 操作打开文件
        /// </summary>
        /// <param name="fileName"></param>
        public static void OpenFile(string fileName)
        {
            try
            {
                // Starts the path through Process.Start. On failure the path is copied to the
                // clipboard and an exception asks the user to open it by hand.
                System.Diagnostics.Process.Start(fileName);
            }
            catch
            {
                ClipboardUtility.SetText(fileName);
                throw new NotImplementedException("打开文件异常，已将文件路径复制到剪切板，请手动打开。");
            }
        }

    }
}
