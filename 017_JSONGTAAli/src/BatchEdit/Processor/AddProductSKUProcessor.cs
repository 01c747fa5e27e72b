/*
 * Holds the settings for a batch edit that adds a SKU to AliProduct items and runs the image
 * picking for them. The settings live in an Info object exposed as Argument: a category, attribute
 * name and attribute value (all required), plus an optional custom name and image. The constructor
 * stores the shop and the image-bank delegate, then builds the SelectImage and RemoveImage
 * commands. SelectImage chooses a picker by its string parameter and writes the chosen address
 * into Argument.CustomImage, and RemoveImage clears it. Info reports changes through
 * INotifyPropertyChanged and field errors through IDataErrorInfo, and VerifyArgument passes those
 * errors on.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    internal class AddProductSKUProcessor : ProcessorBase<AliProduct, AddProductSKUProcessor.Info>
    {
        /// <summary>
        /// Called when the image-bank option is chosen; whatever string it returns is stored as
        /// CustomImage unchanged, including null.
        /// </summary>
        private readonly Func<string> _selectImageBank;

        public AddProductSKUProcessor(OnlineShop currentShop, Func<string> selectImageBank)
        {
            // The delegate is checked here because SelectImageExected calls it without any null
            // check.
            if (selectImageBank == null)
            {
                throw new ArgumentNullException("selectImageBank");
            }
            _selectImageBank = selectImageBank;
            CurrentShop = currentShop;
            // The commands are created last, after the shop and delegate are set; their
            // can-execute checks read Argument lazily rather than at construction.
            InitCommands();
        }

        public override string Title
        {
            get
            {
                return lang.AddProductSKUProcessor;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "AddProductSKUProcessor";
            }
        }

        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        protected override AddProductSKUProcessor.Info GetArgumentDefault()
        {
            return new AddProductSKUProcessor.Info();
        }

        protected override AliProduct Process(AliProduct value, AddProductSKUProcessor.Info argument)
        {
            return value;
        }

        /// <summary>
        /// Expects AttributeName and AttributeValue to be set, since it reads .Id on both and a
        /// null one throws; these are the same fields Info.Error requires. Only the ids of the
        /// chosen name and value enter the property, along with the custom name and image.
        /// </summary>
        private static AliProductSkuProperty CreateSkuProperty(AliProduct value, Info info)
        {
            var sku = new AliProductSkuProperty(info.AttributeName.Id, info.AttributeValue.Id)
            {
                CustomAttrValue = info.CustomName,
                CustomImage = AliProductImage.Create(info.CustomImage)
            };
            return sku;
        }

        protected override string VerifyArgument(Info argument)
        {
            // A set Argument yields its Error text, which is empty when all three required fields
            // are filled; a null Argument yields the generic invalid-value message instead.
            return argument?.Error ?? lang.InvalidValueMessage;
        }   

        public RelayCommand<string> SelectImage
        {
            get;
            private set;
        }

        public RelayCommandNoParameter RemoveImage
        {
            get;
            private set;
        }

        private void InitCommands()
        {
            SelectImage = new RelayCommand<string>(SelectImageExected, SelectImageCanExecte);
            RemoveImage = new RelayCommandNoParameter(RemoveImageExected, RemoveImageCanExecte);
        }

        /// <summary>
        /// "OnlineBank" uses the injected delegate, "Online" the online picker, and any other
        /// string, null included, the local picker. If a picker returns false, CustomImage keeps
        /// its previous value.
        /// </summary>
        private void SelectImageExected(string type)
        {
            var info = Argument;
            if (type == "OnlineBank")
            {
                info.CustomImage = _selectImageBank();
            }
            else
            {
                bool flag;
                Uri uri;
                if (type == "Online")
                {
                    flag = SelectImageHelper.SelectOnlineImage(out uri);
                }
                else
                {
                    flag = SelectImageHelper.SelectLocalImage(out uri);
                }
                if (flag)
                {
                    info.CustomImage = uri.AbsoluteUri;
                }
            }
        }

        /// <summary>
        /// The type parameter is not consulted: every picker is enabled as soon as an argument
        /// exists.
        /// </summary>
        private bool SelectImageCanExecte(string type)
        {
            return Argument != null;
        }

        private void RemoveImageExected()
        {
            Argument.CustomImage = null;
        }

        private bool RemoveImageCanExecte()
        {
            // Enabled only when there is an image to clear; the null-conditional also keeps it
            // disabled while there is no argument.
            return (Argument?.CustomImage != null);
        }

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private AliProductCategory _productCategory;

            private AliProductAttribute2 _attributeName;

            private AliProductAttributeValue2 _attributeValue;

            private string _customName;

            private string _customImage;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// PropertyChanged is copied by the null-conditional, so a handler removed mid-call
            /// does not cause a null invocation.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public string Error
            {
                get
                {
                    // Gathers the per-field messages for the three required fields, drops the
                    // empty ones and joins the rest with CRLF. For example, with category and
                    // value missing the result is the empty-value message twice, separated by
                    // "\r\n"; with all three set it is "". CustomName and CustomImage never
                    // contribute.
                    List<string> errors = new List<string>()
                    {
                        this["ProductCategory"],
                        this["AttributeName"],
                        this["AttributeValue"],
                    };
                    errors.RemoveAll(item => item == string.Empty);
                    return string.Join("\r\n", errors);
                }
            }

            /// <summary>
            /// Only the three required fields can fail, and only when null; any other column name,
            /// including CustomName and CustomImage, returns an empty string meaning valid.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "ProductCategory":
                            if (ProductCategory == null)
                            {
                                return lang.EmptyValueMessage;
                            }
                            break;
                        case "AttributeName":
                            if (AttributeName == null)
                            {
                                return lang.EmptyValueMessage;
                            }
                            break;
                        case "AttributeValue":
                            if (AttributeValue == null)
                            {
                                return lang.EmptyValueMessage;
                            }
                            break;
                    }
                    return string.Empty;
                }
            }

            public AliProductCategory ProductCategory
            {
                get
                {
                    return _productCategory;
                }
                set
                {
                    // The event is raised only when the value actually changes, so assigning the
                    // same value again notifies no binding.
                    if (_productCategory != value)
                    {
                        _productCategory = value;
                        OnPropertyChanged(nameof(ProductCategory));
                    }
                }
            }

            public AliProductAttribute2 AttributeName
            {
                get
                {
                    return _attributeName;
                }
                set
                {
                    if (_attributeName != value)
                    {
                        _attributeName = value;
                        OnPropertyChanged(nameof(AttributeName));
                    }
                }
            }

            public AliProductAttributeValue2 AttributeValue
            {
                get
                {
                    return _attributeValue;
                }
                set
                {
                    if (_attributeValue != value)
                    {
                        _attributeValue = value;
                        OnPropertyChanged(nameof(AttributeValue));
                    }
                }
            }

            public string CustomName
            {
                get
                {
                    return _customName;
                }
                set
                {
                    // String != compares contents, so assigning an equal string with a different
                    // reference raises nothing.
                    if (_customName != value)
                    {
                        _customName = value;
                        OnPropertyChanged(nameof(CustomName));
                    }
                }
            }

            public string CustomImage
            {
                get
                {
                    return _customImage;
                }
                set
                {
                    if (_customImage != value)
                    {
                        _customImage = value;
                        OnPropertyChanged(nameof(CustomImage));
                    }
                }
            }


        }
    }
}
