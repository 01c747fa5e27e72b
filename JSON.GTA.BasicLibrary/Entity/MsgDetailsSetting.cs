/*
 * Message-detail preferences bound through change notification, plus the CalcMode enum for batch
 * quantity and price edits. Each setter stores its value and then calls OnPropertyChanged with the
 * property name, even if the value is unchanged. Clone copies one instance's settings onto another
 * by reflection, so new writable properties are picked up without editing it.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 站内信详情的本地设置
    /// </summary>
    [Serializable]
    public class MsgDetailsSetting : NotifyPropertyBase
    {
        /// <summary>
        /// Starting values are time zone -7 and image size 3; the reply collection starts null and
        /// the flags start false.
        /// </summary>
        private int _currentTimeZone = -7;
        /// <summary>
        /// 消息时区
        /// </summary>
        public int CurrentTimeZone
        {
            get { return _currentTimeZone; }
            set { _currentTimeZone = value; OnPropertyChanged("CurrentTimeZone"); }
        }

        private int _currentImageSize = 3;
        /// <summary>
        /// 图片大小
        /// </summary>
        public int CurrentImageSize
        {
            get { return _currentImageSize; }
            set { _currentImageSize = value; OnPropertyChanged("CurrentImageSize"); }
        }

        private ObservableCollection<string> _shortcutReply;
        /// <summary>
        /// 快捷回复
        /// </summary>
        public ObservableCollection<string> ShortcutReply
        {
            get { return _shortcutReply; }
            set { _shortcutReply = value; OnPropertyChanged("ShortcutReply"); }
        }

        private bool _isShowDialogue;
        public bool IsShowDialogue
        {
            get { return _isShowDialogue; }
            set { _isShowDialogue = value; OnPropertyChanged("IsShowDialogue"); }
        }

        private bool _isMarkRead;
        /// <summary>
        /// 打开时标为已读
        /// </summary>
        public bool IsMarkRead
        {
            get { return _isMarkRead; }
            set { _isMarkRead = value; OnPropertyChanged("IsMarkRead"); }
        }

        private bool _isTranste;
        /// <summary>
        /// 自动翻译
        /// </summary>
        public bool IsTranste
        {
            get { return _isTranste; }
            set { _isTranste = value; OnPropertyChanged("IsTranste"); }
        }

        /// <summary>
        /// 复制 source 的全部可写属性到 target
        /// </summary>
        public static void Clone(MsgDetailsSetting source, MsgDetailsSetting target)
        {
            // GetProperties also returns inherited public properties, so writable ones from the
            // base class are copied too. ShortcutReply is copied by reference, leaving both
            // instances sharing one collection. Each assignment runs the target's setter and its
            // OnPropertyChanged call.
            foreach (PropertyInfo property in typeof(MsgDetailsSetting).GetProperties())
            {
                if (property.CanWrite)
                    property.SetValue(target, property.GetValue(source, null), null);
            }
        }
    }

    /// <summary>
    /// 数量、价格的批量计算方式
    /// </summary>
    public enum CalcMode
    {
        /// <summary>
        /// None is 0 and the later members take 1 to 5 in order, so inserting a member renumbers
        /// those after it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "不修改")]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "加")]
        Add,
        [System.ComponentModel.DataAnnotations.Display(Name = "减")]
        Substract,
        [System.ComponentModel.DataAnnotations.Display(Name = "乘")]
        Multiple,
        [System.ComponentModel.DataAnnotations.Display(Name = "除")]
        Devided,
        [System.ComponentModel.DataAnnotations.Display(Name = "设为")]
        Override,
    }
}
