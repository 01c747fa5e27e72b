/*
 * Holds the video link for the upload dialog, raises PropertyChanged when Url changes and
 * validates it through IDataErrorInfo, with Error exposing the same message the indexer gives for
 * Url.
 */
using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JSON.GTA.ControlLibrary
{
    public class VideoUploadViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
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
        /// <summary>
        /// 视频链接
        /// </summary>
        private string _url;
        public string Url
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    OnPropertyChanged("Url");

                }
            }
        }
        public string Error
        {
            get
            {
                // string.Join with a single element returns that element, so Error equals the Url
                // message or is empty.
                return string.Join("\r\n", this["Url"]);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only Url is validated, and any other column name yields an empty string.
                if (columnName == "Url")
                {
                    if (string.IsNullOrWhiteSpace(Url))
                    {
                        return "视频链接为空";
                    }
                    else if (!Regex.IsMatch(Url.Trim(), @"^https?", RegexOptions.IgnoreCase))
                    {
                        return "视频需以http,htpps开头";
                    }
                }
                return string.Empty;
            }
        }
    }
}
