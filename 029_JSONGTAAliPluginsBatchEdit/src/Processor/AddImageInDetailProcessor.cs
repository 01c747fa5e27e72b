/*
 * Base for batch-edit steps that put an image into a product's detail text. Subclasses supply the
 * actual text change through _process. Process first turns the argument, an image address, into an
 * HTML image tag before passing it on. The SelectImage command fills that argument from an
 * image-bank callback, from an online picker or from a local file picker.
 */
namespace JSON.GTA.Ali.Plugins.BatchEdit.Processor
{
    using System;
    using JSON.GTA.Commands;
    using JSON.GTA.Plugins.BatchEditBase;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;

    abstract class AddImageInDetailProcessor : TextProcessorByString
    {
        readonly Func<string> _selectOnlineImage;

        public override abstract string Title { get; }

        protected abstract string _process(string value, string argument);

        public AddImageInDetailProcessor(ONLINE_SHOP currentShop, Func<string> selectOnlineImage)
            : base(true)
        {
            // The image-bank callback is required because SelectImage calls it with no null check.
            if (selectOnlineImage == null)
            {
                throw new ArgumentNullException("selectOnlineImage");
            }

            this._selectOnlineImage = selectOnlineImage;

            this.SelectImage = new RelayCommand<string>(this.SelectImageExected);

            this.CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        protected override string Process(string value, string argument)
        {
            // Example: the argument a.jpg becomes <Img src="a.jpg" /> before it reaches _process.
            return this._process(value, string.Format(@"<Img src=""{0}"" />", argument));
        }

        public override string DataTemplateKey
        {
            get { return "AddImageInDetailProcessor"; }
        }

        #region SelectImage

        public RelayCommand<string> SelectImage { get; private set; }

        /// <summary>
        /// "OnlineBank" takes the callback's result as is, "Online" opens the online picker, and
        /// any other value, null included, opens the local picker. A file URI is stored as a local
        /// path and any other URI as absolute text. A cancelled pick clears Argument to null.
        /// </summary>
        private void SelectImageExected(string type)
        {
            if (type == "OnlineBank")
            {
                var send = new SelectImageEventArgs(CurrentShop, SelectImageType.OnlineBank);
                Argument = this._selectOnlineImage();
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

            if (result == true)
            {
                Argument = uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
            }
            else
            {
                Argument = null;
            }
        }

        #endregion
    }
}
