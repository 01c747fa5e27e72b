/*
 * Offers the paper and label layouts for this print job as a fixed list of display-text and key
 * pairs, with the first one selected at construction. Four flags choose whether to print the
 * address, declaration, distribution information and time. All properties are marked for
 * data-contract serialisation and raise PropertyChanged through the shared base only on change.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 华远集运打印参数
    /// </summary>
    [DataContract]
    public class WebCOrderPrintParameter : PrintParameterBase
    {
        public WebCOrderPrintParameter()
        {
            // Each Map pairs the text shown to the user with its key, for example "标签(100*150)"
            // with "100-150". The two six-per-page A4 layouts are told apart by the keys "A4-6"
            // and "A4-6-1".
            PrintPaperType = new List<Map>()
                {
                    new Map("标签(80*64)","80-64"),                
                    new Map("标签(80*86)","80-86"),
                    new Map("标签(100*100)","100-100"),
                    new Map("标签(100*150)","100-150"),
                    new Map("A4(3 张)","A4-3"),
                    new Map("A4 6 张(80*86)","A4-6"),
                    new Map("A4(8 张)","A4-8"),                
                    new Map("A4(4 张)","A4-4"),
                    new Map("A4 6 张(100*100)","A4-6-1")
                };
            // Selects the 80*64 label by default, so reordering the list changes the default.
            SelectPrintPaperType = PrintPaperType[0];
        }

        List<Map> _printPaperType;
        [DataMember]
        public List<Map> PrintPaperType
        {
            get { return this._printPaperType; }
            set
            {
                // List compares by reference, so assigning a new list instance notifies even if
                // its contents match.
                if (this._printPaperType != value)
                {
                    this._printPaperType = value;
                    OnPropertyChanged("PrintPaperType");
                }
            }
        }

        Map _selectPrintPaperType;
        [DataMember]
        public Map SelectPrintPaperType
        {
            get { return this._selectPrintPaperType; }
            set
            {
                if (this._selectPrintPaperType != value)
                {
                    this._selectPrintPaperType = value;
                    OnPropertyChanged("SelectPrintPaperType");
                }
            }
        }

        /// <summary>
        /// All four print flags start false until they are set.
        /// </summary>
        bool _isPrintAddress;
        [DataMember]
        public bool IsPrintAddress
        {
            get { return this._isPrintAddress; }
            set
            {
                if (this._isPrintAddress != value)
                {
                    this._isPrintAddress = value;
                    OnPropertyChanged("IsPrintAddress");
                }
            }
        }

        bool _isPrintDeclaration;
        [DataMember]
        public bool IsPrintDeclaration
        {
            get { return this._isPrintDeclaration; }
            set
            {
                if (this._isPrintDeclaration != value)
                {
                    this._isPrintDeclaration = value;
                    OnPropertyChanged("IsPrintDeclaration");
                }
            }
        }

        bool _isPrintDistributionInformation;
        [DataMember]
        public bool IsPrintDistributionInformation
        {
            get { return this._isPrintDistributionInformation; }
            set
            {
                if (this._isPrintDistributionInformation != value)
                {
                    this._isPrintDistributionInformation = value;
                    OnPropertyChanged("IsPrintDistributionInformation");
                }
            }
        }

        bool _isPrintTime;
        [DataMember]
        public bool IsPrintTime
        {
            get { return this._isPrintTime; }
            set
            {
                if (this._isPrintTime != value)
                {
                    this._isPrintTime = value;
                    OnPropertyChanged("IsPrintTime");
                }
            }
        }
    }
}
