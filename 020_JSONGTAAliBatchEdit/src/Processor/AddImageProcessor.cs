/*
 * Processor that inserts one image address into a product's image list at a 1-based position, then
 * trims the list to six entries. Its Info argument holds the address and the position and checks
 * both through IDataErrorInfo. The SelectImage command fills the address from the supplied
 * online-image delegate, from SelectImageHelper's online picker, or from a local picker. Process
 * builds a new array from the current one and the Info, leaving the input array as it was.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Plugins.BatchEditBase;
using JSON.GTA.Commands;
using System.Collections.Generic;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using System.Windows.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 添加产品图片
    /// </summary>
    class AddImageProcessor : ProcessorBase<string[], AddImageProcessor.Info>
    {
        #region 字段

        private readonly Func<string> _selectOnlineImage;

        #endregion 字段

        #region 构造

        /// <summary>
        /// 初始化新实例
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="selectOnlineImage">选择线上图片的方法封装委托</param>
        public AddImageProcessor(ONLINE_SHOP currentShop, Func<string> selectOnlineImage)
        {
            // The delegate is required, while the shop is stored as given with no check.
            if (selectOnlineImage == null)
            {
                throw new ArgumentNullException(nameof(selectOnlineImage));
            }
            _selectOnlineImage = selectOnlineImage;

            SelectImage = new RelayCommand<string>(SelectImageExected);

            CurrentShop = currentShop;
        }

        #endregion 构造

        #region 属性

        /// <summary>
        /// 当前店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        public RelayCommand<string> SelectImage { get; private set; }

        /// <summary>
        /// The command parameter chooses the source: "OnlineBank" calls the delegate, "Online" uses
        /// the online picker, and any other value, including null, uses the local picker.
        /// </summary>
        private void SelectImageExected(string type)
        {
            if (type == "OnlineBank")
            {
                string uri = _selectOnlineImage();
                // A blank address from the delegate clears Uri, which then fails the Uri check.
                if (!string.IsNullOrWhiteSpace(uri))
                {
                    Argument.Uri = uri;
                }
                else
                {
                    Argument.Uri = null;
                }
                return;
            }

            Uri localUri;
            bool result = type == "Online"
                ? SelectImageHelper.SelectOnlineImage(out localUri)
                : SelectImageHelper.SelectLocalImage(out localUri);

            if (result)
            {
                // Both pickers give a Uri, and only its LocalPath is stored.
                Argument.Uri = localUri.LocalPath;
            }
            else
            {
                Argument.Uri = null;
            }
        }

        #endregion 属性

        #region 数值处理接口实现

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return "添加产品图(自动移除超过6张)"; }
        }

        /// <summary>
        /// 返回数据模板的x:Key属性
        /// </summary>
        public override string DataTemplateKey
        {
            get { return nameof(AddImageProcessor); }
        }

        /// <summary>
        /// 取默认参数
        /// </summary>
        /// <returns>默认参数</returns>
        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="value">处理前的值</param>
        /// <param name="argument">用于计算的自定义参数</param>
        /// <returns>处理后的值</returns>
        protected override string[] Process(string[] value, Info argument)
        {
            // The values are copied into a new list, so a null input becomes an empty list and the
            // caller's array is never modified.
            List<string> list = new List<string>();
            if (value != null)
            {
                list.AddRange(value);
            }

            // Postion is 1-based, so position 3 inserts at index 2. With 3 images and position 6,
            // index 5 is past the count and the image is appended as the fourth; an index equal to
            // the count also appends, through Insert.
            int index = argument.Postion - 1;
            if (index > list.Count)
            {
                list.Add(argument.Uri);
            }
            else
            {
                list.Insert(index, argument.Uri);
            }
            // Only the first six entries are kept: with six images and position 2, the new image
            // becomes second and the former sixth is dropped.
            while (list.Count > 6)
            {
                list.RemoveAt(6);
            }
            return list.ToArray();
        }

        #endregion 数值处理接口实现

        #region Class

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            #region INotifyPropertyChanged接口实现
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 当属性更改后发生
            /// </summary>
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

            /// <summary>
            /// 发出属性更改信号
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion INotifyPropertyChanged接口实现
            
            #region 属性
            
            string _uri;
            /// <summary>
            /// 图片地址
            /// </summary>
            public string Uri    
            {
                get { return _uri; }
                set
                {
                    if (_uri != value)
                    {
                        _uri = value;
                        OnPropertyChanged(nameof(Uri));
                    }
                }
            }
            
            /// <summary>
            /// The default is 6: with a full list the new image goes in at index 5, and the former
            /// sixth image is then trimmed away.
            /// </summary>
            int _postion = 6;
            /// <summary>
            /// 位置。从1开始
            /// </summary>
            public int Postion    
            {
                get { return _postion; }
                set
                {
                    if (_postion != value)
                    {
                        _postion = value;
                        OnPropertyChanged(nameof(Postion));
                    }
                }
            }

            public RelayCommand<AliImage> SelectImage { get; private set; }


            #endregion 属性

            #region IDataErrorInfo接口实现
            /// <summary>
            /// 错误信息
            /// </summary>
            public string Error
            {
                get
                {
                    // Combines both checks; the result is empty when Uri is set and Postion is
                    // between 1 and 6.
                    string[] properties = { this["Uri"], this["Postion"] };
                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// 错误信息
            /// </summary>
            /// <param name="columnName">列名，说明针对该列</param>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Uri":
                            if (string.IsNullOrWhiteSpace(Uri))
                            {
                                return "请选择图片";
                            }
                            break;
                        case "Postion":
                            // The allowed range 1-6 matches the six-image cap kept in Process.
                            if (Postion < 1 || Postion > 6)
                            {
                                return "请输入1-6的数字";
                            }
                            break;
                        default:
                            break;
                    }
                    return string.Empty;
                }
            }
            #endregion IDataErrorInfo接口实现


            /// <summary>
            /// 返回字符串
            /// </summary>
            /// <returns>描述文本</returns>
            public override string ToString()
            {
                // Summary text naming the position and the image address.
                return $"位置：{Postion}，图片：{Uri}";
            }
        }

        #endregion Class
    }
}
