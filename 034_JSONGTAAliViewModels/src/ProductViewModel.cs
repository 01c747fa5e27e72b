/*
 * Backs a product editing view for one online shop: it holds the edited AliProduct in Value, loads
 * it by LocalId, and exposes static RelayCommands that receive the instance as their parameter.
 * These commands cover save, draft, save and publish, save as, reset, sync, translate, open image
 * folder and prohibited-word query. Each long action runs a worker delegate through ThreadProxy,
 * and its callback reads HasError, Error and Result and then reports through MessageBoxHelper.
 * Progress is signalled in two ways: the bindable IsShowProgress property for loading, translation
 * and custom-info work, and the IsShowProgressBar and ProgressMessage events for saving, syncing
 * and prohibited-word lookups. Value is only assigned through its private setter, which re-queries
 * command availability and raises PropertyChanged. Choosing a SelectBasisInfo copies its default
 * settings onto the current product.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Commands;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Exceptions;
using System.Windows;
using System.IO;
using JSON.GTA.Security;
using JSON.GTA.Plugins.Translate;
using JSON.GTA.Plugins;
using JSON.GTA.Ali.BLL.Logistics;
using JSON.GTA.Ali.Entity.Logistics;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品视图类
    /// </summary>
    public class ProductViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shop-specific product business object obtained in the constructor; every load, save,
        /// publish, download and custom-info call goes through it.
        /// </summary>
        private readonly Product _bll;
        /// <summary>
        /// 表示是否为新建产品
        /// </summary>
        private readonly bool _isNew;

        #region 进度提示信息
        /// <summary>
        /// 进度消息
        /// </summary>
        public event EventHandler<ProgressMessageEventArgs> ProgressMessage;
        /// <summary>
        /// 引发进度消息事件
        /// </summary>
        private void OnProgressMessage(string message)
        {
            // The null check keeps raising the event harmless when the view has not subscribed.
            if (ProgressMessage != null) { ProgressMessage(this, new ProgressMessageEventArgs(message)); }
        }
        /// <summary>
        /// 进度条是否显示
        /// </summary>
        public event EventHandler<IsShowProgressBarEventArgs> IsShowProgressBar;
        /// <summary>
        /// 引发IsShowProgressBar事件
        /// </summary>
        /// <param name="isShow">是否显示进度条</param>
        private void OnIsShowProgressBar(bool isShow)
        {
            // Used only by the command handlers and their callbacks, which pass true before
            // starting work and false as the first step of each callback.
            if (IsShowProgressBar != null) { IsShowProgressBar(this, new IsShowProgressBarEventArgs(isShow)); }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isNew">是否新建产品</param>
        /// <param name="currentShop"></param>
        public ProductViewModel(bool isNew, ONLINE_SHOP currentShop)
        {
            // _isNew only decides whether a blank AliProduct is created here; nothing else in this
            // class reads it.
            _isNew = isNew;
            CurrentShop = currentShop;
            // The BLL instances are fetched per shop through EnsureInstance, so two view models
            // for the same shop work against whatever instance those methods return for it.
            _bll = JSON.GTA.Ali.BLL.Product.EnsureInstance(CurrentShop);
            this.GroupBLL = ProductGroupBLL.EnsureInstance(CurrentShop);

            this.FreightBLL = FreightTemplateBLL.EnsureInstance(CurrentShop);
            // Subscribes to template list changes so the product's selected freight and promise
            // template ids can be re-applied when the lists reload.
            this.FreightBLL.DatasChanged += new EventHandler(FreightTemplateBLL_DatasChanged);

            this.PromiseBLL = PromiseTemplateBLL.EnsureInstance(CurrentShop);
            this.PromiseBLL.DatasChanged += new EventHandler(PromiseBLL_DatasChanged);
             
            // Container of the basis configurations a user can pick from; picking one is done
            // through SelectBasisInfo.
            productBasis = ProductBasisInfoBLL.CreateInstances();
            // For a new product Value starts as an empty AliProduct, which fires OnValueChanged
            // and enables the commands that require a non-null Value.
            if (_isNew)
            {
                Value = new AliProduct();
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="product">指定加载的产品对象</param>
        /// <param name="currentShop"></param>
        public ProductViewModel(AliProduct product, ONLINE_SHOP currentShop) :
            this(true, currentShop)
        {
            // Because this constructor chains with isNew = true, Value is first a blank
            // AliProduct; a null product argument leaves that blank product in place instead of
            // clearing Value.
            if (product != null)
            {
                Value = product;
            }
        }

        /// <summary>
        /// 基础信息包容器
        /// </summary>
        public ProductBasisInfoBLL productBasis { get; private set; }


        /// <summary>
        /// 模板变化
        /// </summary>
        private void FreightTemplateBLL_DatasChanged(object sender, EventArgs e)
        {
            //运费模板可能有更新，需要重新赋值给Value.FreightTemplate，以免让选择的模板失效 
            if (Value != null)
            {
                // The self-assignment is done only for the effect of AliProduct's
                // FreightTemplateId setter; dropping it as a no-op would stop the selected
                // template from being re-applied after the template list changes.
                Value.FreightTemplateId = Value.FreightTemplateId;
            }
        }

        /// <summary>
        /// 模板变化
        /// </summary>
        private void PromiseBLL_DatasChanged(object sender, EventArgs e)
        {
            //承诺模板可能有更新，需要重新赋值给Value.PromiseTemplateID，以免让选择的模板失效
            if (Value != null)
            {
                // Same pattern as the freight handler: reassigning the id runs AliProduct's setter
                // again against the refreshed promise template list.
                Value.PromiseTemplateID = Value.PromiseTemplateID;
            }
        }

        /// <summary>
        /// 当前店铺对象
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            // Set once in the constructor and used to fetch every BLL instance, so it must be
            // assigned before those calls.
            get;
            private set;
        }

        /// <summary>
        /// 承若模板类
        /// </summary>
        public PromiseTemplateBLL PromiseBLL
        {
            get;
            private set;
        }

        /// <summary>
        /// Product group business object for the current shop, exposed for the view's group
        /// selection.
        /// </summary>
        public ProductGroupBLL GroupBLL { get; private set; }

        public FreightTemplateBLL FreightBLL
        {
            get;
            private set;
        }

        /// <summary>
        /// Local database key of the product being edited; zero or negative means nothing is
        /// loaded.
        /// </summary>
        private int _localId;
        /// <summary>
        /// 本地产品主键
        /// </summary>
        public int LocalId
        {
            get
            {
                return _localId;
            }
            set
            {
                _localId = value;

                // The setter always reloads, even when the same id is assigned again, so setting
                // LocalId is also a way to discard edits and re-read the product.
                LoadData();
            }
        }

        /// <summary>
        /// 加载数据，请确保必要的字段已经设置好
        /// </summary>
        public void LoadData()
        {
            // SkuPrice is cleared at the start of every load so the one-click price box never
            // shows a value from the previous product.
            SkuPrice = string.Empty;
            // Ids of zero or below skip the database entirely and leave the view empty, e.g.
            // LocalId = 0 gives Value = null and no progress indicator.
            if (LocalId > 0)
            {
                IsShowProgress = true;

                // GetLocalProductById is called with the id and false, and its AliProduct result
                // or exception is delivered to LoadDataCallback.
                ThreadProxy.Execute<int, bool, AliProduct>(_bll.GetLocalProductById, LocalId, false, LoadDataCallback);
            }
            else
            {
                // Clearing Value here also disables the commands whose availability checks need a
                // product.
                Value = null;
                IsShowProgress = false;
            }
        }

        /// <summary>
        /// 加载数据回调
        /// </summary>
        private void LoadDataCallback(ThreadProxyCallbackResult result)
        {
            // On failure only the progress flag is reset; Value keeps whatever product was shown
            // before the load.
            if (result.HasError)
            {
                IsShowProgress = false;

                MessageBoxHelper.ShowMessage(string.Format(Lang.LoadProductFailFormat, result.Error.Message));
            }
            else
            {
                // A null result means no product with this id exists, which is handled below by
                // clearing the view.
                if (result.Result != null)
                {
                    AliProduct product = result.Result as AliProduct;

                    //确保只显示最后请求的信息
                    if (product.ID == LocalId)
                    {
                        // Responses for an earlier LocalId are dropped: if LocalId moves from 5 to
                        // 7 and the reply for 5 arrives first, its ID 5 does not match 7, so Value
                        // and the progress flag are left for the reply for 7.
                        Value = product;
                        SkuPrice = Value.MaxPrice.ToString();//如果从刊登程序中输入模板中运费，则应该添加到发布价格中，但不改变模板价格的值

                        IsShowProgress = false;
                    }

                    // Resets the basis selection after every non-null load, so a configuration
                    // chosen for the previous product is not re-applied to this one; assigning
                    // null copies nothing.
                    SelectBasisInfo = null;
                }
                else
                {
                    // A missing product empties the view just as a non-positive LocalId does.
                    Value = null;

                    IsShowProgress = false;
                }
            }
        }

        private AliProduct _value;
        /// <summary>
        /// 获取产品信息
        /// </summary>
        public AliProduct Value
        {
            get { return _value; }
            private set
            {
                // Reference comparison, so reassigning the same AliProduct instance raises nothing
                // and does not re-query the commands.
                if (_value != value)
                {
                    _value = value;

                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// 当Value发生了变化时，该方法被执行
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // Command availability is refreshed before the Value notification so bound buttons
            // pick up the new enabled state together with the new product.
            QueryCommand();
            OnPropertyChanged("Value");
        }

        private bool _isShowProgress;

        /// <summary>
        /// 表示是否需要显示进度提示
        /// </summary>
        public bool IsShowProgress
        {
            get { return _isShowProgress; }
            set
            {
                // The flag is only raised when it actually changes, so repeated true or false
                // assignments by overlapping operations produce a single notification.
                if (_isShowProgress != value)
                {
                    _isShowProgress = value;

                    OnPropertyChanged("IsShowProgress");
                }
            }
        }
        #region 查询命令可使用性
        /// <summary>
        /// 查询命令可使用性
        /// </summary>
        public void QueryCommand()
        {
            // The commands are static and shared by every ProductViewModel, so this raises
            // CanExecuteChanged for all views bound to them, not just this one.
            ProductSaveAndPublish.OnCanExecuteChanged();
            ProductSaveAs.OnCanExecuteChanged();
            ProductSave.OnCanExecuteChanged();
            ProductSaveDraft.OnCanExecuteChanged();
            ProductReset.OnCanExecuteChanged();
            ProductSynchronization.OnCanExecuteChanged();
            Translate.OnCanExecuteChanged();
        }
        #endregion

        /// <summary>
        /// 基本属性集合
        /// </summary>
        private ReadOnlyCollection<AliProductAttribute2> _basicAttributes;
        /// <summary>
        /// 获取或设置基本属性集合
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2> BasicAttributes
        {
            get { return _basicAttributes; }
            set
            {
                if (_basicAttributes != value)
                {
                    _basicAttributes = value;

                    OnPropertyChanged("BasicAttributes");
                }
            }
        }

        /// <summary>
        /// Sku属性集合
        /// </summary>
        private ReadOnlyCollection<AliProductAttribute2ForSku> _skuAttributes;
        /// <summary>
        /// 获取或设置Sku属性集合
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2ForSku> SkuAttributes
        {
            get { return _skuAttributes; }
            set
            {
                if (_skuAttributes != value)
                {
                    _skuAttributes = value;

                    OnPropertyChanged("SkuAttributes");
                    // HasSkuAttributes is computed from SkuAttributes, so it is announced together
                    // with it whenever the collection is replaced.
                    OnPropertyChanged("HasSkuAttributes");
                }
            }
        }

        /// <summary>
        /// 判断是否有Sku属性，用于图标是否显示
        /// </summary>
        public bool HasSkuAttributes
        {
            get
            {
                // Both null and an empty collection count as having no SKU attributes.
                return SkuAttributes != null && SkuAttributes.Count > 0;
            }
        }

        private string _skuPrice;
        /// <summary>
        /// 一键设置相同价格
        /// </summary>
        public string SkuPrice
        {
            get { return _skuPrice; }
            set
            {
                // Holds the raw text from the one-click price box; it is parsed only when
                // SetSkuPrice runs.
                if (_skuPrice != value)
                {
                    _skuPrice = value;
                    OnPropertyChanged("SkuPrice");
                }
            }
        }

        public void SetSkuPrice()
        {
            // Without a product or with no SKU rows the method returns silently, without any
            // message.
            if (Value != null && Value.SkuPriceList != null && Value.SkuPriceList.Count > 0)
            {
                double price = 0;
                // The text must parse as a double above zero: "12.5" gives 12.5 and goes on to the
                // confirmation, while "0", "-3" or "abc" show SkuPriceInvalid.
                if (double.TryParse(SkuPrice, out price) && price > 0)
                {
                    if (MessageBoxHelper.Confirm(string.Format(Confirms.SetAllSkuPrice, price)))
                    {
                        // After confirmation every SKU row receives the same price; declining
                        // leaves all rows unchanged.
                        foreach (AliProductSkuPrice item in Value.SkuPriceList)
                        {
                            item.SkuPrice = price;
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.SkuPriceInvalid);
                }
            }
        }

        private string _ipmSkuStock;

        /// <summary>
        /// 一键批量设置Sku库存
        /// </summary>
        public string IpmSkuStock
        {
            get { return _ipmSkuStock; }
            set
            {
                if (_ipmSkuStock != value)
                {
                    _ipmSkuStock = value;
                    OnPropertyChanged("IpmSkuStock");
                }
            }
        }

        /// <summary>
        /// Setting a different configuration both notifies the view and immediately copies its
        /// defaults onto Value.
        /// </summary>
        private BasisProductConfigInfo _selectBasisInfo;
        /// <summary>
        /// 获取产品基础信息默认配置
        /// </summary>
        public BasisProductConfigInfo SelectBasisInfo
        {
            get { return _selectBasisInfo; }
            set
            {
                if (_selectBasisInfo != value)
                {
                    _selectBasisInfo = value;
                    OnPropertyChanged("SelectBasisInfo");

                    // A non-null selection dereferences Value directly, so a configuration should
                    // only be chosen while a product is loaded.
                    InputProductBasisData(Value);
                }
            }
        }

        /// <summary>
        /// 发布产品基础信息赋值
        /// </summary>
        private void InputProductBasisData(AliProduct aliPro)
        {
            // Assigning null just clears the selection and leaves the product's fields as they
            // are.
            if (SelectBasisInfo != null)
            {
                aliPro.AddUnit = SelectBasisInfo.AddUnit;
                aliPro.AddWeight = SelectBasisInfo.AddWeight;
                aliPro.BaseUnit = SelectBasisInfo.BaseUnit;

                if (aliPro.CategoryId != SelectBasisInfo.CategoryID)//如果分类不相同，避免分类相同的时候清空属性
                {
                    aliPro.CategoryId = SelectBasisInfo.CategoryID;
                }
                aliPro.DeliveryTime = SelectBasisInfo.DeliveryTime;
                aliPro.FreightTemplateId = SelectBasisInfo.FreightTemplateId;
                aliPro.PromiseTemplateID = SelectBasisInfo.PromiseTemplateID;
                aliPro.GrossWeight = SelectBasisInfo.GrossWeight;
                aliPro.GroupIds = SelectBasisInfo.GroupIds;
                //是否支持自定义计量
                aliPro.IsPackSell = SelectBasisInfo.IsPackSell;
                aliPro.LotNum = SelectBasisInfo.LotNum;
                aliPro.PackageHeight = SelectBasisInfo.PackageHeight;
                aliPro.PackageLength = SelectBasisInfo.PackageLength;
                aliPro.PackageWidth = SelectBasisInfo.PackageWidth;
                //产品打包出售信息
                aliPro.PackageType = SelectBasisInfo.PackageType;
                aliPro.SizeChartId = SelectBasisInfo.SizeChartId;
                aliPro.UnitID = SelectBasisInfo.UnitID;
                aliPro.WsValidNum = SelectBasisInfo.WsValidNum;
            }
        }

        public void SetIpmSkuStock()
        {
            if (Value != null && Value.SkuPriceList != null && Value.SkuPriceList.Count > 0)
            {
                long stock = 0;
                // Stock is parsed as a positive long, so "100" is accepted while "1.5", "0" or
                // text show the InvalidInt64 message.
                if (long.TryParse(IpmSkuStock, out stock) && stock > 0)
                {
                    if (MessageBoxHelper.Confirm(string.Format(Confirms.SetAllIpmSkuStock, stock)))
                    {
                        foreach (AliProductSkuPrice item in Value.SkuPriceList)
                        {
                            item.IpmSkuStock = stock;
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.InvalidInt64);
                }
            }
        }

        #region 验证
        /// <summary>
        /// 验证
        /// </summary>
        private bool Verify()
        {
            // Tort keywords are removed from the product before the format check, so verification
            // changes Value even when it then fails.
            _bll.AutoRemoveTortKeywords(Value);
            return VerifyFormat();
        }

        /// <summary>
        /// 验证格式
        /// </summary>
        private bool VerifyFormat()
        {
            // Product-level errors are checked first; only when Value.Error is null or empty are
            // the attribute collections examined.
            string error = Value.Error;
            if (string.IsNullOrEmpty(error))
            {
                return VerifyBasicAttributes();
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
                return false;
            }
        }

        /// <summary>
        /// 验证基本属性
        /// </summary>
        private bool VerifyBasicAttributes()
        {
            // Basic attributes are checked before SKU attributes, and only the first error found
            // is shown.
            if (BasicAttributes != null)
            {
                foreach (AliProductAttribute2 attr2 in BasicAttributes)
                {
                    string error = attr2.Error;
                    if (!string.IsNullOrEmpty(error))
                    {
                        MessageBoxHelper.ShowMessage(error);
                        return false;
                    }
                }
            }

            if (SkuAttributes != null)
            {
                foreach (AliProductAttribute2ForSku attr2 in SkuAttributes)
                {
                    string error = attr2.Error;
                    if (!string.IsNullOrEmpty(error))
                    {
                        MessageBoxHelper.ShowMessage(error);
                        return false;
                    }
                }
            }

            // Null collections are skipped, so a product without loaded attributes passes this
            // step.
            return true;
        }
        #endregion

        #region 保存命令
        /// <summary>
        /// 保存按钮命令
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductSave =
            new RelayCommand<ProductViewModel>(ProductSaveExecuted, CanProcessProduct);
        /// <summary>
        /// 是否可以执行保存的操作
        /// </summary>
        private static bool CanProcessProduct(ProductViewModel viewModel)
        {
            // Shared availability rule for save, draft, save and publish, save as, translate and
            // prohibited-word query: they need only a non-null Value.
            return viewModel.Value != null;
        }
        /// <summary>
        /// 执行保存的操作
        /// </summary>
        private static void ProductSaveExecuted(ProductViewModel viewModel)
        {
            // Save runs only after verification passes; a failed check has already shown its
            // message and starts no background work.
            if (viewModel.Verify())
            {
                //显示进度条
                viewModel.OnIsShowProgressBar(true);
                viewModel.OnProgressMessage(Lang.ProductSaveMessage);

                // EnsureLocalLatest runs off the caller with Value and the flags true, false,
                // true, false; ProductSaveCallback turns its bool result into a message.
                ThreadProxy.Execute<bool>(viewModel.ProductSaveMethod, viewModel.ProductSaveCallback);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private bool ProductSaveMethod()
        {
            //保存
            return _bll.EnsureLocalLatest(Value, true, false, true, false);
        }

        /// <summary>
        /// 保存回调方法
        /// </summary>
        private void ProductSaveCallback(ThreadProxyCallbackResult result)
        {
            // The progress bar is hidden first, so it disappears whatever the outcome.
            OnIsShowProgressBar(false);

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle,
                          string.Format(Lang.ProductSaveFailFormat, result.Error.Message));
            }
            else if ((bool)result.Result)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle,
                          Lang.ProductSaveSuccessMessage);
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle,
                    Lang.ProductSaveFailFormat);
            }
        }
        #endregion

        #region 保存草稿命令
        /// <summary>
        /// 保存草稿按钮命令
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductSaveDraft =
            new RelayCommand<ProductViewModel>(ProductSaveDraftExecuted, CanProcessProduct);
        /// <summary>
        /// 执行保存草稿的操作
        /// </summary>
        private static void ProductSaveDraftExecuted(ProductViewModel viewModel)
        {
            //显示进度条
            viewModel.OnIsShowProgressBar(true);
            viewModel.OnProgressMessage(Lang.ProductSaveDraftMessage);

            // Unlike save, the draft path skips Verify, so incomplete products can still be stored
            // as drafts.
            ThreadProxy.Execute<bool>(viewModel.ProductSaveDraftMethod, viewModel.ProductSaveDraftCallback);
        }

        /// <summary>
        /// 草稿保存
        /// </summary>
        private bool ProductSaveDraftMethod()
        {
            // Saves the current Value through the shop's BLL and returns its bool result to the
            // draft callback.
            return _bll.SaveDraft(Value);
        }

        /// <summary>
        /// 草稿保存回调方法
        /// </summary>
        private void ProductSaveDraftCallback(ThreadProxyCallbackResult result)
        {
            OnIsShowProgressBar(false);

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveDraftTitle,
                    string.Format(Lang.ProductSaveDraftFailFormat, result.Error.Message));
            }
            else if ((bool)result.Result)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveDraftTitle,
                    Lang.ProductSaveDraftSuccessMessage);
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveDraftTitle,
                    Lang.ProductSaveDraftFailFormat);
            }
        }
        #endregion

        #region 保存并发布命令
        /// <summary>
        /// 保存并发布按钮命令
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductSaveAndPublish =
            new RelayCommand<ProductViewModel>(ProductSaveAndPublishExecuted, CanProcessProduct);
        /// <summary>
        /// 执行保存并发布的操作
        /// </summary>
        private static void ProductSaveAndPublishExecuted(ProductViewModel viewModel)
        {
            // Same verification gate as plain save; the publish step is never reached when
            // verification fails.
            if (viewModel.Verify())
            {
                //显示进度条
                viewModel.OnIsShowProgressBar(true);
                viewModel.OnProgressMessage(Lang.ProductSaveAndPublishMessage);

                ThreadProxy.Execute<bool>(viewModel.ProductSaveAndPublishMethod, viewModel.ProductSaveAndPublishCallback);
            }
        }

        /// <summary>
        /// 保存并发布
        /// </summary>
        private bool ProductSaveAndPublishMethod()
        {
            //保存产品
            if (_bll.EnsureLocalLatest(Value, true, false, true, false))
            {
                //如果保存成功，则继续发布
                return _bll.Publish(Value, ProhibitedProcessModes.Dialog, null);
            }
            // Reached when the local save reports false, so the callback shows the publish failure
            // message without attempting publication.
            return false;
        }

        /// <summary>
        /// 保存并发布回调方法
        /// </summary>
        private void ProductSaveAndPublishCallback(ThreadProxyCallbackResult result)
        {
            OnIsShowProgressBar(false);

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAndPublishTitle,
                    string.Format(Lang.ProductSaveAndPublishFailFormat, result.Error.Message));
            }
            else if ((bool)result.Result)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAndPublishTitle,
                    Lang.ProductSaveAndPublishSuccessMessage);
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAndPublishTitle,
                    Lang.ProductSaveAndPublishFailMessage);
            }
        }
        #endregion

        #region 保存为新产品命令
        /// <summary>
        /// 保存为新产品按钮命令
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductSaveAs =
            new RelayCommand<ProductViewModel>(ProductSaveAsExecuted, CanProcessProduct);
        /// <summary>
        /// 执行保存为新产品的操作
        /// </summary>
        private static void ProductSaveAsExecuted(ProductViewModel viewModel)
        {
            if (viewModel.Verify())
            {
                //显示进度条
                viewModel.OnIsShowProgressBar(true);
                viewModel.OnProgressMessage(Lang.ProductSaveAsMessage);

                ThreadProxy.Execute<bool>(viewModel.ProductSaveAsMethod, viewModel.ProductSaveAsCallback);
            }
        }

        /// <summary>
        /// 保存为新产品
        /// </summary>
        private bool ProductSaveAsMethod()
        {
            // Success is judged only by the returned product's ID: a positive id means a new local
            // record was created.
            AliProduct product = _bll.SaveAs(Value);
            return product.ID > 0;
        }

        /// <summary>
        /// 保存为新产品回调方法
        /// </summary>
        private void ProductSaveAsCallback(ThreadProxyCallbackResult result)
        {
            OnIsShowProgressBar(false);

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAsTitle,
                    string.Format(Lang.ProductSaveAsFailFormat,result.Error.Message));
            }
            else if ((bool)result.Result)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAsTitle,
                    Lang.ProductSaveAsSuccessMessage);
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAsTitle,
                    Lang.ProductSaveAsFailMessage);
            }
        }
        #endregion

        #region 重置命令
        /// <summary>
        /// 产品重置按钮命令
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductReset =
            new RelayCommand<ProductViewModel>(ProductResetExecuted, ProductResetCanExecute);

        /// <summary>
        /// 执行产品重置的操作
        /// </summary>
        private static void ProductResetExecuted(ProductViewModel viewModel)
        {
            // Reset reloads by LocalId rather than by Value.ID, discarding all unsaved edits in
            // the form.
            viewModel.LoadData();
        }

        /// <summary>
        /// 是否可以执行产品重置的操作
        /// </summary>
        private static bool ProductResetCanExecute(ProductViewModel viewModel)
        {
            // Reset is offered only for products that already have a positive local ID.
            return viewModel.Value != null && viewModel.Value.ID > 0;
        }
        #endregion

        #region 同步命令
        /// <summary>
        /// 产品同步按钮命令
        /// </summary>
        public static RelayCommand<ProductViewModel> ProductSynchronization =
            new RelayCommand<ProductViewModel>(ProductSynchronizationExecuted, CanProductSynchronizationExecute);
        /// <summary>
        /// 执行产品同步的操作
        /// </summary>
        private static void ProductSynchronizationExecuted(ProductViewModel viewModel)
        {
            //显示进度条
            viewModel.OnIsShowProgressBar(true);
            viewModel.OnProgressMessage(Lang.ProductSynchronizationMessage);

            ThreadProxy.Execute<AliProduct>(viewModel.ProductSynchronizationMethod, viewModel.ProductSynchronizationCallback);
        }

        /// <summary>
        /// 同步
        /// </summary>
        private AliProduct ProductSynchronizationMethod()
        {
            // Downloads by the online ProductId, which the availability check guarantees has a
            // value.
            AliProduct product = _bll.DownloadSingle(Value.ProductId.Value);
            SelectBasisInfo = null;//防止同步下来数据被改变

            return product;
        }

        /// <summary>
        /// 同步回调方法
        /// </summary>
        private void ProductSynchronizationCallback(ThreadProxyCallbackResult result)
        {
            OnIsShowProgressBar(false);

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationTitle,
                    string.Format(Lang.ProductSynchronizationFailFormat, result.Error.Message));
            }
            else
            {
                // A successful download replaces Value with the downloaded product; a null result
                // leaves the current product and shows the failure message.
                AliProduct product = result.Result as AliProduct;
                //同步成功
                if (product != null)
                {
                    // Assigning Value raises OnValueChanged, so command states and bindings update
                    // to the downloaded product.
                    Value = product;

                    MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationTitle,
                       Lang.ProductSynchronizationSuccessMessage);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationTitle,
                        Lang.ProductSynchronizationFailMessage);
                }
            }
        }

        /// <summary>
        /// 是否可以执行产品同步的操作
        /// </summary>
        private static bool CanProductSynchronizationExecute(ProductViewModel viewModel)
        {
            // Sync is available only for products that already have an online ProductId, i.e. have
            // been published or downloaded.
            return viewModel.Value != null ? viewModel.Value.ProductId.HasValue : false;
        }

        #endregion

        #region 翻译
        /// <summary>
        /// 表示翻译信息的类
        /// </summary>
        public class TranslateInfo
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="text"></param>
            /// <param name="type"></param>
            /// <param name="callback"></param>
            public TranslateInfo(string text, ContentType type, Action<TranslateInfo> callback)
            {
                // Carries one text through a round trip: Text is overwritten with the translation
                // on success and left unchanged on failure.
                this.Text = text;
                this.Type = type;
                this.Callback = callback;
            }

            /// <summary>
            /// 获取或设置要翻译的文本
            /// </summary>
            public string Text { get; set; }
            /// <summary>
            /// 翻译完毕后执行的委托
            /// </summary>
            public Action<TranslateInfo> Callback { get; private set; }
            /// <summary>
            /// 翻译的文本类型
            /// </summary>
            public ContentType Type { get; private set; }

            /// <summary>
            /// 获取或设置是否翻译成功
            /// </summary>
            public bool IsSucceed { get; set; }
        }


        /// <summary>
        /// 翻译
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> Translate =
            new RelayCommand<ProductViewModel>(TranslateExecuted, CanProcessProduct);
        /// <summary>
        /// 执行翻译的操作
        /// </summary>
        private static void TranslateExecuted(ProductViewModel viewModel)
        {
            // Whole-product translation reports progress through the bindable flag rather than the
            // progress-bar events.
            viewModel.IsShowProgress = true;

            ThreadProxy.Execute(() =>
            {
                JSON.GTA.Plugins.Translate.TranslateHelper helper = JSON.GTA.Plugins.Translate.TranslateHelper.EnsureInstance();

                try
                {
                    // Translation of Value from "zh" to "en" only runs when CheckPlugin with these
                    // flags returns true; otherwise the product is left untouched.
                    if (helper.CheckPlugin(false, true, false))
                    {
                        JSON.GTA.Plugins.Translate.TranslateExtent.Translate(viewModel.Value,
                            "zh",
                            "en"
                        );
                    }
                }
                catch 
                { 
                    //可以忽略，翻译失败不影响保存
                }
                finally
                {
                    // Runs whether translation succeeded, threw or was skipped, so the plugin info
                    // recorded in PluginObject always reflects the helper's latest DownloadInfo.
                    PluginObject.Instance.TranslatePlugin = new PluginInfo(helper.DownloadInfo);

                }
            }, (result) =>
            {
                // The completion callback only clears the progress flag; no success or failure is
                // reported for whole-product translation.
                viewModel.IsShowProgress = false;
            });
        }

        /// <summary>
        /// 单条文本翻译
        /// </summary>
        /// <param name="info"></param>
        public void TranslateSingle(TranslateInfo info)
        {
            // Runs translateSingle in the background and hands the same TranslateInfo to
            // translateSingleCallback.
            ThreadProxy.Execute<TranslateInfo, TranslateInfo>(translateSingle, info, translateSingleCallback);
        }

        /// <summary>
        /// 单条文本翻译
        /// </summary>
        /// <param name="info"></param>
        private TranslateInfo translateSingle(TranslateInfo info)
        {
            JSON.GTA.Plugins.Translate.TranslateHelper helper = JSON.GTA.Plugins.Translate.TranslateHelper.EnsureInstance();
            // Reset first so a caller reusing a TranslateInfo cannot see a stale success flag.
            info.IsSucceed = false;

            try
            {
                if (helper.CheckPlugin(false, true, false))
                {
                    // The translated text replaces Text in place; the third argument to Translate
                    // is passed as null.
                    info.Text = helper.Translate(info.Text, info.Type, null);

                    // Set only after Translate returns without an exception, so any failure leaves
                    // IsSucceed false and Text unchanged.
                    info.IsSucceed = true;
                }
            }
            catch
            {
                //可以忽略，翻译失败不影响保存
            }
            finally
            {
                // Records the helper's DownloadInfo in PluginObject regardless of how the
                // translation ended.
                PluginObject.Instance.TranslatePlugin = new PluginInfo(helper.DownloadInfo);
            }
            return info;
        }

        /// <summary>
        /// 单条文本翻译单条文本 回调方法
        /// </summary>
        /// <param name="result"></param>
        private void translateSingleCallback(ThreadProxyCallbackResult result)
        {
            TranslateInfo info = result.Result as TranslateInfo;
            // A failure is reported to the user here, before the caller's callback runs.
            if (!info.IsSucceed)
            {
                MessageBoxHelper.ShowMessage(Lang.TranslateFailMessage);
            }

            // The caller's callback is invoked on both success and failure, so it must check
            // IsSucceed before using Text.
            info.Callback(info);
        }
        #endregion

        #region 打开图片文件夹命令
        /// <summary>
        /// Its availability depends on the file system, so the button is enabled only while the
        /// product's image folder actually exists.
        /// </summary>
        public static RelayCommand<ProductViewModel> OpenImageFolder =
            new RelayCommand<ProductViewModel>(OpenImageFolderExecuted, OpenImageFolderCanExceute);

        /// <summary>
        /// 是否可以执行打开图片文件夹的操作
        /// </summary>
        private static bool OpenImageFolderCanExceute(ProductViewModel viewModel)
        {
            string folder;
            // The folder path is discarded; only whether it exists matters for availability.
            return viewModel.TryGetProductImagePath(out folder);
        }
        /// <summary>
        /// 执行打开图片目录的操作
        /// </summary>
        private static void OpenImageFolderExecuted(ProductViewModel viewModel)
        {
            string folder;
            if (viewModel.TryGetProductImagePath(out folder))
            {
                // The folder path is checked again at run time, since it may have been removed
                // after the availability check, before asking the shell to open it.
                System.Diagnostics.Process.Start(folder);
            }
        }

        /// <summary>
        /// 获取产品图片路径
        /// </summary>
        private bool TryGetProductImagePath(out string folder)
        {
            // Only products with a positive local ID have an image folder; otherwise folder is
            // empty and the result is false.
            if (this.Value != null && this.Value.ID > 0)
            {
                folder = _bll.GetProductImagePath(this.Value.ID);
                return Directory.Exists(folder);
            }

            folder = string.Empty;

            return false;
        }
        #endregion

        #region 违禁词查询
        /// <summary>
        /// 搜索违规词
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> QueryProhibited =
            new RelayCommand<ProductViewModel>(QueryProhibitedExecuted, CanProcessProduct);
        /// <summary>
        /// 执行违禁词查询的操作
        /// </summary>
        private static void QueryProhibitedExecuted(ProductViewModel viewModel)
        {
            viewModel.OnIsShowProgressBar(true);
            viewModel.OnProgressMessage(Lang.ProductSaveMessage);

            // FindAeProductProhibitedWords runs in the background with Value; the callback relies
            // on a thrown exception to carry any prohibited words found.
            ThreadProxy.Execute<AliProduct>(viewModel._bll.FindAeProductProhibitedWords, viewModel.Value, viewModel.QueryProhibitedCallback);
        }

        private void QueryProhibitedCallback(ThreadProxyCallbackResult result)
        {
            OnIsShowProgressBar(false);

            if (result.HasError)
            {
                // A ProhibitedException is shown through ShowDialogMessage, while any other error
                // uses the ordinary message box.
                if (result.Error is JSON.GTA.Ali.Entity.ProhibitedException)
                {
                    MessageBoxHelper.ShowDialogMessage(result.Error.Message, null);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
            else
            {
                // Completing without an exception is treated as a clean result, and the user is
                // told the product contains no prohibited words.
                MessageBoxHelper.ShowMessage("该产品没有包含任何违禁词");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// 属性值变化事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发属性值变化事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check avoids raising the event when no binding has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region 客户信息相关
        /// <summary>
        /// 上传客户信息
        /// </summary>
        public void UploadCustomInfo()
        {
            // Custom info work applies only to online products, so a missing Value or ProductId
            // shows the matching message instead.
            if (Value != null && Value.ProductId != null)
            {
                // Upload requires the same product-level validation as saving, but not the
                // attribute checks in VerifyBasicAttributes.
                string error = Value.Error;
                if (string.IsNullOrEmpty(error))
                {
                    IsShowProgress = true;

                    // The product is passed as the argument, and the bool from
                    // UploadCustomInfoToServer selects the success or server-failure message.
                    ThreadProxy.Execute<AliProduct, bool>((val) =>
                    {
                        return _bll.UploadCustomInfoToServer(val);
                    }, Value, (result) =>
                    {
                        IsShowProgress = false;

                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                        else
                        {
                            if ((bool)result.Result)
                            {
                                MessageBoxHelper.ShowMessage(Lang.UploadCustomInfoSuccess);
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage(Lang.UploadServerFailMessage);
                            }
                        }
                    });
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OnlyOnlineProductsToUploadCustomInfo);
            }
        }

        /// <summary>
        /// 下载客户信息
        /// </summary>
        public void DownloadCustomInfo()
        {
            if (Value != null && Value.ProductId != null)
            {
                // The user chooses whether the server data overwrites local data; Cancel returns
                // null and aborts the download.
                bool? isCoverLocal = MessageBoxHelper.ConfirmYesNoCancel(Confirms.IsCoverLocal, null);
                if (isCoverLocal != null)
                {
                    IsShowProgress = true;

                    // The yes/no answer is passed as the second argument to
                    // GetCustomInfoFromServer, and its bool result decides the message shown.
                    ThreadProxy.Execute<AliProduct, bool, bool>((val, b) =>
                    {
                        return _bll.GetCustomInfoFromServer(val, b);
                    }, Value, (bool)isCoverLocal, (result) =>
                    {
                        IsShowProgress = false;

                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                        else
                        {
                            if ((bool)result.Result)
                            {
                                MessageBoxHelper.ShowMessage(Lang.DownloadCustomInfoSuccess);
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage(Lang.DownloadCustomInfoFail);
                            }
                        }
                    });
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OnlyOnlineProductsToDownloadCustomInfo);
            }
        }

        /// <summary>
        /// 保存客户信息
        /// </summary>
        public void SaveCustomInfo()
        {
            // Saving custom info runs no validation; any error surfaces only as an exception
            // message from the BLL.
            if (Value != null && Value.ProductId != null)
            {
                IsShowProgress = true;

                // SaveCustomInfo returns nothing, so finishing without an exception is reported as
                // success.
                ThreadProxy.Execute<AliProduct>((val) =>
                {
                    _bll.SaveCustomInfo(val);
                }, Value, (result) =>
                {
                    IsShowProgress = false;

                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(Lang.SaveCustomInfoSuccess);

                    }
                });
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OnlyOnlineProductsToSaveCustomInfo);
            }
        }

        /// <summary>
        /// 自动填充客户信息
        /// </summary>
        public void AutoFillCustomInfo()
        {
            if (Value != null && Value.ProductId != null)
            {
                IsShowProgress = true;

                // The online ProductId and the product's ProductRefrence are passed to
                // GetProductRefrenceForOnline, which fills the reference data.
                ThreadProxy.Execute<long, AliProductRefrence>(_bll.GetProductRefrenceForOnline, (long)Value.ProductId, Value.ProductRefrence, (result) =>
                {
                    // Only errors are reported; a successful fill completes silently after the
                    // progress flag is cleared.
                    IsShowProgress = false;

                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OnlyOnlineProductsToSaveCustomInfo);
            }
        }
        #endregion
    }
}
