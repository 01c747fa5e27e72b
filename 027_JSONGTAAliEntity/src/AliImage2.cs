/*
 * Holds one image bank entry as read-only data: all eight values are passed to the constructor,
 * and the private setters keep callers from changing them afterwards. It implements
 * INotifyPropertyChanged, but nothing in this class raises the event; a subclass can do so through
 * the virtual OnPropertyChanged.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通的图片。
    /// </summary>
    public class AliImage2 : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The attribute targets this backing field, keeping subscribers out of binary
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region Property
        /// <summary>
        /// 图片的编号
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// 图片的显示名称。
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// 图片的连接地址
        /// </summary>
        public string Url { get; private set; }


        /// <summary>
        /// 图片组别id。
        /// </summary>
        public Int64 GroupId { get; private set; }

        /// <summary>
        /// 图片的宽度。
        /// </summary>
        public Int32 Width { get; private set; }

        /// <summary>
        /// 图片的高度。
        /// </summary>
        public Int32 Height { get; private set; }

        /// <summary>
        /// 引用的计数。
        /// </summary>
        public int ReferenceCount { get; private set; }

        /// <summary>
        /// 是否有引用。
        /// </summary>
        public bool HasReference
        {
            get
            {
                // Derived from ReferenceCount on every read, so an image with a count of 0 or
                // below reports no reference.
                return this.ReferenceCount > 0;
            }
        }

        /// <summary>
        /// 图片的空间大小，用K计算。
        /// </summary>
        public Int64 FileSize { get; private set; }


        #endregion

        #region Constructor
        /// <summary>
        /// 构造一个速卖通的图片对象。
        /// </summary>
        /// <param name="id">图片在速卖通图片银行的编号。</param>
        /// <param name="displayName">图片的显示名称。</param>
        /// <param name="url">图片的连接地址。</param>
        /// <param name="groupId">图片组别id。</param>
        /// <param name="width">图片的宽度。</param>
        /// <param name="height">图片的高度。</param>
        /// <param name="referenceCount">引用计数。</param>
        /// <param name="fileSize">文件大小，以K计算。</param>
        public AliImage2(Int64 id, string displayName, string url, Int64 groupId, Int32 width, Int32 height, Int32 referenceCount, Int64 fileSize)
        {
            // Values are stored exactly as given, with no checks: a negative width, a null url or
            // a zero id are all accepted.
            this.Id = id;
            this.DisplayName = displayName;
            // Url is kept as the raw string; unlike AliImageMap, this class does no parsing or Uri
            // building.
            this.Url = url;
            this.GroupId = groupId;
            this.Width = width;
            this.Height = height;
            this.ReferenceCount = referenceCount;
            this.FileSize = fileSize;
        }

        #endregion
    }
}
