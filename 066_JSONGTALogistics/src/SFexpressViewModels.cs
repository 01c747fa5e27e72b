/*
 * Holds the bindable settings an SF express submission collects. These are declared currency and
 * value, payment method, shipping and sender codes, an expected send time, total weight, waybill
 * size, sender company and area, cargo unit and the parent/child order type. A separate class
 * carries only a total weight. Each setter stores the value and calls OnPropertyChanged only when
 * != reports a change, so bindings refresh once per real change. Nothing is defaulted: strings
 * start null, numbers at 0, enums at their zero member and SendStartTime at null.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 提交参数
    /// </summary>
    public class SFexpressSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 报关币别
        /// </summary>
        private SFCurrencyCode _declaredCurrency;
        /// <summary>
        /// DeclaredCurrency and Currency further down are both SFCurrencyCode but are stored and
        /// notified independently; setting one does not change the other.
        /// </summary>
        [DataMember]
        public SFCurrencyCode DeclaredCurrency
        {
            get
            {
                return _declaredCurrency;
            }
            set
            {
                if (_declaredCurrency != value)
                {
                    _declaredCurrency = value;
                    OnPropertyChanged("DeclaredCurrency");
                }
            }
        }

        /// <summary>
        /// 报关价值
        /// </summary>
        private double _declaredValue;
        /// <summary>
        /// Declared value as a double; compared with !=, so NaN assigned over NaN still raises a
        /// notification.
        /// </summary>
        [DataMember]
        public double DeclaredValue
        {
            get
            {
                return _declaredValue;
            }
            set
            {
                if (_declaredValue != value)
                {
                    _declaredValue = value;
                    OnPropertyChanged("DeclaredValue");
                }
            }
        }

        /// <summary>
        /// 发货卡号
        /// </summary>
        private string _deliveryCode;
        /// <summary>
        /// Bindings and the change notification use the property name DeliveryDode, while the
        /// backing field is _deliveryCode.
        /// </summary>
        [DataMember]
        public string DeliveryDode
        {
            get
            {
                return _deliveryCode;
            }
            set
            {
                if (_deliveryCode != value)
                {
                    _deliveryCode = value;
                    OnPropertyChanged("DeliveryDode");
                }
            }
        }

        /// <summary>
        /// 付款方式
        /// </summary>
        private PayMethod _payMethod;
        /// <summary>
        /// The property and its enum type share the name PayMethod. Inside this class C# resolves
        /// PayMethod to the type where a type is expected and to the property where a value is
        /// expected.
        /// </summary>
        [DataMember]
        public PayMethod PayMethod
        {
            get
            {
                return _payMethod;
            }
            set
            {
                if (_payMethod != value)
                {
                    _payMethod = value;
                    OnPropertyChanged("PayMethod");
                }
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        private string _remark;
        [DataMember]
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// 是否需要下代回单号
        /// </summary>
        private NeedReturnTrackingNo _returnTrackingNo;
        [DataMember]
        public NeedReturnTrackingNo ReturnTrackingNo
        {
            get
            {
                return _returnTrackingNo;
            }
            set
            {
                if (_returnTrackingNo != value)
                {
                    _returnTrackingNo = value;
                    OnPropertyChanged("ReturnTrackingNo");
                }
            }
        }


        /// <summary>
        /// 预计寄件时间
        /// </summary>
        private DateTime? _sendStarttime;
        /// <summary>
        /// Nullable, with null meaning no time chosen. Lifted != treats null against null as equal,
        /// so there is no notification, and null against a value as different.
        /// </summary>
        [DataMember]
        public DateTime? SendStartTime
        {
            get
            {
                return _sendStarttime;
            }
            set
            {
                if (_sendStarttime != value)
                {
                    _sendStarttime = value;
                    OnPropertyChanged("SendStartTime");
                }
            }
        }

        /// <summary>
        /// 寄件员代码
        /// </summary>
        private string _shipperCode;
        /// <summary>
        /// Free-text code, held separately from J_shippercode below; neither setter checks format
        /// or length.
        /// </summary>
        [DataMember]
        public string ShipperCode
        {
            get
            {
                return _shipperCode;
            }
            set
            {
                if (_shipperCode != value)
                {
                    _shipperCode = value;
                    OnPropertyChanged("ShipperCode");
                }
            }
        }

        /// <summary>
        /// 总声明重量
        /// </summary>
        ///  
        private double _totalWeight;
        /// <summary>
        /// Starts at 0 until set. SFExpressWeightSubmitParameter holds a property of the same name
        /// and behaviour on its own.
        /// </summary>
        [DataMember]
        public double TotalWeight
        {
            get
            {
                return _totalWeight;
            }
            set
            {
                if (_totalWeight != value)
                {
                    _totalWeight = value;
                    OnPropertyChanged("TotalWeight");
                }
            }
        }

        /// <summary>
        /// 面单大小
        /// </summary>
        private string _waybillSize;
        /// <summary>
        /// Waybill size is a free string rather than a list or enum, so any text is accepted here.
        /// </summary>
        [DataMember]
        public string WaybillSize
        {
            get
            {
                return _waybillSize;
            }
            set
            {
                if (_waybillSize != value)
                {
                    _waybillSize = value;
                    OnPropertyChanged("WaybillSize");
                }
            }
        }

        /// <summary>
        /// 公司名称
        /// </summary>
        private string _sendCompany;
        [DataMember]
        public string SendCompany
        {
            get
            {
                return _sendCompany;
            }
            set
            {
                if (_sendCompany != value)
                {
                    _sendCompany = value;
                    OnPropertyChanged("SendCompany");
                }
            }
        }

        /// <summary>
        /// 集奇代码
        /// </summary>
        private string j_shippercode;
        [DataMember]
        public string J_shippercode
        {
            get
            {
                return j_shippercode;
            }
            set
            {
                if (j_shippercode != value)
                {
                    j_shippercode = value;
                    OnPropertyChanged("j_shippercode");
                }
            }
        }

        private SFCurrencyCode _currency;
        [DataMember]
        public SFCurrencyCode Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged("Currency");
                }
            }
        }

        /// <summary>
        /// 发件所属地
        /// </summary>
        private string _sourceArea;
        /// <summary>
        /// Sender area as free text, compared ordinally and case-sensitively by !=.
        /// </summary>
        [DataMember]
        public string SourceArea
        {
            get
            {
                return _sourceArea;
            }
            set
            {
                if (_sourceArea != value)
                {
                    _sourceArea = value;
                    OnPropertyChanged("SourceArea");
                }
            }
        }


        /// <summary>
        /// 重量单位
        /// </summary>
        private SFUnitCode _cargoUint;
        /// <summary>
        /// Uses SFUnitCode, a different enum from the SFHLUnitCode in the SFHL classes.
        /// </summary>
        [DataMember]
        public SFUnitCode CargoUint
        {
            get
            {
                return _cargoUint;
            }
            set
            {
                if (_cargoUint != value)
                {
                    _cargoUint = value;
                    OnPropertyChanged("CargoUint");
                }
            }
        }

        /// <summary>
        /// 子母单
        /// </summary>
        private SFNumberType _sFOrderType;
        /// <summary>
        /// Order type as an SFNumberType enum; an unset instance holds the enum's zero member.
        /// </summary>
        [DataMember]
        public SFNumberType SFOrderType
        {
            get
            {
                return _sFOrderType;
            }
            set
            {
                if (_sFOrderType != value)
                {
                    _sFOrderType = value;
                    OnPropertyChanged("SFOrderType");
                }
            }
        }



       
    }

    /// <summary>
    /// 质量参数
    /// </summary>
    public class SFExpressWeightSubmitParameter:SubmitParameterBase
    {
        /// <summary>
        /// 总声明重量
        /// </summary>
        ///  
        private double _totalWeight;
        /// <summary>
        /// The only member of this class. It follows the same double rules as TotalWeight above: it
        /// starts at 0, and assigning NaN always notifies.
        /// </summary>
        [DataMember]
        public double TotalWeight
        {
            get
            {
                return _totalWeight;
            }
            set
            {
                if (_totalWeight != value)
                {
                    _totalWeight = value;
                    OnPropertyChanged("TotalWeight");
                }
            }
        }
    }
}
