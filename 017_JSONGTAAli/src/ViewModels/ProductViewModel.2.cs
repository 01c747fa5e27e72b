/*
 * Handles part of a product editing view model: it saves, renames and reloads the attribute
 * templates kept by productBasis, and it loads the current AliProduct by local id on a background
 * thread. It also exposes bindable properties that raise PropertyChanged only when a value really
 * changes. Setting LocalId runs LoadData, which may first offer to save unsaved edits as a draft;
 * ThreadProxy then fetches the product, and LoadDataCallback installs it as Value. Changing Value
 * refreshes command states and derived counts and starts CategoryForecast, while keyword changes
 * on the loaded product re-query category qualifications. Further helpers copy fields between the
 * product and basis or mobile-detail templates, split HTML detail into mobile blocks and apply
 * batch SKU price and stock values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;
using JSON.GTA.Caching;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品视图模型。
    /// </summary>
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Methods
        #region TemplateAll 模版合集
        /// <summary>
        /// Reloads the template list from productBasis into ProductSystemAttrTems before checking,
        /// so the answer reflects stored data rather than an earlier snapshot. System templates
        /// match by name within the current product's category, so the system branch needs Value to
        /// be set. Every other type matches by name and numeric TemplateType, whatever the
        /// category. Example: a system template named "A" under category 5 counts as existing only
        /// while Value.CategoryId is 5.
        /// </summary>
        public bool IsExistTemp(string templateName, TemplateType templateType)
        {
            this.productBasis.ProductSystemAttrTems = new ObservableCollection<CategoryProAttrTemplate>(this.productBasis.GetAttrTems());
            if (templateType == TemplateType.SystemTemplate)
            {
                return productBasis.ProductSystemAttrTems.Where(p => p.CategoryId == this.Value.CategoryId && p.TemplateName == templateName).Count() > 0;
            }
            else
            {
                return productBasis.ProductSystemAttrTems.Where(p => p.TemplateName == templateName && p.TemplateType == (int)templateType).Count() > 0;
            }
        }
        /// <summary>
        /// showInput takes newName by ref, so the dialog starts from the passed text and hands back
        /// the edited one. If that name already exists and the user confirms the warning, the
        /// method recurses to prompt again with the rejected name as the starting text. If the user
        /// declines the warning, execution continues and the update is still attempted. A
        /// successful update reloads TemplateAll through Refresh.
        /// </summary>
        public void EditTemplateName(string oldName, string newName, TemplateType templateType)
        {
            if (showInput(string.Format("修改{0}模板名称", oldName), ref newName))
            {
                if (IsExistTemp(newName, templateType))
                {
                    if (MessageBoxHelper.Confirm("已存在模版名称请更换名称！"))
                    {
                        // Returning right after the recursive prompt keeps this outer call from
                        // also submitting the rejected name.
                        EditTemplateName(oldName, newName, templateType);
                        return;
                    }
                }
                if (this.productBasis.UpdateTemplateName(this.Value.CategoryId, oldName, newName, templateType))
                {
                    MessageBoxHelper.ShowMessage("修改成功！");
                    Refresh(templateType);
                }
            }
        }
        /// <summary>
        /// Asks for a name for a template that has none yet; cancelling the input dialog does
        /// nothing. The placeholder selector text is turned into an empty string first, so the
        /// prompt does not open with it.
        /// </summary>
        private void AddTemplate(CategoryProAttrTemplate template, string TemplateName, TemplateType templateTye)
        {
            TemplateName = TemplateName == "请选择" ? "" : TemplateName;
            if (showInput("请输入" + templateTye.GetDisplayName() + "模板名称", ref TemplateName))
            {
                // The name is set before the existence check, so that a confirmed overwrite saves
                // the template under the entered name.
                template.TemplateName = TemplateName;
                if (IsExistTemp(TemplateName, templateTye))
                {
                    // On a duplicate name the user picks between overwriting (save, then refresh
                    // or report failure) and entering another name, which recurses with the
                    // current text.
                    if (MessageBoxHelper.Confirm("已存在" + templateTye.GetDisplayName() + "名称，是否覆盖？"))
                    {
                        if (this.productBasis.SaveAttrTemsData(template))
                        {
                            MessageBoxHelper.ShowMessage("保存成功！");
                            Refresh(templateTye);
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("保存失败！");
                        }
                        return;
                    }
                    else
                    {
                        AddTemplate(template, TemplateName, templateTye);
                        return;
                    }
                }

                // On this path, for a new name, the list is refreshed whatever the save result,
                // and only success is reported.
                if (this.productBasis.SaveAttrTemsData(template))
                {
                    MessageBoxHelper.ShowMessage("保存成功");
                }
                Refresh(templateTye);
            }

        }
        /// <summary>
        /// 保存模版
        /// </summary>
        /// <param name="TemplateName">模版名称</param>
        public void SaveOrReplaceAttr(string TemplateName, TemplateType templateTye)
        {
            // Validation depends on the type. A system template needs a selected category
            // (CategoryId not 0) and at least one PropertyList entry. A custom template needs at
            // least one custom property and no property with a non-empty Error, and all such
            // errors are shown joined one per line. Any other type skips both checks.
            string displayName = templateTye.GetDisplayName();
            if (templateTye == TemplateType.SystemTemplate)
            {
                if (this.Value.CategoryId == 0)
                {
                    MessageBoxHelper.ShowMessage("没有选择产品分类，请重新选择！");
                    return;
                }
                if (this.Value.PropertyList == null || this.Value.PropertyList.Count == 0)
                {
                    MessageBoxHelper.ShowMessage(string.Format("请添加{0}属性！", displayName));
                    return;
                }
            }

            if (templateTye == TemplateType.CustomTemplate)
            {
                if (this.Value.CustomPropertyList == null || this.Value.CustomPropertyList.Count == 0)
                {
                    MessageBoxHelper.ShowMessage(string.Format("请添加{0}模板属性！", displayName));
                    return;
                }
                // customErrors is a lazy query, so Count and string.Join each enumerate the custom
                // property list again.
                var customErrors = this.Value.CustomPropertyList.Where(c => !string.IsNullOrEmpty(c.Error)).Select(c => c.Error);
                if (customErrors.Count() > 0)
                {
                    MessageBoxHelper.ShowMessage(string.Join("\r\n", customErrors));
                    return;
                }
            }
            // System templates carry the category and its attributes. Every other type is stored
            // with CategoryId 0 and the custom properties, and IsExistTemp's non-system branch
            // finds these by name and type without regard to category.
            CategoryProAttrTemplate template = new CategoryProAttrTemplate();
            if (templateTye == TemplateType.SystemTemplate)
            {
                template.CategoryId = this.Value.CategoryId;
                template.CategoryAttribute = this.Value.PropertyList;
            }
            else
            {
                template.CategoryId = 0;
                template.CustomProperties = this.Value.CustomPropertyList;
            }
            template.TemplateName = TemplateName;
            template.UpdateTime = DateTime.Now;
            template.TemplateType = (int)templateTye;
            // An empty name or the placeholder means no template is selected, so the flow moves to
            // AddTemplate to ask for a name. Otherwise the selected template is overwritten once
            // the user answers yes.
            if (TemplateName == "请选择" || string.IsNullOrWhiteSpace(TemplateName))
            {
                this.AddTemplate(template, TemplateName, templateTye);
                return;
            }
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认修改当前{0}到{1}模版 ？", displayName, TemplateName)))
            {
                if (this.productBasis.SaveAttrTemsData(template))
                {
                    Refresh(templateTye);
                    MessageBoxHelper.ShowMessage("保存成功");
                }
            }
        }
        /// <summary>
        /// The templateType argument is not used: every template is reloaded into TemplateAll.
        /// </summary>
        public void Refresh(TemplateType templateType)
        {
            this.TemplateAll = new ObservableCollection<CategoryProAttrTemplate>(this.productBasis.GetAttrTems());
        }

        #endregion

        #region LocalId 本地编号
        /// <summary>
        /// 本地编号。
        /// </summary>
        public int LocalId
        {
            get { return _localId; }
            // The backing field is written before LoadData because LoadData reads LocalId. A
            // reload happens on every assignment, including one that repeats the current id.
            set
            {
                _localId = value;
                this.LoadData();
            }
        }

        #endregion

        #region IsUpdate 标识产品是否已更新
        /// <summary>
        /// 获取或设置一个值标识产品是否已更新。
        /// </summary>
        public bool IsUpdate
        {
            get { return _isUpdate; }
            set
            {
                if (_isUpdate != value)
                {
                    _isUpdate = value;
                    this.OnPropertyChanged("IsUpdate");
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取或设置一个值标识产品价格货币单位是否更新。
        /// </summary>
        public bool IsUpdateCurrency
        {
            get { return _isUpdateCurrency; }
            set
            {
                if (_isUpdateCurrency != value)
                {
                    _isUpdateCurrency = value;
                    this.OnPropertyChanged("IsUpdateCurrency");
                }
            }
        }
        /// <summary>
        /// 产品的修改时间
        /// </summary>
        public DateTime UpdateTime
        {
            get { return this._updateTime; }
            set
            {
                if (this._updateTime != value)
                {
                    this._updateTime = value;
                    this.OnPropertyChanged("UpdateTime");
                }
            }
        }

        /// <summary>
        /// 加载当前产品的信息。
        /// </summary>
        public void LoadData()
        {
            // Clearing IsOpenError first means an error page opened for the previous product does
            // not stay open for the next one.
            this.IsOpenError = false;
            // The draft prompt appears only when four things hold: a product is loaded, a
            // ProductJson snapshot exists, the stored guid equals the product's guid (the snapshot
            // belongs to this product), and the product's current JSON differs from the snapshot.
            string productStr = this.Value?.JsonString();
            if (Value != null && !string.IsNullOrWhiteSpace(ProductJson) && this.guid == this.Value.guid && ProductJson != productStr)
            {
                if (MessageBoxHelper.ShowDialogWindow("提示", "检测到当前产品有内容未保存，是否保存为草稿？",
                       SettingKeys.PmsMessageBoxWindowWidth, new string[] { "是", "否" }, "是", "否") == "是")
                {
                    try
                    {
                        // If the draft save throws, its message is shown and loading still
                        // continues.
                        _bll.EnsureLocalLatest(Value, false, true, false);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
            }
            // Clearing SkuPrice stops the batch price box from carrying over from the previous
            // product; LoadDataCallback seeds it again.
            this.SkuPrice = string.Empty;
            if (LocalId > 0)
            {
                // The progress flag is raised before the background fetch and lowered in
                // LoadDataCallback. For a LocalId of 0 or less, everything is reset synchronously
                // and Value becomes null.
                this.IsShowProgress = true;
                ThreadProxy.Execute<int, AliProduct>(_bll.GetAndStatisticalProductByLocalId,
                    LocalId, LoadDataCallback);
            }
            else
            {
                this.IsUpdate = false;
                this.IsUpdateCurrency = false;
                this.Value = null;
                this.IsShowProgress = false;
            }
        }
        public CategoryQualification[] QualificationDatas
        {
            get => _qualificationDatas;
            set
            {
                if (_qualificationDatas != value)
                {
                    _qualificationDatas = value;
                    this.OnPropertyChanged(nameof(QualificationDatas));
                }
            }
        }

        public void OnKeyword(object sender, EventArgs e)
        {
            // Queries qualifications for the current CategoryId on a background thread. The
            // current Value is passed as the tag, so the callback can tell whether the product was
            // replaced meanwhile. A result that passes IsEmptyAndGreaterThanZero becomes
            // QualificationDatas; anything else sets it to null. Merging into the product happens
            // only while the tag is still the current Value.
            ThreadProxy.Execute(productCategory.CategoryQualificationsList, this.Value.CategoryId, new Action<ThreadProxyCallbackResult>((obj) =>
                {
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                        return;
                    }
                    // The as cast gives null when the result is not a qualification array, and the
                    // check below then sends that case to the null branch.
                    CategoryQualification[] datas = obj.Result as CategoryQualification[];
                    if (datas.IsEmptyAndGreaterThanZero())
                    {
                        this.QualificationDatas = datas;
                    }
                    else
                    {
                        this.QualificationDatas = null;
                    }
                    if (obj.Tag == this.Value && QualificationDatas.IsEmptyAndGreaterThanZero())
                    {
                        // When the product already holds qualification entries with a non-blank
                        // value, those values are copied by key into the fresh list, and the fresh
                        // list then replaces the product's list. Example: the query returns keys A
                        // and B and the product has A="x"; A takes "x", and B keeps the value the
                        // query returned.
                        if (Value.QualificationStruct != null && Value.QualificationStruct.Where(i => !string.IsNullOrWhiteSpace(i.Value)).ToArray().IsEmptyAndGreaterThanZero())
                        {
                            foreach (var item in QualificationDatas)
                            {
                                if (this.Value.QualificationStruct.FirstOrDefault(i => i.Key == item.Key) != null)
                                {
                                    item.Value = Value.QualificationStruct.FirstOrDefault(i => i.Key == item.Key).Value;
                                }
                            }
                            Value.QualificationStruct = QualificationDatas?.ToList();
                        }
                        else
                        {
                            // When the product has no filled entries, each fresh item is wired to
                            // ValueChage, so the first edit attaches the list to the product.
                            foreach (var item in QualificationDatas)
                            {
                                item.ValueChage += ValueChage;
                            }
                        }
                    }
                }), Value);

            // Both keyword lookups run without a callback, so their results and errors are not
            // handled here.
            ThreadProxy.Execute(GetKeywordsSoaringWords, (Action<ThreadProxyCallbackResult>)null);
            ThreadProxy.Execute(GetKeywordsTrendingsearchs, (Action<ThreadProxyCallbackResult>)null);


        }


        /// <summary>
        /// Attaches the qualification list only while the product has none. Later edits change the
        /// items in place and do not replace the product's list.
        /// </summary>
        public void ValueChage()
        {
            if (this.Value.QualificationStruct == null)
            {
                this.Value.QualificationStruct = QualificationDatas?.ToList();
            }
        }
        private void LoadDataCallback(ThreadProxyCallbackResult result)
        {
            // The progress bar is hidden before the error check, so it also clears when the load
            // fails.
            this.IsShowProgress = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(string.Format(Lang.LoadProductFailFormat, result.Error.Message));
                return;
            }
            if (result.Result != null)
            {
                AliProduct product = result.Result as AliProduct;
                // A result whose ID no longer equals LocalId belongs to an older request and is
                // not installed, so a slow load cannot override a newer selection. The template
                // list is reloaded either way.
                if (product.ID == this.LocalId)
                {
                    var error = product.Error;
                    this.Value = product;
                    SkuPrice = this.Value.MaxPrice.ToString();
                    this.IsUpdate = false;
                    // IsUpdateCurrency marks a product whose price currency differs from the
                    // current shop's currency.
                    this.IsUpdateCurrency = product.Currency != CurrentShop.Currency;
                    // Subscribes to keyword changes, then calls OnKeyword once so qualifications
                    // load right away. The guid is stored last, for LoadData's unsaved-changes
                    // check.
                    this.Value.KeywordChanged += OnKeyword;
                    OnKeyword(null, EventArgs.Empty);
                    guid = this.Value.guid;
                }
                this.TemplateAll = new ObservableCollection<CategoryProAttrTemplate>(this.productBasis.GetAttrTems());

            }
            else
            {
                this.Value = null;
            }
        }
        #endregion
        #region Properties
        #region Value 当前产品
        /// <summary>
        /// 当前产品。
        /// </summary>
        public AliProduct Value
        {
            get { return _value; }
            // The setter is private, and OnValueChanged runs only when the reference actually
            // changes.
            private set
            {
                if (_value != value)
                {
                    _value = value;
                    this.OnValueChanged();
                }
            }
        }
        /// <summary>
        /// 当前产品改变之后。
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // Command availability is refreshed first. Then Value and the two counts derived from
            // it are announced, so bound views re-read them, and finally category forecasting runs
            // for the new product.
            this.QueryCommand();
            this.OnPropertyChanged("Value");
            this.OnPropertyChanged("CustomPropertyCount");
            this.OnPropertyChanged("SkuCount");
            this.CategoryForecast();
        }
        #endregion

        #region CustomPropertyCount 自定义属性数量
        /// <summary>
        /// 自定义属性数量。
        /// </summary>
        public int CustomPropertyCount
        {
            // The getter derives the count from Value, not from the backing field. Bindings update
            // through the notification that OnValueChanged raises.
            get
            {
                if (this.Value != null && this.Value.CustomPropertyList != null)
                    return this.Value.CustomPropertyList.Count();
                else return 0;
            }
            set
            {
                if (_customPropertyCount != value)
                {
                    _customPropertyCount = value;
                    this.OnPropertyChanged("CustomPropertyCount");
                }
            }
        }
        #endregion

        #region SkuCount 产品变体数量
        /// <summary>
        /// 产品变体数量。
        /// </summary>
        public int SkuCount
        {
            get
            {
                // Returns 0 when there is no product or SKU property list, or when SkuPriceList
                // fails IsEmptyAndGreaterThanZero. Otherwise it returns the number of SKU price
                // rows.
                if (this.Value == null || this.Value.SkuPropertyList == null ||
                    !this.Value.SkuPriceList.IsEmptyAndGreaterThanZero())
                    return 0;
                return this.Value.SkuPriceList.Count();
            }
            set
            {
                if (_skuCount != value)
                {
                    _skuCount = value;
                    this.OnPropertyChanged("SkuCount");
                }
            }
        }
        #endregion

        #region IsAutoSku 是否启用变体自动处理
        /// <summary>
        /// 获取或设置一个值指示当前处理的属性是否为SKU。
        /// </summary>
        public bool IsAutoSku
        {
            get { return _isAutoSku; }
            set
            {
                if (_isAutoSku != value)
                {
                    _isAutoSku = value;
                    this.OnPropertyChanged("IsAutoSku");
                }
            }
        }
        #endregion

        #region Message 消息
        /// <summary>
        /// 消息。
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }
        #endregion

        #region IsShowProgress 是否正在显示进度条
        /// <summary>
        /// 获取或设置一个值指示是否正在显示进度条。
        /// </summary>
        public bool IsShowProgress
        {
            get { return _isShowProgress; }
            set
            {
                if (_isShowProgress != value)
                {
                    _isShowProgress = value;
                    this.OnPropertyChanged("IsShowProgress");
                }
            }
        }
        #endregion

        /// <summary>
        /// 刷新各命令的可执行状态。
        /// </summary>
        public void QueryCommand()
        {
            // Each command re-evaluates whether it can run; this is called whenever Value changes,
            // because the commands depend on the current product.
            ProductSaveAndPublish.OnCanExecuteChanged();
            ProductSaveAs.OnCanExecuteChanged();
            ProductSave.OnCanExecuteChanged();
            ProductSaveDraft.OnCanExecuteChanged();
            ProductReset.OnCanExecuteChanged();
            ProductSynchronization.OnCanExecuteChanged();
            Translate.OnCanExecuteChanged();
        }

        #region SkuAttributes SKU属性().
        /// <summary>
        /// 获取SKU属性。
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2ForSku> SkuAttributes
        {
            get { return _skuAttributes; }
            set
            {
                if (_skuAttributes != value)
                {
                    _skuAttributes = value;
                    this.OnPropertyChanged("SkuAttributes");
                    // HasSkuAttributes is derived from SkuAttributes, so it is announced together
                    // with it.
                    this.OnPropertyChanged("HasSkuAttributes");
                }
            }
        }

        /// <summary>
        /// 获取一个值指示是否具有SKU属性。
        /// </summary>
        public bool HasSkuAttributes
        {
            get { return this.SkuAttributes != null && this.SkuAttributes.Count > 0; }
        }
        #endregion
        #region BasicAttributes 基本属性。
        /// <summary>
        /// 获取基本属性。
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2> BasicAttributes
        {
            get { return _basicAttributes; }
            set
            {
                if (_basicAttributes != value)
                {
                    _basicAttributes = value;
                    this.OnPropertyChanged("BasicAttributes");
                }
            }
        }
        #endregion

        #region SkuPrice SKU价格完全统一。
        /// <summary>
        /// SKU价格完全统一
        /// </summary>
        public string SkuPrice
        {
            get { return _skuPrice; }
            set
            {
                if (_skuPrice != value)
                {
                    _skuPrice = value;
                    this.OnPropertyChanged("SkuPrice");
                }
            }
        }

        /// <summary>
        /// 执行SKU价格完全统一的操作。
        /// </summary>
        public void SetSkuPrice()
        {
            // Runs only when there are SKU price rows. The text must parse as a double greater
            // than 0, using the current culture: "12.5" sets every row to 12.5, while "0" or "abc"
            // shows SkuPriceInvalid and leaves the rows unchanged.
            if (this.Value != null && this.Value.SkuPriceList != null && this.Value.SkuPriceList.Count > 0)
            {
                double price;
                if (double.TryParse(this.SkuPrice, out price) && price > 0)
                {
                    foreach (var item in this.Value.SkuPriceList)
                    {
                        item.SkuPrice = price;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.SkuPriceInvalid);
                }
            }
        }
        #endregion

        #region IpmSkuStock 批量对SKU库存进行设置
        /// <summary>
        /// 批量对SKU库存进行设置。
        /// </summary>
        public string IpmSkuStock
        {
            get { return _ipmSkuStock; }
            set
            {
                if (_ipmSkuStock != value)
                {
                    _ipmSkuStock = value;
                    this.OnPropertyChanged("IpmSkuStock");
                }
            }
        }
        #endregion

        #region SelectBasisInfo 模板选择

        public BasisProductConfigInfo SelectBasisInfo
        {
            get { return _selectBasisInfo; }
            set
            {
                if (_selectBasisInfo != value)
                {
                    _selectBasisInfo = value;
                    this.OnPropertyChanged("SelectBasisInfo");
                }
            }
        }

        /// <summary>
        /// 设置选中的基础信息模板
        /// </summary>
        public string SelectBasisInfoValue
        {
            get { return _selectBasisInfoValue; }
            set
            {
                if (_selectBasisInfoValue != value)
                {
                    _selectBasisInfoValue = value;
                    this.OnPropertyChanged("SelectBasisInfoValue");
                }
            }
        }
        /// <summary>
        /// 根据输入模板
        /// </summary>
        public List<JSON.GTA.Ali.Entity.ProductDetailNew> InputProductBasisData1(ReadOnlyCollection<DeTailLocale> aliPro, string selectBasisInfoValue)
        {
            // Returns the MobileDetail list of the first mobile template whose TempName equals the
            // selected value. The aliPro argument plays no part.
            return this.productBasis.MobilePhoneItems.Where(m => m.TempName == selectBasisInfoValue).FirstOrDefault().MobileDetail;
        }
        /// <summary>
        /// 根据输入模板
        /// </summary>
        public void InputProductBasisData(AliProduct aliPro, string selectBasisInfoValue)
        {
            // Copies the unit, weight, delivery, freight, packaging and group settings of the
            // first basis template whose FileName matches onto the product. With no match, the
            // product is left as it was. CategoryId is assigned only when it differs.
            BasisProductConfigInfo basis = this.productBasis.BasisItems.Where(m => m.FileName == selectBasisInfoValue).FirstOrDefault();
            if (basis != null)
            {

                aliPro.AddUnit = basis.AddUnit;
                aliPro.AddWeight = basis.AddWeight;
                aliPro.BaseUnit = basis.BaseUnit;
                if (aliPro.CategoryId != basis.CategoryID)
                    aliPro.CategoryId = basis.CategoryID;
                aliPro.DeliveryTime = basis.DeliveryTime;
                aliPro.FreightTemplateId = basis.FreightTemplateId;
                aliPro.PromiseTemplateID = basis.PromiseTemplateID;
                aliPro.GrossWeight = basis.GrossWeight;
                aliPro.GroupIds = basis.GroupIds;
                aliPro.IsPackSell = basis.IsPackSell;
                aliPro.LotNum = basis.LotNum;
                aliPro.PackageHeight = basis.PackageHeight;
                aliPro.PackageLength = basis.PackageLength;
                aliPro.PackageWidth = basis.PackageWidth;
                aliPro.PackageType = basis.PackageType;
                aliPro.SizeChartId = basis.SizeChartId;
                aliPro.UnitID = basis.UnitID;
                aliPro.WsValidNum = basis.WsValidNum;
            }
        }


        public MobileDetail[] GetMobileDetail(string detail)
        {
            // The first alternative matches any tag with a src attribute, quoted with a matching
            // quote or unquoted, and captures the URL as src. The second captures a text run
            // between tags as txt. Matches become blocks in document order: one single-column
            // image block per src and one text block per non-blank txt; other matches are dropped.
            // Example: "<p>Hi</p><img src=\"a.jpg\">" gives a text block "Hi" followed by an image
            // block for a.jpg.
            Regex reg = new Regex(@"(?is)<[^>]*?src=(['""]?)(?<src>[^'""\s>]+)\1[^>]*>|(?is)<*?[^>]>(?<txt>[^<]+)<[^<]", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            MatchCollection mc = reg.Matches(detail);
            List<MobileDetail> datas = new List<MobileDetail>();
            foreach (Match m in mc)
            {
                string src = m.Groups["src"].Value;
                string txt = m.Groups["txt"].Value;
                if (!string.IsNullOrWhiteSpace(src))
                {
                    MobileDetailForImage item = new MobileDetailForImage();
                    item.Col = 1;
                    item.Images = new MobileDetailForImageItem[]
                    {
                        new MobileDetailForImageItem(){ ImgUrl=src }
                    };
                    datas.Add(item);
                }
                else if (!string.IsNullOrWhiteSpace(txt))
                {
                    MobileDetailForText item = new MobileDetailForText();
                    item.Content = txt;
                    datas.Add(item);
                }
            }
            return datas.ToArray();
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="FileName">模板名称</param>
        public void SaveAsProductBasisData(string FileName, Guid ID)
        {
            // Builds a basis template with the given ID and name from the current product's
            // fields, the reverse of InputProductBasisData. It is saved only when the template
            // reports no Error; otherwise that error is shown. With no product loaded, a prompt is
            // shown instead.
            if (Value != null)
            {
                BasisProductConfigInfo basis = new BasisProductConfigInfo();
                basis.ID = ID;
                basis.FileName = FileName;
                basis.AddUnit = Value.AddUnit;
                basis.AddWeight = Value.AddWeight;
                basis.BaseUnit = Value.BaseUnit;
                if (Value.CategoryId != basis.CategoryID)
                    basis.CategoryID = Value.CategoryId;
                // The basis template stores DeliveryTime as a byte, so the product value is
                // narrowed by the cast.
                basis.DeliveryTime = (byte)Value.DeliveryTime;
                basis.FreightTemplateId = Value.FreightTemplateId;
                basis.PromiseTemplateID = Value.PromiseTemplateID;
                basis.GrossWeight = Value.GrossWeight;
                basis.GroupIds = Value.GroupIds == null ? null : new JSON.GTA.ComponentModel.SortReadOnlyCollection<long>(Value.GroupIds);
                basis.IsPackSell = Value.IsPackSell;
                basis.LotNum = Value.LotNum;
                basis.PackageHeight = Value.PackageHeight;
                basis.PackageLength = Value.PackageLength;
                basis.PackageWidth = Value.PackageWidth;
                basis.PackageType = Value.PackageType;
                basis.SizeChartId = Value.SizeChartId;
                basis.UnitID = Value.UnitID;
                basis.WsValidNum = Value.WsValidNum;
                if (string.IsNullOrWhiteSpace(basis.Error))
                {
                    if (this.productBasis.SaveData(basis))
                    {
                        MessageBoxHelper.ShowMessage("操作成功");
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("操作失败");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(basis.Error.ToString());
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请填写产品信息");
            }
        }
        internal void ModuleLoadData()
        {
            // The progress bar is shown before the background load; CallbackMethod receives the
            // ThreadProxy result.
            this.OnIsShowProgressBar(true);
            ThreadProxy.Execute(moduleBLL.LoadNewData, CallbackMethod);
        }
        public void SaveAsMobileDetail(string FileName, List<ProductDetailNew> MobileDetail, Guid ID)
        {
            // Only a null list is rejected, so an empty list is saved as a template with no
            // blocks.
            if (MobileDetail != null)
            {
                MobileDetailTemplate mobileDetail = new MobileDetailTemplate();
                mobileDetail.ID = ID;
                mobileDetail.TempName = FileName;
                mobileDetail.MobileDetail = MobileDetail;
                if (this.productBasis.SaveMobileDetail(mobileDetail))
                {
                    MessageBoxHelper.ShowMessage("操作成功");
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作失败");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("模板内容不能为空！");
            }
        }

        /// <summary>
        /// 执行批量对SKU库存进行设置的操作。
        /// </summary>
        public void SetIpmSkuStock()
        {
            // Works like SetSkuPrice, but the text must parse as a whole number of at least 0. "0"
            // sets every row's stock to 0, while "1.5" or "-3" shows InvalidInt64 and changes
            // nothing.
            if (this.Value != null && this.Value.SkuPriceList != null && this.Value.SkuPriceList.Count > 0)
            {
                long value;
                if (long.TryParse(this.IpmSkuStock, out value) && value >= 0)
                {
                    foreach (var item in this.Value.SkuPriceList)
                    {
                        item.IpmSkuStock = value;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.InvalidInt64);
                }
            }
        }
        #endregion

        #region IsOpenError 当商品含有错误信息时
        /// <summary>
        /// 获取一个值标识当商品含有错误信息时，打开错误页
        /// </summary>
        public bool IsOpenError
        {
            get { return _isOpenError; }
            set
            {
                if (_isOpenError != value)
                {
                    _isOpenError = value;
                    this.OnPropertyChanged("IsOpenError");
                }
            }
        }
        #endregion


        private bool Verify()
        {
            return this.VerifyFormat();
        }

        private bool VerifyFormat()
        {
            // The product's own Error text is checked first. If it is non-empty, the text is
            // shown, IsOpenError turns on the error page and the method returns false. Otherwise
            // the result comes from VerifyBasicAttributes. Value must be set before this is
            // called.
            this.IsOpenError = false;
            string val = Value.Error;
            if (string.IsNullOrEmpty(val))
            {
                return VerifyBasicAttributes();
            }
            else
            {
                MessageBoxHelper.ShowMessage(val);
                this.IsOpenError = true;
            }
            return false;
        }
        #endregion
    }
}
