/*
 * Runs a dialog for editing and storing default choices for warehouse orders. These cover a risk
 * price range and limit for each insurance item, a return option with an optional custom price,
 * and how parcels reach the warehouse: pickup, self delivery or an express. The window builds a
 * nested ViewModel that serves as its DataContext and does the work for the buttons; it seeds one
 * item per AliInsureConfiguration.Datas entry and, once the window has loaded, overlays whatever
 * DefaultItemHelper.Read returns. The pickup, self-delivery, express, return and Express setters
 * trigger one another, so the order in which they are assigned decides the final
 * OtherLogisticsName, IsEnable and CustomReturnPrice.
 */
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Views.Warehouse;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{

    /// <summary>
    /// DefaultItem.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultItem : BaseWindow
    {

        /// <summary>
        /// Kept alongside the view model's own copy; the handlers shown here never read this field.
        /// </summary>
        ReadOnlyCollection<WlbDomesticLogistics> _wlbDomesticLogisticses;

        ViewModel _viewModel;

        public DefaultItem(Dictionary<int, string> isReturnDic, ReadOnlyCollection<WlbDomesticLogistics> wlbDomesticLogisticses)
        {

            InitializeComponent();

            // The same ViewModel instance serves as the binding source and as the target of the OK
            // handler, so the handlers and the bindings see one shared state.
            this.DataContext = _viewModel = new ViewModel(this, isReturnDic, wlbDomesticLogisticses);
            cmbReturn.ItemsSource = isReturnDic;
            // The express combo hides the entry whose Id is -10000, but the view model keeps the
            // full list in Expresses, so IsSelfDelivery can still select that entry even though
            // the user cannot pick it here.
            cmbExpress.ItemsSource = wlbDomesticLogisticses.Where(o => o.Id != -10000);
            _wlbDomesticLogisticses = wlbDomesticLogisticses;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Error comes from the GetError extension on the view model; only when it is blank are
            // the per-item errors checked and the configuration saved.
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                // Distinct below collapses identical messages, so two items with the same error
                // produce a single line in the box.
                if (_viewModel.DefaultItems.Where(p => !string.IsNullOrWhiteSpace(p.Error)).IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage(string.Join("\r\n", _viewModel.DefaultItems.Where(p => !string.IsNullOrWhiteSpace(p.Error)).Select(o => o.Error).Distinct()));
                    return;
                }

                _viewModel.SaveConfig();
                // DialogResult is set after SaveConfig returns, whether or not the user accepted
                // its confirmation prompt.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // After the user confirms, the stored configuration is removed and the window closes
            // without setting DialogResult.
            if (MessageBoxHelper.ConfirmYesNo("是否确认删除当前配置"))
            {
                DefaultItemHelper.Delete();
                Close();
            }
        }

        private void High_Click(object sender, RoutedEventArgs e)
        {
            // Each of the three risk buttons opens the same RiskCountrys window modally and
            // differs only in the RiskType it passes.
            var window = new RiskCountrys(RiskType.高风险);
            window.ShowDialog();
        }

        private void Middle_Click(object sender, RoutedEventArgs e)
        {
            var window = new RiskCountrys(RiskType.中风险);
            window.ShowDialog();
        }

        private void Low_Click(object sender, RoutedEventArgs e)
        {
            var window = new RiskCountrys(RiskType.低风险);
            window.ShowDialog();
        }

        private void Hint_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed help page in the browser through WebUtility.
            WebUtility.OpenUrl(new Uri("https://sell.aliexpress.com/zh/__pc/wqYgLBsHTf.htm"));
        }

        /// <summary>
        /// Clearing the box writes null straight to the item held in the box's Tag, so an emptied
        /// field is stored as "no bound" and not as its last value. Tag must hold an
        /// OrderInsureConfigurationDefaultItem, or the cast yields null and the assignment throws.
        /// </summary>
        private void TextBoxMin_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (sender as TextBox);
            if (string.IsNullOrWhiteSpace(box.Text))
            {
                (box.Tag as OrderInsureConfigurationDefaultItem).MinRiskPrice = null;
            }
        }

        /// <summary>
        /// Mirrors TextBoxMin_TextChanged for the upper bound: blank text sets MaxRiskPrice to null
        /// on the item in Tag.
        /// </summary>
        private void TextBoxMax_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (sender as TextBox);
            if (string.IsNullOrWhiteSpace(box.Text))
            {
                (box.Tag as OrderInsureConfigurationDefaultItem).MaxRiskPrice = null;
            }
        }

        /// <summary>
        /// Holds every editable value of the dialog. Its setters raise PropertyChanged only when
        /// the value really changes, and several of them reset related properties, so the order of
        /// assignment matters.
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            string[] _currency;

            /// <summary>
            /// Fixed to two entries by the constructor.
            /// </summary>
            public string[] Currencys
            {
                get { return _currency; }
                set
                {
                    if (_currency != value)
                    {
                        _currency = value;
                        this.OnPropertyChanged("Currencys");
                    }
                }
            }

            List<OrderInsureConfigurationDefaultItem> _defaultItems;

            /// <summary>
            /// Replaced as a whole list when a stored configuration loads. Edits made to single
            /// items do not raise a change for this property.
            /// </summary>
            public List<OrderInsureConfigurationDefaultItem> DefaultItems
            {
                get { return _defaultItems; }
                set
                {
                    if (_defaultItems != value)
                    {
                        _defaultItems = value;
                        this.OnPropertyChanged("DefaultItems");
                    }
                }
            }

            DefaultItem _ower;
            public QuickTemplateBLL RuleBLL { get; private set; }
            /// <summary>
            /// Nothing is read from storage here; the hard-coded list built below is what shows if
            /// DefaultItemHelper.Read returns null, and GetDefaultItem replaces it otherwise.
            /// </summary>
            public ViewModel(DefaultItem ower, Dictionary<int, string> isReturnDic, ReadOnlyCollection<WlbDomesticLogistics> wlbDomesticLogisticses)
            {
                _ower = ower;
                this.Currencys = new string[] { "CNY", "USD" };

                var list = new List<OrderInsureConfigurationDefaultItem>();

                for (int i = 0; i < AliInsureConfiguration.Datas.Count(); i++)
                {
                    var item = new OrderInsureConfigurationDefaultItem();
                    item.InsureName = AliInsureConfiguration.Datas[i].InsureName;
                    item.NoteText = AliInsureConfiguration.Datas[i].NoteText;
                    // Both flags are derived from the entry's Country collection. For example,
                    // IsCanInsure takes the result of IsEmptyAndGreaterThanZero over the countries
                    // whose ValueGuarantee passes the same check.
                    item.IsTheReverse = AliInsureConfiguration.Datas[i].Country.Where(o => o.IsTheReverse.IsEmptyAndGreaterThanZero()).IsEmptyAndGreaterThanZero();
                    item.IsCanInsure = AliInsureConfiguration.Datas[i].Country.Where(o => o.ValueGuarantee.IsEmptyAndGreaterThanZero()).IsEmptyAndGreaterThanZero();

                    list.Add(item);
                }

                this.DefaultItems = list;
                _returnDic = isReturnDic;
                _expresses = wlbDomesticLogisticses;
                RuleBLL = QuickTemplateBLL.CreateInstances();
                // Loading the stored configuration is deferred until the owner window raises
                // Loaded.
                _ower.Loaded += _ower_Loaded;
            }

            void _ower_Loaded(object sender, RoutedEventArgs e)
            {
                GetDefaultItem();
            }



            /// <summary>
            /// 获取
            /// </summary>
            void GetDefaultItem()
            {
                var defaultitem = DefaultItemHelper.Read();
                if (defaultitem != null)
                {
                    try
                    {
                        ReturnValue = defaultitem.ReturnValue;
                        this.IsPick = defaultitem.IsPick;
                        if (ReturnValue != null && ReturnValue == "2")
                        {
                            IsShow = true;
                            CustomReturnPrice = defaultitem.CustomReturnPrice;
                        }
                        // A stored OtherLogisticsName equal to the self-delivery string turns on
                        // IsSelfDelivery; otherwise IsExpress is set only when pickup is off. Any
                        // other stored name is not copied back into OtherLogisticsName or Express.
                        if (defaultitem.OtherLogisticsName == "自送")
                            this.IsSelfDelivery = true;
                        else if (!this.IsPick)
                            this.IsExpress = true;
                        this.DefaultItems = defaultitem.DefaultItems;
                    }
                    catch
                    {
                        // If any assignment throws, the stored file is deleted and the user is
                        // asked to save again. Values applied before the failure stay in the view
                        // model.
                        DefaultItemHelper.Delete();
                        MessageBoxHelper.ShowDialogMessage("配置文件错误，请重新保存下配置");
                    }

                }
            }


            /// <summary>
            /// 保存
            /// </summary>
            public void SaveConfig()
            {
                if (MessageBoxHelper.ConfirmYesNo("是否确认当前为默认选项"))
                {
                    foreach (var item in DefaultItems)
                    {
                        if (item.IsCustom)
                        {
                            if (!item.MinRiskPrice.HasValue && !item.MaxRiskPrice.HasValue && !item.Insurancelimit.HasValue)
                            {
                                item.IsCustom = false;
                            }
                        }
                    }

                    var defaultitem = new WarehouseOrderDefaultItem()
                    {
                        DefaultItems = DefaultItems,
                        IsPick = this.IsPick,
                        OtherLogisticsName = this.IsSelfDelivery ? "自送" : this.Express?.Code,
                        ReturnValue = ReturnValue
                    };

                    // The custom price is kept only for return option "2"; any other choice stores
                    // 0, so a price typed earlier is discarded.
                    defaultitem.CustomReturnPrice = ReturnValue == "2" ? CustomReturnPrice : 0;

                    DefaultItemHelper.Save(defaultitem);
                }
            }


            bool _isPick;

            /// <summary>
            /// Turning pickup on selects the Express entry with Id -1, which sets IsEnable and
            /// clears OtherLogisticsName; the pickup name is assigned afterwards so that clearing
            /// does not wipe it. Turning it off sets the name to null.
            /// </summary>
            public bool IsPick
            {
                get { return _isPick; }
                set
                {
                    if (_isPick != value)
                    {
                        _isPick = value;
                        this.OnPropertyChanged("IsPick");
                        if (value)
                        {
                            this.Express = Expresses.FirstOrDefault(s => s.Id == -1);
                            this.OtherLogisticsName = "上门揽收";
                        }
                        else
                        {
                            this.OtherLogisticsName = null;
                        }
                    }
                }
            }

            bool _isSelfDelivery;
            /// <summary>
            /// 用户自送
            /// </summary>
            public bool IsSelfDelivery
            {
                get { return _isSelfDelivery; }
                set
                {
                    if (_isSelfDelivery != value)
                    {
                        _isSelfDelivery = value;
                        this.OnPropertyChanged("IsSelfDelivery");
                        if (value)
                        {
                            this.Express = Expresses.FirstOrDefault(s => s.Id == -10000);

                        }
                        else
                        {
                            this.OtherLogisticsName = null;
                        }
                    }
                }
            }

            bool _isExpress;

            /// <summary>
            /// Any change to this flag, on or off, clears OtherLogisticsName to an empty string.
            /// </summary>
            public bool IsExpress
            {
                get { return _isExpress; }
                set
                {
                    if (_isExpress != value)
                    {
                        _isExpress = value;
                        this.OnPropertyChanged("IsExpress");
                        this.OtherLogisticsName = string.Empty;
                    }
                }
            }

            bool _isShow;

            /// <summary>
            /// 其他退件选项
            /// </summary>
            public bool IsShow
            {
                get { return _isShow; }
                set { if (_isShow != value) { _isShow = value; this.OnPropertyChanged("IsShow"); } }
            }

            bool _isShowExpress;

            /// <summary>
            /// 其他快递
            /// </summary>
            public bool IsShowExpress
            {
                get { return _isShowExpress; }
                set { if (_isShowExpress != value) { _isShowExpress = value; this.OnPropertyChanged("IsShowExpress"); } }
            }


            bool _isEnable;

            /// <summary>
            /// True only while the selected Express has Id -1; the Express setter decides this.
            /// </summary>
            public bool IsEnable
            {
                get { return _isEnable; }
                set { if (_isEnable != value) { _isEnable = value; this.OnPropertyChanged("IsEnable"); } }
            }

            string _otherLogisticsName;
            /// <summary>
            /// 其他快递
            /// </summary>
            public string OtherLogisticsName
            {
                get { return _otherLogisticsName; }
                set { if (_otherLogisticsName != value) { _otherLogisticsName = value; this.OnPropertyChanged("OtherLogisticsName"); } }
            }

            //默认其他退件
            string _returnValue;
            /// <summary>
            /// Every change hides the custom price option and resets CustomReturnPrice to 0. Only
            /// the value "2" shows it again, so the user must re-enter the price after switching
            /// back to "2".
            /// </summary>
            public string ReturnValue
            {
                get { return _returnValue; }
                set
                {
                    if (_returnValue != value)
                    {
                        _returnValue = value;
                        this.OnPropertyChanged("ReturnValue");
                        IsShow = false;
                        CustomReturnPrice = 0;
                        if (value != null && value == "2")
                        {
                            IsShow = true;
                        }
                    }
                }
            }

            Dictionary<int, string> _returnDic;
            public Dictionary<int, string> ReturnDic
            {
                get { return _returnDic; }
                set { if (_returnDic != value) { _returnDic = value; OnPropertyChanged("ReturnDic"); } }
            }

            ReadOnlyCollection<WlbDomesticLogistics> _expresses;
            public ReadOnlyCollection<WlbDomesticLogistics> Expresses
            {
                get { return _expresses; }
                set { if (_expresses != value) { _expresses = value; this.OnPropertyChanged("Expresses"); } }
            }

            WlbDomesticLogistics _express;
            /// <summary>
            /// A change first sets IsEnable to false and OtherLogisticsName to empty, then
            /// re-enables only for Id -1. A null value leaves both reset.
            /// </summary>
            public WlbDomesticLogistics Express
            {
                get { return _express; }
                set
                {
                    {
                        if (_express != value)
                        {
                            _express = value;
                            this.OnPropertyChanged("Express");
                            IsEnable = false;
                            OtherLogisticsName = string.Empty;
                            if (value != null)
                            {
                                if (value.Id == -1)
                                {
                                    IsEnable = true;
                                }
                            }
                        }
                    }
                }
            }

            decimal? _customReturnPrice;
            /// <summary>
            /// 自定义运费金额
            /// </summary>
            public decimal? CustomReturnPrice
            {
                get { return _customReturnPrice; }
                set
                {
                    if (_customReturnPrice != value)
                    {
                        _customReturnPrice = value;

                        OnPropertyChanged("CustomReturnPrice");
                    }
                }
            }




            /// <summary>
            /// Computed through the GetError extension from the IDataErrorInfo view of this object.
            /// </summary>
            public string Error
            {
                get { return (this as IDataErrorInfo).GetError(); }
            }

            /// <summary>
            /// Returns empty for every column, so no single binding reports a validation error;
            /// checks run only through Error and the per-item Error values.
            /// </summary>
            public string this[string columnName]
            {
                get { return string.Empty; }
            }
        }
    }
}
