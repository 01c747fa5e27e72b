/*
 * Member account record used by the login and member contracts. Both password setters store null
 * or empty as an empty string and anything else in upper case. ComparePassword upper-cases its
 * input the same way, so comparisons ignore letter case. Values that arrive through data-contract
 * deserialization also pass through these setters and are upper-cased.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    [Serializable]
    public class Member
    {
        public Member()
        {
        }

        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _name;
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _password;
        [DataMember]
        public string Password
        {
            get { return _password; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _password = string.Empty;
                }
                else
                {
                    // Example: "abc1" and "ABC1" are both stored as "ABC1". ToUpper uses the
                    // current culture.
                    _password = value.ToUpper();
                }
            }
        }

        private string _secondaryPassword;
        [DataMember]
        public string SecondaryPassword
        {
            get
            {
                return _secondaryPassword;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _secondaryPassword = string.Empty;
                }
                else
                {
                    _secondaryPassword = value.ToUpper();
                }
            }
        }

        /// <summary>
        /// Stored as a short, so the largest value is 32,767.
        /// </summary>
        private short _shopmaxcount;
        [DataMember]
        public short ShopMaxCount
        {
            get { return _shopmaxcount; }
            set { _shopmaxcount = value; }
        }

        private bool _isEnabled;
        [DataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        private bool _isSupportVeltarix;
        [DataMember]
        public bool IsSupportVeltarix
        {
            get { return _isSupportVeltarix; }
            set { _isSupportVeltarix = value; }
        }

        private string _phone;
        [DataMember]
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }


        private string _qq;
        [DataMember]
        public string QQ
        {
            get { return _qq; }
            set { _qq = value; }
        }

        private string _address;
        [DataMember]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// Null or empty input returns false even when the stored password is empty, so an empty
        /// password never matches.
        /// </summary>
        public bool ComparePassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            return Password == password.ToUpper();
        }
    }
}
