/*
 * Batch edit that inserts one image into each product's main image list at a chosen position and
 * keeps at most six images. Info holds the image path and a 1-based position, validates them
 * through IDataErrorInfo and round-trips them as JSON. The SelectImage command fills Info.Uri from
 * the image bank delegate, an online pick or a local file. Process then rebuilds product.Images
 * from the image URIs, with the new one inserted and anything past the sixth dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Commands;
using Newtonsoft.Json.Linq;
using JSON.GTA.Entity;
using System.ComponentModel;
using AliProduct = JSON.GTA.Ali.Entity.AliProduct;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 添加图片
    /// </summary>
    class AddImageProcessor : JSON.GTA.BatchEditBase.ProcessorBase<AliProduct, AddImageProcessor.Info>
    {
        private readonly Func<string> _selectOnlineImage;
        /// <summary>
        /// selectOnlineImage is required here, even though SelectImageExected also guards the call
        /// with ?..
        /// </summary>
        public AddImageProcessor(OnlineShop currentShop, Func<string> selectOnlineImage)
        {
            if (selectOnlineImage == null)
                throw new ArgumentNullException("selectOnlineImage");

            this._selectOnlineImage = selectOnlineImage;
            this.SelectImage = new RelayCommand<string>(SelectImageExected);
            CurrentShop = currentShop;
        }

        public override string Title => "添加产品图片(自动移除超过6张)";

        public override string DataTemplateKey => "AddImageProcessor";

        /// <summary>
        /// Argument bound to the editor. Uri and Postion raise change notifications only when the
        /// value actually changes.
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
            public Info()
            {
            }

            public RelayCommand<AliImage> SelectImage { get; private set; }
            public string Uri
            {
                get { return _uri; }
                set
                {
                    if (_uri != value)
                    {
                        _uri = value;
                        OnPropertyChanged("Uri");
                    }

                }
            }
            private string _uri;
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
            /// <summary>
            /// Defaults to 6, the last slot. With six existing images, the new one becomes the
            /// sixth and the old sixth is pushed out.
            /// </summary>
            private int _postion = 6;

            public string Error
            {
                get
                {
                    // Asks both columns for a message and joins only the non-blank ones with line
                    // breaks. An empty result means the argument is valid.
                    string[] errorInfo = new string[] { this["Uri"], this["Postion"] };
                    return string.Join(Environment.NewLine, errorInfo.Where(e => { return !string.IsNullOrWhiteSpace(e); }));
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
                            // The 1 to 6 range matches the six-image limit that Process keeps.
                            if (this.Postion < 1 || this.Postion > 6)
                                return "请输入1-6的数字";
                            break;
                    }
                    return string.Empty;
                }
            }

            public override string ToString()
            {
                return string.Format("位置：{0}，图片：{1}", this.Postion, this.Uri);
            }

            /// <summary>
            /// Writes only Postion and Uri, under those property names, which DeserializeObject
            /// reads back with JObject.
            /// </summary>
            public override string SerializeObject()
            {
                return base.SerializeObject(new { Postion, Uri });
            }

            public override void DeserializeObject(string Data)
            {
                var json = JObject.Parse(Data);
                this.Postion = json.Value<int>("Postion");
                this.Uri = json.Value<string>("Uri");
            }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        /// <summary>
        /// Example: images [a,b,c,d,e,f] with Postion 2 give index 1; the list becomes
        /// [a,new,b,c,d,e,f] and the trim loop removes f. Images [a,b] with Postion 6 give index 5,
        /// which is past the end, so the list becomes [a,b,new].
        /// </summary>
        protected override AliProduct Process(AliProduct product, Info argument)
        {
            var items = new List<string>();
            var images = product.Images?.Select(i => i.ImageUri)?.ToArray();
            if(images != null)
                items.AddRange(images);
            var index = argument.Postion - 1;
           
            // An index equal to Count also appends, through Insert. Only a larger index needs Add,
            // because List.Insert throws for an index beyond Count.
            if (index > items.Count)
                items.Add(argument.Uri);
            else
                items.Insert(index, argument.Uri);
          
            // Removing at index 6 repeatedly drops every item after the sixth, whether it was an
            // old image or the new one.
            while (items.Count > 6)
                items.RemoveAt(6);

            // The product's whole image list is replaced with new AliProductImage entries built
            // from the URIs.
            product.Images = AliProductImage.Create(items);
            return product;
        }

        public OnlineShop CurrentShop { get; private set; }

        public RelayCommand<string> SelectImage { get; private set; }

        /// <summary>
        /// 编辑产品图片
        /// </summary>
        private void SelectImageExected(string type)
        {
            switch (type)
            {
                // A blank or null result from the bank clears Uri, so the "choose an image"
                // validation message shows again. Online and local picks that fail clear Uri the
                // same way.
                case "OnlineBank":
                    //全球图片银行
                    var ele = _selectOnlineImage?.Invoke();
                    if (!string.IsNullOrWhiteSpace(ele))
                        Argument.Uri = ele;
                    else
                        Argument.Uri = null;
                    break;
                case "Online":
                    Uri UriOnline;
                    if (SelectImageHelper.SelectOnlineImage(out UriOnline, true))
                    {
                        Argument.Uri = UriOnline.LocalPath;
                    }
                    else
                    {
                        Argument.Uri = null;
                    }
                    break;
                default:
                    Uri UriLocal;
                    if (SelectImageHelper.SelectLocalImage(out UriLocal, true))
                    {
                        Argument.Uri = UriLocal.LocalPath;
                    }
                    else
                    {
                        Argument.Uri = null;
                    }
                    break;
            }

        }

    }
}
