/*
 * Plain settable record for one logistics account, passed to and from ILogistics. The type applies
 * no checks and fills in no times itself.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class LogisticsAccount
    {
        [DataMember]
        public Int32 AccountId { get; set; }

        [DataMember]
        public String AccountKey { get; set; }

        [DataMember]
        public String AccountName { get; set; }

        [DataMember]
        public String AccountAddress { get; set; }

        [DataMember]
        public String ReturnPostOffice { get; set; }

        [DataMember]
        public DateTime UpdateTime { get; set; }

        [DataMember]
        public DateTime CreateTime { get; set; }
    }
}
