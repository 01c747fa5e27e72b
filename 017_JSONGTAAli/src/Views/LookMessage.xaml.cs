/*
 * Shows one shop's messages one page at a time and opens a details dialog for a chosen message.
 * The window binds to a private ViewModel that queries MessageBLL on a worker thread through
 * ThreadProxy. The ViewModel loads once on construction and again whenever MessageType or
 * PageIndex changes. IsWaiting is raised for the length of each load, and LoadDatas also checks it
 * to skip starting a second load while one is running. The type list offers every MsgSources
 * value, and LookDetails_Click hands the view model's MessageBLL and current type to
 * LookMessageDetails.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// LookMessage.xaml 的交互逻辑
    /// </summary>
    public partial class LookMessage
    {
        #region 构造函数
        public LookMessage(OnlineShop currentShop)
        {
            this.InitializeComponent();
            this.messageTypeList.ItemsSource = Enum.GetValues(typeof(MsgSources));
            // MessageBLL.EnsureInstance supplies the business object for the given shop; the view
            // model starts its first load inside its own constructor.
            base.DataContext = this._viewModel = new ViewModel(MessageBLL.EnsureInstance(currentShop));
        }
        #endregion

        #region ViewModel
        private readonly ViewModel _viewModel;
        /// <summary>
        /// Holds the paging state and the current page of messages; every setter raises
        /// PropertyChanged only when the value really changes, so assigning the same page or type
        /// does not trigger a reload.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            #region 构造函数
            public ViewModel(MessageBLL messageBLL)
            {
                this.MessageBLL = messageBLL;
                this.LoadDatas();
            }
            #endregion

            #region 属性
            public MessageBLL MessageBLL { get; private set; }
            private bool _isWaiting;
            /// <summary>
            /// 是否等待
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            #endregion

            #region INotifyPropertyChanged Members

            /// <summary>
            /// Backing delegate for PropertyChanged, excluded from serialization by NonSerialized;
            /// the explicit add and remove accessors combine handlers onto it.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 成员属性发生更改Event
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }
            /// <summary>
            /// 触发Property Changed Event
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(String propertyName)
            {
                // With no subscribers the delegate is null, so the event is raised only when at
                // least one handler is attached.
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private MsgSources _messageType = MsgSources.MsgCenter;
            /// <summary>
            /// 消息类型
            /// </summary>
            public MsgSources MessageType
            {
                get
                {
                    return this._messageType;
                }
                set
                {
                    if (this._messageType != value)
                    {
                        this._messageType = value;
                        this.OnPropertyChanged("MessageType");
                        // Switching the type reloads at the current PageIndex; the page number is
                        // not reset to 1.
                        this.LoadDatas();
                    }
                }
            }

            private int _pageCount;
            /// <summary>
            /// 总页数
            /// </summary>
            public int PageCount
            {
                get
                {
                    return this._pageCount;
                }
                private set
                {
                    if (this._pageCount != value)
                    {
                        this._pageCount = value;
                        this.OnPropertyChanged("PageCount");
                    }
                }
            }
            /// <summary>
            /// Pages are counted from 1, so the first load asks for page 1.
            /// </summary>
            private int _pageIndex = 1;
            /// <summary>
            /// 页码
            /// </summary>
            public int PageIndex
            {
                get
                {
                    return this._pageIndex;
                }
                set
                {
                    if (this._pageIndex != value)
                    {
                        this._pageIndex = value;
                        this.OnPropertyChanged("PageIndex");

                        this.LoadDatas();
                    }
                }
            }
            private int _pageSize = 20;
            /// <summary>
            /// 页大小
            /// </summary>
            public int PageSize
            {
                get { return this._pageSize; }
            }

            private AliMessage[] _datas;
            /// <summary>
            /// 消息列表
            /// </summary>
            public AliMessage[] Datas
            {
                get
                {
                    return this._datas;
                }
                set
                {
                    if (this._datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }
            #endregion

            #region 方法
            private void LoadDatas()
            {
                // A worker starts only when no load is in progress; no callback is given, so
                // results reach the view through the property setters and their change
                // notifications.
                if (!this.IsWaiting)
                {
                    ThreadProxy.Execute(this.loadDatas, null, null);
                }
            }
            private void loadDatas()
            {
                this.IsWaiting = true;
                try
                {
                    int recordCount;
                    // Each message source uses its own query; any other MsgSources value leaves
                    // Datas as it was and sets the record count to zero.
                    switch (this.MessageType)
                    {
                        case MsgSources.MsgCenter:
                            this.Datas = this.MessageBLL.QueryBuyerMsgList(this.PageIndex, this.PageSize, out recordCount, null, null, null);
                            break;
                        case MsgSources.OrderMsg:
                            this.Datas = this.MessageBLL.QueryOrderMsgList(this.PageIndex, this.PageSize, out recordCount, null, null, null);
                            break;
                        default:
                            recordCount = 0;
                            break;
                    }
                    // Ceiling division: 41 records at page size 20 give (41 + 19) / 20 = 3 pages,
                    // 40 records give 2, and 0 records give 0.
                    this.PageCount = (recordCount + this.PageSize - 1) / this.PageSize;
                }
                catch (Exception ex)
                {
                    // On failure the list is cleared and the exception text is shown, while
                    // PageCount keeps its previous value.
                    this.Datas = null;
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
                finally
                {
                    // IsWaiting is released in finally, so a failed query does not block later
                    // loads.
                    this.IsWaiting = false;
                }
            }
            #endregion
        }
        #endregion

        #region LookDetails_Click
        private void LookDetails_Click(object sender, RoutedEventArgs e)
        {
            // The casts require the sender to be a Hyperlink whose Tag holds the row's AliMessage.
            var link = (System.Windows.Documents.Hyperlink)sender;
            var message = (AliMessage)link.Tag;
            var dialog = new LookMessageDetails(this._viewModel.MessageBLL, this._viewModel.MessageType, message);
            // Setting the owner ties the dialog to this window, and ShowDialog blocks until the
            // dialog is closed.
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        #endregion
    }
}
