/*
 * Tracks one order's forecast to a shipping service and its outcome. The logistics target,
 * account, status, forecast time and error message notify listeners through PropertyChanged, so a
 * bound view can follow each record as it changes. The remaining identifiers and the country are
 * plain auto-properties that raise no notification. All notifying setters compare the old and new
 * values first, so reassigning the same value is silent.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 阿里速卖通发货通订单预报记录。
    /// </summary>
    public class AliForecasRecord:INotifyPropertyChanged 
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// Keeps the subscriber delegate out of binary serialization of the record; the explicit
        /// add and remove accessors store handlers in this field.
        /// </summary>
        [field:NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// PropertyChanged
        /// </summary>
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

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Virtual so a subclass can add behaviour on each change; it does nothing when no
            // handler is attached.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// 记录编号
        /// </summary>
        public int SeqId { get; set; }


        /// <summary>
        /// 阿里速卖通订单编号
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 发货通运单编号。
        /// </summary>
        public string PacketId { get; set; }

        /// <summary>
        /// OrderPacketInfo
        /// </summary>
        public OrderPacketInfo OrderPacket { get; set; }

        /// <summary>
        /// 跟踪号
        /// </summary>
        public string Tracking { get; set; }
        /// <summary>
        /// 店铺编号
        /// </summary>
        public int ShopId { get; set; }

        /// <summary>
        /// 源物流服务名。
        /// </summary>
        public string SourceLogisticsServiceName { get; set; }

        /// <summary>
        /// 物流模板名。
        /// </summary>
        public string TargeLogisticsComplany
        {
            get { return _targeLogisticsComplany; }
            set
            {
                // String inequality here compares by value, ordinally, so only a real text change
                // raises the event, including a change to or from null.
                if (_targeLogisticsComplany != value)
                {
                    _targeLogisticsComplany = value;
                    OnPropertyChanged("TargeLogisticsComplany");
                }
            }
        }

        /// <summary>
        /// 物流公司代码
        /// </summary>
        public string TargeLogisticsComplanyCode
        {
            get { return _targeLogisticsComplanyCode; }
            set
            {
                if (_targeLogisticsComplanyCode != value)
                {
                    _targeLogisticsComplanyCode = value;
                    OnPropertyChanged("TargeLogisticsComplanyCode");
                }
            }
        }

        /// <summary>
        /// 物流转单方类型。
        /// </summary>
        public string TargeLogisticsChannel
        {
            get { return _targeLogisticsChannel; }
            set
            {
                if (_targeLogisticsChannel != value)
                {
                    _targeLogisticsChannel = value;
                    OnPropertyChanged("TargeLogisticsChannel");
                }
            }
        }


        /// <summary>
        /// 物流转单方账户信息的编号。
        /// </summary>
        public int LogisticsAccountId
        {
            get { return _logisticsAccountId; }
            set
            {
                // The account id starts at 0, so assigning 0 to a new record raises no event.
                if (_logisticsAccountId != value)
                {
                    _logisticsAccountId = value;
                    OnPropertyChanged("LogisticsAccountId");
                }
            }
        }

        /// <summary>
        /// 目的地
        /// </summary>
        public String TargeCountry { get; set; }

        /// <summary>
        /// 发货通运单预报状态。
        /// </summary>
        public ForecasStatusEnum ForecasStatus
        {
            get { return _forecasStatus; }
            set
            {
                // Enum values compare by their underlying number, so only a switch to a different
                // status raises ForecasStatus.
                if (_forecasStatus != value)
                {
                    _forecasStatus = value;
                    OnPropertyChanged("ForecasStatus");
                }
            }
        }

        /// <summary>
        /// 预报时间。
        /// </summary>
        public DateTime? ForecasTime
        {
            get { return _forecasTime; }
            set
            {
                // The nullable comparison treats two nulls as equal, and a null against a time as
                // different. Clearing a set time therefore raises the event, while clearing an
                // already empty one does not.
                if (_forecasTime != value)
                {
                    _forecasTime = value;
                    OnPropertyChanged("ForecasTime");
                }
            }
        }


        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // A repeated identical message raises nothing, so listeners see only changes of
                // the error text.
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        #region 字段

        /// <summary>
        /// 物流模板名。
        /// </summary>
        private string _targeLogisticsComplany;
        /// <summary>
        /// 物流公司代码
        /// </summary>
        private string _targeLogisticsComplanyCode;
        /// <summary>
        /// 物流转单方类型。
        /// </summary>
        private string _targeLogisticsChannel;
        /// <summary>
        /// 物流转单方账户信息的编号。
        /// </summary>
        private int _logisticsAccountId;

        /// <summary>
        /// Backing field for ForecasStatus; it holds the enum's numeric zero until a status is
        /// assigned.
        /// </summary>
        private ForecasStatusEnum _forecasStatus;

        /// <summary>
        /// 预报时间。
        /// </summary>
        private DateTime? _forecasTime;
        /// <summary>
        /// 错误消息
        /// </summary>
        private string _errorMessage;
        #endregion
    }
}
