/*
 * Captures an exception and its chain of inner exceptions as a serializable record for IError.Log.
 * ErrorLog holds the member name the caller supplies, the top message and the creation time. It
 * also holds one ErrorLogItem for each exception in the chain, outermost first. Id and Version are
 * not set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class ErrorLog
    {
        /// <summary>
        /// Lets callers build a record one property at a time.
        /// </summary>
        public ErrorLog()
        {
        }

        /// <summary>
        /// exception must not be null, because its Message is read straight away. CreateTime is
        /// taken from the local clock.
        /// </summary>
        public ErrorLog(string memberName, Exception exception)
        {
            MemberName = memberName;
            Message = exception.Message;
            CreateTime = DateTime.Now;
            List<ErrorLogItem> list = new List<ErrorLogItem>();
            Exception tmp = exception;
            // Follows InnerException only. Example: three nested exceptions give three items, and
            // index 0 is the outer one.
            while (tmp != null)
            {
                list.Add(new ErrorLogItem()
                {
                    Message = tmp.Message,
                    Source = tmp.Source,
                    StackTrace = tmp.StackTrace,
                });
                tmp = tmp.InnerException;
            }
            Items = list.ToArray();
        }


        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _message;
        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _membername;
        [DataMember]
        public string MemberName
        {
            get { return _membername; }
            set { _membername = value; }
        }

        private DateTime _createtime;
        [DataMember]
        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }

        private string _version;
        [DataMember]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private ErrorLogItem[] _items;
        [DataMember]
        public ErrorLogItem[] Items
        {
            get { return _items; }
            set { _items = value; }
        }
    }

    [DataContract]
    public class ErrorLogItem
    {
        private string _message;
        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _source;
        [DataMember]
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        private string _stacktrace;
        [DataMember]
        public string StackTrace
        {
            get { return _stacktrace; }
            set { _stacktrace = value; }
        }
    }
}
