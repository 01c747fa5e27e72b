/*
 * Replaces one of a product's main images at a chosen 1-based position and keeps at most six
 * images. The processor takes an AddImageProcessor.Info argument. Process reads the position and
 * URI from it and rebuilds the product's image list. The SelectImage command fills the argument's
 * Uri from one of three sources: the injected selectOnlineImage delegate, an online picker or a
 * local picker. The nested Info class is a bindable, self-validating holder for a position and an
 * image URI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BatchEditBase;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    internal class ReplaceImageProcessor : BatchEditBase.ProcessorBase<AliProduct, AddImageProcessor.Info>
    {
        /// <summary>
        /// selectOnlineImage is required and is stored for the "OnlineBank" choice; a null delegate
        /// throws at once. currentShop is stored as given.
        /// </summary>
        public ReplaceImageProcessor(OnlineShop currentShop, Func<string> selectOnlineImage)
        {
            if (selectOnlineImage == null)
            {
                throw new ArgumentNullException("selectOnlineImage");
            }
            _selectOnlineImage = selectOnlineImage;
            SelectImage = new JSON.GTA.Commands.RelayCommand<string>(SelectImageExected);
            CurrentShop = currentShop;
        }
        public override string Title
        {
            get { return "替换指定图片"; }
        }

        public override string DataTemplateKey
        {
            get { return "ReplaceImageProcessor"; }
        }
        protected override AddImageProcessor.Info GetArgumentDefault()
        {
            return new AddImageProcessor.Info();
        }
        protected override AliProduct Process(AliProduct product, AddImageProcessor.Info argument)
        {
            var list = new List<string>();
            // The image URIs are copied into a new list, so a product without images starts from
            // an empty list.
            var temp = product.Images?.Select(i => i.ImageUri).ToArray();
            if (temp != null)
                list.AddRange(temp);
          
            // Postion is 1-based. For example, Postion 2 with four images swaps out the second
            // one. Postion 6 with four images gives pos 5, which is not below 4, so nothing is
            // replaced; the new URI is never appended.
            int pos = argument.Postion - 1;
            if (pos < list.Count)
            {
                list.RemoveAt(pos);
                list.Insert(pos, argument.Uri);
            }
            // Anything past the sixth image is dropped; for example, eight images lose the seventh
            // and eighth.
            while (list.Count > 6)
            {
                list.RemoveAt(6);
            }
            // The product's images are rebuilt from the plain URI strings, and the same product
            // instance is returned.
            product.Images = AliProductImage.Create(list);
            return product;
        }
        private readonly Func<string> _selectOnlineImage;
        public OnlineShop CurrentShop { private set; get; }
        public RelayCommand<string> SelectImage { get; private set; }

        /// <summary>
        /// The command parameter selects the source: "OnlineBank" uses the injected delegate,
        /// "Online" uses the online picker, and any other value, including null, opens the local
        /// picker. A cancelled or blank pick clears Argument.Uri.
        /// </summary>
        private void SelectImageExected(string type)
        {
            if (type == "OnlineBank")
            {
                var url = _selectOnlineImage();
                if (string.IsNullOrWhiteSpace(url))
                {
                    this.Argument.Uri = null;
                }
                else
                {
                    this.Argument.Uri = url;
                }
                return;
            }
            else
            {
                var select = type;
                Uri imageUri;
                if (select == "Online")
                {
                    if (SelectImageHelper.SelectOnlineImage(out imageUri, true))
                    {
                        // Only the picked URI's LocalPath is stored, not the full URI string.
                        this.Argument.Uri = imageUri.LocalPath;
                    }
                    else
                    {
                        Argument.Uri = null;
                    }
                }
                else
                {
                    if (SelectImageHelper.SelectLocalImage(out imageUri, true))
                    {
                        this.Argument.Uri = imageUri.LocalPath;
                    }
                    else
                    {
                        Argument.Uri = null;
                    }
                }
            }
        }
        /// <summary>
        /// Bindable argument holding a target position and an image URI, validated through
        /// IDataErrorInfo.
        /// </summary>
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            #region INotifyPropertyChanged成员

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 当属性值改变时发生。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            /// <summary>
            /// 引发<see cref="PropertyChanged"/>事件。
            /// </summary>
            /// <param name="propertyName">属性名称</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
            public RelayCommand<AliImage> SelectImage { get; private set; }
            private string _uri;
            public string Uri
            {
                set
                {
                    if (this._uri != value)
                    {
                        _uri = value;
                        OnPropertyChanged("Uri");
                    }
                }
                get { return _uri; }
            }
            /// <summary>
            /// The default position is 6, the last slot allowed by validation.
            /// </summary>
            private int _postion = 6;
            public int Postion
            {
                get { return _postion; }
                set
                {
                    if (_postion != value)
                    {
                        _postion = value;
                        OnPropertyChanged("Postion");
                    }
                }
            }
            public string Error
            {
                get
                {
                    // The Uri and Postion checks each add their message only when they fail,
                    // joined by line breaks.
                    string[] errors = new string[] { this["Uri"], this["Postion"] };
                    return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Uri":
                            if (string.IsNullOrWhiteSpace(Uri))
                                return "请选择图片";
                            break;
                        case "Postion":
                            // Valid positions are 1 through 6 inclusive; for example, 0 and 7 both
                            // fail.
                            if (Postion < 1 || Postion > 6)
                                return "请输入1-6的数字";
                            break;
                        default:
                            break;
                    }
                    return string.Empty;
                }
            }

            public override string ToString()
            {
                // Produces a one-line summary of the position and the image URI.
                return string.Format("位置：{0}，图片：{1}", Postion, Uri);
            }
        }
    }
}
