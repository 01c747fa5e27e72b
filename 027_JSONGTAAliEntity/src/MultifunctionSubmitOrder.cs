/*
 * Tracks one order through a multi-step pack run, with each entry in Results holding the status of
 * one step; IsSubmited and CrrStatusIsSubmited read those statuses. Replacing the whole Results
 * collection raises PropertyChanged, while items added inside it are reported by the
 * ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单多功能打包需要用到的订单
    /// </summary>
    public class MultifunctionSubmitOrder : INotifyPropertyChanged
    {
        private ObservableCollection<MultifunctionSubmitOrderResult> _results;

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

        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public MultifunctionSubmitOrder(AliOrder order)
        {
            this.AliOrder = order;
        }

        /// <summary>
        /// 当前需要打包的订单
        /// </summary>
        public AliOrder AliOrder { get; private set; }

        /// <summary>
        /// 判断订单是否打包完成
        /// </summary>
        /// <returns></returns>
        public bool IsSubmited()
        {
            // Starts true, so a null or empty Results counts as finished. Any entry not at Success
            // turns it false: statuses Success, Wait, Success give false.
            bool isFinish = true;
            if (Results != null && Results.Count > 0)
            {
                foreach (var item in Results)
                {
                    if (item.Status != SubmitStatus.Success)
                    {
                        isFinish = false;
                    }
                }
            }
            return isFinish;
        }

        /// <summary>
        /// 判断当前状态是否已经打包成功
        /// </summary>
        /// <returns></returns>
        public bool CrrStatusIsSubmited(MultifunctionSubmitOrderResult crrStatus)
        {
            // Matches entries by Field.DisplayName, which includes the stock-check suffix, so the
            // same step type with a different check flag does not match. Results must be set and
            // must hold a matching entry; otherwise FirstOrDefault gives null and reading Status
            // throws.
            return Results.FirstOrDefault(t => t.Field.DisplayName == crrStatus.Field.DisplayName).Status == SubmitStatus.Success;
        }

        /// <summary>
        /// 打包或打印的结果
        /// </summary>
        public ObservableCollection<MultifunctionSubmitOrderResult> Results
        {
            get
            {
                return _results;
            }
            set
            {
                if (_results != value)
                {
                    this._results = value;
                    OnPropertyChanged("Results");
                }
            }
        }
    }
}
