/*
 * Holds the state for replacing one image in product details. DetailImageInfo describes one image
 * address together with its counts. ReplaceImageInDetail binds the chosen image and its
 * replacement address, with change notification and checks. The checks require a chosen image and
 * a non-blank replacement, and Error joins whichever messages apply.
 */
using System;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Charging;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Adorners;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.BatchEditBase;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using System.Security.Permissions;
using JSON.GTA.BLL;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// 格式化后的详情图
    /// </summary>
    class DetailImageInfo
    {
        public string Src { get; private set; }
        public int ProductCount { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        /// <param name="src">图片地址</param>
        /// <param name="count">数量</param>
        public DetailImageInfo(string src, int count = 1)
        {
            // The address is trimmed once here, so Compare only needs to trim the other side; a
            // null address throws.
            if (src != null)
            {
                Src = src.Trim();
                // Both counts start from the same value, which is 1 unless another is given.
                ProductCount = count;
                Count = count;
            }
            else throw new ArgumentNullException(nameof(src));
        }

        public bool Compare(string value)
        {
            // Null never matches; otherwise the trimmed input must equal Src exactly and
            // case-sensitively, so " a.jpg " matches "a.jpg" but "A.jpg" does not.
            return value != null && value.Trim() == Src;
        }

        public override string ToString()
        {
            return Src;
        }
    }

    /// <summary>
    /// 详情图片替换控制器
    /// </summary>
    class ReplaceImageInDetail : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged接口实现

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged接口实现

        #region 属性

        DetailImageInfo _findValue;
        public DetailImageInfo FindValue
        {
            get
            {
                return _findValue;
            }
            set
            {
                // DetailImageInfo overrides neither equality nor ==, so this compares references,
                // and assigning another instance with the same Src still notifies.
                if (_findValue != value)
                {
                    _findValue = value;
                    OnPropertyChanged(nameof(FindValue));
                }
            }
        }

        string _replaceValue;
        public string ReplaceValue
        {
            get
            {
                return _replaceValue;
            }
            set
            {
                if (_replaceValue != value)
                {
                    _replaceValue = value;
                    OnPropertyChanged(nameof(ReplaceValue));
                }
            }
        }

        #endregion 属性

        #region IDataErrorInfo接口实现

        public string Error
        {
            get
            {
                List<string> errors = new List<string>();
                errors.Add(this[nameof(FindValue)]);
                errors.Add(this[nameof(ReplaceValue)]);
                // The indexer returns string.Empty for a valid property, so removing those leaves
                // only real messages.
                errors.RemoveAll(item => item == string.Empty);
                if (errors.Count > 0)
                {
                    return string.Join(Environment.NewLine, errors);
                }
                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(FindValue))
                {
                    if (FindValue == null)
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                else if (columnName == nameof(ReplaceValue))
                {
                    // A whitespace-only replacement counts as empty.
                    if (string.IsNullOrWhiteSpace(ReplaceValue))
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                return string.Empty;
            }
        }

        #endregion IDataErrorInfo接口实现
    }
}
