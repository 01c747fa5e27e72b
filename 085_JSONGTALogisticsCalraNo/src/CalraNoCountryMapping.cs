/*
 * Holds one pairing between a carrier country code and a local Country, for binding in WPF
 * editors. Source is fixed at construction. Target can change, and it raises PropertyChanged only
 * when a different instance is assigned. Validation through IDataErrorInfo reports a message
 * whenever Target is null, and Error repeats the Target check, so a bound grid flags unmatched
 * rows until a country is chosen.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// 一个皇家物流国家映射表
    /// </summary>
    public class CalraNoCountryMapping : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, marked NonSerialized so the handler list is
        /// excluded from serialized state.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 当属性值发生更改时，触发此事件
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
        /// 触发属性更改事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // An event with no subscribers holds null, and invoking it would throw.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private Country _target;

        /// <summary>
        /// 获取皇家物流的国家代码
        /// </summary>
        public string Source { get; private set; }

        /// <summary>
        /// 获取或设置一个值：此值表示匹配的国家
        /// </summary>
        public Country Target
        {
            get { return this._target; }
            set
            {
                // The comparison is by reference, not Equals. Assigning the same instance again
                // raises no notification, while an equal but distinct Country still does.
                if (!ReferenceEquals(this._target, value))
                {
                    this._target = value;
                    OnPropertyChanged("Target");
                }
            }
        }
        /// <summary>
        /// 实例化一个皇家物流国家映射表
        /// </summary>
        /// <param name="source">皇家物流的国家代码</param>
        public CalraNoCountryMapping(string source)
        {
            this.Source = source;
        }

        #region IDataErrorInfo
        /// <summary>
        /// 获取与此对象错误相关的错误消息
        /// </summary>
        public string Error
        {
            // Only Target is validated, so the whole-object error equals the Target message, or
            // string.Empty when a country is set.
            get { return this["Target"]; }
        }
        /// <summary>
        /// 获取指定列名的错误信息。
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Any other column name, or a non-null Target, falls through to string.Empty,
                // which WPF treats as no error.
                if (columnName == "Target" && this.Target == null)
                {
                    return "请选择对应的国家";
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
