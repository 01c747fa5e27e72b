/*
 * Scrapes product pages and category listings of the Mecshopping site by downloading HTML and
 * pulling fields out with regular expressions. CanCaputre routes a URL: links containing
 * donna.html are treated as listings for CaptureList, which collects product links across all
 * pages, while other mecshopping links go to Capture, which builds one CaptureProduct. Capture
 * reads title, description, gallery images, price and swatch attributes, then expands the
 * attribute values into every combination with Conversion and AllCombinationsOf, giving one priced
 * SKU per combination. RegexMatches and RegexMatchesList are the extractors used for every field.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JSON.GTA.CaptureData
{
    public class CaptureMecshopping :ICaptureData
    {
        public CaptureCountType CanCaputre(string url, out PlatFormType captureType)
        {
            captureType = PlatFormType.None;
            // The listing check runs first, so a URL containing both donna.html and mecshopping is
            // reported as ProductList.
            if (url.Contains("donna.html"))
            {
                captureType = PlatFormType.Mecshopping;
                return CaptureCountType.ProductList;
            }
            if (url.Contains("mecshopping"))
            {
                captureType = PlatFormType.Mecshopping;
              return CaptureCountType.PerProduct;
            }
            return CaptureCountType.NotSupport;
        }

        /// <summary>
        /// 数据格式20160826
        /// </summary>
        /// <param name="url"></param>
        /// <param name="captureProduct"></param>
        /// <returns></returns>
        public CaptureProduct Capture(string url, CaptureProduct captureProduct)
        {
            // Listing URLs are rejected here; they must go through CaptureList instead.
            if (url.Contains("donna.html"))
            {
                throw new Exception("列表链接请用多个采集，单个不支持......");
            }
            using (NewWebClient client = new NewWebClient(10000))
            {
                string content = string.Empty;
                var timeoutCount = 0;
                // Any exception from the download is retried; timeoutCount allows four retries, so
                // five attempts in all before the last exception is rethrown.
                while (true)
                {
                    try
                    {
                        content = Encoding.UTF8.GetString(client.DownloadData(url));
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (timeoutCount < 4)
                        {
                            timeoutCount++;
                            continue;
                        }
                        throw ex;
                    }
                }

                // A new product is built and returned, and every field below comes from regex
                // matches on the downloaded page.
                CaptureProduct pro = new CaptureProduct();
                pro.Subject = RegexMatches(content, "<span itemprop=\"title\">([\\s\\S]+?)</span>").Trim();
                pro.ProductDeteil = RegexMatches(content, "<div class=\"std\">([\\s\\S]+?</div>)[\\s]+</div>[\\s]+<div class=\"hidden-xs hidden-sm col-md-6\">");

                string imgContent = RegexMatches(content, "<div class=\"product-image-gallery\">([\\s\\S]+?)</div>");
                var imgs = RegexMatchesList(imgContent, "src=\"([^\"]+)\"");
                // The first src in the gallery block is dropped, so the gallery must contain at
                // least one image or RemoveAt throws.
                imgs.RemoveAt(0);
                pro.ProductImg = imgs.ToArray();

                // With two or more price spans the second is used, otherwise the first; commas
                // become dots, so 12,50 becomes 12.50 before the number is extracted. At least one
                // price span must exist or indexing the list throws.
                var oldPrice = RegexMatchesList(content, "<span class=\"price\">([\\S\\s]+?)</span>").Count > 1 ? RegexMatchesList(content, "<span class=\"price\">([\\S\\s]+?)</span>")[1].Replace(",", ".") : RegexMatchesList(content, "<span class=\"price\">([\\S\\s]+?)</span>")[0].Replace(",", ".");
                var properties = RegexMatches(content, "<dl>([\\S\\s]+?)</dl>");
                var properties1 = RegexMatchesList(properties, "<dt class=\"swatch-attr\">([\\s\\S]+?)</dd>");
                var Skuproperties = new List<ProductProperty>();
                var imgsku = new List<string>();
                // Each swatch block gives one filter property: its name is the text after </em> up
                // to the colon, and its values are joined with commas.
                foreach (var item in properties1)
                {
                    var propertyName = RegexMatches(item, "</em>([^:]+?):").Trim();
                    var attrImgs = RegexMatchesList(item, "<img src=\"([^\"]+)\" alt=\"([^\"]+)\" width=\"90\" height=\"90\" />");
                    // Image swatches take value names from the alt text, and their src values are
                    // appended to imgsku, which collects images from every image-based property in
                    // page order.
                    if (attrImgs.Count > 0)
                    {
                        imgsku.AddRange(attrImgs);
                        var attrValueName = RegexMatchesList(item, "<img src=\"[^\"]+\" alt=\"([^\"]+)\" width=\"90\" height=\"90\" />");
                        Skuproperties.Add(new ProductProperty() { PropertyName = propertyName, PropertyValueName = string.Join(",", attrValueName) });
                    }
                    else
                    {
                        // Text swatches take each value name from the span inside a list item.
                        var attrValueName = RegexMatchesList(item, "<li[^>]+>[\\S\\s]+?<span[^>]+>([\\s\\S]+?)</span>[\\s\\S]+?</li>");
                        Skuproperties.Add(new ProductProperty() { PropertyName = propertyName, PropertyValueName = string.Join(",", attrValueName) });
                    }
                }
                pro.FilterSkuPropertys = Skuproperties.ToArray();



                List<SkuPriceProperty> pricess = new List<SkuPriceProperty>();
                // Each property becomes the list of its value indexes, e.g. values Red,Blue give
                // [0,1].
                var propertyValueLists = new List<List<int>>();
                foreach (var item in Skuproperties)
                {
                    propertyValueLists.Add(Conversion(item.PropertyValueName.Split(',').Length));
                }
                // Every combination of indexes becomes one SKU; properties with 2 and 3 values
                // give 6 lists such as [1,2], one index per property in property order.
                var skuLists = AllCombinationsOf(propertyValueLists);
                foreach (var item in skuLists)
                {
                    var priceskus = new SkuPriceProperty();
                    try
                    {
                        // Each SKU gets the same page price; if no number can be parsed the
                        // conversion throws, the catch swallows it and Price keeps its default.
                        priceskus.Price = Convert.ToDouble(RegexMatches(oldPrice, "((-?\\d+)(\\.\\d+)?)"));
                    }
                    catch { }
                    var listskus = new List<ProductProperty>();
                    for (int i = 0; i < propertyValueLists.Count; i++)
                    {
                        var index = item[i];
                        var sku = new ProductProperty();
                        // For a property whose name contains Color, the swatch image is taken from
                        // imgsku at the same index as the chosen value.
                        if (Skuproperties[i].PropertyName.Contains("Color"))
                        {
                            sku.AttrValueImage = imgsku[index];
                        }
                        sku.PropertyName = Skuproperties[i].PropertyName;
                        // The value name is recovered by splitting the joined list again and
                        // taking the combination's index.
                        sku.PropertyValueName = Skuproperties[i].PropertyValueName.Split(',')[index];
                        listskus.Add(sku);
                    }
                    priceskus.SkuPropertyList = listskus.ToArray();
                    pricess.Add(priceskus);
                }
                pro.PriceSkuList = pricess.ToArray();
                // CaptureUrl and CaptureUrlType are set inside the same try as the price, so they
                // stay unset whenever the price cannot be parsed.
                try
                {
                    pro.ProductPrice = Convert.ToDouble(RegexMatches(oldPrice, "((-?\\d+)(\\.\\d+)?)"));
                    pro.CaptureUrl = url;
                    pro.CaptureUrlType = PlatFormType.Mecshopping;
                }
                catch { }
                return pro;
            }
        }


        #region 组合的方法
        /// <summary>
        /// Builds the Cartesian product of the given lists, returning an empty list when there are
        /// none; each result holds one element from each input list in input order.
        /// </summary>
        public static List<List<T>> AllCombinationsOf<T>(List<List<T>> sets)
        {
            var combinations = new List<List<T>>();
            if (sets.Count == 0)
                return combinations;

            // Seeds one single-element combination per value of the first list, then extends them
            // with each remaining list.
            foreach (var value in sets.First())
                combinations.Add(new List<T> { value });

            foreach (var set in sets.Skip(1))
                combinations = AddExtraSet(combinations, set);

            return combinations;
        }

        private static List<List<T>> AddExtraSet<T>(List<List<T>> combinations, List<T> set)
        {
            // Copies each existing combination and appends one value from the new list; the value
            // loop is outermost, so combinations [[0],[1]] with set [0,1,2] give
            // [0,0],[1,0],[0,1],[1,1],[0,2],[1,2].
            return (from value in set
                    from combination in combinations
                    select new List<T>(combination) { value }).ToList();
        }
        #endregion

        #region 集合转换
        /// <summary>
        /// 已知一个数，求0到这个数（不含这个数）的集合
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<int> Conversion(int count)
        {
            var indexs = new List<int>();
            for (int i = 0; i < count; i++)
            {
                indexs.Add(i);
            }
            return indexs;
        }
        #endregion





        /// <summary>
        /// Returns the chosen group of the last match, trimmed, or an empty string if the pattern
        /// does not match.
        /// </summary>
        public string RegexMatches(string str, string regex, int index = 1)
        {
            MatchCollection mc = Regex.Matches(str, regex);
            var value = string.Empty;
            foreach (Match m in mc)
            {
                value = m.Groups[index].Value.Trim();
            }
            return value;
        }
        /// <summary>
        /// Returns the chosen group of every match, trimmed, in document order; an empty list when
        /// nothing matches.
        /// </summary>
        public List<string> RegexMatchesList(string str, string regex, int index = 1)
        {
            MatchCollection mc = Regex.Matches(str, regex);
            var list = new List<string>();
            foreach (Match m in mc)
            {
                list.Add(m.Groups[index].Value.Trim());
            }
            return list;
        }


        /// <summary>
        /// Collects product page links from a listing URL by reading the pagination link,
        /// downloading each page and taking the link from every product tile.
        /// </summary>
        public IEnumerable<string> CaptureList(string url)
        {
            using (NewWebClient client = new NewWebClient(10000))
            {
                string content = string.Empty;
                var timeoutCount = 0;
                while (true)
                {
                    try
                    {
                        content = Encoding.UTF8.GetString(client.DownloadData(url));
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (timeoutCount < 4)
                        {
                            timeoutCount++;
                            continue;
                        }
                        throw ex;
                    }
                }


                // The page count is the p value in the next-page link whose href is this URL plus
                // ?p=; the URL is inserted into the pattern as written, and the last match wins.
                var pageCount = RegexMatches(content, "class=\"next i-next\"[\\s]+href=\"" + url + "\\?p=([^\"]+)\"");
                var urlList = new List<string>();
                if (!string.IsNullOrWhiteSpace(pageCount))
                {
                    // With a count of 3 the list becomes url?p=1, url?p=2, url?p=3; the bare URL
                    // is then added last, and without a next link it is the only entry.
                    for (int i = 1; i < int.Parse(pageCount) + 1; i++)
                    {
                        urlList.Add(url + "?p=" + i);
                    }
                }
                urlList.Add(url);
                var urllist = new List<string>();
                foreach (var utr in urlList)
                {
                    // timeoutCount is not reset here, so the four retries are shared by the first
                    // download and every page download.
                    while (true)
                    {
                        try
                        {
                            content = Encoding.UTF8.GetString(client.DownloadData(utr));
                            break;
                        }
                        catch (Exception ex)
                        {
                            if (timeoutCount < 4)
                            {
                                timeoutCount++;
                                continue;
                            }
                            throw ex;
                        }
                    }
                    var matches = RegexMatchesList(content, "<li class=\"col-lg-4 col-md-4 col-sm-4 col-xs-6 item\">([\\s\\S]+?)</li>");
                    foreach (var item in matches)
                    {
                        // Within each product tile the last href is taken, since RegexMatches
                        // keeps the last match.
                        var aaa = RegexMatches(item, "href=\"([^\"]+)\"");
                        urllist.Add(aaa);
                    }
                }
                // Distinct drops links found on more than one downloaded page.
                return urllist.Distinct();
            }
        }
    }
}
