/*
 * Argument for linking a detail image: which image to find, the link to set and whether it opens
 * in a new window. Setters raise PropertyChanged only when the value differs. IDataErrorInfo
 * requires an image to find and a non-blank link. The link processor matches images against
 * FindValue.Src, writes ReplaceValue as the href or TargetUrl, and uses IsNewOpen to choose the
 * anchor target.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ImageHttpsInDetail : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DetailImageInfo FindValue
        {
            get { return _findValue; }
            set
            {
                if (_findValue != value)
                {
                    _findValue = value;
                    OnPropertyChanged("FindValue");
                }

            }
        }
        public string ReplaceValue
        {
            get { return _replaceValue; }
            set
            {
                if (_replaceValue != value)
                {
                    _replaceValue = value;
                    OnPropertyChanged("ReplaceValue");
                }

            }
        }

        /// <summary>
        /// When true, anchors get target _blank. When false, the img paths of the link processor
        /// write _self.
        /// </summary>
        public bool IsNewOpen
        {
            get { return _isNewOpen; }
            set
            {
                if (_isNewOpen != value)
                {
                    _isNewOpen = value;
                    OnPropertyChanged("IsNewOpen");
                }

            }
        }
        DetailImageInfo _findValue;

        private string _replaceValue = "http://";//默认给一个http://
        bool _isNewOpen;
        #region IDataErrorInfo


        /// <summary>
        /// Returns the column messages joined by line breaks, or an empty string when FindValue is
        /// set and ReplaceValue is non-blank.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> listError = new List<string>();
                listError.Add(this["FindValue"]);
                listError.Add(this["ReplaceValue"]);
                listError.RemoveAll(item => item == string.Empty);
                if (listError.Count > 0)
                {
                    return string.Join(Environment.NewLine, listError);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "FindValue")
                {
                    // Only null counts as a missing image.
                    if (this.FindValue == null)
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                else if (columnName == "ReplaceValue")
                {
                    if (string.IsNullOrWhiteSpace(this.ReplaceValue))
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                return string.Empty;

            }
        }

        #endregion
        /// <summary>
        /// Shows the link alone, or empty text when it is blank.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(this.ReplaceValue))
            {
                return this.ReplaceValue;
            }
            else
            {
                return string.Empty;
            }
        }


    }
}
