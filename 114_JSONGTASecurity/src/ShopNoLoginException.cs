/*
 * Carries only a message and adds no data beyond the base Exception.
 */
using System;

namespace JSON.GTA.Security
{
    /// <summary>
    /// 店铺没有登录（没有令牌、登录被拒）时的错误；界面显示它的消息
    /// </summary>
    public class ShopNoLoginException : Exception
    {
        public ShopNoLoginException(string message)
            : base(message)
        {
        }
    }
}
