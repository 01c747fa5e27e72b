/*
 * Shows a dialog that splits one promotion time window into a fixed number of back-to-back
 * promotion slots and lets the user publish all of them or only some. The constructor builds a
 * ViewModel whose Markets collection holds one Marketing row per slot, and every row shares the
 * same name and product. The publish buttons set IsWaiting and pass a snapshot array of rows to
 * ThreadProxy.Execute along with ViewModel.Publish. DefaultCallBack then clears IsWaiting and
 * reports any error. Publish writes Status, PromotionId and Message back onto each row, and those
 * properties raise change notifications so the list shows the results.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace JSON.GTA.Ali.Views {
    /// <summary>
    /// MultipleMarketingInfo.xaml 的交互逻辑
    /// </summary>
    public partial class MultipleMarketingInfo : BaseWindow {
        /// <summary>
        /// Kept so the click handlers can reach the same instance that is set as DataContext.
        /// </summary>
        private readonly ViewModel _viewModels;

        public MultipleMarketingInfo(MarketingBLL marketBLL, DateTime startTime, DateTime endTime, string marketName, int activitiesNumber, double onceActivitiesDuration, double intervalTime, PromotionProduct promotionPro) {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModel(marketBLL, startTime, endTime, marketName, activitiesNumber,onceActivitiesDuration, intervalTime, promotionPro);
        }

        #region ViewModel

        /// <summary>
        /// Holds the generated slots, the product to promote and the busy flag that the window
        /// binds to.
        /// </summary>
        private class ViewModel : System.ComponentModel.INotifyPropertyChanged {
            /// <summary>
            /// Keeps event subscribers out of serialization, and the event uses an explicit backing
            /// field so the attribute has a field to apply to.
            /// </summary>
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

            protected virtual void OnPropertyChanged(string propertyName) {
                if (_propertyChanged != null) _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Slot i starts where slot i-1 started, plus the duration and the interval. For
            /// example, a start of 08:00, a duration of 2 and an interval of 1 with three
            /// activities gives 08:00–10:00, 11:00–13:00 and 14:00–endTime. The last slot's end is
            /// replaced by endTime, so it can be longer or shorter than the others. With zero or
            /// fewer activities the collection stays empty.
            /// </summary>
            public ViewModel(MarketingBLL marketBLL, DateTime startTime, DateTime endTime, string marketName, int activitiesNumber, double onceActivitiesDuration, double intervalTime, PromotionProduct promotionPro) {
                this.Markets = new ObservableCollection<Marketing>();
                for(int i =1;i <= activitiesNumber; i++){
                    Marketing item = new Marketing() {
                        MarketName = marketName,
                        StartTime =startTime,
                        EndTime = startTime.AddHours(onceActivitiesDuration),
                        Status = ActionStatus.none
                    };
                    if(i == activitiesNumber){
                        item.EndTime = endTime;
                    }
                    this.Markets.AddForThread(item);
                    // startTime serves as the running start of the next slot, and since DateTime
                    // is a value type the caller's variable is unaffected.
                    startTime = startTime.AddHours(onceActivitiesDuration+ intervalTime);
                }
                this.Products = promotionPro;
                this._marketBLL = marketBLL;
            }

            public PromotionProduct Products { get; private set; }
            private MarketingBLL _marketBLL { get; }

            /// <summary>
            /// The setter raises PropertyChanged only when the value actually changes.
            /// </summary>
            private bool _isWaiting;
            public bool IsWaiting {
                get { return _isWaiting; }
                set {
                    if (_isWaiting != value) {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            private ObservableCollection<Marketing> _markets;
            public ObservableCollection<Marketing> Markets {
                get { return _markets; }
                set {
                    if (_markets != value) {
                        _markets = value;
                        OnPropertyChanged("Markets");
                    }
                }
            }

            /// <summary>
            /// Rows already marked Success are skipped, so running it again retries only unexecuted
            /// or failed rows. A false result marks Failure without a message. An exception marks
            /// Failure and stores its message, and the loop goes on to the next row.
            /// </summary>
            public void Publish(Marketing[] markets) {
                foreach(var item in markets) {
                    if(item.Status!= ActionStatus.Success) {
                        try {
                            long? promotionIdOut = 0;
                            bool result = _marketBLL.Create(item.MarketName, item.StartTime, item.EndTime, false, this.Products, out promotionIdOut);
                            // The returned id is stored whether or not the create succeeded.
                            item.PromotionId = promotionIdOut;
                            if (result) {
                                item.Status = ActionStatus.Success;
                            } else {
                                item.Status = ActionStatus.Failure;
                            }
                        } catch (Exception e) {
                            item.Status = ActionStatus.Failure;
                            item.Message = e.Message;
                        }
                    }
                }
            }
        }
        #endregion

        #region Marketing
        /// <summary>
        /// StartTime, EndTime and MarketName are set at construction and raise no notifications.
        /// Status, Message and PromotionId change during publishing and notify the bound list.
        /// </summary>
        private class Marketing : System.ComponentModel.INotifyPropertyChanged {
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

            protected virtual void OnPropertyChanged(string propertyName) {
                if (_propertyChanged != null) _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            private long? promotionId;
            public long? PromotionId {
                get { return promotionId; }
                set {
                    if (promotionId != value) {
                        promotionId = value;
                        OnPropertyChanged("PromotionId");
                    }
                }
            }

            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public string MarketName { get; set; }

            private ActionStatus _status;
            public ActionStatus Status {
                get { return _status; }
                set {
                    if (_status != value) {
                        _status = value;
                        OnPropertyChanged("Status");
                    }
                }
            }

            private string _message;
            public string Message {
                get { return _message; }
                set {
                    if (_message != value) {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }
        }
        #endregion

        #region ActionStatus
        /// <summary>
        /// The Display names supply the label shown for each status: not executed, success or
        /// failure.
        /// </summary>
        private enum ActionStatus {
            [Display(Name = "未执行")]
            none,
            [Display(Name = "成功")]
            Success,
            [Display(Name = "失败")]
            Failure,
        }
        #endregion

        #region Events

        private void SelectAll_Click(object sender, System.Windows.RoutedEventArgs e) {
            // IsChecked is nullable, so an indeterminate check box is treated like an unchecked
            // one and clears the selection.
            if(((System.Windows.Controls.CheckBox)sender).IsChecked == true){
                listView.SelectAll();
            } else {
                listView.UnselectAll();
            }
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Setting DialogResult on a window shown as a dialog closes it and returns false to
            // the caller.
            this.DialogResult = false;
        }

        private void PublishAll_Click(object sender, System.Windows.RoutedEventArgs e) {
            _viewModels.IsWaiting = true;
            // ToArray takes a snapshot, so Publish loops over a fixed array rather than the bound
            // collection.
            ThreadProxy.Execute(_viewModels.Publish, _viewModels.Markets.ToArray(), this.DefaultCallBack, null);
        }

        /// <summary>
        /// Runs when the publish work finishes. It always clears the busy flag and shows a message
        /// only when the result carries an error.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result) {            
            _viewModels.IsWaiting = false;
            if (result.HasError) {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            } 
        }
        
        private void PublishSelect_Click(object sender, System.Windows.RoutedEventArgs e) {
            // With nothing selected no work starts and IsWaiting stays false.
            if (listView.SelectedItems.Count > 0) {
                _viewModels.IsWaiting = true;
                // Cast requires every selected list item to be a Marketing row, and any other item
                // type would throw here.
                ThreadProxy.Execute(_viewModels.Publish, listView.SelectedItems.Cast<Marketing>().ToArray(), this.DefaultCallBack, null);                
            } else {
                MessageBoxHelper.ShowMessage("请选择要发布的活动！");
            }
        }
        #endregion

    }
}
