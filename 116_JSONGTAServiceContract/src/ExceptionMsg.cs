/*
 * Fault detail that every operation in these service contracts declares. The one-argument
 * constructor sets Code to 0.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class ExceptionMsg
    {
        public ExceptionMsg(string message)
            : this(0, message)
        {
        }

        public ExceptionMsg(int code, string message)
        {
            Code = code;
            Message = message;
        }

        [DataMember]
        public string Message { get; private set; }

        [DataMember]
        public int Code { get; private set; }
    }
}
