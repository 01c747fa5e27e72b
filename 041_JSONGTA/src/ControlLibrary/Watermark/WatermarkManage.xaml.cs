/*
 * Lists watermark templates for a shop and lets the user add, edit, copy, delete and configure
 * them. Depending on the constructor flag the list shows either WatermarlTemplatDatas or items
 * built by WatermarlTemplat.CreateDatas from Datas, both read from the WatermarkTemplateDatasBLL
 * held by WatermarkManageViewModel, and the same rebinding is repeated after each successful add,
 * edit or delete. Edit and single delete first run IsTask through ThreadProxy, which checks for
 * linked timed watermark tasks and may ask for confirmation; deletes run through ThreadProxy with
 * DeleteCallbackMethod lowering the wait state and reporting the outcome.
 */
namespace JSON.GTA.ControlLibrary.Watermark
{
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.BLL;
    using JSON.GTA.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using JSON.GTA.WatermarkTemplate;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public partial class WatermarkManage : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and used as DataContext; it supplies the shop, the template
        /// and task data objects, and the wait state the view binds to.
        /// </summary>
        private WatermarkManageViewModel viewModel;
        /// <summary>
        /// Chooses the list source and whether the _marketingWatermark element is shown; every
        /// refresh path reads it.
        /// </summary>
        private bool IsMarketingWatermark;
        
        public WatermarkManage(OnlineShop _shop,bool isMarketingWatermark = true)
        {
            this.IsMarketingWatermark = isMarketingWatermark;
            this.InitializeComponent();
            // The view model must exist before ItemsSource is set below, since both branches read
            // its _bll.
            this.DataContext = this.viewModel=new WatermarkManageViewModel(_shop);
            if (!isMarketingWatermark)
            {
                this._marketingWatermark.Visibility = System.Windows.Visibility.Collapsed;
                // Without the flag the marketing part is hidden and the list is rebuilt from Datas
                // through CreateDatas; with it the list binds to WatermarlTemplatDatas directly.
                this.listView.ItemsSource = WatermarlTemplat.CreateDatas(viewModel._bll.Datas);
            }
            else
            {
                this.listView.ItemsSource = viewModel._bll.WatermarlTemplatDatas;
            }
            
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true selects all; false or null
            // clears the selection.
            if (((CheckBox)sender).IsChecked == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var data = hyperlink.Tag as WatermarlTemplat;
            // IsTask runs first through ThreadProxy; only a true result leads on to the delete
            // confirmation, and the delete then runs through ThreadProxy again with
            // DeleteCallbackMethod.
            ThreadProxy.Execute<WatermarlTemplat, bool>(this.IsTask, data, (obj) =>
            {
              
                this.viewModel.IsWaiting = false;
                this.viewModel.WaitMessage = "";
                // An error from the task check is shown and nothing is deleted.
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                if (obj.Result.ToBoolean() == true)
                {
                    if (MessageBoxHelper.ConfirmYesNo("是否删除 " + data.TemplateName+ " 模版？", null))
                    {
                        this.viewModel.IsWaiting = true;
                        this.viewModel.WaitMessage = "正在删除.....";
                        ThreadProxy.Execute<WatermarlTemplat[]>(this.viewModel.Delete, new WatermarlTemplat[] { data }, this.DeleteCallbackMethod, null);
                    }
                }
            }, null);
        }

        /// <summary>
        /// Shared completion for single and multiple deletes: it clears the wait state, shows any
        /// error and stops, otherwise rebinds the list the same way as the constructor and reports
        /// success.
        /// </summary>
        private void DeleteCallbackMethod(ThreadProxyCallbackResult obj)
        {
             
            this.viewModel.IsWaiting = false;
            this.viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            if (!this.IsMarketingWatermark)
            {
                this._marketingWatermark.Visibility = System.Windows.Visibility.Collapsed;
                this.listView.ItemsSource = WatermarlTemplat.CreateDatas(viewModel._bll.Datas);
            }
            else
            {
                this.listView.ItemsSource = viewModel._bll.WatermarlTemplatDatas;
            }
              
            MessageBoxHelper.ShowMessage("删除成功");
          
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // AddWatermark opens with no record in either slot, which the edit and copy paths
            // fill; the list is rebound only when the dialog returns true.
            var result=new AddWatermark(this.viewModel.Shop,null,null).ShowDialog();
            if (result == true)
            {
                if (!this.IsMarketingWatermark)
                {
                    this._marketingWatermark.Visibility = System.Windows.Visibility.Collapsed;
                    this.listView.ItemsSource = WatermarlTemplat.CreateDatas(viewModel._bll.Datas);
                }
                else
                {
                    this.listView.ItemsSource = viewModel._bll.WatermarlTemplatDatas;
                }
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var data = hyperlink.Tag as WatermarlTemplat;
            ThreadProxy.Execute<WatermarlTemplat, bool>(this.IsTask, data,(obj) =>
            {
                this.viewModel.IsWaiting = false;
                this.viewModel.WaitMessage = "";
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                if (obj.Result.ToBoolean() == true)
                {
                    // Starts as true, but both branches below overwrite it with the dialog's
                    // result before the check.
                    bool? result = true;
                    // CaiNiao templates are edited in AddWatermark with the matching record from
                    // Datas; any other type goes to AddMarketingWatermark with the matching record
                    // from WatermarkDatas. Both lookups match on Id and yield null when no record
                    // has it.
                    if (data.WatermarkType == WatermarkTemplate.WatermarkType.CaiNiao)
                    {
                        var updateWindow = new AddWatermark(this.viewModel.Shop,
                        this.viewModel._bll.Datas.FirstOrDefault(o => o.Id == data.Id)
                        , null);
                        result = updateWindow.ShowDialog();
                    }
                    else
                    {
                        var marketingWatermark = new AddMarketingWatermark(this.viewModel._bll.WatermarkDatas.FirstOrDefault(o => o.Id == data.Id), null);
                        result = marketingWatermark.ShowDialog();
                    }
                   
                    if (result == true)
                    {
                        if (!this.IsMarketingWatermark)
                        {
                            this._marketingWatermark.Visibility = System.Windows.Visibility.Collapsed;
                            this.listView.ItemsSource = WatermarlTemplat.CreateDatas(viewModel._bll.Datas);
                        }
                        else
                        {
                            this.listView.ItemsSource = viewModel._bll.WatermarlTemplatDatas;
                        }
                    }
                }
            }, null);
            
        }
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var data = hyperlink.Tag as WatermarlTemplat;
            // Same type split as Update_Click, but the found record is passed in the slot that
            // Update_Click leaves null; the list is not rebound afterwards whatever the dialog
            // returns.
            if (data.WatermarkType == WatermarkTemplate.WatermarkType.CaiNiao)
            {
                new AddWatermark(this.viewModel.Shop, null, this.viewModel._bll.Datas.FirstOrDefault(o => o.Id == data.Id)).ShowDialog();
            }
            else
            {
                new AddMarketingWatermark(null, this.viewModel._bll.WatermarkDatas.FirstOrDefault(o => o.Id == data.Id)).ShowDialog();
            }
        }
        /// <summary>
        /// Returns true at once when GetWatermark reports no linked timed task for the template's
        /// Id and type; otherwise returns the user's answer to a yes/no prompt. Update_Click and
        /// Delete_Click run it through ThreadProxy and go on only on true.
        /// </summary>
        public bool IsTask(WatermarlTemplat setting)
        {        
            if (!this.viewModel._taskbll.GetWatermark(setting.Id,setting.WatermarkType))
                return true;
            return MessageBoxHelper.ConfirmYesNo("提示", "水印 "+setting.TemplateName.Trim() + " 有关联定时添加水印任务，修改后定时水印任务会—并修改，确认是否修改?",null );
        }

        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItems.Count>0)
            {
                // Every selected item is cast to WatermarlTemplat; the cast is deferred until
                // ToArray below, after the confirmation.
                var deleteData = this.listView.SelectedItems.Cast<WatermarlTemplat>();
                // Unlike the single delete, IsTask is not called; one general confirmation covers
                // all selected templates.
                if (MessageBoxHelper.ConfirmYesNo("提示", "有关联定时添加水印任务，删除后定时水印任务会—并修改，确认是否删除?", null))
                {
                    this.viewModel.IsWaiting = true;
                    this.viewModel.WaitMessage = "正在删除选中.....";
                    ThreadProxy.Execute<WatermarlTemplat[]>(this.viewModel.Delete, deleteData.ToArray(), this.DeleteCallbackMethod, null);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择删除的模板");
            }
        }

        private void defaultConfiguration_Click(object sender, RoutedEventArgs e)
        {
            // Opens the default watermark settings for the shop modally; nothing is refreshed
            // afterwards.
            var defaultWatermarkSetting = new DefaultWatermarkSetting(this.viewModel.Shop, true);
            defaultWatermarkSetting.ShowDialog();
        }

        private void Add1_Click(object sender, RoutedEventArgs e)
        {
            // Opens AddMarketingWatermark with both records null and rebinds the list only when
            // the dialog returns true.
            var result = new AddMarketingWatermark(null, null).ShowDialog();
            if (result == true)
            {
                if (!this.IsMarketingWatermark)
                {
                    this._marketingWatermark.Visibility = System.Windows.Visibility.Collapsed;
                    this.listView.ItemsSource = WatermarlTemplat.CreateDatas(viewModel._bll.Datas);
                }
                else
                {
                    this.listView.ItemsSource = viewModel._bll.WatermarlTemplatDatas;
                }
            }
        }
    }


    /// <summary>
    /// Holds the wait state bound by WatermarkManage, the shop, and the template and task data
    /// objects the window reads directly.
    /// </summary>
    public class WatermarkManageViewModel : INotifyPropertyChanged
    {
        private bool _isWaiting;
        private string _waitMessage;

        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                    // Lowering the wait flag also clears WaitMessage, so callers that set a
                    // message afterwards, as the window's callbacks do with an empty string,
                    // overwrite this null.
                    if (!this._isWaiting)
                    {
                        this.WaitMessage = null;
                    }
                }
            }
        }


        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        #region 绑定的属性

        public OnlineShop Shop;


        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        // Events
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value);
            }
            remove
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value);
            }
        }

        // Methods
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local before the null check so an unsubscribe in between
            // cannot cause a null call.
            PropertyChangedEventHandler changedEvent = this._propertyChanged;
            if (changedEvent != null)
            {
                changedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public WatermarkTemplateDatasBLL _bll { get; set; }

        public WatermarkTemplatTaskDataBLL _taskbll;
        #endregion
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_shop"></param>
        public WatermarkManageViewModel(OnlineShop _shop)
        {
            this.Shop = _shop;
            // Both data objects come from EnsureInstance; the task one is given the shop.
            this._bll = WatermarkTemplateDatasBLL.EnsureInstance();
            _taskbll = WatermarkTemplatTaskDataBLL.EnsureInstance(_shop);
        }

        public void Delete(WatermarlTemplat[] id)
        {
            // Passes the whole array through in one call; used both for the single delete and for
            // deleting all selected templates.
            this._bll.DeleteWatermarkSettings(id);
        }
    }
}
