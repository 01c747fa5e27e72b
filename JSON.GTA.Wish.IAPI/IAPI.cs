namespace JSON.GTA.Wish.IAPI
{
    /// <summary>
    /// 授权接口（APIFactory.CreateLoginAPI）
    /// </summary>
    public interface ILoginAPI
    {
    }

    /// <summary>
    /// 订单接口（APIFactory.CreateOrderAPI）
    /// </summary>
    public interface IOrderAPI
    {
    }

    /// <summary>
    /// 物流上传接口（APIFactory.CreateLogisticsAPI）
    /// </summary>
    public interface IUploadLogisticsAPI
    {
    }

    /// <summary>
    /// 产品接口（APIFactory.CreateProductAPI）
    /// </summary>
    public interface IProductAPI
    {
    }

    /// <summary>
    /// 客服工单接口（APIFactory.CreateTicketAPI）
    /// </summary>
    public interface ITicketAPI
    {
    }
}
