/*
 * View model for the ErrorShow window, exposing bindable properties through a hand-written
 * PropertyChanged event and validating Code through IDataErrorInfo. Loading and saving both go
 * through ThreadProxy.Execute: each call first sets IsWaiting and a wait message, and the work
 * calls the GTAErrorHelpClient. A callback then clears IsWaiting, shows any error in a message
 * box, and otherwise replaces the list or reloads it. The first load runs on the window's Loaded
 * event; later loads follow changes to PageIndex or PageSize and each successful save.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    public class ErrorShowViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The setters below call it only
        /// when the value actually changes, so assigning an equal value sends no notification and,
        /// for PageIndex and PageSize, triggers no reload.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private bool _isWaiting;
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

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }


        /// <summary>
        /// 可选的平台
        /// </summary>
        public List<ShopType> ShopTypes
        {
            get; private set;
        }

        private ShopType _shopTypePlatform;
        public ShopType ShopTypePlatform
        {
            get { return _shopTypePlatform; }
            set
            {
                if (_shopTypePlatform != value)
                {
                    _shopTypePlatform = value;
                    OnPropertyChanged("ShopTypePlatform");
                }
            }
        }

        /// <summary>
        /// 导航
        /// </summary>
        public List<NavigationMenus> NavigationMenuss
        {
            get; private set;
        }
        private NavigationMenus _navigationMenu;
        public NavigationMenus NavigationMenu
        {
            get { return _navigationMenu; }
            set
            {
                if (_navigationMenu != value)
                {
                    _navigationMenu = value;
                    OnPropertyChanged("NavigationMenu");
                }
            }
        }

        /// <summary>
        ///   错误提示类实体
        /// </summary>
        private ErrorHelp _errorHelpData;
        public ErrorHelp ErrorHelpData
        {
            get { return _errorHelpData; }
            set
            {
                if (_errorHelpData != value)
                {
                    _errorHelpData = value;
                    OnPropertyChanged("ErrorHelpData");
                }
            }
        }

        private ObservableCollection<ErrorHelp> _datas;
        public ObservableCollection<ErrorHelp> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value; OnPropertyChanged("Datas");
                }
            }
        }
        private int _pageCount;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged("PageCount");
                }
            }
        }
        private int _pageIndex = 1;
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged("PageIndex");
                    // A page index of 0 is stored and announced but loads nothing, so the current
                    // Datas stay on screen; any other new value fetches that page.
                    if (value != 0)
                        LoadDatas();
                }
            }
        }
        public int _pageSize = 50;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                    // A new page size reloads at once using the current PageIndex, which is not
                    // reset.
                    LoadDatas();
                }
            }
        }
        public string _code;
        public string Code
        {
            get { return _code; }
            set
            {
                if (_code != value)
                {
                    _code = value;
                    OnPropertyChanged("Code");
                }
            }
        }
        /// <summary>
        /// Service client obtained once in the constructor and shared by the save and load paths.
        /// </summary>
        GTAErrorHelpClient HelpClient;

        public ErrorShowViewModels(ErrorShow errorShow)
        {
            // Subscribing to Loaded defers the first LoadDatas until the window is shown, by which
            // time HelpClient below has been assigned.
            errorShow.Loaded += errorShow_Loaded;
            ErrorHelpData = new ErrorHelp();
            HelpClient = ApiClient.GetGTAErrorHelpClient();
            // Platform choices are a fixed list of nine ShopType values, while menu choices are
            // every value of NavigationMenus; both selections start at the first entry.
            ShopTypes = new List<ShopType>() { ShopType.Ali, ShopType.CNAlibaba, ShopType.DhGate, ShopType.Shopee, ShopType.TikTok, ShopType.Shopify, ShopType.OberloXX, ShopType.Amazon, ShopType.BigcartXX };
            NavigationMenuss = Enum.GetValues(typeof(NavigationMenus)).OfType<NavigationMenus>().ToList();
            NavigationMenu = NavigationMenuss.FirstOrDefault();
            ShopTypePlatform = ShopTypes.FirstOrDefault();
        }

        /// <summary>
        /// Replaces ErrorHelpData with a fresh ErrorHelp that copies four fields from the current
        /// entry: both messages, the help link and the remark. Because the object reference
        /// changes, the setter notifies and the bound fields refresh.
        /// </summary>
        public void Cread(long code)
        {
            ErrorHelp errorHelp = new ErrorHelp();
            errorHelp.ErrorMessageEn = ErrorHelpData.ErrorMessageEn;
            errorHelp.ErrorMessage = ErrorHelpData.ErrorMessage;
            errorHelp.HelpUrl = ErrorHelpData.HelpUrl;
            errorHelp.Remark = ErrorHelpData.Remark;
            ErrorHelpData = errorHelp;
        }

        public void SaveData(bool IsSave)
        {
            IsWaiting = true;
            WaitMessage = "正在处理……";
            // The work runs through ThreadProxy with SaveCallback, which reloads the current page
            // when no error is reported.
            ThreadProxy.Execute<bool>(
                state => { Save(IsSave); }, IsSave,
                SaveCallback, null);
        }

        private void SaveCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            // A null result ends the callback with only IsWaiting cleared.
            if (obj == null) return;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                LoadDatas();
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="IsSave">是否保存为新数据</param>

        private void Save(bool IsSave)
        {
            if (!IsSave)
                HelpClient.SaveErrorHelp(ErrorHelpData);

        }
        private void errorShow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDatas();
        }
        /// <summary>
        /// 读取数据信息
        /// </summary>
        public void LoadDatas()
        {
            IsWaiting = true;
            WaitMessage = "正在加载数据……";
            ThreadProxy.Execute<ListResult<ErrorHelp>>(
                () => { return _loadDatas(); },
                LoadDatasCallback,
                null);
        }

        private ListResult<ErrorHelp> _loadDatas()
        {
            // Requests the page numbered PageIndex holding up to PageSize items, passing null as
            // the third argument.
            var result = HelpClient.GetErrorHelpList(PageIndex, PageSize, null);
            return result;
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            if (obj == null) return;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The callback casts obj.Result back to the ListResult that _loadDatas returned; a
            // null result leaves Datas and PageCount unchanged.
            var result = (ListResult<ErrorHelp>)obj.Result;
            if (result != null)
            {
                // Datas is replaced by a new collection rather than refilled, so the setter raises
                // one notification for the whole page.
                Datas = new ObservableCollection<ErrorHelp>(result.Items);
                // A page count of 0 from the service is shown as 1, so an empty list still reads
                // as one page.
                PageCount = result.PageCount == 0 ? 1 : result.PageCount;
            }
        }

        /// <summary>
        /// 获取应用对象的错误消息。
        /// </summary>
        public string Error
        {
            // The object-level error is always empty; only per-property errors are reported.
            get { return string.Empty; }
        }

        /// <summary>
        /// 获取具有指定名称的属性的错误消息。
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Code")
                {
                    // A null Code also fails here, because null?.Length is null and that is not
                    // equal to 4; the returned message says the code must be four digits.
                    if (Code?.Length != 4)
                    {
                        return "编码的位数为四位";
                    }
                }
                return string.Empty;
            }
        }
    }
}
