/*
 * One page of logistics numbers, as returned by ILogistics.QueryNumberList. Unlike
 * AliOrderCollection, the constructor checks nothing, so any index, size or null list is stored as
 * given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class LogisticsNumberCollection
    {
        [DataMember]
        public int TotalCount { get; private set; }
        [DataMember]
        public int PageIndex { get; private set; }
        [DataMember]
        public int PageSize { get; private set; }
        [DataMember]
        public List<LogisticsNumber> NumberList { get; private set; }

        public LogisticsNumberCollection(int totalCount, int pageIndex, int pageSize, List<LogisticsNumber> numberList)
        {
            TotalCount = totalCount;
            PageIndex = pageIndex;
            PageSize = pageSize;
            NumberList = numberList;
        }
    }
}
