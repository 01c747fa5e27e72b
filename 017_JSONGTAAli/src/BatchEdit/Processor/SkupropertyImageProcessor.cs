/*
 * Batch-edit step that sets a custom image on SKU properties, using the same category, attribute
 * and value match as the custom-name step. It also exposes SelectImage, a command that fills the
 * argument's SkuImageVal from one of three pickers chosen by the command parameter. Process then
 * turns that value into each matching property's image.
 */
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class SkupropertyImageProcessor : ProcessorBase<SkuPropertyInfo, ProductSkuPropertyImageAttributeArgument>
    {
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;
        private readonly Func<string> _selectOnlineImage;
        public SkupropertyImageProcessor(JSON.GTA.Entity.OnlineShop currentShop, Func<string> selectOnlineImage)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            if (selectOnlineImage == null)
            {
                throw new ArgumentNullException("selectOnlineImage");
            }
            this._currentShop = currentShop;
            this._selectOnlineImage = selectOnlineImage;
            // The command parameter names the image source; see SelectImageExected.
            this.SelectImage = new RelayCommand<string>(SelectImageExected);
        }

        public override string DataTemplateKey
        {
            get { return "SkupropertyImageProcessor"; }
        }

        public override string Title
        {
            get { return "修改属性图片"; }
        }
        protected override ProductSkuPropertyImageAttributeArgument GetArgumentDefault()
        {
            return new ProductSkuPropertyImageAttributeArgument(_currentShop);
        }
        public RelayCommand<string> SelectImage { get; private set; }
        private void SelectImageExected(string type)
        {
            // "OnlineBank" uses the callback given to the constructor; a blank result clears the
            // value.
            if (type == "OnlineBank")
            {
                string res = _selectOnlineImage.Invoke();
                if (!string.IsNullOrWhiteSpace(res))
                {
                    Argument.SkuImageVal = res;
                }
                else
                {
                    Argument.SkuImageVal = null;
                }
                return;
            }
            Uri imageUri;
            bool isok;
            // "Online" opens the online picker; any other parameter opens the local file picker.
            if (type == "Online")
            {
                isok =SelectImageHelper.SelectOnlineImage(out imageUri, true);                
            }
            else
            {
                isok=SelectImageHelper.SelectLocalImage(out imageUri, true);
            }
            if (isok)
            {
                // The chosen URI is stored as its LocalPath.
                this.Argument.SkuImageVal = imageUri.LocalPath;
            }
            else
            {
                // A cancelled or failed pick clears the value rather than keeping the previous
                // one.
                this.Argument.SkuImageVal = null;
            }
        }

        protected override SkuPropertyInfo Process(SkuPropertyInfo value, ProductSkuPropertyImageAttributeArgument argument)
        {
            var arg = argument;
            if (arg != null && value.SkuPropertyList != null)
            {
                if (value.CategoryId == arg.SelectedCategoryId)
                {
                    foreach (var p in value.SkuPropertyList)
                    {
                        if (p.AttrId == arg.SelectedAttribute.Id && p.AttrValueId == arg.SelectedSkuAttribute.Id)
                        {
                            // Every matching property gets an image created from the same
                            // SkuImageVal.
                            p.CustomImage = AliProductImage.Create(arg.SkuImageVal);
                        }
                    }
                }
            }
            return value;
        }
    }
}
