/*
 * Hosts a rich HTML editor for captured product details and handles its widget-insert and
 * quick-translate events. The supplied capture view model becomes the DataContext, while a
 * separate ProductViewModel supplies only the shop that translation uses. Saving just closes the
 * window.
 */
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Editor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// DetailUpdateMoudl.xaml 的交互逻辑
    /// </summary>
    public partial class DetailUpdateMoudl : BaseWindow
    {
        CaptureDataViewModels _captureDataViewModels;
        ProductViewModel _viewModel;
        public DetailUpdateMoudl(CaptureDataViewModels captureDataViewModels)
        {
            InitializeComponent();
            // Only CurrentShop of this model is read here, to build the translator.
            _viewModel = new ProductViewModel(false, AppContext.CurrentShop);
            this.DataContext = _captureDataViewModels = captureDataViewModels;
        }
        #region 编辑器监听事件

        /// <summary>
        /// 打开模块编辑框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editor_InsertWedget(object sender, InsetHtmlEventArgs e)
        {
            var insertWedget = new InsertWedget();
            insertWedget.Owner = Window.GetWindow(this);
            if (insertWedget.ShowDialog() == true)
            {
                // Selected items' HTML is joined with no separator, so two widgets are inserted
                // back to back.
                e.InsetHtml = string.Join("", insertWedget.GetSelectionItems().Select(item => { return item.ToHtml(); }));
            }
            else
            {
                // Tells the editor to insert nothing when the dialog is dismissed.
                e.IsCancel = true;
            }
            insertWedget = null;
        }

        /// <summary>
        /// 快速翻译
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editor_Translate(object sender, EventArgs e)
        {
            var fast_translate = (KindEditor)sender;
            // Stays disabled until the callback runs, which re-enables it whether translation
            // succeeded or not.
            fast_translate.IsEnabled = false;
            new TranslatorBLL(_viewModel.CurrentShop).AsyncTranslate(fast_translate.Html, true, (isSuccess, result) =>
            {
                if (isSuccess)
                {
                    fast_translate.Html = result;
                    // Pushes the translated HTML to the bound source so the view model receives
                    // it.
                    fast_translate.GetBindingExpression(KindEditor.HtmlProperty).UpdateSource();
                }
                fast_translate.IsEnabled = true;
            });
        }
        #endregion

        private void BtSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving does no work of its own; it only closes the window.
            this.Close();
        }

    }

}
