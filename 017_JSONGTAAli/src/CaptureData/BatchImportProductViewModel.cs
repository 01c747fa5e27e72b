using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GTA.AliTranslate.SdkModel;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.CaptureData;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.Util;
using JSON.GTA.ComponentModel;
using System.ComponentModel;
using JSON.GTA.Ali.CaptureData;


namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 批量抓取导入产品，批量抓取使用的ViewModel
    /// </summary>
    public class BatchImportProductViewModel : CaptureBaseViewModel
    {
        private JSON.GTA.Ali.BLL.MappingBLL mappingBLL;  //映射业务
        private string[] _captureData = new string[] { "编辑基本信息", "设置系统属性", "设置规格属性" };
        private string _captureDataSelect;
        
        
        
        //是否采集详情图片
        private bool _isDetailImage;
        //原始采集数据集合
        private CaptureProduct[] _captureProducts;
        //转换后的Ali数据集合
        private List<AliProduct> _aliProducts;
        private List<List<CaptureAttrMapping>> CaptureAttrMappingss = new List<List<CaptureAttrMapping>>();

        public readonly JSON.GTA.Ali.BLL.ProductCategory2BLL _categoryBLL;

        public BatchImportProductViewModel(CaptureProduct[] products, OnlineShop[] toShops) : base(toShops)
        {
            if(products == null) throw new ArgumentNullException("CaptureProduct");
            CaptureDataSelect = CaptureDatas[0];
            CaptureProducts = products;
            mappingBLL = new MappingBLL();
            this._categoryBLL = JSON.GTA.Ali.BLL.ProductCategory2BLL.CreateInstance(this.CurrentShop);

            GetIsDetailImageFile();
        }

        #region  product属性
        public string[] CaptureDatas
        {
            get { return _captureData; }
            set
            {
                if (_captureData != value)
                {
                    _captureData = value;
                    OnPropertyChanged("CaptureDatas");
                }
            }
        }
        public string CaptureDataSelect
        {
            get { return _captureDataSelect; }
            set
            {
                if (_captureDataSelect != value)
                {
                    _captureDataSelect = value;
                    OnPropertyChanged("CaptureDataSelect");
                }
            }
        }

        public bool IsDetailImage
        {
            get { return _isDetailImage; }
            set
            {
                if (_isDetailImage != value)
                {
                    _isDetailImage = value;
                    OnPropertyChanged("IsDetailImage");

                    System.IO.File.WriteAllText(IsDetailImageFile(), value.ToString());
                }
            }
        }

        private string IsDetailImageFile()
        {
            var path = System.IO.Path.Combine(AliCaptureSettingPath, "CaptureIsIsDetailImage.txt");
            return path;
        }
        private void GetIsDetailImageFile()
        {
            var path = IsDetailImageFile();

            if (System.IO.File.Exists(path))
            {
                try
                {
                    IsDetailImage = bool.Parse(System.IO.File.ReadAllText(path));
                }
                catch
                {

                }
            }
        }
        public CaptureProduct[] CaptureProducts
        {
            get { return _captureProducts; }
            set
            {
                if (_captureProducts != value)
                {
                    _captureProducts = value;
                    OnPropertyChanged("CaptureProducts");
                }
            }
        }
        public List<AliProduct> AliProducts
        {
            get { return _aliProducts; }
            set
            {
                if (_aliProducts != value)
                {
                    _aliProducts = value;
                    OnPropertyChanged("AliProducts");
                }
            }
        }

        /// <summary>
        /// 调用CaptureData.cs的ConvertData函数，将原始采集数据集合转成转成转换后的Ali数据集合
        /// </summary>
        public void ConvertProduct(int SelectedIndex)
        {
            IList<AliProduct> aliProduct = new List<AliProduct>();
            foreach (CaptureProduct p in CaptureProducts)
            {
                //添加详情图片处理(百分百阿里敏感产品LV)
                if (SelectDetailTemplate != null && SelectDetailTemplate.Guid != string.Empty)
                {
                    p.ProductDeteil = GetAliProductDetailContent(p.ProductDeteil);
                }


                AliProduct ap = InputProductBasisData(ConvertData(p, SelectedIndex), _categoryBLL);
                if (IsDetailImage)
                {
                    ap.Detail = SetDetailHtml(ap.Detail);
                }
                aliProduct.Add(ap);
            }
            AliProducts = aliProduct.ToList();
            OldProductPropertys();
        }

        public string SetDetailHtml(string productDeteil)
        {
            if (!string.IsNullOrWhiteSpace(productDeteil))
            {
                StringBuilder stringBuilder = new StringBuilder();
                MatchCollection matchCollection = System.Text.RegularExpressions.Regex.Matches(productDeteil, @"<img[^>]+>");
                if (matchCollection.Count > 0)
                {
                    foreach (var item in matchCollection)
                    {
                        if (string.IsNullOrWhiteSpace(item?.ToString()))
                        {
                            continue;
                        }

                        stringBuilder.Append("<div style=\"text-align:center;\">");
                        stringBuilder.Append(item.ToString());
                        stringBuilder.Append("</div>");
                        stringBuilder.Append(@"</br>");
                    }
                    return stringBuilder.ToString();
                }
            }
            return productDeteil;
        }

        /// <summary>
        /// 设置新属性翻译
        /// </summary>
        public void Translate(MatchSkuAttribute sku)
        {
            this.IsWaiting = true;
            this.WaitMessage = "正在翻译...";
            ThreadProxy.Execute(() =>
            {
                TranslatorBLL translatorBLL = new TranslatorBLL(this.CurrentShop, null);
                translatorBLL.Translate(sku, LanguagesEnum.English, LanguagesEnum.Chinese);
            }, (result) =>
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
            });
        }
        /// <summary>
        /// 成功数量
        /// </summary>
        public int successCount { get; set; }
        /// <summary>
        /// 失败数量
        /// </summary>
        public int failureCount { get; set; }
        /// <summary>
        /// 保存信息进行上架
        /// </summary>
        public void Save()
        {
            successCount = 0;//成功数目
            failureCount = 0;//失败数目
            List<int> ProductLocalIdList = new List<int>();

            List<ReadAttributeProperty> readAttributePropertyList = new List<ReadAttributeProperty>();
            for (int i = 0; i < this.AliProducts.Count(); i++)
            {
                this.AliProducts[i].UpdateTime = System.DateTime.Now;
                if (AliProducts[i].Images != null && AliProducts[i].Images.Count() > 6)
                {
                    AliProductImage[] img = new AliProductImage[6];
                    for (int imgIndex = 0; imgIndex < 6; imgIndex++)
                    {
                        img[imgIndex] = AliProducts[i].Images[imgIndex];
                    }
                    AliProducts[i].Images = img;
                }
                JSON.GTA.Ali.Entity.DeTailLocale de = new DeTailLocale();
                de.LocaleType = JSON.GTA.Ali.Entity.Locale.en_US;
                de.WebDetail = new List<ProductDetailNew>();
                de.WebDetail.Add(new ProductDetailNewForHtml() { Contents = AliProducts[i].Detail});
                AliProducts[i].DetailSourceList = new ReadOnlyCollection<DeTailLocale>(new[] { de } );

                CaptureProduct capture = CaptureProducts[i];

                List<List<AliProductSkuProperty>> skuAttrs = new List<List<AliProductSkuProperty>>();
                List<AliProductSkuPrice> aliProductSkus = new List<AliProductSkuPrice>();
                var tmpSku = new List<AliProductSkuProperty>();
                var tmpSkuImg = new Dictionary<AliProductSkuProperty, string[]>();
                List<CaptureAttrMapping> captureAttrMappings = new List<CaptureAttrMapping>();

                foreach (MatchSkuAttribute item in this.MatchSkuAttributes)
                {
                    if(item.SelectedValues.IsEmptyAndGreaterThanZero())
                    {
                        List<AliProductSkuProperty> skuAttr = new List<AliProductSkuProperty>();
                        List<AliProductProperty> attr = new List<AliProductProperty>();
                        CaptureAttrMapping captureAttrMapping = new CaptureAttrMapping();
                        captureAttrMapping.SourceAttrName = string.Join(",", CaptureProducts[i].FilterSkuPropertys.Where(o => item.SelectedValues.Contains(o.PropertyName)).Select(p => p.PropertyName));
                        captureAttrMapping.TargeAttrName = item.Attribute2ForSku.DisplayName;
                        captureAttrMapping.TargeAttrId = item.Attribute2ForSku.Id;
                        captureAttrMapping.CaptureAttrValueMappings = new List<CaptureAttrValueMapping>();
                        if (item.MatchAttributeValue.IsEmptyAndGreaterThanZero())
                        {
                            if (item.MatchAttributeValue.Where(h => h.Indexs.Contains(i)).IsEmptyAndGreaterThanZero())
                            {
                                foreach (var matchAttributeValue in item.MatchAttributeValue.Where(h => h.Indexs.Contains(i)))
                                {
                                    if (matchAttributeValue.SelectAliAttributeValue != null && matchAttributeValue.SelectAliAttributeValue.Id != 0)
                                    {
                                        AliProductSkuProperty alipsp = new AliProductSkuProperty(item.Attribute2ForSku.Id, matchAttributeValue.SelectAliAttributeValue.Id);
                                        var vals = matchAttributeValue.SelectPropertyName.Split(',').ToArray();
                                        var pr = capture.PriceSkuList.FirstOrDefault(o => o.SkuPropertyList.FirstOrDefault(p => vals.Contains(p.PropertyValueName) && !string.IsNullOrWhiteSpace(p.AttrValueImage)) != null);
                                        var bigImg = pr?.SkuPropertyList?.FirstOrDefault(p => vals.Contains(p.PropertyValueName) && !string.IsNullOrWhiteSpace(p.AttrValueImage))?.AttrValueImage;

                                        alipsp.CustomAttrValue = matchAttributeValue.SelectPropertyName;
                                        alipsp.CustomImage = AliProductImage.Create(bigImg);
                                        skuAttr.Add(alipsp);
                                        tmpSkuImg.Add(alipsp, new[] { matchAttributeValue.SelectPropertyName });

                                        #region 对应规格属性映射
                                        attr.Add(new AliProductProperty(item.Attribute2ForSku.Id, matchAttributeValue.SelectAliAttributeValue.Id, matchAttributeValue.SelectPropertyName));
                                        captureAttrMapping.CaptureAttrValueMappings.Add(new CaptureAttrValueMapping() { CustomImage = bigImg, CustomName = matchAttributeValue.SelectPropertyName, TargeAttrValueId = matchAttributeValue.SelectAliAttributeValue.Id, TargeAttrValueName = matchAttributeValue.SelectAliAttributeValue.Names.NameCn, SourceAttrValueName = matchAttributeValue.SelectPropertyName });
                                        #endregion
                                    }
                                }
                            }
                        }

                        if (skuAttr.Count() > 0)
                        {
                            skuAttrs.Add(skuAttr);
                        }
                        if (attr.IsEmptyAndGreaterThanZero())
                        {
                            captureAttrMappings.Add(captureAttrMapping);

                            var n = new ReadAttributeProperty()
                            {
                                CateId = AliProducts[i].CategoryId,
                                TargetAttrValue = attr,
                                TargetAttrId = item.Attribute2ForSku.Id,
                                SourceAttrName = item.Attribute2ForSku.Names.NameCn,
                                SourceAttrValue = string.Join(",", CaptureProducts[i].FilterSkuPropertys.Where(o => item.SelectedValues.Contains(o.PropertyName)).Select(p => p.PropertyName)),
                            };
                            readAttributePropertyList.Add(n);
                        }
                    }
                   
                }
                if (skuAttrs.IsEmptyAndGreaterThanZero())
                {
                    List<List<int>> group = new List<List<int>>();
                    foreach (List<AliProductSkuProperty> item in skuAttrs)
                    {
                        var sku = CaptureBLL.Conversion(item.Count());
                        group.Add(sku);
                    }
                    var skusattr = CaptureBLL.AllCombinationsOf(group);
                    foreach (List<int> item in skusattr)
                    {
                        List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
                        for (int j = 0; j < group.Count; j++)
                        {
                            int skuNumber = item[j];
                            list.Add(skuAttrs[j][skuNumber]);
                            tmpSku.Add(skuAttrs[j][skuNumber]);
                        }
                        AliProductSkuPrice aliSku = new AliProductSkuPrice(list) { SkuPrice = capture.ProductPrice };
                        List<string> imgList = new List<string>();
                        foreach (AliProductSkuProperty skuProperty in aliSku.SkuPropertyList)
                        {
                            imgList.AddRange(tmpSkuImg.FirstOrDefault(o => o.Key.AttrId == skuProperty.AttrId && o.Key.AttrValueId == skuProperty.AttrValueId).Value);
                        }
                        capture.PriceSkuList?.ForEach(o =>
                        {
                            if (imgList.Count == o.SkuPropertyList.Count())
                            {
                                bool isEquel = true; //是否进入
                                foreach (var skuPro in o.SkuPropertyList)
                                {
                                    if (!imgList.Contains(skuPro.PropertyValueName))
                                    {
                                        isEquel = false;
                                        break;
                                    }
                                }
                                if (isEquel)
                                {
                                    aliSku.SkuPrice = o.Price == 0 ? o.ActivityPrice : o.Price;
                                    aliSku.IpmSkuStock = o.Stock;
                                    aliSku.SkuCode = o.StoreCode;
                                }
                            }
                        });
                        aliProductSkus.Add(aliSku);
                    }
                }
                this.AliProducts[i].SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(tmpSku.Distinct().ToList());
                this.AliProducts[i].SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(aliProductSkus);

                if (this.AliProducts[i].ID != 0)
                {
                    //2018-07-17修改为删除重新采集
                    this.AliProducts[i].ID = 0;
                }
                if (capture.CaptureUrlType == PlatFormType.Rakuten && !string.IsNullOrWhiteSpace(capture.Productmorekeyword1))
                {
                    try
                    {
                        List<CommonModel> images = new List<CommonModel>();
                        var dd = JArray.Parse(capture.Productmorekeyword1);
                        foreach (JObject jObject in dd)
                        {
                            if (jObject.Value<string>("ImageType") == "1")
                            {
                                images.Add(new CommonModel("1", jObject.Value<string>("Url")));
                            }
                            else if (jObject.Value<string>("ImageType") == "2")
                            {
                                images.Add(new CommonModel("2", jObject.Value<string>("Url")));
                            }
                        }
                        this.AliProducts[i].MarketImages = images.ToReadOnlyCollection();
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else if (capture.CaptureUrlType == PlatFormType.Yahoo && !string.IsNullOrWhiteSpace(capture.Productmorekeyword1))
                {
                    try
                    {
                        List<CommonModel> images = new List<CommonModel>();
                        var dd = JArray.Parse(capture.Productmorekeyword1);
                        foreach (JObject jObject in dd)
                        {
                            if (jObject.Value<string>("ImageType") == "1")
                            {
                                images.Add(new CommonModel("1", jObject.Value<string>("Url")));
                            }
                            else if (jObject.Value<string>("ImageType") == "2")
                            {
                                images.Add(new CommonModel("2", jObject.Value<string>("Url")));
                            }
                        }
                        this.AliProducts[i].MarketImages = images.ToReadOnlyCollection();
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else if (SelectMarketImageIndex > 0)
                {
                    if (AliProducts[i].Images.Length >= SelectMarketImageIndex)
                    {
                        var first = AliProducts[i].Images[SelectMarketImageIndex - 1]?.ImageUri;
                        if (!string.IsNullOrWhiteSpace(first))
                        {
                            var back = GetImage11(first);
                            var qian = GetImage34(first);
                            this.AliProducts[i].MarketImages = new[] { new CommonModel("1", qian), new CommonModel("2", back) }.ToReadOnlyCollection();
                        }
                    }
                }

                #region 获取映射关系
                var mapping = new MappingModel { SourceProductInfo = capture, TargePlatFormType = PlatFormType.AliExpress, TargetSite = JSON.GTA.API.Contract.ShopSite.Russia };
                var mappingData = JSON.GTA.CaptureData.AIMapping.MappingManager.GetMapping(mapping);
                mappingData.CaptureSkuMappings = captureAttrMappings;
                mappingData.TargeCategoryId = AliProducts[i].CategoryId;
                mappingData.TargeCategoryName = AliProducts[i].CategoryName;
                mappingData.CaptureAttrMappings = CaptureAttrMappingss[i];
                this.AliProducts[i].CaptureMappingInfo = mappingData;
                #endregion
            }
            //批量保存属性映射
            if (readAttributePropertyList.IsEmptyAndGreaterThanZero())
            {
                readAttributePropertyList.OrderByDescending(u => u.SourceAttrValue.Split(',').Length).ToList().ForEach(o =>
                {
                    mappingBLL.SaveAttribute(o.CateId, o.SourceAttrName, o.SourceAttrValue, o.TargetAttrId, o.TargetAttrValue);
                });

            }

            //美元，在其他店铺完成前上传
            var usd = this.OnlineShops.Where(o => o.Currency == "USD");
            if (usd.IsEmptyAndGreaterThanZero())
            {
                foreach (var o in usd)
                {

                    for (int z = 0; z < AliProducts.Count(); z++)
                    {
                        var resulttx = false;
                        WaitMessage = $"正在保存第{z + 1}个产品到{o.Nickname}的新增!";
                        var tmpDAL = DAL.DALFactory.EnsureInstance.CreateProductDAL(o);
#if Platform
                        resulttx = bllProduct.SaveProduct(this.AliProducts[z], tmpDAL);
#else
                        //ERP模式

                        resulttx = bllProduct.EnsureLocalLatest(this.AliProducts[z], false, false, false, null, false, false);
                        ThreadProxy.Execute(bllProduct.UploadProductImgByOss, new List<int> { AliProducts[z].ID }, null, null);
#endif
                        if (resulttx)
                        {
                            successCount += 1;
                            ProductLocalIdList.Add(CaptureProducts[z].ProductLocalId);
                        }
                        else
                        {
                            failureCount += 1;
                        }
                    }
                }
            }

            foreach (var aliProduct in AliProducts)
            {
                JSON.GTA.Ali.BLL.Product.EnsureInstance(CurrentShop).UpdateCurrency(aliProduct, "USD", "CNY", 0);
            }

            foreach (var o in this.OnlineShops)
            {
                if (usd?.Contains(o) != true)
                {
                    for (int z = 0; z < AliProducts.Count(); z++)
                    {
                        var resulttx = false;
                        WaitMessage = $"正在保存第{z + 1}个产品到{o.Nickname}的新增!";
                        var tmpDAL = DAL.DALFactory.EnsureInstance.CreateProductDAL(o);
#if Platform
                        resulttx = bllProduct.SaveProduct(this.AliProducts[z], tmpDAL);
#else
                        //ERP模式
                       
                        resulttx = bllProduct.EnsureLocalLatest(this.AliProducts[z], false, false, false, null, false, false);
                        ThreadProxy.Execute(bllProduct.UploadProductImgByOss, new List<int> { AliProducts[z].ID }, null, null);
#endif
                        if (resulttx)
                        {
                            successCount += 1;
                            ProductLocalIdList.Add(CaptureProducts[z].ProductLocalId);
                        }
                        else
                        {
                            failureCount += 1;
                        }
                    }
                }
            }

            CaptureBLL.CreateInstance(CurrentShop).UploadImportRecord(ProductLocalIdList.Distinct().ToArray());
        }
        #endregion
        #region 弹出属性映射
        public void InitDatas()
        {
            foreach (var group in this.AliProducts.GroupBy(p => p.CategoryId))
            {
                if (group.Key > 0)
                {
                    //加载对应的类目数据
                    this.Category = _categoryBLL.GetLocalLeafCategoryById(group.Key);
                    if (this.Category != null)
                    {
                        this.ProductList = group.ToArray();
                    }

                }
            }
            //数据如果没有属性添加默认属性，UI上才会显示出来
            if (this.CaptureProducts != null)
            {
                //遍历抓取的数据属性有信息的设置
                foreach (var cp in this.CaptureProducts)
                {
                    //遍历当前的信息的
                    for (int i = 0; i < this.ProductList.Length; i++)
                    {
                        if ((this.ProductList[i].CustomPropertyList == null || this.ProductList[i].CustomPropertyList.Count == 0))
                        {

                            if (this.ProductList[i].ID == cp.ProductLocalId)
                            {

                                if (cp.CagegoryProperty != null)
                                {
                                    productPropertyList = new List<AliProductCustomProperty>();
                                    foreach (var pp in cp.CagegoryProperty)
                                    {
                                        productPropertyList.Add(new AliProductCustomProperty() { Name = pp.PropertyName, Value = pp.PropertyValueName });
                                    }
                                }
                                if (productPropertyList != null)
                                {
                                    this.ProductList[i].CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(productPropertyList);
                                }
                            }
                        }
                    }
                }
            }
            initDatas();
        }
        List<AliProductCustomProperty> productPropertyList = null;

        private void initDatas()
        {
            try
            {

                var attributes = _categoryBLL.GetProductAttributes(this.Category.ID, false, true);
                this.AttributeOptions = AttributeOption.Create(attributes);
                #region 设置SKU属性
                List<AliProductAttribute2ForSku> skuAttributes = new List<AliProductAttribute2ForSku>();
                foreach (var att in attributes)
                {
                    AliProductAttribute2ForSku sku = att as AliProductAttribute2ForSku;
                    if (sku != null)
                    {
                        int currrentIndex = 0;
                        for (; currrentIndex < skuAttributes.Count; currrentIndex++)
                        {
                            if (sku.Spec < skuAttributes[currrentIndex].Spec)
                            {
                                break;
                            }
                        }
                        sku.ConvertValues();
                        skuAttributes.Insert(currrentIndex, sku);
                    }
                }
                this.SkuAttributes = new ReadOnlyCollection<AliProductAttribute2ForSku>(skuAttributes.ToArray());

                #endregion
                #region 统计属性列表

                //Key：分类属性的名称，Value：分类属性对应的值列表
                Dictionary<string, List<string>> dicProductProperties = new Dictionary<string, List<string>>();
                foreach (AliProduct aliProduct in this.ProductList)
                {
                    if (aliProduct.CustomPropertyList != null)
                    {
                        foreach (AliProductCustomProperty cp in aliProduct.CustomPropertyList)
                        {
                            List<string> values;
                            if (!dicProductProperties.TryGetValue(cp.Name, out values))
                            {
                                values = new List<string>();
                                dicProductProperties.Add(cp.Name, values);
                            }
                            if (!values.Contains(cp.Value))
                            {
                                values.Add(cp.Value);
                            }
                        }
                    }
                }
                #endregion
                #region 设置属性匹配列表的默认值
                List<PropertyOption> propertyOptions = new List<PropertyOption>();
                JSON.GTA.Ali.BLL.MappingBLL attrMappingBLL = new JSON.GTA.Ali.BLL.MappingBLL();
                var attrOptions = this.AttributeOptions;
                foreach (var kvp in dicProductProperties)
                {
                    AttributeOption selectedOption = attrOptions[0];
                    //根据分类ID和分类属性名称尝试从已有的属性映射关系中读取，看是否已经存在该属性的映射关系
                    long attributeID = attrMappingBLL.ReadAttributeName(this.Category.ID, kvp.Key);
                    if (attributeID > 0)
                    {
                        //如果存在则直接使用已存在的属性映射
                        var tmpattr = this.AttributeOptions.FirstOrDefault(o => o.OptionType == AttributeOptionType.System && o.ProductAttribute.Id == attributeID);
                        if (tmpattr != null)
                            selectedOption = tmpattr;
                    }
                    else if (attributeID == -1)//说明是自定义属性
                    {
                        //如果存在则设置该属性为无效
                        selectedOption = this.AttributeOptions.FirstOrDefault(o => o.OptionType == AttributeOptionType.Invalid);
                    }

                    propertyOptions.Add(new PropertyOption(this.Category.ID, kvp.Key, kvp.Value) { SelectedAttributeOption = selectedOption });
                }
                this.PropertyOptions = propertyOptions;
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// AliProduct类对象
        /// </summary>
        public AliProductCategory Category { get; private set; }

        /// <summary>
        /// AliProduct数据数组
        /// </summary>
        public AliProduct[] ProductList { get; private set; }

        /// <summary>
        /// 一个AttributeOption列表，用于存储所有AliProductCategory对象包含的AliProductAttribute2属性集合
        /// </summary>
        private List<AttributeOption> _attributeOptions;
        public List<AttributeOption> AttributeOptions
        {
            get { return _attributeOptions; }
            set
            {
                if (_attributeOptions != value)
                {
                    _attributeOptions = value;
                    OnPropertyChanged("AttributeOptions");
                }
            }
        }
        /// <summary>
        /// 一个PropertyOption列表，用于存储属性名称和属性值的列表
        /// </summary>
        private List<PropertyOption> _propertyOptions;
        public List<PropertyOption> PropertyOptions
        {
            get { return _propertyOptions; }
            private set
            {
                if (_propertyOptions != value)
                {
                    _propertyOptions = value;
                    OnPropertyChanged("PropertyOptions");
                }
            }
        }
        #endregion

        public void execute()
        {
            this.mappingBLL = new JSON.GTA.Ali.BLL.MappingBLL();
            if (this.ProductList != null)
            {
                for (int i = 0, j = this.ProductList.Length; i < j; i++)
                {
                    AliProduct aliProduct = this.ProductList[i];
                    var captureAttrMappings = new List<CaptureAttrMapping>();
                    //如果自定义属性不为空
                    if (aliProduct.CustomPropertyList != null && aliProduct.CustomPropertyList.Count > 0)
                    {
                        List<AliProductProperty> propertiies = new List<AliProductProperty>();
                        if (aliProduct.PropertyList != null && aliProduct.PropertyList.Count > 0)
                        {
                            propertiies.AddRange(aliProduct.PropertyList);
                        }
                        List<AliProductCustomProperty> customPropertys = new List<AliProductCustomProperty>();
                        foreach (AliProductCustomProperty customProperty in aliProduct.CustomPropertyList)
                        {
                            var v = this.PropertyOptions.First(p => p.Name == customProperty.Name);

                            switch (v.SelectedAttributeOption.OptionType)
                            {
                                case AttributeOptionType.Custom:
                                    //单品自定义属性
                                    customPropertys.Add(customProperty);
                                    break;
                                case AttributeOptionType.Invalid:
                                    this.mappingBLL.SaveAttribute(this.Category.ID, customProperty.Name, customProperty.Value, -1, null);
                                    break;
                                case AttributeOptionType.System:
                                    //系统定义属性
                                    var valueOption = v.ValueOptions.First(index => index.Value == customProperty.Value);
                                    IList<AliProductProperty> properties = valueOption.ProductAttribute.Read();
                                    if (!v.SelectedAttributeOption.IsSku)
                                    {
                                        propertiies.RemoveAll(p => properties.Contains(l => l.AttrId == p.AttrId));
                                        propertiies.AddRange(properties);
                                    }

                                    CaptureAttrMapping sourceDict = new CaptureAttrMapping()
                                    {
                                        SourceAttrName = v.Name,
                                        TargeAttrId = v.SelectedAttributeOption.ProductAttribute.Id,
                                        TargeAttrName = v.SelectedAttributeOption.ProductAttribute.Names.NameEn,
                                    };
                                    sourceDict.CaptureAttrValueMappings = new List<CaptureAttrValueMapping>();

                                    //设置属性映射器数据
                                    switch (v.SelectedAttributeOption.ProductAttribute.AttributeShowTypeValue)
                                    {
                                        case AliProductAttributeShowTypes.list_box:
                                            var itemList = valueOption.ProductAttribute as AliProductAttribute2ForListBox;
                                            if (itemList.SelectedItem != null && itemList.SelectedItem.Id > 0)
                                            {
                                                sourceDict.CaptureAttrValueMappings.Add(new CaptureAttrValueMapping()
                                                {
                                                    SourceAttrValueName = customProperty.Value,
                                                    TargeAttrValueName = itemList.SelectedItem.Names.NameCn,
                                                    TargeAttrValueId = itemList.SelectedItem.Id
                                                });

                                                captureAttrMappings.Add(sourceDict);
                                            }

                                            break;
                                        case AliProductAttributeShowTypes.check_box:
                                            var item = valueOption.ProductAttribute as AliProductAttribute2ForCheckBox;
                                            if (item.SelectedItems.IsEmptyAndGreaterThanZero())
                                            {
                                                sourceDict.CaptureAttrValueMappings.Add(new CaptureAttrValueMapping()
                                                {
                                                    SourceAttrValueName = customProperty.Value,
                                                    TargeAttrValueName = item.SelectedItems[0].Names.NameCn,
                                                    TargeAttrValueId = item.SelectedItems[0].Id
                                                });
                                                captureAttrMappings.Add(sourceDict);
                                            }
                                            break;
                                    }

                                    this.mappingBLL.SaveAttribute(this.Category.ID, customProperty.Name, customProperty.Value, v.SelectedAttributeOption.ProductAttribute.Id, properties.ToList());
                                    break;
                            }
                        }

                        aliProduct.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(customPropertys);
                        aliProduct.PropertyList = new ReadOnlyCollection<AliProductProperty>(propertiies);
                    }
                    CaptureAttrMappingss.Add(captureAttrMappings);
                }
            }
        }

        private ReadOnlyCollection<MatchSkuAttribute> _matchSkuAttributes;
        public ReadOnlyCollection<MatchSkuAttribute> MatchSkuAttributes
        {
            get { return _matchSkuAttributes; }
            set
            {
                if (_matchSkuAttributes != value)
                {
                    _matchSkuAttributes = value;
                    OnPropertyChanged("MatchSkuAttributes");
                }
            }
        }

        #region 规格匹配功能
        #region 上次属性

        List<string> firstPro
        {
            get; set;
        }

        private void OldProductPropertys()
        {
            firstPro = new List<string>();
            foreach (var p in this.CaptureProducts)
            {
                if (p.FilterSkuPropertys != null)
                {
                    foreach (var pro in p.FilterSkuPropertys)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(p.ProductID);
                        stringBuilder.Append(",");
                        stringBuilder.Append(pro.PropertyName);
                        stringBuilder.Append(",");
                        stringBuilder.Append(pro.PropertyValueName.ToUpper());
                        firstPro.Add(stringBuilder.ToString());
                    }
                }
            }
        }

        #endregion

        private void SetMatchAttributes()
        {
            List<List<MatchSkuPropertyData>> allSPROLists = new List<List<MatchSkuPropertyData>>();
            foreach (var aliProduct in this.CaptureProducts)
            {
                List<MatchSkuPropertyData> sProLists = new List<MatchSkuPropertyData>();
                foreach (var sku in this.SkuAttributes)
                {
                    MatchSkuPropertyData matchSkuData = new MatchSkuPropertyData();

                    List<ProductProperty> captureProperty = new List<ProductProperty>();
                    if (aliProduct.FilterSkuPropertys != null && aliProduct.FilterSkuPropertys.Length > 0)
                    {
                        captureProperty.AddRange(aliProduct.FilterSkuPropertys.Where(o => !string.IsNullOrWhiteSpace(o.PropertyName) && !string.IsNullOrWhiteSpace(o.PropertyValueName)));
                    }
                    matchSkuData.CapturePropertyList = captureProperty.ToArray();
                    matchSkuData.SkuAttribute = sku;

                    matchSkuData.CaptureSkuPricePro = aliProduct.PriceSkuList;
                    sProLists.Add(matchSkuData);
                }
                if (sProLists != null && sProLists.Count > 0)
                {
                    //匹配属性

                    MappingBLL mappingBLL = new MappingBLL();
                    if (aliProduct.FilterSkuPropertys.IsEmptyAndGreaterThanZero())
                    {
                        foreach (MatchSkuPropertyData props in sProLists)
                        {
                            if (props.SkuAttribute.Id != 200007763)
                            {
                                var attributeNames = mappingBLL.ReadAttributeName(this.AliProducts[0].CategoryId, props.SkuAttribute.Id);
                                foreach (var attributeName in attributeNames)
                                {
                                    var isMatch = true;
                                    List<ProductProperty> mathProPerties = new List<ProductProperty>();

                                    var match = attributeName.SplitExt(",");
                                    for (int i = 0; i < match.Length; i++)
                                    {
                                        var sourceAttrName = match[i];
                                        var pro = props.CapturePropertyList.FirstOrDefault(o => o.PropertyName == sourceAttrName);
                                        if (pro == null)
                                        {
                                            isMatch = false;
                                            break;
                                        }
                                        mathProPerties.Add(pro);
                                    }

                                    if (isMatch && mathProPerties.IsEmptyAndGreaterThanZero())
                                    {
                                        props.SelectProperty = mathProPerties.ToArray();
                                        List<AliProductProperty> AliProductPropertys = mappingBLL.ReadAttributeValue(this.AliProducts[0].CategoryId, props.SkuAttribute.DisplayName, attributeName);

                                        if (AliProductPropertys == null) break;

                                        foreach (var value in props.MatchAttributeValue)
                                        {
                                            if (value.AliAttributeValue.FirstOrDefault(a => a.Id == AliProductPropertys.FirstOrDefault(o => o.AttrValue == value.CaptureAttributeValue)?.AttrValueId) != null)
                                            {
                                                value.SelectAliAttributeValue = value.AliAttributeValue.FirstOrDefault(a => a.Id == AliProductPropertys.FirstOrDefault(o => o.AttrValue == value.CaptureAttributeValue)?.AttrValueId);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                allSPROLists.Add(sProLists);
            }
            List<MatchSkuAttribute> matchSkuAttributes = new List<MatchSkuAttribute>();
            List<string> allProSku = new List<string>();
            foreach (var capture in this.CaptureProducts)
            {
                if (capture.FilterSkuPropertys.IsEmptyAndGreaterThanZero())
                {
                    foreach (var cap in capture.FilterSkuPropertys)
                    {
                        if (!allProSku.Contains(cap.PropertyName) && !string.IsNullOrWhiteSpace(cap.PropertyName) && !string.IsNullOrWhiteSpace(cap.PropertyValueName))
                            allProSku.Add(cap.PropertyName);
                    }
                }
            }

            if (allProSku.IsEmptyAndGreaterThanZero())
            {

                foreach (var skuAttribute in this.SkuAttributes)
                {
                    MatchSkuAttribute matchSku = new MatchSkuAttribute(skuAttribute, allProSku.ToArray());
                    matchSku.ProductPropertyss = this.CaptureProducts.Select(o => o.FilterSkuPropertys).ToArray();
                    var data = new List<string>();
                    foreach (var skus in allSPROLists)
                    {
                        var matchSkus = skus.FirstOrDefault(u => u.SkuAttribute == skuAttribute);
                        if (matchSkus != null)
                        {
                            if (matchSkus.SelectProperty.IsEmptyAndGreaterThanZero())
                            {
                                data.AddRange(matchSkus.SelectProperty.Select(o => o.PropertyName));
                            }
                        }
                    }
                    matchSku.SelectedValues = data.Distinct().ToArray();
                    //赋值
                    if (matchSku.MatchAttributeValue.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in matchSku.MatchAttributeValue)
                        {
                            var matchPros = allSPROLists[item.Indexs.FirstOrDefault()].FirstOrDefault(u => u.SkuAttribute == skuAttribute);
                            if (matchPros != null)
                            {
                                if (matchPros.MatchAttributeValue.IsEmptyAndGreaterThanZero() && matchPros.MatchAttributeValue.Contains(p => p.CaptureAttributeValue == item.SelectPropertyName))
                                {
                                    item.SelectAliAttributeValue = matchPros.MatchAttributeValue.FirstOrDefault(p => p.CaptureAttributeValue == item.SelectPropertyName).SelectAliAttributeValue;
                                }
                            }
                        }
                    }
                    matchSkuAttributes.Add(matchSku);
                }
            }
            MatchSkuAttributes = new ReadOnlyCollection<MatchSkuAttribute>(matchSkuAttributes);
        }


        /// <summary>
        /// 初始化规格匹配功能模块
        /// </summary>
        public void InSkuDatas()
        {
            execute();
            InitProDatas();
        }
        private void InitProDatas()
        {

            SetMatchAttributes();
        }

        public void MatchProductSkuAttr()
        {

            var oldDatas = new List<string>();
            var Repetition = new List<string>();

            foreach (var a in MatchSkuAttributes)
            {
                if (a.SelectedValues.IsEmptyAndGreaterThanZero())
                {
                    foreach (var Data in a.SelectedValues)
                    {
                        if (!oldDatas.Contains(Data))
                        {
                            oldDatas.Add(Data);
                        }
                        else
                        {
                            Repetition.Add($"{Data} 选择重复");
                        }
                    }
                }
                if (a.MatchAttributeValue.IsEmptyAndGreaterThanZero())
                {
                    for (int i = 0; i < CaptureProducts.Length; i++)
                    {
                        var values = new List<Values2>();
                        if (a.MatchAttributeValue.Where(u => u.Indexs.Contains(i)).IsEmptyAndGreaterThanZero())
                        {
                            foreach (var matchAttributeValue in a.MatchAttributeValue.Where(u => u.Indexs.Contains(i)))
                            {
                                if (matchAttributeValue.SelectAliAttributeValue != null && matchAttributeValue.SelectAliAttributeValue.Id != 0)
                                {
                                    if (!values.Contains(h => h.SelectAliAttributeValue.Id == matchAttributeValue.SelectAliAttributeValue.Id))
                                    {
                                        values.Add(matchAttributeValue);
                                    }
                                    else
                                    {
                                        Repetition.Add($"属性名{matchAttributeValue.SelectPropertyName}和{values.FirstOrDefault(h => h.SelectAliAttributeValue.Id == matchAttributeValue.SelectAliAttributeValue.Id).SelectPropertyName} 的属性值选择重复");
                                    }
                                }
                            }
                        }

                    }
                }
            }
            if (Repetition.IsEmptyAndGreaterThanZero())
            {
                throw new Exception(string.Join("\r\n", Repetition));

            }
            Save();
        }

        /// <summary>
        /// 单个Sku选择
        /// </summary>
        public class MatchSkuAttribute : INotifyPropertyChanged, ITranslate
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private ProductProperty[][] _productPropertyss;
            public ProductProperty[][] ProductPropertyss
            {
                get { return _productPropertyss; }
                set
                {
                    if (_productPropertyss != value)
                    {
                        _productPropertyss = value;
                        OnPropertyChanged("ProductPropertyss");
                    }
                }
            }

            private AliProductAttribute2ForSku _attribute2ForSku;

            public AliProductAttribute2ForSku Attribute2ForSku
            {
                get { return _attribute2ForSku; }
                set
                {
                    if (_attribute2ForSku != value)
                    {
                        _attribute2ForSku = value;
                        OnPropertyChanged("Attribute2ForSku");
                    }
                }
            }

            private string[] _values;
            public string[] Values
            {
                get { return _values; }
                set
                {
                    if (_values != value)
                    {
                        _values = value;
                        OnPropertyChanged("Values");
                    }
                }
            }
            private string[] _selectedValues;
            public string[] SelectedValues
            {
                get => _selectedValues;
                set
                {
                    if (_selectedValues != value)
                    {
                        _selectedValues = value;

                        OnPropertyChanged("SelectedValues");

                        if (SelectedValues.IsEmptyAndGreaterThanZero() && this.ProductPropertyss.IsEmptyAndGreaterThanZero())
                        {
                            List<Values2> values2s = new List<Values2>();
                            int vIndex = 0;
                            foreach (var property in ProductPropertyss)
                            {
                                List<AliProductAttributeValue2> values2sPropertyList = new List<AliProductAttributeValue2>();
                                if (property.IsEmptyAndGreaterThanZero())
                                {

                                    List<ProductProperty> pros = new List<ProductProperty>();
                                    foreach (var pro in property)
                                    {
                                        if (SelectedValues.Contains(pro.PropertyName))
                                        {
                                            pros.Add(pro);
                                        }
                                    }
                                    if (pros.IsEmptyAndGreaterThanZero())
                                    {
                                        List<List<int>> group = new List<List<int>>();
                                        foreach (var item in pros)
                                        {
                                            group.Add(CaptureBLL.Conversion(item.PropertyValueName.Split(',').Count()));
                                        }
                                        var skusattr = CaptureBLL.AllCombinationsOf(group);
                                        foreach (List<int> item in skusattr)
                                        {
                                            List<string> vals = new List<string>();
                                            for (int j = 0; j < group.Count; j++)
                                            {
                                                int skuNumber = item[j];
                                                vals.Add(pros[j].PropertyValueName.Split(',').ToList()[skuNumber]);
                                            }
                                            var val = values2s.FirstOrDefault(o => o.SelectPropertyName == string.Join(",", vals.OrderBy(y => y)));
                                            if (val == null)
                                            {
                                                Values2 values2sData = new Values2();
                                                values2sData.Indexs = new List<int>()
                                                {
                                                    vIndex
                                                };
                                                values2sData.SelectPropertyName = string.Join(",", vals.OrderBy(y => y));
                                                values2sData.Values = Attribute2ForSku.Values.ToArray();
                                                if (Attribute2ForSku.Values.FirstOrDefault(o => o?.Names?.NameCn == values2sData.SelectPropertyName) != null)
                                                {
                                                    values2sData.SelectAliAttributeValue = Attribute2ForSku.Values.FirstOrDefault(o => o?.Names?.NameCn == values2sData.SelectPropertyName);
                                                }
                                                else
                                                {
                                                    foreach (var c in Attribute2ForSku.Values)
                                                    {
                                                        if (values2sPropertyList.FirstOrDefault(s => s.Id == c.Id) == null && c.Id != 0)
                                                        {
                                                            values2sData.SelectAliAttributeValue = c;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (values2sData.SelectAliAttributeValue != null && values2sPropertyList.FirstOrDefault(s => s.Id == values2sData.SelectAliAttributeValue.Id) == null)
                                                    values2sPropertyList.Add(values2sData.SelectAliAttributeValue);

                                                values2s.Add(values2sData);
                                            }
                                            else
                                            {
                                                values2s.FirstOrDefault(o => o.SelectPropertyName == string.Join(",", vals.OrderBy(y => y))).Indexs.Add(vIndex);
                                            }
                                        }
                                    }

                                }
                                vIndex++;
                            }
                            MatchAttributeValue = values2s.ToArray();
                        }
                        else
                        {
                            MatchAttributeValue = new Values2[] { };
                        }

                    }
                }
            }

            private Values2[] _matchAttributeValue;
            public Values2[] MatchAttributeValue
            {
                get { return _matchAttributeValue; }
                set
                {
                    if (_matchAttributeValue != value)
                    {
                        _matchAttributeValue = value;
                        OnPropertyChanged("MatchAttributeValue");
                    }
                }
            }


            public MatchSkuAttribute(AliProductAttribute2ForSku attribute2ForSku, string[] values)
            {
                this.Attribute2ForSku = attribute2ForSku;
                this.Values = values;
            }
        }
        /// <summary>
        /// 这个类是用在 单个列子Sku里有多个属性值 里面的属性名
        /// </summary>
        public class Values2 : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler temp = this._propertyChanged;
                if (temp != null)
                {
                    temp(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// 属性List
            /// </summary>
            public List<int> Indexs { get; set; }

            private string _selectPropertyName;
            /// <summary>
            /// 选择属性
            /// </summary>
            public string SelectPropertyName
            {
                get { return _selectPropertyName; }
                set
                {
                    if (_selectPropertyName != value)
                    {
                        _selectPropertyName = value;

                        OnPropertyChanged("SelectPropertyName");
                    }
                }
            }

            private AliProductAttributeValue2 _selectAliAttributeValue;
            /// <summary>
            /// 选择映射
            /// </summary>
            public AliProductAttributeValue2 SelectAliAttributeValue
            {
                get { return _selectAliAttributeValue; }
                set
                {
                    if (_selectAliAttributeValue != value)
                    {
                        _selectAliAttributeValue = value;
                        OnPropertyChanged("SelectAliAttributeValue");
                    }
                }
            }

            private AliProductAttributeValue2[] _values;

            public AliProductAttributeValue2[] Values
            {
                get { return _values; }
                set
                {
                    if (_values != value)
                    {
                        _values = value;
                        OnPropertyChanged("Values");
                    }
                }
            }
        }
        #endregion

        #region 弹出属性供开发使用的类&枚举
        /// <summary>
        /// 描述：表示一级属性后缀的选项内容
        /// </summary>
        public class AttributeOption
        {
            /// <summary>
            /// 获取或设置 AliProductAttribute2 对象
            /// </summary>
            public AliProductAttribute2 ProductAttribute { get; private set; }
            /// <summary>
            /// 获取参数监视sku以及非Sku
            /// </summary>
            public bool IsSku { get; private set; }

            public AttributeOptionType OptionType { get; private set; }
            private AttributeOption(AttributeOptionType type)
            {
                this.OptionType = type;
            }
            private AttributeOption(AliProductAttribute2 productAttribute)
                 : this(AttributeOptionType.System)
            {
                this.ProductAttribute = productAttribute;
                this.IsSku = this.ProductAttribute is AliProductAttribute2ForSku;
            }
            /// <summary>
            /// 将AliProductAttribute2属性类型数组转换为AttributeOption类型的列表
            /// </summary>
            /// <param name="productAttributeList">AliProductAttribute2属性类型数组</param>
            /// <returns></returns>
            public static List<AttributeOption> Create(AliProductAttribute2[] productAttributeList)
            {
                //将AttributeOption列表初始化
                List<AttributeOption> options = new List<AttributeOption>();
                //将默认的属性类型按照特定顺序添加到AttributeOption列表中
                options.Add(new AttributeOption(AttributeOptionType.Custom));
                options.Add(new AttributeOption(AttributeOptionType.Invalid));
                //重新将AliProductAttribute2属性列表转换成AliProductAttributeOption列表
                if (productAttributeList == null) return options;
                foreach (AliProductAttribute2 ap2 in productAttributeList)
                {
                    AttributeOption option = new AttributeOption(ap2);
                    if (option.IsSku) continue;
                    options.Add(option);
                }
                return options;
            }
            /// <summary>
            /// 重写ToString
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                if (this.OptionType == AttributeOptionType.System)
                    return this.ProductAttribute.Names.ToString();
                return this.OptionType.GetDisplayName();
            }
        }
        /// <summary>
        /// 描述：表示属性的选项内容
        /// </summary>
        public class PropertyOption : INotifyPropertyChanged
        {
            /// <summary>
            /// 获取分类ID
            /// </summary>
            public long CategoryID { get; private set; }
            /// <summary>
            /// 获取属性名称
            /// </summary>
            public string Name { get; private set; }
            /// <summary>
            /// 获取属性值数组
            /// </summary>
            public List<string> Values { get; private set; }
            /// <summary>
            /// 将指定的分类ID、属性名称、属性值数组初始化
            /// </summary>
            /// <param name="categoryID">分类ID</param>
            /// <param name="name">属性名称</param>
            /// <param name="values">属性值数组</param>
            public PropertyOption(long categoryID, string name, List<string> values)
            {
                this.CategoryID = categoryID;
                this.Name = name;
                this.Values = values;
            }

            #region INotifyPropertyChanged
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler temp = _propertyChanged;

                if (temp != null)
                {
                    temp(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            private List<PropertyValueOption> _valueOptions;
            /// <summary>
            /// 获取或设置 PropertyValueOption 对象包含的属性值选项的列表
            /// </summary>
            public List<PropertyValueOption> ValueOptions
            {
                get { return _valueOptions; }
                set
                {
                    if (_valueOptions != value)
                    {
                        _valueOptions = value;
                        this.OnPropertyChanged("ValueOptions");
                    }
                }
            }

            private AttributeOption _selectedAttributeOption;
            /// <summary>
            /// 获取或设置当前选中的属性名称的选项内容
            /// </summary>
            public AttributeOption SelectedAttributeOption
            {
                get { return _selectedAttributeOption; }
                set
                {
                    if (_selectedAttributeOption != value)
                    {
                        _selectedAttributeOption = value;
                        this.OnPropertyChanged("SelectedAttributeOption");
                        this.ValueOptions = PropertyValueOption.Create(this, this.SelectedAttributeOption, this.Values);
                    }
                }
            }
        }
        /// <summary>
        /// 描述：表示属性值的选项内容
        /// </summary>
        public class PropertyValueOption
        {
            /// <summary>
            /// 获取 PropertyOption 对象 
            /// </summary>
            public PropertyOption Owner { get; private set; }
            /// <summary>
            /// 获取该选项内容的属性值
            /// </summary>
            public string Value { get; private set; }
            /// <summary>
            /// 获取或设置 AliProductAttribute2 对象
            /// </summary>
            public AliProductAttribute2 ProductAttribute { get; private set; }

            private PropertyValueOption(PropertyOption owner, string value, AliProductAttribute2 productAttribute)
            {
                this.Owner = owner;
                this.Value = value;
                this.ProductAttribute = productAttribute;
                List<AliProductProperty> properties = new List<AliProductProperty>();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    properties = new MappingBLL().ReadAttributeValue(this.Owner.CategoryID, this.Owner.Name, this.Value);
                }
                if (properties != null)
                {
                    this.ProductAttribute.Bind(properties);
                }
                else if (productAttribute is AliProductAttribute2ForInput)
                {
                    (productAttribute as AliProductAttribute2ForInput).Value = value;
                }
            }
            public static List<PropertyValueOption> Create(PropertyOption owner, AttributeOption attrbuteOption, List<string> valueList)
            {
                if (attrbuteOption == null) return null;
                if (attrbuteOption.OptionType != AttributeOptionType.System)
                    return null;
                List<PropertyValueOption> options = new List<PropertyValueOption>();
                foreach (string value in valueList)
                {
                    options.Add(new PropertyValueOption(owner, value, attrbuteOption.ProductAttribute.Clone()));
                }
                return options;
            }
        }
        /// <summary>
        /// 描述：表示属性名称的选项内容
        /// </summary>
        public enum AttributeOptionType
        {
            /// <summary>
            /// 表示系统属性
            /// </summary>
            [Display(Name = "系统属性")]
            System,
            /// <summary>
            /// 表示自定义属性
            /// </summary>
            [Display(Name = "自定义属性")]
            Custom,
            /// <summary>
            /// 表示无效属性
            /// </summary>
            [Display(Name = "无效属性")]
            Invalid,
        }
        #endregion
    }
}
