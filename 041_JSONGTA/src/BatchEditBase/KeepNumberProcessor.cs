/*
 * Keeps only the first or last N characters of each value. N is parsed from the digit-only
 * argument, and ReserveWayHandle chooses the side.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 用于截取前几位数，后几位数
    /// </summary>
    public class KeepNumberProcessor : TextProcessorByInt
    {
        public KeepNumberProcessor(bool isMultiline, ReserveWay reserveWay) :
            base(isMultiline)
        {
            ReserveWayHandle = reserveWay;
        }

        public ReserveWay ReserveWayHandle { get; set; }

        public override string DataTemplateKey
        {
            get { return "KeepNumberProcessor"; }
        }

        public override string Title
        {
            get { return ReserveWayHandle == ReserveWay.Before ? "保留前几位" : "保留后几位"; }
        }
        /// <summary>
        /// 处理文本
        /// </summary>
        /// <param name="value">当前文本</param>
        /// <param name="argument">一个数字类型</param>
        /// <returns></returns>
        protected override string Process(string value, string argument)
        {

            int keepRength = 0;
            // A failed parse, such as digits beyond the int range, leaves the count at 0.
            int.TryParse(argument, out keepRength);
            if (ReserveWayHandle == ReserveWay.Before)
            {
                // Null, empty and whitespace-only values pass through unchanged.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // With N = 3, "ABCDE" becomes "ABC". A value no longer than N is returned
                    // whole.
                    if (value.Length > keepRength)
                        return value.Substring(0, keepRength);
                    return value;
                }
                return value;
            }
            else if (ReserveWayHandle == ReserveWay.Later)
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // With N = 3, "ABCDE" becomes "CDE". When N exceeds the length, the value is
                    // returned whole.
                    if (value.Length - keepRength >= 0)
                    {
                        return value.Substring(value.Length - keepRength);
                    }
                    return value;
                }
                return value;
            }
            // Any other ReserveWay leaves the value unchanged.
            return value;
        }
    }
}
