/*
 * Finds an engine for a URL among the ICaptureData types this assembly exports through MEF,
 * captures one product or every product of a list page, and saves the results through ProductDAL.
 * Engines are found on the first read of Engines and cached in a static array that every instance
 * shares. GetEngine asks each engine in turn and takes the first that does not answer NotSupport.
 * CaptureOne accepts only single-product URLs, while Capture expands list URLs and counts the
 * products the DAL reports as stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using GTA.Collect.Model.Enum;
using JSON.GTA.CaptureData;
using JSON.GTA.Entity;

namespace JSON.GTA.CaptureData.Bll
{
    /// <summary>
    /// 采集：为网址找到能采集它的采集插件（本程序集里实现 ICaptureData 的类，经 MEF 取得），
    /// 采集的商品存入本地采集箱（ProductDAL，Data\CaptureProduct.db）
    /// </summary>
    public class CaptureBLL
    {
        /// <summary>
        /// Filled on the first read of Engines and reused after that.
        /// </summary>
        private static ICaptureData[] _engines;
        private readonly ProductDAL _dal = new ProductDAL();
        /// <summary>
        /// Set only through CreateInstance; an instance made with new leaves it null.
        /// </summary>
        private OnlineShop _currentShop;

        /// <summary>
        /// 导入到该店铺的采集箱操作（UploadImportRecord 记在这个店铺名下）
        /// </summary>
        public static CaptureBLL CreateInstance(OnlineShop currentShop)
        {
            return new CaptureBLL { _currentShop = currentShop };
        }

        /// <summary>
        /// 记下这些采集箱商品（ProductLocalId）已导入当前店铺（采集箱列表的 已导入）
        /// </summary>
        public void UploadImportRecord(int[] productLocalIds)
        {
            foreach (int localId in productLocalIds)
            {
                // Only the local id is filled in, so the DAL receives a bare product carrying that
                // id together with the current shop.
                _dal.AddProductToAliShop(new CaptureProduct { ProductLocalId = localId }, _currentShop);
            }
        }

        /// <summary>
        /// 采集插件
        /// </summary>
        public static ICaptureData[] Engines
        {
            get
            {
                if (_engines == null)
                {
                    // 只取能加载的类型：窗体类型在没有 WPF 的运行时里加载不了，采集插件不受影响
                    Type[] types;
                    try
                    {
                        types = typeof(ICaptureData).Assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException ex)
                    {
                        // When some types fail to load, the exception's Types array still holds
                        // the loadable ones, with null in place of each failed type; IsEngine
                        // removes those nulls.
                        types = ex.Types;
                    }
                    // The catalog holds only engine types, so the container creates an instance of
                    // each exported ICaptureData; the container lives only long enough to create
                    // them.
                    using (var container = new CompositionContainer(new TypeCatalog(types.Where(IsEngine))))
                    {
                        _engines = container.GetExportedValues<ICaptureData>().ToArray();
                    }
                }
                return _engines;
            }
        }

        private static bool IsEngine(Type type)
        {
            try
            {
                // The null check covers the gaps left by ReflectionTypeLoadException.
                // IsAssignableFrom can itself throw TypeLoadException for a type whose base type
                // or interfaces cannot be resolved, and such a type counts as not an engine.
                return type != null && typeof(ICaptureData).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// 列表中选中的商品
        /// </summary>
        public ObservableCollection<ListProducts> SelectProduct { get; set; }

        public ProductDAL DAL
        {
            get { return _dal; }
        }

        /// <summary>
        /// 能采集该网址的插件；没有时抛出 NotSupportedException
        /// </summary>
        public static ICaptureData GetEngine(string url, out CaptureCountType countType, out PlatFormType platFormType)
        {
            // Engines are tried in the order MEF returns them, and the first whose answer is not
            // NotSupport wins. If two engines accept the same URL, the earlier one handles it, and
            // the out values are its answers.
            foreach (ICaptureData engine in Engines)
            {
                countType = engine.CanCaputre(url, out platFormType);
                if (countType != CaptureCountType.NotSupport)
                {
                    return engine;
                }
            }
            // Also reached when no engines were found at all.
            throw new NotSupportedException(string.Format("不支持采集该网址：{0}", url));
        }

        /// <summary>
        /// 采集一个商品网址
        /// </summary>
        public static CaptureProduct CaptureOne(string url)
        {
            CaptureCountType countType;
            PlatFormType platFormType;
            ICaptureData engine = GetEngine(url, out countType, out platFormType);
            // Only PerProduct is accepted; a ProductList URL must go through Capture, which
            // expands it.
            if (countType != CaptureCountType.PerProduct)
            {
                throw new NotSupportedException(string.Format("该网址不是单个商品的网址：{0}", url));
            }
            return CaptureOne(engine, url, platFormType);
        }

        private static CaptureProduct CaptureOne(ICaptureData engine, string url, PlatFormType platFormType)
        {
            // The product is prefilled so the engine sees the URL and platform. Platform and
            // capture type are set again afterwards because the engine may return a different
            // object or overwrite them, and an empty URL falls back to the requested one. A null
            // result is returned as it is.
            CaptureProduct product = new CaptureProduct { CaptureUrl = url, CaptureUrlType = platFormType, CaptureType = ImportType.Catch };
            product = engine.Capture(url, product);
            if (product != null)
            {
                product.CaptureUrlType = platFormType;
                product.CaptureType = ImportType.Catch;
                if (string.IsNullOrEmpty(product.CaptureUrl))
                {
                    product.CaptureUrl = url;
                }
            }
            return product;
        }

        /// <summary>
        /// 采集网址（商品或商品列表）存入采集箱，返回存入的商品数
        /// </summary>
        public int Capture(string url)
        {
            CaptureCountType countType;
            PlatFormType platFormType;
            ICaptureData engine = GetEngine(url, out countType, out platFormType);
            // For a list page the engine supplies the product URLs; any other answer treats the
            // URL itself as one product. Every product URL uses the engine and platform chosen for
            // the original URL.
            IEnumerable<string> urls = countType == CaptureCountType.ProductList ? engine.CaptureList(url) : new[] { url };
            int count = 0;
            foreach (string productUrl in urls)
            {
                CaptureProduct product = CaptureOne(engine, productUrl, platFormType);
                // A product counts only when capture returned one and the DAL reports success, so
                // the total can be lower than the number of URLs.
                if (product != null && _dal.CaptureProductManipulateType(product))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 采集箱中的商品；platform 为 PlatFormType 的数值，"0" 或空为全部，searchWords 为逗号分隔的标题或编号
        /// </summary>
        public ObservableCollection<ListProducts> GetProducts(string platform, string searchWords, OnlineShop currentShop)
        {
            // Both empty means the unfiltered load; if either one is set, both go to the filtered
            // query, with null as its third argument.
            if (string.IsNullOrEmpty(platform) && string.IsNullOrEmpty(searchWords))
            {
                return _dal.LoadProductData(currentShop);
            }
            return _dal.GetProductDataListDAL(platform, searchWords, null, currentShop);
        }

        /// <summary>
        /// 0 到 count-1
        /// </summary>
        public static List<int> Conversion(int count)
        {
            // Example: Conversion(3) gives [0, 1, 2]; zero gives an empty list, and a negative
            // count throws ArgumentOutOfRangeException.
            return Enumerable.Range(0, count).ToList();
        }

        /// <summary>
        /// 各列表取一项的全部组合（笛卡尔积），每个组合按列表的顺序
        /// </summary>
        public static List<List<T>> AllCombinationsOf<T>(List<List<T>> sets)
        {
            // Starts from one empty combination so the first set just wraps each of its items;
            // with no sets, the result is a single empty list.
            List<List<T>> combinations = new List<List<T>> { new List<T>() };
            foreach (List<T> set in sets)
            {
                // Each existing combination is copied and extended by every item of the next set.
                // Example: [[1,2],[a,b]] gives [1,a], [1,b], [2,a], [2,b]; an empty set anywhere
                // makes the whole result empty.
                combinations = combinations.SelectMany(c => set.Select(item => new List<T>(c) { item })).ToList();
            }
            return combinations;
        }
    }
}
