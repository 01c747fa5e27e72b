/*
 * Declares three exceptions: a failed or cancelled login, a missing authorization member, and
 * retries that ran out. The latter two keep their extra argument in a property that only the
 * constructor sets, so handlers can read it but cannot change it.
 */
using System;

// 自动登录（JSON.GTA.Security.AutoLogin 的 AutoLoginSink）抛出的异常，按其命名空间分开

namespace JSON.GTA.Exceptions.Security
{
    /// <summary>
    /// 自动登录失败（登录返回失败或用户取消了登录）
    /// </summary>
    [Serializable]
    public class LoginFailedException : NORSALIOException
    {
        public LoginFailedException(string message)
            : base(message)
        { }
    }
}

namespace JSON.GTA.Exceptions.Configuration
{
    /// <summary>
    /// AutoLoginAttribute 所指的属性或参数在被调用的对象或方法上不存在
    /// </summary>
    [Serializable]
    public class AuthMemberNotFoundException : BaseException
    {
        public AuthMemberNotFoundException(string memberName)
            : base(string.Format("找不到授权检查的属性或参数：{0}", memberName))
        {
            MemberName = memberName;
        }

        public string MemberName { get; private set; }
    }
}

namespace JSON.GTA.Exceptions.Runtime
{
    /// <summary>
    /// RetryIfError 的重试次数用完，InnerException 为最后一次的错误
    /// </summary>
    [Serializable]
    public class RetryExhaustedException : NORSALIOException
    {
        public RetryExhaustedException(int tryCount, Exception lastError)
            : base(lastError == null ? string.Format("重试{0}次后仍然失败", tryCount) : lastError.Message, lastError)
        {
            TryCount = tryCount;
        }

        public int TryCount { get; private set; }
    }
}
