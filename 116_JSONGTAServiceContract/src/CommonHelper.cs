/*
 * Turns an expiration time into the whole days left, rounding any part of a day up. MemberModule
 * and TrialRecord call it from their setters.
 */
using System;

namespace JSON.GTA.Service.Contract
{
    internal static class CommonHelper
    {
        /// <summary>
        /// 模块过期天数
        /// </summary>
        public static int GenExpirationDays(DateTime expirationTime)
        {
            var now = DateTime.Now;
            if (now < expirationTime)
            {
                var days = (expirationTime - now).TotalDays;
                if (days > int.MaxValue)
                {
                    return int.MaxValue;
                }
                // Example: 2.3 days left gives 2 + 1 = 3, and exactly 2.0 days gives 2. A time at
                // or before now returns 0.
                return (int)days + ((days % 1d) > 0 ? 1 : 0);
            }
            return 0;
        }
    }
}
