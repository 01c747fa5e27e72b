/*
 * Runs the main shell window. On load it starts cache cleanup on a separate thread and asks for a
 * shop if none is open. It then starts a series of jobs through ThreadProxy: notices, declaration
 * data, validation rules, an order-volume check, watermark migration and rate loading. Shop login
 * requests raised on other threads are moved onto the UI thread, and the outcome is written back
 * into the event args so the raiser can save the refreshed token. Menu handlers open dialogs,
 * external tools or pages, and closing can show a backup dialog that cancels the close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FilterEventArgs = System.Windows.Data.FilterEventArgs;
using Image = System.Windows.Controls.Image;
using WatermarkSetting = JSON.GTA.Utilities.WatermarkSetting;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.ComponentModel.Composition;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.View.Utility;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Tasks;
using System.Configuration;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract.Entity;
using System.Net;
using JSON.Libraries.Socket.Core;
using JSON.GTA.DAL;
using JSON.GTA.WatermarkTemplate;
using JSON.GTA.View.ViewModels;
using System.Windows.Forms.Integration;

// ReSharper disable once CheckNamespace
namespace JSON.GTA.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    [Export]
    public partial class MainWindow : JSON.GTA.ControlLibrary.BaseWindow
    {
        #region 私有变量...
        /// <summary>
        /// View model holding the current shop, the shop mode and the navigation selection; the
        /// load, closing, filter and shop-selection handlers read and write it.
        /// </summary>
        private readonly JSON.GTA.View.ViewModels.MainWindowViewModel _viewModel; //MainWindow的视图模型
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        /// <summary>
        /// Read in OnClosing: when false and a shop is open, the exit-and-backup dialog decides
        /// whether the window may close.
        /// </summary>
        private bool NoBackupExit;
        /// <summary>
        /// Static UDP client shared by every instance; Socket creates it and MainWindow_Closed
        /// disposes it, so Socket must have run before this window closes.
        /// </summary>
        private static ISocketInfo socketClientInfo;
        /// <summary>
        /// Scratch list that GetFiles fills during a readlist walk; readlist replaces it at the
        /// start of each walk and returns this same list.
        /// </summary>
        private List<FileInfo> alst;
        #endregion

        /// <summary>
        /// Creates the UDP client that receives server pushes and shows each notice message as a
        /// window.
        /// </summary>
        public static void Socket()
        {
            // These defaults hold when ServerHostName is missing or blank, or when ServerPort is
            // missing or not an integer.
            int port = 1080;
            string url = "203.0.113.34";
            if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ServerHostName"]))
            {
                url = ConfigurationManager.AppSettings["ServerHostName"];
            }
            if (int.TryParse(ConfigurationManager.AppSettings["ServerPort"], out int aaa))
            {
                port = aaa;
            }

            // IPAddress.Parse accepts only a literal address and does not resolve host names, so
            // ServerHostName must hold an IP; any other text throws FormatException here.
            var serverUrl = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(url), port);
            // The identity is GetMD5Hash of the executable path joined with the first enabled
            // adapter's MAC, so the same install on the same machine gives the same id; version
            // and account come from AppContext.
            socketClientInfo = SocketUdpFactory.CreateClient(new ClientIndentity((AppUtility.ExecPath + MainWindow.GetMacAddress()).GetMD5Hash(), AppContext.Version, AppContext.AccountId, AppContext.AccountName), serverUrl, (msg) =>
            {
                // Only Notice messages are handled; every other message type is dropped.
                if (msg.MessageType == Libraries.Socket.Core.Message.MessageType.Notice)
                {
                    // The callback may arrive off the UI thread, and WPF windows must be created
                    // on the dispatcher thread, so the notice window is built inside Invoke.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowNoticeMessage ss = new ShowNoticeMessage(new GtaNotice() { Content = msg.Content, Title = msg.Title, CreateTime = msg.MessageTime });
                        ss.Show();
                    });
                }
            });
        }

        /// <summary>
        /// Queries WMI Win32_NetworkAdapterConfiguration and returns the MAC of the first adapter
        /// whose IPEnabled is true. It returns an empty string when no adapter is enabled and the
        /// fixed text "unknow" when the query throws.
        /// </summary>
        public static string GetMacAddress()
        {
            try
            {
                string macAddress = "";
                System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
                System.Management.ManagementObjectCollection moc = mc.GetInstances();
                foreach (System.Management.ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        macAddress = mo["MacAddress"].ToString();
                        break;
                    }
                }
                return macAddress;
            }
            catch
            {
                return "unknow";
            }
        }

        /// <summary>
        /// Entry point of the cleanup thread started in MainWindow_Loaded: prunes old backups,
        /// resets alst, then empties the print and image caches.
        /// </summary>
        void Clear()
        {
            ClearCache();
            alst = new List<FileInfo>();
            ClearPrintFile();
        }
        #region 清理缓存文件
        /// <summary>
        /// Collects every .bak file under the backup folder, including subfolders. When there are
        /// more than 20, it deletes files older than 10 days until the count would reach 20.
        /// Example: 25 files with 8 old ones start qtdDel at 5, so the first five old files found
        /// are deleted and the loop stops, leaving 20. With only 3 old files, those 3 go and 22
        /// remain.
        /// </summary>
        void ClearCache()
        {
            try
            {
                List<FileInfo> list1 = readlist(Path.Combine(AppUtility.ExecPath, "backup"), ".bak");
                if (list1.Count > 20)
                {
                    int qtdDel = list1.Count - 20;
                    foreach (var item in list1)
                    {
                        // Files 10 days old or newer are never deleted, even if that leaves more
                        // than 20.
                        if ((DateTime.Now - item.CreationTime).TotalDays > 10)
                        {
                            File.Delete(item.FullName);
                            qtdDel--;
                        }
                        if (qtdDel == 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // GetFiles and GetDirs swallow their own listing errors, so this mostly reports a
                // File.Delete failure. One failure stops the remaining deletes.
                MessageBoxHelper.ShowMessage("删除备份文件失败！ " + ex.Message);
            }
        }

        /// <summary>
        /// Empties print-related caches. PDFs under _cache/PrintData go only when older than a day;
        /// every PDF under _temp/PDF goes; so does every top-level file in the three image cache
        /// folders. Each folder's existence is checked first, and the first failing delete aborts
        /// the rest and shows a message.
        /// </summary>
        void ClearPrintFile()
        {
            try
            {
                var printPath = Path.Combine(AppUtility.ExecPath, "_cache", "PrintData");
                if (Directory.Exists(printPath))
                {
                    var list1 = readlist(printPath, ".pdf");
                    foreach (var item in list1)
                    {
                        TimeSpan ts = DateTime.Now - item.CreationTime;
                        // TotalDays is fractional, so a PDF created 25 hours ago (about 1.04 days)
                        // is removed and one from 23 hours ago stays.
                        if (ts.TotalDays > 1)
                        {
                            File.Delete(item.FullName);
                        }
                    }
                }

                var printPath1 = Path.Combine(AppUtility.ExecPath, "_temp", "PDF");
                if (Directory.Exists(printPath1))
                {
                    var list2 = readlist(printPath1, ".pdf");
                    foreach (var item in list2)
                    {
                        File.Delete(item.FullName);
                    }
                }
                //打印水印Pdf
                var printWater1 = Path.Combine(AppUtility.ExecPath, "_cache", "ImagesData");
                if (Directory.Exists(printWater1))
                {
                    // Directory.GetFiles without a pattern lists only files directly in this
                    // folder, so files in subfolders are kept.
                    var list1 = Directory.GetFiles(printWater1);
                    if (list1.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in list1)
                        {
                            File.Delete(item);
                        }
                    }
                }
                //图片编辑水印图片
                var printWater2 = Path.Combine(AppUtility.ExecPath, "_cache", "EditImage");
                if (Directory.Exists(printWater2))
                {
                    var list2 = Directory.GetFiles(printWater2);
                    if (list2.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in list2)
                        {
                            File.Delete(item);
                        }
                    }
                }
                //图片编辑GIF图片
                var printWater3 = Path.Combine(AppUtility.ExecPath, "_cache", "GifImage");
                if (Directory.Exists(printWater3))
                {
                    var list3 = Directory.GetFiles(printWater3);
                    if (list3.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in list3)
                        {
                            File.Delete(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("删除打印缓存文件失败！ " + ex.Message);
            }
        }

        /// <summary>
        /// Adds to alst each file directly in dir whose extension, the text after the last dot,
        /// occurs as a substring of fileExname. For ".bak", "x.bak" gives "bak", found at index 1,
        /// so it is added; "x.txt" gives "txt", not found. A name with no dot uses the whole name
        /// as its extension. A dir that cannot be read adds nothing.
        /// </summary>
        private void GetFiles(string dir, string fileExname)
        {
            try
            {
                foreach (var f in Directory.GetFiles(dir))
                {
                    var fileExname1 = f.Substring(f.LastIndexOf(".") + 1);
                    var index1 = fileExname.IndexOf(fileExname1);
                    if (index1 > -1)
                    {
                        FileInfo fileInfo = new FileInfo(f);
                        alst.Add(fileInfo);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Resets alst, walks path and every subfolder through GetDirs, and returns the filled
        /// list; a missing path yields an empty list.
        /// </summary>
        private List<FileInfo> readlist(string path, string exname)
        {
            alst = new List<FileInfo>();
            GetDirs(path, exname);
            return alst;
        }

        /// <summary>
        /// Depth-first walk that collects d's own files before recursing into each subfolder. If
        /// listing d's subfolders throws, none of them are visited, and no error reaches the
        /// caller.
        /// </summary>
        private void GetDirs(string d, string exname)
        {
            GetFiles(d, exname);
            try
            {
                foreach (var d1 in Directory.GetDirectories(d))
                {
                    GetDirs(d1, exname);
                }
            }
            catch { }
        }
        #endregion

        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Forwards every key release in this window to the global key hook handler.
            KeyHookBLL.Current.OnKeyHookEvent(e);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Relies on Socket having created the static client.
            socketClientInfo.Dispose();
        }

        /// <summary>
        /// Startup sequence for the window: cleanup, shop check, notices, layout rules for
        /// sub-accounts, then a series of ThreadProxy jobs whose callbacks report errors by message
        /// box.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleanup runs on its own thread so file deletion does not hold up the UI;
            // IsBackground is not set, so the thread is a foreground thread.
            new System.Threading.Thread(new ThreadStart(Clear)).Start();
            FunctionRecord.Current.Record(GtaFunctions.Start);
            // With no shop open the user must add one. A cancelled dialog calls Close, but Close
            // returns here and the rest of this handler still runs.
            if (this._viewModel.CurrentShop == null)
            {
                var result = new AddShop(ShopType.Ali) { Owner = this }.ShowDialog();
                if (!result.GetValueOrDefault())
                    Close();
            }
            // Fetches up to three home-page notices off the UI thread. The callback shows each
            // notice whose Id is not in the stored viewed-record list, and passes the same
            // AccountDAL to the notice window.
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                return NoticeBLL.CreateInstance().GetList(3, GtaNoticeType.首页通知);//3只显示3条
            }, result =>
            {
                if (!result.HasError)
                {
                    var datas = result.Result as GtaNotice[];
                    if (datas.Length > 0)
                    {
                        var arg2 = new AccountDAL();
                        List<int> ll = arg2.GetLookRecord();
                        for (int i = 0; i < datas.Length; i++)
                        {
                            if (!ll.Contains(datas[i].Id))
                            {
                                ShowNoticeMessage ss = new ShowNoticeMessage(datas[i], arg2);
                                ss.Show();
                            }
                        }
                    }
                }
            });
            // Hides the frequent-shop rows when no associated shop is flagged as frequent;
            // TextBox_TextChanged applies the same rule later.
            if (!AppContext.AssociatedShops.Contains(s => s.IsFrequentlyShop))
            {
                shopRow.Height = new GridLength(0);
                frequentlyShopRow.Height = new GridLength(0);
            }
            // Syncs the view model with the saved shop mode. If this raises
            // cbxShopModel_SelectionChanged, the values already match and nothing is saved.
            this._viewModel.SelectShopMode = GTASetting.Current.AliShopModel;
            // Sub-accounts cannot add shops or assign permissions, so those controls are hidden;
            // AddShop_Click checks the same flag again.
            if (!AppContext.IsMainAccount)
            {
                assignPermissions.Visibility = System.Windows.Visibility.Collapsed;
                txtAddShop.Visibility = System.Windows.Visibility.Collapsed;
                gridAddShop.Height = new GridLength(0);
            }

            // The mere presence of this file in the settings folder brings up a modal notice.
            if (System.IO.File.Exists(Path.Combine(AppUtility.SettingsPath, "MsOrderManager.txt")))
            {
                Notice notice = new Notice() { Owner = Window.GetWindow(this) };
                notice.ShowDialog();
            }
            // These three jobs only report failures, each through its own error message box.
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                SettingBLL.CreateInstance().GetDeclareInfo();
            }, obj =>
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            });
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                SettingBLL.CreateInstance().QueryServerWordcquiredata();
            }, obj =>
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            });
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                using (WebClient wc = new WebClient())
                {

                    // DownloadData returns raw bytes, and they are decoded as UTF-8 on the next
                    // line; WebClient.Encoding affects only WebClient's string methods.
                    wc.Encoding = Encoding.GetEncoding("GB2312");
                    ValidateHandler.ValidateRule.RuleJson = Encoding.UTF8.GetString(
                        wc.DownloadData(JSON.GTA.Utilities.WebUtility.GetApiUri() + "Data/Validate.json"));
                }
            }, obj =>
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            });
            // GetPath builds the warning text off the UI thread, and CallbackMethod receives it.
            JSON.GTA.Utilities.ThreadProxy.Execute<string>(GetPath, CallbackMethod);
            JSON.GTA.Utilities.ThreadProxy.Execute(ImageUploadOss.Current().UploadImageOss);
            // Hands IsAuthorization to the translate BLL's CreateInstance through ThreadProxy;
            // IsAuthorization can open a modal authorization window.
            ThreadProxy.Execute<Func<bool, bool>, AlitranslateBLL>(AlitranslateBLL.CreateInstance, IsAuthorization);
            // Watermark migration and rate loading also go through ThreadProxy, with no callback
            // for either.
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                Watermark();
            });
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                RateHelper.Current.ReadRate();
            });

        }


        /// <summary>
        /// Moves each associated shop's legacy watermark settings file into the default-template
        /// store. The template is named after the shop, and the auto-watermark and per-image-type
        /// flags are copied over.
        /// </summary>
        public void Watermark()
        {
            foreach (OnlineShop shop in AppContext.AssociatedShops)
            {
                if (File.Exists(shop.WatermarkSettingFile))
                {
                    WatermarkTemplateDefaultBLL wd = WatermarkTemplateDefaultBLL.EnsureInstance(shop);
                    WatermarkSetting ws = WatermarkSetting.ReadSetting(shop.WatermarkSettingFile);
                    // The migrated template name is the shop nickname plus a fixed suffix.
                    ws.TemplateName = shop.Nickname + "-默认水印";
                    WatermarkSettingDefault wsd = new WatermarkSettingDefault();
                    wsd.AutoWatermark = ws.AutoWatermark;
                    wsd.ShopId = shop.ShopId;
                    // Each recognised image-category label sets its flag. Unrecognised labels are
                    // ignored, and flags with no label keep their defaults.
                    if (ws.ImagePeciess.IsEmptyAndGreaterThanZero())
                    {
                        foreach (string str in ws.ImagePeciess)
                        {
                            switch (str)
                            {
                                case "主图":
                                    wsd.MainFigureWatermark = true;
                                    break;
                                case "SKU图片":
                                    wsd.SKUWatermark = true;
                                    break;
                                case "描述图片":
                                    wsd.DescribeWatermark = true;
                                    break;
                            }
                        }
                    }

                    // The legacy file is deleted only when migration succeeds, so a shop that
                    // failed is retried on the next start.
                    if (wd.MigrationSetting(ws, wsd))
                    {
                        File.Delete(shop.WatermarkSettingFile);
                    }
                }
            }
        }


        /// <summary>
        /// Receives GetPath's result. An error is shown as a message; a non-blank warning opens a
        /// two-button dialog that can launch the cleanup tool.
        /// </summary>
        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // An empty or whitespace result means there is nothing to warn about, so no dialog
                // appears.
                if (!string.IsNullOrWhiteSpace(obj.Result?.ToString()))
                {
                    var button2 = "前往清理数据";
                    var button1 = "取消";
                    var result = MessageBoxHelper.ShowDialogWindow("提示", obj.Result?.ToString(), SettingKeys.AppCache, new[]
                        {
                    button2 , button1
                }, button2, button1);

                    // Only the first button starts the cleanup tool. The tool is started by
                    // relative file name, and any start failure shows a contact-support message.
                    if (result == button2)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("交易助手清理工具.exe");
                        }
                        catch (Exception)
                        {
                            MessageBoxHelper.ShowMessage("启动失败，请联系客服！");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Totals the orders of every shop that is both stored in the database and currently open,
        /// passing a six-month cutoff to the queries. Above 10,000 it returns a warning with
        /// cleanup advice; otherwise it returns an empty string.
        /// </summary>
        private string GetPath()
        {
            var str = string.Empty;

            //查询数据库的店铺
            var dbShops = new JSON.GTA.DAL.ShopDAL().Query();
            long qtd = 0;
            var arr = AppContext.ShopInfos; //打开的店铺
            // Cutoff handed to both order-count queries: six months before now.
            DateTime dt = DateTime.Now.AddMonths(-6);
            //检测订单数量
            if (dbShops.IsEmptyAndGreaterThanZero() && arr.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in dbShops)
                {
                    // Shops in the database that are not currently open are skipped.
                    if (item != null && arr.Contains(o => o.Id == item.ShopId))
                    {
                        try
                        {
                            // One shop type has its own count query; every other type uses
                            // QueryQtd. A shop whose query throws adds nothing, and the loop
                            // continues.
                            if (item.ShopType != (int)ShopType.Wish)
                            {
                                qtd += OrderDAL.QueryQtd(item, dt);
                            }
                            else
                            {
                                qtd += OrderDAL.QueryWishQtd(item, dt);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Example: open shops with 6,000 and 5,000 orders give 11,000, which is over the
                // limit, so the warning is built; exactly 10,000 is not.
                if (qtd > 10000)
                {
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        str += ",";
                    }
                    str += "数据库订单数据6个月前超过一万条";
                }
            }

            // The cleanup advice is appended only when a warning exists, which keeps an empty
            // return meaning "no prompt".
            if (!string.IsNullOrWhiteSpace(str))
            {
                str += ",缓存文件过多会导致软件卡慢，请及时清理，以免影响操作体验！";
            }

            return str;
        }

        /// <summary>
        /// Sums the sizes of all files under d, recursing into subfolders; null gives 0. Any
        /// exception from a folder or file reaches the caller.
        /// </summary>
        private long GetDirectory(DirectoryInfo d)
        {
            long size = 0;
            if (d == null)
            {
                return size;
            }

            var fs = d.GetFiles();
            foreach (var item in fs)
            {
                size += GetFile(item);
            }

            var dirs = d.GetDirectories();
            foreach (var item in dirs)
            {
                size += GetDirectory(item);
            }
            return size;
        }

        private long GetFile(FileInfo file)
        {
            // The file is opened for reading before Length is read, so a file that cannot be
            // opened throws instead of reporting a size.
            using (file.OpenRead())
            {
                return file.Length;
            }
        }

        /// <summary>
        /// The task engine_ task completed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TaskEngine_TaskCompleted(object sender, TaskCompletedEventArgs e)
        {
            // Completion notice shows the task's message with false as the last argument;
            // TaskEngine_TaskAdded shows the title and passes true.
            MessageBoxHelper.ShowMessage(Lang.CompleteTask, e.CompletedTask.Message, false);
        }

        /// <summary>
        /// The task engine_ task added.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TaskEngine_TaskAdded(object sender, AddedTaskEventArgs e)
        {
            MessageBoxHelper.ShowMessage(Lang.AddTask, e.AddedTask.Title, true);
        }

        /// <summary>
        /// The app context_ shop authorized.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AppContext_ShopAuthorized(object sender, ShopAuthorizeEventArgs e)
        {
            // Saves the shop's refreshed token once authorization succeeds.
            new AccountBLL().UpdateShopForToken(e.Shop);
        }

        /// <summary>
        /// The shop_ require login.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Shop_RequireLogin(object sender, RequireLoginEventArgs e)
        {
            // The currency is captured before login so that a change made during login can be
            // detected.
            var currency = e.Shop.Currency;
            this.LogonShop(e);
            // LogonShop fills e.Result, through a synchronous Invoke when called off the UI
            // thread, so it is ready here. Example: the currency was "USD" and is "EUR" after
            // login, so the server is told to update. A blank new currency is never sent.
            if (e.Result)
            {
                new AccountBLL().UpdateShopForToken(e.Shop);
                if (currency != e.Shop.Currency && !string.IsNullOrWhiteSpace(e.Shop.Currency))
                {
                    ApiClient.GetShopClient().UpdateCurrency(e.Shop.Currency, e.Shop.ShopIdentity);
                }
            }
        }
        /// <summary>
        /// Ids of shops already prompted for login in this window, appended one after another with
        /// no separator.
        /// </summary>
        string isShow;
        private string IsShow
        {
            get
            {
                return this.isShow;
            }
            set
            {
                if (this.isShow != value)
                {
                    this.isShow = value;
                }
            }
        }

        /// <summary>
        /// The logon shop.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void LogonShop(RequireLoginEventArgs e)
        {
            // Shows the shop login dialog on the UI thread. CheckAccess tells whether the caller
            // is already on it; if not, the call is re-dispatched.
            if (this.CheckAccess())
            {
                // Islogin is true while this shop's dialog is open, so a nested request for the
                // same shop is ignored instead of opening a second dialog.
                if (e.Shop.Islogin == false)
                {
                    // A shop already recorded in IsShow is prompted again only when e.IsDown is
                    // set, so without it each shop prompts at most once.
                    if (e.IsDown || !(IsShow ?? string.Empty).Contains(e.Shop.ShopId.ToString()))
                    {
                        e.Shop.Islogin = true;

                        var shopAddWindow = new AddShop(e.Shop.ShopType, e.Shop) { Owner = this };
                        e.Result = shopAddWindow.ShowDialog().GetValueOrDefault();
                        e.Shop.Islogin = false;
                        // The id is recorded whether the dialog succeeded or was cancelled.
                        IsShow += e.Shop.ShopId.ToString();
                    }
                }
            }
            else
            {
                // Dispatcher.Invoke blocks until the UI-thread call returns, which guarantees
                // e.Result is set when the caller continues.
                this.Dispatcher.Invoke(new Action<RequireLoginEventArgs>(this.LogonShop), e);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // Any exception from disposing the tray icon is ignored so that base.OnClosed
                // always runs.
                _notifyIcon.Dispose();
            }
            catch
            {
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// The close_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles the DoubleClick event of the _notifyIcon control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the tray icon toggles the window between hidden and shown.
            if (this.Visibility == Visibility.Visible)
            {
                this.Hide();
            }
            else
            {
                this.Show();
            }
        }

        /// <summary>
        /// The do work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void DoWork(object obj)
        {
            // obj is not read; the one-object signature matches WaitCallback and
            // ParameterizedThreadStart.
            ReadUnfinishedTasks();
        }

        /// <summary>
        /// The read unfinished tasks.
        /// </summary>
        private static void ReadUnfinishedTasks()
        {
            // Gathers unfinished email tasks and task records into one list, each with execute,
            // delete and view actions. The dialog opens only when at least one task exists.
            List<ControlLibrary.UnfinishedTasks.TaskData> taskDatas = new List<ControlLibrary.UnfinishedTasks.TaskData>();

            foreach (SendEmailTask item in SendEmailBLL.ReadUnfinishedTasks())
            {
                // Email tasks are set to Pause before they are listed.
                item.Status = SendStatus.Pause;
                taskDatas.Add(
                    new ControlLibrary.UnfinishedTasks.TaskData(
                        item.TaskTitle, 
                        item.CreateTime, 
                        item, 
                        SendEmailTaskView.ExecuteItem,
                        SendEmailBLL.DeleteItem,
                        SendEmailTaskView.ViewItem));
            }

            foreach (var item in TaskRecordBase.ReadUnfinished())
            {
                // Records whose CanView is false get a null view action.
                taskDatas.Add(
                    new ControlLibrary.UnfinishedTasks.TaskData(
                        item.Title,
                        item.CreateTime,
                        item,
                        TaskRecordBase.ExecuteItem,
                        TaskRecordBase.DeleteItem,
                        item.CanView ? TaskRecordBase.ViewItem : (Action<object>)null));
            }

            if (taskDatas.Count > 0)
            {
                ControlLibrary.UnfinishedTasks.ShowDialog(taskDatas);
            }
        }

        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, System.Windows.Forms.ToolTipIcon tipIcon)
        {
            // Uses the tray icon directly, so the icon must have been created before this is
            // called.
            _notifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
        }



        /// <summary>
        /// The add shop_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AddShop_Click(object sender, RoutedEventArgs e)
        {
            // Sub-accounts get a refusal message; main accounts open a modal add-shop dialog owned
            // by this window.
            if (!AppContext.IsMainAccount)
            {
                MessageBoxHelper.ShowMessage("子账号不允许添加店铺，请使用主账号登陆");
            }
            else
            {
                new AddShop(ShopType.Ali) { Owner = this }.ShowDialog();
            }

        }


        

        /// <summary>
        /// The right boder_ task click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Tasks_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDialogTaskbar();
        }

        /// <summary>
        /// The show dialog taskbar.
        /// </summary>
        public void ShowDialogTaskbar()
        {
            new Taskbar() { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// The system setting_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void SystemSetting_Click(object sender, RoutedEventArgs e)
        {
            // Records the use, creates the translate BLL with IsAuthorization, then opens the
            // settings dialog modally.
            FunctionRecord.Current.Record(GtaFunctions.SystemSetting);
            var win = new SystemSetting();
            AlitranslateBLL.CreateInstance(IsAuthorization);
            win.Owner = this;
            // A restart is offered only if the dialog was accepted and reports a shop-mode change.
            if (win.ShowDialog().GetValueOrDefault() && win.IsUpdateShopmModel)
            {
                if (MessageBoxHelper.ConfirmYesNo("店铺模式已改变是否重启软件！", this))
                {
                    AppUtility.Restart();
                }
            }

            win = null;
        }
       
        /// <summary>
        /// Asks the member service for the account's shop info and shows a modal authorization
        /// window when AuthState is 0. Both branches end by returning true.
        /// </summary>
        public bool IsAuthorization(bool ISpopu) 
        {
            

            if (ApiClient.GetMsMemberClient().SelectHwShopInfo(AppContext.OnlineAccount.GetMemberId()).AuthState == 0)
            {
                JSON.GTA.ControlLibrary.MelroDex.Authorization auth = new JSON.GTA.ControlLibrary.MelroDex.Authorization();
                auth.ShowDialog();
            }
            else 
            {
                return true;
            }
            return true;

        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Errors while tearing down the capture websocket are ignored so closing can
                // continue.
                JSON.GTA.Utilities.CaptureWebSocket.DisposeWebSocket();
            }
            catch { }

            // With an open shop, the exit-and-backup dialog decides: any result other than true
            // cancels the close. With no shop, the window closes at once.
            if (this._viewModel.CurrentShop != null && NoBackupExit == false)
            {
                var exitAndBackup = new JSON.GTA.ControlLibrary.ExitAndBackup(false) { Owner = this };
                exitAndBackup.ShowDialog();
                e.Cancel = !exitAndBackup.DialogResult.GetValueOrDefault();
            }
            // base.OnClosing raises the Closing event after e.Cancel is set, so Closing handlers
            // see the decision.
            base.OnClosing(e);
        }

        private void mainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Removing the newest back entry after every navigation keeps the frame's journal
            // empty, so earlier pages are not retained for back navigation.
            if (this.mainFrame.CanGoBack)
            {
                this.mainFrame.RemoveBackEntry();
            }
        }

        /// <summary>
        /// Like the other menu handlers here, this records the function use before opening a modal
        /// dialog owned by this window.
        /// </summary>
        private void BackupDatas_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BackupDatas);
            new JSON.GTA.ControlLibrary.ExitAndBackup(true) { Owner = this }.ShowDialog();
        }

        private void RestoreDatas_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.RestoreDatas);
            new JSON.GTA.ControlLibrary.Restore() { Owner = this }.ShowDialog();
        }

        private void SenderSetter_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SenderSetter);
            JSON.GTA.ControlLibrary.SenderSetter.ShowDialog(this);
        }
        private void DeclareSetter_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DeclareSetter);
            JSON.GTA.ControlLibrary.DeclareSetter.ShowDialog(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void LookLogisticsAccount_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.LookLogisticsAccount);
            new JSON.GTA.ControlLibrary.ChinaPostAccounts() { Owner = this }.ShowDialog();
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            new JSON.GTA.ControlLibrary.ChangePassword
            {
                Owner = this,
            }.ShowDialog();
        }
        private void ChangeSecondaryPassword_Click(object sender, RoutedEventArgs e)
        {
            new JSON.GTA.ControlLibrary.ChangeSecondaryPassword()
            {
                Owner = this,
            }.ShowDialog();
        }
        private void ShopManager_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ShopManager);
            var win = new ShopSetter { Owner = this };
            var result = win.ShowDialog().GetValueOrDefault();

            if (result)
            {
                // After an accepted shop-setting dialog, the frequent shops are recomputed and the
                // frequent view is refreshed so its filter runs again.
                this._viewModel.CommonShops();
                ((CollectionViewSource)this.FindResource("FrequentlyShopsCollectionViewSource")).View.Refresh();
            }
        }

        /// <summary>
        /// Filter for the main shop list: hidden or non-shop items are always rejected, and with
        /// search text the nickname must also contain it.
        /// </summary>
        private void ShopsCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            OnlineShop shop = e.Item as OnlineShop;
            if (!string.IsNullOrWhiteSpace(this.SearchValue))
            {
                // The match is a case-insensitive substring test through ToUpper: search "ab"
                // accepts nickname "MyAbc".
                if (shop != null && shop.Nickname.ToUpper().IndexOf(this.SearchValue.ToUpper()) > -1 && shop.IsDisplay)
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
            else
                e.Accepted = shop != null && shop.IsDisplay;
        }

        private void FrequentlyShopsCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            OnlineShop shop = e.Item as OnlineShop;
            // An item is accepted only if it is a shop that is both displayed and flagged as
            // frequent.
            if (shop != null && shop.IsDisplay && shop.IsFrequentlyShop)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }

        private void CountrySetter_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CountryInfo);
            new JSON.GTA.ControlLibrary.CountryInfoList() { Owner = this }.ShowDialog();
        }

        private void CustomBaseInfo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CustomInfo);
            new JSON.GTA.ControlLibrary.CustomInfo() { Owner = this }.ShowDialog();
        }

        public void ShowVerPhoneAction(object owner)
        {
            new JSON.GTA.ControlLibrary.VerifyPhoneDialog() { Owner = (Window)owner }.ShowDialog();
        }

        private void OpenSelectedShop_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the shop; a Tag that is not a shop leaves the current shop
            // unchanged.
            var shop = (sender as Button).Tag as OnlineShop;
            if (shop != null)
            {
                this._viewModel.CurrentShop = shop;
            }
        }

        private void Permissions_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Account);
            // The permissions window opens at 80% of this window's width and height.
            new JSON.GTA.ControlLibrary.Permissions() { Owner = this, Width = Width * 0.8, Height = Height * 0.8 }.ShowDialog();
        }

        private void ExchangeRate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ExchangeRate);
            new JSON.GTA.ControlLibrary.ExchangeRate() { Owner = this }.ShowDialog();
        }

        private void ModuleList_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ModuleManager);
            new JSON.GTA.ControlLibrary.ModuleList() { Owner = this }.ShowDialog();
        }

        private void OpenDirectory_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder that contains the entry assembly.
            ProcessHelper.OpenDirectory(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location));
        }

        private void Archive_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Started by relative file name; any start failure shows the same contact-support
                // message.
                System.Diagnostics.Process.Start("JSON.GTA.Archive.exe");
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("启动失败，请联系客服！");
            }
        }

        private void ClearFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same cleanup tool that CallbackMethod launches, with the same failure message.
                System.Diagnostics.Process.Start("交易助手清理工具.exe");
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("启动失败，请联系客服！");
            }
        }

        private void VersionDetection_Click(object sender, RoutedEventArgs e)
        {
            var button2 = "确认已退出并更新软件";
            var button1 = "取消";
            var result = MessageBoxHelper.ShowDialogWindow("交易助手更新提示", "温馨提示：手动更新软件360安全卫士与腾讯安全管家有可能会出现误报，提示并阻止软件更新，请先手动退出360与安全管家！"
              , this, new[] { button2, button1 }, button2, button1);
            // Only the confirm button starts the upgrade for the current account.
            if (result == button2)
            {
                SoftwareUpgrade.Current.Start(AppContext.AccountId, 1);
            }
        }
        /// <summary>
        /// 海外商品及类目映射翻译
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TranalationCategory_Click(object sender, RoutedEventArgs e)
        {
            // The translation, category-map and error windows open modeless and without an owner.
            CategoryTranslate ct = new CategoryTranslate();
            ct.Show();
        }

        private void CategoryMap_Click(object sender, RoutedEventArgs e)
        {
            CategoryMapForm ct = new CategoryMapForm();
            ct.Show();
        }

        private void errorp_Click(object sender, RoutedEventArgs e)
        {
            ErrorShow ct = new ErrorShow();
            ct.Show();
        }

        private void Evaluate_Click(object sender, RoutedEventArgs e)
        {
            EvaluateForms ct = new EvaluateForms();
            // Unlike the windows above, this one opens modally.
            ct.ShowDialog();
        }

        /// <summary>
        /// Runs two batch files in sequence: a DNS flush, then a Winsock reset, each with an
        /// elevation request. Any failure, including a declined elevation, is shown as a message.
        /// </summary>
        private void NetShwinsockReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //刷新DNS
                using (var process1 = new System.Diagnostics.Process())
                {
                    var refreshDns = Path.Combine(AppUtility.SettingsPath, "IpRefresh.bat");
                    // Each batch file is written into the settings folder only when missing, then
                    // reused on later clicks.
                    if (!File.Exists(refreshDns))
                    {
                        File.WriteAllText(refreshDns, "ipconfig /flushdns -t");
                    }

                    process1.StartInfo.FileName = refreshDns;
                    process1.StartInfo.WorkingDirectory = Path.GetDirectoryName(refreshDns);
                    // The runas verb asks Windows for elevation; if the user declines, Start
                    // throws Win32Exception and the catch shows it.
                    process1.StartInfo.Verb = "runas";
                    process1.Start();
                    // Waits in one-second slices until the script exits, blocking the UI thread.
                    // The reset below starts only after the flush has finished.
                    while (!process1.HasExited)
                    {
                        process1.WaitForExit(1000);
                    }
                }
                //重置Winsock（Windows Socket）
                using (var process2 = new System.Diagnostics.Process())
                {
                    var netShwinsockReset = Path.Combine(AppUtility.SettingsPath, "netshwinsockreset.bat");
                    if (!File.Exists(netShwinsockReset))
                    {
                        File.WriteAllText(netShwinsockReset, "netsh winsock reset");
                    }

                    process2.StartInfo.FileName = netShwinsockReset;
                    process2.StartInfo.WorkingDirectory = Path.GetDirectoryName(netShwinsockReset);
                    process2.StartInfo.Verb = "runas";
                    process2.Start();
                    while (!process2.HasExited)
                    {
                        process2.WaitForExit(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking this panel returns navigation to the Start menu item.
            _viewModel.SelectedNavigationMenu = NavigationMenus.Start;
        }

        private void AutoErp_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AutoErp);
            JSON.GTA.Utilities.WebUtility.OpenUrl("http://auto.erp-portal.example");
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.Utilities.WebUtility.OpenUrl("https://www.yuque.com/books/share/00000000-0000-0000-0000-000000000000?#");
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image sd = sender as Image;
            // The image Tag must be a ShopType name, since Enum.Parse throws on any other text.
            // ShopType.None does nothing, and the dialog opens without an owner.
            var addType = (ShopType)Enum.Parse(typeof(ShopType), sd.Tag.ToString());
            if (addType != ShopType.None)
            {
                new AddShop(addType).ShowDialog();
            }
        }

        private void txtShopName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            var onlineShop = label.Tag as OnlineShop;
            if (onlineShop != null)
            {
                // Shops of the type checked here become current only when their ShopIdentity
                // equals the Lang title constant; every other type becomes current directly.
                if (onlineShop.ShopType != ShopType.Wish || onlineShop.ShopIdentity == Lang.WishTitle)
                {
                    this._viewModel.CurrentShop = onlineShop;
                }
            }
        }


        /// <summary>
        /// Search text read by ShopsCollectionViewSource_Filter; TextBox_TextChanged updates it
        /// before refreshing the view.
        /// </summary>
        private string SearchValue { set; get; }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchValue = txtSearceShop.Text;
            // The frequent rows show only with an empty search and at least one frequent shop: the
            // header row at a fixed 33 and the list at auto height. Any search text hides both.
            if (string.IsNullOrWhiteSpace(SearchValue) && AppContext.AssociatedShops.Contains(s => s.IsFrequentlyShop))
            {
                shopRow.Height = new GridLength(33);
                frequentlyShopRow.Height = GridLength.Auto;
            }
            else
            {
                shopRow.Height = new GridLength(0);
                frequentlyShopRow.Height = new GridLength(0);
            }

            (this.FindResource("ShopsCollectionViewSource") as CollectionViewSource)?.View?.Refresh();
        }
        /// <summary>
        /// 双击店铺关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductItem_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            (sender as PopupContentControl).SelectPreviewMouseDown(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
        }
        /// <summary>
        /// 选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbxShopModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The setting is saved whenever the selection differs from it. A restart is offered
            // only when the selection also differs from AliShopModelValue.
            if (GTASetting.Current.AliShopModel != _viewModel.SelectShopMode)
            {
                GTASetting.Current.AliShopModel = _viewModel.SelectShopMode;
                GTASetting.Current.Save();
                if (GTASetting.Current.AliShopModelValue != _viewModel.SelectShopMode)
                {
                    if (MessageBoxHelper.ConfirmYesNo("店铺模式已更改，是否重启软件！"))
                    {
                        AppUtility.Restart();
                    }
                }
            }
        }
        private void gridHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 140 is a fixed margin added to the widths of the other header parts. Example: parts
            // summing to 900 give 1040, so the company name shows only once the header is wider
            // than 1040.
            var commonWidth = borLogo.ActualWidth + listBox.ActualWidth + spAutoShop.ActualWidth + txtShopTitle.ActualWidth
                + popShops.ActualWidth + imgAccount.ActualWidth + popSys.ActualWidth + 140;
            if (gridHeader.ActualWidth > commonWidth)
            {
                txtComplanyName.Visibility = Visibility.Visible;
            }
            else
            {
                txtComplanyName.Visibility = Visibility.Collapsed;
            }
        }

        private void TaxSet_Click(object sender, RoutedEventArgs e)
        {
            new EUVTATaxManager().ShowDialog();
        }

        private void txtbuttonName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            // The button Tag holds an AutoShopInfo whose OnlineShop becomes the current shop; any
            // other Tag is ignored.
            var onlineShop = btn.Tag as AutoShopInfo;
            if (onlineShop != null)
            {
                this._viewModel.CurrentShop = onlineShop.OnlineShop;
            }
        }

        private void OpenHelper_Click(object sender, RoutedEventArgs e)
        {
            // new Uri throws UriFormatException if HelperUrl is not an absolute URI.
            JSON.GTA.Utilities.WebUtility.OpenUrl(new Uri(_viewModel.HelperUrl));
        }

        private void AddShoppeShop_Click(object sender, RoutedEventArgs e)
        {
            // Sub-accounts are refused. Otherwise the shop type comes from the shop in the
            // Hyperlink's Tag, and the dialog's storeType is set before it opens.
            if (!AppContext.IsMainAccount)
            {
                MessageBoxHelper.ShowMessage("子账号不允许添加店铺，请使用主账号登陆");
            }
            else
            {
                var type = ((sender as Hyperlink).Tag as OnlineShop).ShopType;
                var addType = new AddShop(type);
                {
                    addType.Owner = this;
                    addType.storeType = StoreType.Lazada;
                }
                addType.ShowDialog();
            }

        }

    }
}
