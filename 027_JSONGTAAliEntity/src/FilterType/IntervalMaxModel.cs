/*
 * Adds an IsMatchingMaxPrice flag to an interval; within this class the flag only changes the
 * display text.
 */
namespace JSON.GTA.Ali.Entity.FilterType
{
    /// <summary>
    /// 最大值
    /// </summary>
    public class IntervalMaxModel : IntervalModel
    {
        private bool _isMatchingMaxPrice;
        public bool IsMatchingMaxPrice
        {
            get { return _isMatchingMaxPrice; }
            set
            {
                if (_isMatchingMaxPrice != value)
                {
                    _isMatchingMaxPrice = value;
                    OnPropertyChanged("IsMatchingMaxPrice");
                }
            }
        }

        public override string ToString()
        {
            // When both bounds are zero this returns empty before the prefix is applied, so the
            // flag alone shows nothing.
            if (MinValue == 0 && MaxValue == 0) return string.Empty;

            string s = string.Empty;
            if (MinValue != 0 && MaxValue != 0)
            {
                s = string.Format("{0} - {1}", MinValue, MaxValue);
            }
            else if (MinValue == 0 && MaxValue != 0)
            {
                s = string.Format("小于{0}", MaxValue);
            }
            else if (MinValue != 0 && MaxValue == 0)
            {
                s = string.Format("大于{0}", MinValue);
            }
            // The prefix goes in front of the interval text: Min 10, Max 0 with the flag gives
            // "合并单匹配最贵单|大于10".
            if (IsMatchingMaxPrice) s = "合并单匹配最贵单|" + s;
            return s;
        }
    }
}
