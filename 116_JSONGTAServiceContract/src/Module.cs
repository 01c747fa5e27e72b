/*
 * Settable description of a module: its id, title, integer version, MD5 string and file name, plus
 * a trial setting made of a TrialWay and an integer value. The type holds data only and checks
 * nothing.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    [Serializable]
    public class Module
    {
        public Module()
        {
        }

        private Guid _id;
        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public string Title { get; set; }

        private int _version;
        [DataMember]
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _md5;
        [DataMember]
        public string MD5
        {
            get { return _md5; }
            set { _md5 = value; }
        }

        private string _fileName;
        [DataMember]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// TrialWay also appears in TrialRecord, which keeps its own copy for each member's trial.
        /// </summary>
        private TrialWay _trialWay;
        [DataMember]
        public TrialWay TrialWay
        {
            get { return _trialWay; }
            set { _trialWay = value; }
        }

        private int _trialValue;
        [DataMember]
        public int TrialValue
        {
            get { return _trialValue; }
            set { _trialValue = value; }
        }
    }
}
