/*
 * Collects Wish product links and hands each one to ProductBLL for gathering, reporting progress
 * through a GTATask. Capture queues ExecGather as a task and allows only one run at a time through
 * IsCapture. ExecGather expands each merchant (list) link into product links through GetGatherUrl,
 * which pages the merchant API, then gathers every product link in order and records its state on
 * a WishUri. Failed links are handed back on the UI dispatcher through ExcuteGatherFail. A cookie
 * shared by all instances is fetched once in the background by the static constructor and passed
 * along with every gather request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Net;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Wish.ViewModels
{
    using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

    public class WishGatherViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Captures everything after "merchant/" in a merchant page URL. The optional "m/" segment
        /// also admits mobile-style paths.
        /// </summary>
        private readonly Regex reList = new Regex(@"https?://www\.wish\.com/m?/?merchant/(.*?)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Form body for the merchant API: the merchant query, the page size and the start offset.
        /// </summary>
        private readonly string baseUrl = "query={0}&count={1}&start={2}";

        private readonly string WishUrl = "https://www.wish.com/api/merchant";

        /// <summary>
        /// Captures the value of each "product_id" field in an API response. Every match becomes
        /// one product URL.
        /// </summary>
        private readonly Regex reGetUrl = new Regex(@"""external_url"":\s*""([^""]+)""", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        private readonly Regex reGetProductId = new Regex(@"""product_id"":\s*""([^""]+)""", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        private static string _cookie;

        /// <summary>
        /// Tries up to five times to download the cookie, waiting one second after each failure.
        /// This runs through ThreadProxy, so _cookie stays null until a download succeeds, and
        /// GatherItem passes whatever it holds at that moment.
        /// </summary>
        static WishGatherViewModel()
        {
            ThreadProxy.Execute(() =>
                {
                    for (int n = 0; n < 5; n++)
                    {
                        try
                        {
                            using (var wc = new WebClient())
                            {
                                _cookie = wc.DownloadString(JSON.GTA.Utilities.WebUtility.GetApiUri() + "Data/Wish_Capture_Cookie.txt");
                                break;
                            }
                        }
                        catch
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                });
        }

        private JSON.GTA.Wish.BLL.ProductBLL _proBLL;

        public WishGatherViewModel(OnlineShop currentShop)
        {
             _proBLL = JSON.GTA.Wish.BLL.ProductBLL.CreateInstances(AppContext.CurrentShop);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public enum UriState
        {
            Waiting,
            Start,
            Successful,
            Failure
        }

        public enum UriType
        {
            per = 1,
            list = 2
        }

        /// <summary>
        /// A Uri that also carries a link type and a gathering state with change notification, so a
        /// list of links can show progress per entry.
        /// </summary>
        public class WishUri : Uri, INotifyPropertyChanged
        {
            public WishUri(string uriString, UriType uriType)
                : base(uriString)
            {
                UriType = uriType;
            }
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private UriState _state;

            public UriState State
            {
                get { return _state; }
                set
                {
                    if (_state != value)
                    {
                        _state = value;
                        OnPropertyChanged("State");
                    }
                }
            }
            private string error;
            public string Error
            {
                get { return error; }
                set
                {
                    if (error != value)
                    {
                        error = value;
                        OnPropertyChanged("Error");
                    }
                }
            }

            private UriType _uriType;
            public UriType UriType
            {
                get { return _uriType; }
                set
                {
                    if (_uriType != value)
                    {
                        _uriType = value;
                        OnPropertyChanged("UriType");
                    }
                }
            }
        }

        private WishUri[] _uris;
        public WishUri[] Uris
        {
            get { return _uris; }
            set
            {
                if (_uris != value)
                {
                    _uris = value;
                    OnPropertyChanged("Uris");
                }
            }
        }

        /// <summary>
        /// Runs ExecGather through ThreadProxy instead of the task engine that Capture uses.
        /// </summary>
        public void execgathers(WishUri[] datas, GTATask task)
        {
            ThreadProxy.Execute<WishUri[], GTATask>(ExecGather, datas, task);
        }

        public void ExecGather(WishUri[] datas, GTATask task)
        {
            // FailUrl is reset on each run, so it holds only the failures of the latest run.
            FailUrl = new List<WishUri>();
            if (task != null)
            {
                task.CheckIsPause();
                task.Title = "采集链接";
                task.Message = "正在获取产品链接";
            }
            List<WishUri> uris = new List<WishUri>();
            foreach (WishUri uri in datas)
            {
                if (uri.UriType == UriType.list)
                {
                    uris.AddRange(GetPerUriByListUri(new List<WishUri>() { uri }, task));
                }
                else
                {
                    // Single-product links are copied into new WishUri objects in Waiting state.
                    // The objects the caller passed in are not updated.
                    uris.Add(new WishUri(uri.AbsoluteUri, UriType.per));
                }
            }
            if (uris.Count() != 0)
            {
                int successfulCount = 0;
                int failureCount = 0;
                foreach (var uri in uris)
                {
                    GatherItem(uri);
                    if (uri.State == UriState.Failure)
                    {
                        FailUrl.Add(uri);
                        failureCount++;
                    }
                    else
                    {
                        successfulCount++;
                    }
                    if (task != null)
                    {
                        task.CheckIsPause();
                        task.Title = "采集链接";
                        task.Message = String.Format("成功{0},失败{1},采集总数{2}", successfulCount.ToString(), failureCount.ToString(), uris.Count().ToString());
                    }

                    // This specific error message stops the whole run at once. The remaining
                    // links, the final task message and the failure callback are all skipped.
                    if (uri.Error == "如需采集请打开确认界面")
                    {
                        return;
                    }
                }
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = "采集链接";
                    task.Message = "任务结束!";
                }
                List<WishUri> error = uris.Where(p => p.State == UriState.Failure).ToList();
                if (error.Count() != 0 && ExcuteGatherFail != null)
                {
                    try
                    {
                       // The failure callback is queued on the UI dispatcher, so it runs on the UI
                       // thread after this method continues.
                       Application.Current.Dispatcher.BeginInvoke(ExcuteGatherFail, new object[] { error });
                      
                    }
                    catch(Exception ex)
                    {
                        MessageBoxHelper.ShowMessage("重试失败:" + ex.Message);
                    }
                }
            }
            else
            {
                // Reached when no links remain, for example when datas is empty or list links
                // yielded no products.
                MessageBoxHelper.ShowMessage("不支持此采集链接");
            }
        }

        /// <summary>
        /// Takes object and casts it to WishUri, so any other argument throws before the try block.
        /// Success depends on the bool returned by ProductBLL. An exception also records its
        /// message in Error.
        /// </summary>
        public void GatherItem(object obj)
        {
            var uri = (WishUri)obj;
            try
            {
                uri.State = UriState.Start;

                if (_proBLL.GatherWishProduct(uri.AbsoluteUri, _cookie))
                {
                    uri.State = UriState.Successful;
                }
                else
                {
                    uri.State = UriState.Failure;
                }
            }
            catch (Exception ex)
            {
                uri.Error = ex.Message;
                uri.State = UriState.Failure;
            }
        }

        public List<WishUri> GetPerUriByListUri(List<WishUri> listUriData, GTATask task)
        {
            List<WishUri> wishUris = new List<WishUri>();
            foreach (var uri in listUriData)
            {
                try
                {
                    // wishUris.Count is passed as the start of the progress count, so the shown
                    // total keeps rising across several merchant links.
                    foreach (var url in GetGatherUrl(uri.AbsoluteUri, wishUris.Count, task))
                    {
                        wishUris.Add(new WishUri(url, UriType.per));
                    }
                }
                catch (Exception ex)
                {
                    UserInterfaceFactory.Message.ShowMessage(String.Format("{0}\r\n{1}", ex.Message, uri.ToString()));
                    // If a merchant link fails, it is kept as a list-type entry so that it appears
                    // in the results.
                    wishUris.Add(new WishUri(uri.AbsoluteUri, UriType.list));
                    continue;
                }
            }
            return wishUris;
        }

        private bool _isCapture;

        /// <summary>
        /// The setter raises no PropertyChanged, so bindings are not refreshed when the flag
        /// changes.
        /// </summary>
        public bool IsCapture
        {
            get { return _isCapture; }
            set
            {
                if (_isCapture != value)
                {
                    _isCapture = value;
                }
            }
        }


        /// <summary>
        /// Receives the failed links at the end of ExecGather. It is replaced on each Capture.
        /// </summary>
        public Action<List<WishUri>> ExcuteGatherFail;
        public void Capture(WishUri[] datas, Action<List<WishUri>> excuteGatherFail)
        {
            // A second Capture while a task is still running is ignored. task_TaskCompleted clears
            // the flag.
            if (!IsCapture)
            {
                ExcuteGatherFail = excuteGatherFail;
                GTATask task = new GTATask("数据采集", new Action<WishUri[], GTATask>(ExecGather), true, true, new object[] { datas });
                TaskEngine.AddTask(task);
                task.TaskCompleted += task_TaskCompleted;
                IsCapture = true;
            }
        }

        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsCapture = false;
        }





        private List<string> GetGatherUrl(string url, int currentCount, GTATask task)
        {
            List<string> wishProducts = new List<string>();
            try
            {

                // One random number from 100 to 9999 is used for every page request of this
                // merchant.
                string uuid = new Random().Next(100, 10000).ToString();
                string query = reList.Match(url).Groups[1].Value.ToString().Split('#')[0];
                int count = 20;
                for (int i = 0; i < 1000; i++)
                {
                    // Pages of 20 are requested at offsets 0, 20, 40 and so on, for example
                    // "query=abc&count=20&start=40" on the third page, for at most 1000 pages.
                    var data = _proBLL.GetRequestString(WishUrl, String.Format(baseUrl, query, count, i * count), uuid);
                    // Paging stops at the first response that contains no product_id.
                    if (!reGetProductId.IsMatch(data))
                    {
                        break;
                    }
                    var matchCollection = reGetProductId.Matches(data);
                    int gatherCount = 0;
                    if (matchCollection.Count == 0)
                    {
                        break;
                    }
                    foreach (Match match in matchCollection)
                    {
                        var uri = "https://www.wish.com/product/" + match.Groups[1].Value.ToString();
                        // Product URLs are deduplicated, and only new ones raise currentCount.
                        if (!wishProducts.Contains(uri))
                        {
                            wishProducts.Add(uri);
                            currentCount++;
                        }
                        else
                        {
                            gatherCount++;
                            // Ends the inner loop when every match on this page has already been
                            // collected.
                            if (gatherCount == matchCollection.Count)
                            {
                                break;
                            }
                        }
                        task.CheckIsPause();
                        task.Title = "采集链接";
                        task.Message = String.Format("产品链接数量({0})", currentCount.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is shown with the URL, and the links collected so far are still
                // returned.
                MessageBoxHelper.ShowMessage(ex.Message + "\r\n" + url);
            }
            return wishProducts;
        }

        public List<WishUri> ConvertStringToWishUri(string perString, string listString)
        {
            try
            {
                List<WishUri> uris = new List<WishUri>();
                if (!String.IsNullOrWhiteSpace(perString))
                {
                    // Lines are split only on "\r\n". Empty lines are dropped, so "a\r\n\r\nb"
                    // gives two links, while lines separated by a bare "\n" stay joined.
                    foreach (var uri in perString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        uris.Add(new WishUri(uri, UriType.per));
                    }
                }
                if (!String.IsNullOrWhiteSpace(listString))
                {
                    foreach (string uri in listString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        uris.Add(new WishUri(uri, UriType.list));
                    }
                }
                // Single-product links come first and list links after them.
                return uris;
            }
            catch (Exception ex)
            {
                // An invalid address makes the Uri constructor throw. The method then returns null
                // instead of a partial list.
                MessageBoxHelper.ShowMessage(ex.Message);
                return null;
            }
        }


        List<WishUri> FailUrl { get; set; }


    }
}
