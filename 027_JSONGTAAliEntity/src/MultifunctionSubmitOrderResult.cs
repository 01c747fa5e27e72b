/*
 * Holds the outcome of one step in a multi-step pack run: the field that names the step, its
 * submit status and a message. Status and Message raise PropertyChanged only when the value
 * actually changes. Notification goes through a handler kept in a private field behind explicit
 * event accessors.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单多功能打包结果
    /// </summary>
    public class MultifunctionSubmitOrderResult : INotifyPropertyChanged
    {
        private SubmitStatus _status;
        private string _message;

        /// <summary>
        /// Each result starts in Wait until the caller moves it to another status. Field is fixed
        /// here and has no public setter.
        /// </summary>
        public MultifunctionSubmitOrderResult(MutilFunctionField field)
        {
            this.Field = field;
            this.Status = SubmitStatus.Wait;
        }

        public MutilFunctionField Field { get; private set; }

        /// <summary>
        /// 状态
        /// </summary>
        public SubmitStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    this._status = value;
                    OnPropertyChanged("Status");
                }
            }
        }


        /// <summary>
        /// 消息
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
                    this._message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// NonSerialized keeps the subscriber list out of field-based serialization, so only the
        /// status data would be written.
        /// </summary>
        [NonSerialized]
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
    }
}
