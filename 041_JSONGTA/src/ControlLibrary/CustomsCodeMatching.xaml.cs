/*
 * Shows a dialog that pairs each Chinese product name with a customs (HS) code chosen from a
 * shared code list, and keeps a per-platform "do not remind" choice in a text file. The window
 * builds its view model first, and the view model hands Convert to ThreadProxy.Execute.
 * CallbackMethod then clears the waiting state and fills Data with one PlaceProductionEntiy for
 * each non-blank name. The confirm button closes the window with DialogResult true and the cancel
 * button closes it without. The reminder setting is read once after InitializeComponent and
 * rewritten whenever the checkbox is clicked.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.Exceptions;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 海关编码匹配
    /// </summary>
    public partial class CustomsCodeMatching : BaseWindow
    {
        /// <summary>
        /// Bound as the DataContext. It is created before the XAML is loaded, so the loading
        /// request is issued as soon as the window is constructed.
        /// </summary>
        private CustomsCodeMatchingViewModels viewModels;
        /// <summary>
        /// Full path of the reminder flag file inside the platform's settings folder, fixed per
        /// shop type in the constructor.
        /// </summary>
        private string configUrl;
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomsCodeMatching"/> class.
        /// </summary>
        public CustomsCodeMatching(string[] productNameCn, ShopType shopType)
        {

            // The view model is built before InitializeComponent, so its load is requested before
            // any control exists; the bindings pick up IsWaiting and Data later through
            // PropertyChanged.
            this.DataContext = (viewModels = new CustomsCodeMatchingViewModels(productNameCn));
            configUrl = Path.Combine(OnlineShop.GetPlatformSettingPath(shopType), "IsMatchingCustomsCode.txt");
            InitializeComponent();
            // ReadConfig must follow InitializeComponent because it sets the NoRemind checkbox,
            // which only exists once the XAML has been loaded.
            ReadConfig();
        }
        /// <summary>
        ///保存
        /// </summary>
        private void UpdateALL_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true, which is how the caller learns that the user confirmed.
            DialogResult = true;
        }
        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }

        private void NoRemind_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is passed as isRemind and WriteConfig stores its negation, so a
            // checked box writes "False".
            WriteConfig(NoRemind.IsChecked.GetValueOrDefault());
        }

        #region "保存提示配置"
        /// <summary>
        /// Writes "True" or "False" as the whole file content, storing the opposite of the
        /// argument; ReadConfig negates it again, so the same checkbox state comes back. Any I/O
        /// failure is swallowed and the setting is simply not saved.
        /// </summary>
        private void WriteConfig(bool isRemind = false)
        {
            try
            {
                File.WriteAllText(configUrl, (!isRemind).ToString());
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Restores the checkbox from the flag file. If the file cannot be read, the exception is
        /// swallowed before the checkbox is touched, so the box keeps its XAML default. If the file
        /// is read but its text is not a boolean, the box ends up unchecked.
        /// </summary>
        private void ReadConfig()
        {
            try
            {
                string value = File.ReadAllText(configUrl);
                NoRemind.IsChecked = false;
                bool outValue;
                if (bool.TryParse(value, out outValue))
                {
                    // Example: the file text "False" parses to false, so the box is checked, while
                    // "True" leaves it unchecked.
                    NoRemind.IsChecked = !outValue;
                }

            }
            catch (Exception )
            {

            }
        }
        #endregion
        /// <summary>
        /// 序列ListView
        /// </summary>
        public class CustomsCodeMatchingViewModels:INotifyPropertyChanged
        {
            /// <summary>
            /// 当属性改变的时候引发此事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 属性更改触发
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private List<int> _nonsupportProduct;
            /// <summary>
            /// 未填写产品ID列表
            /// </summary>
            public List<int> NonsupportProduct
            {
                get { return _nonsupportProduct; }
                set
                {
                    // Notifies only when a different list reference is assigned; changing items
                    // inside the same list raises nothing.
                    if (this._nonsupportProduct != value)
                    {
                        _nonsupportProduct = value;
                        this.OnPropertyChanged("NonsupportProduct");
                    }
                }
            }
            private bool _isWaiting;
            /// <summary>
            /// 是否正在等待中
            /// </summary>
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
            /// <summary>
            /// 等待信息
            /// </summary>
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
            private ObservableCollection<PlaceProductionEntiy> _data;
            public ObservableCollection<PlaceProductionEntiy> Data
            {
                get
                {
                    return _data;
                }
                set
                {
                    if (_data != value)
                    {
                        _data = value;
                        OnPropertyChanged("Data");
                    }
                }
            }

            /// <summary>
            /// Enters the waiting state at once, then passes Convert and the names to
            /// ThreadProxy.Execute. Inside this class, CallbackMethod is the only place that leaves
            /// the waiting state.
            /// </summary>
            public CustomsCodeMatchingViewModels(string[] productNameCn)
            {
                this.IsWaiting = true;
                this.WaitMessage = "加载数据中....";
                ThreadProxy.Execute(Convert, productNameCn, CallbackMethod, null);
            }
            /// <summary>
            /// Clears the waiting state on success and on error alike. On error it shows the
            /// message and leaves Data unchanged; otherwise it wraps the returned list in a new
            /// ObservableCollection, which replaces Data and notifies the bound list.
            /// </summary>
            private void CallbackMethod(ThreadProxyCallbackResult obj)
            {
                this.IsWaiting = false;
                this.WaitMessage = "";
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                this.Data = new ObservableCollection<PlaceProductionEntiy>(obj.Result as List<PlaceProductionEntiy>);
            }

            #region Methods
            /// <summary>
            /// 将产品名称转换成海关编码匹配数据
            /// </summary>
            public List<PlaceProductionEntiy> Convert(string[] aliProductItems)
            {
                List<PlaceProductionEntiy> result = new List<PlaceProductionEntiy>();
                List<int> nonsupport = new List<int>();
                // Blank or whitespace names are skipped, so the result can be shorter than the
                // input and its indexes need not line up with the input's.
                foreach (var item in aliProductItems)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        // Every entry wraps the same OnlineHsCodeData list in its own read-only
                        // view, so every row's dropdown offers the identical set of codes.
                        var values = JSON.GTA.BLL.OnlineHsCodeBLL.OnlineHsCodeData;
                        // The preselected code is the first one whose Name contains the product
                        // name as a substring. For example, the name "cotton" matches a code named
                        // "cotton shirt". With no match, SelectedHsCodeData stays null and the
                        // user has to pick a code.
                        var model = new PlaceProductionEntiy()
                        {
                            HsCodeData = new ReadOnlyCollection<HsCodeCommonModel>(values),
                            ProductNameCn = item,
                            SelectedHsCodeData = values.FirstOrDefault(o => o.Name.Contains(item))
                        };
                        result.Add(model);
                    }
                }
                this.NonsupportProduct = nonsupport;
                return result;
            }
            #endregion
        }
        /// <summary>
        /// One row of the matching list: a product name, the full code list for its dropdown, and
        /// the chosen code. Only ProductIDs, SelectedHsCodeData and HsCodeData raise
        /// PropertyChanged. ProductNameCn and CategoryID are plain auto-properties, so changing
        /// them after binding does not refresh the UI.
        /// </summary>
        public class PlaceProductionEntiy : INotifyPropertyChanged
        {

            /// <summary>
            /// 当属性改变的时候引发此事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 属性更改触发
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Gets or sets the product name cn.
            /// </summary>
            /// <value>
            /// The product name cn.
            /// </value>
            public string ProductNameCn { get; set; }

            /// <summary>
            /// Gets or sets the 类目ID路径.
            /// </summary>
            /// <value>
            /// The 类目ID路径.
            /// </value>
            public Int64 CategoryID { get; set; }
            /// <summary>
            /// Starts as an empty list, so ProductIDs is not null unless a caller assigns null.
            /// </summary>
            private List<int> _productIDs = new List<int>();

            /// <summary>
            /// Gets or sets the 产品ID集合.
            /// </summary>
            /// <value>
            /// The 产品ID集合.
            /// </value>
            public List<int> ProductIDs
            {
                get { return _productIDs; }
                set
                {
                    if (_productIDs != value)
                    {
                        _productIDs = value;
                        OnPropertyChanged("ProductIDs");
                    }
                }
            }
            private HsCodeCommonModel _selectedHsCodeData;
            /// <summary>
            /// 选中Hscode
            /// </summary>
            public HsCodeCommonModel SelectedHsCodeData
            {
                get
                {
                    return _selectedHsCodeData;
                }
                set
                {
                    // Compared by reference, so selecting the same code object again raises
                    // nothing.
                    if (_selectedHsCodeData != value)
                    {
                        _selectedHsCodeData = value;
                        OnPropertyChanged("SelectedHsCodeData");
                    }
                }
            }
            private ReadOnlyCollection<HsCodeCommonModel> _hsCodeData;
            /// <summary>
            /// Hscode集合
            /// </summary>
            public ReadOnlyCollection<HsCodeCommonModel> HsCodeData
            {
                get
                {
                    return _hsCodeData;
                }
                set
                {
                    if (_hsCodeData != value)
                    {
                        _hsCodeData = value;
                        OnPropertyChanged("HsCodeData");
                    }
                }
            }
        }
    }
}
