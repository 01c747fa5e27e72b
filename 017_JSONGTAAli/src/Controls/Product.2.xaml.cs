/*
 * Handles the events of a product editing control: product basis data templates, system and custom
 * attribute templates, a traffic refresh, regional pricing templates in an "old" and a newer form,
 * and applying the current regional pricing to other products in bulk. Most handlers first record
 * a function-use event and ask the user to confirm. Some then call the view model directly. Remote
 * or business-layer work instead runs through ThreadProxy.Execute, whose completion callback
 * clears the progress flag and shows any error. All handlers share _viewModel: Value is the
 * product being edited and productBasis holds the template lists that the handlers read and
 * replace.
 */
using GTA.Collect.Model;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl, IDisposable
    {
        #region 产品基础数据
        /// <summary>
        /// 另存为
        /// </summary>
        /// <param name="TemplateName"></param>
        private void SaveAsOptio(string TemplateName)
        {
            // The placeholder option text "请选择" counts as no name, so the input prompt starts
            // empty instead of showing the placeholder.
            TemplateName = TemplateName == "请选择" ? "" : TemplateName;
            // showInput may change TemplateName through ref. If it returns false (the prompt was
            // cancelled), nothing is saved.
            if (_viewModel.showInput("请输入产品模板名称", ref TemplateName))
            {
                // A name matches an existing entry only on an exact FileName match, so names
                // differing in case or spacing count as new.
                if (_viewModel.productBasis.BasisItems.Any(m => m.FileName == TemplateName))
                {
                    if (MessageBoxHelper.Confirm("已存在系统属性模板名称，是否覆盖？"))
                    {
                        // Overwriting passes the existing entry's ID, whereas a new name at the
                        // else branch passes Guid.Empty instead of an ID.
                        _viewModel.SaveAsProductBasisData(TemplateName, _viewModel.productBasis.BasisItems.FirstOrDefault(m => m.FileName == TemplateName).ID);
                    }
                    else
                    {
                        // Declining the overwrite prompts again by recursion with the same name
                        // prefilled. This repeats until the user cancels, enters an unused name or
                        // accepts the overwrite.
                        SaveAsOptio(TemplateName);
                    }
                }
                else
                {
                    _viewModel.SaveAsProductBasisData(TemplateName, Guid.Empty);
                }
            }

        }

        private void SaveAsOption_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealSaveAsSysTemp);
            // The suggested template name comes from the local leaf category lookup for the
            // product's CategoryId.
            var cateinfo = ProductCategory2BLL.CreateInstance(AppContext.CurrentShop).GetLocalLeafCategoryById(_viewModel.Value.CategoryId);
            // CategoryName is the fallback when the lookup returns null.
            string Name = _viewModel.Value.CategoryName;
            if (cateinfo is not null)
            {
                // A CategoryId of 0 gives an empty suggestion even when a category was found.
                Name = _viewModel.Value.CategoryId == 0 ? "" : cateinfo.CnName;
            }
            SaveAsOptio(Name);
        }

        /// <summary>
        /// 删除产品属性模板
        /// </summary>
        private void DelPropertyTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            FunctionRecord.Current.Record(GtaFunctions.AliProDealDelSysTemp);

            // This overload is bound to a routed command and takes the template name from the
            // command parameter. The overload below takes it from the clicked Hyperlink's
            // DataContext.
            var productPropertyTemplateName = (string)e.Parameter;
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除模版{0}", productPropertyTemplateName), null))
            {
                _viewModel.DeleteTemplate(productPropertyTemplateName, TemplateType.系统属性);
            }
        }

        /// <summary>
        /// 删除产品属性模板
        /// </summary>
        private void DelPropertyTemplate_Executed(object sender, RoutedEventArgs e)
        {

            FunctionRecord.Current.Record(GtaFunctions.AliProDealDelSysTemp);
            // Same confirm-and-delete flow as the command version above, for a click on a
            // Hyperlink whose DataContext is the template name string.
            var productPropertyTemplateName = (string)((Hyperlink)sender).DataContext;
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除模版{0}", productPropertyTemplateName), null))
            {
                _viewModel.DeleteTemplate(productPropertyTemplateName, TemplateType.系统属性);
            }
        }

        /// <summary>
        /// 修改产品属性模板
        /// </summary>
        private void EditPropertyTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealEditSysTemp);
            var productPropertyTemplateName = (string)e.Parameter;
            // The boolean is false here and true in AddProAttrTemplate_Click, and this call also
            // passes the name of the template being edited.
            var win = new ProductSysAttr(_viewModel, false, productPropertyTemplateName);
            // "保存成功" is shown only when the dialog returns true; cancelling or closing shows
            // nothing.
            if (win.ShowDialog() == true)
            {
                MessageBoxHelper.ShowMessage("保存成功");
            }
        }

        private void AddProAttrTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealNewSysTemp);
            var win = new ProductSysAttr(_viewModel, true, "");
            if (win.ShowDialog() == true)
            {
                MessageBoxHelper.ShowMessage("保存成功");
            }
        }

        private void AddCustomPropertiesTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealNewCustomTemp);
            // Argument order differs from ProductSysAttr: here the name comes before the boolean
            // flag.
            var win = new ProductCustomAttr(_viewModel, "", true);
            if (win.ShowDialog().Value)
            {
                // Only the custom attribute list is refreshed, and only after the dialog reports
                // true.
                _viewModel.Refresh(TemplateType.自定义属性);
            }
        }

        private void SaveAsProAttrTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealSaveAsSysTempt);
            // An empty name is always passed here; the system attribute type is the only other
            // argument.
            var templateName = "";
            _viewModel.SaveOrReplaceAttr(templateName, TemplateType.系统属性);
        }

        private void SaveAsCustomPropertiesTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealSaveAsCustomTemp);
            var templateName = "";
            // Same as the system-attribute save above, but with the custom attribute template
            // type.
            _viewModel.SaveOrReplaceAttr(templateName, TemplateType.自定义属性);
        }

        private void AppliAttrTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealUseSysTemp);
            // The template name is read from the clicked Hyperlink's DataContext.
            var text = (string)((System.Windows.Documents.Hyperlink)sender).DataContext;
            // Rejects both an empty value and the placeholder entry before applying anything.
            if (!string.IsNullOrEmpty(text) && text != "请选择")
            {
                _viewModel.UpdateProperty(text, TemplateType.系统属性);
            }
            else
            {
                MessageBoxHelper.ShowMessage("未选择属性模板");
            }
        }

        private void AppliCustomTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealUseCustomTemp);
            var text = (string)((System.Windows.Documents.Hyperlink)sender).DataContext;
            if (!string.IsNullOrEmpty(text) && text != "请选择")
            {
                // Applying a custom template also needs the template setting dialog to be
                // confirmed. A cancel there returns silently, unlike the system attribute path,
                // which applies immediately.
                if (TemplateSettingConfig.ShowDialog(ControlLibrary.TemplateType.CustomAttrTemplate))
                {
                    _viewModel.UpdateProperty(text, TemplateType.自定义属性);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("未选择属性模板");
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string s = tb.Text.ToString();
            // Shows the current length as a tooltip; typing "abc" gives a tooltip reporting 3
            // characters.
            tb.ToolTip = $"已输入{ s.Length }字符";
        }
        #endregion

        public void Dispose()
        {
            // The null-conditional call makes Dispose a no-op if no view model was ever assigned.
            _viewModel?.Dispose();
        }


        #region 产品概况

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProDealFlowRefresh);
            // The progress indicator is switched on before the ProductId check; only the
            // background callback below switches it off.
            _viewModel.IsShowProgress = true;
            var productBll = JSON.GTA.Ali.BLL.Product.EnsureInstance(this.CurrentShop, false);
            if (_viewModel.Value.ProductId.HasValue)
            {
                // On the background thread this fetches traffic data, stores it on the edited
                // product and on the matching summary entry, then persists that entry.
                ThreadProxy.Execute(() =>
                {
                    var result = productBll.GetTrafficByProductId(_viewModel.Value.ProductId.Value);
                    // A null result leaves both the edited product and the stored summary
                    // unchanged.
                    if (result is not null)
                    {
                        _viewModel.Value.ProductBusinessInfo = result;
                        // The summary list is searched by the edited product's ID, so the
                        // persisted item is the list entry, not the editing copy.
                        var item = productBll.SummaryProducts.FirstOrDefaultForThread(s => s.ID == _viewModel.Value.ID);
                        item.ProductBusinessInfo = _viewModel.Value.ProductBusinessInfo;
                        productBll.SaveProductBusinessInfo(item);
                    }

                }, (result) =>
                {
                    // Runs after the background work whether or not it failed, so the progress
                    // flag is always cleared here.
                    _viewModel.IsShowProgress = false;
                    if (result.HasError)
                    {
                        UserInterfaceFactory.Message.ShowMessage(result.Error.Message);

                    }
                });
            }
        }
        #endregion

        #region 数据部分

        private void AutoSku_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stores the auto-SKU choice as its string form, "True" or "False". Any exception
                // is swallowed, so a failed save does not interrupt the click.
                AppUtility.SaveForSetting("IsAutoSmtProductSku", _viewModel.IsAutoSku.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// 加载所选的区域调价模板，覆盖当前值
        /// </summary>
        private void LoadDefault_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProModDataLoadAmazon);
            try
            {
                // Loading needs a view model and a selected old regional pricing template;
                // otherwise the user is told to select one.
                if (_viewModel != null && _viewModel.productBasis.SelectedOldNationalTemp != null)
                {
                    if (MessageBoxHelper.Confirm("确定加载所选的区域调价，将覆盖当前值？"))
                    {
                        // The template content is stored as JSON text in TemContext. It is parsed
                        // to a JObject and built into a new configuration for the current product,
                        // which then replaces the product's whole configuration.
                        var nation = JSON.GTA.Ali.Entity.NationalQuoteConfiguration.Create(JsonConvert.DeserializeObject<JObject>(_viewModel.
                                               productBasis.SelectedOldNationalTemp.TemContext), _viewModel.Value);
                        _viewModel.Value.NationalQuoteConfiguration = nation;

                        MessageBoxHelper.ShowMessage("加载成功");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需要使用的调价模板！");
                }

            }
            catch (Exception ex)
            {

                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        private void Option_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var hyperlink = (Hyperlink)sender;
                // The template to delete travels in the Hyperlink's Tag.
                var tem = hyperlink.Tag as GtaTemplateInfo;
                if (MessageBoxHelper.Confirm($"是否删除 {tem.Name} 模板？"))
                {
                    _viewModel.IsShowProgress = true;
                    ThreadProxy.Execute(() =>
                    {
                        // The local list loses the template only when the remote delete returns
                        // true, so a failed delete leaves the list as it was.
                        var res = ApiClient.GetGtaTemplateInfoClient().Delete(tem.Id);
                        if (res)
                        {
                            this._viewModel.productBasis.OldNationalTemps.RemoveForThread(tem);
                        }
                        return res;

                    }, result =>
                    {
                        _viewModel.IsShowProgress = false;
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                            return;
                        }

                        // Result is untyped. The as bool? cast treats a null or non-bool result
                        // the same as false, which shows no message.
                        if (result.Result as bool? == true)
                        {
                            MessageBoxHelper.ShowMessage("删除成功");
                            // Template items are rebuilt only after a confirmed delete.
                            this.InitTemplateItems();
                        }
                    });

                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 保存成模板
        /// </summary>
        private void SetDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FunctionRecord.Current.Record(GtaFunctions.AliProModDataSaveRegionalPrice);
                var success = false;
                var templateName = string.Empty;

                // Saving continues only when OldNationalQuotes passes IsEmptyAndGreaterThanZero.
                // Otherwise the "data empty" failure message below is shown.
                if (_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes.IsEmptyAndGreaterThanZero())
                {
                    // The prompt text lists the characters a name must not contain, but the
                    // entered name is not checked against them before saving.
                    var isInput = InputDialog.ShowInputDialog("产品模板名称(不能包含:\\/:*?\"<》|)", ref templateName);
                    // && true leaves isInput unchanged, so success is exactly whether the dialog
                    // was accepted.
                    success = isInput && true;
                    if (success)
                    {
                        _viewModel.IsShowProgress = true;
                        // The configuration is captured before the background work starts, so the
                        // saved content is the one in place when the user confirmed.
                        var configuration = _viewModel.Value.NationalQuoteConfiguration;
                        ThreadProxy.Execute(() =>
                        {
                            // This local success shadows the outer variable; only this one is
                            // returned to the callback.
                            bool success = ApiClient.GetGtaTemplateInfoClient().Save(new global::JSON.GTA.API.Contract.GtaTemplateInfo
                            {
                                Name = templateName,
                                TemContext = configuration.ToJsonString(NationalQuoteType.Old),
                                TemType = global::JSON.GTA.API.Contract.TemplateType.产品区域定价
                            });
                            if (success)
                            {
                                // After a successful save the template list is reloaded from the
                                // server, then the new name is appended to the stored name list.
                                SelectDate();
                                // If there is no name data, the list starts empty, so the stored
                                // setting then holds just the new name. A name that already exists
                                // is appended again.
                                var oldNationalTempName = _viewModel.productBasis.OldNationalTempsData?.Select(m => m.Name).ToList() ?? new List<string>();
                                oldNationalTempName.Add(templateName);
                                SettingBLL.CreateInstance().SaveSetting(SettingKeys.OldNationalTempNames, JsonConvert.SerializeObject(oldNationalTempName));
                                this.InitTemplateItems();

                            }
                            return success;
                        }, result =>
                        {
                            _viewModel.IsShowProgress = false;
                            if (result.HasError)
                            {
                                MessageBoxHelper.ShowMessage(result.Error.Message);
                                return;

                            }
                            if (result.Result as bool? == true)
                            {
                                MessageBoxHelper.ShowMessage("保存成功");
                            }
                        });

                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("保存失败", "区域定价数据为空", false);
                }



            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("保存失败", ex.Message, false);
            }
        }

        /// <summary>
        /// 重新加载按钮的资源
        /// </summary>
        public void SelectDate()
        {
            // Only regional pricing templates are fetched, and they are sorted by Name for
            // display.
            var templateConfigs = ApiClient.GetGtaTemplateInfoClient().GetInfos(global::JSON.GTA.API.Contract.TemplateType.产品区域定价);
            // The collection is replaced instead of edited in place, so bindings see a new
            // instance.
            this._viewModel.productBasis.OldNationalTemps = new ObservableCollection<GtaTemplateInfo>(templateConfigs?.OrderBy(s => s.Name));
        }
        #endregion

        #region 模板批量应用

        /// <summary>
        /// 批量设置
        /// </summary>
        private void SetMoreProduct_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProModDataBatchSettings);

            var selectProductsWin = new SelectProducts(AppContext.CurrentShop);
            // The owner is set so the selection dialog belongs to the window that contains this
            // control.
            selectProductsWin.Owner = Window.GetWindow(this);
            // Both the dialog result and the module check must pass; the check is skipped if the
            // dialog was cancelled.
            if (selectProductsWin.ShowDialog() == true && VerifyHelper.VerifyAli(Modules.商品管理, false, true))
            {
                JSON.GTA.Entity.ICrossPlatform[] products = selectProductsWin.SelectedItems;
                if (products.Length == 0)
                {
                    return;
                }
                // The same configuration object from the edited product is assigned to every
                // selected product.
                NationalQuoteConfiguration datas = _viewModel.Value.NationalQuoteConfiguration;
                JSON.GTA.Ali.BLL.Product productBLL = JSON.GTA.Ali.BLL.Product.EnsureInstance(AppContext.CurrentShop, false);
                ThreadProxy.Execute(() =>
                {
                    // IsLoadingData and WaitMessage on the business object drive the waiting
                    // display during the loop. The callback resets them whether or not an error
                    // occurred.
                    productBLL.IsLoadingData = true;
                    productBLL.WaitMessage = "正在执行保存，请稍后...";
                    var num = products.Length;
                    for (var i = 0; i < num; i++)
                    {
                        // For three products the message counts 1/3, 2/3, then 3/3 as each save
                        // starts.
                        productBLL.WaitMessage = string.Format("正在执行保存，请稍后{0}/{1}...", i + 1, num);
                        AliProduct item = products[i] as AliProduct;
                        item.NationalQuoteConfiguration = datas;
                        // Each product is switched to the Old quote type before it is saved.
                        item.SelectNationalQuoteType = NationalQuoteType.Old;

                        productBLL.SaveNationalQuoteConfiguration(item);
                    }
                }, result =>
                {
                    productBLL.IsLoadingData = false;
                    productBLL.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                });

            }
        }
        #endregion

        /// <summary>
        ///1688跳转登录
        /// </summary>
        private void Open1688Url_Click(object sender, RoutedEventArgs e)
        {
            // Opens a login page in the default browser; the page then redirects onward to a
            // further address.
            WebUtility.OpenUrl("https://login.aliexpress.com/iLogin.htm?&goto=https://kj.1688.com/1688-AE02.html");
        }

        /// <summary>
        /// 获取ali关键图片帮助文本
        /// </summary>
        private void OpenHelper_Click(object sender, RoutedEventArgs e)
        {
            // Opens an external help page in the default browser.
            WebUtility.OpenUrl("https://www.help-vendor.example/dealInner.aspx?tid=100248&id=102037");
        }


        /// <summary>
        /// 区域定价模板加载
        /// </summary>
        private void SaveNationalTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Saving this way is refused; the message points the user to creating a new template.
            MessageBoxHelper.ShowMessage("不支持，请操作新增模板！");
        }


        /// <summary>
        /// 编辑
        /// </summary>
        private void EditNationalTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProModDataRegionalPriceEdit);

            try
            {
                JSON.GTA.Ali.Entity.NewNationQuoteTemplate nationQuote = (JSON.GTA.Ali.Entity.NewNationQuoteTemplate)e.Parameter;
                // Templates whose NewAttrs pass IsEmptyAndGreaterThanZero open the newer editor,
                // and the rest open the older one. AppliNationalTemplate_Click uses the same test.
                if (nationQuote.NewAttrs.IsEmptyAndGreaterThanZero())
                {
                    var win = new Views.NewEditCountryPrice(_viewModel, nationQuote, CurrentShop);
                    win.ShowDialog();
                }
                else
                {
                    var win = new Views.EditCountryPrice(_viewModel, nationQuote, CurrentShop);
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            {

                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        private void DelNationalTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProModDataRegionalPriceDel);
            var nationTemp = (JSON.GTA.Ali.Entity.NewNationQuoteTemplate)e.Parameter;
            // The template object is formatted directly into the confirmation text, so its string
            // form is what the user sees.
            if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo(string.Format("确认删除模版{0}", nationTemp), null))
            {
                _viewModel.IsShowProgress = true;
                ThreadProxy.Execute(() =>
                {
                    // Runs the delete in the background and returns its result for the callback to
                    // inspect.
                    return _viewModel.productBasis.DeleteNationTemp(nationTemp);
                }, result =>
                {
                    _viewModel.IsShowProgress = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    // Any result other than a true bool, including null, is reported as a failed
                    // delete.
                    if (result.Result as bool? == true)
                    {
                        MessageBoxHelper.ShowMessage("删除成功");
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("删除失败");
                    }
                });

            }
        }

        /// <summary>
        /// 应用模板
        /// </summary>
        private void AppliNationalTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProModDataRegionalPriceUse);
            try
            {

                // A selection that is not a NewNationQuoteTemplate yields null here, so it is
                // reported as "未选择模板".
                var temp = _viewModel.productBasis.SelectNationalTemp as JSON.GTA.Ali.Entity.NewNationQuoteTemplate;
                var text = temp?.TempName;
                if (!string.IsNullOrEmpty(text) && text != "请选择")
                {
                    if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo("确定使用当前模板覆盖区域调价数据？", null))
                    {
                        if (temp.NewAttrs.IsEmptyAndGreaterThanZero())
                        {
                            // Uses the same NewAttrs test as EditNationalTemplate_Executed to pick
                            // AppliNational1 or AppliNational.
                            NationalQuoteConfiguration.AppliNational1(temp, _viewModel.Value);
                        }
                        else
                        {
                            NationalQuoteConfiguration.AppliNational(temp, _viewModel.Value);
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("未选择模板");
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }

        }

        /// <summary>
        /// 新增模板
        /// </summary>
        private void AddNationalTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProModDataRegionalPriceNew);

            // The Tag "old" opens the older editor and any other tag opens the newer one. Passing
            // null as the template opens the editor for a new template.
            if ((sender as Hyperlink).Tag.ToString() == "old")
            {
                var win = new Views.EditCountryPrice(_viewModel, null, CurrentShop);
                win.ShowDialog();
            }
            else
            {
                var win = new Views.NewEditCountryPrice(_viewModel, null, CurrentShop);
                win.ShowDialog();
            }
        }
    }

}
