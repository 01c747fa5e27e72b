/*
 * Lets the user link a product to another SKU with a whole-number conversion ratio of at least 1.
 * One constructor fills a searchable, editable SKU combo box and uses the window as its own
 * binding source. The other shows one fixed SKU with its ratio and keeps a SeqId. SearchTxt
 * rebuilds the suggestion list on each new text. Save_Click validates the input, passes the work
 * to ThreadProxy and lets SaveCalback close the window or show the error.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryAddLinkage.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryAddLinkage : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// It is set only by the constructor that takes one fixed SKU; the other constructor leaves
        /// it 0.
        /// </summary>
        private readonly long SeqId;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The explicit add/remove accessors combine handlers into this delegate, and
        /// OnPropertyChanged invokes it.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="skus">产品SKU列表(数据源)</param>
        /// <param name="productId">原商品Id</param>
        /// <param name="hasChildProduct">原产品是否含有子产品</param>
        public InventoryAddLinkage(List<VirtualSku> skus, long productId, bool hasChildProduct)
        {
            HasChildProduct = hasChildProduct;
            this.Skus = skus;
            InitializeComponent();
            this.productId = productId;
            this.DataContext = this;
            // The combo box is made editable so the user can type. Its suggestions are an
            // ObservableCollection, so Clear and Add in SearchTxt update the list shown.
            cbxSku.IsEditable = true;
            cbxSku.ItemsSource = SpareSku = new ObservableCollection<VirtualSku>();
            // The default ratio is 1, the smallest value Save_Click accepts.
            txtConversionRatio.Text = "1";
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sku">关联SKU</param>
        /// <param name="seqId">SeqId</param>
        /// <param name="conversionRetion">转换倍数</param>
        public InventoryAddLinkage(string sku, long seqId, int conversionRetion)
        {
            // In this mode the combo box holds only the given SKU, already selected, and
            // DataContext is not set to the window.
            InitializeComponent();
            txtConversionRatio.Text = conversionRetion.ToString();
            var skuInfo = new VirtualSku() { Sku = sku };
            cbxSku.ItemsSource = new VirtualSku[] { skuInfo };
            cbxSku.SelectedItem = skuInfo;
            SeqId = seqId;
        }
        public List<VirtualSku> Skus { get; private set; }
        private string _searchTxt;
        /// <summary>
        /// Any new text triggers a rebuild unless it equals the selected SKU. That case happens
        /// when picking an item writes its SKU back as text, so the list the user just chose from
        /// is not refiltered.
        /// </summary>
        public string SearchTxt
        {
            get
            {
                return _searchTxt;
            }
            set
            {
                if (_searchTxt != value)
                {
                    _searchTxt = value;
                    OnPropertyChanged("SearchTxt");
                    var item = cbxSku.SelectedItem as VirtualSku;
                    if (item == null || item.Sku != value)
                    {
                        SpareSku.Clear();
                        SearchSku();
                    }
                }
            }
        }
        private void SearchSku()
        {
            IList<VirtualSku> list = null;
            if (!string.IsNullOrWhiteSpace(SearchTxt))
            {
                cbxSku.IsDropDownOpen = true;
                // This is a case-insensitive prefix match under the current culture, limited to
                // the first 10 hits in list order. For example, "ab" matches "ABC-01" but not
                // "XAB-01".
                list = Skus.Where(sku => sku.Sku.IndexOf(SearchTxt, StringComparison.CurrentCultureIgnoreCase) == 0).Take(10).ToList();
            }
            else
            {
                // Empty or whitespace text shows the first 10 SKUs without opening the drop-down.
                list = Skus.Take(10).ToList();
            }
            if (list != null)
            {
                foreach (var sku in list)
                {
                    SpareSku.Add(sku);
                }
            }
        }
        private ObservableCollection<VirtualSku> _spareSku;
        public ObservableCollection<VirtualSku> SpareSku
        {
            get
            {
                return _spareSku;
            }
            set
            {
                if (_spareSku != value)
                {
                    _spareSku = value;
                    OnPropertyChanged("SpareSku");
                }
            }
        }
        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }
        private string _waiting;
        public string Waiting
        {
            get
            {
                return _waiting;
            }
            set
            {
                if (_waiting != value)
                {
                    _waiting = value;
                    OnPropertyChanged("Waiting");
                }
            }
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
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
        /// The SKU must come from the list, because free text typed into the box is not an item.
        /// The ratio must parse as an integer and be at least 1, so "0", "1.5" and "" are all
        /// rejected with a message.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var sku = cbxSku.SelectedItem as VirtualSku;
            var conversionRatio = 0;
            if (sku == null)
            {
                ErrorMessage = "请选择要关联的产品";
                return;
            }
            if (!int.TryParse(txtConversionRatio.Text, out conversionRatio) || conversionRatio < 1)
            {
                ErrorMessage = "倍数必须是数字且大于等于1";
                return;
            }
            IsWaiting = true;
            Waiting = "正在保存中.....";
            // Sends the selected SKU's ProductId and the ratio to Save, with SaveCalback called
            // afterwards. IsWaiting stays true until the callback clears it.
            ThreadProxy.Execute<long, int, bool>(Save, sku.ProductId, conversionRatio, SaveCalback, null);
        }
        private long productId;
        /// <summary>
        /// 原产品是否含有子产品
        /// </summary>
        public bool HasChildProduct { get; set; }
        private bool Save(long selId, int conversionRatio)
        {
            return false;
        }
        /// <summary>
        /// On error the window stays open and shows the message. Otherwise DialogResult true closes
        /// it. The bool Save returned is not checked here.
        /// </summary>
        private void SaveCalback(ThreadProxyCallbackResult e)
        {
            IsWaiting = false;
            if (e.HasError)
            {
                ErrorMessage = e.Error.Message;
                return;
            }
            DialogResult = true;
        }
        /// <summary>
        /// Closes the window with a false result and saves nothing.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
