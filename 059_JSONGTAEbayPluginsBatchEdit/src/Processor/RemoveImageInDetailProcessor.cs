using HtmlAgilityPack;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// Removes matching img elements from description HTML.
    /// </summary>
    class RemoveImageInDetailProcessor : JSON.GTA.BatchEditBase.TextProcessorBase<DetailImageInfo>
    {

        public RemoveImageInDetailProcessor()
            : base(true)
        {

        }

        public override string Title
        {
            get { return Entity.lang.RemoveImageInDetailProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "RemoveImageInDetailProcessor"; }
        }

        protected override string Process(string value, DetailImageInfo argument)
        {
            // The cheap case-insensitive substring check skips HTML parsing for descriptions that
            // cannot contain the image.
            if (value != null && value.IndexOf(argument.Src, StringComparison.OrdinalIgnoreCase) != -1)
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(value);
                var nodes = GetElementByTagName(doc.DocumentNode, "img");
                foreach (var node in nodes)
                {
                    var src = node.Attributes["src"];
                    // The match itself uses argument.Compare, not the substring test above.
                    if (src != null && argument.Compare(src.Value))
                    {
                        RemoeNode(node);
                    }
                }
                return doc.DocumentNode.OuterHtml;
            }
            return value;
        }
        /// <summary>
        /// Climbs through ancestors whose only trimmed content is the current node, then removes
        /// the top one, so wrappers left empty by the image go with it.
        /// </summary>
        private static void RemoeNode(HtmlNode node)
        {
            HtmlNode preParent = node;
            for (HtmlNode parent = preParent.ParentNode; parent != null && parent.InnerHtml.Trim() == preParent.OuterHtml; preParent = parent, parent = preParent.ParentNode)
            {

            }

            preParent.Remove();

        }

        /// <summary>
        /// Depth-first and case-insensitive; the document node itself is included when its name
        /// matches.
        /// </summary>
        public IEnumerable<HtmlNode> GetElementByTagName(HtmlNode node, string tagName)
        {
            List<HtmlNode> ret = new List<HtmlNode>();
            if (node.Name.ToLower() == tagName.ToLower())
            {
                ret.Add(node);
            }
            if (node.HasChildNodes)
            {
                foreach (var cNode in node.ChildNodes)
                {
                    ret.AddRange(GetElementByTagName(cNode, tagName));
                }
            }
            return ret;
        }

        protected override DetailImageInfo GetArgumentDefault()
        {
            return null;
        }
    }
}
