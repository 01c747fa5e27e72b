/*
 * Pulls values and element lists out of downloaded HTML pages as directed by an XML configuration,
 * and cleans description HTML of scripts, links, CJK characters and full-width punctuation. A
 * lookup builds an XPath into the config from a page name and a field name. The config node's text
 * is a selector, and its attributes choose the match mode and whether to return an HTML attribute
 * or the inner HTML. The selector is then applied to an HtmlAgilityPack document. GetDataList
 * reads the page's match node to choose a container and collect its element children.
 * FilterContent and FileterContentNotbyte rewrite strings through successive regex and literal
 * replacements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using HtmlAgilityPack;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DataConverters;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.ComponentModel;
using JSON.GTA.Utilities;
using ExportProduct = JSON.GTA.Ali.BLL.ExportProduct;
using ProductEntity = JSON.GTA.Ali.Entity.Product;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Plugins.CaptureData
{
    /// <summary>
    /// 匹配方式
    /// </summary>
    public enum MatchWay
    {
        //xpath方式
        XPath = 0,

        //tag匹配方式
        ID = 1,

        //正则表达式
        RegularExpress = 2
    }

    /// <summary>
    /// Holds no instance fields; the static lookups receive the parsed page and config document
    /// from the caller, so loading both is the caller's job.
    /// </summary>
    public class Command
    {

        private const string ConfigPath = @"/Config/ebay/Product.xml";
        /// <summary>
        /// 得到属性xpath路径
        /// </summary>
        private const string XpathBase = "config/RelationMethod/info[@pagename='{0}']/match/xpath[@name='{1}']";

        /// <summary>
        /// 根据属性名匹配htmlCode中的内容
        /// </summary>
        /// <param name="htmlDoc">netDownload object</param>
        /// <param name="xmlDoc">配置文件</param>
        /// <param name="nodeName">匹配对象标识</param>
        /// <param name="name">匹配属性</param>
        /// <returns>匹配字符串</returns>
        public static string GetValueByXpath(HtmlDocument htmlDoc, XmlDocument xmlDoc, string nodeName, string name)
        {
            HtmlNode htmlNode = null;
            // {0} is the page name and {1} the field name; page 'detail' and field 'title' select
            // config/RelationMethod/info[@pagename='detail']/match/xpath[@name='title'].
            string xpath = string.Format(XpathBase, nodeName, name);

            //form xml use xpath location the HtmlNode which we wan't to get
            XmlNode xmlNode = xmlDoc.SelectSingleNode(xpath);
            // SelectSingleNode returns null when the page and field pair is absent from the
            // config, and reading InnerText then throws, so every field looked up must exist in
            // the config.
            string xpathValue = xmlNode.InnerText;

            //get att[@matchway=name]
            XmlAttribute xmlAttribute = xmlNode.Attributes["matchway"];
            MatchWay matchWay = MatchWay.XPath; ;

            //filter node  by id or xpath
            if (xmlAttribute == null)
            {
                // With no matchway attribute the selector is treated as XPath.
                matchWay = MatchWay.XPath;
                // A blank selector means the whole document, so the field becomes the entire
                // page's inner HTML or an attribute of the root.
                if (string.IsNullOrEmpty(xpathValue.Trim()))
                {
                    htmlNode = htmlDoc.DocumentNode;
                }
                else
                {
                    htmlNode = htmlDoc.DocumentNode.SelectSingleNode(xpathValue);
                }
            }
            else if (xmlAttribute.Value.ToLower() == "id")
            {
                matchWay = MatchWay.ID;
                if (string.IsNullOrEmpty(xpathValue.Trim()))
                {
                    htmlNode = htmlDoc.DocumentNode;
                }
                else
                {
                    // ID mode finds the element by its id attribute instead of evaluating XPath.
                    htmlNode = htmlDoc.GetElementbyId(xpathValue);
                }
            }
            else if (xmlAttribute.Value.ToLower() == "xpath")
            {
                matchWay = MatchWay.XPath;
                if (string.IsNullOrEmpty(xpathValue.Trim()))
                {
                    htmlNode = htmlDoc.DocumentNode;
                }
                else
                {
                    htmlNode = htmlDoc.DocumentNode.SelectSingleNode(xpathValue); ;
                }
            }
            else if (xmlAttribute.Value.ToLower() == "url")
            {
                // 'url' mode does no HTML lookup here, so strValue stays empty and the method
                // returns an empty string.
                matchWay = MatchWay.RegularExpress;
            }

            XmlAttribute xmlAttributeIsAttr = xmlNode.Attributes["isAttr"];
            bool booleanAttr = false;
            string attrName = "";
            string strValue = "";
            if ((matchWay == MatchWay.ID) || matchWay == MatchWay.XPath)
            {
                //get is attrName
                if (xmlAttributeIsAttr != null)
                {
                    // The comparison is case-sensitive, so only the exact value 'true' switches to
                    // attribute mode.
                    if (xmlAttributeIsAttr.Value == "true")
                    {
                        booleanAttr = true;
                        XmlAttribute xmlAttributeName = xmlNode.Attributes["attrName"];
                        if (xmlAttributeName != null)
                        {
                            attrName = xmlAttributeName.Value;
                        }
}
                    else
                    {
                        booleanAttr = false;
                    }
                }

                if (booleanAttr)
                {
                    // A missing HTML attribute leaves the result as an empty string rather than
                    // null.
                    HtmlAttribute att = htmlNode.Attributes[attrName];
                    if (att != null)
                    {
                        strValue = att.Value;
                    }
                }
                else
                {
                    // Returns inner HTML with tags included, not plain text.
                    strValue = htmlNode.InnerHtml;
                }
            }

          



            return strValue;
        }

        public static string GetValueByXpath(string objUrl,XmlDocument xmlDoc, string nodeName, string name,string key)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(objUrl);
            // Takes the numeric id from objUrl with the digits-before-'?' pattern of
            // GetURLParamter.
            string value = GetURLParamter(objUrl, key);

            string xpath = string.Format(XpathBase, nodeName, name);


            XmlNode xmlNode = xmlDoc.SelectSingleNode(xpath);
            string xpathValue = xmlNode.InnerText;


            //get att[@matchway=name]
            XmlAttribute xmlAttribute = xmlNode.Attributes["matchway"];
            string contentObj = "";
            // Unlike the first overload, this check is case-sensitive, so 'URL' does not enter
            // this branch.
            if (xmlAttribute != null && xmlAttribute.Value == "url")
            {
                
                string url = string.Format(xpathValue, value);
                  string content=RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url));

            }

            return contentObj;
        }

        /// <summary>
        /// 通过Xmlconfig的配置文件
        /// </summary>
        /// <param name="content"></param>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static List<HtmlNode> GetDataList(string content, XmlDocument xmlDoc,string nodeName)
        {
            // Any exception, such as an invalid XPath in the config, gives null rather than an
            // empty list, so callers must handle both.
            try
            {
                List<HtmlNode> htmlList = new List<HtmlNode>();
                HtmlDocument tagHtmlDoc = new HtmlDocument();
                tagHtmlDoc.LoadHtml(content);

                // The match node may carry eachTag, which filters children by element name, and
                // Xpathvalue, which picks the container.
                XmlNode xmlNode = xmlDoc.SelectSingleNode("config/RelationMethod/info[@pagename='"+nodeName+"']/match");

                string eachTagValue = "";
                string xpathValue = "";

                if (xmlNode != null)
                {
                    XmlAttribute xmlAttribute = xmlNode.Attributes["eachTag"];
                    if (xmlAttribute != null)
                    {
                        eachTagValue = xmlAttribute.Value;
                    }
                    XmlAttribute xmlAttribute2 = xmlNode.Attributes["Xpathvalue"];
                    if (xmlAttribute2 != null)
                    {
                        xpathValue = xmlAttribute2.Value;
                    }
                }

                HtmlNode m_TableNode = null;

                if (!string.IsNullOrEmpty(xpathValue))
                {
                    m_TableNode = tagHtmlDoc.DocumentNode.SelectSingleNode(xpathValue);
                }
                else
                {
                    // With no Xpathvalue, the children of the document root are scanned.
                    m_TableNode = tagHtmlDoc.DocumentNode;
                }

                if (m_TableNode != null)
                {
                    HtmlNodeCollection childNodeCollection = m_TableNode.ChildNodes;
                    foreach (HtmlNode node in childNodeCollection)
                    {
                        // eachTag is compared against the lowercased node name, so an eachTag
                        // written with capitals never matches; an empty eachTag accepts every
                        // child.
                        if (string.IsNullOrEmpty(eachTagValue) || node.Name.ToLower() == eachTagValue)
                        {
                            // Only direct children are collected, and text and comment nodes are
                            // skipped even when eachTag is empty.
                            if (node is HtmlTextNode) continue;
                            if (node is HtmlCommentNode) continue;
                            htmlList.Add(node);

                        }
                    }
                }
                return htmlList;
            }
            catch
            {
                return null;
            }
        }

        public static string GetURLParamter(string url,string key)
        {
            // Takes a run of digits that directly follows a '/' and is directly followed by '?';
            // '.../item/12345?x=1' yields '12345', and a URL with no such run yields an empty
            // string.
            Regex regEx = new Regex("(?<=/)\\d+(?=\\?)");
            Match match = regEx.Match(url); 
            return match.Value;
        }

        /// <summary>
        /// filter the content that have specified content in it
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string FileterContentNotbyte(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }
            string replaceKey = "";

            //<img alt="..." src='file:///Z|/path/4.jpg' />   
            //<img alt="..." src="file:///Z|/path/4.jpg" /> 
            Regex regex = new Regex("<img.*?src=(['\"])file:///(.*?)\\1.*?>", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            string regexValue = regex.Match(content).Groups[2].Value;


            Regex regexKey = new Regex(@"[\u4e00-\u9fa5]+", RegexOptions.Multiline | RegexOptions.Singleline);
            // If that local path contains CJK ideographs, its directory part, everything before
            // the last '/', is kept aside so the later character removals do not alter it.
            if (regexKey.IsMatch(regexValue))
            {
                int index = regexValue.LastIndexOf("/");
                if (index > 0)
                {
                    replaceKey = regexValue.Substring(0, index);
                }
            }


            if (!string.IsNullOrEmpty(replaceKey))
            {
                // The placeholder is pure ASCII, so it survives both removal passes and is swapped
                // back at the end.
                content = content.Replace(replaceKey, "[@#$%]");
            }

            // Removes every CJK ideograph in the range U+4E00 to U+9FA5.
            content = regexKey.Replace(content, "");


            //“:GB,”，“，GB:”，“GB.”，“GB,”
            content = content.Replace("…", "...");
            content = content.Replace("，", ",");
            content = content.Replace("。", ".");
            content = content.Replace("、", ".");
            content = content.Replace("’", "'");
            content = content.Replace("–", "-");
            content = content.Replace("：", ":");
            content = content.Replace("　", " ");

            Regex regexChinese = new Regex(@"[^\x00-\xff]");
            // Drops every character above U+00FF, while Latin-1 accented letters survive.
            content= Regex.Replace(content, @"[^\x00-\xff]", "");
            if (!string.IsNullOrEmpty(replaceKey))
            {
                content = content.Replace("[@#$%]", replaceKey);
            }
            

            return content;
        }

        /// <summary>
        /// filter the context
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string FilterContent(string content)
        {
            //filter script tag 
            Regex regexScript = new Regex(@"<(script|noscript).*?</\1>", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // Removes script and noscript blocks together with their content; the backreference
            // pairs each opening tag with its own closing tag, and lazy matching stops at the
            // first one.
            content = regexScript.Replace(content, "");

            //filter <object></object>
            Regex regObject = new Regex(@"<object.*?</object>", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            content = regObject.Replace(content, "");

            //<a href="http://www.aliexpress.com/"...>
            //filter href
            Regex regexHref = new Regex(@"href\s*=\s*(['""]).*?\1", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // The whole href attribute, name and quoted value, becomes '#', so <a href="x"> turns
            // into <a #>.
            content = regexHref.Replace(content, "#");

            //filter span tag's property
            Regex regexTripProperty = new Regex(@"(?<=(alt|title)="").*?[\u4e00-\u9fa5]*?(?="")", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // Empties the value of every alt and title attribute, so alt="photo" becomes alt="".
            content = regexTripProperty.Replace(content, "");
            // Removes two CJK font-family names wherever they appear in the text.
            content = content.Replace("宋体", "");
            content = content.Replace("微软雅黑", "");

            Regex regexFont = new Regex("face=\"([^\\x00-\\xff]*)?.*?\"", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);

            //filter CSS
            Regex regexCss = new Regex(@"FAMILY\s*:\s*(cc*)", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);

            // For each face="..." attribute whose value begins with characters above U+00FF, group
            // 1 captures that leading run, and every occurrence of it anywhere in the content is
            // removed.
            MatchCollection ms = regexFont.Matches(content);

            foreach (Match m in ms)
            {
                if (!string.IsNullOrEmpty(m.Groups[1].Value))
                {
                    content = content.Replace(m.Groups[1].Value, "");
                }

            }

            MatchCollection mcs = regexFont.Matches(content);
            foreach (Match m in mcs)
            {
                if (!string.IsNullOrEmpty(m.Groups[1].Value))
                {
                    content = content.Replace(m.Groups[1].Value, "");
                }

            }

            content = DownLoadDesImgAndReplace(content);

            return content;
        }

        private string DownLoadDesImgAndReplace(string content)
        {
            return content;
        }

        /// <summary>
        /// Size in whole kilobytes, truncated: a 1500-byte file gives 1, and FileMode.Open throws
        /// if the file does not exist.
        /// </summary>
        private int GetFileSize(string path)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                int size = Convert.ToInt32(fs.Length / 1024);

                return size;
            }
        }

        private string CompressImg(string path)
        {
            return string.Empty;
        }

        private string GetExtFromUrl(string url)
        {
            Regex regexSub = new Regex(@"\.(jpg|gif|png)", RegexOptions.IgnoreCase);
            string ext = regexSub.Match(url).Value;

            return ext;
        }
    }
}
