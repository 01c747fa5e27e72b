/*
 * Code-behind for a dialog that creates, updates or copies a marketing watermark template. The
 * constructor needs an example image, taken from Example.png beside the executable or picked by
 * the user, and builds the view model from it and the update or copy data. Handlers step the view
 * model through stages (SelectIndex for picking a style, LOGOIndex for a text or image logo), copy
 * text-box edits into the view model's Data and regenerate the preview image. Confirm passes Save
 * to ThreadProxy.Execute with a completion handler that reports the outcome and sets DialogResult
 * true on success.
 */
namespace JSON.GTA.ControlLibrary.Watermark
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.WatermarkTemplate;
    using System;
    using System.Windows.Input;
    using Microsoft.Win32;
    using NotifyCollectionChanged = System.Collections.Specialized.NotifyCollectionChangedEventArgs;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// 新增或修改营销水印页面
    /// </summary>
    public partial class AddMarketingWatermark : BaseWindow
    {
        private AddMarketingWatermarkViewModel viewModel;

        /// <summary>
        /// Both arguments are optional; only updateData changes the title.
        /// </summary>
        public AddMarketingWatermark(WatermarkPromotion updateData = null, WatermarkPromotion copyData = null)
        {
            InitializeComponent();
            if (updateData != null)
            {
                this.Title = "更新营销水印模板";
            }
            // A bundled example image beside the executable is used first; otherwise the user must
            // pick one.
            var imba = Path.Combine(AppUtility.ExecPath, "Example.png");
            if (!File.Exists(imba))
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = "请选择水印示例图片(建议大小600*450)";
                dialog.Filter = "图片文件|*.jpg";
                dialog.FilterIndex = 0;
                if (dialog.ShowDialog() == true)
                {
                    imba = dialog.FileName;
                }
                else
                {
                    // Cancelling closes the window and returns before viewModel and DataContext
                    // are set.
                    this.Close();
                    return;
                }
            }
            this.DataContext = this.viewModel = new AddMarketingWatermarkViewModel(imba, updateData, copyData);
        }

        #region Events
        /// <summary>
        /// 选择样式
        /// </summary>
        private void SelectStyle_Click(object sender, RoutedEventArgs e)
        {
            // Moves to the next stage; ChangeStyle_Click moves back by decrementing.
            this.viewModel.SelectIndex++;
            var point = sender as Button;
            // Each style button carries its MarketingWatermarkStyle in Tag.
            this.viewModel.SelectStyle = point.Tag as MarketingWatermarkStyle;
            // A StyleId of 0 means no style is applied yet, so the style's logo text, discount and
            // custom texts are copied in; otherwise only the id changes and the entered texts are
            // kept.
            if (viewModel.Data.StyleId == 0)
            {
                viewModel.Data.StyleId = viewModel.SelectStyle.Id;
                viewModel.Data.LogoTxt = viewModel.SelectStyle.StyleFilePath.Logo.Text;
                viewModel.Data.Discount = viewModel.SelectStyle.StyleFilePath.Discount.Text.ToInt32().GetValueOrDefault();
                // Keys are the custom items' Index; ToDictionary throws if two items share an
                // index.
                viewModel.Data.Customs = viewModel.SelectStyle.StyleFilePath.Customs.ToDictionary(x => ((Marketing_StyleCustom)x).Index, x => x.Text);
            }
            else
            {
                viewModel.Data.StyleId = viewModel.SelectStyle.Id;
            }
            // The local count rises at once; AddStyleCount is passed the style id with null
            // handlers, so its result is not used here.
            viewModel.SelectStyle.Count += 1;
            JSON.GTA.Utilities.ThreadProxy.Execute<int, bool>(viewModel.AddStyleCount, viewModel.SelectStyle.Id, null, null);
        }
        /// <summary>
        /// 应用模板
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace Error on Data means the input passed validation.
            if (string.IsNullOrWhiteSpace(this.viewModel.Data.Error))
            {
                this.viewModel.IsWaiting = true;
                this.viewModel.WaitMessage = "正在保存数据.....";
                // The handler clears the waiting state first, then shows the error or a success
                // message; setting DialogResult to true closes the dialog.
                JSON.GTA.Utilities.ThreadProxy.Execute<bool>(this.viewModel.Save, (obj) =>
                {
                    this.viewModel.IsWaiting = false;
                    this.viewModel.WaitMessage = "";
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                        return;
                    }
                    MessageBoxHelper.ShowMessage("模版保存成功");
                    this.DialogResult = true;
                }, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(this.viewModel.Data.Error);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog with a false result.
            this.DialogResult = false;
        }
        /// <summary>
        /// 更换样式
        /// </summary>
        private void ChangeStyle_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer steps back to style selection.
            if (MessageBoxHelper.ConfirmYesNo("更换样式会清空当前页面内容，确定更换？") == true)
            {
                this.viewModel.SelectIndex--;
            }
        }
        /// <summary>
        /// logo变为图片类型
        /// </summary>
        private void ImageLogo_Click(object sender, RoutedEventArgs e)
        {
            // Switching to an image logo drops the logo text.
            this.viewModel.LOGOIndex++;
            this.viewModel.Data.LogoTxt = null;
            _logo.VerticalAlignment = VerticalAlignment.Top;
        }
        /// <summary>
        /// logo变为文字类型
        /// </summary>
        private void TextLogo_Click(object sender, RoutedEventArgs e)
        {
            // Switching to a text logo drops the image and regenerates the logo.
            this.viewModel.LOGOIndex--;
            this.viewModel.Data.LogoImg = null;
            this.viewModel.LogImageCreate();
            _logo.VerticalAlignment = VerticalAlignment.Center;
        }
        /// <summary>
        /// 添加logo图片
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first chosen image URL is used; if none is returned, LogoImg becomes null.
            NewAddImages images = new NewAddImages(null, JSON.GTA.AppContext.CurrentShop, 1, Entity.SelectImageType.Local, false);
            if (images.ShowDialog() == true)
            {
                this.viewModel.Data.LogoImg = images.ImageUrls.FirstOrDefault();
                this.viewModel.LogImageCreate();
            }
        }
        /// <summary>
        /// 删除logo图片
        /// </summary>
        private void Border_MouseLeftButtonDown1(object sender, MouseButtonEventArgs e)
        {
            this.viewModel.Data.LogoImg = null;
            this.viewModel.LogImageCreate();
        }
        /// <summary>
        /// 模版自定义分类的文本框字段编辑(修改)
        /// </summary>
        private void custom1_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            var num = txt.Tag as Marketing_StyleCustom;
            // The indexer adds or overwrites the entry for that custom index, then the preview is
            // rebuilt from Data.
            viewModel.Data.Customs[num.Index] = txt.Text;
            viewModel.ImageCreate(viewModel.Data);
        }
        /// <summary>
        /// 模版折扣输入的文本框字段编辑(修改)
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            var num = 0;
            // Example: input 20 gives 100 - 20 = 80, shown as "即8折"; zero, negative or non-numeric
            // input clears the label.
            if (int.TryParse(txt.Text, out num) && num > 0)
            {
                double discount = 100 - num;
                _Discount.Text = string.Format("即{0}折", discount / 10);
            }
            else
            {
                _Discount.Text = string.Empty;
            }
        }
        /// <summary>
        /// 加载自定义分类的文本
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var txt = sender as TextBox;
            var num = txt.Tag as Marketing_StyleCustom;
            try
            {
                // Any failure here, such as an index missing from Customs, is swallowed and the
                // box keeps its text.
                if (viewModel.Data.Customs.IsEmptyAndGreaterThanZero())
                {
                    txt.Text = viewModel.Data.Customs[num.Index];
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 名称文本输入框修改
        /// </summary>
        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            // The name is copied to TempName on every change.
            viewModel.Data.TempName = txt.Text;
        }

        #endregion
    }
}
