/*
 * Signals a lapsed or missing shop authorization with a fixed message. The parameterless
 * constructor chains to the other one with no inner exception.
 */
using System;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 店铺授权失效或未授权
    /// </summary>
    [Serializable]
    public class UnauthorizedException : NORSALIOException
    {
        public UnauthorizedException()
            : this(null)
        { }

        public UnauthorizedException(Exception innerException)
            : base("店铺授权已失效，请重新授权", innerException)
        { }
    }
}
