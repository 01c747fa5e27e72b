/*
 * Handles the user actions of the batch-edit window and routes each one to the shared _viewModel,
 * to the _datasNew detail-module collection, or to a child dialog. Template handlers show, hide,
 * rename, apply, search and share batch-edit templates, then reload or refresh the template lists
 * so the screen matches what was saved. Detail handlers add rich-text, size-template and saved
 * mobile-description modules to _datasNew. Handlers that call the server run the call through
 * ThreadProxy and report the outcome in a message box. The text-search handlers share state with
 * the filter methods: the search field and txtSearch hold the text that later filter passes read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.ControlLibrary.Editor.View;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;

using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    partial class MainWindow : BaseWindow
    {
        /// <summary>
        /// 切换视图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateIsShowHide_Click(object sender, RoutedEventArgs e)
        {
            // Every template name is offered as a choice, and the names already shown are passed
            // as the current selection, so the dialog opens with the visible templates
            // preselected.
            var showTemplates = _viewModel.BatchEditTemplateData.Select(m => m.Name).ToArray() ?? new string[] { };
            var oldTemplates = _viewModel.BatchEditTemplateDataShow?.Select(m => m.Name).ToArray() ?? new string[] { };
            var configs = ShowHideConfig.ShowDialog("显示或隐藏批量修改模板", new ObservableCollection<string>(showTemplates),new ObservableCollection<string>(oldTemplates), Window.GetWindow(this), false);
            // A null result means the dialog was closed without a choice, so nothing is saved.
            // Otherwise the chosen names are stored first and the template models are rebuilt from
            // them, so the visible list follows the new setting.
            if (configs != null)
            {
                _viewModel.SaveSelectedTemplate(configs);
                _viewModel.InitInitTemplateModels();
            }
        }

        private void ReplaceAddImage1_Click(object sender, RoutedEventArgs e)
        {
            var hy = sender as Hyperlink;
            // Each of the three hyperlinks passes its own slot key ("1", "2" or "3") plus the
            // images object from its Tag. A Tag of another type reaches ReplaceAddImage as null.
            ReplaceAddImage("1",hy.Tag as images); 
        }

        private void ReplaceAddImage2_Click(object sender, RoutedEventArgs e)
        {
            var hy = sender as Hyperlink;
            ReplaceAddImage("2",hy.Tag as images);
        }

        private void ReplaceAddImage3_Click(object sender, RoutedEventArgs e)
        {
            var hy = sender as Hyperlink;
            ReplaceAddImage("3", hy.Tag as images);
        }

        /// <summary>
        /// 替换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void quote_Click(object sender, RoutedEventArgs e)
        {
            var template = (sender as Hyperlink).Tag as BatchEditTemplateInfo;
            try
            {
                // The template is applied first and editing is ended before the processor reset. A
                // processor of the newly selected model therefore starts from its default
                // arguments instead of leftover input. Any exception along the way is shown as a
                // message, not thrown.
                _viewModel.SelectedItemTemplate(template);
                this.EndEidt();

                if (_viewModel.SelectedModel!=null)
                {
                    _viewModel.SelectedModel.GetSelectedProcessor().ResetArgument();
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.Message, null);
            }          
        }

        private void AllSelect_Click(object sender, RoutedEventArgs e)
        {
            // A Tag that is not a List<CheckCountryCode> leaves obj null, so the click does
            // nothing.
            var obj =((Hyperlink)sender).Tag as List<CheckCountryCode>;
            if(obj!=null)
            {
                foreach(var item in obj)
                {
                    item.CheckedCountry = true;
                }
            }
        }

        private void UnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            var obj = ((Hyperlink)sender).Tag as List<CheckCountryCode>;
            if (obj != null)
            {
                foreach (var item in obj)
                {
                    // This handler flips each item instead of clearing it: with three countries
                    // where only the first is checked, the first becomes unchecked and the other
                    // two become checked.
                    item.CheckedCountry = !item.CheckedCountry;
                }
            }
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutePublish_Click(object sender, RoutedEventArgs e)
        {
            // Publishing needs at least one action item; with none, only a message is shown and
            // the window stays open.
            if (_viewModel.ActionItems.Count > 0)
            {
                //判断发布多语言还是发布单语言
                var languageWindow = new ProductLanguagesSelect();
                // The language window is modal, so isMultilin is read only after the user closes
                // it.
                languageWindow.ShowDialog();
                this.IsMultilin = languageWindow.isMultilin;
                this.IsPublish = true;
                this.ActionItems = _viewModel.ActionItems;
                // Setting DialogResult closes this window, which WPF allows only when it was
                // opened with ShowDialog. The caller then reads IsPublish, IsMultilin and
                // ActionItems from it.
                this.DialogResult = true;
               

            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoActionItemsOrNoSelectProductMessage);
            }
        }

        private void All_Click(object sender, RoutedEventArgs e)
        {
            var listBox = (sender as Hyperlink).Tag as MultiSelectListBox;
            listBox.SelectAll();
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            var listBox = (sender as Hyperlink).Tag as MultiSelectListBox;
            // Only string items of the source take part. The result is every string not currently
            // selected: with A, B, C and B selected, the new selection is A and C. With nothing
            // selected, everything becomes selected.
            var allItems = listBox.ItemsSource.OfType<string>().ToArray();
            var selectItems = listBox.SelectedItems?.OfType<string>().ToArray();

            var list = new List<string>();
            foreach (var item in allItems)
            {
                if (selectItems == null || selectItems.Contains(item) == false)
                {
                    list.Add(item);
                }
            }
            listBox.SelectedItems = list.ToArray();
        }

        private void Set_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = (ImageButton) sender;
            var model = button.Tag as IModel;
            // The Tag model is matched by Title against the view model's own Models list, so the
            // flag is toggled on the instance the view model holds.
            model = _viewModel.Models?.FirstOrDefault(s => s.Title == model.Title);
            if (model!=null)
            {
                model.IsCommon = !model.IsCommon;
            }
            // After the toggle, the distinct titles of all models marked common are saved and the
            // models are reloaded. The filter is then set again so the current search text still
            // applies to the rebuilt list.
            var distinctModels =_viewModel.Models?.Where(m => m.IsCommon)?.Select(s=>s.Title)?.Distinct()?.ToArray();
            if(distinctModels!=null)
            {
                _viewModel.SaveCommonModel(distinctModels);
                _viewModel.InitModels();
            }
     
                
            _viewModel.ModelsGroupList.Filter = Filter;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The typed text is kept in the search field, and setting the filter again makes the
            // grouped view run Filter over every model.
            search = ((TextBox)sender).Text;
            _viewModel.ModelsGroupList.Filter = Filter;
        }

        private bool Filter(object obj)
        {
            var model = (IModel)obj;
            // Empty or whitespace-only search text accepts every model. Otherwise the title must
            // contain the text as a case-sensitive substring.
            if (string.IsNullOrWhiteSpace(search))
            {
                return true;
            }
            return model.Title.Contains(search);
        }

        #region templateUpdate

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var sendText = (TextBox)sender;

            // Blank text leaves the template in edit mode and unchanged. Only a non-blank name
            // ends editing.
            if (!string.IsNullOrWhiteSpace(sendText.Text))
            {
                    var name = sendText.Text;
                var batchEditTemplateInfo = sendText.Tag as BatchEditTemplateInfo;
                batchEditTemplateInfo.IsEdit = false;
                // The server is called only when the name actually changed. Leaving the box with
                // the old name just ends edit mode.
                if(batchEditTemplateInfo.Name != name)
                {
                    ThreadProxy.Execute(() =>
                    {
                        // A name that already exists on the server is refused. The list is queried
                        // again so the box shows the stored name, not the rejected text.
                        if (ApiClient.GetBatchEditTempClient().ExistName(name))
                        {
                            _viewModel.queryTemplate();
                            MessageBoxHelper.ShowMessage("保存异常", "模板名重复", false);
                            return;
                        }
                        if (ApiClient.GetBatchEditTempClient().UpdateName(batchEditTemplateInfo.Id, name))
                        {
                            // The new name is added to the saved list of shown templates so the
                            // renamed template stays visible after the requery.
                            var oldName = _viewModel.BatchEditTemplateDataShow.Select(m => m.Name).ToList();
                            oldName.Add(name);
                            _viewModel.SaveSelectedTemplate(oldName);
                            _viewModel.queryTemplate();
                        }
                    });
                }
            }
        }
        private void UpdateName_Click(object sender, RoutedEventArgs e)
        {
            var button= sender as ImageButton;
            var batchEditTemplateInfo = button.Tag as BatchEditTemplateInfo;
            // Setting IsEdit on the template in the Tag puts that row into edit mode.
            // TextBox_LostFocus later sets it back to false.
            batchEditTemplateInfo.IsEdit = true;
        }

        #endregion
        #region  尺寸模板
        private void AddSizeTemplate_Click(object sender, RoutedEventArgs e)
        {
            //根据详情类型选择，是添加文字（True:描述）或者图片(False:手机描述)
            var select = new SelectSizeTemplate(DetailType == DetailType.WebDetail ? true : false);

            // A confirmed dialog adds one image module holding the chosen image path, with
            // IsHasMargin off.
            if (select.ShowDialog()==true)
            {
                _datasNew.Add(new ProductDetailNewForImge
                {
                    Images=new MobileDetailForImageItem[] {new MobileDetailForImageItem {

                        ImgUrl=select.ImagePath
                    } },
                    IsHasMargin=false
                });
            }
        }
        #endregion


        /// <summary>
        /// 刷新共享模板界面
        /// </summary>
        public void RefreshBatchEditTemplateData()
        {
            // FindResource throws when no resource has that key, so the resource must be declared
            // for this window. Refresh makes the view run its filter again, so a filter reading
            // txtSearch sees its current text.
            CollectionViewSource cvsTemps = ((CollectionViewSource)FindResource("BatchEditTemplateData"));
            cvsTemps?.View?.Refresh();
        }

        private void CbxLogisticsListCollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            string value = txtSearch.Text;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // The same rule as Filter: blank search text accepts every template, otherwise the
                // name must contain the text (case-sensitive).
                if (((BatchEditTemplateInfo)e.Item).Name.Contains(value))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = true;
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            RefreshBatchEditTemplateData();
        }


        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing does not refresh the list. Only clearing the box does, so the full list comes
            // back at once, while a non-empty search waits for Enter or the search button.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            { RefreshBatchEditTemplateData(); }
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RefreshBatchEditTemplateData();
            }
        }

        /// <summary>
        /// 选择文本模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectTemplate_Click(object sender, RoutedEventArgs e)
        {
            Template window = new Template();
            // Both insert events are wired before the dialog opens, so its insert actions can open
            // the widget pickers defined below and receive their HTML.
            window.InsertWedget += editor_InsertWedget;
            window.InsertLocalWedget += editor_InsertLocalWedget;

            if (window.ShowDialog() == true)
            {
                // At most 15 rich-text modules are allowed: with 14 present the new one is added,
                // giving 15, and with 15 present the add is refused with a message.
                if ( _datasNew.Count(o => o is ProductDetailNewForHtml) < 15)
                {
                    _datasNew.Add(new ProductDetailNewForHtml() { Contents = window.TemplateContent });
                }
                else
                {
                    MessageBoxHelper.ShowMessage("添加失败", "富文本模块最多只能15个");
                }
             }
            window = null;
        }

        private void editor_InsertWedget(object sender, InsetHtmlEventArgs e)
        {
            InsertWedget winInsert = new InsertWedget();
            winInsert.Owner = Window.GetWindow(this);
            if (winInsert.ShowDialog() == true)
            {
                // The HTML of each selected item is joined with no separator, in selection order.
                // A cancelled picker sets IsCancel so the editor inserts nothing.
                e.InsetHtml = string.Join("", winInsert.GetSelectionItems().Select(item => item.ToHtml()));
            }
            else
            {
                e.IsCancel = true;
            }
            winInsert = null;

        }

        private void editor_InsertLocalWedget(object sender, InsetHtmlEventArgs e)
        {
            //富文本模块的修改要有相应的店铺权限才允许修改
            if (!AppContext.CurrentShop.Authrized)
            {
                MessageBoxHelper.ShowMessage("您未授权使用当前店铺，请授权之后再操作！");
                return;
            }

            MarketingModule winSel= new MarketingModule(false);
            winSel.Owner = Window.GetWindow(this);
            if (winSel.ShowDialog().Value)
            {
                e.InsetHtml = winSel.ResultHtml;
            }
            else
            {
                e.IsCancel = true;
            }
            winSel = null;
        }

        /// <summary>
        /// 添加模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optionNew_Executed(object sender, RoutedEventArgs e)
        {
            //记录功能使用的次数
            FunctionRecord.Current.Record(GtaFunctions.ProductSynPhoneDesAdd);
            // A null argument opens the window for a new mobile-description template.
            // optionUpdate_Executed passes an existing entity to edit it instead.
            AddMobilePhoneBasisData win = new AddMobilePhoneBasisData(null);
            win.ShowDialog();
        }
        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optionDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //记录功能使用的次数
            FunctionRecord.Current.Record(GtaFunctions.ProductSynPhoneDesDel);
            string fileName = e.Parameter as string;
            // The command parameter is the template name, and the first template with that
            // TempName is used. The ID is taken from that entity for the delete.
            var entity = _viewModel.productBasis.MobilePhoneItems
                .Where(m => m.TempName == fileName)
                .FirstOrDefault();

            if (entity != null)
            {
                if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除{0}模版！", entity.TempName)) == true)
                {
                    // The delete runs through ThreadProxy with the entity ID, and DefaultCallBack
                    // reports an error or success when it finishes.
                    ThreadProxy.Execute(_viewModel.productBasis.DeleteTemplate, entity.ID, DefaultCallBack);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要删除的产品模版！");
            }
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // A null result shows nothing. Otherwise it shows the error message when HasError is
            // set, and the success text when it is not.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作成功");
                }
            }
        }

        /// <summary>
        /// 编辑模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optionUpdate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //记录功能使用的次数
            FunctionRecord.Current.Record(GtaFunctions.ProductSynPhoneDesEdit);
            string fileName = e.Parameter as string;
            var entity = _viewModel.productBasis.MobilePhoneItems
                .Where(m => m.TempName == fileName)
                .FirstOrDefault();

            if (entity != null)
            {
                var productPhoneWindow = new AddMobilePhoneBasisData(entity);
                productPhoneWindow.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要编辑的手机描述模版！");
            }

        }
        /// <summary>
        /// 使用模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseTemplate_Click(object sender, ExecutedRoutedEventArgs e)
        {
            //记录功能使用的次数
            FunctionRecord.Current.Record(GtaFunctions.ProductSynPhoneDesUse);
            string fileName = (string)e.Parameter;
            // The lookup by TempName runs through ThreadProxy. The callback receives the
            // MobileDetail list of the first match as obj.Result.
            ThreadProxy.Execute(() =>
            {
                return _viewModel.productBasis.MobilePhoneItems
                       .Where(m => m.TempName == fileName)
                       .FirstOrDefault().MobileDetail;
            }, (obj) =>
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    var _mobileDetailList = (List<ProductDetailNew>)obj.Result;
                    // The modules are added to _datasNew one by one, after those already present,
                    // only when the list passes the IsEmptyAndGreaterThanZero check.
                    if (_mobileDetailList.IsEmptyAndGreaterThanZero())
                    {
                        _mobileDetailList.ForEach(o =>
                        {
                            _datasNew.Add(o);
                        });
                    }
                }
            });
        }
        /// <summary>
        /// 生成密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GeneratePassword_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = listViewt.GetSelectedItems<BatchEditTemplateInfo>();
            if (selectedItems.IsEmptyAndGreaterThanZero())
            {
                int[] ids = selectedItems.Select(o => o.Id).ToArray();
                // Sharing is capped at 100 templates: with 130 selected, the first 100 in
                // selection order are kept and the user is told.
                if (ids.Length > 100)
                {
                    MessageBoxHelper.ShowMessage("分享的模板超过100,已自动取前100个");
                    ids = ids.Take(100).ToArray();
                }
                // true with an ID list opens the password window for sharing. PasswordImport_Click
                // passes false and null to import by password instead.
                ModifyTemplatePassWord win = new ModifyTemplatePassWord(true, ids);
                win.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要分享的模板");
            }
        }
        /// <summary>
        /// 全选按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
          
            // IsChecked is a nullable bool, so both unchecked and the indeterminate state (null)
            // clear the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listViewt.SelectAll();
            }
            else
            {
                listViewt.UnselectAll();
            }
        }

        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            string value = txtSearch.Text;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // The same name rule as the CollectionViewSource filter, for the list control's
                // own filter event. The item is cast through object before becoming a
                // BatchEditTemplateInfo.
                if (((BatchEditTemplateInfo)(object)e.Item).Name.Contains(value))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = true;
            }
        }

        private void PasswordImport_Click(object sender, RoutedEventArgs e)
        {
            ModifyTemplatePassWord passWordWindow = new ModifyTemplatePassWord(false, null);
            if (passWordWindow.ShowDialog() == true)
            {
                // The template list is queried again only when the import dialog returns true.
                _viewModel.queryTemplate();
            }
        }

        private void UpdateModule_Click(object sender, RoutedEventArgs e)
        {
            List<ProductDetailModuleInfo> list2 = new List<ProductDetailModuleInfo>();
            foreach (ProductDetailModuleInfo entity in _viewModel.ModulesInDetail)
            {
                // Each module in the detail is replaced by the entry with the same Id from
                // ModuleBLL's list, keeping the original when none matches. The order is kept:
                // with Ids 3 and 7 where only 3 is found, the result is the found 3 followed by
                // the original 7.
                ProductDetailModuleInfo temp = _viewModel.ModuleBLL.ProductDetailModuleInfos.FirstOrDefault(o => o.Id == entity.Id);
                if (temp != null)
                {
                    list2.Add(temp);
                }
                else
                {
                    list2.Add(entity);
                }
            }
            // A new array is assigned instead of changing the old one, so ModulesInDetail receives
            // one complete replacement.
            _viewModel.ModulesInDetail = list2.ToArray();
        }
    }
}
