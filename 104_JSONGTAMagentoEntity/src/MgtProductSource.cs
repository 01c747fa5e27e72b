using System;
using System.ComponentModel;

namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// 商品来源（表 MgtProductSource）
    /// </summary>
    public class MgtProductSource : INotifyPropertyChanged
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set { if (_title != value) { _title = value; OnPropertyChanged("Title"); } }
        }

        private string _uri;
        public string Uri
        {
            get { return _uri; }
            set { if (_uri != value) { _uri = value; OnPropertyChanged("Uri"); } }
        }

        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set { if (_remark != value) { _remark = value; OnPropertyChanged("Remark"); } }
        }

        /// <summary>
        /// 来源没有校验规则
        /// </summary>
        public string Error
        {
            get { return String.Empty; }
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
