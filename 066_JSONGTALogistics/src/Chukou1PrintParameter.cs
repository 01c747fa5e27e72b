/*
 * Carries the Chukou1 print options for binding: two lists of Map choices, the selected entry of
 * each, and six yes/no flags, all exposed as data members with change notification. The
 * constructor fills both lists and preselects their first entries, so a new instance already has a
 * complete default selection; the flags start false. Every setter stores the value and then calls
 * the inherited OnPropertyChanged with a name that must match the property exactly, or bound
 * controls miss the update.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 出口易打印参数
    /// </summary>
    [DataContract]
    public class Chukou1PrintParameter : PrintParameterBase
    {
        private List<Map> _printPaperType;
        private List<Map> _printContoms;
        private Map _selectPrintPaperType;
        private Map _selectPrintContoms;
        private bool _isRefNo;
        private bool _isSku;
        private bool _isCustomsTitleEn;
        private bool _isCustomsTitleCn;
        private bool _isCustom;
        private bool _isRemark;

        /// <summary>
        /// 选取方式
        /// </summary>
        public Chukou1PrintParameter()
        {
            // Each list is assigned before it is indexed at [0] on the next line; reversing the
            // two would index a null list.
            PrintPaperType = new List<Map>() { new Map("经典A4", "classic_a4"), new Map("经典标签纸", "classic_label") };
            SelectPrintPaperType = PrintPaperType[0];
            PrintContoms = new List<Map>() {
                new Map("只打印地址","address"),
                new Map("同一张打印地址与报关单","address_costoms"),
                new Map("分开打印地址与报关单","address_costoms_split"),
                new Map("打印地址与配货清单","address_remark"),
                new Map("打印地址、报关单与配货清单","address_customs_remark_split") };
            // The first of the five layouts, the one with code "address", becomes the default,
            // just as classic_a4 does for paper.
            SelectPrintContoms = PrintContoms[0];
        }

        /// <summary>
        /// 打印纸类型
        /// </summary>
        [DataMember]
        public List<Map> PrintPaperType
        {
            get { return _printPaperType; }
            set
            {
                // Replacing the list leaves SelectPrintPaperType untouched, so a caller that swaps
                // in new choices must also pick a matching selection.
                if (_printPaperType != value)
                {
                    _printPaperType = value;
                    OnPropertyChanged("PrintPaperType");
                }
            }
        }

        /// <summary>
        /// 报关面单配置
        /// </summary>
        [DataMember]
        public List<Map> PrintContoms
        {
            get { return _printContoms; }
            set
            {
                // Same rule as for PrintPaperType: the entry in SelectPrintContoms stays as it was
                // when this list is replaced.
                if (_printContoms != value)
                {
                    _printContoms = value;
                    OnPropertyChanged("PrintContoms");
                }
            }
        }

        /// <summary>
        /// 选中的打印纸类型
        /// </summary>
        [DataMember]
        public Map SelectPrintPaperType
        {
            get { return _selectPrintPaperType; }
            set
            {
                // Map values are compared with !=, so a change is reported only when that
                // comparison says the entries differ.
                if (_selectPrintPaperType != value)
                {
                    _selectPrintPaperType = value;
                    OnPropertyChanged("SelectPrintPaperType");
                }
            }
        }

        /// <summary>
        /// 选中的报关信息
        /// </summary>
        [DataMember]
        public Map SelectPrintContoms
        {
            get { return _selectPrintContoms; }
            set
            {
                if (_selectPrintContoms != value)
                {
                    _selectPrintContoms = value;
                    OnPropertyChanged("SelectPrintContoms");
                }
            }
        }

        /// <summary>
        /// The six flags below are plain booleans that default to false; each raises a notification
        /// only on a real true/false flip.
        /// </summary>
        [DataMember]
        public bool IsRefNo
        {
            get { return _isRefNo; }
            set
            {
                // Setting the same value again, for example true over true, does nothing.
                if (_isRefNo != value)
                {
                    _isRefNo = value;
                    OnPropertyChanged("IsRefNo");
                }
            }
        }

        [DataMember]
        public bool IsSku
        {
            get { return _isSku; }
            set
            {
                if (_isSku != value)
                {
                    _isSku = value;
                    OnPropertyChanged("IsSku");
                }
            }
        }

        [DataMember]
        public bool IsCustomsTitleEn
        {
            get { return _isCustomsTitleEn; }
            set
            {
                if (_isCustomsTitleEn != value)
                {
                    _isCustomsTitleEn = value;
                    OnPropertyChanged("IsCustomsTitleEn");
                }
            }
        }

        [DataMember]
        public bool IsCustomsTitleCn
        {
            get { return _isCustomsTitleCn; }
            set
            {
                if (_isCustomsTitleCn != value)
                {
                    _isCustomsTitleCn = value;
                    OnPropertyChanged("IsCustomsTitleCn");
                }
            }
        }

        [DataMember]
        public bool IsCustom
        {
            get { return _isCustom; }
            set
            {
                if (_isCustom != value)
                {
                    _isCustom = value;
                    OnPropertyChanged("IsCustom");
                }
            }
        }

        [DataMember]
        public bool IsRemark
        {
            get { return _isRemark; }
            set
            {
                if (_isRemark != value)
                {
                    _isRemark = value;
                    OnPropertyChanged("IsRemark");
                }
            }
        }
    }
}
