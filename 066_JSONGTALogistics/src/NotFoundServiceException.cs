using System;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 没有找到物流服务时将抛出此异常
    /// </summary>
    public class NotFoundServiceException : Exception
    {
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.NotFoundServiceException 类新实例
        /// </summary>
        public NotFoundServiceException() : base(Lang.NotFoundService) { }
    }

    /// <summary>
    /// 未知异常
    /// </summary>
    public class UnknownException : Exception
    {
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.UnknownException 类新实例
        /// </summary>
        public UnknownException()
            : base(Lang.UnknownExceptionMessage)
        {
        }
    }

    /// <summary>
    /// 未授权异常
    /// </summary>
    public class UnlicensedException : Exception
    {
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.UnlicensedException 类新实例
        /// </summary>
        public UnlicensedException(string message)
            : base(message)
        {

        }
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.UnlicensedException 类新实例
        /// </summary>
        public UnlicensedException()
            : this("第三方物流公司未授权")
        {

        }
    }
}
