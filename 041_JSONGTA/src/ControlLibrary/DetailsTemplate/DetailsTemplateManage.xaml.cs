/*
 * Window that lists a shop's detail-description templates from the OnlineServerDatas object for
 * that shop and offers add, edit, delete, pick and show/hide actions. Add and edit open
 * DetailsTemplateAdd and pass it the GetTemplate delegate supplied by the caller, and a confirmed
 * add reloads the list. Delete runs through ThreadProxy while the nested view model shows a
 * waiting message, and CallbackMethod clears it and reports the outcome. Picking a template stores
 * it in TemplateData and closes with true. The show/hide action saves the chosen template ids and
 * reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using JSON.GTA.DetailsTemplate;

namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    using TemplateType = JSON.GTA.DetailsTemplate.TemplateType;

    /// <summary>
    /// DetailsTemplateManage.xaml 的交互逻辑
    /// </summary>
    public partial class DetailsTemplateManage : BaseWindow
    {
        #region Fields

        private ViewModel viewModel;

        #endregion

        #region Constructors

        public DetailsTemplateManage(OnlineShop shop)
        {
            InitializeComponent();

            // One instance serves both as the binding source and for code-behind, so setting
            // IsWaiting or WaitMessage here updates the bound UI.
            this.DataContext = this.viewModel = new ViewModel(shop);
        }
        #endregion

        #region Methods

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // GetTemplate is passed as it currently stands, so the owner must assign it before the
            // user clicks Add.
            var window = new DetailsTemplateAdd(viewModel.Shop)
            {
                GetTemplate = GetTemplate
            };
            if (window.ShowDialog() == true)
            {
                // The list is reloaded only when the add dialog returns true.
                viewModel.onlineServerDatas.OnDetailsDatas();
            }
        }

        private void delete_click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its template in Tag; MemberId 0 marks a system template,
            // which cannot be deleted.
            var button = (sender as ImageButton).Tag as GtaTemplateInfo;
            if (button.MemberId != 0)
            {
                if (MessageBoxHelper.ConfirmYesNo("确实移除该模版吗?"))
                {
                    this.viewModel.IsWaiting = true;
                    this.viewModel.WaitMessage = "正在删除....";


                    // Deletes by template Id off the UI thread; the string "删除" becomes the
                    // callback's Tag and is reused in the success message.
                    ThreadProxy.Execute<int>(viewModel.onlineServerDatas.Delete, button.Id, this.CallbackMethod, "删除");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("系统模版不支持删除");
            }
        }

        /// <summary>
        /// Runs when the ThreadProxy call finishes and clears the waiting state first, so the
        /// overlay disappears on both error and success.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.viewModel.IsWaiting = false;
            this.viewModel.WaitMessage = string.Empty;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);

                return;
            }

            // For example, a delete whose Tag is "删除" shows "删除成功".
            MessageBoxHelper.ShowMessage(string.Format("{0}成功", obj.Tag.ToString()));
        }

        private void edit_click(object sender, RoutedEventArgs e)
        {
            // User templates are edited in place. A system template (MemberId 0) opens as a new
            // GtaTemplateInfo that carries only its TemContext, leaving its Id and MemberId
            // behind.
            var button = (sender as Button).Tag as GtaTemplateInfo;
            if (button.MemberId != 0)
            {
                var window = new DetailsTemplateAdd(viewModel.Shop, button)
                {
                    GetTemplate = GetTemplate
                };
                window.ShowDialog();
            }
            else
            {
                var window = new DetailsTemplateAdd(viewModel.Shop, new GtaTemplateInfo() { TemContext = button.TemContext })
                {
                    GetTemplate = GetTemplate
                };
                window.ShowDialog();
            }

        }

        /// <summary>
        /// quote_click sets this just before closing with true, and the caller reads it after
        /// ShowDialog returns.
        /// </summary>
        public GtaTemplateInfo TemplateData
        {
            set;
            get;
        }

        private void quote_click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            TemplateData = button.Tag as GtaTemplateInfo;

            // Setting DialogResult on a window shown with ShowDialog also closes it.
            this.DialogResult = true;
        }

        private void dispaly_click(object sender, RoutedEventArgs e)
        {
            // The settings dialog opens only when IsEmptyAndGreaterThanZero accepts the loaded
            // template list; otherwise the click does nothing.
            if (viewModel.onlineServerDatas.DetailsDatas.IsEmptyAndGreaterThanZero())
            {
                ObservableCollection<GtaTemplateInfo> list = new ObservableCollection<GtaTemplateInfo>(viewModel.onlineServerDatas.DetailsDatas);

                ObservableCollection<GtaTemplateInfo> inittemaplist = new ObservableCollection<GtaTemplateInfo>();

                // Saved ids decide which templates start checked. For example, with templates 1, 2
                // and 3 and saved ids {2}, only template 2 starts checked; with no saved ids, all
                // of them start checked.
                int[] ids = viewModel.onlineServerDatas.GetDisplaySetting();

                if (ids.IsEmptyAndGreaterThanZero())
                {
                    inittemaplist = new ObservableCollection<GtaTemplateInfo>(list.Where(u => ids.Contains(u.Id)));
                }
                else
                {
                    inittemaplist = list;
                }

                // A null result is treated as cancel, so nothing is saved and no message is shown.
                // A non-null result that fails the check gets the "cannot be empty" message
                // instead.
                List<GtaTemplateInfo> tempResult = ShowHideConfig.ShowDialog("详情描述模板", list, inittemaplist, this, false);

                if (tempResult.IsEmptyAndGreaterThanZero())
                {
                    // The ids are saved before the reload, so the reload can apply the new display
                    // setting.
                    viewModel.onlineServerDatas.SaveDisplaySetting(tempResult.Select(i => i.Id).ToArray());

                    viewModel.onlineServerDatas.OnDetailsDatas();
                }
                else
                {
                    if (tempResult != null)
                    {
                        MessageBoxHelper.ShowMessage("模版显示设置不能为空");
                    }
                }
            }
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Holds the shop, its OnlineServerDatas and the waiting-overlay state; it raises
        /// PropertyChanged only for IsWaiting and WaitMessage.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {

            #region Events

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            #endregion

            #region Fields

            /// <summary>
            /// NonSerialized keeps the subscribed handlers out of any serialization of the view
            /// model.
            /// </summary>
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

            private bool _isWaiting;

            private string _waitMessage;

            #endregion

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public OnlineShop Shop;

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
                        OnPropertyChanged("IsWaiting");

                        // Leaving the waiting state also clears the message, so callers only need
                        // to reset IsWaiting.
                        if (!_isWaiting)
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
                    return _waitMessage;
                }
                set
                {
                    // Assigning an equal string raises no change event.
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public OnlineServerDatas onlineServerDatas
            {
                get;
                set;
            }

            public ViewModel(OnlineShop shop)
            {
                this.Shop = shop;
                // EnsureInstance supplies the data object for this shop, and every action in the
                // window reads from and writes to it.
                onlineServerDatas = OnlineServerDatas.EnsureInstance(Shop);
            }
        }
        #endregion

        /// <summary>
        /// Passed unchanged to every DetailsTemplateAdd window opened from here; the owner must set
        /// it before Add or Edit is used.
        /// </summary>
        public Func<TemplateType, Template, Template> GetTemplate;
    }
}
