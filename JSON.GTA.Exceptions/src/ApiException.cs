using System;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 平台API返回错误
    /// </summary>
    [Serializable]
    public class ApiException : NORSALIOException
    {
        public ApiException(string message)
            : base(message)
        { }

        public ApiException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// 由错误码、请求地址和错误信息构成
        /// </summary>
        public ApiException(string errorCode, string url, string message)
            : base(message)
        {
            ErrorCode = errorCode;
            Url = url;
        }

        /// <summary>
        /// errorContent 为服务返回的错误内容，交给 parser 解析出 ErrorCode、InnertMessage、Description；
        /// datas 为请求地址及提交的数据
        /// </summary>
        public ApiException(string errorContent, Exception innerException, Action<ApiException, string> parser, params string[] datas)
            : base(errorContent, innerException)
        {
            Datas = datas;
            if (datas != null && datas.Length > 0)
                Url = datas[0];
            if (parser != null)
                parser(this, errorContent);
        }

        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// 由错误码翻译出的错误信息
        /// </summary>
        public string InnertMessage { get; set; }

        /// <summary>
        /// 请求地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 请求地址及提交的数据
        /// </summary>
        public string[] Datas { get; private set; }

        public override string Message
        {
            get { return string.IsNullOrEmpty(InnertMessage) ? base.Message : InnertMessage; }
        }
    }
}
