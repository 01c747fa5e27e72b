/*
 * Batch step whose argument is a local path chosen through the SelectImage command; applying it
 * replaces the field's value with that path.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ImportImagesProcessor : ProcessorBase<String, String>
    {
        public OnlineShop CurrentShop { get; private set; }

        public ImportImagesProcessor(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
            // The command runs SelectImageExected; the string parameter it passes is not read
            // there.
            SelectImage = new RelayCommand<string>(SelectImageExected, null);
        }

        public override string Title
        {
            get
            {
                return lang.ImportImages;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "ImportImagesProcessor";
            }
        }

        protected override string GetArgumentDefault()
        {
            return null;
        }

        protected override string VerifyArgument(string argument)
        {
            // A null, empty or whitespace path is rejected with a prompt to choose the product
            // image folder.
            if (string.IsNullOrWhiteSpace(argument))
            {
                return "请选择产品图片文件夹";
            }
            return string.Empty;
        }

        protected override string Process(string value, string argument)
        {
            // The incoming value is discarded and the chosen path is returned as is.
            return argument;
        }





        public RelayCommand<String> SelectImage { get; private set; }


        private void SelectImageExected(string type)
        {
            Uri uri;
            if (SelectImageHelper.SelectLocalFile(out uri))
            {
                // Argument changes only when the picker reports success, so cancelling keeps the
                // previous path; LocalPath turns the picked URI into a file system path.
                this.Argument = uri.LocalPath;
            }
        }
    }
}
