/*
 * Holds the Emmis label print options, label size and whether to include an invoice, with change
 * notification for binding; a new instance starts at A4 with no invoice.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Emmis打印参数模型
    /// </summary>
    public class EmmisPrintParameter : PrintParameterBase
    {
        private EmmisLabelType _labelSize;
        private bool _isInvoice;

        /// <summary>
        /// 标签尺寸
        /// </summary>
        [DataMember]
        public EmmisLabelType LabelSize
        {
            get { return _labelSize; }
            set
            {
                if (_labelSize != value)
                {
                    _labelSize = value;
                    OnPropertyChanged("LabelSize");
                }
            }
        }  

        /// <summary>
        /// 是否打印发票
        /// </summary>
        [DataMember]
        public bool IsInvoice
        {
            get { return _isInvoice; }
            set
            {
                if (_isInvoice != value)
                {
                    _isInvoice = value;
                    OnPropertyChanged("IsInvoice");
                }
            }
        }

        public EmmisPrintParameter()
        {
            // Going through the property raises a notification, but no handler can be attached yet
            // during construction, so it has no visible effect.
            LabelSize = EmmisLabelType.A4;
        }
    }
}
