namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// Logistics operations. Every member except QueryChannels and the single-argument QueryFreight
    /// takes the logged-in user returned by IUser.
    /// </summary>
    public interface ILogistics
    {
        /// <summary>
        /// 获取物流渠道
        /// </summary>
        /// <returns>物流渠道集</returns>
        ChannelBasic[] QueryChannels();

        /// <summary>
        /// 验证运单号验证
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="orderBasic">物流订单基本信息</param>
        /// <returns>单渠道的运费结果</returns>
        ChannelDetails Verify(UserInfo user, OrderBasic orderBasic);

        /// <summary>
        /// 最优渠道的运费结果
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="orderOptimality">查询运费条件</param>
        /// <returns>最优渠道的运费结果</returns>
        ChannelDetails Optimality(UserInfo user, OrderOptimality orderOptimality);

        /// <summary>
        /// 查询运费
        /// </summary>
        /// <param name="condition">查询运费条件</param>
        /// <returns>运费结果集</returns>
        ChannelDetails[] QueryFreight(QueryFreightCondition condition);

        /// <summary>
        /// 查询运费
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="condition">查询运费条件</param>
        /// <returns>运费结果集</returns>
        ChannelDetails[] QueryFreight(UserInfo user, QueryFreightCondition condition);

        /// <summary>
        /// 获取物流详细信息
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="number">订单号</param>
        /// <returns>物流详细信息</returns>
        OrderDetails Query(UserInfo user, string number);

        /// <summary>
        /// 提交运单
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="orderDetails">物流订单详细信息</param>
        /// <returns>订单运单号及发件人基本信息</returns>
        TrackingNumberBasic Submit(UserInfo user, OrderDetails orderDetails);

        /// <summary>
        /// 打印单据
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="data">打印信息</param>
        /// <returns>打印页面相对地址</returns>
        string Print(UserInfo user, PrintInfo data);

        /// <summary>
        /// 查询物流列表
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="condition">查询条件</param>
        /// <returns>符合条件的物流订单简要信息集合</returns>
        OrderItem[] QueryList(UserInfo user, QueryCondition condition);

        /// <summary>
        /// 删除订单
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="number">订单号</param>
        /// <returns>成功则返回真，否则为假</returns>
        bool Delete(UserInfo user, string number);
    }
}
