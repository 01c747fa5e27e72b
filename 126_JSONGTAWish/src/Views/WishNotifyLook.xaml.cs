/*
 * Window for browsing Wish shop notifications page by page, with a type picker, paging buttons and
 * a details panel. WishNotifyViewModels holds the state. Changing the shop or notification type
 * resets to page 0 and calls initLoad, which fetches one page through ThreadProxy.Execute and
 * applies it in LoadDatasCallback. IsWaiting stays true from initLoad until the callback; the
 * setters skip new loads while it is set, and the window refuses to close. Hyperlinks either open
 * an http or https address or show the notification in the displayContent panel, depending on the
 * selected type.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.ViewModels;
using JSON.GTA.Wish.Entity;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Utilities;
using System.Windows.Documents;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Navigation;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// WishNotifyLook.xaml 的交互逻辑
    /// </summary>
    public partial class WishNotifyLook : BaseWindow
    {
        private WishNotifyViewModels _viewModels;

        public WishNotifyLook()
        {
            InitializeComponent();
            this.notifyType.ItemsSource = Enum.GetValues(typeof(NotifyType));
            DataContext = _viewModels = new WishNotifyViewModels();
        }

        /// <summary>
        /// Closing is cancelled with a message while IsWaiting is true, i.e. between initLoad and
        /// its callback.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_viewModels.IsWaiting)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage(lang.PleaseBePatient);
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Pages start at 0, so on the first page the click only shows a message and loads nothing.
        /// </summary>
        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.CurrentPage > 0)
            {
                _viewModels.CurrentPage--;
                _viewModels.initLoad();
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.AlreadyOnePage);
            }
        }

        /// <summary>
        /// No upper bound is checked here. If the next page comes back empty, LoadDatasCallback
        /// steps CurrentPage back and reports there is nothing more.
        /// </summary>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.CurrentPage++;
            _viewModels.initLoad();
        }

        private void LookDetails_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Save shows and Cancel hides the displayContent panel; neither touches the data.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            displayContent.Visibility = System.Windows.Visibility.Visible;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            displayContent.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only absolute http or https addresses go to Process.Start, which opens them with the
        /// system's default handler. Any other URI is ignored, and the event is marked handled in
        /// both cases.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (IsWebUri(e.Uri))
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// An absolute https URI passes; a relative URI or a file: or mailto: scheme returns false.
        /// </summary>
        private static bool IsWebUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Each link's Tag holds its WishNotify. For Infractions, the notification's Url is parsed
        /// as an absolute address and opened only if it is http or https. For the other types, the
        /// notification becomes the content of displayContent, which is then shown.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                var notify = hyperlink.Tag as WishNotify;
                if (_viewModels.SelectNotifyType == NotifyType.Infractions)
                {
                    Uri uri;
                    if (Uri.TryCreate(notify.Url, UriKind.Absolute, out uri) && IsWebUri(uri))
                        Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
                    e.Handled = true;
                }
                else
                {
                    displayContent.Content = notify;
                    displayContent.Visibility = System.Windows.Visibility.Visible;
                }
            }

        }
    }

    /// <summary>
    /// Its setters raise PropertyChanged only when the value really changes, and some of them also
    /// reset the page or start a reload.
    /// </summary>
    class WishNotifyViewModels : INotifyPropertyChanged
    {
        private string _message;
        private bool _isWaiting;
        private WishShop _selectShop;
        private NotifyType _selectNotifyType;
        private System.Windows.Visibility _paging;
        private ObservableCollection<WishNotify> _datas;
        private int _currentPage;
        private bool _previousIsEnabled;
        /// <summary>
        /// Defaults to 20. It is only exposed for binding and is not passed to the load call.
        /// </summary>
        private int _pageSize=20;

        public WishNotifyViewModels()
        {
            // Both BLLs are created before SelectShop is assigned, because that setter can start a
            // load that uses NotifyBLL.
            NotifyBLL = NotifyBLL.CreateInstance(AppContext.CurrentShop);
            ShopBLL = ShopBLL.CreateInstance(AppContext.CurrentShop);

            // The first enabled shop, if any, resets to page 0 and starts the first load. The type
            // assignment after it reloads only if the type differs and IsWaiting is false by then.
            this.SelectShop = this.ShopBLL.EnableShop.FirstOrDefault();
            SelectNotifyType = NotifyType.Notify;
        }

        /// <summary>
        /// IsWaiting is raised before the call starts, so the setters and OnClosing treat the load
        /// as pending at once.
        /// </summary>
        public void initLoad()
        {
            this.IsWaiting = true;
            this.Message = "正在加载Wish数据...";
            ThreadProxy.Execute<WishShop, int, WishNotify[]>(LoadDatas, this.SelectShop, this.CurrentPage, LoadDatasCallback);
        }

        /// <summary>
        /// Errors are shown as a message. A non-empty page replaces Datas with a new collection. An
        /// empty page clears the list on page 0 and otherwise steps back one page: moving from page
        /// 3 to an empty page 4 returns CurrentPage to 3, and page 3's rows stay shown. IsWaiting
        /// is cleared in every case.
        /// </summary>
        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                var datas = obj.Result as WishNotify[];
                if (datas != null && datas.Count() != 0)
                {
                    this.Datas = new ObservableCollection<WishNotify>(datas);
                }
                else
                {
                    if (this.CurrentPage == 0)
                        this.Datas = null;
                    else
                        this.CurrentPage--;

                    MessageBoxHelper.ShowMessage(lang.NoGetMoreWishTicket);
                }
            }

            this.IsWaiting = false;
        }

        /// <summary>
        /// The notification type is read when the call runs rather than passed in.
        /// </summary>
        private WishNotify[] LoadDatas(WishShop shop, int CurrentPage)
        {
            return NotifyBLL.GetNotifications(shop, CurrentPage, this.SelectNotifyType);
        }

        public NotifyBLL NotifyBLL { get; private set; }
        public ShopBLL ShopBLL { get; private set; }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// A new shop always resets to page 0. The reload is skipped while another load is pending
        /// or when the shop is null.
        /// </summary>
        public WishShop SelectShop
        {
            get { return _selectShop; }
            set
            {
                if (_selectShop != value)
                {
                    _selectShop = value;
                    OnPropertyChanged("SelectShop");
                    CurrentPage = 0;
                    if (!IsWaiting && value != null)
                        this.initLoad();
                }
            }
        }

        /// <summary>
        /// The page reset and reload happen only when no load is pending. Paging is visible for
        /// Notify and Infractions and collapsed for every other type.
        /// </summary>
        public NotifyType SelectNotifyType
        {
            get { return _selectNotifyType; }
            set
            {
                if (_selectNotifyType != value)
                {
                    _selectNotifyType = value;
                    OnPropertyChanged("SelectNotifyType");
                    if (!IsWaiting)
                    {
                        CurrentPage = 0;
                        this.initLoad();
                    }
                    if (this.SelectNotifyType == NotifyType.Notify || this.SelectNotifyType == NotifyType.Infractions)
                        Paging = System.Windows.Visibility.Visible;
                    else
                        Paging = System.Windows.Visibility.Collapsed;
                }
            }
        }

        public System.Windows.Visibility Paging
        {
            get
            {
                return _paging;
            }
            set
            {
                if (_paging != value)
                {
                    _paging = value;
                    OnPropertyChanged("Paging");
                }
            }
        }


        public ObservableCollection<WishNotify> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                }
            }
        }

        /// <summary>
        /// 当前页码，起始=0
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    OnPropertyChanged("CurrentPage");
                    // PreviousIsEnabled tracks the page: false on page 0, true on any other value.
                    if (value == 0)
                    {
                        PreviousIsEnabled = false;
                    }
                    else
                    {
                        PreviousIsEnabled = true;
                    }

                }
            }
        }

        public bool PreviousIsEnabled
        {
            get { return _previousIsEnabled; }
            set
            {
                if (_previousIsEnabled != value)
                {
                    _previousIsEnabled = value;
                    OnPropertyChanged("PreviousIsEnabled");
                }
            }
        }
    }
}
