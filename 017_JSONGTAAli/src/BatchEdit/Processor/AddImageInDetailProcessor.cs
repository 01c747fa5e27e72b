/*
 * Sets up inserting one chosen image into product web and mobile detail content per locale, and
 * lets the user pick that image from the bank, an online address or a local file. The SelectImage
 * command runs SelectImageExected, which replaces Argument with a new ImageInDetailProcessor
 * carrying the picked path. Convert walks the locale's DeTailLocale entry the same way the link
 * processor does. It sends each selected list, together with the image path, to the virtual
 * _process; derived classes override _process to build the new list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Commands;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AddImageInDetailProcessor : DetailMultilingual<ImageInDetailProcessor>
    {
        private readonly Func<string> _selectOnlineImage;
        /// <summary>
        /// Throws ArgumentNullException when selectOnlineImage is null, because the OnlineBank
        /// choice invokes it without a null check.
        /// </summary>
        public AddImageInDetailProcessor(OnlineShop currentShop, Func<string> selectOnlineImage)
        {

            if (selectOnlineImage == null)
                throw new ArgumentNullException("selectOnlineImage");

            this._selectOnlineImage = selectOnlineImage;
            this.SelectImage = new RelayCommand<string>(SelectImageExected);
            CurrentShop = currentShop;
        }
        public OnlineShop CurrentShop { get; private set; }
        /// <summary>
        /// Web first, then mobile. When the locale had no entry, the web step appends one and the
        /// mobile step then finds and reuses it.
        /// </summary>
        public override void Convert(List<DeTailLocale> values, Locale locale, ImageInDetailProcessor argument)
        {
            if (argument.IsWebDetail)
            {
                var Web = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                    values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = Web;
                else
                    values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = Web });

            }
            if (argument.IsMobileDetail)
            {
                var Mobile = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.MobileDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                    values.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = Mobile;
                else
                    values.Add(new DeTailLocale() { LocaleType = locale, MobileDetail = Mobile });
            }

        }

        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ImageInDetailProcessor argument)
        {
            return _process(value, argument.imageUrl);
        }

        /// <summary>
        /// Override point that receives only the image path from the argument, not the web/mobile
        /// flags.
        /// </summary>
        protected virtual List<ProductDetailNew> _process(List<ProductDetailNew> value, string argument)
        {
            return null;
        }

        public override string DataTemplateKey => "AddImageInDetailProcessor";

        public RelayCommand<string> SelectImage { get; private set; }

        public override string Title
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 编辑产品图片
        /// </summary>
        private void SelectImageExected(string type)
        {
            // Each successful pick replaces Argument with a fresh ImageInDetailProcessor. That
            // resets IsMobileDetail and IsWebDetail to their default of true, so earlier checkbox
            // choices do not survive a new pick.
            switch (type)
            {
                case "OnlineBank":
                    //全球图片银行
                    var ArgsBank = new JSON.GTA.Ali.Entity.SelectImageEventArgs(CurrentShop, JSON.GTA.Entity.SelectImageType.WordBankProductImage);

                    // The bank path is used exactly as the delegate returns it, including null or
                    // blank.
                    this.Argument = new ImageInDetailProcessor() { imageUrl = this._selectOnlineImage.Invoke() };
                    break;
                case "Online":
                    Uri UriOnline;
                    // When the online or local dialog reports no selection, Argument is left as it
                    // was.
                    if (SelectImageHelper.SelectOnlineImage(out UriOnline))
                    {

                        this.Argument = new ImageInDetailProcessor() { imageUrl = UriOnline.LocalPath };
                    }
                    break;
                default:
                    Uri UriLocal;
                    if (SelectImageHelper.SelectLocalImage(out UriLocal))
                    {
                        this.Argument = new ImageInDetailProcessor() { imageUrl = UriLocal.LocalPath };
                    }
                    break;
            }
        }

        protected override ImageInDetailProcessor GetArgumentDefault()
        {
            return new ImageInDetailProcessor();
        }

        /// <summary>
        /// Delegates to the inherited Convert overload that takes the locale/value pair.
        /// </summary>
        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ImageInDetailProcessor argument)
        {
            return Convert(value, argument);
        }
    }
}
