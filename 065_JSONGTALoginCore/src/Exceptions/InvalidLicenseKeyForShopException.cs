/*
 * Reports a license key that does not match the shop, either by wrapping a caught exception or by
 * building its message from two login names.
 */
using System;

using JSON.GTA.Exceptions;

namespace JSON.GTA.LoginCore.Exceptions
{
    public class InvalidLicenseKeyForShopException : BaseException
    {
        internal InvalidLicenseKeyForShopException(Exception innerException)
            : base(ErrorMessage.InvalidLicenseKeyForShopFormat, innerException)
        {

        }

        /// <summary>
        /// targetLogin becomes format argument 0 and achieveLogin becomes argument 1.
        /// </summary>
        internal InvalidLicenseKeyForShopException(String targetLogin, String achieveLogin)
            : base(String.Format(ErrorMessage.InvalidLicenseKeyForShopFormat, targetLogin, achieveLogin))
        {
        }
    }
}
