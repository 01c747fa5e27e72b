/*
 * Collects UBI submission options: service option, battery type and packing, invoice currency,
 * posting facility and instruction, recipient company, a dangerous-goods flag and a weight. Every
 * setter stores the value and raises PropertyChanged with the property name only when the value
 * differs, so a bound UI refreshes once per real change. Nothing is validated. Strings start null,
 * enums start at their default value, the flag starts false and the weight starts at 0.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    public class UBISubmitParameter : SubmitParameterBase
    {

        /// <summary>
        /// Free text rather than an enum, so any string is accepted.
        /// </summary>
        string _serviceOption;
        [DataMember]
        public string ServiceOption
        {
            get { return this._serviceOption; }
            set
            {
                if (this._serviceOption != value)
                {
                    this._serviceOption = value;
                    OnPropertyChanged("ServiceOption");
                }
            }
        }

        UBIBatteryType _batteryType;
        /// <summary>
        /// 电池类型
        /// </summary>
        [DataMember]
        public UBIBatteryType BatteryType
        {
            get { return this._batteryType; }
            set
            {
                if (this._batteryType != value)
                {
                    this._batteryType = value;
                    OnPropertyChanged("BatteryType");
                }
            }
        }

        /// <summary>
        /// Notifies under the name BatterPacking, which matches the property's spelling.
        /// </summary>
        UBIBatteryPickType _batterPacking;
        /// <summary>
        /// 电池配货
        /// </summary>
        [DataMember]
        public UBIBatteryPickType BatterPacking
        {
            get { return this._batterPacking; }
            set
            {
                if (this._batterPacking != value)
                {
                    this._batterPacking = value;
                    OnPropertyChanged("BatterPacking");
                }
            }
        }

        /// <summary>
        /// Backed by an enum, so only currencies defined in UBICurrenciesType can be chosen.
        /// </summary>
        UBICurrenciesType  _invoiceCurrency;
        /// <summary>
        /// 币种
        /// </summary>
        [DataMember]
        public UBICurrenciesType InvoiceCurrency
        {
            get { return this._invoiceCurrency; }
            set
            {
                if (this._invoiceCurrency != value)
                {
                    this._invoiceCurrency = value;
                    OnPropertyChanged("InvoiceCurrency");
                }
            }
        }

        string _facility;//何处投寄
        [DataMember]
        public string Facility
        {
            get { return this._facility; }
            set
            {
                if (this._facility != value)
                {
                    this._facility = value;
                    OnPropertyChanged("Facility");
                }
            }
        }

        string _instruction;//投寄指示
        [DataMember]
        public string Instruction
        {
            get { return this._instruction; }
            set
            {
                if (this._instruction != value)
                {
                    this._instruction = value;
                    OnPropertyChanged("Instruction");
                }
            }
        }

        string _recipientCompany;//收件人公司
        [DataMember]
        public string RecipientCompany
        {
            get { return this._recipientCompany; }
            set
            {
                if (this._recipientCompany != value)
                {
                    this._recipientCompany = value;
                    OnPropertyChanged("RecipientCompany");
                }
            }
        }

        bool _dangerousGoods;//危险品
        [DataMember]
        public bool DangerousGoods
        {
            get { return this._dangerousGoods; }
            set
            {
                if (this._dangerousGoods != value)
                {
                    this._dangerousGoods = value;
                    OnPropertyChanged("DangerousGoods");
                }
            }

        }

        /// <summary>
        /// Uses exact double equality. Going from 0 to 1.0 raises once and a second 1.0 raises
        /// nothing, while NaN never equals itself and raises on every assignment.
        /// </summary>
        double _weight;//重量
        [DataMember]
        public double Weight
        {
            get { return this._weight; }
            set
            {
                if (this._weight != value)
                {
                    this._weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
    }


}
