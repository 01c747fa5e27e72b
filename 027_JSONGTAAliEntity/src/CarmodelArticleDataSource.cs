/*
 * Carries one vehicle-part article with a selection flag. Only IsSelected raises PropertyChanged,
 * through OnPropertyChanged. The article fields are plain auto-properties, so changing them after
 * binding does not refresh a view. ArticleCriteria holds the article's
 * CarmodelGetArticleArticleCriteria entries.
 */
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 车型配件
    /// </summary>
    public class CarmodelArticleDataSource : INotifyPropertyChanged
    {
        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy means a handler removed on another thread between the null check and
            // the call cannot make the call hit null; with no subscribers nothing is raised.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Only a real change between checked and unchecked raises IsSelected; repeating
                // the same value is silent.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public string ImageUrl { get; set; }
        public string ArticleNumber { get; set; }
        public string MfrName { get; set; }
        public long MfrId { get; set; }
        public long ArticleStatusId { get; set; }
        public string ArticleStatusDescription { get; set; }
        public CarmodelGetArticleArticleCriteria[] ArticleCriteria { get; set; }
        public string OemNumber { get; set; }
        public string Gtin { get; set; }
        public string GenericArticleDescription { get; set; }
        public long GenericArticleId { get; set; }
        public long LegacyArticleId { get; set; }
    }
}
