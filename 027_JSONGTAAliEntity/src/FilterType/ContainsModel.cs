/*
 * Adds an include or exclude switch to a keyword list, so a text field can be required to match
 * one of the entries or required not to match any.
 */
namespace JSON.GTA.Ali.Entity.FilterType
{
    public class ContainsModel : StringArrayModel
    {
        private bool _isContains;
        /// <summary>
        /// true:是否包含 ，false 不包含
        /// </summary>
        public bool IsContains
        {
            get { return _isContains; }
            set
            {
                if (_isContains != value)
                {
                    _isContains = value;
                    OnPropertyChanged("IsContains");
                }
            }
        }

        public bool CompareWithContains(string value)
        {
            //是否包含IsContains
            var r = this.Compare(value);

            // Passes when the match result equals IsContains. For example, with Datas ["abc"],
            // value "ABC " and IsContains false, Compare is true, so the result is false. With
            // empty Datas Compare is true, so an exclude filter fails every value.
            if (IsContains && !r) return false;
            if (!IsContains && r) return false;

            return true;
        }

        public override string ToString()
        {
            //is "包含","ddd,aaa,bbb..."
            //is not "不包含","ddd,aaa,bbb..."

            if (Datas != null && Datas.Count > 0)
            {
                if (IsContains)
                {
                    return "包含 | " + string.Join(",", Datas);
                }
                else
                {
                    return "不包含 | " + string.Join(",", Datas);
                }
            }
            return string.Empty;
        }
    }
}
