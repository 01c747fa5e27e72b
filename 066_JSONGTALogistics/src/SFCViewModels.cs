/*
 * Holds the SFC channel's bindable submit settings (payment type and declared value) and its print
 * options. SFCPrintParameter's constructor builds two Map lists, paper type (A4 as "0", thermal as
 * "1") and print content ("1" to "3"), and selects the first of each, so a new instance starts on
 * A4 with 10*10 content. Setters raise OnPropertyChanged only when != reports a change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 提交参数类
    /// </summary>
    [DataContract]
    public class SFCSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 付款方式
        /// </summary>
        private SFCPayCashType _selectPayCashType;
        [DataMember]
        public SFCPayCashType SelectPayCashType
        {
            get { return _selectPayCashType; }
            set
            {
                if (_selectPayCashType != value)
                {
                    _selectPayCashType = value;
                    OnPropertyChanged("SelectPayCashType");
                }
            }
        }

        /// <summary>
        /// 申报价值
        /// </summary>
        /// 
        private double _estimateValue;
        [DataMember]
        public double EstimateValue
        {
            get
            {
                return _estimateValue;
            }
            set
            {
                // Double != has edge cases: setting NaN over NaN still notifies because NaN never
                // equals itself, while 0.0 and -0.0 compare equal and do not notify.
                if (_estimateValue != value)
                {
                    _estimateValue = value;
                    OnPropertyChanged("EstimateValue");
                }
            }
        }
    }

    /// <summary>
    /// 打印参数类
    /// </summary>
    [DataContract]
    public class SFCPrintParameter : PrintParameterBase
    {

        /// <summary>
        /// 初始化
        /// </summary>
        public SFCPrintParameter()
        {
            // The list must be assigned before SelectPrintType reads its element 0, and the same
            // order holds for PrintContent below; reversing either pair would index a null list.
            this.PrintTypes = new List<Map>()
            {
                new Map("A4","0"),
                new Map("热敏","1")
            };
            this.SelectPrintType = this.PrintTypes[0];
            // Content values run "1" to "3" for 10*10, 10*15/2 and 10*15/1, so a selection's value
            // is one of these three strings.
            this.PrintContent = new List<Map>()
            {
                new Map("10*10","1"),
                new Map("10*15/2","2"),
                new Map("10*15/1","3"),
            };
            this.SelectPrintContent = this.PrintContent[0];
        }

     

        /// <summary>
        /// 打印纸张类型
        /// </summary>
        private List<Map> _printTypes;
        [DataMember]
        public List<Map> PrintTypes
        {
            get { return _printTypes; }
            set
            {
                if (_printTypes != value)
                {
                    _printTypes = value;
                    this.OnPropertyChanged("PrintTypes");
                }
            }
        }

        /// <summary>
        /// 打印内容
        /// </summary>
        private List<Map> _printContent;
        [DataMember]
        public List<Map> PrintContent
        {
            get { return _printContent; }
            set
            {
                if (_printContent != value)
                {
                    _printContent = value;
                    this.OnPropertyChanged("PrintContent");
                }
            }
        }



        /// <summary>
        /// 打印类型
        /// </summary>
        private Map _selectPrintType;
        /// <summary>
        /// Neither this nor SelectPrintContent has [DataMember], so in this [DataContract] class
        /// the lists are serialized but the selections are not.
        /// </summary>
        public Map SelectPrintType
        {
            get { return _selectPrintType; }
            set
            {
                if (_selectPrintType != value)
                {
                    _selectPrintType = value;
                    this.OnPropertyChanged("SelectPrintType");
                }
            }
        }

        /// <summary>
        /// 打印内容
        /// </summary>
        private Map _selectPrintContent;
        public Map SelectPrintContent
        {
            get { return _selectPrintContent; }
            set
            {
                if (_selectPrintContent != value)
                {
                    _selectPrintContent = value;
                    this.OnPropertyChanged("SelectPrintContent");
                }
            }
        }

       

    }
}
