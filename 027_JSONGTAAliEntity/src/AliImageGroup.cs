/*
 * Models an image folder tree. Each group has an id, a name, a parent id and a child collection,
 * and equality is decided by GroupId alone. Only ImageCount raises PropertyChanged, and only when
 * its value changes; the other properties are plain. A shared Ungrouped instance with id 0 is
 * exposed as a static field.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 图片组别。
    /// </summary>
    public class AliImageGroup :INotifyPropertyChanged
    {
        #region 字段
        private int _imageCount;
        #endregion
        /// <summary>
        /// Ungrouped
        /// </summary>
        public static readonly AliImageGroup Ungrouped= new AliImageGroup() { GroupId = 0, Name = RSEntity.UngroupedName };
        /// <summary>
        /// 组别Id。
        /// </summary>
        public Int64 GroupId { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// 上级分组
        /// </summary>
        public long ParentGroupId
        {
            get
            {
                return parentGroupId;
            }
            set
            {
                parentGroupId = value;
            }
        }
        /// <summary>
        /// A group starts with parent id -1 until one is assigned.
        /// </summary>
        private long parentGroupId = -1;

        /// <summary>
        /// 分组中包含的子分组
        /// </summary>
        public ObservableCollection<AliImageGroup> ChildGroups { get; set; }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">obj</param>
        /// <returns>true/false</returns>
        public override bool Equals(object obj)
        {
            // Two groups with the same GroupId are equal even if their names or children differ; a
            // null or an object of another type is never equal.
            return obj is AliImageGroup && (obj as AliImageGroup).GroupId == this.GroupId;
        }
        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hash codes come from the base object, not from GroupId.
            return base.GetHashCode();
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 分组中的图片.
        /// </summary>
        public int ImageCount
        {
            get
            {
                return _imageCount;
            }
            set
            {
                // Skips the event when the count is unchanged.
                if (_imageCount != value)
                {
                    _imageCount = value;
                    OnPropertyChanged("ImageCount");
                }
            }
        }

        #endregion
    }
}
