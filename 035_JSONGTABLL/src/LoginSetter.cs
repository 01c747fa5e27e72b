using System;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 登录设置
    /// </summary>
    public enum LoginSetter
    {
        /// <summary>
        /// 0
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "首页")]
        Index,
        /// <summary>
        /// 1
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "最后使用页")]
        Finally,
    }
}
