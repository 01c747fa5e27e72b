/*
 * Exception for an error reply from the distribution system that keeps the reply's success flag
 * and message code beside the message text, so callers can tell a "401" authorization failure from
 * a business error.
 */
using System;

namespace JSON.GTA
{
    /// <summary>
    /// 分销（DRP）系统答复的错误：MessageCode 为 "401"（没有授权或授权过期）或业务错误码（DRPExceptionCode）。
    /// </summary>
    public class DRPException : Exception
    {
        public DRPException(bool success, string messageCode, string message)
            : base(message)
        {
            Success = success;
            MessageCode = messageCode;
        }

        /// <summary>
        /// 答复中的成功标志
        /// </summary>
        public bool Success { get; private set; }

        public string MessageCode { get; private set; }
    }
}
