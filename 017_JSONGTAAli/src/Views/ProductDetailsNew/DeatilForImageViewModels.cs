/*
 * View model for editing a list of detail images. It keeps the Images collection, a selected item,
 * title and content text, and a margin flag that is copied onto every image whenever it changes.
 * ConvertTo fills the list from an array by appending copies, and RemoveImages takes given items
 * out.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    public class DeatilForImageViewModels : INotifyPropertyChanged
    {
        public DeatilForImageViewModels()
        {
            Images = new ObservableCollection<MobileDetailForImageItem>();
        }

        /// <summary>
        /// Appends one new item per input, copying height, width, both URLs and the margin and
        /// upload-failure flags; existing Images are kept, so calling it twice doubles the list.
        /// </summary>
        public void ConvertTo(MobileDetailForImageItem[] imageItems)
        {
            // A null or empty array leaves Images unchanged.
            if (imageItems != null && imageItems.Count() > 0)
            {
                foreach (MobileDetailForImageItem item in imageItems)
                {
                    Images.Add(new MobileDetailForImageItem()
                    {
                        Height = item.Height,
                        ImgUrl = item.ImgUrl,
                        TargetUrl = item.TargetUrl,
                        IsHasMargin = item.IsHasMargin,
                        IsUploadFail = item.IsUploadFail,
                        Width = item.Width
                    });
                }
            }
        }

        /// <summary>
        /// Each item is removed by the collection's equality check; items not found in Images are
        /// skipped without error.
        /// </summary>
        public void RemoveImages(MobileDetailForImageItem[] images)
        {
            foreach (MobileDetailForImageItem item in images)
            {
                Images.Remove(item);
            }
        }

        /// <summary>
        /// Called by the IsHasMargin setter; images added later keep their own copied flag until
        /// the next change.
        /// </summary>
        public void ImagesIsHasMargin()
        {
            foreach (MobileDetailForImageItem item in Images)
            {
                item.IsHasMargin = IsHasMargin;
            }
        }

        private bool _isHasMargin;
        public bool IsHasMargin
        {
            get { return _isHasMargin; }
            set
            {
                if (_isHasMargin != value)
                {
                    _isHasMargin = value;
                    OnPropertyChanged("IsHasMargin");
                    // The sync runs only on a real change, so setting the same value again does
                    // not reset images whose flag differs.
                    ImagesIsHasMargin();
                }
            }
        }

        /// <summary>
        /// Only stored and announced here; nothing in this class reads it.
        /// </summary>
        private bool _isHasMarginSettings;
        public bool IsHasMarginSettings
        {

            get { return _isHasMarginSettings; }
            set
            {
                if (_isHasMarginSettings != value)
                {
                    _isHasMarginSettings = value;
                    OnPropertyChanged("IsHasMarginSettings");
                }
            }
        }

        private MobileDetailForImageItem _selectedItem;
        public MobileDetailForImageItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Created in the constructor; the setter allows swapping in another collection and
        /// notifies bindings.
        /// </summary>
        private ObservableCollection<MobileDetailForImageItem> _images;
        public ObservableCollection<MobileDetailForImageItem> Images
        {
            get { return _images; }
            set
            {
                if (_images != value)
                {
                    _images = value;
                    OnPropertyChanged("Images");
                }
            }
        }

        private string _contentTitle;
        public string ContentTitle
        {
            get { return _contentTitle; }
            set
            {
                if (_contentTitle != value)
                {
                    _contentTitle = value;
                    OnPropertyChanged("ContentTitle");
                }
            }
        }

        private string _content;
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

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Invokes the subscribers with the property name; with none attached, nothing happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
