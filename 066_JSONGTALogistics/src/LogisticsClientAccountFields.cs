using System;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流客户帐号需要填写的字段(可组合)
    /// </summary>
    [Flags]
    public enum LogisticsClientAccountFields
    {
        None = 0,
        /// <summary>
        /// 客户编号
        /// </summary>
        Id = 1,
        /// <summary>
        /// 用户名
        /// </summary>
        Name = 2,
        /// <summary>
        /// 密码
        /// </summary>
        Password = 4,
        /// <summary>
        /// 密钥
        /// </summary>
        SecretKey = 8,
        /// <summary>
        /// 第二个密钥
        /// </summary>
        SecretKey2 = 16,
        /// <summary>
        /// 大客户号
        /// </summary>
        BigCustomer = 32,
        /// <summary>
        /// 接入编码
        /// </summary>
        JoinUpNo = 64,
        /// <summary>
        /// 校验码
        /// </summary>
        CheckCode = 128,
        /// <summary>
        /// 月结卡号
        /// </summary>
        MonthCardNo = 256,
    }
}
