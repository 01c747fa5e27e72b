/*
 * Recognises Shopee and xiapibuy URLs and turns them into CaptureProduct data by calling the
 * site's own JSON endpoints. CanCaputre sorts a URL into single product, product list or
 * unsupported. Capture finds the shop and item ids in a page URL, or takes an item API URL as it
 * is, then downloads the item. It fills in the subject, description, price, category, images,
 * attributes and SKU prices. CaptureList turns a search, shop or category URL's query into
 * search_items parameters and pages through the results 30 at a time. It returns item API URLs
 * that Capture fetches directly, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using HtmlAgilityPack;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.CaptureData
{
    public class CaptureShopeeData : ICaptureData
    {
        public CaptureCountType CanCaputre(string url, out PlatFormType captureType)
        {
            // Only URLs containing "://shopee." or "xiapibuy" go on to the pattern tests;
            // everything else is rejected at once.
            if (!url.Contains("://shopee.") && !url.Contains("xiapibuy"))
            {
                captureType = PlatFormType.None;
                return CaptureCountType.NotSupport;
            }
            // In these patterns the dots around the ids are unescaped, so they match any
            // character, not just a literal dot.
            var productReg = new Regex(@"https?://shopee(.*?)/(.*?)-i.(\d+).(\d+)");
            var productJsonReg = new Regex(@"https?://shopee(.*?)/api/v2/item/get");
            var productJsonReg1 = new Regex(@"https?://shopee(.*?)/(\d+)/(\d+)/?");
            var shopPageReg = new Regex(@"https?://shopee(.*?)/shop/(\d*)/search");
            var searchPageReg = new Regex(@"https?://shopee(.*?)/search");
            var categoryReg = new Regex(@"https?://shopee(.*?)/.+?\..+?(\..+)?");
            //-----------------------海外--------------------------------
            var productRegold = new Regex(@"https?://[a-z]+\.xiapibuy(.*?)/(.*?)-i.(\d+).(\d+)");
            var productReg1 = new Regex(@"https?://[a-z]+\.xiapibuy(.*?)/api/v2/item/get");
            var shopPageReg1 = new Regex(@"https?://[a-z]+\.xiapibuy(.*?)/shop/(\d*)/search");
            var searchPageReg1 = new Regex(@"https?://[a-z]+\.xiapibuy(.*?)/search");
            var categoryReg1 = new Regex(@"https?://[a-z]+\.xiapibuy(.*?)/.+?\..+?(\..+)?");
            if (productReg.IsMatch(url) || productJsonReg.IsMatch(url) || productRegold.IsMatch(url) || productReg1.IsMatch(url) || productJsonReg1.IsMatch(url))
            {
                // Both supported outcomes report PlatFormType.TaobaoGlobal as the platform.
                captureType = PlatFormType.TaobaoGlobal;
                return CaptureCountType.PerProduct;
            }
            if (shopPageReg.IsMatch(url) || searchPageReg.IsMatch(url) || categoryReg.IsMatch(url) || shopPageReg1.IsMatch(url) || searchPageReg1.IsMatch(url) || categoryReg1.IsMatch(url))
            {
                captureType = PlatFormType.TaobaoGlobal;
                return CaptureCountType.ProductList;
            }
            captureType = PlatFormType.None;
            return CaptureCountType.NotSupport;
        }

        public CaptureProduct Capture(string url, CaptureProduct captureProduct)
        {
            // Finds the "-i.<shop>.<item>" part of a product page URL, e.g. "-i.123.456".
            var itemm = Regex.Match(url, @"-i.\d+.\d+");
            // Finds the first "digits/digits" pair anywhere in the URL; this form takes precedence
            // over the -i form below.
            var itemm1 = Regex.Match(url, @"\d+/\d+");
            var uri = new Uri(url);
            string content = string.Empty;
            // An item API URL, such as those CaptureList returns, is fetched unchanged; the test
            // needs the https scheme and the same authority.
            if (url.Contains($"https://{uri.Authority}/api/v2/item/get"))
            {
                var request = RequestHelper.CreateGetHttpResponse(url);
                content = RequestHelper.GetResponseString(request);
            }
            else
            {
                var values = itemm?.Value?.Split('.');
                if (!string.IsNullOrWhiteSpace(itemm1.Value))
                {
                    // For ".../123/456" the split gives ["123","456"], so shopid is 123 and itemid
                    // is 456.
                    values = itemm1?.Value?.Split('/');
                    if (values?.Length != 2)
                    {
                        throw new Exception("shopee产品链接不正确，解析ID失败");
                    }
                    var request = RequestHelper.CreateGetHttpResponse($"https://{uri.Authority}/api/v2/item/get?itemid={values[1]}&shopid={values[0]}");
                    content = RequestHelper.GetResponseString(request);
                }
                else
                {
                    // "-i.123.456".Split('.') gives ["-i","123","456"], so index 1 is the shop id
                    // and index 2 is the item id.
                    if (values?.Length != 3)
                    {
                        throw new Exception("shopee产品链接不正确，解析ID失败");
                    }
                    var request = RequestHelper.CreateGetHttpResponse($"https://{uri.Authority}/api/v2/item/get?itemid={values[2]}&shopid={values[1]}");
                    content = RequestHelper.GetResponseString(request);
                }
            }
            // The response must hold an "item" object; everything below reads from it.
            var jsonObj = JObject.Parse(content);
            var data = jsonObj.Value<JToken>("item");
            captureProduct.Subject = data.Value<string>("name");
            captureProduct.ProductDeteil = data.Value<string>("description");
            // The API price is divided by 100000, e.g. 1250000 becomes 12.5; the SKU prices below
            // use the same scale.
            captureProduct.ProductPrice = (data.Value<double>("price") / 100000);
            // When several categories have no_sub set to "true", the last one wins; when none has
            // it, the category fields keep the caller's values.
            foreach (var t in data.Value<JArray>("categories"))
            {
                var no_sub = t.Value<string>("no_sub");
                if (!string.IsNullOrWhiteSpace(no_sub) && no_sub.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    captureProduct.CategoryId = t.Value<long>("catid");
                    captureProduct.CategoryName = t.Value<string>("display_name");
                }
            }

            // Each image entry is a file name appended to an image host chosen from the request's
            // authority.
            var imgArray = data.Value<JArray>("images");
            captureProduct.ProductImg = new string[imgArray.Count];
            if (uri.Authority.Contains("xiapibuy"))
            {
                for (var i = 0; i < imgArray.Count; i++)
                {
                    // xiapibuy authorities are mapped by exact host name; an authority not listed
                    // here leaves its image entries null.
                    switch (uri.Authority)
                    {
                        case @"xiapi.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://s-cf-tw.shopeesz.com/file/{imgArray[i]}";
                            break;
                        case @"my.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://s-cf-my.shopeesz.com/file/{imgArray[i]}";
                            break;
                        case @"id.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://cf.shopee.co.id/file/{imgArray[i]}";
                            break;
                        case @"th.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://cf.shopee.co.th/file/{imgArray[i]}";
                            break;
                        case @"ph.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://cf.shopee.ph/file/{imgArray[i]}";
                            break;
                        case @"sg.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://cf.shopee.sg/file/{imgArray[i]}";
                            break;
                        case @"vn.xiapibuy.com":
                            captureProduct.ProductImg[i] = $"https://cf.shopee.vn/file/{imgArray[i]}";
                            break;
                    }
                }
            }
            else
            {
                for (var i = 0; i < imgArray.Count; i++)
                {
                    captureProduct.ProductImg[i] = $"https://cf.{uri.Authority}/file/{imgArray[i]}";
                }
            }

            // Attributes with a blank value are dropped; an attribute with an empty name is named
            // by its id instead.
            var keyValue = data.Value<JArray>("attributes");
            var ppp = new List<ProductProperty>();
            foreach (var key in keyValue)
            {
                var value = key.Value<string>("value");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var productProperty = new ProductProperty();
                    productProperty.PropertyId = key.Value<long>("id");
                    productProperty.PropertyName = key.Value<string>("name");
                    if (string.IsNullOrEmpty(productProperty.PropertyName))
                    {
                        productProperty.PropertyName = productProperty.PropertyId.ToString();
                    }
                    productProperty.PropertyValueName = value;
                    ppp.Add(productProperty);
                }
            }

            captureProduct.CagegoryProperty = ppp.ToArray();
            var tierVariations = data.Value<JArray>("tier_variations");
            var models = data.Value<JArray>("models");
            if (tierVariations != null && tierVariations.Any())
            {
                // Builds one VariationProperty per tier, copying its options in order; a tier
                // without options keeps VariationValues null.
                var variationPropertys = new VariationProperty[tierVariations.Count];
                for (var i = 0; i < variationPropertys.Length; i++)
                {
                    var variationProperty = variationPropertys[i] = new VariationProperty();
                    variationProperty.VariationName = tierVariations[i].Value<string>("name");
                    var arr = tierVariations[i].Value<JArray>("options");
                    if (arr != null && arr.Any())
                    {
                        variationProperty.VariationValues = new string[arr.Count];
                        for (var j = 0; j < arr.Count; j++)
                        {
                            variationProperty.VariationValues[j] = arr[j].ToString();
                        }
                    }
                }

                // One SKU is created per model.
                captureProduct.PriceSkuList = new SkuPriceProperty[models.Count];
                for (var i = 0; i < models.Count; i++)
                {
                    var priceSkuList = captureProduct.PriceSkuList[i] = new SkuPriceProperty();
                    // tier_index lists the chosen option index for each tier, and position j is
                    // paired with tier j.
                    var dept = models[i].Value<JToken>("extinfo")?.Value<JArray>("tier_index");
                    priceSkuList.SkuPropertyList = new ProductProperty[dept.Count];
                    for (var j = 0; j < dept.Count; j++)
                    {
                        var productProperty = priceSkuList.SkuPropertyList[j] = new ProductProperty();
                        productProperty.PropertyName = variationPropertys[j].VariationName;
                        var pp = dept[j];
                        // With tiers Color [Red, Blue] and Size [S, M], a tier_index of [1,0]
                        // gives Color=Blue and Size=S.
                        var deptIndex = pp.ToInt32(0);
                        // If the option lookup throws, for example because the index is past the
                        // option list or the tier has no options, the model's own name is used as
                        // the value.
                        try
                        {
                            productProperty.PropertyValueName = variationPropertys[j].VariationValues[deptIndex];
                        }
                        catch
                        {
                            productProperty.PropertyValueName = models[i].Value<string>("name");
                        }
                    }
                    // SKU prices come from price_before_discount, not price.
                    priceSkuList.Price = (models[i].Value<double>("price_before_discount") / 100000);
                }
            }
            else if (models != null && models.Any())
            {
                // Without tiers, each model becomes a SKU with one property "规格一" whose value is
                // the model's name.
                captureProduct.PriceSkuList = new SkuPriceProperty[models.Count];
                for (var i = 0; i < models.Count; i++)
                {
                    var priceSkuList = captureProduct.PriceSkuList[i] = new SkuPriceProperty();
                    priceSkuList.SkuPropertyList = new ProductProperty[1];
                    var productProperty = priceSkuList.SkuPropertyList[0] = new ProductProperty();
                    productProperty.PropertyName = "规格一";
                    productProperty.PropertyValueName = models[i].Value<string>("name");
                    priceSkuList.Price = (models[i].Value<double>("price_before_discount") / 100000);
                }
            }
            // When there are neither tiers nor models, PriceSkuList keeps whatever the caller set.
            return captureProduct;
        }

        public IEnumerable<string> CaptureList(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new Exception("采集地址不能为空!");
            }
            var uri = new Uri(url);
            var split = url.Split('/').Where(t => !string.IsNullOrWhiteSpace(t)).ToArray();
            if (split != null && split.Count() < 3)
            {
                throw new Exception("shopee产品链接不正确，解析ID失败");
            }
            var productList = new List<string>();
            using (var client = new WebClient())
            {
                var advKeyvalueList = new List<string>();
                // The last path piece is split on '?' and '&' into tokens, and each token is
                // renamed to a search_items parameter. The branches are tested in order and the
                // first substring match wins, so a token is only counted once.
                foreach (var t in split[split.Length-1].Split('&', '?'))
                {
                    if (t.Contains("shopCollection"))
                    {
                        advKeyvalueList.Add("shop_categoryids=" + t.Replace("shopCollection=", ""));
                    }
                    else if (t.Contains("subcategory"))
                    {
                        advKeyvalueList.Add("match_id=" + t.Replace("subcategory=", ""));
                    }
                    else if (t.Contains("keyword"))
                    {
                        advKeyvalueList.Add("keyword=" + t.Replace("keyword=", ""));
                    }
                    else if (t.Contains("locations"))
                    {
                        advKeyvalueList.Add("locations=" + t.Replace("locations=", ""));
                    }
                    else if (t.Contains("facet"))
                    {
                        //categoryids:	11047432 11047418 
                        advKeyvalueList.Add("categoryids=" + t.Replace("facet=", ""));
                    }
                    else if (t.Contains("maxPrice"))
                    {
                        advKeyvalueList.Add("price_max=" + t.Replace("maxPrice=", ""));
                    }
                    else if (t.Contains("minPrice"))
                    {
                        advKeyvalueList.Add("price_min=" + t.Replace("minPrice=", ""));
                    }
                    else if (t.Contains("shippingOptions"))
                    {
                        advKeyvalueList.Add("shippings=" + t.Replace("shippingOptions=", ""));
                    }
                    else if (t.Contains("withDiscount"))
                    {
                        //with_discount:	false or true 
                        advKeyvalueList.Add("with_discount=" + t.Replace("withDiscount=", ""));
                    }
                    else if (t.Contains("sortBy"))
                    {
                        //by:	"sales", "pop", "price"
                        advKeyvalueList.Add("by=" + t.Replace("sortBy=", ""));
                    }
                    else if (t.Contains("page_type"))
                    {
                        //page_type:	"prefStore"
                        advKeyvalueList.Add("page_type=" + t.Replace("page_type=", ""));
                    }
                    else if (t.Contains("officialMall"))
                    {
                        //官方商城
                        advKeyvalueList.Add("official_mall=" + t.Replace("officialMall=true", "1"));
                    }
                    else if (t.Contains("preferred"))
                    {
                        //shopee_verified:	1 - 启用 0 - 禁用 
                        advKeyvalueList.Add("shopee_verified=" + t.Replace("preferred=true", "1"));
                    }
                    else if (t.Contains("usedItem"))
                    {
                        //二手商品
                        advKeyvalueList.Add("conditions=" + t.Replace("usedItem=true", "used"));
                    }
                    else if (t.Contains("newItem"))
                    {
                        //新商品
                        advKeyvalueList.Add("newest=" + t.Replace("newItem=true", "0"));
                    }
                    else if (t.Contains("."))
                    {
                        //match_id: 	4333237 
                        var id = t.Split('.');
                        // A token with a dot and no known key supplies match_id from its last
                        // dot-separated piece, e.g. "Bags-cat.11.22" gives match_id=22.
                        advKeyvalueList.Add("match_id=" + id[id.Length - 1]);
                    }
                }
                // page is a result offset sent as "newest", not a page number.
                var page = 0;
                while (true)
                {
                    var sendUrl = string.Empty;
                    sendUrl = $"https://{uri.Authority}/api/v2/search_items/?";
                    sendUrl += string.Join("&", advKeyvalueList).Replace("?&", "?");
                    // The limit of 30 must agree with the stop test below.
                    sendUrl += $"&limit=30&newest={page}&order=desc&page_type=search";
                    client.Headers[HttpRequestHeader.UserAgent] = "Fiddler";
                    var result = Encoding.UTF8.GetString(client.DownloadData(sendUrl));
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        throw new Exception("该地址无效没有获取到任何产品信息" + url);
                    }

                    var jsonObj = JObject.Parse(result);
                    // Expects an "items" key in every response.
                    var items = jsonObj["items"].Value<JArray>();
                    if (items != null && items.Any())
                    {
                        foreach (var a in items)
                        {
                            long itemId = a.Value<long>("itemid");
                            long shopId = a.Value<long>("shopid");
                            // An item is skipped when its id text already appears in a collected
                            // URL, so items repeated across pages are added only once.
                            if (!productList.Contains(t => t.Contains(itemId.ToString())))
                            {
                                // This URL form is the one Capture fetches directly without
                                // parsing ids.
                                productList.Add(
                                    $"https://{uri.Authority}/api/v2/item/get?itemid={itemId}&shopid={shopId}");
                            }
                        }
                    }
                    // Paging stops at the first page that doesn't return exactly 30 items: with 75
                    // results, offsets 0, 30 and 60 are fetched, and the third page returns 15
                    // items.
                    if (items == null || items.Count != 30)
                    {
                        break;
                    }
                    page = page + 30;
                    // Waits a random 100–1999 ms before the next page request.
                    Thread.Sleep(new System.Random().Next(100, 2000));
                }
            }
            return productList;
        }
    }
}
