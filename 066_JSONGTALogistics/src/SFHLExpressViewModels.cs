/*
 * Holds bindable settings for the SFHL express channel. The submit side covers return and battery
 * options, a remark, weight, sender and receiver company names and a cargo unit. The print side
 * covers label size and label type. Every setter stores the value and calls OnPropertyChanged only
 * when != reports a change, so assigning an equal value is silent. No defaults are set: enum
 * members start at their zero value, strings at null and Weight at 0, so a caller that wants other
 * starting values must assign them after construction.
 */
using System.Windows;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    //顺丰的
    /// <summary>
    /// 提交参数
    /// </summary>
    public class SFHLExpressSubmitParameter : SubmitParameterBase
    {
        #region 字段
        /// <summary>
        /// Return option as an SFHLReturnType enum. An unset instance holds the enum's zero member.
        /// </summary>
        private SFHLReturnType _isReturn;
        [DataMember]
        public SFHLReturnType IsReturn
        {
            get { return _isReturn; }
            set
            {
                if (_isReturn != value)
                {
                    _isReturn = value;
                    OnPropertyChanged("IsReturn");
                }
            }
        }

        /// <summary>
        /// Battery option as an SFHLElectricityType enum, reached only through IsBattery.
        /// </summary>
        private SFHLElectricityType isBattery;
        [DataMember]
        public SFHLElectricityType IsBattery
        {
            get
            {
                return isBattery;
            }
            set
            {
                if (isBattery != value)
                {
                    isBattery = value;
                    OnPropertyChanged("IsBattery");
                }
            }
        }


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
        /// Weight is compared as a double, so 1.0 and 1.0000000001 count as different and raise a
        /// notification, while reassigning 1.0 does not.
        /// </summary>
        private double _weight;
        [DataMember]
        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// Sender and receiver company names are free strings; null and "" differ under !=, so
        /// clearing a field from null to empty still notifies.
        /// </summary>
        private string _senderCompany;
        [DataMember]
        public string SenderCompany
        {
            get
            {
                return _senderCompany;
            }
            set
            {
                if (_senderCompany != value)
                {
                    _senderCompany = value;
                    OnPropertyChanged("SenderCompany");
                }
            }
        }

        private string _recverCompany;
        [DataMember]
        public string RecverCompany
        {
            get
            {
                return _recverCompany;
            }
            set
            {
                if (_recverCompany != value)
                {
                    _recverCompany = value;
                    OnPropertyChanged("RecverCompany");
                }
            }
        }
        

        /// <summary>
        /// Cargo unit as an SFHLUnitCode enum, separate from the SFUnitCode used by the SF express
        /// classes.
        /// </summary>
        private SFHLUnitCode  _cargoUints;
        [DataMember]
        public SFHLUnitCode  CargoUints
        {
            get
            {
                return _cargoUints;
            }
            set
            {
                if (  _cargoUints != value)
                {
                      _cargoUints = value;
                    OnPropertyChanged("CargoUints");
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// 打印参数
    /// </summary>
    public class SFHLExpressPrintParameter : PrintParameterBase
    {
        #region 字段
        /// <summary>
        /// Label size and label type are enums with no assigned default, so a new print parameter
        /// starts with each enum's zero member.
        /// </summary>
        private SFHLLabelSize  _labelSize;
        [DataMember]
        public SFHLLabelSize LabelSize
        {
            get
            {
                return _labelSize;
            }
            set
            {
                if ( _labelSize != value)
                {
                    _labelSize = value;
                    OnPropertyChanged("LabelSize");
                }
            }
        }

        private SFHLLabelType _labelType;
        [DataMember]
        public SFHLLabelType     LabelType
        {
            get
            {
                return _labelType;
            }
            set
            {
                if (  _labelType != value)
                {
                      _labelType = value;
                    OnPropertyChanged("Parameter");
                }
            }
        }
        #endregion

    }
}
