/*
 * Renders a small subset of HTML, held in the Html dependency property, as WPF inlines of a
 * TextBlock. Each change to Html clears the current content, parses the new string with
 * HtmlAgilityPack and walks the node tree recursively. It maps br, b, i, a and font elements to
 * line breaks, styled spans and hyperlinks, and any other element to an unstyled span around its
 * children. Hyperlinks keep their href in Tag and open it through ProcessHelper when clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using HtmlAgilityPack;

namespace JSON.GTA.ControlLibrary
{
    public class HtmlViewer : TextBlock
    {
        /// <summary>
        /// The default is an empty string, and the registered callback runs whenever Html changes,
        /// so the inlines are rebuilt from the new value each time.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register("Html", typeof(string), typeof(HtmlViewer), new PropertyMetadata(string.Empty, OnHtmlChanged));
        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        /// <summary>
        /// Dependency property callbacks are static, so this one casts the owner and forwards both
        /// values to the instance method.
        /// </summary>
        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var htmlViewer = (HtmlViewer)d;
            htmlViewer.OnHtmlChanged(e.OldValue as string, e.NewValue as string);
        }

        protected void OnHtmlChanged(string oldValue, string newValue)
        {
            // Text and Inlines are both cleared so nothing from the previous value remains. A null
            // or empty value leaves the control blank.
            Text = string.Empty;
            Inlines.Clear();

            if (!string.IsNullOrEmpty(newValue))
            {
                Inlines.AddRange(ToInlines(newValue));
            }
        }

        public IEnumerable<Inline> ToInlines(string content)
        {
            // Input without both '<' and '>' skips the parser and becomes one literal run. For
            // example, "a < b" is shown exactly as written.
            if (String.IsNullOrWhiteSpace(content) || content.IndexOf('<') == -1 || content.IndexOf('>') == -1)
            {
                return new[] { new Run(content) };
            }

            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(content);

            // Only the document's top-level nodes are converted here. Nested elements are handled
            // by the recursion in ToInline.
            return ToInlines(htmlDoc.DocumentNode.ChildNodes);
        }

        IEnumerable<Inline> ToInlines(HtmlNodeCollection nodes)
        {
            List<Inline> inlines = new List<Inline>();
            foreach (var node in nodes)
            {
                // Each node yields exactly one inline, in document order.
                inlines.Add(ToInline(node));
            }
            return inlines;
        }

        Inline ToInline(HtmlNode node)
        {
            if (node.NodeType == HtmlNodeType.Element)
            {
                // Upper-casing makes tag matching case-insensitive, so <b> and <B> are treated
                // alike.
                switch (node.Name.ToUpper())
                {
                    case "BR":
                        return new LineBreak();
                    case "B":
                        {
                            var span = new Span();
                            span.FontWeight = FontWeights.Bold;
                            span.Inlines.AddRange(ToInlines(node.ChildNodes));
                            return span;
                        }
                    case "I":
                        {
                            var span = new Span();
                            span.FontStyle = FontStyles.Italic;
                            span.Inlines.AddRange(ToInlines(node.ChildNodes));
                            return span;
                        }
                    case "A":
                        {
                            var hyperlink = new Hyperlink();
                            // A missing href is stored as an empty string.
                            hyperlink.Tag = node.GetAttributeValue("href", string.Empty);
                            hyperlink.Click += new RoutedEventHandler(link_Click);
                            hyperlink.Inlines.AddRange(ToInlines(node.ChildNodes));
                            return hyperlink;
                        }
                    case "FONT":
                        {
                            var span = new Span();
                            // The size is read as an integer, with -1 marking it absent or
                            // unparsable. A size of 3 sets FontSize to 3 device-independent units,
                            // not an HTML size step.
                            var fontSize = node.GetAttributeValue("size", -1);
                            if (fontSize != -1)
                            {
                                span.FontSize = fontSize;
                            }

                            var fontColor = node.GetAttributeValue("color", string.Empty);
                            // ConvertFromString accepts names such as "Red" or "#FF0000". It
                            // throws on an empty or unknown color, and the empty catch then keeps
                            // the inherited foreground.
                            try
                            {
                                span.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(fontColor));
                            }
                            catch { }

                            span.Inlines.AddRange(ToInlines(node.ChildNodes));
                            return span;
                        }
                    // Unknown elements keep their children's text but add no formatting.
                    default:
                        {
                            var span = new Span();
                            span.Inlines.AddRange(ToInlines(node.ChildNodes));
                            return span;
                        }
                }
            }

            // Text, comment and other non-element nodes become a plain run of their raw inner
            // HTML, so entities such as &amp; are shown as written, not decoded.
            return new Run(node.InnerHtml);
        }

        private void link_Click(object sender, RoutedEventArgs e)
        {
            // Opens the href that ToInline stored in the hyperlink's Tag.
            ProcessHelper.OpenUri((sender as Hyperlink).Tag as string);
        }
    }
}
