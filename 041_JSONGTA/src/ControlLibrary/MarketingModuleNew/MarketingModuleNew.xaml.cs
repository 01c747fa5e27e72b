/*
 * Lists the marketing modules of one shop and runs the actions on them: add, edit, link products,
 * delete, preview, and build a module's HTML for the caller. Loading runs in the background
 * through ModuleInfo.LoadNewData, and the private ViewModel is the DataContext the list binds to.
 * Each row's hyperlink carries its module in Tag, and each click handler reads it from there. The
 * host assigns the SelectProduct_Click, RandomProduct, GetProductDatas and
 * LanguagesConfigurationShowDialog delegates, which are passed on to child dialogs or called
 * directly, so they should be set before the user acts. Quote_Click finishes by setting ResultHtml
 * and ModuleName and then DialogResult to true, which closes the window with a result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    /// <summary>
    /// MarketingModuleNew.xaml 的交互逻辑
    /// </summary>
    public partial class MarketingModuleNew
    {
        /// <summary>
        /// The one view model, created in the constructor; every handler takes ModuleInfo and
        /// CurrentShop from it and calls its LoadData to refresh the list.
        /// </summary>
        ViewModel viewModel;
        /// <summary>
        /// Host delegate taking a quantity and the candidate products and returning the chosen
        /// ones; passed to AddModuleNew as SelectProduct and run on a worker thread by
        /// Preview_Click.
        /// </summary>
        public Func<int, MarketingProductNew[], List<MarketingProductNew>> SelectProduct_Click; 
        public Func<int, MarketingProductNew[], List<MarketingProductNew>> RandomProduct;
        public Func<MarketingProductNew[]> GetProductDatas;
        /// <summary>
        /// Called with the number of related products; a null answer cancels a delete, true turns
        /// on multilingual deletion.
        /// </summary>
        public Func<int, bool?> LanguagesConfigurationShowDialog;

        public MarketingModuleNew(OnlineShop currentShop,MarketingModuleInfo moduleInfo,bool isReference=false)
        {
            InitializeComponent();
            // The ViewModel constructor starts LoadData at once, so loading begins before the
            // window is shown.
            DataContext = viewModel = new ViewModel(currentShop, moduleInfo, isReference);
        }

        /// <summary>
        /// Set by CreateModuleHtmlCallBackMethod just before DialogResult becomes true, so the
        /// caller reads it after ShowDialog returns.
        /// </summary>
        public string ResultHtml { get; set; }

        /// <summary>
        /// Holds the busy state, the loaded module list and the reference flag, and raises
        /// PropertyChanged only when a value really changes.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// API client taken once in the constructor; DelModule uses it to read and remove
            /// product relations and modules.
            /// </summary>
            public MarketingClient _marketingDal; 
            public event PropertyChangedEventHandler PropertyChanged;
            
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private bool _isWaiting;
            private string _waitMessage;
            private List<JSON.GTA.API.Contract.MarketingModuleNew> _datas;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                        // Turning waiting off also clears the message, so the next busy state
                        // starts without stale text.
                        if (!_isWaiting)
                            WaitMessage = null;
                    }
                }
            }
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }
            public List<JSON.GTA.API.Contract.MarketingModuleNew> Datas
            {
                get { return _datas; }
                set
                {
                    if(_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }
            private bool _isReference;
            public bool IsReference
            {
                get { return _isReference; }
                set 
                {
                    if(_isReference != value)
                    {
                        _isReference = value;
                        OnPropertyChanged("IsReference");
                    }
                }
            }
            public MarketingModuleInfo ModuleInfo;
            public OnlineShop CurrentShop { get; set; }
            public ViewModel(OnlineShop currentShop,MarketingModuleInfo moduleInfo,bool isReference)
            {
                IsReference = isReference;
                CurrentShop = currentShop;
                _marketingDal = ApiClient.GetMarketingClient();
                ModuleInfo = moduleInfo;
                // Runs last because LoadData passes ModuleInfo.LoadNewData, so ModuleInfo must
                // already be assigned.
                LoadData();
            }

            public void LoadData()
            {
                IsWaiting = true;
                WaitMessage = "正在加载....";
                // LoadNewData runs through ThreadProxy and CallbackMethod then copies
                // ModuleInfo.NewDatas into Datas, so the bound list changes only after the load
                // ends.
                ThreadProxy.Execute(ModuleInfo.LoadNewData, CallbackMethod);
            }
            private void CallbackMethod(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                // The busy state is cleared before the error check, so the indicator goes away
                // whether or not the load failed.
                if(obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error);
                    return;
                }
                // If NewDatas is the same list instance as before, the setter's reference check
                // raises no change.
                Datas = ModuleInfo.NewDatas;
            }
            //删除模块
            public void DelModule(JSON.GTA.API.Contract.MarketingModuleNew module,bool isMultilin)
            { 
                // Each product link is removed online first, and only when that succeeds is it
                // removed locally and through the API, so a failed online removal keeps its
                // relation. A module with MarketingID 0 or less is not sent to the API, but the
                // list is still reloaded.
                JSON.GTA.API.Contract.MarketingModuleNew delModule = module;
                if (delModule.MarketingID > 0)
                {
                    List<MarketingModuleProductRelation> prs = _marketingDal.GetProductRelationNew(delModule.MarketingID);
                    if (prs != null && prs.Count > 0)
                    {
                        foreach (MarketingModuleProductRelation pr in prs)
                        {
                            //同步删除线上的模块关联
                            if (ModuleInfo.DelOnlineProductMarketingModuleNew(delModule, pr,isMultilin))
                            {
                                //删除本地模块关联信息
                                ModuleInfo.LoacalProductMarketingModuleNew(delModule, pr, true);
                                _marketingDal.DelProductRelationNew(pr.MarketingID, pr.ProductID);
                            }
                             
                        }
                        // Relations are queried again instead of reusing prs, because only links
                        // whose online removal succeeded are gone; a null result makes the
                        // comparison false and keeps the module.
                        if (_marketingDal.GetProductRelationNew(delModule.MarketingID)?.Count == 0)
                        { 
                            //删除模块
                            _marketingDal.DelModuleNew(delModule.MarketingID);

                        }
                    }
                    else
                    {
                        // With no relations the module is deleted at once.
                        _marketingDal.DelModuleNew(delModule.MarketingID);
                        //删除模块
                    }
                }
                LoadData();
            }
        }

        private void AddModuleNew_Click(object sender, RoutedEventArgs e)
        {
            AddModuleNew addModule = new AddModuleNew(viewModel.CurrentShop, viewModel.ModuleInfo);
            addModule.SelectProduct = SelectProduct_Click;
            addModule.RandomProduct = RandomProduct;
            addModule.GetProductDatas = GetProductDatas;
            // Reloads whenever the dialog returns a value, true or false, not only after a save.
            if (addModule.ShowDialog().HasValue)
            {
                viewModel.LoadData();
            }
        }

        //关联产品到模块
        private void ProductRelation_Click(object sender, RoutedEventArgs e)
        {
            // Each row hyperlink carries its module in Tag; Edit, Del, Quote and Preview read it
            // the same way.
            Hyperlink h = e.Source as Hyperlink;
            JSON.GTA.API.Contract.MarketingModuleNew selectItems = h.Tag as JSON.GTA.API.Contract.MarketingModuleNew;
            MarketingProductRelationNew pr = new MarketingProductRelationNew(selectItems, viewModel.ModuleInfo);
            // Passed on so the relation dialog can use the host's language prompt.
            pr.LanguagesConfigurationShowDialog = LanguagesConfigurationShowDialog;
            pr.Title = selectItems.ModuleName + " - 模块关联产品";
            pr.Owner = this;
            if (pr.ShowDialog().HasValue)
                viewModel.LoadData();
        }
        //编辑模块
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink h = e.Source as Hyperlink;
            JSON.GTA.API.Contract.MarketingModuleNew selectItems = h.Tag as JSON.GTA.API.Contract.MarketingModuleNew;
            AddModuleNew addModule = new AddModuleNew(viewModel.CurrentShop, viewModel.ModuleInfo, selectItems);
            addModule.SelectProduct = SelectProduct_Click;
            addModule.RandomProduct = RandomProduct;
            addModule.GetProductDatas = GetProductDatas;
            addModule.Title = "修改 - 营销模块";
            addModule.Owner = Window.GetWindow(this);
            // Unlike adding, editing reloads only when the dialog returns true.
            if (addModule.ShowDialog().Value)
            {
                viewModel.LoadData();
            }
        }
        //删除模块
        private void Del_Click(object sender, RoutedEventArgs e)
        {
            bool result = false;
            Hyperlink h = e.Source as Hyperlink;
            JSON.GTA.API.Contract.MarketingModuleNew selectItems = h.Tag as JSON.GTA.API.Contract.MarketingModuleNew;
            if (selectItems.ProductRelation.Count() <= 0)
            {
                string.Format("{0}个产品使用,确认删除模块及产品关联的模块信息？", selectItems.ProductRelation.Count());
            }
            else
            {
                string.Format("{0}个产品使用,确认删除模块及产品关联的模块信息？", selectItems.ProductRelation.Count());
            }
            // The number of related products is formatted into the question, so with three links
            // it starts with "3".
            if (MessageBoxHelper.ConfirmYesNo(string.Format("{0}个产品使用,确认删除模块及产品关联的模块信息？", selectItems.ProductRelation.Count()), null))
            {
                result = true;
            }
            if (result)
            {
                bool isMultilin = false;
                // Without a language delegate, deletion goes ahead with isMultilin false.
                if (LanguagesConfigurationShowDialog != null)
                {
                    var resultLanShow = LanguagesConfigurationShowDialog(selectItems.ProductRelation.Count());
                    // A null answer cancels the delete even after the confirmation was accepted.
                    if (!resultLanShow.HasValue)
                    {
                        return;
                    }
                    isMultilin = (resultLanShow ?? false) == true;
                }
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "执行" + selectItems.ModuleName + "模块删除操作...";
                // DelModule runs on a worker thread and reloads the list itself at its end;
                // DefaultCallBackMethod then clears the busy state and reports any error.
                ThreadProxy.Execute<JSON.GTA.API.Contract.MarketingModuleNew, bool>(viewModel.DelModule, selectItems, isMultilin, DefaultCallBackMethod);
            }
        }

        /// <summary>
        /// Shared completion handler: ends the busy state and shows the error message, if any.
        /// </summary>
        public void DefaultCallBackMethod(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        //引用
        private void Quote_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink h = e.Source as Hyperlink;
            JSON.GTA.API.Contract.MarketingModuleNew module = h.Tag as JSON.GTA.API.Contract.MarketingModuleNew;
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在生成模块,请等待...";
            // The module name is passed as the tag and comes back in obj.Tag, so the callback can
            // set ModuleName together with the HTML.
            ThreadProxy.Execute(CreateModuleHtml, module, CreateModuleHtmlCallBackMethod, module.ModuleName);
        }
        public string ModuleName { get; set; }
        private void CreateModuleHtmlCallBackMethod(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            ResultHtml = obj.Result as string;
            ModuleName = obj.Tag as string;
            // Setting DialogResult closes the window; the caller then reads ResultHtml and
            // ModuleName.
            DialogResult = true;
        }

        public string CreateModuleHtml(JSON.GTA.API.Contract.MarketingModuleNew selectItems)
        {
            string str = string.Empty;
            // Both flags are passed as false, and the result is appended to an empty string.
            str = str +  viewModel.ModuleInfo.CreateModuleHtmlNew(selectItems, false, false);

            return str;
            
        }
        

        //预览
        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink h = e.Source as Hyperlink;
            JSON.GTA.API.Contract.MarketingModuleNew module = h.Tag as JSON.GTA.API.Contract.MarketingModuleNew;
            // A missing banner image is downloaded on the calling thread before the preview opens.
            if (module.MarketingBannerImg == null)
            {
                viewModel.ModuleInfo.DownloadMarketingBannerImgNew(module, false);
            }
            // With no products, module.Quantity items are picked from GetProductDatas() on a
            // worker thread and the preview opens in the callback; otherwise it opens at once with
            // the existing products.
            if (module.MarketingProduct == null || module.MarketingProduct.Length == 0)
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "";
                // GetProductDatas runs here on the calling thread before the worker starts, so
                // only the selection runs in the background.
                ThreadProxy.Execute(SelectProduct_Click, module.Quantity, GetProductDatas(), (obj) => { 
                    viewModel.IsWaiting = false;
                    viewModel.WaitMessage = "";
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error);
                        return;
                    }

                    List<MarketingProductNew> items = obj.Result as List<MarketingProductNew>;
                    // The selection is stored on the module, so a later preview of it skips the
                    // selection.
                    module.MarketingProduct = items?.ToArray();
                    PreviewModule previewModule = new PreviewModule(module);
                    previewModule.ShowDialog();

                });
               
            }
            else
            {
                PreviewModule previewModule = new PreviewModule(module);
                previewModule.ShowDialog();
            }
        }
    }
}
