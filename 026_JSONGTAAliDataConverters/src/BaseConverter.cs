/*
 * Provides the shared correspondence and text-cleaning logic for converters that target Ali.
 * InnerCorrespond picks the Ali products that came from another shop type and pre-fills their
 * categories from saved name mappings. It lets the user confirm those categories in a dialog,
 * saves the resulting mappings, and then opens an attribute dialog for products that have a
 * category. Both dialogs run on the WPF dispatcher thread, marshalled there with a blocking Invoke
 * when called from another thread. InnerCorrespondAndSave runs the same matching and then writes
 * each Ali product's category and properties through the product business layer. The filter
 * methods rewrite HTML descriptions and titles, removing scripts, links, contact details and
 * characters above U+00FF while keeping image addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Plugins.CrossPlatform;
using System.Text.RegularExpressions;
using System.Windows;
using System.Threading;
using HtmlAgilityPack;

namespace JSON.GTA.Ali.DataConverters
{
    public abstract class BaseConverter : IProductConverter, IDataCorrespond
    {
        public abstract ICrossPlatform ConvertFrom(ICrossPlatform sourceProduct);
        public abstract int FromShopType { get; }

        /// <summary>
        /// Edits the products in place and returns the same array. When onlyProperty is true the
        /// category step is skipped, so only products that already have a positive CategoryId reach
        /// the attribute dialog.
        /// </summary>
        public ICrossPlatform[] InnerCorrespond(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            List<AliProduct> currentShopProducts = new List<AliProduct>();//需要匹配类目的商品
            foreach (ICrossPlatform cross in datas)
            {
                // Only Ali products whose FromShopType is null or not Ali are matched; products
                // already from Ali keep their data.
                if (cross is AliProduct)
                {
                    int? shoptype = cross.FromShopType;
                    if (shoptype != (int)JSON.GTA.API.Contract.ShopType.Ali || !shoptype.HasValue)
                        currentShopProducts.Add(cross as AliProduct);
                }
            }

            if (currentShopProducts.Count > 0)
            {
                if (!onlyProperty)
                {
                    MappingBLL bll = new MappingBLL();

                    ProductCategory2BLL bll2 = ProductCategory2BLL.CreateInstance((OnlineShop)currentShop);
                    List<MatchCategoryEntity> match = new List<MatchCategoryEntity>();
                    foreach (AliProduct product in currentShopProducts)
                    {
                        MatchCategoryEntity entity = new MatchCategoryEntity(product);
                        if (!string.IsNullOrWhiteSpace(product.CategoryName))
                        {
                            // A positive id read for this category name preselects the target leaf
                            // category in the dialog, so a name mapped on an earlier run is
                            // suggested again.
                            long cid = bll.ReadCategory(product.CategoryName);
                            if (cid > 0)
                            {
                                entity.TargetCategory = bll2.GetLocalLeafCategoryById(cid);
                            }
                        }
                        match.Add(entity);
                    }

                    // The dialog may change each entity's TargetCategory; only entities that end
                    // with a non-null target update their product, and the others keep their
                    // existing CategoryId.
                    MatchCategroy(currentShop, match);
                    foreach (MatchCategoryEntity entity in match)
                    {
                        if (entity.TargetCategory != null)
                        {
                            entity.OwnProduct.CategoryId = entity.TargetCategory.ID;
                        }
                    }
                    // Stores the name-to-id pair for every product that now has a positive id;
                    // ReadCategory uses these pairs on later calls.
                    foreach (AliProduct product in currentShopProducts)
                    {
                        if (!string.IsNullOrWhiteSpace(product.CategoryName) && product.CategoryId > 0)
                        {
                            bll.SaveCategory(product.CategoryName, product.CategoryId);
                        }
                    }
                }
                // Products still without a positive category are dropped from this working list
                // only, so the attribute dialog sees just categorized products while the returned
                // array is unchanged.
                currentShopProducts.RemoveAll(p => p.CategoryId <= 0);
                if (currentShopProducts.Count > 0)
                {
                    MatchAttributes(currentShop, currentShopProducts);
                }
            }

            return datas;
        }
        /// <summary>
        /// AliToAliConverter and AnyToAliConverter override this, so their Correspond never reaches
        /// InnerCorrespond.
        /// </summary>
        public virtual ICrossPlatform[] Correspond(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return InnerCorrespond(datas, currentShop, onlyProperty);
        }

        private void MatchCategroy(ONLINE_SHOP currentShop, List<MatchCategoryEntity> datas)
        {
            // On the dispatcher thread the modal dialog is shown directly; otherwise the method
            // calls itself through Dispatcher.Invoke, which blocks until the dialog closes, so the
            // caller sees the edited entities when it resumes.
            if (Application.Current.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                MatchCategory dialog = new MatchCategory();
                dialog.Items = datas;
                dialog.ShowDialog();
                dialog = null;
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action<ONLINE_SHOP, List<MatchCategoryEntity>>(MatchCategroy), currentShop, datas);
        }

        private void MatchAttributes(ONLINE_SHOP currentShop, List<AliProduct> datas)
        {
            // Uses the same thread check as MatchCategroy; MatchProperty receives the shop and the
            // list and edits the products while it is open.
            if (Application.Current.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                MatchProperty dialog = new MatchProperty(currentShop, datas);
                dialog.ShowDialog();
                dialog = null;
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action<ONLINE_SHOP, List<AliProduct>>(MatchAttributes), currentShop, datas);
        }

        public abstract int ToShopType { get; }

        public virtual ICrossPlatform[] CorrespondAndSave(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return InnerCorrespondAndSave(datas, currentShop, onlyProperty);
        }

        /// <summary>
        /// 过滤掉其他页面的连接
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string FilterLinkOtherProduct(string content)
        {
            // Finds the first two anchors whose href contains the Taobao item URL and collects the
            // table and div ancestors of each. It then removes the outermost block that both links
            // share.
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(content);
            var ahrefs = doc.DocumentNode.Descendants("a");
            int i = 0;
            string productId = "";
            List<string> xpath1 = new List<string>();
            List<string> xpath2 = new List<string>();
            foreach (var ahref in ahrefs)
            {
                   
                var href = ahref.Attributes["href"];
                // productId holds the previous matching href, so two consecutive links to the same
                // item count as one.
                if (href != null && href.Value.Contains("http://item.taobao.com/item.htm") && href.Value != productId)
                {
                    productId = href.Value;
                    if (i == 0)
                    {
                        xpath1 = GetDeleteStr(ahref);
                    }
                    else
                    {
                        xpath2 = GetDeleteStr(ahref);
                    }
                    i++;
                    // After the second distinct link the first ancestor list is walked from its
                    // outermost entry inward, so the widest shared table or div is removed; the
                    // loop stops here whether or not anything was removed.
                    if (i >= 2)
                    {
                        for (int j = xpath1.Count - 1; j >= 0; j--)
                        {
                            if (xpath2.Contains(xpath1[j]))
                            {
                                HtmlNode hn = doc.DocumentNode.SelectSingleNode(xpath1[j]);
                                if (hn != null)
                                {
                                    string outhtml = hn.OuterHtml;
                                    // The block is removed by replacing its outer HTML as a
                                    // string, so every identical copy of that markup in content
                                    // disappears too.
                                    content = content.Replace(outhtml, "");
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            return content;

        }

        //获取前2个连接的父节点
        public List<string> GetDeleteStr(HtmlNode hn)
        {
            // Lists the XPaths of table and div ancestors from nearest to farthest; an anchor
            // inside a div that sits in a table yields the div's path first and then the table's.
            List<string> results = new List<string>();
            while (hn != null)
            {
                if (hn.ParentNode != null)
                {
                    if (hn.ParentNode.Name.ToLower() == "table" || hn.ParentNode.Name.ToLower() == "div")
                    {
                        results.Add(hn.ParentNode.XPath);
                    }
                }
                hn = hn.ParentNode;
            }
            return results;
        }

        /// <summary>
        /// 过滤描述文字，保留图片地址
        /// </summary>
        public string FilterContent(string content)
        {
            // Null or empty input is returned as is.
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            Regex reg = new Regex("<img.*?src=(['\"])(.*?)\\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            Regex reg2 = new Regex(@"[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection srcs = reg.Matches(content);
            int counter = 0;
            List<string> imgSrccs = new List<string>();
            string format = "[C98909067DE946A38C5D002AA5EB58B5-{0}-C98909067DE946A38C5D002AA5EB58B5]";
            // Each distinct non-blank image source is replaced everywhere by a numbered token
            // built from format, with 0 for the first. This stops the later link, URL, email and
            // wide-character removals from changing image addresses, and the tokens are swapped
            // back at the end by the same index.
            foreach (Match src in srcs)
            {
                if (!string.IsNullOrWhiteSpace(src.Groups[2].Value) && !imgSrccs.Contains(src.Groups[2].Value))
                {
                    content = content.Replace(src.Groups[2].Value, string.Format(format, counter));
                    imgSrccs.Add(src.Groups[2].Value);
                    counter++;
                }
            }
            Regex r = new Regex(@"<(script|noscript).*?</\1>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            content = r.Replace(content, "");  //剔除<script></script> 

            Regex r1 = new Regex(@"<object.*?</object>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            content = r1.Replace(content, "");  //剔除<object>

            Regex r2 = new Regex(@"<!-.*?-->", RegexOptions.Multiline | RegexOptions.Singleline);
            content = r2.Replace(content, "");//剔除<!-- -->

            Regex r3 = new Regex("href\\s*=\\s*(['\"]).*?\\1", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // Each whole href attribute, including its quotes, becomes a bare #.
            content = r3.Replace(content, "#");//href

            // Inside each tag that contains a character above U+00FF only those characters are
            // removed, so the tag markup stays; text outside tags is not changed by this step.
            Regex r4 = new Regex("<[^<]*?[^\0-\u00FF]+?[^<]*?>");
            MatchCollection r4matchs = r4.Matches(content);
            Regex zwreg = new Regex(@"[^\0-\u00FF]");
            foreach (Match m in r4matchs)
            {
                string r4se = zwreg.Replace(m.Value, "");
                content = content.Replace(m.Value, r4se);
            }

            Regex r5 = new Regex(@"(?<!src\s?=\s?[""'])http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?", RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
            MatchCollection r5matchs = r5.Matches(content);
            foreach (Match m in r5matchs)
            {
                string r4se = m.Value.Replace("http://", "");
                content = content.Replace(m.Value, r4se);
            }

            #region 屏蔽邮箱
            //屏蔽邮箱
            Regex r6 = new Regex(@"[\w\d]+@[\w\d]+(\.[\w\d]+){1,3}", RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
            MatchCollection r6matchs = r6.Matches(content);
            foreach (Match m in r6matchs)
            {
                string r4se = m.Value.Replace("@", "#");
                content = content.Replace(m.Value, r4se);
            }
            #endregion

            #region 屏蔽paypay和ebay文字信息
             // Both words are removed regardless of case anywhere in the content, including inside
             // longer words and tags.
             Regex r7 = new Regex("paypal", RegexOptions.IgnoreCase);//过滤paypal
            content = r7.Replace(content, "");

            Regex r8 = new Regex("ebay", RegexOptions.IgnoreCase);//屏蔽ebay
            content = r8.Replace(content, "");
            #endregion

            // Restores the image sources by index, reversing the first replacement loop.
            for (int i = 0; i < imgSrccs.Count; i++)
            {
                content = content.Replace(string.Format(format, i), imgSrccs[i]);
            }
            return content;
        }
        public string FilterAllDoubleByte(string content)//标题去掉所有的双字节语言
        {
            // Removes every character above U+00FF, including full-width punctuation; null or
            // empty input is returned unchanged.
            if (!string.IsNullOrEmpty(content))
            {
                Regex reg1 = new Regex(@"[^\0-\u00FF]");//包括标点符号。/

                content = reg1.Replace(content, "");

            }
            return content;
        }
        /// <summary>
        /// 过滤描述文字，保留图片地址
        /// </summary>
        public string FilterContentNotbyte(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            string imgFilePath = "";
            Regex reg = new Regex("<img.*?src=(['\"])file:///(.*?)\\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            string url = reg.Match(content).Groups[2].Value;
            Regex reg2 = new Regex(@"[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
            if (reg2.IsMatch(url))
            {
                int lastIndex = url.LastIndexOf("/");
                if (lastIndex > 0)
                {
                    imgFilePath = url.Substring(0, lastIndex);
                }
            }

            if (!string.IsNullOrEmpty(imgFilePath))
            {
                // The folder is swapped for the token [@#$%] throughout the content, so every
                // image from that folder survives the removals below and is restored at the end.
                content = content.Replace(imgFilePath, "[@#$%]");
            }
            content = reg2.Replace(content, "");
            // Common full-width punctuation and the ideographic space are mapped to ASCII before
            // the catch-all removal of characters above U+00FF, so those marks become ASCII
            // instead of disappearing.
            content = content.Replace("…", "...");
            content = content.Replace("，", ",");
            content = content.Replace("。", ".");
            content = content.Replace("、", ".");
            content = content.Replace("’", "'");
            content = content.Replace("–", "-");
            content = content.Replace("：", ":");
            content = content.Replace("　", " ");
            Regex zwreg = new Regex(@"[^\0-\u00FF]");
            content = zwreg.Replace(content, "");
            if (!string.IsNullOrEmpty(imgFilePath))
            {
                content = content.Replace("[@#$%]", imgFilePath);
            }
            return content;
        }
        /// <summary>
        /// Runs InnerCorrespond first and then saves the category and properties of every Ali
        /// product in the results, including products that matching skipped; exceptions reach the
        /// caller unchanged.
        /// </summary>
        public  ICrossPlatform[] InnerCorrespondAndSave(ICrossPlatform[] datas, ONLINE_SHOP currentShop, bool onlyProperty)
        {
            try
            {
                ICrossPlatform[] results = InnerCorrespond(datas, currentShop, onlyProperty);

                List<AliProduct> aliProducts = new List<AliProduct>();
                foreach (ICrossPlatform cross in results)
                {
                    if (cross is AliProduct)
                        aliProducts.Add(cross as AliProduct);
                }
                
                // The product business object is obtained once for the current shop and reused for
                // each product.
                var prodBll = JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop);
                foreach (AliProduct product in aliProducts)
                {
                    prodBll.UpdateCategoryAndProperty(product); 
                }            
               
                return results;
            }
            catch
            {
                throw;
            }
        }
    }
}
