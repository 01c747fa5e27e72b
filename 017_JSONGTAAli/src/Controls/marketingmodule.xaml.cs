/*
 * Shows the current shop's marketing modules in a dialog and lets the user add, edit, delete and
 * preview them, link them to products, and pick modules whose HTML goes back to the caller. A
 * private ViewModel starts loading the list in the background when it is built. It holds the
 * MarketingModuleBLL that the handlers use and exposes Datas, IsWaiting and WaitMessage for
 * binding. Slow work runs through ThreadProxy.Execute with a callback that clears IsWaiting and
 * shows any error. Outside main-window mode, OK or a left double-click builds HTML for one or two
 * selected modules, stores it in ResultHtml and closes with DialogResult true.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Editor.View;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 营销模块管理主窗体
    /// </summary>
    public partial class MarketingModule : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// When true, the window acts as a standalone manager: the reference button is hidden and
        /// double-clicking a row does not confirm a selection.
        /// </summary>
        private bool isMainWindow;
        private ViewModel _viewModel;
        #region 构造函数
        public MarketingModule(bool isMainWindow = false)
        {
            this.InitializeComponent();
            this.isMainWindow = isMainWindow;
            if (isMainWindow)
            {
                this.btnReference.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Creating the ViewModel starts the background load, and the same instance is kept in
            // _viewModel so handlers can reach its MarketingBll and wait state.
            this.DataContext = _viewModel = new ViewModel(this);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取用户当前选择的项目
        /// </summary>
        public IEnumerable<MarketingModuleBaseInfo> SelectionItems
        {
            get
            {
                // OfType filters the untyped SelectedItems down to module entries and skips
                // anything else, and the filtering only runs when the caller enumerates the
                // result.
                return this.listView.SelectedItems.OfType<MarketingModuleBaseInfo>();
            }
        }
        /// <summary>
        /// 获取生成后的html数据
        /// </summary>
        public string ResultHtml { get; set; }
        #endregion

        #region 事件执行函数
        /// <summary>
        /// Called on a worker thread through ThreadProxy from OK_Click. For each item it loads the
        /// full detail by MarketingID and appends the BLL-generated HTML, so two selected modules
        /// give their two fragments joined in the order the sequence yields them, and an empty
        /// sequence gives an empty string.
        /// </summary>
        public string CreateModuleHtml(IEnumerable<MarketingModuleBaseInfo> selectItems)
        {
            string result = string.Empty;
            foreach (var item in selectItems)
            {
                MarketingModuleDetail detail = this._viewModel.MarketingBll.GetMarketingModuleDetail(item.MarketingID);
                result = result + _viewModel.MarketingBll.CreateModuleHtml(detail, false, false);
            }
            return result;
        }
        #endregion

        #region 回调函数
        /// <summary>
        /// Completion handler for the build started in OK_Click. On error it shows the message and
        /// leaves the dialog open; otherwise it stores the HTML in ResultHtml before setting
        /// DialogResult, which closes the window, so callers read ResultHtml after ShowDialog
        /// returns true.
        /// </summary>
        private void CreateModuleHtmlCallBackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            ResultHtml = obj.Result as string;
            this.DialogResult = true;
        }
        #endregion

        #region 事件
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The selection count picks one of three cases: zero shows a prompt, one or two start
            // generation, and three or more show the limit message; for example, with 3 rows
            // selected the else branch runs and nothing is generated.
            int i = listView.SelectedItems.Count;
            if (i <= 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectWedgetMessage);
                return;
            }
            if (i <= 2)
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在生成模块,请等待...";
                ThreadProxy.Execute<IEnumerable<MarketingModuleBaseInfo>, string>(CreateModuleHtml, this.SelectionItems, CreateModuleHtmlCallBackMethod);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.DetailModuleCountThan2Message);
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// Opens the add dialog with a null entity and reloads the list only when the dialog
        /// returns true.
        /// </summary>
        private void AddMarketingModule_Click(object sender, RoutedEventArgs e)
        {
            MarketingModuleAdd window = new MarketingModuleAdd(null);
            window.Owner = Window.GetWindow(this);
            if (window.ShowDialog().Value)
            {
                _viewModel.LoadData();
            }
        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Each row's hyperlink carries its module in Tag, which tells the handler which row
            // was clicked.
            MarketingModuleBaseInfo moduleEntity = (e.Source as Hyperlink).Tag as MarketingModuleBaseInfo;
            MarketingModuleAdd window = new MarketingModuleAdd(moduleEntity);
            window.Title = "修改 - 营销模块";
            window.Owner = Window.GetWindow(this);
            if (window.ShowDialog().Value)
            {
                _viewModel.LoadData();
            }
        }
        private void Del_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation, showing how many products use the module, then decides
            // whether a language choice is needed before deleting on a worker thread.
            bool IsCondirm = false;
            MarketingModuleBaseInfo module = (e.Source as Hyperlink).Tag as MarketingModuleBaseInfo;
            if (MessageBoxHelper.ConfirmYesNo(string.Format("{0}个产品使用,确认删除模块及产品关联的模块信息？", module.RelationCount), null))
            {
                IsCondirm = true;
            }
            if (IsCondirm)
            {
                var isMultilin = false;
                Locale[] localeList = AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.INITSHOPLANGSET).Datas;
                Locale[] productLanguagesList = AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.SELECTEDLANGIDS).Datas;
                bool localeBool = true;
                // The language dialog is skipped only when the shop's initial language list is a
                // single en_US entry and the selected product languages are a single entry whose
                // integer value is 0; any other setup leaves localeBool true.
                if (localeList.Length == 1 && localeList[0].ToString()=="en_US" && productLanguagesList.Length == 1 && (int)productLanguagesList[0] == 0) {
                    localeBool = false;
                }
                if (localeBool)
                {
                    // Only modules linked to products ask for a language choice. The dialog's
                    // isMultilin is passed on to deletion, and closing it without isRelease
                    // cancels the delete before any wait state is set.
                    if (module.RelationCount > 0)
                    {
                        var window = new ProductLanguagesSelect();
                        window.ShowDialog();
                        isMultilin = window.isMultilin;
                        if (!window.isRelease)
                        {
                            return;
                        }
                    }
                }
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "执行" + module.ModuleNmae + "模块删除操作...";
                // DelModule runs in the background with the module and the language flag, and
                // DefaultCallBackMethod clears the wait overlay and reports errors.
                JSON.GTA.Utilities.ThreadProxy.Execute<MarketingModuleBaseInfo, bool>(_viewModel.DelModule, module, isMultilin, _viewModel.DefaultCallBackMethod);
            }
        }
        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            MarketingModuleBaseInfo moduleEntity = (e.Source as Hyperlink).Tag as MarketingModuleBaseInfo;
            // GetPreviewHtml sets the wait state itself on the worker thread, and the callback
            // opens the preview only when the HTML is not blank.
            ThreadProxy.Execute<long, string>(_viewModel.GetPreviewHtml, moduleEntity.MarketingID, _viewModel.GetMarketingModuleDetailCallBackMethod);
        }
        private void ProductRelation_Click(object sender, RoutedEventArgs e)
        {
            MarketingModuleBaseInfo moduleEntity = (e.Source as Hyperlink).Tag as MarketingModuleBaseInfo;
            // The module detail is loaded on the UI thread before the relation window opens.
            MarketingProductRelation window
                = new MarketingProductRelation(_viewModel.MarketingBll.GetMarketingModuleDetail(moduleEntity.MarketingID));
            window.Title = moduleEntity.ModuleNmae + " - 模块关联产品";
            window.Owner = this;
            var temp = window.ShowDialog();
            // The list is reloaded whenever ShowDialog returns a value, whether true or false,
            // whereas the add and edit handlers reload only on true.
            if (temp.HasValue)
            {
                _viewModel.LoadData();
            }
        }
        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // In main-window mode a double-click does nothing; otherwise a left double-click acts
            // like OK, including its one-or-two selection check.
            if (isMainWindow)
            {
                return;
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                OK_Click(sender, e);
            }
        }
        #endregion
        #region ViewModel
        /// <summary>
        /// Binding source for the window that holds the BLL, the module list and the wait-overlay
        /// state, and that supplies the worker methods and callbacks the window passes to
        /// ThreadProxy.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public MarketingModuleBLL MarketingBll;
            private Window _window;
            /// <summary>
            /// Backs the explicit PropertyChanged accessors; NonSerialized keeps subscribers out of
            /// any serialization of the view model.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private System.Collections.ObjectModel.ObservableCollection<MarketingModuleBaseInfo> _datas;
            #region ViewModel构造函数
            public ViewModel(Window window)
            {
                _window = window;
                // The wait state is set before the load starts so the overlay shows until
                // DefaultCallBackMethod clears it.
                IsWaiting = true;
                WaitMessage = "正在读取数据...";
                JSON.GTA.Utilities.ThreadProxy.Execute(LoadData, DefaultCallBackMethod);
            }
            #endregion

            #region -- INotifyPropertyChanged 成员 --
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            #region -- 属性 --

            public System.Collections.ObjectModel.ObservableCollection<MarketingModuleBaseInfo> Datas
            {
                get { return this._datas; }
                set
                {
                    // Each setter raises PropertyChanged only when the value actually changes,
                    // which avoids redundant binding refreshes.
                    if (this._datas != value)
                    {
                        this._datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }
            #region 属性绑定
            private bool _isWaiting;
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
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            private string _waitMessage;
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
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }
            #endregion
            #endregion
            #region 公共方法
            public void LoadData()
            {
                // Re-creates the BLL for AppContext.CurrentShop on every call, then replaces Datas
                // with a new collection sorted by newest UpdateTime first. A null list gives an
                // empty collection, so after a load Datas is never null.
                this.MarketingBll = MarketingModuleBLL.CreateInstances(AppContext.CurrentShop);
                List<MarketingModuleBaseInfo> list = MarketingBll.GetMarketingModuleBaseInfoList();
                if (list != null)
                {
                    var result = list.OrderByDescending(o => o.UpdateTime);
                    this.Datas = new System.Collections.ObjectModel.ObservableCollection<MarketingModuleBaseInfo>(result);
                }
                else
                {
                    this.Datas = new System.Collections.ObjectModel.ObservableCollection<MarketingModuleBaseInfo>();
                }
            }
            public string GetPreviewHtml(long moduleId)
            {
                // Sets the wait state from the calling thread, which here is the ThreadProxy
                // worker; a missing detail gives an empty string, which the callback treats as
                // nothing to preview.
                IsWaiting = true;
                WaitMessage = "正在生成产品数据...";
                MarketingModuleDetail detail = MarketingBll.GetMarketingModuleDetail(moduleId);
                string result = string.Empty;
                if (detail != null)
                {
                    result = MarketingBll.CreateHtml(detail);
                }
                return result;
            }
            public void DelModule(MarketingModuleBaseInfo module, bool isMultilin)
            {
                MarketingModuleDetail moduleDetail = this.MarketingBll.GetMarketingModuleDetail(module.MarketingID);
                //检验是否有产品使用 如果有执行平台删除指令
                if (moduleDetail.MarketingID <= 0)
                {
                    LoadData();
                    return;
                }
                List<MarketingModuleProductRelation> productRelations = this.MarketingBll.GetProductRelationList(moduleDetail.MarketingID);
                if (productRelations != null && productRelations.Count > 0)
                {
                    // Each product relation is removed online first, and only when that succeeds
                    // are the local product data updated and the relation row deleted, so products
                    // that fail keep their relation.
                    foreach (var item in productRelations)
                    {
                        if (MarketingBll.DelOnlineProductMarketingModule(moduleDetail, item, isMultilin))
                        {
                            MarketingBll.LoacalProductMarketingModule(moduleDetail, item, true);
                            MarketingBll.DelProductRelation(item.MarketingID, item.ProductID);
                        }
                    }
                    // The module is deleted only if re-reading the relations gives exactly zero; a
                    // null list or any failed online removal keeps it. For example, 3 relations
                    // with 1 failure leave 1 relation, and the module stays.
                    if (this.MarketingBll.GetProductRelationList(module.MarketingID)?.Count == 0)
                    {
                        this.MarketingBll.DelMarketingModule(moduleDetail.MarketingID);
                    }
                }
                else
                {
                    // With no relations, the module is deleted directly without any online step.
                    MarketingBll.DelMarketingModule(moduleDetail.MarketingID);
                }
                LoadData();
            }
            /// <summary>
            /// Shared completion handler: it clears the overlay and shows the error message if the
            /// background call failed.
            /// </summary>
            public void DefaultCallBackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            }
            public void GetMarketingModuleDetailCallBackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                string html = obj.Result as string;
                if (!string.IsNullOrWhiteSpace(html))
                {
                    var window = new JSON.GTA.ControlLibrary.DetailsTemplate.Preveiw(html);
                    // The preview is owned by the window found for _window and opens at a fixed
                    // height of 768.
                    window.Owner = Window.GetWindow(_window); window.Height = 768;
                    window.ShowDialog();
                }
            }
            #endregion
        }
        #endregion
    }
}
