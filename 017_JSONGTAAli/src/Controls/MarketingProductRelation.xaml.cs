/*
 * Lists the product relations of one marketing module and lets the user filter them, copy titles
 * or IDs, open a product page, and push the module to the linked products or remove it from them.
 * The nested ViewModel loads the relation list for the module's MarketingID and owns the BLL
 * calls. The window gathers the selected relations and a language choice, then hands a ViewModel
 * method, its arguments and DefaultModuleProductRelationCallback to ThreadProxy.Execute. That
 * callback clears the waiting state and either reports the error or reloads the list. Filtering is
 * done on the CollectionViewSource resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// MarketingProductRelation.xaml 的交互逻辑
    /// </summary>
    public partial class MarketingProductRelation : BaseWindow
    {
        /// <summary>
        /// Looked up in OnInitialized from the window's resources; if no resource with that key
        /// exists it stays null and Search_Click skips the refresh.
        /// </summary>
        private CollectionViewSource _collectionViewSource;
        private readonly ViewModel _viewModel;

        /// <summary>
        /// 初始化一个 <see cref="MarketingProductRelation"/> 类型的实例
        /// </summary>
        public MarketingProductRelation(MarketingModuleDetail markteingDetail)
        {
            this.InitializeComponent();
            // The same instance serves as DataContext and as the owner of every operation started
            // from the handlers below.
            this.DataContext = _viewModel = new ViewModel(markteingDetail);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _collectionViewSource = this.TryFindResource("CollectionViewSource") as CollectionViewSource;
        }

        /// <summary>
        /// _hasSearch and _searchText hold the last submitted search; they change only in
        /// Search_Click, not while the box is being typed in.
        /// </summary>
        private bool _hasSearch;

        private string _searchText;

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Without a search every row passes; otherwise a row passes when its Title or the
            // decimal text of its ProductID contains the text, ignoring case, e.g. "123" matches
            // ProductID 51234.
            MarketingModuleProductRelation item = e.Item as MarketingModuleProductRelation;
            //因为使用到了简单过滤方式所以此细致进行过滤符合条件的才显示
            //部分条件： 
            //     1.查询条件与条目中的属性存在包含关系；
            //     2.其他条件；
            e.Accepted = !_hasSearch || (item != null && (item.Title.IndexOf(_searchText, StringComparison.CurrentCultureIgnoreCase) >= 0 || item.ProductID.ToString().IndexOf(_searchText, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            _searchText = searchText.Text;
            _hasSearch = !string.IsNullOrWhiteSpace(_searchText);
            if (_collectionViewSource != null && _collectionViewSource.View != null)
            {
                // Re-runs CollectionViewSource_Filter over every item so the new search takes
                // effect.
                _collectionViewSource.View.Refresh();
            }
        }

        /// <summary>
        /// 获取一个<see cref="Boolean"/>类型的表示是否已经选中项
        /// </summary>
        /// <value>
        ///     <c>true</c> 已经选中 否则未选中
        /// </value>
        public Boolean IsSelected
        {
            // Lets the copy and sync handlers do nothing when the list has no selection.
            get { return this.listView.SelectedItems.Count > 0; }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = e.Source as Hyperlink;
            var item = link.Tag as MarketingModuleProductRelation;
            bool isMultilin = false;
            var moduleLangs = AliSettingKeysBLL.Ensureinstance(SettingKeys.ali_language).Datas;
            var publishLangs = AliSettingKeysBLL.Ensureinstance(SettingKeys.ali_currency).Datas;
            bool IsMultilin = true;
            // Only when the language setting holds exactly en_US and the currency setting holds a
            // single 0 is the language dialog skipped and false passed on; any other combination
            // asks the user.
            if (moduleLangs.Length == 1 && moduleLangs[0].ToString() == "en_US" && publishLangs.Length == 1 && (int)publishLangs[0] == 0)
            {
                IsMultilin = false;
            }
            if (IsMultilin)
            {
                //多语言，选择要去刷新的语言
                ProductLanguagesSelect plShow = new ProductLanguagesSelect();
                plShow.ShowDialog();
                isMultilin = plShow.isMultilin;
                // When the dialog reports isRelease false, the handler returns before anything is
                // handed to ThreadProxy.
                if (!plShow.isRelease)
                {
                    return;
                }
            }
          
            // SyncModuleProductRelation runs with the clicked relation and the chosen flag; the
            // callback then clears the waiting state and reloads the list or reports the error.
            ThreadProxy.Execute<MarketingModuleProductRelation, bool>(this._viewModel.SyncModuleProductRelation, item, isMultilin,  this._viewModel.DefaultModuleProductRelationCallback);
        }

        private void Del_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = e.Source as Hyperlink;
            var item = link.Tag as MarketingModuleProductRelation;
            // Confirmation comes before the language prompt, so declining either dialog leaves the
            // relation untouched.
            if (!MessageBoxHelper.ConfirmYesNo("确认是否删除模块关联记录？" + Environment.NewLine + "同时将自动移除产品详情中的模块信息!", null))
            {
                return;
            }
            bool isMultilin = false;
            var moduleLangs = AliSettingKeysBLL.Ensureinstance(SettingKeys.ali_language).Datas;
            var publishLangs = AliSettingKeysBLL.Ensureinstance(SettingKeys.ali_currency).Datas;
            bool IsMultilin = true;
            if (moduleLangs.Length == 1 && moduleLangs[0].ToString() == "en_US" && publishLangs.Length == 1 && (int)publishLangs[0] == 0)
            {
                IsMultilin = false;
            }
            if (IsMultilin)
            {
                //多语言，选择要去刷新的语言
                ProductLanguagesSelect plShow = new ProductLanguagesSelect();
                plShow.ShowDialog();
                isMultilin = plShow.isMultilin;
                if (!plShow.isRelease)
                {
                    return;
                }
            }
           
            // The waiting state is set here, before Execute, because DelModuleProductRelation does
            // not set it itself.
            this._viewModel.IsWaiting = true;
            this._viewModel.WaitMessage = "正在删除产品详情引用的模块信息...";

            ThreadProxy.Execute<MarketingModuleProductRelation, bool>(this._viewModel.DelModuleProductRelation, item,isMultilin, this._viewModel.DefaultModuleProductRelationCallback);
        }

        /// <summary>
        /// Holds the module, its relation rows and the waiting status for the window; each property
        /// setter raises PropertyChanged only when the new value differs from the stored one.
        /// </summary>
        public class ViewModel : INotifyPropertyChanged
        {
            private readonly MarketingModuleBLL _marketingModuleBll;

            /// <summary>
            /// 初始化一个<see cref="ViewModel"/>类型的实例
            /// </summary>
            public ViewModel(MarketingModuleDetail markteingDetail)
            {
                this._marketingModuleBll = MarketingModuleBLL.CreateInstances(AppContext.CurrentShop);
                this.MarketingModule = markteingDetail;
                this.LoadDatas();
            }
            /// <summary>
            /// 加载界面所必须的数据
            /// </summary>
            private void LoadDatas()
            {
                // Replacing the list raises PropertyChanged only if the BLL returns a different
                // list instance from the current one.
                this.ProductRelation = this._marketingModuleBll.GetProductRelationList(this.MarketingModule.MarketingID);
            }



            /// <summary>
            /// Backs the explicit PropertyChanged accessors below; OnPropertyChanged invokes it
            /// directly when any handler is attached.
            /// </summary>
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// Occurs when [property changed].
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            /// <summary>
            /// Called when [property changed].
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            protected virtual void OnPropertyChanged(String propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private Boolean _isWaiting;
            /// <summary>
            /// 获取或设置一个<see cref="Boolean"/>类型的值表示是否功能执行中
            /// </summary>
            public Boolean IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            private String _waitMessage;
            /// <summary>
            /// 获取或设置一个<see cref="String"/>类型的值等待正在执行的信息
            /// </summary>
            public String WaitMessage
            {
                get { return this._waitMessage; }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            private MarketingModuleDetail _marketingModule;
            /// <summary>
            /// 获取或设置一个<see cref="MarketingModuleDetail"/>类型的值标识该模块编号
            /// </summary>
            public MarketingModuleDetail MarketingModule
            {
                get { return this._marketingModule; }
                set
                {
                    if (this._marketingModule != value)
                    {
                        this._marketingModule = value;
                        this.OnPropertyChanged("MarketingModule");
                    }
                }
            }

            private List<MarketingModuleProductRelation> _productRelation;
            /// <summary>
            /// 获取或设置一个<see cref="ProductRelation"/>类型的值关联实体
            /// </summary>
            public List<MarketingModuleProductRelation> ProductRelation
            {
                get { return _productRelation; }
                set
                {
                    if (_productRelation != value)
                    {
                        _productRelation = value;
                        OnPropertyChanged("ProductRelation");
                    }
                }
            }
            /// <summary>
            /// 删除一个 <see cref="MarketingModuleProductRelation"/> 类型的模块关连关系
            /// </summary>
            /// <param name="productRelation">类型的模块关系.</param>
            public void DelModuleProductRelation(MarketingModuleProductRelation productRelation,bool isMultilin)
            {
                // The online removal comes first; only when it succeeds is the local product's
                // module record updated with true and the relation row deleted, so a failure
                // leaves the local data as it was.
                if (this._marketingModuleBll.DelOnlineProductMarketingModule(this.MarketingModule, productRelation,isMultilin))
                {
                    this._marketingModuleBll.LoacalProductMarketingModule(this.MarketingModule, productRelation, true);
                    this._marketingModuleBll.DelProductRelation(productRelation.MarketingID, productRelation.ProductID);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("删除关联关系失败，请重试！");
                }
            }
            /// <summary>
            /// 模块关联关系操作完成后的回调
            /// </summary>
            /// <param name="obj">执行结果.</param>
            public void DefaultModuleProductRelationCallback(ThreadProxyCallbackResult obj)
            {
                // Cleared before the result is checked, so the waiting state ends on both success
                // and error.
                this.IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    // Reloading the relations from the BLL is what makes a completed sync or
                    // delete show up in the list.
                    this.LoadDatas();
                }
            }
            /// <summary>
            /// 修改一条 <see cref="MarketingModuleProductRelation"/> 类型的关联关系
            /// </summary>
            /// <param name="item">模块关联实体.</param>
            public void SyncModuleProductRelation(MarketingModuleProductRelation item,bool isMultilin)
            {
                // Sets its own waiting state, unlike DelModuleProductRelation, whose caller sets
                // it.
                this.IsWaiting = true;
                this.WaitMessage = "更新模块到产品...";
                //将此条记录的更新状态为正在刊登，解决该产品的刊登页面不同问题
                this._marketingModuleBll.LoacalProductMarketingModule(this.MarketingModule, item,false );

                this._marketingModuleBll.SyncOnlineProduct(this.MarketingModule, item, isMultilin);
            }
            /// <summary>
            ///同步多条 <see cref="MarketingModuleProductRelation"/> 类型的关联关系
            /// </summary>
            /// <param name="_list">模块关联实体集合.</param>
            public void SyncModuleProductRelationList(List<MarketingModuleProductRelation> _list,bool isMultilin)
            {
                this.IsWaiting = true;
                this.WaitMessage = "更新模块到产品...";
                int current = 0;
                foreach (MarketingModuleProductRelation relation in _list)
                {
                    // The counter is read before it is incremented, so with three relations the
                    // messages run 0/3, 1/3, 2/3.
                    WaitMessage = String.Format("当前进度{0}/{1},正在更新产品{2}", current, _list.Count, relation.ProductID);
                    // Relations whose UpdateStatus is NotUpdated or Updating are skipped but still
                    // counted, e.g. if the second of three is Updating, only the first and third
                    // are synced.
                    if (relation.UpdateStatus != ProductRelationStatus.NotUpdated && relation.UpdateStatus != ProductRelationStatus.Updating)
                    {
                        //将此条记录的更新状态为正在刊登，解决该产品的刊登页面不同问题
                        this._marketingModuleBll.LoacalProductMarketingModule(this.MarketingModule, relation, false);
                        //更新该产品
                        this._marketingModuleBll.SyncOnlineProduct(this.MarketingModule, relation,isMultilin);
                    }
                    current++;
                }
            }

        }

        private void CopyTitle_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<String> data = new List<String>();
                // The titles of all selected rows are joined one per line, in the order
                // GetSelectedItems returns them.
                data.AddRange(listView.GetSelectedItems<MarketingModuleProductRelation>().Select(p => p.Title));
                ClipboardUtility.SetText(string.Join(Environment.NewLine, data));
            }
        }

        private void CopyProductids_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<Int64> data = new List<Int64>();
                data.AddRange(listView.GetSelectedItems<MarketingModuleProductRelation>().Select(p => p.ProductID));
                // Same as CopyTitle_Click, but with the numeric ProductIDs.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, data));
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;

            // Because of the null-conditional read, a click from a source with no relation in Tag
            // opens nothing.
            var product = link?.Tag as MarketingModuleProductRelation;

            if (product != null)
            {
                // Builds the product page URL from ProductID alone.
                JSON.GTA.Utilities.WebUtility.OpenUrl(string.Format("http://www.aliexpress.com/item//{0}.html", product.ProductID));
            }
        }

        private void SyncProducts_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<MarketingModuleProductRelation> data = new List<MarketingModuleProductRelation>();
                // The selection is copied into a new list before the dialog opens, so the
                // relations passed on are the ones selected at click time.
                data.AddRange(listView.GetSelectedItems<MarketingModuleProductRelation>());
                bool isMultilin = false;
                var moduleLangs = AliSettingKeysBLL.Ensureinstance(SettingKeys.ali_language).Datas;
                var publishLangs = AliSettingKeysBLL.Ensureinstance(SettingKeys.ali_currency).Datas;
                bool IsMultilin = true;
                if (moduleLangs.Length == 1 && moduleLangs[0].ToString() == "en_US" && publishLangs.Length == 1 && (int)publishLangs[0] == 0)
                {
                    IsMultilin = false;
                }
                if (IsMultilin)
                {
                    //多语言，选择要去刷新的语言
                    ProductLanguagesSelect plShow = new ProductLanguagesSelect();
                    plShow.ShowDialog();
                    isMultilin = plShow.isMultilin;
                    if (!plShow.isRelease)
                    {
                        return;
                    }
                }
                // One Execute call covers the whole selection, and the callback reloads the list
                // once, after SyncModuleProductRelationList finishes.
                ThreadProxy.Execute<List<MarketingModuleProductRelation>, bool>(this._viewModel.SyncModuleProductRelationList, data,isMultilin, this._viewModel.DefaultModuleProductRelationCallback);
            }
        }
    }
}
