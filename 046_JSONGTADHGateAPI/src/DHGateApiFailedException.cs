using System;

namespace JSON.GTA.DHGate.API
{
    /// <summary>
    /// 代表DHGate API返回错误信息的异常
    /// </summary>
    public class DHGateApiFailedException : Exception
    {
        /// <summary>
        /// 初始化代表DHGate API返回错误信息的异常
        /// </summary>
        /// <param name="code">错误代码</param>
        /// <param name="message">错误详细说明</param>
        public DHGateApiFailedException(string code,string message)
            : base(message)
        {
            // The code is kept as the raw string from the response; the retry check compares it
            // with "44" as text.
            Code = code;
        }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string Code { get; private set; }
    }
}
