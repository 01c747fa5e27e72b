/*
 * Pulls values out of captured web pages by looking up rules in an XML configuration and applying
 * them to pages parsed with HtmlAgilityPack. A rule is found by page name and item name under
 * config/RelationMethod/info. Its matchway attribute chooses an XPath query, an element id or a
 * URL-based lookup. Its isAttr and attrName attributes choose between an attribute value and the
 * node's inner HTML. GetDataList reads the same info/match element to split a container into
 * repeated child elements, and the instance methods clean description HTML by stripping scripts,
 * objects, links, Chinese text and characters outside the single-byte range.
 */
using HtmlAgilityPack;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.CaptureData
{
    public class Command
    {
        private const string ConfigPath = "/Config/ebay/Product.xml";

        private const string XpathBase = "config/RelationMethod/info[@pagename='{0}']/match/xpath[@name='{1}']";

        /// <summary>
        /// 根据Xml配置文件获取对应的值
        /// </summary>
        /// <param name="htmlDoc">网页内容</param>
        /// <param name="xmlDoc">配置内容</param>
        /// <param name="nodeName">页面名称</param>
        /// <param name="name">匹配项名称</param>
        /// <returns></returns>
        public static string GetValueByXpath(HtmlDocument htmlDoc, XmlDocument xmlDoc,
            string nodeName, string name)
        {
            HtmlNode resultNode = null;
            var xpath = string.Format(XpathBase, nodeName, name);
            // The configuration must contain this element; SelectSingleNode returns null otherwise
            // and reading InnerText on the next line throws.
            var node = xmlDoc.SelectSingleNode(xpath);
            var matchPath = node.InnerText;//匹配路径
            var attr = node.Attributes["matchway"];//匹配方式
            var matchWay = MatchWay.XPath;//匹配方式
            // Without a matchway attribute the rule is treated as XPath. The named cases are
            // compared after ToLower, so "ID" or "Id" also select the id branch. A path made only
            // of whitespace counts as empty and selects the whole document node.
            if (attr == null)
            {
                matchWay = MatchWay.XPath;
                if (string.IsNullOrEmpty(matchPath.Trim()))//如果是空值那么表示取页面所有内容
                {
                    resultNode = htmlDoc.DocumentNode;
                }
                else
                {
                    resultNode = htmlDoc.DocumentNode.SelectSingleNode(matchPath);
                }
            }
            else if (attr.Value.ToLower() == "id")
            {
                matchWay = MatchWay.ID;
                if (string.IsNullOrEmpty(matchPath.Trim()))//如果是空值那么表示取页面所有内容
                {
                    resultNode = htmlDoc.DocumentNode;
                }
                else
                {
                    // GetElementbyId looks up the element whose id attribute equals the configured
                    // text; no XPath is evaluated.
                    resultNode = htmlDoc.GetElementbyId(matchPath);
                }
            }
            else if (attr.Value.ToLower() == "xpath")
            {
                matchWay = MatchWay.XPath;
                if (string.IsNullOrEmpty(matchPath.Trim()))//如果是空值那么表示取页面所有内容
                {
                    resultNode = htmlDoc.DocumentNode;
                }
                else
                {
                    resultNode = htmlDoc.DocumentNode.SelectSingleNode(matchPath);
                }
            }
            else if (attr.Value.ToLower() == "url")
            {
                // For url rules no node is selected and the extraction block below is skipped, so
                // this overload returns an empty string for them.
                matchWay = MatchWay.RegularExpress;
            }
            var isAttrNode = node.Attributes["isAttr"];//是否匹配属性
            bool isAttr = false;
            string attrName = "";
            string result = "";
            if (matchWay == MatchWay.ID || matchWay == MatchWay.XPath)
            {
                // Attribute mode is on only when isAttr is exactly "true" (case-sensitive); any
                // other value, or no isAttr attribute, returns the node's inner HTML.
                if (isAttrNode != null)
                {
                    if (isAttrNode.Value == "true")
                    {
                        isAttr = true;
                        var attrNameNode = node.Attributes["attrName"];
                        if (attrNameNode != null)
                        {
                            attrName = attrNameNode.Value;
                        }
                    }
                    else
                    {
                        isAttr = false;
                    }
                }
                if (isAttr)
                {
                    // If the node lacks the named attribute, result stays the empty string.
                    var htmlAttr = resultNode.Attributes[attrName];
                    if (htmlAttr != null)
                    {
                        result = htmlAttr.Value;
                    }
                }
                else
                {
                    // InnerHtml keeps child markup, so callers get HTML fragments rather than
                    // plain text.
                    result = resultNode.InnerHtml;
                }
            }
            return result;
        }

        /// <summary>
        /// 根据Xml配置文件获取对应的值
        /// </summary>
        /// <param name="objUrl">网页地址</param>
        /// <param name="xmlDoc">配置内容</param>
        /// <param name="nodeName">页面名称</param>
        /// <param name="name">匹配项名称</param>
        /// <param name="key">配置标签Key键</param>
        /// <returns></returns>
        public static string GetValueByXpath(string objUrl, XmlDocument xmlDoc, string nodeName, string name, string key)
        {
            // LoadHtml parses the objUrl string itself as markup; nothing is downloaded at this
            // point.
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(objUrl);//可以根据html匹配一些重要的东西初步的确认获取的地址是否正确
            var shopId = GetURLParamter(objUrl, key);
            var xpath = string.Format(XpathBase, nodeName, name);
            var node = xmlDoc.SelectSingleNode(xpath);
            var matchPath = node.InnerText;//匹配路径
            var attr = node.Attributes["matchway"];
            var result = "";
            // Unlike the other overload, this matchway check is case-sensitive, and only "url"
            // rules make a request.
            if (attr != null && attr.Value == "url")
            {
                // The configured text is a format string whose {0} takes the shop id; for example
                // "shop_{0}.htm" with shopId "12345" gives "shop_12345.htm". An empty shopId
                // leaves the slot blank.
                var url = string.Format(matchPath, shopId);//根据正则获取的shopId进行重的URL获取
                var res = RequestHelper.CreateGetHttpResponse(url);
                // The response body is decoded with the GB2312 code page.
                var mainCode = RequestHelper.GetResponseString(res, Encoding.GetEncoding("GB2312"));
            }
            return result;
        }

        /// <summary>
        /// 根据xml配置文件获取具体的每一个子节点的数组
        /// </summary>
        /// <param name="content">网页内容</param>
        /// <param name="xmlDoc">xml配置内容</param>
        /// <param name="nodeName">节点名称</param>
        /// <returns></returns>
        public static List<HtmlNode> GetDataList(string content, XmlDocument xmlDoc, string nodeName)
        {
            // Any exception, such as an invalid XPath from a nodeName containing a single quote,
            // makes the method return null instead of an empty list, so callers must check for
            // both.
            try
            {
                var resultList = new List<HtmlNode>();
                var htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(content);
                // Reads the match element itself rather than an xpath child: its eachTag attribute
                // names the element type to keep and its Xpathvalue attribute locates the
                // container.
                var mainNode = xmlDoc.SelectSingleNode("config/RelationMethod/info[@pagename='" + nodeName + "']/match");
                var eachTag = "";
                var xpathvalue = "";
                if (mainNode != null)
                {
                    var eachTagAttr = mainNode.Attributes["eachTag"];
                    if (eachTagAttr != null)
                    {
                        eachTag = eachTagAttr.Value;
                    }
                    var Xpathvalue = mainNode.Attributes["Xpathvalue"];
                    if (Xpathvalue != null)
                    {
                        xpathvalue = Xpathvalue.Value;
                    }
                }
                HtmlNode sourceDataNode = null;

                if (!string.IsNullOrEmpty(xpathvalue))//如果为空那么表示需要获取的获取的名称匹配的数据列表
                {
                    sourceDataNode = htmlDoc.DocumentNode.SelectSingleNode(xpathvalue);
                }
                else
                {
                    sourceDataNode = htmlDoc.DocumentNode;
                }
                // A configured Xpathvalue that matches nothing leaves sourceDataNode null and
                // yields an empty list.
                if (sourceDataNode != null)
                {
                    // Only direct children are examined, not deeper descendants.
                    var list = sourceDataNode.ChildNodes;
                    foreach (var item in list)
                    {
                        // Tag names are lowercased before comparing, so eachTag must be written in
                        // lowercase to match; an empty eachTag keeps every element child. For
                        // example eachTag "li" keeps <LI> and <li> children and drops <div>.
                        if (string.IsNullOrEmpty(eachTag) || item.Name.ToLower() == eachTag)
                        {
                            // Text and comment nodes, including whitespace between tags, are
                            // dropped so only element nodes are returned.
                            if (!(item is HtmlTextNode) && !(item is HtmlCommentNode))
                            {
                                resultList.Add(item);
                            }
                        }
                    }
                }
                return resultList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取URL中问号前的数字编号
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        public static string GetURLParamter(string url, String key)
        {
            // Takes the first run of digits that directly follows a slash and directly precedes a
            // question mark; for example "item/12345?x=1" yields "12345". With no such run,
            // Match.Value is the empty string.
            Regex regex = new Regex(@"(?<=/)\d+(?=\?)");
            Match mc = regex.Match(url);
            return mc.Value;
        }

        /// <summary>
        /// 过滤内容中的图片和内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string FileterContentNotbyte(String content)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(content))
                return content;
            string partImage = "";
            Regex imgReg = new Regex("<img.*?src=(['\"])file:///(.*?)\\1.*?>", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            var imgSrc = imgReg.Match(content).Groups[2].Value;
            Regex chineseReg = new Regex(@"[\u4e00-\u9fa5]+", RegexOptions.Singleline | RegexOptions.Multiline);
            if (chineseReg.IsMatch(imgSrc))
            {
                var index = imgSrc.LastIndexOf("/");
                // index > 0 skips paths with no slash or with a slash only at position 0.
                if (index > 0)
                {
                    partImage = imgSrc.Substring(0, index);
                }
            }
            if (!string.IsNullOrEmpty(partImage))
            {
                // Every occurrence of that folder in the content is replaced, not only the one in
                // the matched tag; the placeholder is plain ASCII, so both filters below keep it.
                content = content.Replace(partImage, "[@#$%]");
            }
            content = chineseReg.Replace(content, "");
            //替换...
            content = content.Replace("…", "...");
            // Full-width punctuation is converted to ASCII equivalents here because the
            // single-byte filter below would otherwise delete it.
            content = content.Replace("，", ",");
            content = content.Replace("。", ".");
            content = content.Replace("、", ".");
            content = content.Replace("’", "'");
            content = content.Replace("–", "-");
            content = content.Replace("：", ":");

            // The replaced character is the full-width ideographic space, which becomes an
            // ordinary space.
            content = content.Replace("　", " ");
            //过滤非单字节字符
            Regex asciiReg = new Regex("[^\x00-\xFF]");
            // Removes every character above U+00FF, so Latin-1 letters survive but any remaining
            // CJK or other non-Latin text is dropped.
            content = asciiReg.Replace(content, "");
            if (!string.IsNullOrEmpty(partImage))
            {
                // Restores the protected folder path; placeholder text already present in the
                // input is also turned into that path.
                content = content.Replace("[@#$%]", partImage);
            }
            return content;
        }

        /// <summary>
        /// 过滤HTML内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string FilterContent(String content)
        {
            //过滤script,noscript
            Regex scriptReg = new Regex(@"<(script|noscript).*?</\1>", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // The backreference \1 makes each removed block end with the same tag name it opened
            // with.
            content = scriptReg.Replace(content, "");
            //过滤object
            Regex objectReg = new Regex(@"<object.*?</object>", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            content = objectReg.Replace(content, "");
            //处理超链接
            Regex linkReg = new Regex("href\\s*=\\s*(['\"]).*?\\1", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // The whole href attribute, name and quoted value, becomes "#", so <a href="x.htm">
            // turns into <a #>.
            content = linkReg.Replace(content, "#");
            //过滤中文和img的alt title
            Regex imgReg = new Regex("(?<=(alt|title)=\").*?[\\u4e00-\\u9fa5]*?(?=\")", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // Because .*? accepts any character, the value of every double-quoted alt or title
            // attribute is emptied, not only Chinese ones; the name and quotes remain, e.g.
            // alt="photo" becomes alt="".
            content = imgReg.Replace(content, "");
            content = content.Replace("宋体", "");
            content = content.Replace("微软雅黑", "");
            //处理face
            Regex faceReg = new Regex("face=\"([^\\x00-\\xff]*)?.*?\"", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // Group 1 is the leading run of non-Latin-1 characters in a face value; each non-empty
            // run is removed everywhere in the content through string.Replace, not just inside the
            // attribute. The matches come from the text before the loop, so the replacements do
            // not change what is iterated.
            var aceMatches = faceReg.Matches(content);
            foreach (Match cMatch in aceMatches)
            {
                if (!string.IsNullOrEmpty(cMatch.Groups[1].Value))
                {
                    content = content.Replace(cMatch.Groups[1].Value, "");
                }
            }
            Regex styleReg = new Regex("FAMILY\\s*:\\s*(cc*)", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            var styleMatch = faceReg.Matches(content);
            foreach (Match strM in styleMatch)
            {
                if (!string.IsNullOrEmpty(strM.Groups[1].Value))
                {
                    content = content.Replace(strM.Groups[1].Value, "");
                }
            }
            // The content returned by DownLoadDesImgAndReplace becomes this method's result.
            content = DownLoadDesImgAndReplace(content);
            return content;
        }


        /// <summary>
        /// 下载详细描述中的图片。
        /// </summary>
        private String DownLoadDesImgAndReplace(String content)
        {
            return string.Empty;
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private int GetFileSize(string path)
        {
            // Size is in whole kilobytes, rounded down by integer division: a 1,500-byte file
            // gives 1 and anything under 1,024 bytes gives 0. The file must exist, since
            // FileMode.Open throws otherwise.
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                var size = Convert.ToInt32(fs.Length / 1024);
                return size;
            }
        }

        /// <summary>
        /// 压缩到指定的值
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string CompressImg(string path)
        {
            return string.Empty;
        }

        /// <summary>
        /// 获取图片连接中的扩展名
        /// </summary>
        /// <returns></returns>
        private string GetExtFromUrl(string url)
        {
            // Returns the first .jpg, .gif or .png found anywhere in the URL, dot included and in
            // the URL's own casing, e.g. "a/B.PNG?v=1" gives ".PNG"; no match gives an empty
            // string, and "x.jpg.png" gives ".jpg".
            Regex regExt = new Regex(@"\.(jpg|gif|png)", RegexOptions.IgnoreCase);
            var result = regExt.Match(url).Value;
            return result;
        }
    }
}
