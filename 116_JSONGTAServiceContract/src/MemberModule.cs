/*
 * Links a member to a module with an expiration time. Setting ExpirationTime also recomputes
 * ExpirationDays through CommonHelper, using the clock at that moment. ExpirationDays is not
 * refreshed as time passes.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    [Serializable]
    public class MemberModule
    {
        public MemberModule()
        {
        }

        private Guid _moduleid;
        [DataMember]
        public Guid ModuleId
        {
            get { return _moduleid; }
            set { _moduleid = value; }
        }

        private int _memberid;
        [DataMember]
        public int MemberId
        {
            get { return _memberid; }
            set { _memberid = value; }
        }

        [DataMember]
        public int ExpirationDays { get; private set; }

        private DateTime _expirationTime;
        [DataMember]
        public DateTime ExpirationTime
        {
            get { return _expirationTime; }
            set
            {
                _expirationTime = value;
                // Data-contract deserialization sets members in alphabetical order when no Order
                // is given. ExpirationTime is therefore set after ExpirationDays, and the value
                // recomputed on the receiver replaces the one that was sent.
                ExpirationDays = CommonHelper.GenExpirationDays(_expirationTime);
            }
        }

        private DateTime _createtime;
        [DataMember]
        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }
    }
}
