/*
 * User control that shows the process entries of an issue (buyer, seller and platform solution
 * lists) and loads the order the issue belongs to. Setting the IssueOrder dependency property
 * pushes the issue into a private view model and rebuilds the entry list. The view model's
 * IssueOrder setter also starts a ThreadProxy fetch of the related order, and its callback drops
 * results for an issue that has since been replaced. The list merges the solution lists of the
 * ticked member types and sorts them by creation time; a selection change on issueType rebuilds
 * it. Click handlers record function use and open dialogs to accept or save a solution, copy entry
 * text to the clipboard, or open a translator.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// IssueInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class IssueInfoControl : UserControl
    {
        /// <summary>
        /// Created once in the constructor; the IssueOrder change callback and the issueType
        /// handler both write into it.
        /// </summary>
        private readonly IssueInfoControlViewModel _viewModel;

        public IssueInfoControl()
        {
            InitializeComponent();
            // Only mainGrid gets the view model as DataContext, so bindings inside it resolve
            // against the view model rather than the control.
            mainGrid.DataContext = _viewModel = new IssueInfoControlViewModel();
            issueType.SelectionChanged += issueType_Selected;
        }

        #region 属性

        public IssueOrderBLL IssueOrderBLL
        {
            get { return (IssueOrderBLL)GetValue(IssueOrderBLLProperty); }
            set { SetValue(IssueOrderBLLProperty, value); }
        }

        public static readonly DependencyProperty IssueOrderBLLProperty =
            DependencyProperty.Register("IssueOrderBLL", typeof(IssueOrderBLL), typeof(IssueInfoControl), new PropertyMetadata(null));

        public AliIssueInfo IssueOrder
        {
            get { return (AliIssueInfo)GetValue(IssueOrderProperty); }
            set { SetValue(IssueOrderProperty, value); }
        }

        public static readonly DependencyProperty IssueOrderProperty =
            DependencyProperty.Register("IssueOrder", typeof(AliIssueInfo), typeof(IssueInfoControl), new PropertyMetadata(null, new PropertyChangedCallback(OnIssueOrderChanged)));

        /// <summary>
        /// The view model's IssueOrder must be set before InitData so the list is built from the
        /// new issue. A null value clears CurrentOrder and leaves Items empty.
        /// </summary>
        private static void OnIssueOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var order = e.NewValue as AliIssueInfo;
            var control = d as IssueInfoControl;
            control._viewModel.IssueOrder = order;
            control._viewModel.InitData();
        }

        #endregion

        /// <summary>
        /// The hyperlink's Tag carries the process entry. Usage is recorded even when the Tag is
        /// not an AliIssueProcessDTO, in which case no dialog opens.
        /// </summary>
        private void AcceptIssue_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueAcceptSolution, default(DateTime?));
            var process = ((Hyperlink)sender).Tag as AliIssueProcessDTO;
            if (process != null)
            {
                var agreeWindow = new IssueAgree(process);
                agreeWindow.ShowDialog();
            }
        }

        /// <summary>
        /// The Tag is cast with as and passed on without a null check, so the save dialog receives
        /// null when the Tag is not an AliIssueProcessDTO.
        /// </summary>
        private void SolutionSave_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueSaveSolution, default(DateTime?));
            var saveWindow = new IssueSolutionSave(((Hyperlink)sender).Tag as AliIssueProcessDTO);
            saveWindow.ShowDialog();
        }

        /// <summary>
        /// Reruns InitData so the list follows the current IsSelected flags of the member types.
        /// </summary>
        private void issueType_Selected(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.InitData();
        }

        /// <summary>
        /// Copies the selected entries, or every entry in ItemsSource when none is selected, one
        /// per line. Example: entries "a" and "b" give "a" + Environment.NewLine + "b".
        /// </summary>
        private void CopyIssueContent_Click(object sender, RoutedEventArgs e)
        {
            var contents = new List<string>();
            if (issueProcess.SelectedItems.Count > 0)
            {
                foreach (AliIssueProcessDTO item in issueProcess.SelectedItems)
                {
                    contents.Add(item.Content);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, contents));
            }
            else
            {
                foreach (AliIssueProcessDTO item in issueProcess.ItemsSource)
                {
                    contents.Add(item.Content);
                }
            }
            if (contents.Any())
            {
                ClipboardUtility.SetText(string.Join(Environment.NewLine, contents));
            }
        }

        /// <summary>
        /// The clicked ImageButton's Tag string is the text handed to the translator dialog.
        /// </summary>
        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            var button = e.Source as ImageButton;
            var translator = new TranslatorTools(button.Tag as string);
            translator.ShowDialog();
        }

        private class IssueInfoControlViewModel : INotifyPropertyChanged
        {
            public IssueInfoControlViewModel()
            {
                // At construction IssueOrder is still null, so the InitData call here only clears
                // Items.
                _issueOrderBLL = IssueOrderBLL.CreateInstance();
                this.IssueOrderBLL = IssueOrderBLL.CreateInstance();
                this.SetIssueTypes();
                this.InitData();
            }
            /// <summary>
            /// Adds one IssueTypes per MenberType value, all ticked, so every solution list shows
            /// until one is unticked.
            /// </summary>
            private void SetIssueTypes()
            {
                foreach (MenberType o in Enum.GetValues(typeof(MenberType)))
                {
                    var type = new IssueTypes();
                    type.IssueMenberType = o;
                    type.IsSelected = true;
                    this.SelectIssueTypes.Add(type);
                }
            }

            #region issueorder

            private IssueOrderBLL _issueOrderBLL;

            public IssueOrderBLL IssueOrderBLL
            {
                get { return _issueOrderBLL; }
                set
                {
                    if (_issueOrderBLL != value)
                    {
                        _issueOrderBLL = value;
                        OnPropertyChanged("IssueOrder");
                    }
                }
            }

            #endregion

            #region property changed

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged = null;

            /// <summary>
            /// Handlers are kept in a private delegate field that OnPropertyChanged invokes
            /// directly.
            /// </summary>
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

            #endregion

            #region IssueOrder

            /// <summary>
            /// 当前IssueOrder
            /// </summary>
            private AliIssueInfo _issueOrder = null;

            /// <summary>
            /// Assigning the same instance again does nothing. A new value clears CurrentOrder, and
            /// a non-null one sets IsWaiting and starts GetRelatedOrder with the issue as both the
            /// argument and the callback tag.
            /// </summary>
            public AliIssueInfo IssueOrder
            {
                get { return _issueOrder; }
                set
                {
                    if (_issueOrder != value)
                    {
                        _issueOrder = value;
                        OnPropertyChanged("IssueOrder");
                        this.CurrentOrder = null;
                        if (value != null)
                        {
                            this.IsWaiting = true;
                            ThreadProxy.Execute<AliIssueInfo, AliOrder>(GetRelatedOrder, value, GetRelatedOrderCallback, value);
                        }
                    }
                }
            }

            /// <summary>
            /// Work function handed to ThreadProxy.Execute; it looks up the order detail by the
            /// issue's shop and order ID.
            /// </summary>
            private AliOrder GetRelatedOrder(AliIssueInfo issueOrder)
            {
                return this._issueOrderBLL.GetIssueOrderDetail(issueOrder.CurrentShop, issueOrder.OrderID);
            }

            private List<IssueTypes> _selectIssueTypes = new List<IssueTypes>();

            public List<IssueTypes> SelectIssueTypes
            {
                get { return _selectIssueTypes; }
                set
                {
                    if (_selectIssueTypes != value)
                    {
                        _selectIssueTypes = value;
                        OnPropertyChanged("SelectIssueTypes");
                    }
                }
            }

            /// <summary>
            /// Reference comparison with the tag drops results for an issue that was replaced while
            /// fetching, and leaves IsWaiting for the newer request. Setting IssueOrder to the tag
            /// again is a no-op because of the setter's equality check, so no second fetch starts.
            /// </summary>
            private void GetRelatedOrderCallback(ThreadProxyCallbackResult result)
            {
                //检验货物单是否已经更改
                if (result.Tag == IssueOrder)
                {
                    this.IsWaiting = false;

                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        this.IssueOrder = result.Tag as AliIssueInfo;
                        this.CurrentOrder = result.Result as AliOrder;
                    }
                }
            }

            #endregion

            #region CurrentOrder

            /// <summary>
            /// True from the start of a fetch until its matching callback runs.
            /// </summary>
            private bool _isWaiting = false;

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
            /// 当前订单(如果是合并订单, 显示合并后的订单)
            /// </summary>
            private AliOrder _currentOrder = null;

            /// <summary>
            /// HasOrder and IsMergeOrder are computed from CurrentOrder and have no setters, so
            /// their change notifications are raised here.
            /// </summary>
            public AliOrder CurrentOrder
            {
                get { return _currentOrder; }
                set
                {
                    if (_currentOrder != value)
                    {
                        _currentOrder = value;
                        OnPropertyChanged("CurrentOrder");
                        OnPropertyChanged("HasOrder");
                        OnPropertyChanged("IsMergeOrder");
                    }
                }
            }

            /// <summary>
            /// 是否有货物单 (绑定有延时)
            /// </summary>
            public bool HasOrder
            {
                get { return CurrentOrder != null; }
            }

            /// <summary>
            /// 是否是合并货物单 (绑定有延时)
            /// </summary>
            public bool IsMergeOrder
            {
                get { return CurrentOrder != null && CurrentOrder.MergeFlag; }
            }

            #endregion

            #region InitData

            /// <summary>
            /// Ticked types are visited in SelectIssueTypes order and their lists appended, then
            /// ordered by GmtCreate. Since OrderBy is stable, equal times keep their append order.
            /// Example: buyer entries at 10:00 and 12:00 and a platform entry at 11:00 come out as
            /// buyer, platform, buyer.
            /// </summary>
            public void InitData()
            {
                if (Items != null)
                {
                    Items.ClearForThread();
                }
                if (SelectIssueTypes != null && IssueOrder != null)
                {
                    var items = new List<AliIssueProcessDTO>();

                    foreach (var type in SelectIssueTypes)
                    {
                        if (type.IsSelected)
                        {
                            if (type.IssueMenberType == MenberType.buyer && IssueOrder.BuyerSolutionList != null)
                            {
                                items.AddRange(IssueOrder.BuyerSolutionList);
                            }
                            if (type.IssueMenberType == MenberType.seller && IssueOrder.SellerSolutionList != null)
                            {
                                items.AddRange(IssueOrder.SellerSolutionList);
                            }
                            if (type.IssueMenberType == MenberType.platform && IssueOrder.PlatformSolutionList != null)
                            {
                                items.AddRange(IssueOrder.PlatformSolutionList);
                            }
                        }
                    }
                    // A new collection instance replaces the old one, so the Items change
                    // notification makes bindings switch to it.
                    Items = new System.Collections.ObjectModel.ObservableCollection<AliIssueProcessDTO>(items.OrderBy(m => m.GmtCreate));
                }
            }

            private System.Collections.ObjectModel.ObservableCollection<AliIssueProcessDTO> _items = new System.Collections.ObjectModel.ObservableCollection<AliIssueProcessDTO>();

            public System.Collections.ObjectModel.ObservableCollection<AliIssueProcessDTO> Items
            {
                get { return _items; }
                set
                {
                    if (_items != value)
                    {
                        _items = value;
                        OnPropertyChanged("Items");
                    }
                }
            }

            #endregion

            /// <summary>
            /// accept the issue process
            /// </summary>
            /// <param name="process"></param>
            public bool AgreeSolution(AliIssueProcessDTO process)
            {
                // Needs IssueOrder to be set, since its issue, buyer and shop values are passed
                // along with the process entry's Id.
                return this._issueOrderBLL.AcceptIssue(this.IssueOrder.IssueID, this.IssueOrder.BuyerID, null, process.Id, this.IssueOrder.CurrentShop);
            }
        }

        #region 内部类

        /// <summary>
        /// One row per member type with its tick state. Changing IsSelected only raises a
        /// notification; Items is rebuilt when InitData runs, such as from the issueType selection
        /// handler.
        /// </summary>
        private class IssueTypes : INotifyPropertyChanged
        {
            #region property changed

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged = null;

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

            #endregion
            private MenberType _issueMenberType;

            public MenberType IssueMenberType
            {
                get { return _issueMenberType; }
                set
                {
                    if (_issueMenberType != value)
                    {
                        _issueMenberType = value;
                        OnPropertyChanged("IssueMenberType");
                    }
                }
            }

            private bool _isSelected;

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        OnPropertyChanged("IsSelected");
                    }
                }
            }
        }

        #endregion
    }
}
