/*
 * Holds Alsator submission choices as bindable properties marked for data-contract serialisation.
 * Each setter stores the value and raises PropertyChanged through the shared base only when the
 * new value differs, so assigning the same value again raises nothing.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Submit settings for Alsator. The constructor sets the defaults for cargo, goods category and
    /// insurance.
    /// </summary>
    [DataContract]
    public class AlsatorPostSubmitParameter : SubmitParameterBase
    {
        AlsatorCargoCodes _cargoCode;
        /// <summary>
        /// 普通性质
        /// </summary>
        [DataMember]
        public AlsatorCargoCodes CargoCode
        {
            get { return this._cargoCode; }
            set
            {
                // An equal value returns early, so no notification fires and listeners are not
                // refreshed for nothing.
                if (this._cargoCode != value)
                {
                    this._cargoCode = value;
                    OnPropertyChanged("CargoCode");
                }
            }
        }

        AlsatorGoodsCateGorys _goodsCateGory;
        [DataMember]
        public AlsatorGoodsCateGorys GodosCateGory
        {
            get { return this._goodsCateGory; }
            set
            {
                if (this._goodsCateGory != value)
                {
                    this._goodsCateGory = value;
                    // The notification uses the property's own spelling, GodosCateGory, and
                    // binding listeners must match it exactly, so renaming the property means
                    // changing this string too.
                    OnPropertyChanged("GodosCateGory");

                }
            }
        }
        string _goodsSortDescribe;
        /// <summary>
        /// 货物物品备注
        /// </summary>
        [DataMember]
        public string GoodsSortDescribe
        {
            get { return this._goodsSortDescribe; }
            set
            {
                // Strings compare by content here, so an equal string from another source counts
                // as unchanged.
                if (this._goodsSortDescribe != value)
                {
                    this._goodsSortDescribe = value;
                    OnPropertyChanged("GoodsSortDescribe");
                }
            }
        }

        AlsatorInsureds _insured;
        /// <summary>
        /// 是否保价
        /// </summary>
        [DataMember]
        public AlsatorInsureds Insured
        {
            get { return this._insured; }
            set
            {
                if (this._insured != value)
                {
                    this._insured = value;
                    this.OnPropertyChanged("Insured");
                }
            }
        }

        /// <summary>
        /// The defaults go through the setters, but no handler can be attached yet inside the
        /// constructor, so these assignments raise no events.
        /// </summary>
        public AlsatorPostSubmitParameter()
        {
            this.CargoCode = AlsatorCargoCodes.D;
            this.GodosCateGory = AlsatorGoodsCateGorys.D;
            this.Insured = AlsatorInsureds.N;

        }
    }
}
