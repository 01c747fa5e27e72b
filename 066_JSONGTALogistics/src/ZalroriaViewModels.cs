/*
 * Holds the Zalroria channel's bindable submit settings (transport service, signature type, goods
 * type, trade number and trade amount) and its print settings. Submit setters raise
 * OnPropertyChanged only when != reports a change. ZalroriaPrintParameter pairs display names with
 * integer codes, A4 with 1 and 4x4 with 2, in a fixed array exposed as PrintTypes. The chosen
 * format is kept separately as the string PrintType, and nothing in this class converts between
 * the integer codes and that string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    public class ZalroriaSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 运输服务
        /// </summary>
        private ZalroriaTransportType  _oType;
        [DataMember]
        public ZalroriaTransportType OType
        {
            get
            {
                return _oType;
            }
            set
            {
                if (_oType != value)
                {
                    _oType = value;
                    OnPropertyChanged("OType");
                }
            }
        }

        /// <summary>
        /// 签名方式 
        /// </summary>
        private ZalroriaSignType   _printCode;
        /// <summary>
        /// This property is named PrintCode but holds the signature method (签名方式) as a
        /// ZalroriaSignType.
        /// </summary>
        [DataMember]
        public ZalroriaSignType PrintCode
        {
            get
            {
                return _printCode;
            }
            set
            {
                if (_printCode != value)
                {
                    _printCode = value;
                    OnPropertyChanged("PrintCode");
                }
            }
        }

        /// <summary>
        /// 物品类型 
        /// </summary>
        private ZalroriaGoodsType   _typeNo;
        /// <summary>
        /// Goods type as a ZalroriaGoodsType enum; an unset instance holds the enum's zero member.
        /// </summary>
        [DataMember]
        public ZalroriaGoodsType TypeNo
        {
            get
            {
                return _typeNo;
            }
            set
            {
                if (_typeNo != value)
                {
                    _typeNo = value;
                    OnPropertyChanged("TypeNo");
                }
            }
        }

        /// <summary>
        /// 交易单号
        /// </summary>
        private string _trandeNo;
        [DataMember]
        public string TrandeNo
        {
            get
            {
                return _trandeNo;
            }
            set
            {
                if (_trandeNo != value)
                {
                    _trandeNo = value;
                    OnPropertyChanged("TrandeNo");
                }
            }
        }

        /// <summary>
        /// 交易金额
        /// </summary>
        private string _tradeAmount;
        /// <summary>
        /// Trade amount is kept as a string exactly as entered, with no numeric parsing or rounding
        /// here.
        /// </summary>
        [DataMember]
        public string TradeAmount
        {
            get
            {
                return _tradeAmount;
            }
            set
            {
                if (_tradeAmount != value)
                {
                    _tradeAmount = value;
                    OnPropertyChanged("TradeAmount");
                }
            }
        }
    }

    /// <summary>
    /// 打印参数
    /// </summary>
    public class ZalroriaPrintParameter : PrintParameterBase
    {
        /// <summary>
        /// A two-element array behind an IEnumerable, so consumers see it only as a sequence to
        /// enumerate.
        /// </summary>
        private IEnumerable<KeyValuePair<string, int>> _printTypes;

        public ZalroriaPrintParameter()
        {
            this._printTypes = new[] 
            { 
                new KeyValuePair<string,int>( "A4",1),
                new KeyValuePair<string,int>( "4x4",2)
            };
        }
        /// <summary>
        /// Unlike the other properties, this setter raises no OnPropertyChanged and the property
        /// has no [DataMember], so replacing the list does not refresh bindings.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> PrintTypes
        {
            get { return _printTypes; }
            set { _printTypes = value; }
        }

        /// <summary>
        /// 打印格式
        /// </summary>
        private string _printType;
        /// <summary>
        /// Starts null; the constructor picks no default from PrintTypes.
        /// </summary>
        [DataMember]
        public string PrintType
        {
            get
            {
                return _printType;
            }
            set
            {
                if (_printType != value)
                {
                    _printType = value;
                    OnPropertyChanged("PrintType");
                }
            }
        }
    }
}
