/*
 * Opens modal editors for product detail sections (text with images, size image, HTML and plain
 * text), seeds them from an existing template, and turns a confirmed dialog back into a new
 * template object, returning null on cancel. Image pick requests raised by those editors come back
 * to the two viewImage_SelectImage overloads, which use local files, an online picker or the
 * online bank. ProductAttributeConvert reads the shared _viewModel and hands English attribute
 * name and value pairs to ImageUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.DetailsTemplate;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.ProductDetailsNew;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.Views;
using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl
    {
        /// <summary>
        /// 添加文字加图片详情
        /// </summary>
        public DetailsTemplate.Template AddTextImage(DetailsTemplate.Template template)
        {
            // Stays null when no template is passed, so the dialog is built without existing
            // content.
            ProductDetailNewFroTextImage viewModel = null;

            if (template != null)
            {
                // The `as` cast yields null for any other template subtype, and the initializer
                // below would then throw, so callers must pass a TemplateTextImage or null.
                var text = (template as TemplateTextImage);

                // When ImageUrls is null, the null-conditional Select leaves Images null instead
                // of an empty array.
                viewModel = new ProductDetailNewFroTextImage
                {
                    Content = text.Content,
                    ContentTitle = text.ContentTitle,
                    IsHasMargin = text.IsHasMargin,
                    Images = text.ImageUrls?.Select(i => new MobileDetailForImageItem
                    {
                        ImgUrl = i.ImgUrl,
                        Height = i.Height,
                        Width = i.Width,
                        TargetUrl = i.TargetUrl,
                        IsHasMargin = i.HasTargetUrl
                    }).ToArray(),
                };
            }

            var window = new DeatilForImage(viewModel, false);
            // Subscribed before the dialog is shown so that image picks made inside it reach this
            // control.
            window.SelectImage += viewImage_SelectImage;

            // Setting the owner ties the modal dialog to the window that contains this control.
            window.Owner = Window.GetWindow(this);

            // ShowDialog returns bool?, so only an explicit true counts as confirmation; false or
            // null falls through to the null return.
            if (window.ShowDialog() == true)
            {
                // A fresh template is built from the dialog's values; the template passed in is
                // not modified.
                return new TemplateTextImage
                {
                    Content = window.Contents,
                    ContentTitle = window.ContentTitle,
                    IsHasMargin = window.IsHasMargin,
                    ImageUrls = window.Images?.Select(i => new TemplateImageItem
                    {
                        ImgUrl = i.ImgUrl,
                        Height =i.Height,
                        Width = i.Width,
                        TargetUrl = i.TargetUrl,
                        IsHasMargin = i.HasTargetUrl
                    }).ToArray(),
                };
            }

            return null;
        }

        /// <summary>
        /// 添加图片尺寸图片
        /// </summary>
        public DetailsTemplate.Template AddSizeImage(DetailsTemplate.Template template)
        {
            // The template argument is not read here, so each call starts a new size selection.
            var selectSizeWindow = new SelectSizeTemplate(true);

            if (selectSizeWindow.ShowDialog()==true)
            {
                return new TemplateSizeImage
                {
                    ImageUrl = selectSizeWindow.ImagePath
                };
            }

            return null;
        }

        /// <summary>
        /// 选择图片
        /// </summary>
        private void viewImage_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            // Online bank requests are forwarded whole, and the early return keeps e.Images from
            // being overwritten below.
            if (e.Type == SelectImageType.OnlineBank)
            {
                HtmlEditor_SelectOnlineBankImage(this, e);
                return;
            }

            IEnumerable<Uri> images;

            if (e.Type == SelectImageType.Local)
            {
                // Cancel is the inverse of the helper's success flag, so a dismissed picker
                // cancels the request.
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images, true);
            }
            else
            {
                // The lambda defers fetching the view model's images until the picker asks for
                // them; a null Value makes it return null.
                e.Cancel = !SelectImageHelper.NewSelectOnlineImages(() => _viewModel.Value?.GetImages(), AppContext.CurrentShop, out string[] urls, true);
                // When no URLs come back, images stays null rather than empty.
                images = urls?.Select(u => new Uri(u));
            }

            e.Images = images;
        }

        /// <summary>
        /// 选择图片
        /// </summary>
        /// <remarks>旧版选择图片 [Uri] to [string]</remarks>
        private void viewImage_SelectImage(object sender, SelectImageEventArgs e)
        {
            string[] images;

            // Older event shape: online bank selection goes through ImageManage with the event's
            // own shop and hands back plain strings.
            if (e.Type == JSON.GTA.Entity.SelectImageType.OnlineBank)
            {
                e.Cancel = !ImageManage.SelectOnlineImages(e.CurrentShop, out images, false);
                e.Images = images;
                return;
            }

            IEnumerable<Uri> uris;

            if (e.Type == JSON.GTA.Entity.SelectImageType.Local)
            {
                e.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true);
            }
            else
            {
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out uris);
            }

            // Each Uri is reduced to its OriginalString, so the legacy event receives the text as
            // it was written; null input gives null Images.
            e.Images = uris?.Select(o => o.OriginalString).ToArray();
        }

        /// <summary>
        /// 添加HTML
        /// </summary>
        public DetailsTemplate.Template AddHtml(DetailsTemplate.Template template)
        {
            ProductDetailNewForHtml viewModel = null;

            if (template != null)
            {
                // Same precondition as in AddTextImage: the template must be a TemplateHtml or
                // null.
                var text = (template as TemplateHtml);

                viewModel = new ProductDetailNewForHtml
                {
                    Contents = text.Content
                };
            }

            var window = new DeatilForHtml(viewModel);
            window.Owner = Window.GetWindow(this);

            // The overload that runs is chosen by the argument type of this event's delegate.
            window.SelectOnlineBankImage += viewImage_SelectImage;

            if (window.ShowDialog() == true)
            {
                return new TemplateHtml
                {
                    Content = window.ContentText
                };
            }

            return null;
        }

        /// <summary>
        /// 添加文本
        /// </summary>
        public DetailsTemplate.Template AddText(DetailsTemplate.Template template)
        {
            ProductDetailNewForText viewModel = null;

            if (template != null)
            {
                // Must be a TemplateText or null, otherwise the initializer throws on the null
                // cast result.
                var text = (template as TemplateText);

                viewModel = new ProductDetailNewForText
                {
                    Content = text.Content,
                    ContentTitle = text.ContentTitle,
                    ContentStyle = text.ContentStyle,
                    TitleStyle = text.TitleStyle,
                };
            }

            var window = new DeatilForText(viewModel);
            window.Owner = Window.GetWindow(this);

            if (window.ShowDialog() == true)
            {
                // Values are read from the dialog's DeatilText object, not from the view model
                // passed in.
                return new TemplateText
                {
                    Content = window.DeatilText.Content,
                    ContentTitle = window.DeatilText.ContentTitle,
                    ContentStyle = window.DeatilText.ContentStyle,
                    TitleStyle = window.DeatilText.TitleStyle
                };
            }
            return null;
        }

        /// <summary>
        /// 产品自定义属性
        /// </summary>
        /// <returns></returns>
        public string ProductAttributeConvert()
        {
            // Returns null at once when PropertyList fails the IsEmptyAndGreaterThanZero check.
            if (!_viewModel.Value.PropertyList.IsEmptyAndGreaterThanZero())
                return null;

            // Keeps entries that have a picked value or a free value, grouped by AttrId so a
            // multi-valued attribute becomes one entry.
            var list = _viewModel.Value.PropertyList.Where(i => i.AttributeValue != null || i.AttrValue != null).GroupBy(i => i.AttrId);

            if (list.IsEmptyAndGreaterThanZero())
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();

                foreach (var item in list)
                {
                    // The key is the first entry's English attribute name, and Dictionary.Add
                    // throws if two groups share it. Each value joins name, free value and unit
                    // with nulls as empty, e.g. picks Red and Blue give "Red Blue", and a free
                    // value 10 with unit cm gives "10cm".
                    attributes.Add(item.FirstOrDefault().Attribute.Names.NameEn, string.Join(" ", item.Select(o => o.AttributeValue?.Names?.NameEn?.ToString() + o.AttrValue + o.AttrValueUnit)));
                }

                // The result depends on the current shop and product id from the view model.
                return ImageUtility.ProductAttributeConvert(attributes, _viewModel.CurrentShop, _viewModel.Value.ProductId);
            }

            return null;
        }
    }
}
