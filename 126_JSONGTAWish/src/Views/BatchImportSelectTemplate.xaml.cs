/*
 * A two-step window that takes captured products and an online shop, has the user pick a product
 * basis template, then match SKU properties before saving them as drafts. Step one shows panel
 * _one. NextStep_Click runs the view model's SetAliProductSkuProper through ThreadProxy, and
 * setSkuAttrCallBack switches to panel _two on success, while PrviousStep_Click switches back.
 * Save_Click rejects duplicate property choices, then runs SaveAliProductDraft the same way and
 * reports counts. The handlers share currentVisibilityLayer as the current step, and template add,
 * edit and delete each reload the template list through ProductBasisDatasLoad.
 */
using GTA.Collect.Model;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using CaptureDelegate = JSON.GTA.CaptureData.CaptureDelegate;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using ComboBox = System.Windows.Controls.ComboBox;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 选择上传模版
    /// </summary>
    public partial class BatchImportSelectTemplate : BaseWindow
    {
        /// <summary>
        /// Also the DataContext, so every handler reads and writes the same state the XAML bindings
        /// show.
        /// </summary>
        private BatchImportSelectTemplateViewModel viewModel;

        /// <summary>
        /// 可视层级
        /// </summary>
        private int currentVisibilityLayer;

        /// <summary>
        /// 选择上传模版
        /// </summary>
        /// <param name="capturePro">抓取信息</param>
        /// <param name="onlineShop">上传店铺</param>
        /// <param name="detailTemplates">保存详情模版委托</param>
        public BatchImportSelectTemplate(global::GTA.Collect.Model.CollectBox.CaptureProduct[] capturePro, OnlineShop onlineShop, CaptureDelegate.CallBackDetailTemplates detailTemplates = null)
        {
            this.InitializeComponent();
            this.DataContext = this.viewModel = new BatchImportSelectTemplateViewModel(capturePro, onlineShop);
            // Step numbering starts at 1; the handlers below only ever move it between 1 and 2.
            this.currentVisibilityLayer = 1;
        }

        #region UI事件

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets no existing template here, while Editor_Click passes one. ShowDialog
            // returns bool?, and GetValueOrDefault maps null to false, so the list reloads only on
            // an explicit true.
            var result = new AddProductBasisDataInteractive(this.viewModel.OnlineShop, null).ShowDialog();
            if (result.GetValueOrDefault() == true)
            {
                this.viewModel.ProductBasisDatasLoad();
            }
        }

        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag carries the template row it sits on, and that row is handed to
            // the same dialog Add_Click opens.
            var productData = (sender as Hyperlink).Tag as ProductBasisDataInteractive;
            var result = new AddProductBasisDataInteractive(this.viewModel.OnlineShop, productData).ShowDialog();
            if (result.GetValueOrDefault() == true)
            {
                this.viewModel.ProductBasisDatasLoad();
            }
        }

        /// <summary>
        /// 返回上一步
        /// </summary>
        private void PrviousStep_Click(object sender, RoutedEventArgs e)
        {
            // Only acts from step 2; on step 1 a click changes nothing.
            if (this.currentVisibilityLayer == 2)
            {
                this.Title = "选择数据模版";
                this._one.Visibility = Visibility.Visible;
                this._two.Visibility = Visibility.Collapsed;
                this.btnSave.Visibility = Visibility.Collapsed;
                this.btnNextStep.Visibility = Visibility.Visible;
                this.btnPreviousStep.Visibility = Visibility.Collapsed;
                // Reselects the first capture data entry, mirroring setSkuAttrCallBack's choice of
                // index 1, so CaptureDatas must hold at least two entries.
                this.viewModel.CaptureDataSelect = this.viewModel.CaptureDatas[0];
                this.currentVisibilityLayer--;
            }
        }

        /// <summary>
        /// 进入下一步
        /// </summary>
        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            // Only step 1 has a case; from step 2 the click falls through with no effect.
            switch (this.currentVisibilityLayer)
            {
                case 1:
                    // A ShopId of 0 is treated as no shop chosen; customFilter_SelectionChanged is
                    // where a selected template's ShopId is copied into ProductBasisData.
                    if (this.viewModel.ProductBasisData.ShopId == 0)
                    {
                        MessageBoxHelper.ShowMessage("店铺为空");
                        return;
                    }
                    this.viewModel.IsWaiting = true;
                    this.Title = "匹配规格属性";
                    this.viewModel.WaitMessage = "正在保存数据...";
                    // SetAliProductSkuProper runs off the UI thread, and setSkuAttrCallBack
                    // receives its result, so the panels are swapped only after the work ends.
                    ThreadProxy.Execute(this.viewModel.SetAliProductSkuProper, setSkuAttrCallBack, null);
                    break;
            }
        }

        private void setSkuAttrCallBack(ThreadProxyCallbackResult result)
        {
            // The wait state is cleared before any check, so the busy indicator goes away on
            // error, on a null result and on success alike.
            this.viewModel.IsWaiting = false;
            this.viewModel.WaitMessage = string.Empty;
            // A null result leaves the window on step 1 with no message.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                this._one.Visibility = Visibility.Collapsed;
                this._two.Visibility = Visibility.Visible;
                this.btnSave.Visibility = Visibility.Visible;
                this.btnNextStep.Visibility = Visibility.Collapsed;
                this.btnPreviousStep.Visibility = Visibility.Visible;
                this.viewModel.CaptureDataSelect = this.viewModel.CaptureDatas[1];
                // The step counter rises only after a successful match, so it stays in step with
                // the visible panel.
                this.currentVisibilityLayer++;

            }
        }


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The duplicate check runs only when IsEmptyAndGreaterThanZero passes for
            // MatchPropertys.
            if (this.viewModel.MatchPropertys.IsEmptyAndGreaterThanZero())
            {
                // Groups rows by chosen property; for choices "Color", "Color", "Size" the "Color"
                // group counts 2, so a message names it and saving stops.
                var groupProperty = this.viewModel.MatchPropertys.GroupBy<SkuProperty, string>(o => o.SelectProperty);
                foreach (var property in groupProperty)
                {
                    // Null keys and the placeholder "请选择" are skipped, so rows left unselected may
                    // repeat freely.
                    if (property.Count<SkuProperty>() > 1 && property.Key != null && property.Key != "请选择")
                    {
                        MessageBoxHelper.ShowMessage(string.Format("属性:{0}重复", property.Key));
                        return;
                    }
                }
            }
            this.viewModel.IsWaiting = true;
            this.viewModel.WaitMessage = "正在保存...";
            // Saving runs in the background, and SaveCallBack reports the outcome.
            ThreadProxy.Execute(this.viewModel.SaveAliProductDraft, SaveCallBack, null);
        }

        private void SaveCallBack(ThreadProxyCallbackResult result)
        {
            // As in setSkuAttrCallBack, the wait state is cleared first so it ends on every path.
            this.viewModel.IsWaiting = false;
            this.viewModel.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }

                // The counts are read from the view model after the save finishes; setting
                // DialogResult to true then closes this dialog.
                MessageBoxHelper.ShowMessage(string.Format("导入成功,成功:{0}个，失败:{1}个", this.viewModel.successCount, this.viewModel.failureCount));
                DialogResult = true;
            }
        }

        private void customFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sender2 = sender as ComboBox;
            var baseData = sender2.SelectedItem as ProductBasisDataInteractive;
            // A null selection leaves the previously copied values in place.
            if (baseData != null)
            {
                // Five fields are copied one by one onto the existing ProductBasisData rather than
                // replacing the object, so other fields on it are kept.
                this.viewModel.ProductBasisData.LocalizedShipping = baseData.LocalizedShipping;
                this.viewModel.ProductBasisData.MaxQuantity = baseData.MaxQuantity;
                this.viewModel.ProductBasisData.ShippingMaxTime = baseData.ShippingMaxTime;
                this.viewModel.ProductBasisData.ShippingMinTime = baseData.ShippingMinTime;
                this.viewModel.ProductBasisData.ShopId = baseData.ShopId;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbx = (ComboBox)sender;
        }


        /// <summary>
        /// 删除模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            var productData = (sender as Hyperlink).Tag as ProductBasisDataInteractive;
            try
            {
                // Delete returns a bool; the list reloads and success is shown only on true, and
                // false shows nothing.
                if (ProductBasisDataInteractive.Delete(productData, this.viewModel.OnlineShop))
                {
                    this.viewModel.ProductBasisDatasLoad();
                    MessageBoxHelper.ShowMessage("删除成功");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the delete or the reload ends here with its message.
                MessageBoxHelper.ShowMessage("删除失败功", ex.Message, false);
            }
        }


        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            // The button sits inside a Popup whose PlacementTarget is the TextBox being
            // translated; the popup is closed before translating.
            Popup popup = ((Button)sender).Parent as Popup;
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            TextBox text = popup.PlacementTarget as TextBox;
            // The callback replaces the text only on success, and the TextBox is enabled again
            // whether or not the translation worked.
            new TranslatorBLL().AsyncTranslate(text.Text, false, delegate (bool isSuccess, string result)
            {
                if (isSuccess)
                {
                    text.Text = result;
                    BindingExpression bindingExpression = text.GetBindingExpression(TextBox.TextProperty);
                    // Pushes the translated text to the bound source right away instead of waiting
                    // for the binding's own update trigger.
                    bindingExpression.UpdateSource();
                }
                text.IsEnabled = true;
            }, null);
        }

        /// <summary>
        /// 选择本地图片按钮
        /// </summary>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<Uri> uris;
            // From the selected images, the first URI's AbsoluteUri becomes the image of the SKU
            // value carried in the button's Tag.
            if (SelectImageHelper.SelectLocalImages(out uris, true, true, true))
            {
                ((sender as Button).Tag as SkuPropertyValue).AttrValueImage = uris.FirstOrDefault().AbsoluteUri;
            }
        }

        /// <summary>
        /// 选择在线图片按钮
        /// </summary>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<Uri> uris;
            // Same as the local picker: only the first selected online image is used.
            if (SelectImageHelper.SelectOnlineImages(out uris, true))
            {
                ((sender as Button).Tag as SkuPropertyValue).AttrValueImage = uris.FirstOrDefault().AbsoluteUri;
            }
        }

        /// <summary>
        /// 删除图片按钮
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            ((sender as Button).Tag as SkuPropertyValue).AttrValueImage = null;
        }
        #endregion
    }
}
