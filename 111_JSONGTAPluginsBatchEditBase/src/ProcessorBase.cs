/*
 * Provides a generic base for batch-edit processors: it turns an untyped value and argument into
 * typed calls to a subclass's Process, and checks the argument so a bound view can show errors.
 * The argument is created lazily from GetArgumentDefault. The setter, SetArgument and
 * ResetArgument all go through OnArgumentChanged, which raises PropertyChanged for "Argument".
 * VerifyArgument feeds GetDescribe, the indexer, Error and HasError, and in each of them an empty
 * string means the argument is valid. The object-typed Process returns the input unchanged
 * whenever the conversion or the subclass call throws.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 加工处理器基类
    /// </summary>
    /// <typeparam name="TValue">加工值类型</typeparam>
    /// <typeparam name="TArgument">加工参数类型</typeparam>
    public abstract class ProcessorBase<TValue, TArgument> : INotifyPropertyChanged, IProcessor, IDataErrorInfo
    {
        #region [事件定义]

        /// <summary>
        /// Backing delegate for PropertyChanged, replaced as a whole by the lock-free accessors
        /// below rather than changed in place.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedHandler;

        #endregion

        #region [PropertyChanged派生]

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler newHandler;
                // Combine builds a new delegate, and CompareExchange stores it only if the field
                // still holds the one read; otherwise the loop retries, so subscriptions from
                // concurrent threads are not lost.
                do
                {
                    handler = this.PropertyChangedHandler;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange(ref PropertyChangedHandler, newHandler, handler) != handler);
            }
            remove
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler newHandler;
                do
                {
                    handler = this.PropertyChangedHandler;
                    // Delegate.Remove yields null once the last handler is gone, which leaves the
                    // field null so OnPropertyChanged raises nothing.
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange(ref PropertyChangedHandler, newHandler, handler) != handler);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChangedHandler != null)
                PropertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region [属性定义]

        private TArgument _argument;
        /// <summary>
        /// A separate flag, rather than a null test, stops a default that is null, or a value-type
        /// default, from being rebuilt on every read.
        /// </summary>
        private bool _isInitArgument = false;
        #region IProcessor

        /// <summary>
        /// 仅由Processor动态创建，不用于参数传递
        /// </summary>
        public TArgument Argument
        {
            get
            {
                // On the first read the field is overwritten with GetArgumentDefault and the flag
                // is set; later reads return the stored field.
                if (!this._isInitArgument)
                {
                    this._argument = this.GetArgumentDefault();
                    this._isInitArgument = true;
                }
                return _argument;
            }
            set
            {
                this._argument = value;
                this.OnArgumentChanged();
            }
        }

        #endregion

        #region IProcessor成员定义

        public abstract string Title { get; }

        public abstract string DataTemplateKey { get; }

        /// <summary>
        /// 提供默认的参数值
        /// </summary>
        /// <returns></returns>
        protected abstract TArgument GetArgumentDefault();

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="value">目标值</param>
        /// <param name="argument">操作参数</param>
        /// <returns></returns>
        protected abstract TValue Process(TValue value, TArgument argument);


        /// <summary>
        /// 获取操作描述
        /// </summary>
        /// <param name="argument">操作参数</param>
        /// <returns></returns>
        public string GetDescribe(object argument)
        {
            // The is test is false for null, so a null argument gets the invalid-value message
            // here, not the empty-value message from VerifyArgument.
            if (argument is TArgument)
            {
                var verifyArgument = (TArgument)argument;
                var verifieResult = this.VerifyArgument(verifyArgument);
                if (string.IsNullOrEmpty(verifieResult))
                    return this.GetDescribeByVerifyValue(verifyArgument);
                else
                    return verifieResult;
            }
            else
                return lang.ProcessorArgumentInvalidValueMessage;
        }

        /// <summary>
        /// 构建参数值
        /// </summary>
        /// <returns></returns>
        public object GetArgument()
        {
            return this.Argument;
        }

        public void SetArgument(object arg)
        {
            // A null or wrongly typed argument falls back to the default through ResetArgument,
            // which still raises the change notification.
            if (arg is TArgument)
                this.Argument = (TArgument)arg;
            else
                this.ResetArgument();
        }

        /// <summary>
        /// 已经过静态检查的合法参数
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected virtual string GetDescribeByVerifyValue(TArgument argument)
        {
            return argument.ToString();
        }

        /// <summary>
        /// 当参数发生改变时
        /// </summary>
        protected virtual void OnArgumentChanged()
        {
            this.OnPropertyChanged("Argument");
        }

        /// <summary>
        /// 提供默认的值
        /// </summary>
        /// <returns></returns>
        public virtual string GetDisplayArgumnet()
        {
            // For a value-type TArgument the null comparison is always false, so its ToString is
            // used.
            return this.Argument == null ? string.Empty : this.Argument.ToString();
        }

        /// <summary>
        /// 加工选项
        /// </summary>
        /// <param name="value"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        public object Process(object value, object argument)
        {
            try
            {
                // Casting through dynamic applies conversions based on the runtime type, so for
                // example a boxed int 5 becomes 5.0 when TValue is double. Any failure, whether in
                // a cast or inside the subclass, falls to the catch and returns the original value
                // unchanged.
                return this.Process((TValue)(dynamic)value, (TArgument)(dynamic)argument);
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// 验证参数是否正确. 空字符串表示验证通过.
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected virtual string VerifyArgument(TArgument argument)
        {
            // A null argument is caught first. An argument implementing IDataErrorInfo supplies
            // its own Error text, and a null or empty text counts as valid.
            if (argument == null)
                return lang.ProcessorArgumentEmptyValueMessage;
            else if (argument is IDataErrorInfo)
                return ((IDataErrorInfo)argument).Error;
            return string.Empty;
        }

        public virtual void ResetArgument()
        {
            this.Argument = this.GetArgumentDefault();
        }

        #endregion

        #region 实现IDataErrorInfo，用于检测出错误提示给用户

        public bool HasError
        {
            // Whitespace-only text counts as no error here, while GetDescribe treats only null or
            // empty as valid.
            get { return !string.IsNullOrWhiteSpace(this.Error); }
        }

        public string Error
        {
            get
            {
                return this["Argument"];
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // Only "Argument" is checked. It is the same name OnArgumentChanged raises, so
                    // a bound view asks for it again after each change. Other names report no
                    // error.
                    case "Argument":
                        return this.VerifyArgument(this.Argument);
                    default:
                        return string.Empty;
                }
            }
        }


        #endregion

        #endregion       
    }
}
