/*
 * Translates the text of an HTML fragment while keeping its markup: text nodes are gathered in
 * document order, translated, and swapped back in as newly created nodes. Google and Bing
 * providers get one plain-text request per node. Any other provider gets a single request carrying
 * all the texts joined by newlines, and the reply is split back into one piece per node by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using System.Web;

namespace JSON.GTA.Plugins.Translate
{
    public static class TranslateHtmlHelper
    {

        public static string TranslateHtml(string html, ITranslateProvider translateProvider, string fromLanguage, string toLanguage)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            HtmlNode node = doc.DocumentNode;
            // Maps each collected text node to its original text; it is filled by TranslateNode
            // and then drives the replacement loops.
            Dictionary<HtmlNode, string> cache = new Dictionary<HtmlNode, string>();

            TranslateNode(node, doc, translateProvider, cache);

            if (translateProvider is GoogleTranslateProvider
                || translateProvider is BingTranslateProvider)
            {
                foreach (var n in cache.Keys)
                {
                    // The text is HTML-decoded before translation and the result re-encoded, so
                    // entities and angle brackets become text in CreateNode rather than markup.
                    var originHtml = HttpUtility.HtmlDecode(cache[n]);
                    var newHtml = HttpUtility.HtmlEncode(translateProvider.TranslateNoVerify(fromLanguage, toLanguage, originHtml, ContentType.PureText));
                    n.ParentNode.ReplaceChild(HtmlNode.CreateNode(newHtml), n);
                }
            }
            else
            {
                // This batch path uses the provider's own default languages, not the fromLanguage
                // and toLanguage arguments.
                string translateHtml = translateProvider.TranslateNoVerify(translateProvider.DefaultFromLanguage, translateProvider.DefaultToLanguage, cache.GetTranslateText(), ContentType.PureText);

                if (string.IsNullOrEmpty(translateHtml))
                {
                    // An empty reply leaves every text node as it was.
                    return doc.DocumentNode.InnerHtml;
                }

                // Splits on a newline with any surrounding whitespace. Pieces are matched to nodes
                // by position, so a count that differs from the number of collected nodes raises
                // PluginError rather than misplacing text.
                String[] nn = Regex.Split(HttpUtility.HtmlEncode(translateHtml),
                     reg, RegexOptions.Multiline | RegexOptions.Singleline);

                if (nn.Length != cache.Keys.Count)
                {
                    throw new Exceptions.PluginError(RSTranslate.TranslateProviderError);
                }

                int ii = 0;
                foreach (var n in cache.Keys)
                {
                    n.ParentNode.ReplaceChild(HtmlNode.CreateNode(nn[ii]), n);
                    ii++;
                }
            }

            return doc.DocumentNode.InnerHtml;
        }


        private static void TranslateNode(HtmlNode node, HtmlDocument doc, ITranslateProvider translateProvider, Dictionary<HtmlNode, string> cache)
        {
            // Keeps only text nodes with non-whitespace content. Children are visited in order, so
            // nodes are added in document order.
            if (node.NodeType == HtmlNodeType.Text &&
                !string.IsNullOrEmpty(node.InnerText.Trim()) &&
                string.Compare(Environment.NewLine, node.InnerText, true) != 0)
            {
                cache.Add(node, node.InnerText);

            }
            if (node.ChildNodes != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    TranslateNode(node.ChildNodes[i], doc, translateProvider, cache);
                }
            }

        }
        internal static string SplitChart = Environment.NewLine;
        /// <summary>
        /// Matches one SplitChart newline together with the whitespace around it, which is the
        /// separator the batch path splits replies on.
        /// </summary>
        internal static string reg = @"\s*" + SplitChart + @"\s*";

        /// <summary>
        /// Removes "\n" from each text, joins the texts with SplitChart (none after the last),
        /// strips leading "\n" and HTML-decodes the whole. Example: values "a\nb" and "c" give
        /// "ab", a NewLine, then "c".
        /// </summary>
        public static string GetTranslateText(this Dictionary<HtmlNode, string> dic)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int k = 0;
            foreach (string s in dic.Values)
            {
                stringBuilder.Append(s.Replace("\n", ""));
                if (k != dic.Values.Count - 1)
                {
                    stringBuilder.Append(SplitChart);
                }
                k++;
            }
            return HttpUtility.HtmlDecode(stringBuilder.ToString().TrimStart(new char[] { '\n' }));
        }
    }
}
