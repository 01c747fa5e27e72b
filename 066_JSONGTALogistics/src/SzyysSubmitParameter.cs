/*
 * Holds the Szyys pack-type and payment-type selections as bindable enum properties for
 * data-contract serialisation. Both start at their enum's default value and notify only when
 * changed.
 */
using System.Runtime.Serialization;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    [DataContract]
    public class SzyysSubmitParameter : SubmitParameterBase
    {
        SzyysPackTypeIds _selectPackTypeIds;
        [DataMember]
        public SzyysPackTypeIds SelectPackTypeIds
        {
            get { return _selectPackTypeIds; }
            set
            {
                // Enum values compare by value, so choosing the current option again raises
                // nothing.
                if (_selectPackTypeIds != value)
                {
                    _selectPackTypeIds = value;
                    OnPropertyChanged("SelectPackTypeIds");
                }
            }
        }

        SzyysPaymentTypeIds _selectPaymentTypeIds;
        [DataMember]
        public SzyysPaymentTypeIds SelectPaymentTypeIds
        {
            get { return _selectPaymentTypeIds; }
            set
            {
                if (_selectPaymentTypeIds != value)
                {
                    _selectPaymentTypeIds = value;
                    OnPropertyChanged("SelectPaymentTypeIds");
                }
            }
        }
    }
}
