/*
 * Bindable row of the user's own blacklist, filled field by field from each JSON row by
 * ErpMethods.GetMyBlackList and shown through its Datas1 list. Every setter raises PropertyChanged
 * with the property's name, but only when the new value differs from the stored one.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 我的黑名单类
    /// </summary>
    public class MyBlackList : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers before raising, so a row that no view has bound raises nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private string _id;
        /// <summary>
        /// CreateTime is a value type, so setting an equal DateTime raises no notification.
        /// </summary>
        private DateTime _createTime;
        private string _buyerLoginId;
        private string _reason;
        private string _platFormType;

        /// <summary>
        /// 主键
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                // String comparison is by value, so assigning equal text raises no notification.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// 添加的时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                if (_createTime != value)
                {
                    _createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }

        /// <summary>
        /// 速卖通号
        /// </summary>
        public string BuyerLoginId
        {
            get { return _buyerLoginId; }
            set
            {
                if (_buyerLoginId != value)
                {
                    _buyerLoginId = value;
                    OnPropertyChanged("BuyerLoginId");
                }
            }
        }

        /// <summary>
        /// 拉黑原因
        /// </summary>
        public string Reason
        {
            get { return _reason; }
            set
            {
                if (_reason != value)
                {
                    _reason = value;
                    OnPropertyChanged("Reason");
                }
            }
        }

        /// <summary>
        /// 平台类型
        /// </summary>
        public string PlatFormType
        {
            get { return _platFormType; }
            set
            {
                // GetMyBlackList keeps only rows whose value here is exactly "AliExpress".
                if (_platFormType != value)
                {
                    _platFormType = value;
                    OnPropertyChanged("PlatFormType");
                }
            }
        }
    }
}
