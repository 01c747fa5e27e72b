/*
 * One source entry for a Product: a Guid id, a title, a link and a remark, all freely settable.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class ProductSource
    {
        public ProductSource()
        {
        }

        private Guid _id;
        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _title;
        [DataMember]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Kept as a string rather than System.Uri, so no format check happens when it is set or
        /// deserialized.
        /// </summary>
        private string _uri;
        [DataMember]
        public string Uri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        private string _remark;
        [DataMember]
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }
    }
}
