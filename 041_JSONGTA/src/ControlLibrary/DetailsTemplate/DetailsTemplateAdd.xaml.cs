/*
 * Lets the user build a product-details template as an ordered list of Template modules and save
 * it as a GtaTemplateInfo for a shop. A nested ViewModel owns three things: the Templates
 * collection, the palette of Module entries with per-group counts and limits, and the Data record
 * being edited. The window's handlers change Templates directly and then call
 * OnPropertyChangedTemplates. Modules are added by dragging from the palette, and can be
 * reordered, copied, deleted or edited; editing goes through a replaceable GetTemplate delegate
 * and falls back to built-in dialogs. A stored template can be loaded or previewed as HTML, and
 * saving runs ViewModel.Save or Update through ThreadProxy to upload images, serialize the
 * modules, render and upload a snapshot, and store the record.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary.Editor.View;
using JSON.GTA.DetailsTemplate;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    using TemplateType = JSON.GTA.DetailsTemplate.TemplateType;

    public partial class DetailsTemplateAdd : BaseWindow
    {
        /// <summary>
        /// 数据视图
        /// </summary>
        ViewModel viewModel;

        /// <summary>
        /// 获取模块接口
        /// </summary>
        public Func<TemplateType, Template, Template> GetTemplate;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="shop"></param>
        public DetailsTemplateAdd(OnlineShop shop,GtaTemplateInfo batchEditTemplateInfo=null)
        {
            InitializeComponent();
            // The view model is kept in a field as well as in DataContext because the handlers
            // below edit its collections directly. With no batchEditTemplateInfo a new
            // GtaTemplateInfo is created; save_click calls Save only while Data.Id is 0, and
            // Update otherwise.
            DataContext = this.viewModel = new ViewModel(shop,batchEditTemplateInfo);
        }

        #region Drag&Drop
        /// <summary>
        /// 按下鼠标左键
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件参数</param>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IsDragMove is cleared while this handler runs and set back to true when it ends,
            // whether or not a drag took place.
            IsDragMove = false;
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed && sender is Grid)
            {
                Grid grid = sender as Grid;
                #region 拖动时自动滚动滚动条
                // The flag is raised before the scroll loop starts. The loop checks it every 100
                // ms and ends once it is cleared after DoDragDrop returns.
                viewModel.IsDoDragDrop = true;
                ThreadProxy.Execute(() =>
                {
                    while (viewModel.IsDoDragDrop)
                    {
                        System.Threading.Thread.Sleep(100);
                        // Geometry and scrolling must run on the UI thread, so each tick marshals
                        // onto the dispatcher; the background thread only sleeps and checks the
                        // flag.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Point point = new Point(0, 0);
                            point = this.PointToScreen(point);
                            int nMouseScreenY = System.Windows.Forms.Control.MousePosition.Y;
                            //获取窗体Windows
                            Window win = Window.GetWindow(_ScrollViewer);
                            //计算按钮相对窗体的位置为Point
                            Point relativePoint = _ScrollViewer.TransformToAncestor(win).Transform(new Point(0, 0));
                            //折算成Windows坐标           
                            double ratio = relativePoint.Y + point.Y;
                            // ratio and ratio2 are the scroll viewer's top and bottom edges on
                            // screen. The top is the window's screen origin plus the viewer's
                            // offset inside the window, and the bottom adds the viewer's height.
                            // Example: window at y 100, viewer 50 below that and 400 high gives
                            // 150 and 550.
                            double ratio2 = relativePoint.Y + point.Y + _ScrollViewer.ActualHeight;
                            // System.Windows.Forms.Control.MousePosition获取鼠标对于整个屏幕相对位置
                            int offsetY = 0;
                            // Above the top edge the viewer scrolls up 20 per tick, below the
                            // bottom edge down 20, and inside it not at all. At 100 ms per tick
                            // that is about 200 units a second while the pointer stays outside.
                            // Example: mouse at y 120 with a top of 150 gives offsetY -20.
                            if (nMouseScreenY < ratio)
                            {
                                offsetY = -20;
                            }
                            else if (nMouseScreenY > ratio2)
                            {
                                offsetY = 20;
                            }
                            //滚动条
                            _ScrollViewer.ScrollToVerticalOffset(_ScrollViewer.ContentVerticalOffset + offsetY);

                        }));
                    }
                }, null);
                #endregion
                // DoDragDrop blocks until the drag ends, so the flag is reset only after any drop
                // handler has run. The grid's Tag is the drag payload, and Border_Drop reads it
                // back as a Module.
                DragDrop.DoDragDrop(grid, grid.Tag, DragDropEffects.Move);
                viewModel.IsDoDragDrop = false;
            }
            IsDragMove = true;
        }
        /// <summary>
        /// 放下
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件参数</param>
        private void Border_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // The drop target's Tag is either null or a Template that is already in the list.
            Border border = sender as Border;
            #region 按照类型创建对应模块
            var module = e.Data.GetData(typeof(Module)) as Module;
            Template tepmplate = null;
            // Each palette type gets a fresh, empty Template of the matching class. A type not
            // listed here leaves tepmplate null, and the drop changes nothing.
            switch (module.TemplateType)
            {
                case TemplateType.ProductAttribute:
                    tepmplate = new TemplateProductAttribute();
                    break;
                case TemplateType.MarketingCampaign:
                    tepmplate = new TemplateMarketingCampaign();
                    break;
                case TemplateType.SizeImage:
                    tepmplate = new TemplateSizeImage();
                    break;
                case TemplateType.Html:
                    tepmplate = new TemplateHtml();
                    break;
                case TemplateType.Text:
                    tepmplate = new TemplateText();
                    break;
                case TemplateType.Image:
                    tepmplate = new TemplateImage();
                    break;
                case TemplateType.TextImage:
                    tepmplate = new TemplateTextImage();
                    break;
                case TemplateType.MasterImage:
                    tepmplate = new TemplateMasterImage() ;
                    break;
                case TemplateType.SpecificationsFigure:
                    tepmplate = new TemplateSpecificationsFigure();
                    break;
            }
            #endregion
            if (tepmplate != null)
            {
                #region 如果原模块为空则添加新模块
                // A null Tag appends at the end. Otherwise the new module is inserted at the index
                // of the template on the border: dropping on B in [A, B, C] passes index 1, which
                // is B's position.
                if (border.Tag == null)
                {
                    viewModel.Templates.Add(tepmplate);
                }
                else
                {
                    #region 如果原模块非空则插入新模块
                    viewModel.Templates.InsertForThread(viewModel.Templates.IndexOf(border.Tag as Template), tepmplate);
                    #endregion
                }
                #endregion
                // Add fires CollectionChanged, which recounts Module.Count. This extra
                // notification makes bindings on the Templates property itself read the collection
                // again.
                viewModel.OnPropertyChangedTemplates();
            }
        }
        #endregion

        #region 修改,删除
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void r2_Click(object sender, RoutedEventArgs e)
        {
            // Editing works on the existing template. A non-null result is handed to
            // tempData.Clone(result), so the same instance stays at its place in Templates. A null
            // result, which the built-in dialogs return on cancel, leaves the item unchanged.
            var tempData = (sender as Button).Tag as Template;
            var result=OnGetTemplate(tempData.Type,tempData);
            if (result != null)
            {
                tempData.Clone(result);
            }
        }
        /// <summary>
        /// 向上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xiangshang_click(object sender, RoutedEventArgs e)
        {
            // The move works by position only: the target index is the item's current index minus
            // one, so an item at index 3 is passed 2. The property notification then refreshes the
            // view.
            var tempData = (sender as ImageButton).Tag as Template;
            viewModel.Templates.InsertForThread(viewModel.Templates.IndexOf(tempData) - 1, tempData);
            viewModel.OnPropertyChangedTemplates();
        }
        /// <summary>
        /// 向下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xiangxia_click(object sender, RoutedEventArgs e)
        {
            // The target index is the current index plus one, so an item at index 3 is passed 4.
            var tempData = (sender as ImageButton).Tag as Template;
            viewModel.Templates.InsertForThread(viewModel.Templates.IndexOf(tempData) + 1, tempData);
            viewModel.OnPropertyChangedTemplates();
        }
        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tianjia_click(object sender, RoutedEventArgs e)
        {
            var tianjia = sender as ImageButton;
            var tempData = tianjia.Tag as Template;
            // The limit is checked against the group module, not the item's own type.
            // TemplateTypeMatching folds MarketingCampaign into Html, and ProductAttribute,
            // SizeImage, MasterImage and SpecificationsFigure into Image. So copying a size table
            // counts against Image's limit of 30.
            var current = viewModel.Modules.FirstOrDefault(i => i.TemplateType == viewModel.TemplateTypeMatching(tempData.Type));
            #region 判断模块数量
            // Count is the live number of templates in the group, kept up to date by
            // ViewModel.CollectionChanged. Example: with 15 Html-group items and a TotalCount of
            // 15, the test 15 < 15 fails and the message names the type and its limit. Below the
            // limit, the copy made by tempData.Clone() is placed right after the original.
            if (current.Count < current.TotalCount)
            {
                viewModel.Templates.InsertForThread(viewModel.Templates.IndexOf(tempData) + 1, tempData.Clone());
                viewModel.OnPropertyChangedTemplates();
            }
            else
            {
                MessageBoxHelper.ShowMessage("添加失败", string.Format("{0}模块:不能超过{1}", DisplayHelper.GetDisplayName(current.TemplateType), current.TotalCount));
            }
            #endregion
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shanchu_click(object sender, RoutedEventArgs e)
        {
            var shanchu = sender as ImageButton;
            Template tempData = shanchu.Tag as Template;
            // Remove fires CollectionChanged, so the group's Count drops and copying into that
            // group may be allowed again.
            viewModel.Templates.Remove(tempData);
            viewModel.OnPropertyChangedTemplates();
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bianji_click(object sender, RoutedEventArgs e)
        {
            // This takes the same path as r2_Click, reached from the image button on a module
            // instead of a plain Button.
            var tempData = (sender as ImageButton).Tag as Template;
            var result=OnGetTemplate(tempData.Type,tempData);
            if (result != null)
            {
                tempData.Clone(result);
            }
        }

        /// <summary>
        /// 获取自定义模块
        /// </summary>
        /// <param name="templateType"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public Template OnGetTemplate(TemplateType templateType, Template template)
        {
            try
            {
                // A GetTemplate delegate, when set, is used first. With none, the
                // NotImplementedException thrown here is caught below and the built-in dialogs are
                // used instead. A delegate that itself throws NotImplementedException also falls
                // back to those dialogs.
                if (GetTemplate != null)
                {
                    return GetTemplate(templateType, template);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            catch (NotImplementedException) { return DefaultGetTemplate(templateType, template); }
            catch (Exception)
            {
                // Any other exception from the delegate is replaced by a plain Exception without
                // its message or inner exception. Exceptions from DefaultGetTemplate are raised
                // inside the catch block, so they pass out unwrapped.
                throw new Exception();
            }
        }
        /// <summary>
        /// 获取默认模块
        /// </summary>
        /// <param name="templateType"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public Template DefaultGetTemplate(TemplateType templateType, Template template)
        {
            // Each case opens a modal dialog and, when ShowDialog returns true, returns a Template
            // built from its values; on cancel it returns null. Every dialog except the size-table
            // one is seeded with the current template. Types with no case here, such as
            // ProductAttribute, MarketingCampaign, MasterImage and SpecificationsFigure, reach the
            // default case and throw with the type's display name.
            switch (templateType)
            {
                case TemplateType.SizeImage:
                    var szview = new SelectSizeTemplate(true);
                    if (szview.ShowDialog() == true)
                        return new TemplateSizeImage() { ImageUrl = szview.ImagePath };
                    else
                        return null;
                case TemplateType.Html:
                    var view = new DetailTemplateDefultHtml(template as TemplateHtml);
                    if (view.ShowDialog() == true)
                        return new TemplateHtml() { Content = view.ContentText };
                    else
                        return null;
                case TemplateType.Text:
                    var viewText = new DetailTemplateDefultText(template as TemplateText);
                    viewText.Owner = Window.GetWindow(this);
                    // The Text dialog's DeatilText is returned as it is, not copied into a new
                    // TemplateText built here.
                    if (viewText.ShowDialog() == true)
                        return viewText.DeatilText;
                    else
                        return null;
                case TemplateType.Image:
                    var viewimage = new DetailTemplateDefultTextImage(template, false);
                    viewimage.Owner = Window.GetWindow(this);
                    // Each image from the dialog is mapped to a TemplateImageItem. A null Images
                    // list gives null ImageUrls because of the ?. operator.
                    if (viewimage.ShowDialog() == true)
                        return new TemplateImage() { IsHasMargin = viewimage.IsHasMargin, ImageUrls = viewimage.Images?.Select(i => new TemplateImageItem() { ImgUrl = i.ImgUrl, Height = i.Height, Width = i.Width, TargetUrl = i.TargetUrl, IsHasMargin = i.HasTargetUrl }).ToArray() };
                    else
                        return null;
                case TemplateType.TextImage:
                    // The same dialog class opened with true adds text fields, and their Contents
                    // and ContentTitle go into the TemplateTextImage.
                    var viewtextimage = new DetailTemplateDefultTextImage(template, true);
                    viewtextimage.Owner = Window.GetWindow(this);
                    if (viewtextimage.ShowDialog() == true)
                        return new TemplateTextImage() { Content = viewtextimage.Contents, ContentTitle = viewtextimage.ContentTitle, IsHasMargin = viewtextimage.IsHasMargin, ImageUrls = viewtextimage.Images?.Select(i => new TemplateImageItem() { ImgUrl = i.ImgUrl, Height = i.Height, Width = i.Width, TargetUrl = i.TargetUrl, IsHasMargin = i.HasTargetUrl }).ToArray() };
                    else
                        return null;
                default:
                    throw new Exception(DisplayHelper.GetDisplayName(templateType) + "未实现");
            }
        }

        #region 模板选择
        /// <summary>
        /// 使用模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void select_click(object sender, RoutedEventArgs e)
        {
            // The confirmation is skipped when the page is empty; declining it leaves everything
            // as it was. Loading replaces the whole list, and Clear fires CollectionChanged so the
            // module counts are rebuilt.
            if (viewModel.Templates.Count == 0 || MessageBoxHelper.ConfirmYesNo("引用模板将会清空原有页面内容，确定引用吗?"))
            {
                var TemplateData = (sender as Button).Tag as GtaTemplateInfo;
                // TemContext holds the serialized module list, the same form Save writes with
                // Templates.ToJsonData. Template.ToJsonData turns it back into Template objects.
                var data = JSON.GTA.DetailsTemplate.Template.ToJsonData(TemplateData.TemContext);
                viewModel.Templates.Clear();
                viewModel.Templates.AddRangeForThread(data);
                // After loading, the view switches to the fitment category with the InUse filter.
                viewModel.SelectCategory = Category.fitment;
                viewModel.SelectTemplate = template.InUse;
                viewModel.OnPropertyChangedTemplates();
            }
        }


        #endregion
        #region 预览
        private void preview_click(object sender, RoutedEventArgs e)
        {
            // This previews a stored record taken from the button's Tag, not the page being
            // edited.
            var TemplateData = (sender as Button).Tag as GtaTemplateInfo;
            var data = JSON.GTA.DetailsTemplate.Template.ToJsonData(TemplateData.TemContext);
            StringBuilder htmlBulid = new StringBuilder();
            htmlBulid.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            htmlBulid.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            htmlBulid.AppendLine("<head>");
            // The stylesheet path under the executable folder is turned into a file URI, so the
            // page uses the editor's content styles.
            htmlBulid.AppendLine(string.Format("<link rel='stylesheet' type='text/css' href='{0}' />", new Uri(Path.Combine(AppUtility.ExecPath, @"kindeditor\themes\default\content.css")).AbsoluteUri));
            htmlBulid.AppendLine("</head>");
            htmlBulid.AppendLine("<body>");
            foreach (var item in data)
            {
                htmlBulid.AppendLine(item.ConvertHtml());
            }
            htmlBulid.AppendLine("</body>");
            htmlBulid.AppendLine("</html>");
            //修改视频
            System.Text.RegularExpressions.Regex rege = new System.Text.RegularExpressions.Regex(@"<div([^>]*)class=""detailmodule_media""[\s\S]+?</div></div></div>");
            string result = htmlBulid.ToString();
            if (rege.IsMatch(result))
            {
                string oldContent = rege.Match(result).Groups[0].Value;
                string imageName = "icon.png";
                string previewurl = string.Empty;
                string id = string.Empty;
                // id and data-previewurl are read from that block. A missing attribute leaves an
                // empty string in the placeholder.
                if (System.Text.RegularExpressions.Regex.IsMatch(oldContent, @"id=""([^""]+)"))
                {
                    id = System.Text.RegularExpressions.Regex.Match(oldContent, @"id=""([^""]+)").Groups[1].Value;
                }
                if (System.Text.RegularExpressions.Regex.IsMatch(oldContent, @"data-previewurl=""([^""]+)"))
                {
                    previewurl = System.Text.RegularExpressions.Regex.Match(oldContent, @"data-previewurl=""([^""]+)").Groups[1].Value;
                }
                // The placeholder shows the preview image at 560×315 under a grey overlay that
                // carries a 50×50 icon. The icon is centred because margin-left -280 is half of
                // 560 and margin-top 132.5 is (315 − 50) / 2.
                string mageHtml = "<img src=\"" + previewurl + "\" width=\"560\" height=\"315\" />";
                string liu = "<div class=\"detail-video\" id=\"" + id + "\" data-previewurl=\"" + previewurl + "\" style=\"position:relative;text-align:center;\">" + mageHtml + "<div style=\"width:560px;height:315px;position: absolute;top:0px;left:50%;margin-left:-280px;background:#7f7f7f;filter:alpha(opacity=70);\"><img src=\"" + AppUtility.ExecPath + "/kindeditor/themes/common/" + imageName + "\" style=\"cursor:pointer;margin:132.5px 0px 0px 0px;\" width=\"50\" height=\"50\"></div></div>";
                // Replace swaps every occurrence of the matched text, so identical copies of that
                // block are rewritten too.
                result = result.Replace(oldContent, liu);
            }
            // The finished HTML is shown in a modal Preveiw window owned by this one.
            new Preveiw(result) { Owner = Window.GetWindow(this) }.ShowDialog();
        }
        #endregion

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a caller using ShowDialog gets false.
            this.Close();
        }
        #region 保存
        private void save_click(object sender, RoutedEventArgs e)
        {
            #region 验证模板数据
            // Error() is checked on every template, and those returning non-blank text are passed
            // to the extension check. When that check succeeds, their messages are shown one per
            // line and nothing is saved.
            if (viewModel.Templates.Where(i => !string.IsNullOrWhiteSpace(i.Error())).IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage(string.Join("\r\n", viewModel.Templates.Where(i => !string.IsNullOrWhiteSpace(i.Error())).Select(i => i.Error())));
                return;
            }
            #endregion
            // An Id of 0 marks a record that has never been stored, so it goes to Save; any other
            // Id goes to Update.
            if (viewModel.Data.Id == 0)
            {
                // IsWaiting and WaitMessage drive the busy display while ThreadProxy runs Save
                // with Data. The callback clears both before looking at the outcome.
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在保存模板....";
                ThreadProxy.Execute(viewModel.Save, viewModel.Data, (obj) =>
                 {
                     viewModel.IsWaiting = false;
                     viewModel.WaitMessage = string.Empty;
                     // obj.HasError and obj.Error report how Save went. Errors such as the
                     // empty-name or empty-module checks are shown and the window stays open; on
                     // success, setting DialogResult to true closes it.
                     if (obj.HasError)
                     {
                         MessageBoxHelper.ShowMessage(obj.Error.Message);
                         return;
                     }
                     else
                     {
                         MessageBoxHelper.ShowMessage("保存成功");
                         this.DialogResult = true;
                     }
                 }, null
                );
            }
            else
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在更新模板....";
                // Same flow as the branch above, for an existing record, using Update and its own
                // messages.
                ThreadProxy.Execute(viewModel.Update, viewModel.Data, (obj) =>
                 {
                     viewModel.IsWaiting = false;
                     viewModel.WaitMessage = string.Empty;
                     if (obj.HasError)
                     {
                         MessageBoxHelper.ShowMessage(obj.Error.Message);
                         return;
                     }
                     else
                     {
                         MessageBoxHelper.ShowMessage("更新成功");
                         this.DialogResult = true;
                     }
                 }, null
                );
            }
        }
        #endregion

        /// <summary>
        /// 选中模块时滚动到对应位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LbxColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox.SelectedItem != null)
            {
                var selected = listBox.SelectedItem as Template;
                double verticalOffset = _ScrollViewer.VerticalOffset;
                Point offsetPoint = new Point(0, verticalOffset);
                // The point (0, current offset) is transformed from the module's element into
                // viewer coordinates. The result is the element's top in the viewport plus the
                // offset, which is its position in the scrolled content. Example: an offset of 300
                // with the element 120 below the viewport top gives 420. The element comes from
                // _grid_SizeChanged.
                Point target = ((FrameworkElement)selected.Element).TransformToVisual(_ScrollViewer).Transform(offsetPoint);
                _ScrollViewer.ScrollToVerticalOffset(target.Y);
            }
        }
        /// <summary>
        /// 记录模块对应的界面元素
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The grid is stored on its template so LbxColumns_SelectionChanged can find it.
            // SizeChanged fires when the grid is first laid out, so the link exists once the
            // module has been shown.
            var grid = sender as Grid;
            (grid.Tag as Template).Element = grid;
        }
        #endregion

        #region EditorModular
        /// <summary>
        /// 模块枚举类别
        /// </summary>
        private enum Category : byte
        {
            /// <summary>
            /// select_click switches to fitment after loading a stored template.
            /// </summary>
            [Display(Name = "装修")]
            fitment,
            [Display(Name = "模版")]
            template
        }
        /// <summary>
        /// 模块枚举常用
        /// </summary>
        private enum template : byte
        {
            /// <summary>
            /// select_click selects InUse after loading a stored template.
            /// </summary>
            [Display(Name = "所有模块")]
            All,
            [Display(Name = "使用中模块")]
            InUse
        }
        /// <summary>
        /// One palette entry per TemplateType. It holds the display name, icon key and tooltip for
        /// the drag source, plus Count and TotalCount. Count is the number of templates in its
        /// group, recomputed by the view model; TotalCount is the cap checked when copying.
        /// </summary>
        public class Module : INotifyPropertyChanged
        {
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// The event is backed by a field so OnPropertyChanged can invoke it. With no
            /// subscribers the null check makes raising it do nothing.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// 显示名称
            /// </summary>
            string _displayName;
            /// <summary>
            /// 显示名称
            /// </summary>
            public string DisplayName
            {
                get
                {
                    return _displayName;
                }
                set
                {
                    // Every setter in this class raises PropertyChanged only when the value
                    // actually differs, so assigning the same value is silent.
                    if (_displayName != value)
                    {
                        _displayName = value;
                        OnPropertyChanged(nameof(DisplayName));
                    }
                }
            }
            /// <summary>
            /// 模块可追加数量
            /// </summary>
            int _totalCount;
            /// <summary>
            ///模块可追加数量
            /// </summary>
            public int TotalCount
            {
                get
                {
                    return _totalCount;
                }
                set
                {
                    if (_totalCount != value)
                    {
                        _totalCount = value;
                        // Only the Html (15), Text, Image and TextImage (30 each) modules are
                        // given a limit; the others keep 0. Copying is judged against the group
                        // module's value.
                        OnPropertyChanged(nameof(TotalCount));
                    }
                }
            }
            /// <summary>
            /// 模块数量
            /// </summary>
            int _count;
            /// <summary>
            /// 模块数量
            /// </summary>
            public int Count
            {
                get
                {
                    return _count;
                }
                set
                {
                    if (_count != value)
                    {
                        // ViewModel.CollectionChanged zeroes this and counts again on every
                        // collection change, so any value written elsewhere is overwritten at the
                        // next change.
                        _count = value;
                        OnPropertyChanged(nameof(Count));
                    }
                }
            }
            /// <summary>
            /// 图片名称
            /// </summary>
            string _source;
            /// <summary>
            /// 图片名称
            /// </summary>
            public string Source
            {
                get
                {
                    return _source;
                }
                set
                {
                    if (_source != value)
                    {
                        // Holds a key string such as DetailsTemplate_Html, set per type in the
                        // view model.
                        _source = value;
                        OnPropertyChanged(nameof(Source));
                    }
                }
            }
            string _toolTip;
            public string ToolTip
            {
                get
                {
                    return _toolTip;
                }
                set
                {
                    if (_toolTip != value)
                    {
                        _toolTip = value;
                        OnPropertyChanged(nameof(ToolTip));
                    }
                }
            }
            /// <summary>
            /// 模块类型
            /// </summary>
            public TemplateType TemplateType { get; set; }
            /// <summary>
            /// 方法
            /// </summary>
            /// <param name="templateType"></param>
            public Module(TemplateType templateType)
            {
                // Only the type is fixed at construction; the view model fills in the display
                // fields afterwards.
                this.TemplateType = templateType;
            }
        }
        #endregion

        #region 显示数据视图
        /// <summary>
        /// DataContext of the window. It holds the edited record and the module list, and it does
        /// the persistence work that save_click starts.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public OnlineServerDatas onlineServerDatas { get; set; }
            /// <summary>
            /// 店铺
            /// </summary>
            public OnlineShop Shop;
            /// <summary>
            /// 模块
            /// </summary>
            ObservableCollection<Template> _template = new ObservableCollection<Template>();
            /// <summary>
            /// 构造方法
            /// </summary>
            /// <param name="shop"></param>
            public ViewModel(OnlineShop shop,GtaTemplateInfo batchEditTemplateInfo)
            {

                this.Shop = shop;
                // EnsureInstance supplies the server-data object for this shop, which Save and
                // Update use for uploading images and storing the record.
                this.onlineServerDatas = JSON.GTA.BLL.OnlineServerDatas.EnsureInstance(this.Shop);
                var modules = new List<Module>();
                // One Module is built for each value DisplayHelper.GetValues returns. The switch
                // fills in the texts and icon key, and a limit for the four group types.
                foreach (var item in DisplayHelper.GetValues(TemplateType.ProductAttribute))
                {
                    var module = new Module(item);
                    switch (item)
                    {
                        case TemplateType.ProductAttribute:
                            module.DisplayName = "产品属性";
                            module.ToolTip = "由产品属性生成";
                            module.Source = "DetailsTemplate_ProductAttribute";
                            break;
                        case TemplateType.MarketingCampaign:
                            // The chained assignment gives the tooltip the same text as the
                            // display name.
                            module.ToolTip = module.DisplayName = "营销活动";
                            module.Source = "DetailsTemplate_MarketingCampaign";
                            break;
                        case TemplateType.SizeImage:
                            module.ToolTip = module.DisplayName = "尺码表";
                            module.Source = "DetailsTemplate_SizeImage";
                            break;
                        case TemplateType.Html:
                            module.ToolTip = module.DisplayName = "富文本";
                            module.Source = "DetailsTemplate_Html";
                            module.TotalCount = 15;
                            break;
                        case TemplateType.Text:
                            module.ToolTip = module.DisplayName = "文字";
                            module.Source = "DetailsTemplate_Text";
                            module.TotalCount = 30;
                            break;
                        case TemplateType.Image:
                            module.ToolTip = module.DisplayName = "图片";
                            module.Source = "DetailsTemplate_Image";
                            module.TotalCount = 30;
                            break;
                        case TemplateType.TextImage:
                            module.ToolTip = module.DisplayName = "图文";
                            module.Source = "DetailsTemplate_TextImage";
                            module.TotalCount = 30;
                            break;
                        case TemplateType.MasterImage:
                            module.DisplayName = "主图";
                            module.ToolTip = "由产品主图生成";
                            module.Source = "DetailsTemplate_MasterImage";
                            break;
                        case TemplateType.SpecificationsFigure:
                            module.DisplayName = "规格图";
                            module.ToolTip = "由产品规格图生成";
                            module.Source = "DetailsTemplate_SpecificationsFigure";
                            break;
                    }
                    modules.Add(module);
                }
                this.Modules = modules;


                // The handler is attached before the initial load below, so any collection change
                // from that load already updates the counts.
                Templates.CollectionChanged += CollectionChanged;
                if (batchEditTemplateInfo == null)
                {
                    Data = new GtaTemplateInfo();
                }
                else
                {
                    Data=batchEditTemplateInfo;
                    // A blank TemContext leaves the list empty; otherwise the stored modules are
                    // deserialized into Templates.
                    if (!string.IsNullOrWhiteSpace(batchEditTemplateInfo.TemContext))
                    {
                        var data = JSON.GTA.DetailsTemplate.Template.ToJsonData(batchEditTemplateInfo.TemContext);
                        Templates.AddRangeForThread(data);
                    }
                }

            }
            /// <summary>
            /// Renders the edited page to an image, uploads it and returns the result of
            /// UploadImageByOss, which Save and Update store as DisplaySurfacePlot. Unlike the
            /// preview page, each module here is wrapped in its own div.
            /// </summary>
            public string imageHtmlUrl()
            {
                StringBuilder htmlBulid = new StringBuilder();
                htmlBulid.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                htmlBulid.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
                htmlBulid.AppendLine("<head>");
                htmlBulid.AppendLine(string.Format("<link rel='stylesheet' type='text/css' href='{0}' />", new Uri(Path.Combine(AppUtility.ExecPath, @"kindeditor\themes\default\content.css")).AbsoluteUri));
                htmlBulid.AppendLine("</head>");
                htmlBulid.AppendLine("<body>");
                htmlBulid.AppendLine("<div>");
                foreach (var item in Templates)
                {
                    htmlBulid.AppendLine("<div>");
                    htmlBulid.AppendLine(item.ConvertHtml());
                    htmlBulid.AppendLine("</div>");
                }
                htmlBulid.AppendLine("</div>");
                htmlBulid.AppendLine("</body>");
                htmlBulid.AppendLine("</html>");
                System.Text.RegularExpressions.Regex rege = new System.Text.RegularExpressions.Regex(@"<div([^>]*)class=""detailmodule_media""[\s\S]+?</div></div></div>");
                string result = htmlBulid.ToString();
                if (rege.IsMatch(result))
                {
                    string oldContent = rege.Match(result).Groups[0].Value;
                    string imageName = "icon.png";
                    string previewurl = string.Empty;
                    string id = string.Empty;
                    if (System.Text.RegularExpressions.Regex.IsMatch(oldContent, @"id=""([^""]+)"))
                    {
                        id = System.Text.RegularExpressions.Regex.Match(oldContent, @"id=""([^""]+)").Groups[1].Value;
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(oldContent, @"data-previewurl=""([^""]+)"))
                    {
                        previewurl = System.Text.RegularExpressions.Regex.Match(oldContent, @"data-previewurl=""([^""]+)").Groups[1].Value;
                    }
                    string mageHtml = "<img src=\"" + previewurl + "\" width=\"560\" height=\"315\" />";
                    string liu = "<div class=\"detail-video\" id=\"" + id + "\" data-previewurl=\"" + previewurl + "\" style=\"position:relative;text-align:center;\">" + mageHtml + "<div style=\"width:560px;height:315px;position: absolute;top:0px;left:50%;margin-left:-280px;background:#7f7f7f;filter:alpha(opacity=70);\"><img src=\"" + AppUtility.ExecPath + "/kindeditor/themes/common/" + imageName + "\" style=\"cursor:pointer;margin:132.5px 0px 0px 0px;\" width=\"50\" height=\"50\"></div></div>";
                    result = result.Replace(oldContent, liu);
                }
                // After the media rewrite, the first kse:widget element with an empty body is
                // replaced by an icon: type relation gets ProductWidget.png, any other type gets
                // CustomWidget.png. Only that widget's exact text is replaced, along with
                // identical copies of it.
                rege = new System.Text.RegularExpressions.Regex(@"<kse:widget[^>]*type=""([^""]+)""[^>]*>(?:</kse:widget>)");
                if (rege.IsMatch(result))
                {
                    var widget = rege.Match(result);
                    string widgetImageName = string.Empty;
                    if (widget.Groups[1].Value == "relation")
                    {
                        widgetImageName = "ProductWidget.png";
                    }
                    else
                    {
                        widgetImageName = "CustomWidget.png";
                    }
                    result = result.Replace(widget.Groups[0].Value, "<img  src=\"" + Path.Combine(AppUtility.ExecPath, @"kindeditor\themes\common", widgetImageName) + "\" />");
                }
                // The HTML is rendered to a Bitmap and encoded as JPEG into memory. The stream's
                // buffer is then uploaded.
                Bitmap b = WebSnapshotsHelper.GetWebSiteThumbnail(result);
                //把图片转成byte流
                var ms = new MemoryStream();
                b.Save(ms, ImageFormat.Jpeg);//Image格式为.net中支持的流格式
                var bt = ms.GetBuffer();//图片的二进制流数组
                ms.Close();
                return OfflineApiHelper.UploadImageByOss(bt);
            }
            /// <summary>
            /// 保存数据
            /// </summary>
            public void Save(GtaTemplateInfo Info)
            {
                // These checks come before any upload, so a nameless or empty template throws
                // early. The exception text is what save_click shows.
                if (string.IsNullOrWhiteSpace(Info.Name))
                    throw new Exception("模板名称不能为空");
                if (!Templates.IsEmptyAndGreaterThanZero())
                    throw new Exception("模块不能为空");
                // Images are uploaded before ToJsonData runs, so anything that step changes on the
                // templates ends up in TemContext. The snapshot is made from the same list before
                // the record goes to the server.
                onlineServerDatas.ImagUploading(Templates.ToArray());
                Info.TemContext = Templates.ToJsonData();
                Info.DisplaySurfacePlot = this.imageHtmlUrl();
                this.onlineServerDatas.Save(this.Shop, Info);
            }
            public void Update(GtaTemplateInfo Info)
            {
                // Same steps as Save, ending with Update for an existing record.
                if (string.IsNullOrWhiteSpace(Info.Name))
                    throw new Exception("模板名称不能为空");
                if (!Templates.IsEmptyAndGreaterThanZero())
                    throw new Exception("模块不能为空");
                onlineServerDatas.ImagUploading(Templates.ToArray());
                Info.TemContext = Templates.ToJsonData();
                Info.DisplaySurfacePlot = this.imageHtmlUrl();
                this.onlineServerDatas.Update(this.Shop, Info);
            }
            /// <summary>
            /// 集合改变事件
            /// </summary>
            /// <param name="sender">触发源</param>
            /// <param name="e">事件参老</param>
            private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Rebuilds every count from scratch: each Count is set to zero, then each template
                // adds one to its group module. Example: two Text items and one MarketingCampaign
                // give Text 2 and Html 1. Modules for folded types such as SizeImage never get a
                // count here.
                foreach (var item in Modules)
                {
                    item.Count = 0;
                }
                foreach (var item in Templates)
                {
                    Modules.FirstOrDefault(i => i.TemplateType == this.TemplateTypeMatching(item.Type)).Count++;
                }
            }
            /// <summary>
            /// 匹配模块类型
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public TemplateType TemplateTypeMatching(TemplateType type)
            {
                // Folds template types into groups that share one limit. MarketingCampaign goes
                // with Html, and ProductAttribute, SizeImage, MasterImage and SpecificationsFigure
                // go with Image. Text and TextImage stand alone, and any other value maps to
                // itself.
                switch (type)
                {
                    case TemplateType.MarketingCampaign:
                    case TemplateType.Html:
                        return TemplateType.Html;
                    case TemplateType.Text:
                        return TemplateType.Text;
                    case TemplateType.ProductAttribute:
                    case TemplateType.SizeImage:
                    case TemplateType.Image:
                    case TemplateType.MasterImage:
                    case TemplateType.SpecificationsFigure:
                        return TemplateType.Image;
                    case TemplateType.TextImage:
                        return TemplateType.TextImage;
                    default:
                        return type;
                }
            }


            #region 模板选择
            /// <summary>
            /// 分类按钮修改
            /// </summary>
            public Category[] Categorys
            {
                get
                {
                    // A new array is returned on every read, and it always holds both values.
                    return new Category[] { Category.fitment, Category.template };
                }
            }
            public template[] TemplateEnums
            {
                get
                {
                    return new template[] { template.All, template.InUse };
                }
            }
            List<Module> _modules;
            public List<Module> Modules
            {
                get
                {
                    return _modules;
                }
                set
                {
                    if (_modules != value)
                    {
                        _modules = value;
                        OnPropertyChanged(nameof(Modules));
                    }
                }
            }
            Category _selectCategory;
            /// <summary>
            /// 相应模块选中
            /// </summary>
            public Category SelectCategory
            {
                get
                {
                    return _selectCategory;
                }
                set
                {
                    if (_selectCategory != value)
                    {
                        _selectCategory = value;
                        OnPropertyChanged(nameof(SelectCategory));
                    }
                }
            }
            template _selectTemplate;
            public template SelectTemplate
            {
                get
                {
                    return _selectTemplate;
                }
                set
                {
                    if (_selectTemplate != value)
                    {
                        _selectTemplate = value;
                        OnPropertyChanged(nameof(SelectTemplate));
                    }
                }
            }
            #endregion


            /// <summary>
            /// 数据展示
            /// </summary>
            public ObservableCollection<Template> Templates
            {
                get
                {
                    return _template;
                }
                set
                {
                    if (_template != value)
                    {
                        _template = value;
                        // Replacing the collection raises the Templates notification. Handlers
                        // call OnPropertyChangedTemplates to raise the same notification after
                        // editing the collection in place.
                        OnPropertyChangedTemplates();
                    }
                }
            }
            public void OnPropertyChangedTemplates()
            {
                this.OnPropertyChanged(nameof(Templates));
            }
            GtaTemplateInfo _data;
            public GtaTemplateInfo Data
            {
                get
                {
                    return _data;
                }
                set
                {
                    if (_data != value)
                    {
                        _data = value;
                        this.OnPropertyChanged(nameof(Data));
                    }
                }
            }
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #region 等待
            bool _isWaiting;
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged(nameof(IsWaiting));
                        // Ending the wait also sets WaitMessage to null.
                        if (!_isWaiting)
                        {
                            WaitMessage = null;
                        }
                    }
                }
            }

            string _waitMessage;
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged(nameof(WaitMessage));
                    }
                }
            }
            bool _isDoDragDrop;
            public bool IsDoDragDrop
            {
                get
                {
                    return _isDoDragDrop;
                }
                set
                {
                    if (_isDoDragDrop != value)
                    {
                        // The auto-scroll loop reads this from a background thread; setting it to
                        // false ends that loop at its next check.
                        _isDoDragDrop = value;
                        OnPropertyChanged(nameof(IsDoDragDrop));
                    }
                }
            }
            #endregion



        }
        #endregion
    }
}
