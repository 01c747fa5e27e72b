/*
 * Wraps a value with a checked flag that raises an IsSelected change notification, so bound check
 * boxes stay in step. The static factory wraps a whole sequence, giving every item the same
 * starting state.
 */
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 可勾选的项
    /// </summary>
    public class CanSelectInstance<T> : PropertyChangedObject
    {
        private bool _isSelected;

        public CanSelectInstance(T value, bool isSelected)
        {
            Value = value;
            // The field is set directly, so building an instance raises no change notification.
            _isSelected = isSelected;
        }

        public T Value { get; private set; }

        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notification fires only on a real change; setting the same value again raises
                // nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// 每个值一项，勾选状态相同
        /// </summary>
        public static CanSelectInstance<T>[] CreateInstances(IEnumerable<T> values, bool isSelected)
        {
            // ToArray runs the projection at once, so the returned wrappers are fixed; an empty
            // sequence gives an empty array.
            return values.Select(v => new CanSelectInstance<T>(v, isSelected)).ToArray();
        }
    }
}
