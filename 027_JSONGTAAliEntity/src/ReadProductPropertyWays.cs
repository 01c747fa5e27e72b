using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    ///     读取产品属性的方式
    /// </summary>
    public enum ReadProductPropertyWays
    {
        /// <summary>
        ///     none
        /// </summary>
        None = 0,

        /// <summary>
        ///     读取产品属性中选项最多的SKU
        /// </summary>
        Top = 1,


        /// <summary>
        ///     读取产品属性中的所有SKU
        /// </summary>
        All = 2
    }
}
