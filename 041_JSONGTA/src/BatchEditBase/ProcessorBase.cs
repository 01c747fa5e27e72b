/*
 * Base class for batch-edit processors that transform a TValue using an argument of type
 * TArgument. Its object-typed members let callers that don't know the generic types get, set,
 * describe and apply the argument. The argument is created lazily from GetArgumentDefault on first
 * read. Assigning it raises PropertyChanged for "Argument". GetDescribe and the IDataErrorInfo
 * members both go through VerifyArgument, so the description text and Error/HasError report the
 * same message. Subclasses supply the title, template key, default argument and the typed Process
 * logic.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 批量编辑辑控件处理器基类
    /// </summary>
    public abstract class ProcessorBase<TValue, TArgument> : INotifyPropertyChanged, IProcessor, IDataErrorInfo
    {
        private TArgument _argument;

        /// <summary>
        /// Tells "never read or assigned" apart from an argument that really is null or default, so
        /// the default is computed only once.
        /// </summary>
        private bool _isInitArgument;

        public abstract string Title { get; }

        public abstract string DataTemplateKey { get; }

        /// <summary>
        /// 获取参数默认值
        /// </summary>
        /// <returns></returns>
        protected abstract TArgument GetArgumentDefault();

        /// <summary>
        /// 使用参数处理一个值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected abstract TValue Process(TValue value, TArgument argument);

        #region 属性管理

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 描述

        public string GetDescribe(object argument)
        {
            // A null argument fails this type test, so it gets the invalid-value message rather
            // than the empty-value message from VerifyArgument.
            if (argument is TArgument)
            {
                TArgument arg = (TArgument)(dynamic)argument;
                string error =VerifyArgument(arg);
                if (string.IsNullOrEmpty(error))
                  return GetDescribeByVerifyValue(arg);
                else
                    return error;
            }
            else
                return lang.ProcessorArgumentInvalidValueMessage;
            
        }

        public object GetArgument()
        {
            return this.Argument;
        }

        public void SetArgument(object arg)
        {
            // A null or wrongly typed argument falls back to the default, and the setter still
            // raises change notification.
            if (arg is TArgument)
                this.Argument = (TArgument)(dynamic)arg;
            else
                ResetArgument();
        }

        protected virtual string GetDescribeByVerifyValue(TArgument argument)
        {
            return argument.ToString();
        }

        #endregion

        #region 参数

        /// <summary>
        /// 后续处理器的参数
        /// 只要当前处理器保存值即可，不需要实现参数的功能
        /// </summary>
        public TArgument Argument
        {
            get
            {
                // On first read the default is stored without raising PropertyChanged, unlike an
                // explicit assignment.
                if (!_isInitArgument)
                {
                    _argument = GetArgumentDefault();
                    _isInitArgument = true;
                }
                return _argument;
            }
            set
            {
                _argument = value;
                // Marking the argument as initialized keeps the getter from later replacing an
                // explicitly assigned value, including null, with the default.
                _isInitArgument = true;
                this.OnArgumentChanged();
            }
        }

        protected virtual void OnArgumentChanged()
        {
            OnPropertyChanged("Argument");
        }

        /// <summary>
        /// 获取参数显示值
        /// </summary>
        /// <returns></returns>
        public virtual string GetDisplayArgumnet()
        {
            if (Argument != null)
                return Argument.ToString();
            else
                return string.Empty;
        }

        #endregion

        #region 处理

        /// <summary>
        /// 处理一个值，传递过来的值（第一个参数）一定非空
        /// </summary>
        /// <param name="value"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        public object Process(object value, object argument)
        {
            // Both casts go through dynamic at runtime, so an incompatible value or argument
            // throws here. The argument is not passed through VerifyArgument before the typed
            // Process runs.
            TValue v1 = (TValue)(dynamic)value;
            TArgument arg = (TArgument)(dynamic)argument;
            return Process(v1, arg);
        }

        #endregion

        #region 验证

        protected virtual string VerifyArgument(TArgument argument)
        {
            //验证是否为空
            if(argument==null)
                return lang.ProcessorArgumentEmptyValueMessage;
            
            // The argument's own Error string is returned unchanged. A null or whitespace result
            // counts as no error in GetDescribe and HasError.
            if (argument is IDataErrorInfo)
                return ((IDataErrorInfo)argument).Error;

            return string.Empty;
        }

        #endregion

        public virtual void ResetArgument()
        {
            Argument = GetArgumentDefault();
        }

        public Type GetTypes()
        {
            // Gives the runtime type of the current argument, which may be a subtype of TArgument.
            // This needs a non-null Argument.
            return Argument.GetType();
        }

        /// <summary>
        /// 当前备用属性
        /// </summary>
        public string Category { get; set; }

        #region IDataErrorInfo

        /// <summary>
        /// 获取一个值，该值指示当前对象是否失效。
        /// </summary>
        public bool HasError
        {
            get
            {
                // Only a null, empty or whitespace Error counts as valid.
                return !string.IsNullOrWhiteSpace(this.Error);
            }
        }
      
        /// <summary>
        /// 获取当前对象的错误信息。
        /// </summary>
        public string Error
        {
            get { return this["Argument"]; }
        }
        /// <summary>
        /// 获取指定属性的错误信息。
        /// </summary>
        /// <param name="columnName">指定的属性。</param>
        /// <returns>指定属性的错误信息。</returns>
        public string this[string columnName]
        {
            get 
            {
                // "Argument" is the only column that is validated. Every other name reports no
                // error.
                if (columnName == "Argument")
                    return VerifyArgument(this.Argument);
                return string.Empty;
            }
        }

        #endregion
    }
}
