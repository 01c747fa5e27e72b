namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 表示验证失败时引发的异常。
    /// </summary>
    public class VerificationException : Exception
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="verificationMessage">消息。</param>
        public VerificationException(string verificationMessage)
            : base(verificationMessage)
        { }
    }
}
