/*
 * Defines the Niumen channel's bindable submit and print settings, plus the data-contract request
 * classes grouped in the JSON region. The submit and print classes use change-notifying setters,
 * and NiumenSubmitParameters fixes defaults for language, item type and payment. Each request
 * class sets a fixed RequestName naming the remote operation (PreInputSet, DoGetNo, EmsKindList,
 * EPostUpload) beside icID, TimeStamp and MD5 fields that the caller fills. DataMember Name pins
 * each wire key's spelling and Order fixes the order in which members are written. RecListForJson
 * is the per-parcel record nested in NiumenOrderForJson, and it in turn nests
 * NiumenOrderProductForJson goods lines.
 */
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using JSON.GTA.Caching;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    //提交参数
    public class NiumenOldSubmitParameter : SubmitParameterBase
    {
        public NiumenOldSubmitParameter()
        {

        }
    }

    /// <summary>
    /// 提交参数类
    /// </summary>
    [DataContract]
    public class NiumenSubmitParameters : SubmitParameterBase
    {
        /// <summary>
        /// 物品类型
        /// </summary>
        private NiumenItemTypes _itemType;
        [DataMember]
        public NiumenItemTypes ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                if (_itemType != value)
                {
                    _itemType = value;
                    OnPropertyChanged("ItemType");
                }
            }
        }


        /// <summary>
        /// 打印报关语言
        /// </summary>
        private NiumenNLanguages _nLanguage;
        [DataMember]
        public NiumenNLanguages NLanguage
        {
            get
            {
                return _nLanguage;
            }
            set
            {
                if (_nLanguage != value)
                {
                    _nLanguage = value;
                    OnPropertyChanged("NLanguage");
                }
            }
        }

        /// <summary>
        /// 付款方式
        /// </summary>
        private NiumenNPayWays _npayWay;
        [DataMember]
        public NiumenNPayWays NpayWay
        {
            get
            {
                return _npayWay;
            }
            set
            {
                if (_npayWay != value)
                {
                    _npayWay = value;
                    OnPropertyChanged("NpayWay");
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public NiumenSubmitParameters()
        {
            // Defaults go through the setters, so each raises OnPropertyChanged unless the default
            // equals the enum's zero value that the field already holds.
            this.NLanguage = NiumenNLanguages.chinaLand;
            this.ItemType = NiumenItemTypes.bag;
            this.NpayWay = NiumenNPayWays.monthPay;
        }
    }



    /// <summary>
    /// 打印参数类
    /// </summary>
    [DataContract]
    public class NiumenPrintParameters :PrintParameterBase 
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public NiumenPrintParameters()
        {
            // Starts empty, and nothing in this class fills it. The private setter means callers
            // add items to this collection rather than replace it. SelectPrintTypes gets no
            // default.
            this.PrintTypes = new ObservableCollection<Map>();
        }


        

        /// <summary>
        /// 纸张类型
        /// </summary>
        [DataMember]
        public ObservableCollection<Map> PrintTypes { get; private set; }


        /// <summary>
        /// 打印格式的参数
        /// </summary>
        private Map _selectPrintTypes;
        /// <summary>
        /// Holds the chosen paper entry, expected to be one of PrintTypes, although the setter does
        /// not check that it is.
        /// </summary>
        [DataMember]
        public Map SelectPrintTypes
        {
            get { return _selectPrintTypes; }
            set
            {
                if (_selectPrintTypes != value)
                {
                    _selectPrintTypes = value;
                    OnPropertyChanged("SelectPrintTypes");
                }
            }
        }
    }


    #region 对接JSON数据


    /// <summary>
    /// 提交订单包装
    /// </summary>
    [DataContract(Name = "NiumenOrderForJson")]
    public class NiumenOrderForJson
    {
        /// <summary>
        /// RequestName is set only here. DataContractSerializer does not run constructors when it
        /// deserializes, so a read-back instance has the value only if the input contained it.
        /// </summary>
        public NiumenOrderForJson()
        {
            this.RequestName = "PreInputSet";
        }
        [DataMember(Name = "RequestName", Order = 0)]
        public string RequestName { get; set; }

        /// <summary>
        /// Here icID is a long, while the other request classes declare it as a string, so this one
        /// is written as a number.
        /// </summary>
        [DataMember(Name = "icID", Order = 1)]
        public long icID { get; set; }


        /// <summary>
        /// TimeStamp and MD5 are plain carriers; this class neither computes nor checks them.
        /// </summary>
        [DataMember(Name = "TimeStamp", Order = 2)]
        public long TimeStamp { get; set; }

        [DataMember(Name = "MD5", Order = 3)]
        public string MD5 { get; set; }

        /// <summary>
        /// A null list is written as null rather than left out, because EmitDefaultValue is left at
        /// its default of true.
        /// </summary>
        [DataMember(Name = "RecList", Order = 4)]
        public List<RecListForJson> RecList { get; set; }
    }

    /// <summary>
    /// 构建对象包装
    /// </summary>
    [DataContract(Name = "RecListForJson")]
    public class RecListForJson
    {
        public RecListForJson()
        {
            // Sets 0 explicitly, the same value an int property already starts with.
            this.iID = 0;
        }

        [DataMember(Name = "iID", Order = 0)]
        public int iID { get; set; }

        /// <summary>
        /// nItemType, nLanguage and nPayWay are plain ints. The enum settings in
        /// NiumenSubmitParameters must be converted to ints before they are stored here, since this
        /// class does no conversion.
        /// </summary>
        [DataMember(Name = "nItemType", Order = 1)]
        public int  nItemType { get; set; }

        [DataMember(Name = "nLanguage", Order = 2)]
        public int nLanguage { get; set; }


        [DataMember(Name = "cEmsKind", Order = 3)]
        public string cEmsKind { get; set; }

        [DataMember(Name = "cDes", Order = 4)]
        public string cDes { get; set; }

        [DataMember(Name = "nPayWay", Order = 5)]
        public int nPayWay { get; set; }

        [DataMember(Name = "cNum", Order = 6)]
        public string cNum { get; set; }

        [DataMember(Name = "cNo", Order = 7)]
        public string cNo { get; set; }

        [DataMember(Name = "cRNo", Order = 8)]
        public string cRNo { get; set; }

        [DataMember(Name = "cReceiver", Order = 9)]
        public string cReceiver { get; set; }

        [DataMember(Name = "cRUnit", Order = 10)]
        public string cRUnit { get; set; }

        [DataMember(Name = "cRAddr", Order = 11)]
        public string cRAddr { get; set; }

        [DataMember(Name = "cRCity", Order = 12)]
        public string cRCity { get; set; }

        [DataMember(Name = "cRPostcode", Order = 13)]
        public string cRPostcode { get; set; }

        [DataMember(Name = "cRProvince", Order = 14)]
        public string cRProvince { get; set; }

        [DataMember(Name = "cRCountry", Order = 15)]
        public string cRCountry { get; set; }

        [DataMember(Name = "cRPhone", Order = 16)]
        public string cRPhone { get; set; }

        [DataMember(Name = "cREMail", Order = 17)]
        public string cREMail { get; set; }
        [DataMember(Name = "cRSms", Order = 18)]
        public string cRSms { get; set; }


        /// <summary>
        /// The per-parcel goods lines, each with names, quantity and unit price. A parcel may carry
        /// several of them.
        /// </summary>
        [DataMember(Name = "GoodsList", Order = 19)]
        public List<NiumenOrderProductForJson> GoodsList { get; set; }

        [DataMember(Name = "fWeight", Order = 20)]
        public double fWeight { get; set; }

    }

    [DataContract(Name = "NiumenOrderProductForJson")]
    public class NiumenOrderProductForJson
    {
        [DataMember(Name = "cxGoods", Order = 0)]
        public string cxGoods { get; set; }

        [DataMember(Name = "cxGoodsA", Order = 1)]
        public string cxGoodsA { get; set; }

        [DataMember(Name = "ixQuantity", Order = 2)]
        public int ixQuantity { get; set; }

        /// <summary>
        /// Decimal keeps prices exact in base ten: 0.1 stays 0.1 instead of the nearest binary
        /// double, as would happen in fWeight.
        /// </summary>
        [DataMember(Name = "fxPrice", Order = 3)]
        public decimal fxPrice { get; set; }
    }

    [DataContract(Name = "NiumenNoOrderForJson")]
    public class NiumenNoOrderForJson
    {
        /// <summary>
        /// Copies the id, timestamp, signature and channel kind from the caller and fixes
        /// RequestName to DoGetNo and iType to 0. With no parameterless constructor, every caller
        /// must supply all four values.
        /// </summary>
        public NiumenNoOrderForJson(string  Id, long timeStamp, string mD5,string emsKind)
        {
            this.RequestName = "DoGetNo";
            this.icID = Id;
            this.TimeStamp = timeStamp;
            this.cEmsKind = emsKind;
            this.MD5 = mD5;
            this.iType = 0;

        }
        [DataMember(Name = "RequestName", Order = 0)]
        public string RequestName { get; set; }

        [DataMember(Name = "icID", Order = 1)]
        public string icID { get; set; }


        [DataMember(Name = "TimeStamp", Order = 2)]
        public long TimeStamp { get; set; }

        [DataMember(Name = "MD5", Order = 3)]
        public string MD5 { get; set; }


        [DataMember(Name = "cEmsKind", Order = 4)]
        public string cEmsKind { get; set; } 


        [DataMember(Name = "iType", Order = 5)]
        public int iType { get; set;}

    }

    [DataContract(Name = "ChannelsForJson")]
    public class ChannelsForJson
    {
        /// <summary>
        /// Builds the EmsKindList request from the id, timestamp and signature alone; it carries no
        /// other fields.
        /// </summary>
        public ChannelsForJson(string id, long timeStap, string md5)
        {
            this.RequestName = "EmsKindList";
            this.icID = id;
            this.TimeStamp = timeStap;
            this.MD5 = md5;
        }
        [DataMember(Name = "RequestName", Order = 0)]
        public string RequestName { get; set; }

        [DataMember(Name = "icID", Order = 1)]
        public string icID { get; set; }

        [DataMember(Name = "TimeStamp", Order = 2)]
        public long TimeStamp { get; set; }

        [DataMember(Name = "MD5", Order = 3)]
        public string MD5 { get; set; }
    }

    [DataContract(Name = "NiumenOrderEUBForJson")]
    public class NiumenOrderEUBForJson
    {
        /// <summary>
        /// Fixes RequestName to EPostUpload and cOrigin to "CN"; every other field starts null or
        /// zero until set.
        /// </summary>
        public NiumenOrderEUBForJson()
        {
            this.RequestName = "EPostUpload";
            this.cOrigin = "CN";
        }
        [DataMember(Name = "RequestName", Order = 0)]
        public string RequestName { get; set; }

        [DataMember(Name = "icID", Order = 1)]
        public string icID { get; set; }

        [DataMember(Name = "TimeStamp", Order = 2)]
        public long TimeStamp { get; set; }

        [DataMember(Name = "MD5", Order = 3)]
        public string MD5 { get; set; }

        [DataMember(Name = "cNum", Order = 4)]
        public string cNum { get; set; }

        [DataMember(Name = "cEmsKind", Order = 5)]
        public string cEmsKind { get; set; }

        [DataMember(Name = "cDes", Order = 6)]
        public string cDes { get; set; }

        [DataMember(Name = "fWeight", Order = 7)]
        public double fWeight { get; set; }

        [DataMember(Name = "cReceiver", Order = 8)]
        public string cReceiver { get; set; }

        [DataMember(Name = "cRAddr", Order = 9)]
        public string cRAddr { get; set; }

        [DataMember(Name = "cRCity", Order = 10)]
        public string cRCity { get; set; }

        [DataMember(Name = "cRProvince", Order = 11)]
        public string cRProvince { get; set; }

        [DataMember(Name = "cRCountry", Order = 12)]
        public string cRCountry { get; set; }

        [DataMember(Name = "cRPostcode", Order = 13)]
        public string cRPostcode { get; set; }

        [DataMember(Name = "cRPhone", Order = 14)]
        public string cRPhone { get; set; }

        [DataMember(Name = "cRSms", Order = 15)]
        public string cRSms { get; set; }

        /// <summary>
        /// Unlike RecListForJson, goods are flat fields here, so one request carries a single goods
        /// description pair, quantity and price.
        /// </summary>
        [DataMember(Name = "cGoods", Order = 16)]
        public string cGoods { get; set; }

        [DataMember(Name = "cGoodsA", Order = 17)]
        public string cGoodsA { get; set; }

        [DataMember(Name = "iQuantity", Order = 18)]
        public int iQuantity { get; set; }

        [DataMember(Name = "cOrigin", Order = 19)]
        public string cOrigin { get; set; }

        [DataMember(Name = "fPrice", Order = 20)]
        public decimal fPrice { get; set; }







    }

    #endregion



}
