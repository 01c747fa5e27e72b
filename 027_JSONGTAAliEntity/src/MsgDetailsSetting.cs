/*
 * Keeps the user's message-detail view settings (time zone, image size, quick replies, dialogue
 * visibility) as a serializable object that notifies bindings on change. Clone copies every public
 * property that has a public setter from one instance to another by reflection. Properties added
 * to the class are therefore included without editing Clone.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Reflection;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息详情设置 OK
    /// </summary>
    [Serializable]
    public class MsgDetailsSetting : INotifyPropertyChanged
    {
        /// <summary>
        /// The handler is excluded from serialization, so a deserialized instance starts with no
        /// subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _currentTimeZone = -7;
        /// <summary>
        /// 消息时区
        /// </summary>
        public int CurrentTimeZone
        {
            get { return _currentTimeZone; }
            set
            {
                if (_currentTimeZone != value)
                {
                    _currentTimeZone = value;
                    OnPropertyChanged("CurrentTimeZone");
                }
            }
        }

        private int _currentImageSize = 3;
        /// <summary>
        /// 图片大小
        /// </summary>
        public int CurrentImageSize
        {
            get { return _currentImageSize; }
            set
            {
                if (_currentImageSize != value)
                {
                    _currentImageSize = value;
                    OnPropertyChanged("CurrentImageSize");
                }
            }
        }

        /// <summary>
        /// 快捷回复
        /// </summary>
        private ObservableCollection<string> _shortcutReply;
        /// <summary>
        /// Null until assigned; the setter notifies only when a different collection instance is
        /// set, not when items are added to the current one.
        /// </summary>
        public ObservableCollection<string> ShortcutReply
        {
            get { return _shortcutReply; }
            set
            {
                if (_shortcutReply != value)
                {
                    _shortcutReply = value;
                    OnPropertyChanged("ShortcutReply");
                }
            }
        }
        private bool _isShowDialogue;
        public bool IsShowDialogue
        {
            get { return _isShowDialogue; }
            set
            {
                if (_isShowDialogue != value)
                {
                    _isShowDialogue = value;
                    OnPropertyChanged("IsShowDialogue");
                }
            }
        }

        /// <summary>
        /// 克隆属性值
        /// </summary>
        public static void Clone(MsgDetailsSetting source, MsgDetailsSetting target)
        {
            // A null source or target throws NullReferenceException at GetType.
            PropertyInfo[] ps1 = source.GetType().GetProperties();
            Type type2 = target.GetType();

            // ShortcutReply is copied as a reference, so afterwards both instances share one
            // collection and edits to it show in both.
            foreach (PropertyInfo p1 in ps1)
            {
                PropertyInfo p2 = type2.GetProperty(p1.Name);
                // Properties without a public setter on the target are skipped; the setters run
                // normally, so changed values raise PropertyChanged on the target.
                if (p2 != null && p2.GetSetMethod() != null)
                    p2.SetValue(target, p1.GetValue(source, null), null);
            }
        }
    }
}
