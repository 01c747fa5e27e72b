/*
 * Wraps an underlying exception in a BaseException carrying the fixed invalid-license-key message,
 * and only internal code can construct it.
 */
using System;

using JSON.GTA.Exceptions;

namespace JSON.GTA.LoginCore.Exceptions
{
    public class InvalidLicenseKeyException : BaseException
    {
        internal InvalidLicenseKeyException(Exception innerException)
            : base(ErrorMessage.InvalidLicenseKey, innerException)
        {

        }
    }
}
