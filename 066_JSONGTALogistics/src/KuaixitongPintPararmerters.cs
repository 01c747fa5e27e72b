/*
 * Holds the print options for the Kuaixitong channel as bindable option lists, each paired with a
 * currently selected entry. The constructor fills four lists with display-text/value Map pairs and
 * selects the first entry of each, so a newly built instance starts with a selection in every
 * list. Every setter compares the new value with the stored one using != and calls
 * OnPropertyChanged only when they differ, so assigning the same value again raises nothing. Of
 * the members declared here, only the paper-type, customs-form and item-detail lists and their
 * selections carry [DataMember]; the packing-list pair does not.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.Serialization;
using JSON.GTA.Caching;


namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 打印参数类
    /// </summary>
    [DataContract]
    public class KuaixitongPintPararmerters : PrintParameterBase
    {
        /// <summary>
        /// 是否打印配货单（用于小票打印机和喷墨打印机）
        /// </summary>


        private List<Map> _peihuoInfo;

        /// <summary>
        /// Options for whether a packing list is printed, built by the constructor as "0" for no
        /// and "1" for yes. It has no [DataMember], so it is left out when this [DataContract]
        /// class is serialized.
        /// </summary>
        public List<Map> PeihuoInfo
        {
            get { return _peihuoInfo; }
            set
            {
                if (_peihuoInfo != value)
                {
                    _peihuoInfo = value;
                    this.OnPropertyChanged("PeihuoInfo");
                }
            }
        }

        /// <summary>
        /// The chosen packing-list option, which the constructor sets to the "0" entry. It is not a
        /// data member either, and DataContractSerializer does not run constructors when it
        /// deserializes, so a read-back instance leaves it null.
        /// </summary>
        private Map _selectPeihuoInfo;

        public Map SelectPeihuoInfo
        {
            get { return _selectPeihuoInfo; }
            set
            {
                if (_selectPeihuoInfo != value)
                {
                    _selectPeihuoInfo = value;
                    this.OnPropertyChanged("SelectPeihuoInfo");
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public KuaixitongPintPararmerters()
        {
            // Each list is assigned before its selection because the selection reads element 0 of
            // that list; with the order swapped, indexing the still-null list would throw.
            this.PrintPaperType = new List<Map>()
            {
               new Map("A4","A4"),
               new Map("标签纸(100*90)","Label_100_90"),
               new Map("标签纸(100*100)","Label_100_100")
            };
            this.SelectPrintType = this.PrintPaperType[0];

            this.AbColset = new List<Map>()
            {
                new Map("打印报关单","Y"),
                new Map("标不打印报关单(100*90)","N")
            };
            this.SelectAbColset = this.AbColset[0];

            this.ItemTitle = new List<Map>()
            {
                new Map("显示物品详情","0"),
                new Map("不显示物品详情(100*90)","1")
            };
            this.SelectItemTitle = this.ItemTitle[0];

            // Assigning through the properties raises OnPropertyChanged during construction, since
            // each new list differs from the null field it replaces.
            this.PeihuoInfo = new List<Map>()
            {

                new Map("不打印配货单","0"),
                new Map("打印配货单","1")
            };
            this.SelectPeihuoInfo = this.PeihuoInfo[0];

        }

        /// <summary>
        /// 打印纸张类型
        /// </summary>
        private List<Map> _printPaperType;
        [DataMember]
        public List<Map> PrintPaperType
        {
            get { return _printPaperType; }
            set
            {
                if (_printPaperType != value)
                {
                    _printPaperType = value;
                    this.OnPropertyChanged("PrintPaperType");
                }
            }
        }

        private List<Map> _abColset;
        [DataMember]
        public List<Map> AbColset
        {
            get { return _abColset; }
            set
            {
                if (_abColset != value)
                {
                    _abColset = value;
                    this.OnPropertyChanged("AbColset");
                }
            }
        }

        private List<Map> _itemTitle;
        [DataMember]
        public List<Map> ItemTitle
        {
            get { return _itemTitle; }
            set
            {
                if (_itemTitle != value)
                {
                    _itemTitle = value;
                    this.OnPropertyChanged("ItemTitle");
                }
            }
        }

        /// <summary>
        /// Starts as the A4 entry of PrintPaperType. Whether a new Map counts as a change depends
        /// on how Map defines != (by reference unless Map overloads it).
        /// </summary>
        private Map _selectPrintType;
        [DataMember]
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

        private Map _selectAbColset;
        [DataMember]
        public Map SelectAbColset
        {
            get { return _selectAbColset; }
            set
            {
                if (_selectAbColset != value)
                {
                    _selectAbColset = value;
                    this.OnPropertyChanged("SelectAbColset");
                }
            }
        }

        /// <summary>
        /// Starts as the "0" entry of ItemTitle. Like the other selections, it must refer to an
        /// element of its list for a bound selector to show it as chosen.
        /// </summary>
        private Map _selectItemTitle;

        [DataMember]
        public Map SelectItemTitle
        {
            get { return _selectItemTitle; }
            set
            {
                if (_selectItemTitle != value)
                {
                    _selectItemTitle = value;
                    this.OnPropertyChanged("SelectItemTitle");
                }
            }
        }
    }
}
