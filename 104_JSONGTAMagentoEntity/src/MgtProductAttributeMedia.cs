/*
 * Describes a single product media entry with its file, title, types, exclude and remove flags,
 * and uri, for a bindable editor. Each setter raises PropertyChanged only when the stored value
 * actually changes. Validation limits Title to 255 characters. IsNew is derived from File being
 * blank, so an entry with no file name yet counts as new.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Magento.Entity
{
    public class MgtProductAttributeMedia : INotifyPropertyChanged, IDataErrorInfo
    {
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        private string _onlineFile;
        private string _title;
        private bool _isExclude;
        private string[] _types;
        private bool _isRemove = false;
        private string _uri;
        /// <summary>
        /// The File property is backed by _onlineFile.
        /// </summary>
        public string File
        {
            get
            {
                return this._onlineFile;
            }
            set
            {
                if (_onlineFile != value)
                {
                    _onlineFile = value;
                    OnPropertyChanged("File");
                }

            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }

            }
        }

        public bool IsExclude
        {
            get
            {
                return this._isExclude;
            }
            set
            {
                if (_isExclude != value)
                {
                    _isExclude = value;
                    OnPropertyChanged("IsExclude");
                }
            }

        }

        public string[] Types
        {
            get
            {
                return this._types;
            }
            set
            {
                // Arrays are compared by reference. Assigning a new array with the same contents
                // still raises the event, but changing elements of the current array in place
                // raises nothing.
                if (_types != value)
                {
                    _types = value;
                    OnPropertyChanged("Types");
                }
            }
        }

        public string Error
        {
            get
            {
                // Error gathers the message of each validated column, which is only Title here,
                // and joins the non-blank ones with newlines. It is empty when all of them pass.
                var result = new List<string>(new string[]{
                       this["Title"],
                 });
                return string.Join(Environment.NewLine, result.Where(tmp => !string.IsNullOrWhiteSpace(tmp)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (columnName == "Title")
                {
                    // A null title is valid. A title of 255 characters passes and one of 256
                    // returns the message.
                    if (this.Title != null && this.Title.Length > 255)
                        return lang.ProductOptionTitleLessThan255;
                }

                return result;
            }
        }

        public bool IsRemove
        {
            get
            {
                return this._isRemove;
            }
            set
            {
                if (_isRemove != value)
                {
                    _isRemove = value;
                    OnPropertyChanged("IsRemove");
                }
            }
        }

        public string Uri
        {
            get
            {
                return this._uri;
            }
            set
            {
                if (_uri != value)
                {
                    _uri = value;
                    OnPropertyChanged("Uri");
                }
            }
        }
        /// <summary>
        /// IsNew is computed on each read and raises no change event of its own when File changes,
        /// so bound views are not told that it changed. Null, empty and whitespace-only file names
        /// all count as new.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return string.IsNullOrWhiteSpace(File);
            }
        }
    }
}
