/*
 * Adds one picture URL to an eBay product's picture list at a chosen zero-based index. The
 * constructor keeps the current shop and a callback that lets the user pick an online or local
 * image. The SelectImage command calls that callback and stores the returned URI in the current
 * argument. Process copies the existing pictures into a list, inserts or appends the new one, and
 * writes the array back onto the product. Info is the bound argument, with change notifications
 * and validation of Uri and Postion.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Commands;

using SelectImageType = JSON.GTA.Entity.SelectImageType;
namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class AddImageProcessor : JSON.GTA.BatchEditBase.ProcessorBase<EbayItemBusinessProduct, AddImageProcessor.Info>
    {
        Func<ONLINE_SHOP, SelectImageType, Uri> _selectImageUrl;
        public AddImageProcessor(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
        {
            // The callback is required because SelectImage calls it without a null check.
            if (selectImageUrl == null) throw new ArgumentNullException("selectImageUrl");
            this._selectImageUrl = selectImageUrl;
            SelectImage = new RelayCommand<string>(SelectImageExected, null);
            CurrentShop = currentShop;
            _model = new ProductImagesViewModel(12, MessageBoxHelper.Confirm);
        }
        /// <summary>
        /// The command parameter must be exactly "Online" or "Local". Any other string, or a null
        /// URI from the callback, leaves Argument.Uri as it was.
        /// </summary>
        void SelectImageExected(string type)
        {
            Uri uri = null;
            if (type == "Online")
            {
                uri = _selectImageUrl(CurrentShop, SelectImageType.Online);
            }
            else if (type == "Local")
            {
                uri = _selectImageUrl(CurrentShop, SelectImageType.Local);
            }
            if (uri != null)
                this.Argument.Uri = uri.AbsoluteUri;

        }

        ProductImagesViewModel _model;
        public ONLINE_SHOP CurrentShop { get; private set; }
        public RelayCommand<string> SelectImage { get; private set; }
        public override string Title
        {
            get { return Entity.lang.AddImageProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AddImageProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override EbayItemBusinessProduct Process(EbayItemBusinessProduct value, Info argument)
        {
            List<EbayPictures> ret = new List<EbayPictures>();
            // A null picture array is treated as empty; PictureDetails itself must be non-null.
            if (value.PictureDetails.Picture != null)
                ret.AddRange(value.PictureDetails.Picture);
            EbayPictures newpic = new EbayPictures();
            newpic.FullURL = argument.Uri;
            // For site ID 201 only positions below 6 add a picture. A larger position adds
            // nothing, but the array is still rebuilt and reassigned.
            if (value.SiteID == 201)
            {
                if (argument.Postion < 6)
                {
                    // An index past the last picture appends. Example: with 3 pictures, Postion 5
                    // gives 2 < 5, so the picture is appended as the fourth; Postion 1 inserts it
                    // second and shifts the rest.
                    if (ret.Count - 1 < argument.Postion)
                        ret.Add(newpic);
                    else
                        ret.Insert(argument.Postion, newpic);
                }
            }
            else
            {
                if (ret.Count - 1 < argument.Postion)
                    ret.Add(newpic);
                else
                    ret.Insert(argument.Postion, newpic);
            }
            value.PictureDetails.Picture = ret.ToArray();
            return value;
        }

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            #region INotifyPropertyChanged 成员
            [field: NonSerialized]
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
            #endregion

            private int? _selectedSite;
            public int? SelectedSite
            {
                get { return _selectedSite; }
                // Setting the site also resets the position, to 6 for site 201 and to 12
                // otherwise. It writes the field directly, so no Postion notification is raised.
                // Assigning null throws, because .Value is read unconditionally.
                set
                {
                    if (_selectedSite != value)
                        _selectedSite = value;
                    if (_selectedSite.Value == 201)
                        _postion = 6;
                    else
                        _postion = 12;
                    OnPropertyChanged("SelectedSite");
                }
            }

            private string _uri;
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
            private int _postion;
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

            #region IDataErrorInfo 成员

            public string Error
            {
                get
                {
                    var error = string.Join(Environment.NewLine,
                        new string[]{
                        this["Uri"],

                        this["Postion"]
                    }.Where(e => !string.IsNullOrWhiteSpace(e)));
                    return error;
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Uri":
                            if (string.IsNullOrWhiteSpace(Uri)) return "请选择图片";
                            break;
                        case "Postion":
                            // Postion is zero-based, so the accepted range is 0 to 11, shown to
                            // the user as 1 to 12.
                            if (Postion + 1 >= 1 && Postion + 1 <= 12) break;
                            return "请输入1-12的数字";
                    }
                    return string.Empty;
                }
            }
            #endregion

            /// <summary>
            /// ToString shows the raw zero-based Postion next to the URI.
            /// </summary>
            public override string ToString()
            {
                return string.Format("位置：{0}，图片：{1}", Postion, Uri);
            }

        }
    }
}
