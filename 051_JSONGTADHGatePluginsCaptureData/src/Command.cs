/*
 * Pulls field values and list items out of scraped HTML pages, steered by an XML config, and
 * cleans product description markup. In the config, each page name has an info element under
 * config/RelationMethod. Its match child carries list-level eachTag and Xpathvalue attributes and
 * named xpath children with matchway, isAttr and attrName attributes. GetDataList splits a list
 * page into item nodes, and the GetValueByXpath overloads read one named field from a loaded page
 * or, for the url way, build a request URL from the number in a page URL. FilterContent and
 * FileterContentNotbyte strip scripts, links, font names and non-Latin-1 characters, sharing no
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Text.RegularExpressions;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.DHGate.Entity;

using HtmlAgilityPack;

namespace JSON.GTA.DHGate.Plugins.CaptureData
{
    public class Command
    {
        private const string ConfigPath = @"/Config/ebay/Product.xml";
        /// <summary>
        /// {0} is the page name and {1} the field name, which together select one xpath element of
        /// the config.
        /// </summary>
        private const string XpathBase = "config/RelationMethod/info[@pagename='{0}']/match/xpath[@name='{1}']";

        /// <summary>
        /// 根据xpath返回值
        /// </summary>
        /// <param name="htmlDoc">当前页面内容</param>
        /// <param name="xmlDoc">关键字典</param>
        public static string GetValueByXpath(HtmlDocument htmlDoc, XmlDocument xmlDoc, string nodeName, string name)
        {
            HtmlNode node = null;
            // For nodeName "detail" and name "title" this gives
            // config/RelationMethod/info[@pagename='detail']/match/xpath[@name='title'].
            string selectXpath = string.Format(XpathBase, nodeName, name);

            // A missing config entry yields null here, and reading InnerText then throws
            // NullReferenceException, which is not caught.
            XmlNode xmlNode = xmlDoc.SelectSingleNode(selectXpath);
            string xpathValue = xmlNode.InnerText;

            XmlAttribute xmlAttr = xmlNode.Attributes["matchway"];
            MatchWay currentMatchWay = MatchWay.XPath;

            
            // With no matchway attribute the text is treated as an XPath, and blank text selects
            // the whole document.
            if (xmlAttr == null)
            {
                currentMatchWay = MatchWay.XPath;
                if (string.IsNullOrEmpty(xpathValue.Trim()))
                {
                    node = htmlDoc.DocumentNode;
                }
                else
                {
                    node = htmlDoc.DocumentNode.SelectSingleNode(xpathValue);
                }
            }
            else if (xmlAttr.Value.ToLower() == "id")
            {
                currentMatchWay = MatchWay.ID;
                if (string.IsNullOrEmpty(xpathValue.Trim()))
                {
                    node = htmlDoc.DocumentNode;
                }
                else
                {
                    // In the id way the config text is an element id rather than a path.
                    node = htmlDoc.GetElementbyId(xpathValue);
                }
            }
            else if (xmlAttr.Value.ToLower() == "xpath")
            {
                currentMatchWay = MatchWay.XPath;
                if (string.IsNullOrEmpty(xpathValue.Trim()))
                {
                    node = htmlDoc.DocumentNode;
                }
                else
                {
                    node = htmlDoc.DocumentNode.SelectSingleNode(xpathValue);
                }
            }
            else if (xmlAttr.Value.ToLower() == "url")
            {
                // The url way picks no node, so the value stays empty; the string-URL overload
                // handles that way.
                currentMatchWay = MatchWay.RegularExpress;
            }
            

            XmlAttribute isAttrAttr = xmlNode.Attributes["isAttr"];

            bool isAttr = false;
            string attrName = "";
            string value = "";

            // If the XPath or id matched nothing, node is null and both branches below throw.
            if (currentMatchWay == MatchWay.ID || currentMatchWay == MatchWay.XPath)
            {
                if (isAttrAttr != null)
                {
                    // Only the exact lowercase "true" switches to attribute mode; a missing
                    // attrName leaves an empty name.
                    if (isAttrAttr.Value == "true")
                    {
                        isAttr = true;
                        XmlAttribute attrNameAttr = xmlNode.Attributes["attrName"];
                        if (attrNameAttr != null)
                        {
                            attrName = attrNameAttr.Value;
                        }
                    }
                    else
                    {
                        isAttr = false;
                    }
                }

                if (isAttr)
                {
                    // A missing attribute returns an empty string rather than failing.
                    HtmlAttribute attribute = node.Attributes[attrName];
                    if (attribute != null)
                    {
                        value = attribute.Value;
                    }
                }
                else
                {
                    // InnerHtml returns the node's inner markup, tags included, not just its text.
                    value = node.InnerHtml;
                }
            }
            
            return value;
        }

        /// <summary>
        /// 通过url返回字段值
        /// </summary>
        public static string GetValueByXpath(string objUrl, XmlDocument xmlDoc, string nodeName, string name, string key)
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(objUrl);

            // The key argument plays no part; the value is the number taken from the URL path.
            string value = GetURLParamter(objUrl, key);
            string selectXpath = string.Format(XpathBase, nodeName, name);

            XmlNode xmlNode = xmlDoc.SelectSingleNode(selectXpath);
            string xpathValue = xmlNode.InnerText;

            XmlAttribute xmlAttr = xmlNode.Attributes["matchway"];
            string result= "";

            // Unlike the other overload, "url" is compared here without lowercasing, so "URL" does
            // not match.
            if (xmlAttr != null && xmlAttr.Value == "url")
            {
                // The config text is a format string, so text ending "/{0}.html" with number 123
                // ends "/123.html".
                string url = string.Format(xpathValue, value);
              HttpWebResponse response=  RequestHelper.CreateGetHttpResponse(url, null, null, "");
              string resultStr=RequestHelper.GetResponseString(response);

            }
            return result;
        }

        /// <summary>
        /// 获取列表页的节点集合
        /// </summary>
        public static List<HtmlNode> GetDataList(string content, XmlDocument xmlDoc, string nodeName)
        {
            try
            {
                List<HtmlNode> nodeList = new List<HtmlNode>();

                HtmlDocument htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(content);

                // A nodeName containing a single quote breaks this XPath, and the exception ends
                // in the null return below.
                XmlNode xmlMatch = xmlDoc.SelectSingleNode("config/RelationMethod/info[@pagename='" + nodeName + "']/match");
                string eachTag = string.Empty;
                string xpathValue = string.Empty;
                if (xmlMatch != null)
                {                   
                    //取eachTag属性
                    XmlAttribute xmlAtt1 = xmlMatch.Attributes["eachTag"];
                    if (xmlAtt1 != null)
                    {
                        eachTag = xmlAtt1.Value;
                    }
                    //取Xpath属性
                    XmlAttribute xmlAtt2 = xmlMatch.Attributes["Xpathvalue"];
                    if (xmlAtt2 != null)
                    {
                        xpathValue = xmlAtt2.Value;
                    }
                }

               
                HtmlNode fatherNode = null;
                //xpath
                if (!string.IsNullOrEmpty(xpathValue))
                {
                    fatherNode = htmlDoc.DocumentNode.SelectSingleNode(xpathValue);
                    // A parent with exactly one child falls back to div/ul at the document root;
                    // if either lookup finds nothing, ChildNodes throws and null is returned.
                    if (fatherNode.ChildNodes.Count == 1)
                    {
                        fatherNode = htmlDoc.DocumentNode.SelectSingleNode("div/ul");
                    }
                }
                else
                {
                    fatherNode = htmlDoc.DocumentNode;
                }

                if (fatherNode != null)
                {
                    HtmlNodeCollection collection = fatherNode.ChildNodes;
                    foreach (HtmlNode node in collection)
                    {
                        // Names are lowercased before comparing, so an eachTag with capitals
                        // matches nothing, and li elements pass under any eachTag.
                        if (string.IsNullOrEmpty(eachTag) || node.Name.ToLower() == eachTag || node.Name.ToLower() == "li")
                        {
                            // Whitespace text and comments between elements are dropped, so only
                            // element nodes are returned.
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
                // Any failure returns null instead of an empty list, so callers must check for
                // both.
                return null;
            }
        }

        /// <summary>
        /// 从url中取出数字参数
        /// </summary>
        public static string GetURLParamter(string url, string key)
        {
            // The digits must sit right after a slash and before a question mark:
            // "/item/12345?x=1" gives "12345"; no match gives an empty string.
            Regex regex = new Regex(@"(?<=/)\d+(?=\?)");
            Match match = regex.Match(url);
            return match.Value;
        }

        #region 私有
        /// <summary>
        /// 用于替换转换的图片路径
        /// </summary>
        public string FileterContentNotbyte(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }
            string currentPath=string.Empty;

            Regex imgbyte=new Regex("<img.*?src=(['\"])file:///(.*?)\\1.*?>",RegexOptions.IgnoreCase|RegexOptions.Multiline|RegexOptions.Singleline);

            string strImgbyt = imgbyte.Match(content).Groups[2].Value;
            Regex regex = new Regex("[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
            // Only a local path containing Chinese characters is shielded; the directory up to the
            // last slash is kept, so "C:/图片/a.jpg" gives "C:/图片".
            if (regex.IsMatch(strImgbyt))
            {
                int index = strImgbyt.LastIndexOf("/");

                if (index > 0)
                {
                    currentPath = strImgbyt.Substring(0, index);
                }
            }

            if (!string.IsNullOrEmpty(currentPath))
            {
                // The placeholder hides the path from the character removal below and is swapped
                // back at the end.
                content = content.Replace(currentPath, "[@#$%]");
            }

            // Chinese runs are deleted first, then full-width punctuation is mapped to ASCII so it
            // survives the final strip.
            content = regex.Replace(content, "");
            content = content.Replace("…", "...");
            content = content.Replace("，", ",");
            content = content.Replace("。", ".");
            content = content.Replace("、", ".");
            content = content.Replace("’", "'");
            content = content.Replace("–", "-");
            content = content.Replace("：", ":");
            content = content.Replace("　", " ");


            // Every remaining character above code point 255 is removed.
            Regex htmlNbsp = new Regex(@"[^\x00-\xFF]");
            content = htmlNbsp.Replace(content, "");

            if (!string.IsNullOrEmpty(currentPath))
            {
                content = content.Replace("[@#$%]", currentPath);
            }

            return content;
        }

        public string FilterContent(string content)
        {
            // The backreference requires the closing tag to match the opening one, so script and
            // noscript blocks are each removed whole.
            Regex script = new Regex(@"<(script|noscript).*?</\1>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            content = script.Replace(content, "");
            //取消flash
            Regex object_Flash = new Regex(@"<object.*?</object>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            content = object_Flash.Replace(content, "");
            //4.取消a标签链接  
            Regex a_ahref_regex = new Regex(@"href\s*=\s*(['""]).*?\1", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // The whole href attribute is replaced by a bare "#", so <a href="x"> becomes <a #>.
            content = a_ahref_regex.Replace(content, "#");

            //5.取消alt title
            Regex _alt_fromcompany = new Regex("(?<=(alt|title)=\").*?[\u4e00-\u9fa5]*?(?=\")", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // The lookbehind and lookahead keep the alt= or title= and quotes but empty the value
            // between them.
            content = _alt_fromcompany.Replace(content, "");

            //6.微软替换
            content = content.Replace("宋体", "");
            content = content.Replace("微软雅黑", "");

            //8.去FACE中字体属性问题
            Regex _FACE_useless = new Regex(@"face=""([^\x00-\xff]*)?.*?""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // Group 1 holds the leading non-Latin-1 run of a face value, and every occurrence of
            // that run is removed from the whole content.
            MatchCollection FACE_result = _FACE_useless.Matches(content);
            foreach (Match faceValue in FACE_result)
            {
                if (!string.IsNullOrEmpty(faceValue.Groups[1].Value))
                {
                    content = content.Replace(faceValue.Groups[1].Value, "");
                }
            }
            //9.去FACE中字体属性问题
            Regex _Style_useless = new Regex(@"FAMILY\s*:\s*(cc*)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection Style_result = _FACE_useless.Matches(content);
            foreach (Match styleValue in Style_result)
            {
                if (!string.IsNullOrEmpty(styleValue.Groups[1].Value))
                {
                    content = content.Replace(styleValue.Groups[1].Value, "");
                }
            }

            // The cleaned markup is returned only through DownLoadDesImgAndReplace, so its result
            // is what callers get.
            return DownLoadDesImgAndReplace(content);
        }

        private string DownLoadDesImgAndReplace(string content)
        {
            return string.Empty;
        }

        /// <summary>
        /// 获取文件的大小
        /// </summary>
        private int GetFileSize(string path)
        {
            using (FileStream fileImage = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Integer division truncates to whole kilobytes: 1500 bytes gives 1 and files
                // under 1024 bytes give 0.
                int size = Convert.ToInt32((fileImage.Length) / 1024);
                return size;
            }
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        private string CompressImg(string path)
        {
            
            return string.Empty;
        }

        /// <summary>
        /// 获取File的image格式
        /// </summary>
        private string GetExtFromUrl(string url)
        {
            // The first match anywhere in the URL is returned with its dot and original case, so
            // "a/b.PNG?x" gives ".PNG" and no match gives an empty string.
            Regex ext = new Regex(@"\.(jpg|gif|png)",RegexOptions.IgnoreCase);
            string value = ext.Match(url).Value;
            return value;
        }
        #endregion
    }
}
