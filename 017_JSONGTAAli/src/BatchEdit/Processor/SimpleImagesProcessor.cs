/*
 * Edits a product's image list according to the ProductImageBatchEdit chosen at construction. The
 * list can be cut to its first N images, have one 1-based position removed, or have one local
 * image watermarked. Process flattens the images to URI strings, edits that array, and rebuilds
 * product.Images from it. For watermarking, SaveImage writes a new file with the shop's watermark
 * next to the source and returns its path. VerifyArgument limits the integer argument per edit
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class SimpleImagesProcessor : ProcessorBase<AliProduct, int>
    {
        /// <summary>
        /// Decides the operation Process runs, the Title, and the data template.
        /// </summary>
        readonly ProductImageBatchEdit _editType;
        private readonly OnlineShop _currentShop;

        public SimpleImagesProcessor(OnlineShop currentShop, ProductImageBatchEdit editType)
        {
            _editType = editType;
            _currentShop = currentShop;
        }
        public override string Title
        {
            get { return _editType.GetDisplayName(); }
        }

        public override string DataTemplateKey
        {
            get
            {
                if (_editType == ProductImageBatchEdit.RemoveImages)
                    return "RemoveImagesProcessor";
                if (_editType == ProductImageBatchEdit.RemoveAppointImages)
                    return "RemoveAppointImagesProcessor";

                if (this._editType == ProductImageBatchEdit.Watermarking)
                    return "WatermarkingImagesProcessor";

                // Edit types other than the three listed get an empty template key.
                return "";
            }
        }

        protected override int GetArgumentDefault()
        {
            return 1;
        }

        protected override AliProduct Process(AliProduct product, int argument)
        {
            var images = product.Images != null ? product.Images.Select(i => i.ImageUri).ToArray() : null;

            if (_editType == ProductImageBatchEdit.RemoveImages)
            {
                // Keeps the first N images; for example, 6 images with argument 3 leaves 3. An
                // argument of 0, or a list no longer than N, changes nothing.
                if (argument > 0 && images.Length > argument)
                    images = images.Take(argument).ToArray();
            }
            else if (_editType == ProductImageBatchEdit.RemoveAppointImages)
            {
                var tempList = images.ToList();
                // The argument is a 1-based position, so 2 removes images[1]. List.Remove drops
                // the first string equal to that URL.
                if (argument > 0 && images.Length >= argument)
                    tempList.Remove(images[argument - 1]);
                images = tempList.ToArray();
            }
            if (_editType == ProductImageBatchEdit.Watermarking)
            {
                // Only a file URI is watermarked. The new file goes in the source's own directory
                // with prefix PImg{argument}_ and takes over that slot in the array.
                if (argument > 0 && argument <= images.Length)
                {
                    var sourceUrl = images[argument - 1];
                    var uri = new Uri(sourceUrl);
                    if (uri.IsFile)
                    {
                        var watermark = ImageWaterMark.EnsureInstance(_currentShop);
                        var path = System.IO.Path.GetDirectoryName(sourceUrl);
                        images[argument - 1] = SaveImage(sourceUrl, true, watermark, path,
                            string.Format("PImg{0}_", argument), false, product.GetMinPrice());
                    }
                }

            }
            
            product.Images = AliProductImage.Create(images);
            return product;
        }

        /// <summary>
        /// Returns the path of a newly written file, or sourceImageUri when nothing is written. A
        /// local file is watermarked into a new file, or copied if watermarking is off. A remote
        /// image is downloaded only when isDownloadImage is set. Process calls this with imagePath
        /// set to the file's own directory, so the local branch that checks whether the file sits
        /// under imagePath is taken.
        /// </summary>
        private string SaveImage(string sourceImageUri, bool isWatermark, ImageWaterMark watermark, string imagePath, string prefixName, bool isDownloadImage, double minPrice)
        {
            Uri imageUri;
            if (Uri.TryCreate(sourceImageUri.CompletionUri(), UriKind.Absolute, out imageUri))
            {
                if (imageUri.IsFile || isDownloadImage)
                {
                    if (!Directory.Exists(imagePath))
                    {
                        Directory.CreateDirectory(imagePath);
                    }
                }
                if (imageUri.IsFile)
                {
                    if (File.Exists(imageUri.LocalPath))
                    {
                        var newFileName = GetNewFileName(imagePath, prefixName, Path.GetExtension(imageUri.LocalPath));
                        // IndexOf returning 0 means LocalPath starts with imagePath, compared
                        // case-insensitively.
                        if (imageUri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            if (watermark.Setting != null && isWatermark)
                            {
                                // The watermark is drawn into newFileName, so the source file is
                                // left as it is.
                                using (Watermarker watermarker = new Watermarker(imageUri.LocalPath,watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                {
                                    watermarker.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newFileName, minPrice);
                                }
                                return newFileName;
                            }//isWatermark=true 图片打水印
                            else
                            {
                                // A file whose name already starts with the prefix is not copied
                                // again, and the method falls through to return the source path.
                                if (!string.IsNullOrWhiteSpace(prefixName) && Path.GetFileName(imageUri.LocalPath).IndexOf(prefixName, StringComparison.CurrentCultureIgnoreCase) != 0)
                                {                                  
                                    File.Copy(imageUri.LocalPath, newFileName);
                                    return newFileName;
                                }
                            }
                        }
                        else
                        {
                            if (watermark.Setting != null && isWatermark)
                            {
                                using (Watermarker watermarker = new Watermarker(imageUri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                {
                                    watermarker.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newFileName, minPrice);

                                }

                            }              
                            else
                            {
                                File.Copy(imageUri.LocalPath, newFileName);
                            }
                            return newFileName;
                        }
                    }
                }
                else
                {
                    if (isDownloadImage)
                    {
                        try
                        {

                            var newFileName = GetNewFileName(imagePath, prefixName, ".jpg");
                            // The download is converted to JPG bytes to match the .jpg extension
                            // chosen above.
                            File.WriteAllBytes(newFileName, ImageUtility.DownloadImage(imageUri.OriginalString).ConvertToJPG());
                            if (watermark.Setting != null && isWatermark)
                            {
                                // If watermarking fails, the unwatermarked download is kept and
                                // its path is still returned.
                                try
                                {
                                    using (Watermarker watermarker = new Watermarker(newFileName, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                    {
                                        watermarker.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newFileName, minPrice);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            return newFileName;
                        }
                        catch
                        {

                        }
                    }
                }
            }
            return sourceImageUri;
        }

        private static string GetNewFileName(string imagePath, string prefixName, string extensionName)
        {
            string newFileName;
            // Keeps drawing new names built from StringUtility.BuildRandomString(8) until one does
            // not exist, for example imagePath\PImg2_ plus the random part plus .jpg.
            do
            {
                newFileName = Path.Combine(imagePath, prefixName + StringUtility.BuildRandomString(8) + extensionName);
            }
            while (File.Exists(newFileName));
            return newFileName;
        }

        /// <summary>
        /// Returns an empty string when the argument is accepted. RemoveImages accepts 0 to 5,
        /// while the other types accept 0 to 6. A value of 0 passes here but makes Process change
        /// nothing.
        /// </summary>
        protected override string VerifyArgument(int argument)
        {
            if (_editType == ProductImageBatchEdit.RemoveImages)
            {
                if (argument >= 0 && argument < 6)
                    return string.Empty;
            }
            else
            {
                if (argument >= 0 && argument <= 6 /* So far the max size of aliexpress's image is 6 */)
                    return string.Empty;
            }
            return lang.InvalidValueMessage;
        }
    }
}
