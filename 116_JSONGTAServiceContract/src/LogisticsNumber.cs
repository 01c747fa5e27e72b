/*
 * One logistics number with its creation time, user name and use time. UsedTime is nullable, so a
 * number can be sent without a use time.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class LogisticsNumber
    {
        [DataMember]
        public string Number { get; set; }
        [DataMember]
        public DateTime CreateTime { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public DateTime? UsedTime { get; set; }
    }
}
