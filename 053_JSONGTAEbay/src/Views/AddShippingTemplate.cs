/*
 * Code-behind for a window that edits one shipping template: it holds domestic and international
 * shipping-service rows and ship-to locations, and picks the template's overall shipping type. The
 * chosen domestic and international pricing types are kept as strings in fields. The two type
 * combo boxes use them to filter the service lists offered from the view model's eBay details, and
 * SelectShippingTypeValuation later combines them into one ShippingType. Add and remove handlers
 * rebuild the option arrays from lists and write them back onto the template. Saving checks the
 * template's Error text first, then sends the template to the view model's add or modify method
 * through ThreadProxy. A shared callback closes the window on success or shows the error.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// AddShippingTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class AddShippingTemplate : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The same instance is the window's DataContext, so the handlers below change the object
        /// the XAML binds to.
        /// </summary>
        ShippingTemplateViewModel _spTemplateViewModel;

        /// <summary>
        /// Domestic pricing type as the text of the selected combo value, such as "Flat" or
        /// "Calculated". It stays null until the domestic combo first changes, and while null no
        /// domestic row can be added.
        /// </summary>
        private string inlandShippingType;
        /// <summary>
        /// International counterpart of inlandShippingType, set from the selected key's enum name.
        /// </summary>
        private string internationalShippingType;
        /// <summary>
        /// Set by a mouse press on a type combo box. It lets a selection change reset the service
        /// rows even when the combo has no keyboard focus, and it is cleared after one such reset.
        /// </summary>
        private bool manMadeTrigger = false;

        /// <summary>
        /// 初始化运输模版画面
        /// </summary>
        /// <param name="template">当前选中的模版</param>
        public AddShippingTemplate(ShipPingTemplate template)
        {
            InitializeComponent();

            // Wraps the passed template in a new view model and binds it. The template may be
            // null, and later handlers check for that.
            this.DataContext = _spTemplateViewModel = new ShippingTemplateViewModel(template);
        }

        /// <summary>
        /// 增加国际物流
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void Add_InternationalShippingService(object sender, RoutedEventArgs e)
        {

            // Nothing is added until both a template exists and an international pricing type has
            // been chosen.
            if (_spTemplateViewModel.Template != null && internationalShippingType != null)
            {
                if (_spTemplateViewModel.Template.InternationalShippingServiceOption == null)
                {
                    // Starts from an empty array so the ToList call below always has something to
                    // convert.
                    _spTemplateViewModel.Template.InternationalShippingServiceOption = new EbayItemInternationalShippingServiceOptions[0];
                }

                List<EbayItemInternationalShippingServiceOptions> internationalShippingServiceOptions;

                //国际物流定制
                if (_spTemplateViewModel.Template.InternationalShippingServiceOption.Length < 5)
                {
                    // A Flat type adds one blank option and returns at once, so the Calculated
                    // block below cannot also add a row. Any type other than Flat or Calculated
                    // adds nothing, and neither block adds a row once the array holds 5 entries.
                    if (internationalShippingType == EbayShippingTypeCode.Flat.ToString())
                    {
                        EbayItemInternationalShippingServiceOptions itemServiceOptions = new EbayItemInternationalShippingServiceOptions();

                        // Arrays have a fixed length, so the row is added to a list copy and a new
                        // array is stored back on the template.
                        internationalShippingServiceOptions = _spTemplateViewModel.Template.InternationalShippingServiceOption.ToList();
                        internationalShippingServiceOptions.Add(itemServiceOptions);

                        _spTemplateViewModel.Template.InternationalShippingServiceOption = internationalShippingServiceOptions.ToArray();
                        return;
                    }
                }

                //国际物流计算运费
                if (_spTemplateViewModel.Template.InternationalShippingServiceOption.Length < 5)
                {
                    if (internationalShippingType == EbayShippingTypeCode.Calculated.ToString())
                    {
                        EbayItemInternationalShippingServiceOptions itemServiceOptions = new EbayItemInternationalShippingServiceOptions();

                        internationalShippingServiceOptions = _spTemplateViewModel.Template.InternationalShippingServiceOption.ToList();
                        internationalShippingServiceOptions.Add(itemServiceOptions);

                        _spTemplateViewModel.Template.InternationalShippingServiceOption = internationalShippingServiceOptions.ToArray();
                        
                    }
                }
            }

        }

        /// <summary>
        /// 删除物流项
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void Remove_ShippingService_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink bt = sender as Hyperlink;
            if (bt != null)
            {
                // The Tag holds the row's option object. If the cast yields null, Remove finds
                // nothing to take out and the array is rebuilt unchanged.
                EbayItemShippingServiceOptions ebayItemShippingServiceOptions = bt.Tag as EbayItemShippingServiceOptions;

                List<EbayItemShippingServiceOptions> ebayItemShippingServiceOptionsList = _spTemplateViewModel.Template.ShippingServiceOptions.ToList();
                ebayItemShippingServiceOptionsList.Remove(ebayItemShippingServiceOptions);
                // ShippingServiceCount is updated from the shortened list, so the shown count
                // follows the removal.
                _spTemplateViewModel.Template.ShippingServiceOptions = ebayItemShippingServiceOptionsList.ToArray();

                //删除后刷新物流方式显示
                _spTemplateViewModel.ShippingServiceCount = ebayItemShippingServiceOptionsList.Count();
                //选择进运输模式
                SelectShippingTypeValuation();
            }

        }

        /// <summary>
        /// 删除全球物流项目
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void Remove_InternationShippingService_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink bt = sender as Hyperlink;
            if (bt != null)
            {
                EbayItemInternationalShippingServiceOptions ebayItemInternationalShippingServiceOptions = bt.Tag as EbayItemInternationalShippingServiceOptions;

                List<EbayItemInternationalShippingServiceOptions> ebayItemInternationalShippingServiceOptionsList = _spTemplateViewModel.Template.InternationalShippingServiceOption.ToList();
                ebayItemInternationalShippingServiceOptionsList.Remove(ebayItemInternationalShippingServiceOptions);
                // Unlike the domestic removal, no count is updated here. The shipping type is
                // still recomputed.
                _spTemplateViewModel.Template.InternationalShippingServiceOption = ebayItemInternationalShippingServiceOptionsList.ToArray();

                //选择进运输模式
                SelectShippingTypeValuation();
            }
        }
          
        /// <summary>
        /// 增加物流项
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void Add_ShippingService(object sender, RoutedEventArgs e)
        {
            // The limit check below allows at most 5 domestic rows. With 4 rows a fifth is added;
            // with 5 rows the click does nothing.
            if (_spTemplateViewModel.Template != null && inlandShippingType != null)
            {
                if (_spTemplateViewModel.Template.ShippingServiceOptions == null)
                {
                    _spTemplateViewModel.Template.ShippingServiceOptions = new EbayItemShippingServiceOptions[0];
                }

                //国内物流方式添加
                if (_spTemplateViewModel.Template.ShippingServiceOptions.Length < 5)
                {
                    var shipList = _spTemplateViewModel.Template.ShippingServiceOptions.ToList();

                    EbayItemShippingServiceOptions ebayItemShip = new EbayItemShippingServiceOptions(); 

                    shipList.Add(ebayItemShip);

                    // The count is set before the new array is stored on the template.
                    _spTemplateViewModel.ShippingServiceCount = shipList.Count();

                    _spTemplateViewModel.Template.ShippingServiceOptions = shipList.ToArray();
                }
            }
        }

        /// <summary>
        /// 添加或移除运送地
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void ShippingLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The ListBox's Tag is the international option whose ship-to locations this list
            // edits.
            var location = (sender as ListBox).Tag as EbayItemInternationalShippingServiceOptions;
            if (location.ShipToLocation == null) location.ShipToLocation = new EbayShippingLocationDetails[0];

            var locationList = location.ShipToLocation.ToList();

            //添加运送地
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used, and it is skipped when a location with the
                // same ShippingLocation text is already in the list.
                if (!locationList.Select(val => val.ShippingLocation).Contains(((EbayShippingLocationDetails)e.AddedItems[0]).ShippingLocation))
                {
                    locationList.Add((EbayShippingLocationDetails)e.AddedItems[0]);
                }
            }
            //移除运送地
            else if (e.RemovedItems.Count > 0 && e.RemovedItems.Count < 2)
            {
                // Runs only when exactly one item was removed. A change that removes two or more
                // at once leaves the list unchanged.
                locationList.Remove((EbayShippingLocationDetails)e.RemovedItems[0]);
            }

            // The rebuilt array replaces the option's ship-to locations even when nothing was
            // added or removed.
            location.ShipToLocation = locationList.ToArray();
        }

        /// <summary>
        /// 全球物流的运送地添加
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void GlobalShipping_Checked(object sender, RoutedEventArgs e)
        {
            // Checking replaces every ship-to location of the tagged option with one entry named
            // by the checkbox's content. Unchecking clears them to an empty array.
            CheckBox cb = (CheckBox)sender;
            (cb.Tag as EbayItemInternationalShippingServiceOptions).ShipToLocation = new EbayShippingLocationDetails[] { new EbayShippingLocationDetails() { ShippingLocation = cb.Content.ToString() } };
        }

        /// <summary>
        /// 全球物流的运送地移除
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void GlobalShipping_Unchecked(object sender, RoutedEventArgs e)
        {
            (((CheckBox)sender).Tag as EbayItemInternationalShippingServiceOptions).ShipToLocation = new EbayShippingLocationDetails[0];
        }


        /// <summary>
        /// 鼠标按下触发-标记为人工选择运送方式
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void internationalShipping_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the next type selection change as user-made, which is then allowed to reset
            // the service rows.
            manMadeTrigger = true;
        }
        
        /// <summary>
        /// 国内物流选择
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void ShippingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type string is stored before the null check, so the selected type is kept even
            // when no eBay details are loaded yet.
            inlandShippingType = ((ComboBox)sender).SelectedValue.ToString();
            if (_spTemplateViewModel.EBayDetails == null) return;

            // Offers domestic services that are valid for the selling flow, not international,
            // with an ID below 50000, and that support the chosen type. The string is parsed back
            // into EbayShippingTypeCode to compare.
            var va = _spTemplateViewModel.EBayDetails.ShippingServiceDetails.Where(sp => sp.ValidForSellingFlow == true && sp.InternationalService == false && sp.ShippingServiceID < 50000 && sp.ServiceType.ToList().Contains((EbayShippingTypeCode)System.Enum.Parse(typeof(EbayShippingTypeCode), inlandShippingType)));
            _spTemplateViewModel.ShippingService = va.ToArray();

            //物流或运价 
            if (manMadeTrigger || ((ComboBox)sender).IsFocused)
            {
                // Existing domestic rows are dropped. The null check that follows then always
                // passes, so exactly one blank row is added for the new type.
                _spTemplateViewModel.Template.ShippingServiceOptions = null;
                if (_spTemplateViewModel.Template.ShippingServiceOptions == null || _spTemplateViewModel.Template.ShippingServiceOptions.Length == 0)
                {
                    // Reuses the add handler, which needs inlandShippingType, and that was set
                    // above.
                    Add_ShippingService(this, new RoutedEventArgs());
                }

                //选择进运输模式
                SelectShippingTypeValuation();

                // Cleared so that a later selection change made without focus or a mouse press
                // keeps the current rows.
                manMadeTrigger = false;
            }
        }

        /// <summary>
        /// 选择国际物流否则用户自定义
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void InternationalShippingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo's items are key/value pairs of type code and display text, and the enum
            // name of the key becomes the international type string.
            var selectItem = (sender as ComboBox).SelectedItem as KeyValuePair<EbayShippingTypeCode, string>?;
            this.internationalShippingType = selectItem.Value.Key.ToString();
            if (_spTemplateViewModel.EBayDetails == null || _spTemplateViewModel.EBayDetails.ShippingServiceDetails == null) return;

            // Matches the domestic filter with opposite rules: international services with an ID
            // above 50000. An ID of exactly 50000 appears in neither list.
            var se = _spTemplateViewModel.EBayDetails.ShippingServiceDetails.Where(sp => sp.ValidForSellingFlow == true && sp.InternationalService == true && sp.ShippingServiceID > 50000 && sp.ServiceType.ToList().Contains((EbayShippingTypeCode)System.Enum.Parse(typeof(EbayShippingTypeCode), internationalShippingType)));
            
            // Here the type is recomputed on every change. The domestic handler recomputes it only
            // on a user-made change.
            _spTemplateViewModel.InternationShippingService = se.ToArray();

            //选择进运输模式
            SelectShippingTypeValuation();

            //物流或运价
            if (manMadeTrigger || ((ComboBox)sender).IsFocused)
            {
                // A user-made change replaces all international rows with one blank option,
                // whatever the count was.
                _spTemplateViewModel.Template.InternationalShippingServiceOption = new EbayItemInternationalShippingServiceOptions[] { new EbayItemInternationalShippingServiceOptions() { } };

                manMadeTrigger = false;
            }
        }

        /// <summary>
        /// 选择进运输模式
        /// </summary>
        public void SelectShippingTypeValuation()//SP邮费计算
        {          
            // Compares the two stored type strings. A combination not matched below, including
            // when either is still null, leaves ShippingType unchanged.
            if (_spTemplateViewModel.Template == null) return;

            // Both sides equal to "Flat" gives Flat, and both equal to "Calculated" gives
            // Calculated.
            if (inlandShippingType == internationalShippingType && inlandShippingType == "Flat")
            {
                _spTemplateViewModel.Template.ShippingType = EbayShippingTypeCode.Flat;
                return;
            }

            if (inlandShippingType == internationalShippingType && inlandShippingType == "Calculated")
            {
                _spTemplateViewModel.Template.ShippingType = EbayShippingTypeCode.Calculated;
                return;
            }

            // Mixed types pick the combined code. For example, inland "Calculated" with
            // international "Flat" gives CalculatedDomesticFlatInternational.
            if (internationalShippingType == "Flat" && inlandShippingType == "Calculated")
            {
                _spTemplateViewModel.Template.ShippingType = EbayShippingTypeCode.CalculatedDomesticFlatInternational;
                return;
            }

            if (internationalShippingType == "Calculated" && inlandShippingType == "Flat")
            {
                _spTemplateViewModel.Template.ShippingType = EbayShippingTypeCode.FlatDomesticCalculatedInternational;
            }
        }


        //不包括的国家
        private void Exclude_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //获取当前选择的标签
            if (((ComboBoxItem)((ComboBox)sender).SelectedValue).Content.ToString() == "自定义")
            {
                // Opens the country-exclusion dialog with the loaded eBay details. The excluded
                // locations are stored only when the dialog returns true.
                ExcludeCountry ddw = new ExcludeCountry(_spTemplateViewModel.EBayDetails);
                bool? result = ddw.ShowDialog();
                if (result == true)
                {
                    _spTemplateViewModel.Template.ExcludeShipToLocation = ddw.ExclCountrys;
                }
            }
            else
            {
                if (_spTemplateViewModel.Template != null)
                {
                    // Any option other than the custom one clears the excluded locations on both
                    // the view model and the template.
                    _spTemplateViewModel.ExcludeShippingLocation = null;
                }
                //设置不发货地区为无
                _spTemplateViewModel.Template.ExcludeShipToLocation = null;
            }
        }

        /// <summary>
        /// 添加或更新模版
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void TemplateSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace Error string on the template means it is valid. Otherwise the
            // Error text is shown and nothing is saved.
            if (String.IsNullOrWhiteSpace(_spTemplateViewModel.Template.Error))
            {
                // A template that already has a sequence ID is modified after a yes/no
                // confirmation. One without an ID is added directly.
                if (_spTemplateViewModel.Template.TemplateSeqID!=null && _spTemplateViewModel.Template.TemplateSeqID.HasValue)
                {

                    if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo(lang.DetermineModify, this))
                    {
                        ModifyShipPingTemplate(_spTemplateViewModel.Template);
                    }
                }
                else
                {
                    AddShippingTemlate(_spTemplateViewModel.Template);                    
                }
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(_spTemplateViewModel.Template.Error);
            }
        }

        /// <summary>
        /// 关闭物流模板窗体
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void TemplateSaveAs_Click(object sender, RoutedEventArgs e)
        {            
            this.Close();
        }

        /// <summary>
        /// 添加模板函数
        /// </summary>
        /// <param name="template">The template.</param>
        private void AddShippingTemlate(JSON.GTA.Ebay.Entity.ShipPingTemplate template)
        {
            ExecSaveTemlate(template);
        }

        /// <summary>
        /// 修改模板函数
        /// </summary>
        /// <param name="template">The template.</param>
        private void ModifyShipPingTemplate(JSON.GTA.Ebay.Entity.ShipPingTemplate template)
        {
            // Passes the view model's modify method, the template and the shared callback to
            // ThreadProxy.Execute, so both save paths end in ExecSaveTemlateCallback.
            ThreadProxy.Execute<JSON.GTA.Ebay.Entity.ShipPingTemplate, bool>(_spTemplateViewModel.ModifyShipPingTemplate, template, ExecSaveTemlateCallback, null);
        }

        /// <summary>
        /// 执行添加或修改方法
        /// </summary>
        /// <param name="template">The template.</param>
        private void ExecSaveTemlate(JSON.GTA.Ebay.Entity.ShipPingTemplate template)
        {                            
            // Same as the modify path, except the view model's add method is passed.
            ThreadProxy.Execute<JSON.GTA.Ebay.Entity.ShipPingTemplate, bool>(_spTemplateViewModel.AddShipPingTemplate, template, ExecSaveTemlateCallback, null);
        }

        /// <summary>
        /// 执行添加或修改模板出错回调函数
        /// </summary>
        /// <param name="result">The result.</param>
        private void ExecSaveTemlateCallback(ThreadProxyCallbackResult result)
        {
            // On error the message is shown and the window stays open, so the user can correct the
            // template and save again.
            if (result.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            // The window closes only after a save that reports no error.
            this.Close();
        }

        /// <summary>
        /// Shows an error message like ExecSaveTemlateCallback does, but never closes the window.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
