/*
 * Tracks one member's trial of one module: the version, the TrialWay, the allowed and used counts,
 * and a trial expiration time. Setting TrialExpirationTime recomputes TrialExpirationDays through
 * CommonHelper, using the current clock.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [Serializable]
    [DataContract]
    public class TrialRecord
    {
        public TrialRecord()
        {
        }

        private int _memberid;
        [DataMember]
        public int MemberId
        {
            get { return _memberid; }
            set { _memberid = value; }
        }

        private Guid _moduleid;
        [DataMember]
        public Guid ModuleId
        {
            get { return _moduleid; }
            set { _moduleid = value; }
        }

        /// <summary>
        /// A byte, so the version ranges from 0 to 255, which is narrower than Module's int
        /// Version.
        /// </summary>
        private byte _version;
        [DataMember]
        public byte Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private TrialWay _trialway;
        [DataMember]
        public TrialWay TrialWay
        {
            get { return _trialway; }
            set { _trialway = value; }
        }

        private int _trialcount;
        [DataMember]
        public int TrialCount
        {
            get { return _trialcount; }
            set { _trialcount = value; }
        }

        private int _usedcount;
        [DataMember]
        public int UsedCount
        {
            get { return _usedcount; }
            set { _usedcount = value; }
        }

        private DateTime _trialexpirationtime;
        [DataMember]
        public DateTime TrialExpirationTime
        {
            get { return _trialexpirationtime; }
            set
            {
                _trialexpirationtime = value;
                TrialExpirationDays = CommonHelper.GenExpirationDays(_trialexpirationtime);
            }
        }

        /// <summary>
        /// Not a DataMember, so it is not part of the data contract. A receiver gets it recomputed,
        /// against its own clock, when deserialization sets TrialExpirationTime.
        /// </summary>
        public int TrialExpirationDays { get; private set; }

        private DateTime _createtime;
        [DataMember]
        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }
    }
}
