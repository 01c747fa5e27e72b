/*
 * Bindable message template that raises change notices for Title and Content. Its IDataErrorInfo
 * checks require both to be non-blank, and ToString returns the title for display in lists.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary.Message
{
    /// <summary>
    /// 站内信模板（服务器上的 MemberMsgTemplate，TemplateEdit 编辑的一项）：标题、内容；
    /// SeqId 为 0 是新建、尚未保存的模板。
    /// </summary>
    public class TemplateInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _title;
        private string _content;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Plain property with no change notification, so a new SeqId does not refresh bindings.
        /// </summary>
        public int SeqId { get; set; }

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        public string Content
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged("Content"); }
        }

        public string Error
        {
            // Joins both messages; the result is empty only when title and content are both
            // filled.
            get { return this["Title"] + this["Content"]; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Title" && string.IsNullOrWhiteSpace(Title))
                    return "标题不能为空";
                if (columnName == "Content" && string.IsNullOrWhiteSpace(Content))
                    return "内容不能为空";
                return string.Empty;
            }
        }

        public override string ToString()
        {
            // Lists and combo boxes that show the item without a template display its title.
            return Title;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means an unsubscribe on another thread cannot leave a null
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
