/*
 * Product source record with change notification and IDataErrorInfo validation. Each setter raises
 * PropertyChanged only when the string actually differs. The indexer checks one property by name.
 * Error collects the messages of all three checks, one per line, and skips empty ones, so an empty
 * Error means the whole record is valid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// 商品来源（表 MgtProductSource）
    /// </summary>
    public class MgtProductSource : INotifyPropertyChanged, IDataErrorInfo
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

        #region Validation
        public string Error
        {
            get
            {
                string[] rs = new[] { this["Title"], this["Uri"], this["Remark"] };
                return String.Join(Environment.NewLine, rs.Where(tmp => !String.IsNullOrWhiteSpace(tmp)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Title":
                        if (String.IsNullOrWhiteSpace(Title))
                            return lang.ProductSourceTitleRequired;
                        // The limit is in UTF-8 bytes, not characters: 100 ASCII letters pass, but
                        // 34 Chinese characters at 3 bytes each make 102 and fail.
                        if (Encoding.UTF8.GetByteCount(Title) > 100)
                            return lang.ProductSourceTitleGreaterThan100BytesMessage;
                        break;
                    case "Uri":
                        if (String.IsNullOrWhiteSpace(Uri))
                            return lang.ProductSourceUriRequired;
                        // Only absolute URIs pass; a bare host name without a scheme counts as
                        // relative and is rejected.
                        if (!System.Uri.IsWellFormedUriString(Uri, UriKind.Absolute))
                            return lang.ProductSourceUriInvalidFormatMessage;
                        break;
                    case "Remark":
                        // Remark is optional: null or blank passes, and only the 2000-byte length
                        // is enforced.
                        if (Remark != null && Encoding.UTF8.GetByteCount(Remark) > 2000)
                            return lang.ProductSourceRemarkGreaterThan2000BytesMessage;
                        break;
                }
                // Names other than the three checked ones, and values that pass, give an empty
                // string, which binding reads as no error.
                return String.Empty;
            }
        }
        #endregion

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
