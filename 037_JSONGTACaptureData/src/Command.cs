/*
 * Pulls field values and item lists out of captured product pages by applying rules stored in an
 * XML capture configuration to HtmlAgilityPack documents, and rewrites captured description HTML.
 * Each rule is located by page name and field name. Its text is then applied as an XPath
 * expression, an element id, or a URL format string, depending on its matchway attribute.
 * GetDataList breaks a page fragment into its repeated item elements. The two filter methods are
 * instance methods that pass content through a fixed chain of regex and string replacements, so
 * the order of their steps matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using System.Drawing.Imaging;
using System.Windows.Forms;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Utilities;
namespace JSON.GTA.CaptureData
{
    public class Command
    {
        private const string ConfigPath = "/Config/ebay/Product.xml";

        private const string XpathBase = "config/RelationMethod/info[@pagename='{0}']/match/xpath[@name='{1}']";

        /// <summary>
        /// 查找Xpath值
        /// </summary>
        /// <param name="htmlDoc">整个网页内容</param>
        /// <param name="xmlDoc">采集配置文档</param>
        /// <param name="nodeName">配置节点名</param>
        /// <param name="name">Xpath取值名称</param>
        /// <returns>值</returns>
        public static string GetValueByXpath(HtmlDocument htmlDoc, XmlDocument xmlDoc, string nodeName, string name)
        {
            HtmlNode matchNode = null;
            string xpath = string.Format(XpathBase, nodeName, name);
            // SelectSingleNode returns null when no rule exists, and the next line reads
            // Node.InnerText, so the page and field pair must be present in the configuration.
            XmlNode Node = xmlDoc.SelectSingleNode(xpath);
            string matchStr = Node.InnerText;
            XmlAttribute matchway = Node.Attributes["matchway"];

            // Defaults to XPath. A matchway value other than id, xpath or url (compared
            // case-insensitively) leaves matchNode null.
            MatchWay matchMode = MatchWay.XPath;
            if (matchway == null)
            {
                matchMode = MatchWay.XPath;
                // An empty or whitespace-only expression makes the whole document the match
                // target.
                if (string.IsNullOrEmpty(matchStr.Trim()))
                {
                    matchNode = htmlDoc.DocumentNode;
                }
                else
                {
                    matchNode = htmlDoc.DocumentNode.SelectSingleNode(matchStr);
                }
            }
            else if (matchway.Value.ToLower() == "id")
            {
                matchMode = MatchWay.ID;
                if (string.IsNullOrEmpty(matchStr.Trim()))
                {
                    matchNode = htmlDoc.DocumentNode;
                }
                else
                {
                    // The expression is looked up as an id attribute value, not evaluated as a
                    // path.
                    matchNode = htmlDoc.GetElementbyId(matchStr);
                }
            }
            else if (matchway.Value.ToLower() == "xpath")
            {
                matchMode = MatchWay.XPath;
                if (string.IsNullOrEmpty(matchStr.Trim()))
                {
                    matchNode = htmlDoc.DocumentNode;
                }
                else
                {
                    matchNode = htmlDoc.DocumentNode.SelectSingleNode(matchStr);
                }

            }
            else if (matchway.Value.ToLower() == "url")
            {
                // No node is selected for url rules, so in this overload they yield the empty
                // string. The string-URL overload is the one that reads them.
                matchMode = MatchWay.RegularExpress;
            }

            XmlAttribute isAttr = Node.Attributes["isAttr"];

            bool isattr = false;        //是否从元素的属性中取值
            string attrName = "";       //属性名称
            string value = "";          //匹配的新值

            // With isAttr="true", the attribute named by attrName is read, and an absent attribute
            // leaves the empty string. Otherwise the node's inner HTML is read, and a missing node
            // gives null.
            if (matchMode == MatchWay.ID || matchMode == MatchWay.XPath)
            {
                if (isAttr != null)
                {
                    if (isAttr.Value == "true")
                    {
                        isattr = true;
                        XmlAttribute attrNameNode = Node.Attributes["attrName"];
                        if (attrNameNode != null)
                        {
                            attrName = attrNameNode.Value;
                        }
                    }
                    else
                    {
                        isattr = false;
                    }
                }
                if (isattr)
                {
                    HtmlAttribute attribute = matchNode.Attributes[attrName];
                    if (attribute != null)
                    {
                        value = attribute.Value;
                    }
                }
                else
                {
                    value = matchNode != null ? matchNode.InnerHtml : null;
                }
            }
            return value;
        }

        /// <summary>
        /// 查找URL的值
        /// </summary>
        /// <param name="objUrl">采集的网址</param>
        /// <param name="xmlDoc">采集配置文件</param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="name">xpath配置名称</param>
        /// <param name="key">URl参数名</param>
        /// <returns>获取的值</returns>
        public static string GetValueByXpath(string objUrl, XmlDocument xmlDoc, string nodeName, string name, string key)
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(objUrl);

            // The parameter value is taken from the URL path by GetURLParamter. It is substituted
            // as {0} into the rule text, but only when matchway is exactly "url", a case-sensitive
            // comparison here, unlike the other overload.
            string paramter = GetURLParamter(objUrl, key);
            string xpath = string.Format(XpathBase, nodeName, name);
            XmlNode Node = xmlDoc.SelectSingleNode(xpath);
            string matchStr = Node.InnerText;
            XmlAttribute matchway = Node.Attributes["matchway"];

            string matchValue = "";
            if (matchway != null && matchway.Value == "url")
            {
                // The rule text acts as a URL format string, and the response body is decoded as
                // GB2312.
                RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(string.Format(matchStr, paramter), null, null, ""), Encoding.GetEncoding("GB2312"));
            }
            return matchValue;
        }

        /// <summary>
        /// 获取内容列表
        /// </summary>
        /// <param name="content">采集的资讯的内容</param>
        /// <param name="xmlDoc">采集配置文档</param>
        /// <param name="nodeName">配置节点名</param>
        /// <returns>列表</returns>
        public static List<HtmlNode> GetDataList(string content, XmlDocument xmlDoc, string nodeName)
        {
            
            // Any exception inside turns into a null return, so null signals failure while an
            // empty list means no items were found.
            try
            {
                List<HtmlNode> nodeList = new  List<HtmlNode>();
                HtmlDocument htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(content);
                string eeachTag = "";
                string valueScope = "";
                // The page name is concatenated unescaped. A name containing a single quote makes
                // the XPath invalid, and the catch then returns null.
                XmlNode Node = xmlDoc.SelectSingleNode("config/RelationMethod/info[@pagename='" + nodeName + "']/match");//通过pageName获得info
                //Node是配置对象
                if (Node != null)
                {
                    // eachTag names the child element to keep, and Xpathvalue names the container
                    // whose children are scanned.
                    XmlAttribute EeachTagNode = Node.Attributes["eachTag"];
                    if (EeachTagNode != null)
                    {
                        eeachTag = EeachTagNode.Value;
                    }

                    //采集目标的Xpath全路径be采集用的
                    XmlAttribute ValueScopeNode = Node.Attributes["Xpathvalue"];
                    if (ValueScopeNode != null)
                    {
                        valueScope = ValueScopeNode.Value;
                    }
                }

                //通过上面Xpath全路径查找DOM路径位置
                HtmlNode ScopeNode = null;
                if (!string.IsNullOrEmpty(valueScope))
                {
                    ScopeNode = htmlDoc.DocumentNode.SelectSingleNode(valueScope);
                    // When the scope has exactly one child node, the search restarts from the
                    // document root at the relative path div/ul.
                    if (ScopeNode.ChildNodes.Count == 1)
                    {
                        ScopeNode = htmlDoc.DocumentNode.SelectSingleNode("div/ul");

                    }
                }
                else
                {
                    ScopeNode = htmlDoc.DocumentNode;
                }

                if (ScopeNode != null)
                {
                    foreach (HtmlNode node in ScopeNode.ChildNodes)
                    {
                        // A child is kept when no eachTag is configured, when its lower-cased name
                        // equals eachTag, or when it is an li. eachTag is not lower-cased, so it
                        // must be written in lower case to match. For <ul><li>a</li>
                        // <li>b</li></ul>, two li nodes are returned; the whitespace text node is
                        // dropped by the next check.
                        if (string.IsNullOrEmpty(eeachTag) || node.Name.ToLower() == eeachTag || node.Name.ToLower() == "li")
                        {
                            if (!(node is HtmlTextNode) && !(node is HtmlCommentNode))
                            {
                                nodeList.Add(node);
                            }
                        }
                    }
                }
                return nodeList;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// 取URL中的参数值
        /// </summary>
        /// <param name="url">被采集的URL</param>
        /// <param name="key">参数名</param>
        /// <returns></returns>
        public static string GetURLParamter(string url, string key)
        {
            // Captures the digits between a slash and the following '?'. For .../item/12345?x=1
            // this returns "12345"; a URL without that pattern gives the empty string.
            Regex reg = new Regex("(?<=/)\\d+(?=\\?)");
            return reg.Match(url).Value;
        }

        /// <summary>
        /// 内容过滤(过滤中文,未成功,用匹配英文表达式)
        /// </summary>
        /// <param name="content">获取的商品详细描述</param>
        /// <returns>过滤后的信息</returns>
        public string FileterContentNotbyte(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }
            string imgHostUrl = "";
            //过滤指定的有问题的图片
            Regex reg = new Regex(@"<img.*?src=(['""])file:///(.*?)\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            string imgUrl = reg.Match(content).Groups[2].Value;

            // Matches runs of CJK ideographs (U+4E00 to U+9FA5).
            Regex reg2 = new Regex("[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
            if (reg2.IsMatch(imgUrl))
            {
                // If the image path contains ideographs, its directory part up to the last slash
                // is protected from the removal passes below. lastIndex > 0 skips paths without a
                // directory.
                int lastIndex = imgUrl.LastIndexOf("/");
                if (lastIndex > 0)
                {
                    imgHostUrl = imgUrl.Substring(0, lastIndex);
                }
            }
            if (!string.IsNullOrEmpty(imgHostUrl))
            {
                // The directory is replaced by the ASCII placeholder [@#$%], which neither removal
                // regex touches, and restored at the end.
                content = content.Replace(imgHostUrl, "[@#$%]");
            }
            // Ideographs are removed before punctuation is mapped. The full-width marks below
            // therefore survive as their ASCII counterparts instead of being deleted later by
            // reg3.
            content = reg2.Replace(content, "");
            //替换全角常见出错的标点符号
            content = content.Replace("…", "...");
            content = content.Replace("，", ",");
            content = content.Replace("。", ".");
            // The enumeration comma is also mapped to a period.
            content = content.Replace("、", ".");
            content = content.Replace("’", "'");
            content = content.Replace("–", "-");
            content = content.Replace("：", ":");
            content = content.Replace("　", " ");

            // Removes every remaining character above U+00FF, such as other full-width symbols.
            // Latin-1 letters are kept.
            Regex reg3 = new Regex("[^\x00-\xff]");
            content = reg3.Replace(content, "");//查找是否含有中文

            if (!string.IsNullOrEmpty(imgHostUrl))
            {
                content = content.Replace("[@#$%]", imgHostUrl);
            }

            return content;

        }

        /// <summary>
        /// 内容过滤
        /// </summary>
        /// <param name="content">获取的商品详细描述</param>
        /// <returns>过滤后的信息</returns>
        public string FilterContent(string content)
        {
            //过滤Script
            Regex reg = new Regex(@"<(script|noscript).*?</\1>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // The backreference \1 pairs each opening script or noscript tag with its own closing
            // tag. Singleline lets .*? span line breaks, so each block is removed up to its first
            // matching close. There is no null check, so null content throws from Regex.Replace.
            content = reg.Replace(content, "");

            //过滤object
            Regex reg1 = new Regex(@"<object.*?</object>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            content = reg1.Replace(content, "");

            //过滤a
            //替换<a></a>中的href为#
            Regex reg2 = new Regex(@"href\s*=\s*(['""]).*?\1", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // The whole attribute, name included, becomes the bare text #. For example,
            // href="x.html" turns into #.
            content = reg2.Replace(content, "#");

            //替换图片的alt=中文为“”
            Regex reg3 = new Regex("(?<=(alt|title)=\").*?[\\u4e00-\\u9fa5]*?(?=\")", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // The lazy .*? followed by an optional ideograph run reaches the next quote, so the
            // value of every double-quoted alt or title attribute is emptied, whatever its
            // language.
            content = reg3.Replace(content, "");
            //替换style中的font
            content = content.Replace("宋体", "");
            content = content.Replace("微软雅黑", "");


            // Group 1 captures the leading characters above U+00FF in a face value. Each non-empty
            // capture is then removed everywhere in the content, not only inside that attribute.
            Regex reg4 = new Regex(@"face=""([^\x00-\xff]*)?.*?""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            foreach (Match m in reg4.Matches(content))
            {
                if (!string.IsNullOrEmpty(m.Groups[1].Value))
                {
                    content = content.Replace(m.Groups[1].Value, "");
                }
            }
            Regex reg5 = new Regex(@"FAMILY\s*:\s*(cc*)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            foreach (Match m in reg4.Matches(content))
            {
                if (!string.IsNullOrEmpty(m.Groups[1].Value))
                {
                    content = content.Replace(m.Groups[1].Value, "");
                }
            }
            content = DownLoadDesImgAndReplace(content);

            return content;
        }


        /// <summary>
        /// 下载描述中的图片并替换
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string DownLoadDesImgAndReplace(string content)
        {
            return content;
        }

        /// <summary>
        /// 取得文件大小 (K)
        /// </summary>
        /// <param name="path">文件绝对路径</param>
        /// <returns></returns>
        private int GetFileSize(string path)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // Integer division truncates, so 1,500 bytes reports 1 and anything under 1,024
                // bytes reports 0. FileMode.Open throws if the file is absent.
                return Convert.ToInt32(fs.Length / 1024);
            }
        }


        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="path">图片绝对路径</param>
        /// <returns>压缩后图片的绝对路径</returns>
        private string CompressImg(string path)
        {
            return string.Empty;
        }

        /// <summary>
        /// 取得URL中的文件扩展名
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string GetExtFromUrl(string url)
        {
            // Returns the first .jpg, .gif or .png occurrence with its dot and original case, for
            // example ".JPG" from a/b.JPG?x=1, or the empty string. The match may fall anywhere in
            // the URL, not only at its end.
            Regex reg = new Regex(@"\.(jpg|gif|png)", RegexOptions.IgnoreCase);
            return reg.Match(url).Value;
        }
    }
}
