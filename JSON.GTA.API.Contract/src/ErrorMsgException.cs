using JSON.GTA.Exceptions;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 服务返回的、调用方按种类处理的业务错误（即返回的 Code）
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// 店铺已设置过（如评价内容），Message 为这些店铺的 Id，以逗号分隔
        /// </summary>
        E09_重复订单 = 9,
        /// <summary>
        /// 产品在该时间段已有设置，Message 为这些产品的 Id，以逗号分隔
        /// </summary>
        ErrorInsert = 10,
        /// <summary>
        /// 绑定的网店超出会员可绑定的数量（模块 ShopSettings 的编号）
        /// </summary>
        ShopSettings = 19,
    }

    /// <summary>
    /// 错误的详细信息
    /// </summary>
    public class ErrorMsgDetail
    {
        public ErrorMsgDetail(ErrorType type)
        {
            Type = type;
        }

        public ErrorType Type { get; private set; }
    }

    /// <summary>
    /// 种类见 <see cref="ErrorType"/> 的服务错误；ApiClientBase 在返回的 Code 为其一时抛出
    /// </summary>
    public class ErrorMsgException : ApiException
    {
        public ErrorMsgException(ErrorType type, string url, string message)
            : base(((int)type).ToString(), url, message)
        {
            Detail = new ErrorMsgDetail(type);
        }

        public ErrorMsgDetail Detail { get; private set; }
    }
}
