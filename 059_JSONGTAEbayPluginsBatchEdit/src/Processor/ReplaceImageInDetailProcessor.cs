/*
 * Replaces one image source inside a multiline detail text. The argument holds the image to find
 * and the replacement value. The SelectImage command, bound with a type string, lets the user pick
 * an online or local image and writes the chosen path into the argument.
 */
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.BatchEditBase;
using System;
using System.Text.RegularExpressions;

using SelectImageType = JSON.GTA.Entity.SelectImageType;
namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class ReplaceImageInDetailProcessor : TextProcessorBase<ReplaceImageInDetail>
    {
        private readonly Func<ONLINE_SHOP, SelectImageType, Uri> _selectImageUrl;

        public ReplaceImageInDetailProcessor(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
            : base(true)
        {
            if (selectImageUrl == null)
                throw new ArgumentNullException("selectImageUrl");
            _selectImageUrl = selectImageUrl;
            SelectImage = new RelayCommand<string>(this.SelectImageExected);
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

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
            // The found Src is escaped, so it matches literally and case-insensitively, and every
            // occurrence in the text is replaced.
            return Regex.Replace(value, Regex.Escape(argument.FindValue.Src), argument.ReplaceValue, RegexOptions.IgnoreCase);
        }

        public RelayCommand<string> SelectImage { get; private set; }

        private void SelectImageExected(string type)
        {
            Uri selectUri;
            bool isSelected;
            // Only the exact string "Online" opens the online picker, and any other value,
            // including null, opens the local one.
            if (type == "Online")
            {
                isSelected = SelectImageHelper.SelectOnlineImage(out selectUri);
            }
            else
            {
                isSelected = SelectImageHelper.SelectLocalImage(out selectUri);
            }
            if (isSelected)
            {
                // A successful pick stores the Uri's LocalPath, while a cancelled pick clears
                // ReplaceValue instead of keeping the earlier choice.
                Argument.ReplaceValue = selectUri.LocalPath;
            }
            else
            {
                Argument.ReplaceValue = null;
            }
        }
    }
}
