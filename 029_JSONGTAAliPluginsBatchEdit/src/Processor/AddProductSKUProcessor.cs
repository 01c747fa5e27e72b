/*
 * Batch-edit step for adding a SKU property to an Ali product. It is configured by an Info
 * argument holding a category, an attribute name and an attribute value, all required, plus an
 * optional custom name and image. Info reports missing required fields through IDataErrorInfo, and
 * VerifyArgument passes that text on: an empty string means the argument is usable. Two commands
 * edit Info.CustomImage. SelectImage fills it from an image-bank callback, an online picker or a
 * local picker, and RemoveImage clears it. Both commands are disabled while Argument is null.
 */
namespace JSON.GTA.Ali.Plugins.BatchEdit.Processor
{
    using System;
    using JSON.GTA.Commands;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Entity;
    using JSON.GTA.Plugins.BatchEditBase;
    using System.ComponentModel;
    using System.Collections.Generic;

    public class AddProductSKUProcessor : ProcessorBase<AliProduct, AddProductSKUProcessor.Info>
    {
        readonly Func<string> _selectImageBank;

        public AddProductSKUProcessor(ONLINE_SHOP currentShop, Func<string> selectImageBank)
        {
            // The image-bank callback is required because SelectImageExected calls it without
            // checking.
            if (selectImageBank == null)
            {
                throw new ArgumentNullException("selectImageBank");
            }

            this._selectImageBank = selectImageBank;

            this.CurrentShop = currentShop;

            // The commands are created here, so they exist before any view binds to SelectImage or
            // RemoveImage.
            this.InitCommands();
        }

        public override string Title
        {
            get { return lang.AddProductSKUProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AddProductSKUProcessor"; }
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override AliProduct Process(AliProduct value, Info argument)
        {
            return value;
        }

        /// <summary>
        /// Builds the SKU property from the Ids of AttributeName and AttributeValue, so both must
        /// be non-null. Those are the same fields that Info.Error requires. The optional custom
        /// image text is passed through AliProductImage.Create.
        /// </summary>
        static AliProductSkuProperty CreateSkuProperty(AliProduct value, Info info)
        {
            var r = new AliProductSkuProperty(info.AttributeName.Id, info.AttributeValue.Id)
            {
                CustomAttrValue = info.CustomName,
                CustomImage = AliProductImage.Create(info.CustomImage),
            };

            return r;
        }

        /// <summary>
        /// A null argument yields InvalidValueMessage. Otherwise the result is Info.Error, which is
        /// empty once category, attribute name and attribute value are all set.
        /// </summary>
        protected override string VerifyArgument(Info argument)
        {
            var a = argument;

            if (a != null)
            {
                return a.Error;
            }

            return lang.InvalidValueMessage;
        }

        #region Info

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #region IDataErrorInfo Members

            /// <summary>
            /// When all three required fields are set, RemoveAll leaves an empty list and
            /// string.Join returns an empty string. That is why no separate empty-case branch is
            /// needed here.
            /// </summary>
            public string Error
            {
                get
                {
                    var errors = new List<string>();
                    errors.Add(this["ProductCategory"]);
                    errors.Add(this["AttributeName"]);
                    errors.Add(this["AttributeValue"]);

                    errors.RemoveAll(item => item == string.Empty);

                    return string.Join("\r\n", errors);
                }
            }

            /// <summary>
            /// Only null checks are made here. CustomName and CustomImage are optional and never
            /// validated, and any other column name yields an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "ProductCategory")
                    {
                        if (ProductCategory == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    else if (columnName == "AttributeName")
                    {
                        if (AttributeName == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    else if (columnName == "AttributeValue")
                    {
                        if (AttributeValue == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                    }

                    return string.Empty;
                }
            }

            #region Properties

            /// <summary>
            /// Each property setter below raises PropertyChanged only when the stored value
            /// actually changes.
            /// </summary>
            AliProductCategory _productCategory;

            public AliProductCategory ProductCategory
            {
                get { return _productCategory; }
                set
                {
                    if (_productCategory != value)
                    {
                        _productCategory = value;
                        OnPropertyChanged("ProductCategory");
                    }
                }
            }

            AliProductAttribute2 _attributeName;

            public AliProductAttribute2 AttributeName
            {
                get { return _attributeName; }
                set
                {
                    if (_attributeName != value)
                    {
                        _attributeName = value;
                        OnPropertyChanged("AttributeName");
                    }
                }
            }

            AliProductAttributeValue2 _attributeValue;

            public AliProductAttributeValue2 AttributeValue
            {
                get { return _attributeValue; }
                set
                {
                    if (_attributeValue != value)
                    {
                        _attributeValue = value;
                        OnPropertyChanged("AttributeValue");
                    }
                }
            }

            string _customName;

            public string CustomName
            {
                get { return _customName; }
                set
                {
                    if (_customName != value)
                    {
                        _customName = value;
                        OnPropertyChanged("CustomName");
                    }
                }
            }

            string _customImage;

            public string CustomImage
            {
                get { return _customImage; }
                set
                {
                    if (_customImage != value)
                    {
                        _customImage = value;
                        OnPropertyChanged("CustomImage");
                    }
                }
            }

            #endregion

            #endregion
        }

        #endregion

        #region SelectImage

        public RelayCommand<string> SelectImage { get; private set; }

        public RelayCommandNoParameter RemoveImage { get; private set; }

        private void InitCommands()
        {
            this.SelectImage = new RelayCommand<string>(this.SelectImageExected, this.SelectImageCanExecte);

            this.RemoveImage = new RelayCommandNoParameter(this.RemoveImageExected, this.RemoveImageCanExecte);
        }

        /// <summary>
        /// SelectImageCanExecte keeps this from running while Argument is null. The bank result is
        /// stored as returned. Online and local picks are stored as AbsoluteUri, so a local file
        /// becomes a file URI rather than a plain path. A cancelled pick leaves any existing
        /// CustomImage in place.
        /// </summary>
        private void SelectImageExected(string type)
        {
            var info = this.Argument;

            if (type == "OnlineBank")
            {
                info.CustomImage = this._selectImageBank();
                return;
            }

            bool result;
            Uri uri;
            if (type == "Online")
            {
                result = SelectImageHelper.SelectOnlineImage(out uri);
            }
            else
            {
                result = SelectImageHelper.SelectLocalImage(out uri);
            }

            if (result)
            {
                info.CustomImage = uri.AbsoluteUri;
            }
        }

        /// <summary>
        /// The type parameter is ignored; only the presence of an argument matters.
        /// </summary>
        private bool SelectImageCanExecte(string type)
        {
            return this.Argument != null;
        }

        private void RemoveImageExected()
        {
            var info = this.Argument;
            info.CustomImage = null;
        }

        /// <summary>
        /// Enabled only when there is an image to clear, which also keeps RemoveImageExected from
        /// dereferencing a null Argument.
        /// </summary>
        private bool RemoveImageCanExecte()
        {
            var info = this.Argument;
            return info != null && info.CustomImage != null;
        }

        #endregion
    }
}
