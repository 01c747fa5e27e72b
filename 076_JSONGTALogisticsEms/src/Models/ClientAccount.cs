/*
 * A two-field account model (numeric id and key) built for WPF data binding. Property setters
 * raise change notifications only when the value really changes. The string indexer validates one
 * field by name, and Error gathers the indexer's messages for both fields. Clone copies through
 * the setters so that listeners on the target see the change. The class is serializable, but its
 * event handlers are kept out of serialization.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace JSON.GTA.Logistics.Ems.Models
{
    /// <summary>
    /// 账户
    /// </summary>
    [Serializable]
    public class ClientAccount : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized on the backing field keeps subscribers, such as bound windows, out of
        /// binary serialization, which is why the event needs explicit accessors.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 账户ID
        /// </summary>
        private long? _accountId; 


        /// <summary>
        /// 账户备注
        /// </summary>
        private string _accountKey;


        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="datas"></param>
        public ClientAccount(string[] datas)
        {
            // Expects exactly two items, id then key; a null array or any other length leaves both
            // properties null. An unparsable id still sets the key, so {"x","abc"} gives AccountId
            // null and AccountKey "abc", while {"12","abc"} gives 12 and "abc".
            if (datas != null && datas.Length == 2)
            {
                long aid;
                if (long.TryParse(datas[0], out aid))
                {
                    this.AccountId = aid;
                }
                this.AccountKey = datas[1];
            }
        }

        public ClientAccount()
        {

        }
        #endregion Constructor


        #region INotifyPropertyChange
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

        #endregion INotifyPropertyChange

        #region Default Property
        /// <summary>
        /// Property for 账户ID
        /// </summary>
        public long? AccountId
        {
            get { return _accountId; }
            set
            {
                // Skips the notification when the value is unchanged; lifted comparison of long?
                // also treats two nulls as equal.
                if (_accountId != value)
                {
                    _accountId = value;
                    this.OnPropertyChanged("AccountId");
                }
            }
        }
        
        /// <summary>
        /// 账户备注
        /// </summary>
        public string AccountKey
        {
            get { return _accountKey; }
            set
            {
                if (_accountKey != value)
                {
                    _accountKey = value;
                    this.OnPropertyChanged("AccountKey");
                }
            }
        }
        #endregion Default Property



        #region IDataErrorInfo
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Messages are collected in a fixed order: the id check first, then the key check.
                string[] myInfos = new[] { 
                    this["AccountId"],
                    this["AccountKey"]
                };
                // Blank results are dropped, so both fields invalid gives two lines joined by a
                // newline, and both valid gives an empty string.
                return String.Join(Environment.NewLine, myInfos.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 列数据
        /// </summary>
        /// <param name="columnName">列名称</param>
        /// <returns>错误信息</returns>
        public string this[string columnName]
        {
            get
            {
                // A null or unknown column name falls through to an empty string, meaning no
                // error.
                if (columnName != null)
                {
                    switch (columnName)
                    {
                        case "AccountId":
                            // Null, zero and negative ids are rejected; only a positive id passes.
                            if (!AccountId.HasValue || AccountId.Value <= 0) return lang.ClientIdInvalid;
                            break;
                        case "AccountKey":
                            // A key that is null, empty or only whitespace is rejected.
                            if (string.IsNullOrWhiteSpace(AccountKey)) return lang.ClientKeyNotNull;
                            break;
                    }
                }

                return string.Empty;
            }
        }

        #endregion IDataErrorInfo

        /// <summary>
        /// Assigns through the properties so changed values raise PropertyChanged on this instance;
        /// source must not be null.
        /// </summary>
        internal void Clone(ClientAccount source)
        {
            this.AccountId = source.AccountId;
            this.AccountKey = source.AccountKey;
        }
    }
}
