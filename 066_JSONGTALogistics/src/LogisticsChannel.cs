/*
 * Describes a logistics channel as a fixed name, value and optional details, with shorter
 * constructors filling in the missing parts.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流渠道
    /// </summary>
    public class LogisticsChannel
    {
        /// <summary>
        /// The properties have private setters, so these three values are fixed once this
        /// constructor runs, even in subclasses.
        /// </summary>
        public LogisticsChannel(string name, string value, string details)
        {
            this.Name = name;
            this.Value = value;
            this.Details = details;
        }

        public LogisticsChannel(string name, string value)
            : this(name, value, null)
        {
        }

        /// <summary>
        /// Uses the value as the display name too: new LogisticsChannel("X") gives Name "X", Value
        /// "X" and Details null.
        /// </summary>
        public LogisticsChannel(string value)
            : this(value, value)
        {
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; private set; }
        /// <summary>
        /// 渠道描述
        /// </summary>
        public string Details { get; private set; }
    }
}
