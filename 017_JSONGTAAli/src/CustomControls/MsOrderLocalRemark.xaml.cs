/*
 * Shows and edits an order's local remark, either as plain text or, when
 * OrderRemarkCustom.IsSupport is true, as a structured custom record with goods items, locks and
 * invoice export. The control's dependency properties (order, issue info and two business-logic
 * objects) pass their values straight into a private ViewModels instance, which serves as the
 * displayed content. Loading a new order or issue info sets the remark internally, without saving
 * it. A user edit, an explicit save or an auto-save from the custom record writes the remark back
 * through ThreadProxy, using either the issue logic or the order logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

using JSON.GTA.Ali.BLL;
using Microsoft.Win32;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsOrderLocalRemark.xaml 的交互逻辑
    /// </summary>
    public partial class MsOrderLocalRemark : UserControl
    {
        public MsOrderLocalRemark()
        {
            // The view model is set as the content before a template is chosen, so both templates
            // bind to the same object; the choice is fixed once, when the control is built.
            InitializeComponent();
            contentControl.Content = _viewModels = new ViewModels();
            if (OrderRemarkCustom.IsSupport)
            {
                contentControl.ContentTemplate = FindResource("CustomTemplate") as DataTemplate;
            }
            else
            {
                contentControl.ContentTemplate = FindResource("DefaultDataTemplate") as DataTemplate;
            }
        }

        private readonly ViewModels _viewModels;

        #region Order

        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register(
            "Order",
            typeof(AliOrder),
            typeof(MsOrderLocalRemark),
            new PropertyMetadata(null, OnOrderChanged)
        );

        private static void OnOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MsOrderLocalRemark @this = (MsOrderLocalRemark)d;
            // Forwards the new order to the view model, where it reloads the remark (unless issue
            // info is set) and refreshes the custom amount and rate.
            @this._viewModels.Order = e.NewValue as AliOrder;
        }

        #endregion

        #region IssueInfo

        public AliIssueInfo IssueInfo
        {
            get { return (AliIssueInfo)GetValue(IssueInfoProperty); }
            set { SetValue(IssueInfoProperty, value); }
        }

        public static readonly DependencyProperty IssueInfoProperty = DependencyProperty.Register(
            "IssueInfo",
            typeof(AliIssueInfo),
            typeof(MsOrderLocalRemark),
            new PropertyMetadata(null, OnIssueInfoChanged));

        private static void OnIssueInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MsOrderLocalRemark @this = (MsOrderLocalRemark)d;
            AliIssueInfo issueOrder = e.NewValue as AliIssueInfo;
            // Assigning issue info reloads the remark from the issue's LocalRemake, and that value
            // takes precedence over the order's own remark.
            @this._viewModels.IssueInfoOrder = issueOrder;
        }

        #endregion

        #region IssueOrderBLL
        public IssueOrderBLL IssueOrderBLL
        {
            get { return (IssueOrderBLL)GetValue(IssueOrderBLLProperty); }
            set { SetValue(IssueOrderBLLProperty, value); }
        }

        public static readonly DependencyProperty IssueOrderBLLProperty = DependencyProperty.Register(
            "IssueOrderBLL",
            typeof(IssueOrderBLL),
            typeof(MsOrderLocalRemark),
            new PropertyMetadata(null, OnIssueOrderBLLChanged)
        );

        private static void OnIssueOrderBLLChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MsOrderLocalRemark @this = (MsOrderLocalRemark)d;
            // When this is non-null, remark saves go through the issue logic by issue ID instead
            // of the order logic.
            @this._viewModels.IssueOrderBLL = e.NewValue as IssueOrderBLL;
        }

        #endregion

        #region MsOrderBLL



        public MSOrderBLL MsOrderBLL
        {
            get { return (MSOrderBLL)GetValue(MsOrderBLLProperty); }
            set { SetValue(MsOrderBLLProperty, value); }
        }

        public static readonly DependencyProperty MsOrderBLLProperty = DependencyProperty.Register(
            "MsOrderBLL",
            typeof(MSOrderBLL),
            typeof(MsOrderLocalRemark),
            new PropertyMetadata(null, OnOrderBLLChanged)
        );
        #endregion
        private static void OnOrderBLLChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MsOrderLocalRemark @this = (MsOrderLocalRemark)d;
            // Used for remark saves only while no IssueOrderBLL has been set.
            @this._viewModels.OrderBLL = e.NewValue as MSOrderBLL;
        }

        private void SaveModifyCustom_Click(object sender, RoutedEventArgs e)
        {
            // Serializes the custom record into LocalRemark, which persists it, and leaves edit
            // mode.
            _viewModels.SaveModifyCustom();
        }

        private void AddCustomItem_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.Custom != null)
            {
                _viewModels.Custom.AddItem();
            }
        }

        private void RemoveCustomItem_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.Custom != null)
            {
                Button button = (Button)sender;
                // Each remove button carries its goods item in Tag; a Tag of another type reaches
                // RemoveItem as null.
                _viewModels.Custom.RemoveItem(button.Tag as OrderRemarkCustomGoods);
            }
        }

        private void CancelCustom_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the custom record from the last saved remark, discarding the unsaved edits.
            _viewModels.CancelModifyCustom();
        }

        private void ModifyCustom_Click(object sender, RoutedEventArgs e)
        {
            // While IsModified is true, LocalRemark changes on the custom record no longer trigger
            // an automatic save.
            _viewModels.IsModified = true;
        }

        private void CopyGoods_Click(object sender, RoutedEventArgs e)
        {
            // Builds "goods^quantity" pairs joined by ';' with a trailing ';', e.g. items A×2 and
            // B×3 copy as "A^2;B^3;"; an empty list copies ";".
            List<string> gs = new List<string>();
            foreach (OrderRemarkCustomGoods g in _viewModels.Custom.Items)
            {
                gs.Add(g.Goods + "^" + g.Quantity);
            }
            ClipboardUtility.SetText(string.Join(";", gs) + ";");
        }

        private void CopyPrice_Click(object sender, RoutedEventArgs e)
        {
            // Same layout as the goods copy but with prices only, e.g. prices 1.5 and 2 copy as
            // "1.5;2;", in item order.
            List<string> gs = new List<string>();
            foreach (OrderRemarkCustomGoods g in _viewModels.Custom.Items)
            {
                gs.Add(g.Price.ToString());
            }
            ClipboardUtility.SetText(string.Join(";", gs) + ";");
        }

        private void DownloadInvoice_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Excel文件|*.xls";
            // Suggested name is INVOICE-, the custom record's internal number, a dash and the
            // order's country.
            dialog.FileName = "INVOICE-"+ _viewModels.Custom.InternalNo + "-" + _viewModels.Order.Country;
            if (dialog.ShowDialog() == true)
            {
                // A fresh invoice logic object is made for each download and kept in CustomData;
                // the Excel write runs through ThreadProxy with that object's callback.
                CustomData = new OrderRemarkCustomBLL();

                ThreadProxy.Execute<AliOrder, OrderRemarkCustom, string>(CustomData.DownloadInvoiceExcel, _viewModels.Order, _viewModels.Custom, dialog.FileName, CustomData.NoReturnValueCallback);
            }
        }

        private void LockThree_Click(object sender, RoutedEventArgs e)
        {
            // Only the main account may flip a lock; other accounts get a message and the flag
            // stays as it was.
            if (AppContext.IsMainAccount)
            {
                _viewModels.Custom.Lock3 = !_viewModels.Custom.Lock3;
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("非主账号操作无效");
            }
        }

        private void LockOne_Click(object sender, RoutedEventArgs e)
        {
            if (AppContext.IsMainAccount)
            {
                _viewModels.Custom.Lock1 = !_viewModels.Custom.Lock1;
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("非主账号操作无效");
            }
        }

        private void LockTwo_Click(object sender, RoutedEventArgs e)
        {
            if (AppContext.IsMainAccount)
            {
                _viewModels.Custom.Lock2 = !_viewModels.Custom.Lock2;
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("非主账号操作无效");
            }
        }

        /// <summary>
        /// Holds the logic object of the latest invoice download; it is replaced on each download.
        /// </summary>
        private OrderRemarkCustomBLL CustomData;

        /// <summary>
        /// Binding source for both templates. It holds the loaded order or issue, the text remark
        /// and the parsed custom record, and decides when a remark change must be persisted.
        /// </summary>
        class ViewModels : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private string _localRemark;
            public string LocalRemark
            {
                get { return _localRemark; }
                set
                {
                    // Only real changes go on; setting the same text again neither notifies nor
                    // saves.
                    if (_localRemark != value)
                    {
                        _localRemark = value;
                        OnPropertyChanged("LocalRemark");

                        UpdateLocalRemark();
                    }
                }
            }

            private bool _isInternalChanged;
            /// <summary>
            /// Skipped while SetLocalRemark is loading a value, so that opening an order does not
            /// write its own remark back. Archived orders are never written, and neither is text
            /// that CompareString counts as equal to the order's stored remark.
            /// </summary>
            private void UpdateLocalRemark()
            {
                if (!_isInternalChanged)
                {
                    if (Order != null && !Order.IsArchive && !CompareString(LocalRemark, Order.LocalRemark))
                    {
                        if (IssueOrderBLL != null)
                        {
                            // With issue logic present, the issue is updated by IssueID and its
                            // cached LocalRemake is set straight away, so that reloading the issue
                            // shows the new text.
                            ThreadProxy.Execute<long, string>(IssueOrderBLL.UpdateLocalRemark, IssueInfoOrder.IssueID, LocalRemark, NoReturnValueCallback);
                    
                            IssueInfoOrder.LocalRemake=LocalRemark;
                           
                        }
                        else
                        {
                            // Otherwise the order logic saves it against the order's current shop.
                            ThreadProxy.Execute<JSON.GTA.Entity.OnlineShop, AliOrder, string>(OrderBLL.UpdateLocalRemark, Order.CurrentShop, Order, LocalRemark, NoReturnValueCallback);
                            
                        }
                      
                    }
                }
            }

            /// <summary>
            /// Treats null and "" as equal, except that an empty strA always counts as different:
            /// clearing a remark to "" is saved even when the stored remark is null or empty. With
            /// strA null and strB "", the result is true.
            /// </summary>
            private static bool CompareString(string strA, string strB)
            {
                if (strA == "")
                {
                    return false;
                }
                else if (string.IsNullOrEmpty(strA) && string.IsNullOrEmpty(strB))
                {
                    return true;
                }
                else
                {
                    return strA == strB;
                }
            }

            private void NoReturnValueCallback(ThreadProxyCallbackResult result)
            {
                // Background save failures reach the user only as a message box; the view model's
                // state is not rolled back.
                if (result.HasError)
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }


            private AliOrder _order;
            public AliOrder Order
            {
                get { return _order; }
                internal set
                {
                    if (_order != value)
                    {
                        _order = value;
                        OnPropertyChanged("Order");

                        // When issue info is set it owns the remark, so a later order change does
                        // not overwrite it.
                        if (IssueInfoOrder == null)
                        {
                            SetLocalRemark(value == null ? null : value.LocalRemark);
                        }

                        if (Custom != null)
                        {
                            // Refreshes the amount and exchange rate of an existing custom record
                            // from the new order.
                            Custom.OrderAmount = decimal.Parse(_order == null ? null : _order.PayAmount.ToString());
                            Custom.Parities = setRate();
                        }
                    }
                }
            }
            private decimal setRate()
            {
                if (Order == null)
                    throw new Exception("该订单店铺未授权!");
                // A blank currency code falls back to USD before the rate lookup.
                string curCode = string.IsNullOrWhiteSpace(Order.CurrencyCode) ? "USD" : Order.CurrencyCode;
                return JSON.GTA.Utilities.RateHelper.Current.GetRate(curCode).Value;
            }
            private void SetLocalRemark(string localRemark)
            {
                // Raising this flag stops the LocalRemark setter from persisting the loaded value.
                // The custom record is rebuilt from the same text, so both views stay in step.
                _isInternalChanged = true;
                this.LocalRemark = localRemark;
                if (OrderRemarkCustom.IsSupport)
                {
                    Custom = OrderRemarkCustom.Create(localRemark);
                }
                _isInternalChanged = false;
            }

            private AliIssueInfo _issueInfoOrder;
            public AliIssueInfo IssueInfoOrder
            {
                get { return _issueInfoOrder; }
                internal set
                {
                    if (_issueInfoOrder != value)
                    {
                        _issueInfoOrder = value;
                        OnPropertyChanged("IssueInfoOrder");

                        // Null issue info clears the remark and, when supported, recreates the
                        // custom record from null.
                        SetLocalRemark(value == null ? null : value.LocalRemake);
                    }
                }
            }



            /// <summary>
            /// Remark writer used when IssueOrderBLL is null.
            /// </summary>
            public MSOrderBLL OrderBLL { get; internal set; }

            public IssueOrderBLL IssueOrderBLL { get; internal set; }


            private OrderRemarkCustom _custom;
            public OrderRemarkCustom Custom
            {
                get { return _custom; }
                set
                {
                    // Moves the change subscription from the old record to the new one, so only
                    // the current record can trigger auto-saves.
                    if (_custom != value)
                    {
                        if (_custom != null)
                        {
                            _custom.PropertyChanged -= this.Custom_PropertyChanged;
                        }

                        _custom = value;

                        if (_custom != null)
                        {
                            _custom.PropertyChanged += this.Custom_PropertyChanged;
                        }

                        OnPropertyChanged("Custom");
                    }
                }
            }

            private bool _isModified;
            public bool IsModified
            {
                get { return _isModified; }
                set
                {
                    if (_isModified != value)
                    {
                        _isModified = value;
                        OnPropertyChanged("IsModified");
                    }
                }
            }

            private void Custom_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Outside edit mode, a LocalRemark change on the custom record is saved at once;
                // in edit mode it waits for an explicit save.
                if (!IsModified)
                {
                    if (e.PropertyName == "LocalRemark")
                    {
                        SaveModifyCustom();
                    }
                }
            }

            internal void SaveModifyCustom()
            {
                if (Custom != null)
                {
                    // Goes through the public setter with the internal flag off, so the serialized
                    // text is persisted as well.
                    LocalRemark = Custom.ToString();
                    IsModified = false;
                }
            }

            internal void CancelModifyCustom()
            {
                if (Custom != null)
                {
                    // Captures the discarded record's remark before SetLocalRemark replaces Custom
                    // with one parsed from the saved text.
                    string oldValue = Custom.LocalRemark;
                    SetLocalRemark(LocalRemark);
                    IsModified = false;

                    // Runs after IsModified is cleared, so if the new record reports a LocalRemark
                    // change, Custom_PropertyChanged saves it.
                    Custom.LocalRemark = oldValue;
                }
            }
        }
    }
}
