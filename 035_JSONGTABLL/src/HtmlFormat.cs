/*
 * Cleans an HTML fragment in three passes over an HtmlAgilityPack tree. The first clears a style
 * attribute that repeats its same-named parent's, the second deletes listed elements and empty
 * span or font elements, and the third rewrites each remaining style attribute into a normalized
 * declaration string with padding and margin sides merged into shorthand. The removal lists are
 * fixed per instance at construction, and the nested HtmlElementStyle and HtmlElementStyleRect
 * types do the style parsing and merging. Format returns the resulting tree's outer HTML.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace JSON.GTA.BLL
{
    public class HtmlFormat
    {
        /// <summary>
        /// One CSS declaration. ToString renders it as name:value; with no spaces, so concatenated
        /// results form a complete style attribute value.
        /// </summary>
        private class HtmlElementStyle
        {
            private const string SplitStr = ":";
            private const string SuffixStr = ";";

            public HtmlElementStyle(string name, string value)
            {
                this.Name = name;
                this.Value = value;
            }

            public string Name { get; set; }
            public string Value { get; set; }

            public override string ToString()
            {
                return Name + SplitStr + Value + SuffixStr;
            }

            /// <summary>
            /// Parses a style string into declarations, drops the listed ones and rebuilds the
            /// string. It returns null only for null or whitespace input, and an empty string when
            /// every declaration is dropped.
            /// </summary>
            public static string SimplifyStyle(string style, SortedSet<string> removeStyles)
            {
                if (string.IsNullOrWhiteSpace(style))
                {
                    return null;
                }
                var all = new List<HtmlElementStyle>();
                var arr = style.Split(SuffixStr[0]);
                HtmlElementStyleRect padding = new HtmlElementStyleRect();
                HtmlElementStyleRect margin = new HtmlElementStyleRect();
                foreach (var item in arr)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        var inner = item.Split(SplitStr[0]);
                        if (inner.Length == 2)
                        {
                            // Names are trimmed and lowercased so they match the lowercased
                            // removal set, while values keep their case.
                            var name = inner[0].Trim().ToLower();
                            var value = inner[1].Trim();
                            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value) ||
                                removeStyles.Contains(name))
                            {
                                continue;
                            }
                            // Side-specific padding and margin values go into rectangles to be
                            // merged later, and a repeated side overwrites the earlier value.
                            // Shorthand padding or margin falls to default and is kept as written.
                            switch (name)
                            {
                                case "padding-left":
                                    padding.Left = value;
                                    break;
                                case "padding-right":
                                    padding.Right = value;
                                    break;
                                case "padding-top":
                                    padding.Top = value;
                                    break;
                                case "padding-bottom":
                                    padding.Bottom = value;
                                    break;

                                case "margin-left":
                                    margin.Left = value;
                                    break;
                                case "margin-right":
                                    margin.Right = value;
                                    break;
                                case "margin-top":
                                    margin.Top = value;
                                    break;
                                case "margin-bottom":
                                    margin.Bottom = value;
                                    break;
                                default:
                                    all.Add(new HtmlElementStyle(name, value));
                                    break;
                            }
                        }
                    }
                }
                // Merged padding and then margin are appended after all other declarations, which
                // keep their original order. For example, "COLOR: red; padding-top:1px;
                // padding-right:2px; padding-bottom:1px; padding-left:2px" becomes
                // "color:red;padding:1px 2px;".
                all.AddRange(padding.GetStyles("padding"));
                all.AddRange(margin.GetStyles("margin"));
                return string.Concat(all.Select(i => i.ToString()));
            }
        }

        /// <summary>
        /// Collects the four side values of one box property so they can be emitted in the shortest
        /// form.
        /// </summary>
        private class HtmlElementStyleRect
        {
            public string Top { get; set; }
            public string Bottom { get; set; }
            public string Left { get; set; }
            public string Right { get; set; }
            /// <summary>
            /// 返回值例如：
            /// margin:10px 5px
            /// margin-right:10px
            /// margin-left:10px
            /// </summary>
            /// <param name="prefix">"margin" or "padding"</param>
            /// <returns></returns>
            public IEnumerable<HtmlElementStyle> GetStyles(string prefix)
            {
                bool hasTop = !string.IsNullOrWhiteSpace(Top);
                bool hasBottom = !string.IsNullOrWhiteSpace(Bottom);
                bool hasLeft = !string.IsNullOrWhiteSpace(Left);
                bool hasRight = !string.IsNullOrWhiteSpace(Right);
                // Shorthand is used only when all four sides are set. Values are compared as exact
                // strings, so 0 and 0px count as different.
                if (hasTop && hasBottom && hasLeft && hasRight)
                {
                    var joinTB = Top == Bottom;
                    var joinLR = Left == Right;
                    // Top == Left matters only together with joinTB and joinLR, where it makes all
                    // four sides equal.
                    var joinAll = Top == Left;
                    if (joinTB && joinLR && joinAll)//4个距离一样，合并为一个
                    {
                        yield return new HtmlElementStyle(prefix, Top);
                    }
                    else if (joinLR && joinTB)
                    {
                        yield return new HtmlElementStyle(prefix, string.Join(" ", Top, Right));
                    }
                    else if (joinLR)
                    {
                        // Left equals right but top differs from bottom, giving the three-value
                        // form top, left/right, bottom, such as 1px 2px 3px. When only top equals
                        // bottom, the four-value branch is taken.
                        yield return new HtmlElementStyle(prefix, string.Join(" ", Top, Right, Bottom));
                    }
                    else//4个距离都不一样，4个都要
                    {
                        yield return new HtmlElementStyle(prefix, string.Join(" ", Top, Right, Bottom, Left));
                    }
                }
                else
                {
                    // With any side missing, each present side is emitted longhand in top, right,
                    // bottom, left order, such as margin-top:1px; followed by margin-left:2px;.
                    if (hasTop)
                    {
                        yield return new HtmlElementStyle(prefix + '-' + "top", Top);
                    }
                    if (hasRight)
                    {
                        yield return new HtmlElementStyle(prefix + '-' + "right", Right);
                    }
                    if (hasBottom)
                    {
                        yield return new HtmlElementStyle(prefix + '-' + "bottom", Bottom);
                    }
                    if (hasLeft)
                    {
                        yield return new HtmlElementStyle(prefix + '-' + "left", Left);
                    }
                }
            }
        }

        /// <summary>
        /// These elements are removed only when they have no child nodes at all, so a span holding
        /// just whitespace text has a child and stays.
        /// </summary>
        private static readonly SortedSet<string> _removeEmptyElement = new SortedSet<string>(new string[] {
            "span","font"
        });

        /// <summary>
        /// 样式名称
        /// </summary>
        private const string StyleAttrName = "style";

        /// <summary>
        /// 定义需要删除元素的集合
        /// </summary>
        private readonly SortedSet<string> _removeElements;
        /// <summary>
        /// 定义需要删除的样式的集合
        /// </summary>
        private readonly SortedSet<string> _removeStyles;

        /// <summary>
        /// Null arrays count as empty. Names are lowercased so that lookups with lowercased tag and
        /// property names match whatever case the caller used, and duplicates collapse.
        /// </summary>
        public HtmlFormat(string[] removeElements, string[] removeStyles)
        {
            _removeElements = new SortedSet<string>((removeElements ?? new string[0]).Select(i => i.ToLower()));
            _removeStyles = new SortedSet<string>((removeStyles ?? new string[0]).Select(i => i.ToLower()));
        }
         

        /// <summary>
        /// 对HTML进行过滤处理
        /// </summary>
        /// <param name="inputHtml"></param>
        /// <returns></returns>
        public string Format(string inputHtml)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(inputHtml);
            // Repeat detection compares the raw style text, so it runs before SimplifyStyle
            // rewrites the attributes.
            RemoveRepeatStyle(doc.DocumentNode);//第一次将重复属性去掉
            RemoveInvalidNode(doc.DocumentNode);
            SimplifyStyle(doc.DocumentNode);
            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// 去除重复的样式
        /// </summary>
        /// <param name="node"></param>
        /// <param name="parentName"></param>
        /// <param name="parentStyleValue"></param>
        private void RemoveRepeatStyle(HtmlNode node, string parentName = null, string parentStyleValue = null)
        {
            string nodeName = null;
            // This starts empty, so children of an element without a style attribute receive an
            // empty parent style, and a same-named child with style="" then loses that attribute.
            string nodeStyleValue = "";
            if (node.NodeType == HtmlNodeType.Element)
            {
                nodeName = node.Name.ToLower();
                var styleAttr = node.Attributes[StyleAttrName];
                if (styleAttr != null)
                {
                    nodeStyleValue = styleAttr.Value;
                    // A child element loses its style only if its tag name and exact style string
                    // match its direct parent's. In span style=a > span style=a > span style=a,
                    // the second and third both lose theirs, because nodeStyleValue was read
                    // before removal and is still passed down.
                    if (parentName == nodeName && parentStyleValue == nodeStyleValue)
                    {
                        node.Attributes.Remove(styleAttr);
                    }
                }
            }
            if (node.HasChildNodes)
            {
                foreach (HtmlNode item in node.ChildNodes)
                {
                    RemoveRepeatStyle(item, nodeName, nodeStyleValue);
                } 
            }
        }

        /// <summary>
        /// 删除无效节点
        /// </summary>
        private void RemoveInvalidNode(HtmlNode node)
        {
            if (node.HasChildNodes)
            {
                // && binds tighter than ||, so a child goes if it is an empty span or font, or if
                // its tag is in the removal list, in which case its whole subtree goes with it.
                // ToArray takes a snapshot so the child collection is not changed while being
                // enumerated.
                var removeNodes = node.ChildNodes.Where(n => n.NodeType == HtmlNodeType.Element && 
                                (!n.HasChildNodes && _removeEmptyElement.Contains(n.Name.ToLower()) || _removeElements.Contains(n.Name.ToLower()))).ToArray();
                foreach (var item in removeNodes)
                {
                    node.ChildNodes.Remove(item);
                }
                // Recursion happens after this level's removals, so a span emptied only when its
                // own font child is removed is not revisited and stays.
                foreach (HtmlNode item in node.ChildNodes)
                {
                    RemoveInvalidNode(item);
                }
            } 
        }

        /// <summary>
        /// 过滤样式
        /// </summary>
        private void SimplifyStyle(HtmlNode node)
        {
            if (node.NodeType == HtmlNodeType.Element)
            {
                var styleAttr = node.Attributes[StyleAttrName];
                if (styleAttr != null)
                {
                    var val = HtmlElementStyle.SimplifyStyle(styleAttr.Value, _removeStyles);
                    // Null means the style value was blank, so the attribute is removed. An
                    // empty-string result keeps the attribute as style="".
                    if (val == null)
                    {
                        node.Attributes.Remove(styleAttr);
                    }
                    else
                    {
                        styleAttr.Value = val;
                    }
                }
            }
            if (node.HasChildNodes)
            {
                foreach (HtmlNode item in node.ChildNodes)
                {
                    SimplifyStyle(item);
                }
            }

        }
    }
} 
