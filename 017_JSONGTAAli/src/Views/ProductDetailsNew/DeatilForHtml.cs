/*
 * Hosts an HTML editor in a dialog window whose text lives in a DeatilForHtmlViewModels instance
 * set as DataContext, and ContentText hands the edited HTML back once the dialog closes. Each
 * editor event either opens a child dialog or calls a BLL service, then returns HTML through
 * InsetHtmlEventArgs. It sets IsCancel when the child dialog is not confirmed. Online image
 * selection is forwarded to SelectOnlineBankImage subscribers, and the images they supply are
 * turned into absolute URIs for the editor. Image translation is handed to ThreadProxy, with
 * CallbackMethod reporting any error, and OK and Cancel end the dialog through DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Logistics;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.ViewModels;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    public partial class DeatilForHtml : BaseWindow
    {
        public DeatilForHtmlViewModels _viewModels;
        public DeatilForHtml(Entity.ProductDetailNew detail = null)
        {
            // The view model is made the DataContext before InitializeComponent, so XAML bindings
            // find it as they are created; the initial content is set afterwards and reaches the
            // editor through the Content change notification.
            DataContext =  _viewModels = new DeatilForHtmlViewModels();
            InitializeComponent();
            if (detail != null)
            {
                // The passed detail is treated as a ProductDetailNewForHtml, and its Contents
                // become the starting HTML of the editor.
                _viewModels.Content = (detail as Entity.ProductDetailNewForHtml).Contents;
            }
        }

        /// <summary>
        /// 获取数据。
        /// </summary>
        public string ContentText
        {
            get
            {
                // Returns whatever the binding last pushed into the view model, including
                // translated text written back by editor_Translate.
                return _viewModels.Content;
            }
        }

        #region 初始化方法及扩展
        /// <summary>
        /// 选择在线图片
        /// </summary>
        public event EventHandler<Entity.SelectImageEventArgs> SelectOnlineBankImage;

        /// <summary>
        /// 编辑器选择在线图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HtmlEditor_SelectOnlineBankImage(object sender, JSON.GTA.ControlLibrary.SelectImageUriEventArgs e)
        {
            // Converts the control library's arguments into the application's own
            // SelectImageEventArgs, casting the image type enum by its numeric value.
            var args = new Entity.SelectImageEventArgs(e.CurrentShop, (JSON.GTA.Entity.SelectImageType)e.Type);
            OnSelectOnlineBankImage(args);
            // Cancel is copied back so the editor knows whether the subscriber refused; the image
            // list is only replaced when it did not.
            e.Cancel = args.Cancel;
            if (!args.Cancel)
            {
                List<Uri> uris = new List<Uri>();
                Uri uri;
                foreach (var item in args.Images)
                {
                    // Each image's CompletionUri result must parse as an absolute URI or it is
                    // dropped silently, so three images with one relative path yield two URIs.
                    if (Uri.TryCreate(item.CompletionUri(), UriKind.Absolute, out uri))
                    {
                        uris.Add(uri);
                    }
                }
                e.Images = uris;
            }
        }

        private void OnSelectOnlineBankImage(Entity.SelectImageEventArgs e)
        {
            if (SelectOnlineBankImage != null)
            {
                SelectOnlineBankImage(this, e);
            }
        }

        //插入商品
        private void editor_InsertLocalProduct(object sender, InsetHtmlEventArgs e)
        {
            // The same value 5 given to the product picker is passed to CreateProductHtml below.
            RelatedProduct products = new RelatedProduct(5, (MarketingProductNew[])null);
            if (products.ShowDialog() == true)
            {
                var bll = BLL.MarketingModuleBLL.CreateInstances(AppContext.CurrentShop);
                // If the picker is confirmed but Products is null, neither InsetHtml nor IsCancel
                // is set.
                if (products.Products != null)
                {
                    var convertProducts = bll.ConvterToMarketingProduct(products.Products);
                    // The trailing clear:both div makes content inserted after the products start
                    // below any floated product blocks.
                    e.InsetHtml = bll.CreateProductHtml(convertProducts, 5) + "<div style='clear: both;'></div>";
                }
            }
            else
            {
                e.IsCancel = true;
            }
            products = null;

        }
        //翻译
        private void editor_Translate(object sender, EventArgs e)
        {
            var editor = (KindEditor)sender;
            // The editor stays disabled while the asynchronous translation runs and is re-enabled
            // in the callback whether or not it succeeded, so the user cannot edit text that is
            // about to be replaced.
            editor.IsEnabled = false;
            new JSON.GTA.BLL.TranslatorBLL(AppContext.CurrentShop).AsyncTranslate(editor.Html, true, (isSuccess, result) =>
            {
                if (isSuccess)
                {
                    editor.Html = result;
                    // Pushes the translated Html to its binding source at once, so ContentText
                    // returns the translation.
                    editor.GetBindingExpression(KindEditor.HtmlProperty).UpdateSource();
                }
                editor.IsEnabled = true;
            });
        }
        /// <summary>
        /// 保存信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true; the caller
            // then reads ContentText.
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 插入商品模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editor_InsertWedget(object sender, InsetHtmlEventArgs e)
        {
            //创建新模块
            InsertWedget insert = new InsertWedget();
            insert.Owner = Window.GetWindow(this);
            var dialogResult = insert.ShowDialog();
            if (dialogResult == true)
            {
                // Concatenates the HTML of every selected item in selection order with no
                // separator.
                e.InsetHtml = string.Join("", insert.GetSelectionItems().Select(item => item.ToHtml()));
            }
            else
            {
                e.IsCancel = true;
            }
            insert = null;

        }

        void editor_InsertLocalWedget(object sender, InsetHtmlEventArgs e)
        {
            // For an unauthorized shop, only a message is shown and the method returns without
            // setting InsetHtml or IsCancel.
            if (!AppContext.CurrentShop.Authrized)
            {
                MessageBoxHelper.ShowMessage("您未授权使用当前店铺，请授权之后再操作！");
                return;
            }
            MarketingModule insert = new MarketingModule(false);
            insert.Owner = Window.GetWindow(this);
            if (insert.ShowDialog().Value)
            {
                e.InsetHtml = insert.ResultHtml;
            }
            else
            {
                e.IsCancel = true;
            }
            insert = null;
        }

        /// <summary>
        /// 翻译所有图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _editor_TranslateImages(object sender, EventArgs e)
        {
            // Passes the view model to ThreadProxy together with AlitranslateImages, and
            // CallbackMethod receives the outcome.
            ThreadProxy.Execute<DeatilForHtmlViewModels>(AlitranslateImages, _viewModels, CallbackMethod);
        }
        /// <summary>
        /// 结束回调
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Only failures are reported; a successful run shows nothing.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }
        /// <summary>
        /// 翻译所有图片
        /// </summary>
        /// <param name="deatilForHtmlViewModels"></param>
        public void AlitranslateImages(DeatilForHtmlViewModels deatilForHtmlViewModels)
        {
            
        }

        /// <summary>
        /// 手动翻译图片
        /// </summary>
        /// <param name="e"></param>
        /// <param name="deatilForHtmlViewModels"></param>
        public void AlitranslateImage(ImageUriEventArgs e, DeatilForHtmlViewModels deatilForHtmlViewModels)
        {
            
        }

        /// <summary>
        /// 手动翻译图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _editor_TranslateImage(object sender, ImageUriEventArgs e)
        {
            // Same ThreadProxy pattern as _editor_TranslateImages, but it also passes the clicked
            // image's arguments.
            ThreadProxy.Execute<ImageUriEventArgs, DeatilForHtmlViewModels>(AlitranslateImage, e, _viewModels, CallbackMethod);
        }

       
        /// <summary>
        /// 插入模块(新)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editor_InsertLocalWedgetNew(object sender, InsetHtmlEventArgs e)
        {
            if (!AppContext.CurrentShop.Authrized)
            {
                MessageBoxHelper.ShowMessage("您未授权使用当前店铺，请授权之后再操作！");
                return;
            }
            // The new-style module dialog is built by a ProductsManageViewModel helper from the
            // current shop and its module BLL, and the true flag is passed through unchanged.
            ControlLibrary.MarketingModuleNew.MarketingModuleNew insert = ProductsManageViewModel.MarketingModuleNewShowDialog(AppContext.CurrentShop,BLL.MarketingModuleBLL.CreateInstances(AppContext.CurrentShop), true);
            insert.Owner = Window.GetWindow(this);
            if (insert.ShowDialog().Value)
            {
                e.InsetHtml =insert.ResultHtml;
            }
            else
            {
                e.IsCancel = true;
            }
            insert = null;
        }
        #endregion
    }
}
