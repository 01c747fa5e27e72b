/*
 * Shop record whose Expired flag is derived when ExpirationTime is set. The flag is true only if a
 * time is given and that time is earlier than the local clock at that moment. A null time leaves
 * the shop not expired.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [Serializable]
    [DataContract]
    public class Shop
    {
        /// <summary>
        /// Data-contract deserialization does not run this constructor.
        /// </summary>
        public Shop()
        {
            this.Expired = false;
        }

        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _nickname;
        [DataMember]
        public string NickName
        {
            get { return _nickname; }
            set { _nickname = value; }
        }

        private string _key;
        [DataMember]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        private byte _shoptype;
        [DataMember]
        public byte ShopType
        {
            get { return _shoptype; }
            set { _shoptype = value; }
        }

        private DateTime? _expirationTime;
        [DataMember]
        public DateTime? ExpirationTime
        {
            get
            {
                return _expirationTime;
            }
            set
            {
                _expirationTime = value;
                // Example: a time one hour ago sets Expired to true, and the flag is not refreshed
                // later. On deserialization Expired is set after ExpirationTime in alphabetical
                // order, so the flag that was sent overrides the recomputed one.
                this.Expired = _expirationTime.HasValue && _expirationTime.Value < DateTime.Now;
            }
        }

        [DataMember]
        public bool Expired { get; private set; }
    }
}
