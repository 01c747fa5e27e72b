namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// Account operations; Login and Register issue the UserInfo that the other calls need.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// 登录系统，并返回当前登录用户的相关信息
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="password">密码</param>
        /// <returns>当前登录用户的相关信息</returns>
        UserInfo Login(string account, string password);

        /// <summary>
        /// 注册新账户
        /// </summary>
        /// <param name="info">注册账户的相关信息</param>
        /// <returns>当前登录用户的相关信息</returns>
        UserInfo Register(UserRegisterInfo info);
        
        /// <summary>
        /// 查询当前登录客户账户详细信息
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <returns>客户账户详细信息</returns>
        UserDetails Query(UserInfo user);

        /// <summary>
        /// 客户账户充值
        /// </summary>
        /// <param name="user">当前登录用户</param>
        /// <param name="amount">充值金额</param>
        /// <returns>缴费记录</returns>
        PaymentRecord Payment(UserInfo user, decimal amount);
    }
}
