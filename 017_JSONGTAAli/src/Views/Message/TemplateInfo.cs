/*
 * Holds one message template's title, content, image URL, visibility, database id, open flag and
 * index for a data-bound editing view. Every property setter raises PropertyChanged only when the
 * new value differs from the stored one. IDataErrorInfo validation rejects a title or content that
 * is null, empty or whitespace. A static Empty instance is built once, with its title taken from
 * lang.
 */
namespace JSON.GTA.Ali.Views.Message
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// 编辑消息模板公共实体
    /// </summary>
    [Serializable]
    public class TemplateInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The handler delegate is kept in an explicit field so it can be excluded from
        /// serialization; after deserialization it is null and no subscribers remain attached.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 消息模板标题
        /// </summary>
        private string _title;

        /// <summary>
        /// 消息模板具体内容
        /// </summary>
        private string _content;

        /// <summary>
        /// 是否显示
        /// </summary>
        private bool _isShow;

        /// <summary>
        /// 数据库ID（修改数据）
        /// </summary>
        private int _sqlId;

        /// <summary>
        /// 列表 是否被打开 修改
        /// </summary>
        private bool _open;

        /// <summary>
        /// 指定的索引
        /// </summary>
        private int _theIndex;

        /// <summary>
        /// 图片地址
        /// </summary>
        private string imageURL;

        /// <summary>
        /// Explicit accessors route every subscription to the non-serialized field above instead of
        /// a compiler-generated one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }

            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// The null check makes raising the event a no-op when nobody has subscribed, including on
        /// a freshly deserialized object.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 模板标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                // String inequality compares text, not references, so assigning equal text raises
                // no notification.
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 模板内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// Title is assigned through its setter, but no handler can be attached yet, so no event
        /// fires; Content stays null, so a new template fails Content validation until it is filled
        /// in.
        /// </summary>
        public TemplateInfo()
        {
            Title = lang.NewMessageTitle;
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return _isShow; }
            set
            {
                if (_isShow != value)
                {
                    _isShow = value;
                    OnPropertyChanged("IsShow");
                }
            }
        }

        /// <summary>
        /// 数据库ID
        /// </summary>
        public int SqlId
        {
            get { return _sqlId; }
            set
            {
                if (_sqlId != value)
                {
                    _sqlId = value;
                    OnPropertyChanged("SqlId");
                }
            }
        }

        /// <summary>
        /// 验证错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Builds the object-level error from the two per-column checks. For example, title
                // "A" and content "  " give ["", content message]; the blank entry is removed and
                // only the content message is returned. If both are blank, the two messages are
                // joined by a newline.
                List<string> result = new List<string>(3);
                result.Add(this["Title"]);
                result.Add(this["Content"]);
                result.RemoveAll((tmp) => { return string.IsNullOrWhiteSpace(tmp); });
                if (result.Count == 0) { return string.Empty; }
                return string.Join(Environment.NewLine, result);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Any other column name, such as IsShow or ImageURL, falls through to an empty
                // string and counts as valid.
                switch (columnName)
                {
                    case "Title"://消息标题
                        if (string.IsNullOrWhiteSpace(Title))
                        { return lang.MessageTemplateTitleNoEmpty; }
                        break;
                    case "Content":
                        if (string.IsNullOrWhiteSpace(Content))
                        { return lang.MessageTemplateContentNoEmpty; }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 空模板加载演示数据
        /// </summary>
        public static TemplateInfo Empty { get; private set; }

        /// <summary>
        /// Runs once before the type is first used. The instance constructor sets the default title
        /// first, then the initializer overwrites it. Empty is a single shared mutable object, so
        /// changes made through it are seen by every reader.
        /// </summary>
        static TemplateInfo()
        {
            TemplateInfo.Empty = new TemplateInfo()
            {
                Title = lang.EmptyMessageTemplateInfoTitle,
            };
        }

        /// <summary>
        /// 是否被打开
        /// </summary>
        public bool Open
        {
            get { return _open; }
            set
            {
                if (_open != value)
                {
                    _open = value;
                    OnPropertyChanged("Open");
                }
            }
        }
        /// <summary>
        /// 指定的索引
        /// </summary>
        public int TheIndex
        {
            get { return _theIndex; }
            set
            {
                // Integer properties use the same compare-then-notify pattern, so re-setting the
                // same index is silent.
                if (_theIndex != value)
                {
                    _theIndex = value;
                    OnPropertyChanged("TheIndex");
                }
            }
        }

        /// <summary>
        /// 读取或设置 图片地址
        /// </summary>
        public string ImageURL
        {
            get { return imageURL; }
            set
            {
                if (imageURL != value)
                {
                    imageURL = value;
                    OnPropertyChanged("ImageURL");
                }
            }
        }
    }
}
