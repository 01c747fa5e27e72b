/*
 * Holds the image array and the index being shown. Current is derived from both, so changing Index
 * also raises a change notice for Current.
 */
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// 图片预览的数据：图片集合及当前展示的图片索引
    /// </summary>
    public class PreviewImageViewModels : INotifyPropertyChanged
    {
        private int _index;

        /// <summary>
        /// The index is not range-checked here; an index outside the array only makes Current null.
        /// </summary>
        public PreviewImageViewModels(int index, ImagesData[] imagesDatas)
        {
            ImagesDatas = imagesDatas;
            _index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 展示的图片集合
        /// </summary>
        public ImagesData[] ImagesDatas { get; private set; }

        /// <summary>
        /// 当前展示的图片索引
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                // Setting the same index again raises no notification.
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                    OnPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// 当前展示的图片
        /// </summary>
        public ImagesData Current
        {
            // Null when the array is missing or the index is outside it, e.g. index 3 of a
            // three-image array.
            get { return ImagesDatas != null && _index >= 0 && _index < ImagesDatas.Length ? ImagesDatas[_index] : null; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
