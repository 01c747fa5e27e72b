using System;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 没有找到指定国家时抛出
    /// </summary>
    public class NotFoundCountryException : Exception
    {
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.NotFoundCountryException 类新实例
        /// </summary>
        public NotFoundCountryException( string code)
            : base(string.Format(Formats.NotFoundCountry, code))
        {
        }
    }
}
