/*
 * Models one product image group as a bindable node. Its id and name are fixed at construction,
 * and replacing its ChildrenGroups array raises PropertyChanged. A group with a positive id starts
 * with the shared EmptyArray placeholder as its children, id 0 leaves the children null, and a
 * negative id is rejected. Two shared instances exist: the one-element placeholder array and the
 * group for ungrouped images.
 */
using System;
using System.ComponentModel;


namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品图片分组
    /// </summary>
    public class AliImageGroup2 : INotifyPropertyChanged
    {

        /// <summary>
        /// Only a positive id installs the placeholder children. For example, new AliImageGroup2(5,
        /// name) gets EmptyArray, while new AliImageGroup2(0, name) keeps ChildrenGroups null.
        /// </summary>
        public AliImageGroup2(long groupId, string groupName)
        {
            if (groupId < 0)
            {
                throw new ArgumentOutOfRangeException("groupId");
            }

            this.GroupId = groupId;
            this.GroupName = groupName;

            // The placeholder element inside EmptyArray is built with id 0, so building EmptyArray
            // never reads the EmptyArray field before it is assigned. Its id is then forced to -1
            // through the private setter.
            if (groupId > 0)
            {
                this.ChildrenGroups = EmptyArray;
            }
        }


        #region Notify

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
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        /// <summary>
        /// 分组ID
        /// </summary>
        public long GroupId { get; private set; }

        /// <summary>
        /// 分组名字
        /// </summary>
        public string GroupName { get; private set; }



        #region public AliImageGroup2[] ChildrenGroups

        private AliImageGroup2[] _childrenGroups;
        /// <summary>
        /// 此分组拥有的子分组（只有一级的时候才为null）
        /// </summary>
        public AliImageGroup2[] ChildrenGroups
        {
            get { return _childrenGroups; }

            set
            {
                // The comparison is by reference, so assigning the same array instance again
                // raises no notification even if its elements were changed in place.
                if (this._childrenGroups != value)
                {
                    _childrenGroups = value;

                    this.OnPropertyChanged("ChildrenGroups");
                }
            }
        }

        #endregion


        /// <summary>
        /// 当此分组的ChildrenGroups属性值为空集时，返回此分组
        /// </summary>
        public static readonly AliImageGroup2[] EmptyArray = new AliImageGroup2[] 
        {
            new AliImageGroup2(groupId: 0, groupName: "正在获取…"){GroupId = -1, ChildrenGroups = null} 
        };

        /// <summary>
        /// 表示未分组的分组
        /// </summary>
        public static readonly AliImageGroup2 Other = new AliImageGroup2(0, "未分组");

    }
}
