/*
 * Wraps one AliOrder as a row to be evaluated, with a status, an error message and an
 * EvaluationOrder, and raises PropertyChanged so bound views refresh. Setting Status notifies both
 * Status and IsNotEvaluation and then fires StatusChanged, so listeners already see the new value.
 * IsNotEvaluation is only a boolean view over Status. The constructor fixes the order and shop,
 * sets the starting status from its flag and attaches an empty EvaluationOrder.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 评价单项
    /// </summary>
    public class EvaluationItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 订单
        /// </summary>
        private readonly AliOrder _order;

        /// <summary>
        /// 获取订单
        /// </summary>
        public Int64 OrderId
        {
            get
            {
                // Reads through to the stored order, which the constructor takes without a null
                // check, so a null order fails here and in ContactName.
                return _order.OrderID;
            }
        }

        public AliOrder aliOrder
        {
            get
            {
                return _order;
            }
        }

        public OnlineShop CurrentShop { get; private set; }

        private MarkCollection _marks;
        /// <summary>
        /// 评价
        /// </summary>
        public MarkCollection Marks
        {
            get
            {
                return _marks;
            }
            set
            {
                // Assigning the same collection again raises no notification.
                if (_marks != value)
                {
                    _marks = value;
                    OnPropertyChanged("Marks");
                }
            }
        }

        public string BuyerEvaluation { get; set; }

        public string BuyerFeedback { get; set; }

        /// <summary>
        /// 获取联系人名称
        /// </summary>
        public string ContactName
        {
            get { return _order.ContactName; }
        }

        public bool IsNotEvaluation
        {
            get { return Status == EvaluationStatus.NotEvaluation; }
            // Reads true only for NotEvaluation; assigning false sets Wait whatever the previous
            // status was.
            set { if (value) { Status = EvaluationStatus.NotEvaluation; } else { Status = EvaluationStatus.Wait; } }
        }

        private EvaluationStatus _status;
        /// <summary>
        /// 状态
        /// </summary>
        public EvaluationStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                    // IsNotEvaluation has no field of its own, so its change is announced here
                    // whenever Status changes.
                    OnPropertyChanged("IsNotEvaluation");
                    // StatusChanged fires after the PropertyChanged notifications, and only on a
                    // real change.
                    if (_statusChanged != null)
                    {
                        _statusChanged.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        private string _message;
        /// <summary>
        /// 错误消息
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        private EvaluationOrder _evaluationOrder;
        /// <summary>
        /// 评价单
        /// </summary>
        public EvaluationOrder EvaluationOrder
        {
            get
            {
                return _evaluationOrder;
            }
            set
            {
                if (_evaluationOrder != value)
                {
                    _evaluationOrder = value;
                    OnPropertyChanged("EvaluationOrder");
                }
            }
        }

        /// <summary>
        /// Private backing delegate so the Status setter can invoke it directly; the public
        /// StatusChanged accessors only add and remove handlers.
        /// </summary>
        private event EventHandler _statusChanged;
        /// <summary>
        /// 当状态发生改变后激发该事件
        /// </summary>
        public event EventHandler StatusChanged
        {
            add
            {
                _statusChanged += value;
            }
            remove
            {
                _statusChanged -= value;
            }
        }


        public string IssueStatus {
            get
            {
                // Reads through EvaluationOrder, which the constructor sets. A change to the inner
                // IssueStatus raises PropertyChanged on the EvaluationOrder, not on this item.
                return this.EvaluationOrder.IssueStatus;
            }
        }
        /// <summary>
        /// 实例化评价单项
        /// </summary>
        /// <param name="order">订单</param>
        /// <param name="notEvaluation">是否不需评价</param>
        /// <param name="currentShop">当前店铺</param>
        public EvaluationItem(AliOrder order, bool notEvaluation, OnlineShop currentShop)
        {
            _order = order;
            if (notEvaluation)
            {
                // No handlers can be attached yet, so these assignments notify nobody.
                Status = EvaluationStatus.NotEvaluation;
            }
            else
            {
                Status = EvaluationStatus.Wait;
            }
            // A fresh EvaluationOrder has OrderId 0 until it is replaced.
            this.EvaluationOrder = new Ali.Entity.EvaluationOrder();
            this.CurrentShop = currentShop;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
