/*
 * Converts a scraped product record into a marketplace product entity, and acts as a view model
 * that applies the user's chosen publishing defaults and description template. The static
 * ConvertData copies a CaptureProduct field by field and fills in fallback values. It then calls
 * the GetProduct* helpers to build the SKUs, category properties, custom properties, source and
 * unit. Instances hold shared state: the selected basis configuration, whose ID is saved to
 * BaseInfo.txt under Capture/Setting and restored at construction, and the selected detail
 * template, read from the XML file at productBasis.TemplateSettingPath. InputProductBasisData and
 * GetAliProductDetailContent apply that selection to a converted product, and the notification and
 * IDataErrorInfo members let a bound view react and validate.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace JSON.GTA.Ali.ConverterCaptureData
{

    /// <summary>
    /// 如果有任何关于速卖通获取基本信息通用类方法都应放在这里
    /// </summary>
    public class CaptureBaseViewModel : INotifyPropertyChanged , IDataErrorInfo
    {
        #region 属性
        /// <summary>
        /// Supplies the basis configuration list, the template XML path and the template list that
        /// the loaders and detail builder read; it must be assigned before
        /// LoadDefaultDetailTemplate and LoadBaseInfoMoudl run.
        /// </summary>
        public ProductBasisInfoBLL productBasis { get; private set; } 
        protected Product bllProduct { get; private set; }
        /// <summary>
        /// The order of steps matters: AliCaptureSettingPath must exist before LoadBaseInfoMoudl
        /// reads BaseInfo.txt there, and productBasis must be created before either loader touches
        /// its members.
        /// </summary>
        public CaptureBaseViewModel(ONLINE_SHOP shop)
        {
            CurrentShop = shop;
            

            // Settings live in a Capture folder next to the assembly that defines the runtime
            // type, with the Setting subfolder holding BaseInfo.txt.
            aliFilePath = Path.Combine(Utilities.AssemblyUtility.GetAssemblyDirectory(this.GetType().Assembly),"Capture");
            AliCaptureSettingPath = Path.Combine(aliFilePath,"Setting");
            if (!File.Exists(AliCaptureSettingPath)) { Directory.CreateDirectory(AliCaptureSettingPath); }

            bllProduct = JSON.GTA.Ali.BLL.Product.EnsureInstance(CurrentShop);

            // 初始化
            FreightBLL = JSON.GTA.Ali.BLL.FreightTemplateBLL.EnsureInstance(CurrentShop);
            PromiseBLL = JSON.GTA.Ali.BLL.PromiseTemplateBLL.EnsureInstance(CurrentShop);
            productBasis = JSON.GTA.Ali.BLL.ProductBasisInfoBLL.CreateInstances();
            // Selects the template whose Default element is "true", if the template file exists.
            LoadDefaultDetailTemplate();
            // Restores the selection through the SelectBasisInfo setter, so it raises
            // PropertyChanged and writes the same ID back to BaseInfo.txt.
            LoadBaseInfoMoudl();
        }


        /// <summary>
        /// Builds a new AliProduct from captured data without needing an instance; the helpers it
        /// calls write straight into the product being built.
        /// </summary>
        public static AliProduct ConvertData(CaptureProduct captureProduct)
        {
            var aliProudct = new AliProduct();
            //生成ID
            try
            {
                // Fixed defaults are UnitID 1 and DeliveryTime 7. A package side or gross weight
                // of 0 becomes 1, so height 0 gives 1 and height 12 stays 12. Lot size and package
                // sides go through ToString and then Parse, so a value whose text is not an
                // integer throws. The bulk discount is formatted with "0" first, which rounds 12.6
                // to 13. The helpers run last, in order, and GetProductUnit replaces UnitID 1 only
                // when a unit name matches.
                aliProudct.ID = captureProduct.ProductLocalId;
                //产品标题
                aliProudct.Subject = captureProduct.Subject;

                //类目编号
                aliProudct.CategoryId = captureProduct.CategoryId;

                //类目名称
                aliProudct.CategoryName = captureProduct.CategoryName;
                //详细描述
                aliProudct.Detail = captureProduct.ProductDeteil;
                //大的关键词
                aliProudct.Keyword = captureProduct.Keyword;
                //产品关键词1
                aliProudct.ProductMoreKeywords1 = captureProduct.Productmorekeyword1;

                //产品关键词2
                aliProudct.ProductMoreKeywords2 = captureProduct.Productmorekeyword2;

                //图片
                aliProudct.Images = AliProductImage.Create(captureProduct.ProductImg.ToList<string>());

                //产品单位
                aliProudct.UnitID = 1;

                //发货期
                aliProudct.DeliveryTime = 7;

                //是否打包
                aliProudct.PackageType = captureProduct.IsPackSale == 1 ? true : false;

                //打包数量
                aliProudct.LotNum = uint.Parse(captureProduct.PackSaleCount.ToString());

                //打包高

                aliProudct.PackageHeight = int.Parse(captureProduct.PackageHeigth.ToString()) == 0 ? 1 : int.Parse(captureProduct.PackageHeigth.ToString());
                //打包长
                aliProudct.PackageLength = int.Parse(captureProduct.PackageLength.ToString()) == 0 ? 1 : int.Parse(captureProduct.PackageLength.ToString());

                //打包宽
                aliProudct.PackageWidth = int.Parse(captureProduct.PackageWidth.ToString()) == 0 ? 1 : int.Parse(captureProduct.PackageWidth.ToString());

                //毛重

                aliProudct.GrossWeight = captureProduct.ProductWeight == 0 ? 1 : captureProduct.ProductWeight;

                //是否支持批发
                aliProudct.IsBulk = captureProduct.IsBulk == 1 ? true : false;

                //起批量
                aliProudct.BulkOrder = captureProduct.BulkMinQuautity;

                //折扣
                aliProudct.BulkDiscount = int.Parse(captureProduct.BulkDisCount.ToString("0"));


                //产品价格
                aliProudct.ProductPrice = captureProduct.ProductPrice;

                //尺码组合价格

                GetProductSkuPrice(aliProudct, captureProduct);

                //类目属性
                GetProductProperty(aliProudct, captureProduct);

                //独立属性

                GetProductCustomProperty(aliProudct, captureProduct);

                //货源

                GetProductSouce(aliProudct, captureProduct);

                //产品单位
                GetProductUnit(aliProudct, captureProduct);
            }
            catch
            {

            }

            // The empty catch above swallows any exception, so the caller gets a product filled
            // only up to the failing step, with nothing marking it as incomplete.
            return aliProudct;

        }

        /// <summary>
        /// 产品单位
        /// </summary>
        /// <param name="aliProduct"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductUnit(AliProduct aliProduct,
            CaptureProduct captureProduct)
        {
            // Units come from the shared UnitBLL instance; an empty list simply leaves UnitID
            // unchanged.
            var units = UnitBLL.Instance.Units;

            // The trimmed captured unit is compared exactly, with case counting, against the
            // English name, the Chinese name and EnNames; the first unit that matches any of them
            // wins.
            AliUnit unitEntity = units.FirstOrDefault<AliUnit>(p => p.EnName == captureProduct.ProductUnit.Trim() || p.CnName == captureProduct.ProductUnit.Trim() || p.EnNames == captureProduct.ProductUnit.Trim());

            // On no match the UnitID set earlier (1 from ConvertData) is kept.
            if (unitEntity != null)
            {
                aliProduct.UnitID = unitEntity.Id;
            }

        }

        /// <summary>
        /// 货源
        /// </summary>
        /// <param name="aliProduct"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductSouce(AliProduct aliProduct,
            CaptureProduct captureProduct)
        {
            // The source list always has exactly one entry, whatever site the product was captured
            // from.
            var sourceListProp = new AliProductSource[1];
            // 是否来自速卖通 都需要模拟来源
            var sourceItem = new AliProductSource();
            sourceItem.Uri = captureProduct.CaptureUrl;

            if (sourceItem.Uri.Contains("aliexpress.com"))
            {
                sourceItem.Title = "www.aliexpress.com";
            }
            else if (sourceItem.Uri.Contains("ebay.com"))
            {
                sourceItem.Title = "www.ebay.com";
            }
            else if (sourceItem.Uri.Contains("taobao.com"))
            {
                sourceItem.Title = "www.taobao.com";
            }
            else if (sourceItem.Uri.Contains("dhgate.com"))
            {
                sourceItem.Title = "www.dhgate.com";
            }
            else if (sourceItem.Uri.Contains("1688.com"))
            {
                sourceItem.Title = "www.1688.com";
            }
            // The array replaces any SourceList the product already had.
            sourceListProp[0] = sourceItem;
            aliProduct.SourceList = sourceListProp;
        }

        /// <summary>
        /// 独立属性
        /// </summary>
        /// <param name="aliProduct"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductCustomProperty(AliProduct aliProduct,
            CaptureProduct captureProduct)
        {
            // Failures here are swallowed locally, so ConvertData still continues with the
            // SKU-independent steps that follow.
            try
            {
                var property = new List<AliProductCustomProperty>();
                AliProductCustomProperty customPropertyItem = null;
                // When the captured list is null, CustomPropertyList is not assigned at all,
                // rather than set to an empty collection.
                if (captureProduct.CustomPropertyList != null)
                {

                    foreach (var p in captureProduct.CustomPropertyList)
                    {
                        customPropertyItem = new AliProductCustomProperty();
                        customPropertyItem.Name = p.PropertyName;
                        customPropertyItem.Value = p.PropertyValue;

                        property.Add(customPropertyItem);
                    }

                    // Each captured name/value pair becomes one entry in the same order, with no
                    // merging of duplicate names.
                    aliProduct.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(property);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sku价格
        /// </summary>
        /// <param name="aliProduct"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductSkuPrice(AliProduct aliProduct,
            CaptureProduct captureProduct)
        {
            // Builds one price entry per captured SKU and a de-duplicated list of every
            // attribute/value pair used across them. Both product collections are assigned only at
            // the end, so an exception (for example a null PriceSkuList) leaves both unset.
            try
            {
                // Indexes match the captured SKUs one to one, so priceList[i] always describes
                // PriceSkuList[i].
                AliProductSkuPrice[] priceList = new AliProductSkuPrice[captureProduct.PriceSkuList.Length];
                // Created once outside the loop, so it gathers the properties of every SKU; the
                // second pass below removes repeats from it.
                List<AliProductSkuProperty> aliProductSkuPropertyList = new List<AliProductSkuProperty>();
                for (int i = 0; i < captureProduct.PriceSkuList.Length; i++)
                {
                    AliProductSkuProperty aliProductSkuProperty = null;
                    // Each captured SKU property carries an attribute ID, a value ID and an
                    // optional image that becomes the property's custom image.
                    for (int j = 0; j < captureProduct.PriceSkuList[i].SkuPropertyList.Length; j++)
                    {
                        var attrID = captureProduct.PriceSkuList[i].SkuPropertyList[j].AttrId;
                        var attrValueID = captureProduct.PriceSkuList[i].SkuPropertyList[j].AttrValueId;

                        aliProductSkuProperty = new AliProductSkuProperty(attrID, attrValueID);
                        aliProductSkuProperty.CustomImage = AliProductImage.Create(captureProduct.PriceSkuList[i].SkuPropertyList[j].AttrValueImage);
                        aliProductSkuPropertyList.Add(aliProductSkuProperty);
                    }

                    // The price entry is built from the property list as it stands after this
                    // SKU's properties have been added.
                    AliProductSkuPrice aliProductSkuPrice = new AliProductSkuPrice(aliProductSkuPropertyList);
                    aliProductSkuPrice.SkuCode = captureProduct.PriceSkuList[i].StoreCode;
                    aliProductSkuPrice.SkuPrice = captureProduct.PriceSkuList[i].Price;
                    // Stock is not taken from the capture; every SKU is given a stock of 999.
                    aliProductSkuPrice.IpmSkuStock = 999;
                    priceList[i] = aliProductSkuPrice;
                }


                // Keeps the first occurrence of each AttrId/AttrValueId pair. For example, SKUs
                // (color red, size S) and (color red, size M) add four entries, and the repeated
                // red pair is dropped, leaving three.
                var skuPropertyItem = new List<AliProductSkuProperty>();
                var skuPropertyExist = new AliProductSkuProperty(0, 0);

                // The check is a linear search per entry, so the cost grows with the square of the
                // total property count.
                for (int i = 0; i < aliProductSkuPropertyList.Count(); i++)
                {
                    skuPropertyExist = skuPropertyItem.FirstOrDefault<AliProductSkuProperty>
                        (p => p.AttrId == aliProductSkuPropertyList[i].AttrId &&
                             p.AttrValueId == aliProductSkuPropertyList[i].AttrValueId);
                    if (skuPropertyExist == null)
                    {
                        skuPropertyItem.Add(aliProductSkuPropertyList[i]);
                    }
                }

                // Property objects in this list are the same instances referenced by the price
                // entries, not copies.
                aliProduct.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuPropertyItem);
                aliProduct.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(priceList.ToList());


            }
            catch
            {

            }
        }


        /// <summary>
        /// 生成类目属性
        /// </summary>
        /// <param name="aliProduct"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductProperty(AliProduct aliProduct, CaptureProduct captureProduct)
        {
            // Maps each captured category property to either an ID-based or a name-based
            // AliProductProperty; an exception leaves PropertyList unassigned.
            var aliPropertyList = new List<AliProductProperty>();
            try
            {

                // A null CagegoryProperty array throws here and is caught below.
                for (int index = 0; index < captureProduct.CagegoryProperty.Length; index++)
                {
                    // 属性一： 属性值ID不为空
                    if (captureProduct.CagegoryProperty[index].PropertyValueId.ToString() != string.Empty)
                    {
                        // When the value ID's text is not empty it must parse as a long; text like
                        // "abc" throws, and every property collected so far is discarded with
                        // PropertyList left unset.
                        aliPropertyList.Add(
                            new AliProductProperty(captureProduct.CagegoryProperty[index].PropertyId,
                                                   long.Parse(captureProduct.CagegoryProperty[index].PropertyValueId.ToString())));
                    }
                    // 属性二： 属性值ID为空，使用属性值名称
                    else
                    {
                        // A property without a value ID is sent with its value name as free text
                        // instead.
                        aliPropertyList.Add(new AliProductProperty(captureProduct.CagegoryProperty[index].PropertyId, captureProduct.CagegoryProperty[index].PropertyValueName));
                    }

                }

                if (aliPropertyList != null)
                {
                    aliProduct.PropertyList = new ReadOnlyCollection<AliProductProperty>(aliPropertyList);
                }

            }
            catch
            {

            }

        }
        #endregion

        /// <summary>
        /// 通过前端设置的基础信息来加载值
        /// </summary>
        /// <param name="aliPro"></param>
        /// <returns></returns>
        public AliProduct InputProductBasisData(AliProduct aliPro)
        {
            // With no selected configuration the product is returned untouched.
            if (SelectBasisInfo != null)
            {
                aliPro.AddUnit = SelectBasisInfo.AddUnit;
                aliPro.AddWeight = SelectBasisInfo.AddWeight;
                aliPro.BaseUnit = SelectBasisInfo.BaseUnit;
                // Only a differing category is overwritten, and that raises the IsChangeCategory
                // flag; the flag is never cleared here, so it stays true for later products too.
                if (aliPro.CategoryId != SelectBasisInfo.CategoryID)
                {
                    aliPro.CategoryId = SelectBasisInfo.CategoryID;
                    // Marks that the configured category replaced the captured one.
                    this.IsChangeCategory = true;
                }
                aliPro.DeliveryTime = SelectBasisInfo.DeliveryTime;
                aliPro.FreightTemplateId = SelectBasisInfo.FreightTemplateId;
                aliPro.PromiseTemplateID = SelectBasisInfo.PromiseTemplateID;
                aliPro.GrossWeight = SelectBasisInfo.GrossWeight;
                aliPro.GroupIds = SelectBasisInfo.GroupIds;
                aliPro.IsPackSell = SelectBasisInfo.IsPackSell;
                aliPro.LotNum = SelectBasisInfo.LotNum;
                aliPro.PackageHeight = SelectBasisInfo.PackageHeight;
                aliPro.PackageLength = SelectBasisInfo.PackageLength;
                aliPro.PackageWidth = SelectBasisInfo.PackageWidth;
                aliPro.PackageType = SelectBasisInfo.PackageType;
                aliPro.SizeChartId = SelectBasisInfo.SizeChartId;
                aliPro.UnitID = SelectBasisInfo.UnitID;
                aliPro.WsValidNum = SelectBasisInfo.WsValidNum;
            }
            // Returns the same instance it was given, changed in place.
            return aliPro;
        }

        /// <summary>
        /// Wraps the captured description with the selected template's header and tail, keeping
        /// only the image tags from the description itself.
        /// </summary>
        public string GetAliProductDetailContent(string detailConten)
        {
            string resultContent = string.Empty;
            string headerDetailContent = string.Empty;
            string footerDetailContent = string.Empty;

            // When the template file is missing or no template matches, header and footer stay
            // empty and only the images and separators remain.
            string templatesetting = this.productBasis.TemplateSettingPath;
            if (File.Exists(templatesetting))
            {
                //文件存在
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(this.productBasis.TemplateSettingPath);
                XmlNode templates = xdoc.SelectSingleNode("Templates");
                foreach (XmlNode xn in templates)
                {
                    var xe = (XmlElement)xn;


                    // Templates are matched by Guid against SelectDetailTemplate; the first
                    // matching element supplies Header and Tail and stops the search.
                    if (xe.GetElementsByTagName("Guid")[0].InnerText == this.SelectDetailTemplate.Guid)
                    {


                        headerDetailContent = xe.GetElementsByTagName("Header")[0].InnerText;
                        footerDetailContent = xe.GetElementsByTagName("Tail")[0].InnerText;
                        break;
                    }
                }
            }

            // Matching ignores case, so "<IMG ...>" also counts. For a description "<p>Hi</p><img
            // src='a.jpg'><img src='b.jpg'>", the text is dropped and the result is header + "<br
            // />" + "<img src='a.jpg'><br /><img src='b.jpg'><br />" + footer + "<br />".
            Regex rx = new Regex("<img[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            //然后再生成新内容
            StringBuilder newContentSb = new StringBuilder();
            if (rx.IsMatch(detailConten))
            {
                var matchesTb = rx.Matches(detailConten);
                foreach (Match e in matchesTb)
                {
                    // Each whole tag is kept verbatim, in the order found, and followed by a line
                    // break.
                    newContentSb.Append(e.Groups[0].Value + "<br />");
                }


            }
            //最终结果
            resultContent = headerDetailContent + "<br />" + newContentSb.ToString() + footerDetailContent + "<br />";
            return resultContent;
        }

        #region 属性

        /// <summary>
        /// Set by InputProductBasisData when the configured category replaces the captured one.
        /// </summary>
        public bool IsChangeCategory { get; set; }
        public ONLINE_SHOP CurrentShop { get; private set; }
        public PromiseTemplateBLL PromiseBLL { get; private set; }
        public ProductGroupBLL GroupBLL { get; private set; }
        public FreightTemplateBLL FreightBLL { get; private set; }

        /// <summary>
        /// 是否处于等待数据加载状态
        /// </summary>
        private bool _isWaiting = false;

        /// <summary>
        /// Bound to a busy indicator; notification is raised only when the value actually changes.
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                // Skipping equal values avoids redundant PropertyChanged events.
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage = null;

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

        /// <summary>
        /// 类目 SKU相关属性
        /// </summary>
        private ReadOnlyCollection<AliProductAttribute2ForSku> _skuAttributes = null;

        /// <summary>
        /// Replacing the collection reference raises the notification; changes inside the
        /// collection do not.
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2ForSku> SkuAttributes
        {
            get
            {
                return this._skuAttributes;
            }
            set
            {
                if (this._skuAttributes != value)
                {
                    this._skuAttributes = value;
                    this.OnPropertyChanged("SkuAttributes");
                }
            }
        }

        /// <summary>
        /// Same file that LoadBaseInfoMoudl reads and SaveBaseInfoMoudlName writes.
        /// </summary>
        public string FileBaseInfoPath()
        {
            return Path.Combine(AliCaptureSettingPath,"BaseInfo.txt");
        }

        // 发布基础资料
        public string AliCaptureSettingPath;
        /// <summary>
        /// Root folder Capture beside the assembly; AliCaptureSettingPath is its Setting subfolder.
        /// </summary>
        protected string aliFilePath;

        /// <summary>
        /// 选择的产品发布配置项
        /// </summary>
        private BasisProductConfigInfo _selectBasisInfo = null;

        /// <summary>
        /// Holds the chosen publishing defaults that InputProductBasisData copies onto products,
        /// and that the validation indexer requires to be non-null.
        /// </summary>
        public BasisProductConfigInfo SelectBasisInfo
        {
            get
            {
                return this._selectBasisInfo;
            }
            set
            {
                if (this._selectBasisInfo != value)
                {
                    this._selectBasisInfo = value;
                    this.OnPropertyChanged("SelectBasisInfo");
                    // Each real change saves the new ID straight away, so the choice survives a
                    // restart; setting null saves nothing and leaves the old ID in the file.
                    this.SaveBaseInfoMoudlName();
                }
            }
        }
       
        /// <summary>
        /// 产品详情消息模板
        /// </summary>
        private DetailTemplateEntity _selectDetailTemplate = null;

        /// <summary>
        /// The template whose Guid GetAliProductDetailContent looks up in the XML file.
        /// </summary>
        public DetailTemplateEntity SelectDetailTemplate
        {
            get { return _selectDetailTemplate; }
            set
            {
                if (_selectDetailTemplate != value)
                {
                    _selectDetailTemplate = value;
                    OnPropertyChanged("SelectDetailTemplate");
                }
            }
        }

        /// <summary>
        /// 加载基础前置配置资料
        /// </summary>
        private void LoadBaseInfoMoudl()
        {
            // Restores the saved choice. If the file is missing or its text matches no item's ID,
            // SelectBasisInfo stays null.
            string baseInfo = this.FileBaseInfoPath();
            if(File.Exists(baseInfo))
            {
                // The whole file text is compared with ID.ToString() exactly, so stray whitespace
                // or a trailing newline prevents a match.
                var moudlName = File.ReadAllText(baseInfo,Encoding.UTF8);

                var moudl = productBasis.BasisItems.FirstOrDefault<BasisProductConfigInfo>(p => p.ID.ToString() == moudlName);
                if (moudl != null)
                {
                    this.SelectBasisInfo = moudl;
                }
            }
        }
        
        /// <summary>
        /// 持久化基础前置配置名称
        /// </summary>
        private void SaveBaseInfoMoudlName()
        {
            // A null selection leaves the saved file as it is.
            if (this.SelectBasisInfo == null)
            {
                return;
            }
            // Overwrites the file with just the ID text, the format LoadBaseInfoMoudl expects.
            File.WriteAllText(
                Path.Combine(AliCaptureSettingPath, "BaseInfo.txt")
                , this.SelectBasisInfo.ID.ToString()
                );
        }
        
        /// <summary>
        /// Picks the template marked Default "true" in the XML and selects the entry in
        /// TmeplateList with the same Guid.
        /// </summary>
        public void LoadDefaultDetailTemplate()
        {
            string templatesetting = this.productBasis.TemplateSettingPath;
            if (File.Exists(templatesetting))
            {
                //文件存在
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(this.productBasis.TemplateSettingPath);
                XmlNode templates = xdoc.SelectSingleNode("Templates");

                // Every element is visited without stopping, so if several are marked default the
                // last one wins; a default Guid absent from TmeplateList sets the selection to
                // null.
                foreach (XmlNode xn in templates)
                {
                    var xe = (XmlElement)xn;
                    //Default
                    if (xe.GetElementsByTagName("Default")[0].InnerText == "true")
                    {
                        if (this.productBasis.TmeplateList != null)
                        {
                            this.SelectDetailTemplate = this.productBasis.TmeplateList.ToList<DetailTemplateEntity>().FirstOrDefault<DetailTemplateEntity>(p => p.Guid == xe.GetElementsByTagName("Guid")[0].InnerText);
                        }
                    }
                }
            }
        }

        //作用：当有修改过 window地方 会调用这个方法
        public void LoadForUpdateOradd()
        {
            // Rebuilds the template list from the XML file after templates were added or edited,
            // then re-selects a template.
            string templatesetting = this.productBasis.TemplateSettingPath;
            List<DetailTemplateEntity> templateEntity = new List<DetailTemplateEntity>();

            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(templatesetting);
            XmlNode templates = xdoc.SelectSingleNode("Templates");
            DetailTemplateEntity entity;

            // Each element supplies Name and Guid; the entries built here are real templates, so
            // IsEmpty is false.
            foreach (XmlNode xn in templates)
            {
                entity = new DetailTemplateEntity();
                var xe = (XmlElement)xn;
                entity.TemplateName = xe.GetElementsByTagName("Name")[0].InnerText;
                entity.Guid = xe.GetElementsByTagName("Guid")[0].InnerText;
                entity.IsEmpty = false;
                templateEntity.Add(entity);
            }
            var entityList = new List<DetailTemplateEntity>();
            // A placeholder with a null Guid and IsEmpty true always comes first, ahead of the
            // templates read from the file.
            entityList.Add(new DetailTemplateEntity { TemplateName = "请选择", Guid = null, IsEmpty = true });
            entityList.AddRange(templateEntity);
            // Replaces the list object, so any earlier DetailTemplateEntity instances are no
            // longer part of it.
            productBasis.TmeplateList = new ObservableCollection<DetailTemplateEntity>(entityList);

            // With no selection, or a selection whose name no longer appears (for example after a
            // rename), the default template is chosen instead; otherwise the same-named entry is
            // looked up again.
            if (this.SelectDetailTemplate == null)
            {
                this.LoadDefaultDetailTemplate();
            }
            else if (templateEntity.FirstOrDefault<DetailTemplateEntity>(p => p.TemplateName == this.SelectDetailTemplate.TemplateName) == null)
            {
                //若原来选定的不在列表中 则重新加载默认模板
                this.LoadDefaultDetailTemplate();
            }
            else
            {
                if (this.productBasis.TmeplateList != null && this.productBasis.TmeplateList.Count != 0)
                {
                    // Re-fetching by name points the selection at the object in the rebuilt list
                    // rather than the stale one; matching is by TemplateName, not by Guid.
                    this.SelectDetailTemplate = this.productBasis.TmeplateList.FirstOrDefault<DetailTemplateEntity>(p => p.TemplateName == this.SelectDetailTemplate.TemplateName);
                }
            }
        }
        
        #endregion

        #region 实现INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Combined validation message for the whole object: the non-blank results of the
        /// per-property checks joined by newlines, empty when all pass.
        /// </summary>
        public string Error
        {
            get
            {
                string[] ar = new string[] {
                    this["SelectBasisInfo"]
                };
                // Only SelectBasisInfo is checked, so the result is either empty or that single
                // message.
                return string.Join(Environment.NewLine, ar.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Per-property validation used by IDataErrorInfo bindings.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Any property name other than SelectBasisInfo is always valid and returns an
                // empty string.
                switch (columnName)
                {
                    case "SelectBasisInfo":
                        if (SelectBasisInfo == null)
                        {
                            // A missing configuration is the only error this view model reports.
                            return "请选择一项配置信息！";
                        }
                        break;
                    default:
                        return string.Empty;
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
