/*
 * Holds Yanwen print options as bindable properties: label size, and whether to print an invoice
 * and a customs declaration. Each raises PropertyChanged only on a real change. The constructor
 * picks A4 labels, and both document flags start false.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 燕文打印参数
    /// </summary>
    public class YanwenPrintParameter : PrintParameterBase
    {
        /// <summary>
        /// 初始化一个燕文打印参数模型
        /// </summary>
        public YanwenPrintParameter()
        {           
            // Assigned through the setter, but no handler can be attached during construction, so
            // this raises no event.
            LabelSize = YanwenLabelType.A4;
        }

        YanwenLabelType _labelSize;
        /// <summary>
        /// 标签尺寸
        /// </summary>
        [DataMember]
        public YanwenLabelType LabelSize
        {
            get { return this._labelSize; }
            set
            {
                if (this._labelSize != value)
                {
                    this._labelSize = value;
                    OnPropertyChanged("LabelSize");
                }
            }
        }

        bool _isInvoice;
        /// <summary>
        /// 发票
        /// </summary>
        [DataMember]
        public bool IsInvoice
        {
            get { return this._isInvoice; }
            set
            {
                // Unchanged values raise nothing.
                if (this._isInvoice != value)
                {
                    this._isInvoice = value;
                    OnPropertyChanged("IsInvoice");
                }
            }
        }

        bool _isDeclared;
        /// <summary>
        /// 报关单
        /// </summary>
        [DataMember]
        public bool IsDeclared
        {
            get { return this._isDeclared; }
            set
            {
                if (this._isDeclared != value)
                {
                    this._isDeclared = value;
                    OnPropertyChanged("IsDeclared");
                }
            }
        }
    }
}
