/*
 * Removes each img element from description HTML for which argument.Compare accepts the src, using
 * HtmlAgilityPack. A case-insensitive substring check on argument.Src skips parsing when the text
 * is absent. Otherwise the HTML is parsed and matching images are collected with
 * GetElementByTagName. Each match is removed together with any wrappers that hold nothing else,
 * and the reserialized HTML is returned.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ebay.BatchEdit.Model;
using HtmlAgilityPack;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class RemoveImageInDetailProcessor : JSON.GTA.BatchEditBase.TextProcessorBase<DetailImageInfo>
    {
        public RemoveImageInDetailProcessor()
            : base(true)
        {
        }

        public override string Title
        {
            get { return lang.RemoveImageInDetailProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "RemoveImageInDetailProcessor"; }
        }

        protected override string Process(string value, DetailImageInfo argument)
        {
            if (value != null && value.IndexOf(argument.Src, StringComparison.OrdinalIgnoreCase) != -1)
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(value);
                // The complete list is built before any node is removed, so the removals do not
                // disturb the loop.
                foreach (var imgNode in GetElementByTagName(doc.DocumentNode, "img"))
                {
                    var attr = imgNode.Attributes["src"];
                    if (attr != null && argument.Compare(attr.Value))
                    {
                        RemoeNode(imgNode);
                    }
                }
                return doc.DocumentNode.OuterHtml;
            }
            return value;
        }

        private static void RemoeNode(HtmlNode node)
        {
            var removeNode = node;
            // The loop climbs while the parent's trimmed inner HTML is exactly the node being
            // removed. For example, in <p><a><img></a></p> the whole <p> goes when nothing else is
            // inside it.
            for (var parent = removeNode.ParentNode; parent != null && parent.InnerHtml.Trim() == removeNode.OuterHtml; parent = removeNode.ParentNode)
            {
                removeNode = parent;
            }
            removeNode.Remove();
        }

        /// <summary>获取指定元素下面的指定元素(包括自身[如包含])</summary>
        /// <param name="node">父节点</param>
        /// <param name="tagName">标签</param>
        /// <returns>元素</returns>
        public IEnumerable<HtmlNode> GetElementByTagName(HtmlNode node, string tagName)
        {
            List<HtmlNode> list = new List<HtmlNode>();
            if (node.Name.ToLower() == tagName.ToLower())
            {
                list.Add(node);
            }
            if (node.HasChildNodes)
            {
                foreach (var childNode in node.ChildNodes)
                {
                    list.AddRange(GetElementByTagName(childNode, tagName));
                }
            }
            return list;
        }

        protected override DetailImageInfo GetArgumentDefault()
        {
            return null;
        }
    }
}
