/*
 * Row state for a template-management list: SelectEnabled holds the flags an editing screen sets
 * (enabled, edited with a new value, deleted), and SelectDatas<T> adds the row's payload and shows
 * its text.
 */
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 模板管理中的一行：是否启用，编辑后的新值，是否已删除
    /// </summary>
    public class SelectEnabled : PropertyChangedObject
    {
        private bool _isEnabled;

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Raises the IsEnabled change only when the value actually differs, so setting the
                // same value again notifies no binding.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// 是否已编辑（Update 为编辑得到的新值）
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// 编辑得到的新值
        /// </summary>
        public object Update { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDelete { get; set; }
    }

    /// <summary>
    /// 模板管理中的一行数据
    /// </summary>
    public class SelectDatas<T> : SelectEnabled
    {
        public T Data { get; set; }

        public override string ToString()
        {
            // A null payload shows as an empty string instead of failing.
            return Data == null ? string.Empty : Data.ToString();
        }
    }
}
