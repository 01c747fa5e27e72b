/*
 * Lets the user pick one message template, an on/off flag and an image address, and keeps that
 * choice in a file under the Ali platform folder's MessageTemplate directory. The constructor
 * fills the template combo box, then reads the file if present and restores the flag, list
 * position and image text. The three image buttons each build a SelectImageEventArgs, pass it to
 * productImages_SelectImage to run the matching picker, and copy the first returned address into
 * the text box. Save writes the selected template with these settings as the only entry of a
 * binary-serialized dictionary, overwriting the file, and closes the window.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.Message;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JSON.GTA.Ali.Views;

using System.IO;
using SelectImageType = JSON.GTA.Entity.SelectImageType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// SettingDeliveryMessage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingDeliveryMessage : BaseWindow
    {
        public SettingDeliveryMessage()
        {
            InitializeComponent();

            // The list is filled before the saved settings are read, so the restored SelectedIndex
            // points into a populated list.
            cmb_template.ItemsSource = LoadTemplates();

            string PATH = System.IO.Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "MessageTemplate", "Template.xml");
            if (File.Exists(PATH))
            {
                // Save writes a single "Template" entry, so this loop normally runs once; if the
                // file held several entries, the last one read would win.
                // binary, as TemplateInfo is marked for it: the XML serializer takes no dictionary
                var templates = SerializeHelper.Deserialize<Dictionary<string, TemplateInfo>>(PATH, SerializeType.Binary);
                foreach (var template in templates.Values)
                {
                    open.IsChecked = template.Open;
                    // The stored index is positional, so it selects whatever template now sits at
                    // that position in LoadTemplates' list, not necessarily the template that was
                    // saved.
                    cmb_template.SelectedIndex = template.TheIndex;
                    ImageText.Text = template.ImageURL;
                }
            }
        }


        /// <summary>
        /// 进入本地图片选择里面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            // The picker may return several images, but only the first is kept; a cancel or a
            // blank result leaves the current text as it was.
            var selectimg = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Local);
            productImages_SelectImage(this, selectimg);
            var imgurl = string.Empty;
            if (!selectimg.Cancel && selectimg.Images != null)
            {
                imgurl = selectimg.Images.FirstOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(imgurl))
            {
                ImageText.Text = imgurl;
            }
        }


        /// <summary>
        /// 进入网络图片选择里面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the local button, with the online picker.
            var selectimg = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Online);
            productImages_SelectImage(this, selectimg);
            var imgurl = string.Empty;
            if (!selectimg.Cancel && selectimg.Images != null)
            {
                imgurl = selectimg.Images.FirstOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(imgurl))
            {
                ImageText.Text = imgurl;
            }
        }

        /// <summary>
        /// 进入图片银行选择界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            // Same flow, routed to the image-bank manager through the final else branch of
            // productImages_SelectImage.
            var selectimg = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.OnlineBank);
            productImages_SelectImage(this, selectimg);
            var imgurl = string.Empty;
            if (!selectimg.Cancel && selectimg.Images != null)
            {
                imgurl = selectimg.Images.FirstOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(imgurl))
            {
                ImageText.Text = imgurl;
            }
        }


        /// <summary>
        /// 获取图片地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {
            // Local and Online use SelectImageHelper, whose URIs are converted to AbsoluteUri
            // strings; any other type goes to ImageManage, which returns strings directly. Cancel
            // is the inverse of the picker's result, and Images is assigned only when the picker
            // was not cancelled.
            if (e.Type == SelectImageType.Local)
            {
                IEnumerable<Uri> images;
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images);
                if (!e.Cancel)
                {
                    // Select is deferred, so the URI conversion runs only when the caller
                    // enumerates it with FirstOrDefault.
                    e.Images = images.Select(item =>
                    {
                        return item.AbsoluteUri;
                    });
                }
            }
            else if (e.Type == SelectImageType.Online)
            {
                IEnumerable<Uri> images;
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images);
                if (!e.Cancel)
                {
                    e.Images = images.Select(item =>
                    {
                        return item.AbsoluteUri;
                    });
                }
            }
            else
            {
                string[] images;
                e.Cancel = !Views.ImageManage.SelectOnlineImages(AppContext.CurrentShop, out images);
                if (!e.Cancel)
                {
                    e.Images = images;
                }
            }
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 保存模板设置，并关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // With no template selected nothing is written, yet the window still closes below.
            if (cmb_template.SelectedValue != null)
            {
                TemplateInfo model = cmb_template.SelectedValue as TemplateInfo;
                // This mutates the TemplateInfo instance held in the combo's list, so the
                // in-memory item keeps these settings as well.
                model.TheIndex = cmb_template.SelectedIndex;
                model.ImageURL = ImageText.Text;
                // IsChecked is a nullable bool, so an indeterminate (null) state is saved as
                // false.
                if (open.IsChecked == true)
                {
                    model.Open = true;
                }
                else
                {
                    model.Open = false;
                }
                Dictionary<string, TemplateInfo> de = new Dictionary<string, TemplateInfo>();
                // The fixed key "Template" matches what the constructor reads back; it takes the
                // values and ignores the key.
                de.Add("Template", model);
                //将用户部分信息进行存储
                string pathFloder = System.IO.Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "MessageTemplate");
                if (!Directory.Exists(pathFloder))
                {
                    Directory.CreateDirectory(pathFloder);
                }
                // Despite the .xml extension, the content is written in binary format, matching
                // the Binary read in the constructor.
                string path = pathFloder + @"\Template.xml";
                
                if (System.IO.File.Exists(pathFloder))
                {
                    System.IO.File.Create(path);
                }
                SerializeHelper.Serialize(de, path, SerializeType.Binary);
            }
            this.Close();
        }

        /// <summary>
        /// Fetches the Ali message templates and keeps those whose SeqId is not a key in the
        /// default template setting. It then rewrites placeholders and appends TemplateInfo.Empty.
        /// For example, with three fetched templates of which one is a default key, the result is
        /// two custom entries followed by Empty.
        /// </summary>
        public TemplateInfo[] LoadTemplates()
        {
            var customTemplates = new MsgTemplateBLL().RefreshMesTemplateFoType(MsgTemplateType.Ali);
            var daDefault = TemplateEdit.GetTemplateSetting();
            var customTemplateList = new List<TemplateInfo>();
            if (customTemplates.Length > 0)
            {
                foreach (var item in customTemplates)
                {
                    if (!daDefault.Contains(m => m.Key == item.SeqId))
                    {
                        customTemplateList.Add(new TemplateInfo { SqlId = item.SeqId, Title = item.Title, Content = item.Content });
                    }
                }
            }
            foreach (var item in customTemplateList)
            {
                // Content can be null, so it is skipped; otherwise both order placeholders are
                // mapped to their shorter tokens.
                if (item.Content != null)
                    item.Content = item.Content.Replace("[相关订单号]", "[订单号]").Replace("[相关订单数]", "[订单数]");
            }
            // Empty is appended after the custom templates, so it is always the final item in the
            // combo box.
            customTemplateList.Add(TemplateInfo.Empty);
            return customTemplateList.ToArray();
        }

        /// <summary>
        /// 清除选择图片地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the text box; the file changes only when Save next stores whatever the
            // box then holds.
            ImageText.Text =  null;
        }


    }
}
