/*
 * Base of the business exceptions. It adds a settable Description for detail beyond the
 * user-facing Message. The static Version is shared by every instance and stays null until
 * something assigns it.
 */
using System;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 业务异常：Message 给用户看，Description 为详细说明（如服务返回的原文）
    /// </summary>
    [Serializable]
    public class NORSALIOException : BaseException
    {
        /// <summary>
        /// 当前程序版本，启动检查更新时写入，随错误报告一起上传
        /// </summary>
        public static string Version { get; set; }

        public NORSALIOException()
        { }

        public NORSALIOException(string message)
            : base(message)
        { }

        public NORSALIOException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// 详细说明
        /// </summary>
        public string Description { get; set; }
    }
}
