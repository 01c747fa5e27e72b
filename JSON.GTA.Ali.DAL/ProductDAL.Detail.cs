using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺商品库中的整件商品（021 Product 的保存、读取与单项修改）：ALI_PRODUCT 的列存列表所需的字段，
    /// DATA 列存整件商品（JSON）；备注与货源在 ALI_PRODUCT_REFRENCE / ALI_PRODUCT_SOURCE，上传过的图片在 ALI_IMAGE_RECORD
    /// </summary>
    public partial interface IProductDAL
    {
        /// <summary>
        /// 保存商品：ID 为 0 时新增并回填 ID
        /// </summary>
        bool Save(AliProduct product);

        void UpdateCategoryAndProperty(AliProduct product);

        /// <summary>
        /// 删除商品：shiftDelete 时彻底删除，否则移入回收站（LocalState.Delete）
        /// </summary>
        bool DeleteProductList(int[] localIds, bool shiftDelete);

        bool UpdateMarketingImage(int localId, CommonModel[] images);

        bool SaveNationalQuoteConfiguration(int localId, NationalQuoteConfiguration configuration, NationalQuoteType type);

        bool SaveProductBusinessInfo(AliProductItem product, AliProEverydayBusinessInfo[] info);

        List<string> GetCustomPropertyNameListByLocalIds(int[] localIds);

        List<ReadOnlyCollection<DeTailLocale>> SelecDeTailLocaleNew(int[] localIds);

        Dictionary<int, NationalQuoteConfiguration> SelectNationalQuotes(int[] localIds);

        /// <summary>
        /// 以这些标记换掉商品（本地编号）的标记
        /// </summary>
        bool SetMark(OnlineShop shop, Dictionary<long, IList<MemberMark>> marks);

        void SaveProductSourceList(long productId, int localId, AliProductSource[] sources);

        /// <summary>
        /// 自定义属性名含 text 的商品的线上编号
        /// </summary>
        List<long> SelectDEFINITION_NAME(string text);

        List<string> SelectSkuImagesById(int localId);

        bool SaveProductSubject(int localId, Locale locale, string subject);

        /// <summary>
        /// 带视频的商品的视频
        /// </summary>
        List<JSON.GTA.Entity.VideoInfo> GetVideoList(OnlineShop shop);

        Dictionary<int, ReadOnlyCollection<AliProductProperty>> GetSysProperties(int[] localIds);

        void UpdateSysProperties(int localId, ReadOnlyCollection<AliProductProperty> propertyList);

        void UpdateSysPropertiess(int localId, ReadOnlyCollection<AliProductProperty> propertyList);

        void UpdateTitleDiagnosis(int localId, JSON.GTA.BasicLibrary.MelroDex.Entity.DiagnosisTitle diagnosis);

        /// <summary>
        /// 类目在店铺的类目中
        /// </summary>
        bool GetCategory(long categoryId);

        AliProductRefrence GetProductRefrenceByProductId(long productId);

        AliProductSource[] GetProdcutSourceByProductId(long productId);

        void SaveProductRefrence(long productId, int localId, AliProductSource[] sources, AliProductRefrence refrence);

        bool SaveProductRefrence(long productId, AliProductRefrence refrence);

        string QureyImgRecord(string imageKey);

        /// <summary>
        /// 商品这些字段（Field.DBName 为列名）的值，一行；标题、详描的多语言内容为 JSON，分组为逗号分隔的编号
        /// </summary>
        DataTable GetDataForFiled(int localId, Field[] fields);

        /// <summary>
        /// 商品的 SKU 价格（库中保存的）填回商品
        /// </summary>
        void GetProductSkuPrice(AliProduct product, Field field);

        void SaveImgRecord(string imageKey, string url);

        void DeleteImgRecord(string url);
    }

    internal partial class ProductDAL
    {
        /// <summary>
        /// 子类（详描模块、属性）按类型名存取
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ContractResolver = new EntityContractResolver(),
        };

        /// <summary>
        /// 实体多以非公开的构造函数与私有的 set 建立：读回时也用它们
        /// </summary>
        private class EntityContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && contract.OverrideCreator == null && contract.CreatorParameters.Count == 0)
                {
                    var constructor = objectType.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                    if (constructor != null && constructor.GetParameters().Length == 0)
                    {
                        contract.DefaultCreator = () => constructor.Invoke(null);
                        contract.DefaultCreatorNonPublic = true;
                    }
                    else if (constructor != null)
                    {
                        contract.OverrideCreator = args => constructor.Invoke(args);
                        foreach (var parameter in CreateConstructorParameters(constructor, contract.Properties))
                            contract.CreatorParameters.Add(parameter);
                    }
                }
                return contract;
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var info = member as System.Reflection.PropertyInfo;
                // 只读的（算出的，如 IDataErrorInfo.Error）不存
                if (info != null && info.GetSetMethod(true) == null)
                    property.Ignored = true;
                else if (!property.Writable && info != null)
                    property.Writable = true;
                return property;
            }
        }

        private static string ToJson(object value)
        {
            return value == null ? null : JsonConvert.SerializeObject(value, JsonSettings);
        }

        private static T FromJson<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }

        private T Write<T>(Func<System.Data.SQLite.SQLiteConnection, T> action)
        {
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                    return action(connection);
            }
        }

        private T Read<T>(Func<System.Data.SQLite.SQLiteConnection, T> action)
        {
            using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                return action(connection);
        }

        private static Dictionary<string, object> Columns(AliProduct product)
        {
            return new Dictionary<string, object>
            {
                { "PRODUCT_ID", product.ProductId },
                { "SUBJECT", product.Subject },
                { "CATEGORY_ID", product.CategoryId },
                { "GROUP_ID", product.GroupIds == null || product.GroupIds.Count == 0 ? 0L : product.GroupIds[0] },
                { "IMAGES", product.Images == null ? null : string.Join(";", product.Images.Where(i => i != null).Select(i => i.ImageUri)) },
                { "PRODUCT_PRICE", product.ProductPrice },
                { "MIN_PRICE", product.MinPrice },
                { "MAX_PRICE", product.MaxPrice },
                { "DETAIL", product.Detail },
                { "KEYWORD", product.Keyword },
                { "PRODUCT_UNIT", product.UnitID },
                { "DELIVERY_TIME", product.DeliveryTime },
                { "TEMPLATE_ID", product.FreightTemplateId },
                { "PROMISETEMPLATEID", product.PromiseTemplateID },
                { "GROSS_WEIGHT", product.GrossWeight },
                { "PACKAGE_LENGTH", product.PackageLength },
                { "PACKAGE_WIDTH", product.PackageWidth },
                { "PACKAGE_HEIGHT", product.PackageHeight },
                { "SKU_CODE", product.SkuCode },
                { "ERROR_MESSAGE", product.ErrorMessage },
                { "LOCAL_STATE", product.LocalState },
                { "ONLINE_STATE", product.OnlineState },
                { "GMT_CREATE", product.GmtCreate },
                { "UPDATE_DATE", DateTime.Now },
                { "MARKS", product.Marks == null ? null : ToJson(product.Marks.ToArray()) },
                { "DATA", ToJson(product) },
            };
        }

        public bool Save(AliProduct product)
        {
            return Write(connection =>
            {
                var values = Columns(product);
                if (product.ID > 0 && Db.Scalar(connection, "SELECT 1 FROM [ALI_PRODUCT] WHERE [ID] = @ID", new { ID = product.ID }) != null)
                    return Db.UpdateRow(connection, "ALI_PRODUCT", values, "[ID] = @ID", new { ID = product.ID }) > 0;
                if (product.ID > 0)
                    values["ID"] = product.ID;
                product.ID = (int)Db.InsertRow(connection, "ALI_PRODUCT", values);
                return product.ID > 0;
            });
        }

        /// <summary>
        /// 读出整件商品、改动后写回（按本地编号）
        /// </summary>
        private bool Change(int localId, Action<AliProduct> change)
        {
            AliProduct product = GetProductList(false, new[] { localId }).FirstOrDefault();
            if (product == null)
                return false;
            change(product);
            return Save(product);
        }

        public void UpdateCategoryAndProperty(AliProduct product)
        {
            Change(product.ID, p =>
            {
                p.CategoryId = product.CategoryId;
                p.PropertyList = product.PropertyList;
                p.CustomPropertyList = product.CustomPropertyList;
                p.SkuPropertyList = product.SkuPropertyList;
                p.SkuPriceList = product.SkuPriceList;
            });
        }

        public bool DeleteProductList(int[] localIds, bool shiftDelete)
        {
            if (localIds == null || localIds.Length == 0)
                return false;
            var parameters = new Dictionary<string, object> { { "LOCAL_STATE", LocalState.Delete } };
            for (int i = 0; i < localIds.Length; i++)
                parameters["id" + i] = localIds[i];
            string ids = string.Join(",", localIds.Select((id, i) => "@id" + i));
            return Write(connection => Db.Execute(connection, shiftDelete
                ? "DELETE FROM [ALI_PRODUCT] WHERE [ID] IN (" + ids + ")"
                : "UPDATE [ALI_PRODUCT] SET [LOCAL_STATE] = @LOCAL_STATE WHERE [ID] IN (" + ids + ")", parameters) > 0);
        }

        public bool UpdateMarketingImage(int localId, CommonModel[] images)
        {
            return Change(localId, p => p.MarketImages = images == null ? null : new ReadOnlyCollection<CommonModel>(images));
        }

        public bool SaveNationalQuoteConfiguration(int localId, NationalQuoteConfiguration configuration, NationalQuoteType type)
        {
            return Change(localId, p =>
            {
                p.NationalQuoteConfiguration = configuration;
                p.SelectNationalQuoteType = type;
            });
        }

        public bool SaveProductBusinessInfo(AliProductItem product, AliProEverydayBusinessInfo[] info)
        {
            return Write(connection => Db.Execute(connection, "UPDATE [ALI_PRODUCT] SET [BUSINESS_INFO] = @INFO WHERE [ID] = @ID",
                new Dictionary<string, object> { { "INFO", ToJson(info) }, { "ID", product.ID } }) > 0);
        }

        private IEnumerable<AliProduct> Details(int[] localIds)
        {
            return GetProductList(false, localIds ?? new int[0]);
        }

        public List<string> GetCustomPropertyNameListByLocalIds(int[] localIds)
        {
            return Details(localIds).Where(p => p.CustomPropertyList != null)
                .SelectMany(p => p.CustomPropertyList.Select(c => c.Name)).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList();
        }

        public List<ReadOnlyCollection<DeTailLocale>> SelecDeTailLocaleNew(int[] localIds)
        {
            return Details(localIds).Select(p => p.DetailSourceList).ToList();
        }

        public Dictionary<int, NationalQuoteConfiguration> SelectNationalQuotes(int[] localIds)
        {
            return Details(localIds).ToDictionary(p => p.ID, p => p.NationalQuoteConfiguration);
        }

        public bool SetMark(OnlineShop shop, Dictionary<long, IList<MemberMark>> marks)
        {
            return Write(connection =>
            {
                using (var transaction = connection.BeginTransaction())
                {
                    int count = 0;
                    foreach (var item in marks)
                        count += Db.Execute(connection, "UPDATE [ALI_PRODUCT] SET [MARKS] = @MARKS WHERE [ID] = @ID",
                            new Dictionary<string, object> { { "MARKS", ToJson(item.Value == null ? new MemberMark[0] : item.Value.ToArray()) }, { "ID", item.Key } }, transaction);
                    transaction.Commit();
                    return count > 0 || marks.Count == 0;
                }
            });
        }

        public void SaveProductSourceList(long productId, int localId, AliProductSource[] sources)
        {
            Write(connection =>
            {
                using (var transaction = connection.BeginTransaction())
                {
                    Db.Execute(connection, "DELETE FROM [ALI_PRODUCT_SOURCE] WHERE [PRODUCTID] = @PRODUCTID AND [LOCAL_ID] = @LOCAL_ID",
                        new Dictionary<string, object> { { "PRODUCTID", productId }, { "LOCAL_ID", localId } }, transaction);
                    foreach (var source in sources ?? new AliProductSource[0])
                        Db.InsertRow(connection, "ALI_PRODUCT_SOURCE", new Dictionary<string, object> { { "PRODUCTID", productId }, { "LOCAL_ID", localId }, { "DATA", ToJson(source) } }, transaction);
                    transaction.Commit();
                }
                return true;
            });
        }

        public List<long> SelectDEFINITION_NAME(string text)
        {
            return GetProductList(false).Where(p => p.ProductId.HasValue && p.CustomPropertyList != null
                    && p.CustomPropertyList.Any(c => c.Name != null && c.Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0))
                .Select(p => p.ProductId.Value).ToList();
        }

        public List<string> SelectSkuImagesById(int localId)
        {
            AliProduct product = Details(new[] { localId }).FirstOrDefault();
            if (product == null || product.SkuPropertyList == null)
                return new List<string>();
            return product.SkuPropertyList.Where(s => s.CustomImage != null && !string.IsNullOrWhiteSpace(s.CustomImage.ImageUri)).Select(s => s.CustomImage.ImageUri).Distinct().ToList();
        }

        public bool SaveProductSubject(int localId, Locale locale, string subject)
        {
            return Change(localId, p =>
            {
                var subjects = (p.SubjectList ?? new ReadOnlyCollection<CommonModel>(new CommonModel[0])).Where(s => s.Name != locale.ToString()).ToList();
                subjects.Add(new CommonModel(locale.ToString(), subject));
                p.SubjectList = new ReadOnlyCollection<CommonModel>(subjects);
                if (locale == Locale.en_US)
                    p.Subject = subject;
            });
        }

        public List<JSON.GTA.Entity.VideoInfo> GetVideoList(OnlineShop shop)
        {
            return GetProductList(false).Where(p => !string.IsNullOrWhiteSpace(p.VideoUrl))
                .Select(p => new JSON.GTA.Entity.VideoInfo { ShopId = shop.ShopId, VideoUrl = p.VideoUrl }).ToList();
        }

        public Dictionary<int, ReadOnlyCollection<AliProductProperty>> GetSysProperties(int[] localIds)
        {
            return Details(localIds).ToDictionary(p => p.ID, p => p.PropertyList);
        }

        public void UpdateSysProperties(int localId, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            Change(localId, p => p.PropertyList = propertyList);
        }

        /// <summary>
        /// 同 UpdateSysProperties，并把商品记为修改过
        /// </summary>
        public void UpdateSysPropertiess(int localId, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            Change(localId, p =>
            {
                p.PropertyList = propertyList;
                if (p.ProductId.HasValue)
                    p.LocalState = LocalState.Changed;
            });
        }

        public void UpdateTitleDiagnosis(int localId, JSON.GTA.BasicLibrary.MelroDex.Entity.DiagnosisTitle diagnosis)
        {
            Write(connection => Db.Execute(connection, "UPDATE [ALI_PRODUCT] SET [TITLE_DIAGNOSIS] = @DIAGNOSIS WHERE [ID] = @ID",
                new Dictionary<string, object> { { "DIAGNOSIS", ToJson(diagnosis) }, { "ID", localId } }));
        }

        public bool GetCategory(long categoryId)
        {
            return Read(connection => Db.Scalar(connection, "SELECT 1 FROM [ALI_PRODUCT_CATEGORY] WHERE [CATEGORY_ID] = @ID", new { ID = categoryId }) != null);
        }

        public AliProductRefrence GetProductRefrenceByProductId(long productId)
        {
            return Read(connection => FromJson<AliProductRefrence>(Convert.ToString(
                Db.Scalar(connection, "SELECT [DATA] FROM [ALI_PRODUCT_REFRENCE] WHERE [PRODUCT_ID] = @ID", new { ID = productId }))));
        }

        public AliProductSource[] GetProdcutSourceByProductId(long productId)
        {
            return Read(connection => Db.Query(connection, "SELECT [DATA] FROM [ALI_PRODUCT_SOURCE] WHERE [PRODUCTID] = @ID ORDER BY [ID]", new { ID = productId })
                .Rows.Cast<DataRow>().Select(r => FromJson<AliProductSource>(Db.Str(r, "DATA"))).ToArray());
        }

        public void SaveProductRefrence(long productId, int localId, AliProductSource[] sources, AliProductRefrence refrence)
        {
            SaveProductRefrence(productId, refrence);
            SaveProductSourceList(productId, localId, sources);
        }

        public bool SaveProductRefrence(long productId, AliProductRefrence refrence)
        {
            return Write(connection => Db.InsertRow(connection, "ALI_PRODUCT_REFRENCE", new Dictionary<string, object>
            {
                { "PRODUCT_ID", productId }, { "DATA", ToJson(refrence) }, { "UPDATE_DATE", DateTime.Now },
            }, null, true) > 0);
        }

        public string QureyImgRecord(string imageKey)
        {
            return Read(connection => Db.Scalar(connection, "SELECT [URL] FROM [ALI_IMAGE_RECORD] WHERE [IMAGE_KEY] = @KEY", new { KEY = imageKey }) as string);
        }

        public void SaveImgRecord(string imageKey, string url)
        {
            Write(connection => Db.InsertRow(connection, "ALI_IMAGE_RECORD", new Dictionary<string, object> { { "IMAGE_KEY", imageKey }, { "URL", url } }, null, true));
        }

        public void DeleteImgRecord(string url)
        {
            Write(connection => Db.Execute(connection, "DELETE FROM [ALI_IMAGE_RECORD] WHERE [URL] = @URL", new { URL = url }));
        }
    

        public DataTable GetDataForFiled(int localId, Field[] fields)
        {
            var table = new DataTable();
            AliProduct product = Details(new[] { localId }).FirstOrDefault();
            foreach (var field in fields ?? new Field[0])
                if (!table.Columns.Contains(field.DBName))
                    table.Columns.Add(field.DBName, typeof(object));
            if (product == null)
                return table;
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
                row[column] = FieldValue(product, column.ColumnName) ?? DBNull.Value;
            table.Rows.Add(row);
            return table;
        }

        private static object FieldValue(AliProduct product, string dbName)
        {
            switch (dbName.ToUpperInvariant())
            {
                case "SUBJECT": return product.Subject;
                case "IMAGEURLS": return product.Images == null ? null : string.Join(";", product.Images.Where(i => i != null).Select(i => i.ImageUri));
                case "GROUPIDS": return product.GroupIds == null ? null : string.Join(",", product.GroupIds);
                case "SIZECHARTID": return product.SizeChartId;
                case "PACKAGE_LENGTH": return product.PackageLength;
                case "PACKAGE_WIDTH": return product.PackageWidth;
                case "PACKAGE_HEIGHT": return product.PackageHeight;
                case "GROSS_WEIGHT": return product.GrossWeight;
                case "DELIVERY_TIME": return product.DeliveryTime;
                case "CATEGORYID": return product.CategoryId;
                case "REDUCESTRATEGY": return product.ReduceStrategy;
                case "TEMPLATE_ID": return product.FreightTemplateId;
                case "PROMISETEMPLATEID": return product.PromiseTemplateID;
                case "IPMSKUSTOCK": return product.IpmSkuStock;
                case "PRODUCT_PRICE": return product.ProductPrice;
                case "DETAILSOURCELIST": return product.DetailSourceList == null ? null : JsonConvert.SerializeObject(product.DetailSourceList, JsonSettings);
                case "SUBJECTLIST": return product.SubjectList == null ? null : JsonConvert.SerializeObject(product.SubjectList);
                default: return null;
            }
        }

        public void GetProductSkuPrice(AliProduct product, Field field)
        {
            AliProduct stored = Details(new[] { product.ID }).FirstOrDefault();
            if (stored == null)
                return;
            product.SkuPriceList = stored.SkuPriceList;
            product.SkuPropertyList = stored.SkuPropertyList;
        }
    }
}
