/*
 * Models one buyer bound to a required OnlineShop, for data binding. LoginId, FirstName, LastName,
 * CountryCode, Country and Email are plain properties that raise nothing. BlackListCount,
 * AccountLevel, MsgCount, MsgReadCount and Group raise PropertyChanged, and only when the stored
 * value actually changes. Name joins FirstName and LastName with a space, so a null LastName
 * leaves a trailing space, e.g. "Li ". CountryDisplayName falls back to the raw CountryCode string
 * while Country is null.
 */
using JSON.GTA.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class BuyerPersonInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The event uses explicit add/remove over this private field so that NonSerialized can sit
        /// on the delegate field itself. This keeps subscribers out of any serializer that honours
        /// that attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscriber attached, raising a change does nothing.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 所属的
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        public BuyerPersonInfo(OnlineShop currentShop)
        {
            // A buyer cannot exist without a shop. The shop is fixed here, since CurrentShop has a
            // private setter.
            if (currentShop == null) { throw new ArgumentNullException("currentShop"); }

            this.CurrentShop = currentShop;
        }
        /// <summary>
        /// 买家账号
        /// </summary>
        public string LoginId { get; set; }
        /// <summary>
        /// 买家姓
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// 买家名
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// 买家姓名
        /// </summary>
        public string Name { get { return string.Join(" ", this.FirstName, this.LastName); } }
        /// <summary>
        /// 国家代码
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// 所归属的国家
        /// </summary>
        public CountryCode Country { get; set; }
        /// <summary>
        /// 国家中文名
        /// </summary>
        public string CountryDisplayName { get { return this.Country == null ? this.CountryCode : this.Country.CnName; } }
        /// <summary>
        /// 买家邮箱
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 被多少买家拉黑
        /// </summary>
        private int? _blackListCount;
        public int? BlackListCount
        {
            get { return this._blackListCount; }
            set
            {
                // Nullable comparison, so going from null to 0 or from 0 to null counts as a
                // change and raises the event.
                if (this._blackListCount != value)
                {
                    this._blackListCount = value;
                    this.OnPropertyChanged("BlackListCount");
                }
            }
        }
        /// <summary>
        /// 账户等级
        /// </summary>
        private string _accountLevel;
        public string AccountLevel
        {
            get { return this._accountLevel; }
            set
            {
                // String inequality compares content, so assigning an equal but separate string
                // raises nothing.
                if (this._accountLevel != value)
                {
                    this._accountLevel = value;
                    this.OnPropertyChanged("AccountLevel");
                }
            }
        }
        /// <summary>
        /// 消息数量
        /// </summary>
        private int _msgCount;
        public int MsgCount
        {
            get { return this._msgCount; }
            set
            {
                // A negative value throws before anything is stored or raised.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MsgCount");
                }
                else if (this._msgCount != value)
                {
                    this._msgCount = value;
                    this.OnPropertyChanged("MsgCount");
                    // MsgUnreadCount is derived from this value, so its listeners are told too.
                    // For example, MsgCount 5 with MsgReadCount 2 gives 3.
                    this.OnPropertyChanged("MsgUnreadCount");
                }
            }
        }
        /// <summary>
        /// 已读消息数量
        /// </summary>
        private int _msgReadCount;
        public int MsgReadCount
        {
            get { return this._msgReadCount; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MsgReadCount");
                }
                else if (this._msgReadCount != value)
                {
                    this._msgReadCount = value;
                    this.OnPropertyChanged("MsgReadCount");
                    // As with MsgCount, changing the read count changes the derived unread count,
                    // so both names are raised.
                    this.OnPropertyChanged("MsgUnreadCount");
                }
            }
        }
        /// <summary>
        /// 未读消息数
        /// </summary>
        public int MsgUnreadCount { get { return this.MsgCount - this.MsgReadCount; } }

        private AliBuyerGroup _group;
        /// <summary>
        /// 所归属的买家组
        /// </summary>
        public AliBuyerGroup Group
        {
            get { return this._group; }
            set
            {
                // Reference comparison: a different AliBuyerGroup instance counts as a change even
                // if it holds the same data.
                if (!object.ReferenceEquals(this._group, value))
                {
                    this._group = value;
                    this.OnPropertyChanged("Group");
                }
            }
        }
    }
}
