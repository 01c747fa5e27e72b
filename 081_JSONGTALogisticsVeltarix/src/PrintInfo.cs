/*
 * Serializable print request made of a list of numbers, a paper size and a flag saying whether an
 * invoice is included.
 */
using System;
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 打印对象
    /// </summary>
    [DataContract]
    public class PrintInfo
    {
        [DataMember]
        public string[] NumberList { get; private set; }

        [DataMember]
        public PaperSize PaperSize { get; private set; }

        [DataMember]
        public bool HasInvoice { get; private set; }

        public PrintInfo(string[] numberList, PaperSize paperSize, bool hasInvoice)
        {
            // Both a null list and an empty list throw ArgumentNullException, so a constructed
            // instance holds at least one number.
            if (numberList == null || numberList.Length == 0)
            {
                throw new ArgumentNullException("numberList");
            }
            this.NumberList = numberList;
            this.PaperSize = paperSize;
            this.HasInvoice = hasInvoice;
        }
    }
}
