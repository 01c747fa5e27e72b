/*
 * Tracks the submission state and message for one Field, raising PropertyChanged when either
 * changes so a bound list can show progress per tracking number.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 快捷提交结果实体类
    /// </summary>
    public class SubmitResult : System.ComponentModel.INotifyPropertyChanged
    {

        public SubmitResult(Field field)
        {
            this.Field = field;
            // Sets Status through the property, so it holds Wait after construction; no handler
            // can be attached yet, so nothing is notified.
            this.Status = SubmitStatus.Wait;
        }

        private SubmitStatus _status;
        private string _message;

        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization; the field is null after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 运单跟踪码的实体，一个对象对应一个运单跟踪码
        /// </summary>
        public Field Field { get; private set; }

        public SubmitStatus Status
        {
            get { return _status; }
            set
            {
                // Enum and string comparisons are by value, so assigning the current status or
                // message again raises nothing.
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// 属性变更通知
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
