using System;
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 获取错误类型
    /// </summary>
    [DataContract]
    public class ErrorMsg
    {
        /// <summary>
        /// 初始化类型
        /// </summary>
        /// <param name="type">错误类型</param>
        /// <param name="message">错误信息</param>
        public ErrorMsg(ErrorType type, string message)
        {
            // Neither argument is checked, so Message may be null or empty.
            Type = type;
            Message = message;
        }

        /// <summary>
        /// 错误类型
        /// </summary>
        [DataMember]
        public ErrorType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        [DataMember]
        public string Message
        {
            get;
            private set;
        }
    }
}
