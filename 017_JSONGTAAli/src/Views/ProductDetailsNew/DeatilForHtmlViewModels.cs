/*
 * Holds the editable HTML content of the detail dialog and notifies bindings through
 * INotifyPropertyChanged, raising PropertyChanged only when Content actually changes.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    public class DeatilForHtmlViewModels : INotifyPropertyChanged
    {
        #region 事件
        /// <summary>
        /// The handler field is kept out of serialization so subscribed UI objects are not
        /// serialized with the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 属性改变事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion 事件

        #region 属性
              
        public string Content
        {
            get { return _content; }
            set
            {
                // Ordinary string equality; assigning the same text twice, or null over null,
                // raises no notification.
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }
        #endregion

        #region 字段

        private string _content;
              
        #endregion
        
    }
}
