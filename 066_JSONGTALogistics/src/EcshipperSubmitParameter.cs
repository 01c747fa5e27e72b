/*
 * Keeps the selected customs-declaration type and currency for an Ecshipper submission as data
 * members that notify bound views when changed.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 一邮致信
    /// </summary>
    [DataContract]
    public class EcshipperSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// With no constructor, both selections start at the default value of their types until one
        /// is assigned.
        /// </summary>
        private EcshipperCustomsTypes _selectCustomsTypes;
        /// <summary>
        /// 选中报关方式
        /// </summary>
        [DataMember]
        public EcshipperCustomsTypes SelectCustomsTypes
        {
            get { return _selectCustomsTypes; }
            set
            {
                // The value is stored before OnPropertyChanged runs, so handlers reading the
                // property already see the new selection.
                if (_selectCustomsTypes != value)
                {
                    _selectCustomsTypes = value;
                    OnPropertyChanged("SelectCustomsTypes");
                }
            }
        }

        private EcshipperCurrentcys _selectCurrentcys;
        /// <summary>
        /// 选中币种
        /// </summary>
        [DataMember]
        public EcshipperCurrentcys SelectCurrentcys
        {
            get { return _selectCurrentcys; }
            set
            {
                if (_selectCurrentcys != value)
                {
                    _selectCurrentcys = value;
                    OnPropertyChanged("SelectCurrentcys");
                }
            }
        }
    }
}
