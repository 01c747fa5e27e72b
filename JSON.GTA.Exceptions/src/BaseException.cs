/*
 * Root of the program's own exceptions. Its three constructors only hand the message and inner
 * exception on to Exception and add no state.
 */
using System;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 程序自身异常的基类
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        public BaseException()
        { }

        public BaseException(string message)
            : base(message)
        { }

        public BaseException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
