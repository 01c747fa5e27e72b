/*
 * Scrapes a single Mesaudacosmetics product page into the CaptureProduct passed in, filling it in
 * place and returning it. Capture downloads the page once, reads gallery links, title, price and
 * description by regex, then looks for an embedded options JSON array. When present, each option
 * is fetched through an AJAX POST to find its images, and each option becomes one SKU under a
 * single Codice Prodotto property. Listing capture is not supported.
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
    public class CaptureMesaudacosmetics : ICaptureData
    {
        public CaptureCountType CanCaputre(string url, out PlatFormType captureType)
        {
            captureType = PlatFormType.None;
            if (url.Contains("mesaudacosmetics"))
            {
                captureType = PlatFormType.Mesaudacosmetics;
              return CaptureCountType.PerProduct;
            }
            return CaptureCountType.NotSupport;
        }

        public CaptureProduct Capture(string url, CaptureProduct captureProduct)
        {
            using (NewWebClient client = new NewWebClient(10000))
            {
                captureProduct.CaptureUrl = url;
                captureProduct.CaptureUrlType = PlatFormType.Mesaudacosmetics;
                // Only one attempt is made; a failed download propagates to the caller.
                string content = Encoding.UTF8.GetString(client.DownloadData(url));
                var imgs = RegexMatchesList(content, "<div class=\"item\" >([\\s\\S]+?)</div>");
                var imglist = new List<string>();
                foreach (var item in imgs)
                {
                    imglist.Add(RegexMatches(item, "href=\"([^\"]+)\""));
                }
                captureProduct.ProductImg = imglist.ToArray();
                // The title joins the h2 name and the h1 product-didascalia text with a space.
                captureProduct.Subject = RegexMatches(content, "<h2 itemprop=\"name\">([^<]+)") + " " + RegexMatches(content, "<h1 class=\"product-didascalia\" itemprop=\"name\">([^<]+)");
                var oldPrice = RegexMatches(content, "<span class=\"price\">([^<]+)").Replace(",", ".");
                // There is no catch here, so a page without a parsable price makes Capture throw;
                // commas become dots first, so 24,90 is read as 24.90.
                captureProduct.ProductPrice = Convert.ToDouble(RegexMatches(oldPrice, "((-?\\d+)(\\.\\d+)?)"));
                captureProduct.ProductDeteil = RegexMatches(content, "(<p itemprop=\"description\">[\\s\\S]+?)</div>");
                // Captures the JSON array after "options": up to the first }] sequence; with no
                // match the SKU fields are left as they were.
                var json = RegexMatches(content, "\"options\":([\\S\\s]+?}\\])");
                if (!string.IsNullOrWhiteSpace(json))
                {
                    var skuimgs = new List<string>();
                    var jsonList = JArray.Parse(json);
                    var labels = new List<string>();
                    var attrImgs = new List<string>();


                    foreach (var item in jsonList)
                    {
                        // Only the first product id of each option is used to ask the server for
                        // that option's images.
                        var id = (string)((JArray)item["products"])[0];
                        labels.Add((string)item["label"]);
                        // The header marks the POST, sent with an empty body, as an AJAX call.
                        client.Headers["X-Requested-With"] = "XMLHttpRequest";
                        var valueImgs = Encoding.UTF8.GetString(client.UploadData(string.Format("https://www.mesaudacosmetics.it/it/amconf/ajax/index/id/{0}/", id), Encoding.UTF8.GetBytes("")));
                        // The last link in the response becomes the option's swatch image, while
                        // all links are kept for the detail images.
                        attrImgs.Add(RegexMatches(valueImgs, "href=\"([^\"]+)\""));
                        skuimgs.AddRange(RegexMatchesList(valueImgs, "href=\"([^\"]+)\""));


                    }
                    captureProduct.FilterSkuPropertys = new List<ProductProperty>(){new ProductProperty(){PropertyName = "Codice Prodotto",PropertyValueName = string.Join(",",labels) }}.ToArray();

                    var pricess = new List<SkuPriceProperty>();
                    // One SKU per option, all at the page price; labels and attrImgs are filled in
                    // the same loop, so index i refers to the same option in both.
                    for (int i = 0; i < attrImgs.Count(); i++)
                    {
                        var pricess1 = new SkuPriceProperty();
                        pricess1.Price = captureProduct.ProductPrice;
                        pricess1.SkuPropertyList = new List<ProductProperty>() { new ProductProperty() { PropertyName = "Codice Prodotto", PropertyValueName = labels[i],AttrValueImage = attrImgs[i] } }.ToArray();
                        pricess.Add(pricess1);
                    }
                    imgs.AddRange(skuimgs);
                    // Detail images are the gallery links followed by all option links, with
                    // repeats removed.
                    captureProduct.DeteilImage = (imgs.Distinct()).ToArray();
                    captureProduct.PriceSkuList = pricess.ToArray();
                }

                return captureProduct;
            }
        }




        /// <summary>
        /// Unlike the Mecshopping helpers these do not trim; RegexMatches returns the last match's
        /// group or an empty string.
        /// </summary>
        public static string RegexMatches(string str, string regex, int index = 1)
        {
            MatchCollection mc = Regex.Matches(str, regex);
            var value = string.Empty;
            foreach (Match m in mc)
            {
                value = m.Groups[index].Value;
            }
            return value;
        }
        public static List<string> RegexMatchesList(string str, string regex, int index = 1)
        {
            MatchCollection mc = Regex.Matches(str, regex);
            var list = new List<string>();
            foreach (Match m in mc)
            {
                list.Add(m.Groups[index].Value);
            }
            return list;
        }

        public IEnumerable<string> CaptureList(string url)
        {
          throw new NotSupportedException();
        }
    }
}
