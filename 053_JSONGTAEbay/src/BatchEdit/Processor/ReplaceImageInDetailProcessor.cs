/*
 * Replaces an image source inside description HTML. Process treats the found image's Src as
 * literal text through Regex.Escape and replaces every occurrence, ignoring case, with
 * ReplaceValue. The SelectImage command lets the user pick a replacement from an online or a local
 * source and writes its path into the current Argument.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Entity;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    internal class ReplaceImageInDetailProcessor : JSON.GTA.BatchEditBase.TextProcessorBase<ReplaceImageInDetail>
    {
        private readonly Func<OnlineShop, SelectImageType, Uri> _selectImageUrl;
        public ReplaceImageInDetailProcessor(OnlineShop currentShop, Func<OnlineShop, SelectImageType, Uri> selectImageUrl)
            : base(true)
        {
            // The picker is required, so a null picker fails at construction rather than later.
            if (selectImageUrl == null)
                throw new ArgumentNullException("selectImageUrl");
            this._selectImageUrl = selectImageUrl;
            this.SelectImage = new RelayCommand<string>(this.SelectImageExected, null);
            this.CurrentShop = currentShop;
        }
        public OnlineShop CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.ReplaceImageInDetailProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "ReplaceImageInDetailProcessor"; }
        }

        protected override ReplaceImageInDetail GetArgumentDefault()
        {
            return new ReplaceImageInDetail();
        }

        protected override string Process(string value, ReplaceImageInDetail argument)
        {
            // ReplaceValue acts as a regex replacement pattern, so a $ in it is read as a
            // substitution; for example, $0 inserts the matched text.
            return Regex.Replace(value, Regex.Escape(argument.FindValue.Src), argument.ReplaceValue, RegexOptions.IgnoreCase);
        }

        public RelayCommand<string> SelectImage { get; private set; }

        private void SelectImageExected(string type)
        {
            Uri dest;
            bool result = false;
            // Any type string other than "Online" picks a local image.
            if (type == "Online")
            {
                result = SelectImageHelper.SelectOnlineImage(out dest, false);
            }
            else
            {
                result = SelectImageHelper.SelectLocalImage(out dest, false);
            }
            if (result)
            {
                // The Uri's LocalPath is stored, and a cancelled or failed pick sets ReplaceValue
                // to null.
                Argument.ReplaceValue = dest.LocalPath;
            }
            else
            {
                Argument.ReplaceValue = null;
            }
        }
    }
}
