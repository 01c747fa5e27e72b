/*
 * Produces a normalized rendering of HTML by parsing it with HtmlAgilityPack and rebuilding it
 * node by node. Elements are written with their attributes sorted by name and their style
 * declarations sorted by property. Other attribute values are HTML-encoded, and elements with no
 * children are self-closed. Text nodes are trimmed, and other node kinds such as comments are
 * dropped. As a result, fragments that differ only in attribute order, style order or surrounding
 * whitespace give the same string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// Html显示帮助类
    /// </summary>
    public static class HtmlHelper
    {
        /// <summary>
        /// 格式化Html
        /// </summary>
        /// <param name="source">HTML源代码</param>
        /// <returns>格式化后的源代码</returns>
        public static string Format(string source)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(source);
            return Format(document.DocumentNode);
        }

        /// <summary>
        /// A document node formats its children; an empty document, and any node type other than
        /// element or text, gives an empty string.
        /// </summary>
        static string Format(HtmlNode node)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                    if (node.HasChildNodes)
                    {
                        return Format(node.ChildNodes);
                    }
                    break;
                case HtmlNodeType.Element:
                    return FormatByElement(node);
                case HtmlNodeType.Text:
                    // Trimming removes whitespace around text, so "<p> a </p>" becomes "<p>a</p>".
                    return node.InnerText.Trim();
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// 格式化元素
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns>格式化后的Html</returns>
        static string FormatByElement(HtmlNode node)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<");
            builder.Append(node.Name);

            if (node.HasAttributes)
            {
                // Sorting by name makes the output independent of source order: b="1" a="2" is
                // written as a="2" b="1".
                foreach (var item in node.Attributes.OrderBy(a => a.Name))
                {
                    if (string.Compare("style", item.Name, true) == 0)
                    {
                        //排序Style
                        builder.AppendFormat(" style=\"{0}\"", FormatStyle(item.Value));
                    }
                    else
                    {
                        builder.AppendFormat(" {0}=\"{1}\"", item.Name, System.Web.HttpUtility.HtmlEncode(item.Value));
                    }
                }
            }

            if (node.HasChildNodes)
            {
                builder.Append(">");
                builder.Append(Format(node.ChildNodes));
                builder.Append("</");
                builder.Append(node.Name);
                builder.Append(">");
            }
            else
            {
                // An element with no child nodes is written self-closing, so both "<p></p>" and
                // "<br>" come out as "<p/>" and "<br/>".
                builder.Append("/>");
            }
            return builder.ToString();
        }

        /// <summary>
        /// 排序Style
        /// </summary>
        /// <param name="style">Style</param>
        /// <returns>排序后的Style</returns>
        static string FormatStyle(string style)
        {
            // Rewrites the declarations sorted by property name with spaces trimmed: "width: 10px;
            // color:red" becomes "color:red;width:10px;". An empty or whitespace-only style gives
            // an empty string.
            if (!string.IsNullOrWhiteSpace(style))
            {
                List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
                char splitter = ';';
                char idenitifier = ':';
                var array = style.Split(splitter);
                foreach (var item in array)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        // Only the first ':' separates name from value, so a value that contains
                        // ':' stays intact; a leading ':' gives an empty key.
                        int index = item.IndexOf(idenitifier);
                        if (index != -1)
                        {
                            string Key;
                            if (index > 0)
                            {
                                Key = item.Substring(0, index).Trim();
                            }
                            else
                            {
                                Key = string.Empty;
                            }
                            string value = item.Substring(index + 1).Trim();

                            pairs.Add(new KeyValuePair<string, string>(Key, value));
                        }
                        else
                        {
                            // An entry without ':' is kept as a key with a null value, and is
                            // later written without a trailing ';'.
                            pairs.Add(new KeyValuePair<string, string>(item.Trim(), null));
                        }
                    }
                }

                if (pairs.Count > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (KeyValuePair<string, string> pair in pairs.OrderBy(d => d.Key))
                    {
                        if (pair.Value == null)
                        {
                            builder.Append(pair.Key);
                        }
                        else
                        {
                            builder.Append(pair.Key);
                            builder.Append(idenitifier);
                            builder.Append(pair.Value);
                            builder.Append(splitter);
                        }
                    }
                    return builder.ToString();
                }
            }
            return string.Empty;
        }

        static string Format(HtmlNodeCollection nodes)
        {
            // A null or empty collection gives an empty string.
            if (nodes != null && nodes.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                foreach (HtmlNode node in nodes)
                {
                    builder.Append(Format(node));
                }
                return builder.ToString();
            }
            return string.Empty;
        }
    }
}
