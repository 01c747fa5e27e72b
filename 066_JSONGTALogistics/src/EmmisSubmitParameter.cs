/*
 * Holds the declared value and declared weight for an Emmis submission, both decimals that start
 * at zero and raise change notifications when assigned a different amount.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Emmis提交参数
    /// </summary>
    public class EmmisSubmitParameter : SubmitParameterBase
    {
        private decimal _declareValue;
        private decimal _declareWeight;

        /// <summary>
        /// 申报价值
        /// </summary>
        [DataMember]
        public decimal DeclareValue
        {
            get { return _declareValue; }
            set
            {
                // Decimal equality ignores scale: setting 1.00 while 1.0 is stored counts as no
                // change, so 1.0 is kept and nothing is raised.
                if (_declareValue != value)
                {
                    _declareValue = value;
                    OnPropertyChanged("DeclareValue");
                }
            }
        }

        /// <summary>
        /// 申报重量
        /// </summary>
        [DataMember]
        public decimal DeclareWeight
        {
            get { return _declareWeight; }
            set
            {
                if (_declareWeight != value)
                {
                    _declareWeight = value;
                    OnPropertyChanged("DeclareWeight");
                }
            }
        }

    }
}
