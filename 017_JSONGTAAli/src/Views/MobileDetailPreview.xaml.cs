/*
 * Builds a read-only preview from a JSON string by reading its "mobileDetail" array and appending
 * one element per entry to the XAML-defined panel. Each "text" entry becomes a wrapped TextBlock,
 * and each "image" entry becomes a WrapPanel of images sized to fill a column grid. An image with
 * a target URL is wrapped in a Hyperlink whose Tag carries the URL for the click handler. Any
 * failure while building shows the exception text and closes the window.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Image = JSON.GTA.Controls.Image;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MobileDetailPreview.xaml 的交互逻辑
    /// </summary>
    public partial class MobileDetailPreview : BaseWindow
    {
        public MobileDetailPreview(string jsonString)
        {
            InitializeComponent();
            // Runs after InitializeComponent because the preview is added to the panel that
            // InitializeComponent creates.
            CreatePreview(jsonString);
        }

        private void CreatePreview(string jsonString)
        {
            try
            {
                var root = JsonConvert.DeserializeObject<JObject>(jsonString);
                var mobileDetail = root.Value<JArray>("mobileDetail");
                // A missing or empty "mobileDetail" array leaves the panel empty without an error.
                if (mobileDetail != null && mobileDetail.Count > 0)
                {
                    foreach (var token in mobileDetail)
                    {
                        // An entry without a "type" gives null here and falls to the default
                        // branch.
                        var type = token.Value<string>("type");
                        switch (type)
                        {
                            case "text":
                                panel.Children.Add(CreateText(token));
                                break;
                            case "image":
                                panel.Children.Add(CreateImage(token));
                                break;
                            // Entries of any other type are skipped and add nothing to the panel.
                            default: continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(String.Join(Environment.NewLine, ex.Message, ex.ToString()), null);
                this.Close();
            }
        }

        private UIElement CreateImage(JToken jToken)
        {
            int col = jToken.Value<int>("col");
            // Splits the panel width evenly across the columns; for example, a width of 750 with
            // col 3 gives 250 per image.
            double width = panel.Width / col;
            WrapPanel wrapPanel = new WrapPanel();
            var images = jToken.Value<JArray>("images");
            if (images != null && images.Count > 0)
            {
                foreach (var img in images)
                {
                    string imgUrl = img.Value<string>("imgUrl");
                    string targetUrl = img.Value<string>("targetUrl");
                    double imgWidth = img.Value<double>("width");
                    double imgHeight = img.Value<double>("height");
                    Image image = new Image();
                    image.VerticalAlignment = VerticalAlignment.Top;
                    image.Stretch = System.Windows.Media.Stretch.Fill;
                    image.UriSource = imgUrl;
                    // The width is truncated to a whole number, so 250.6 becomes 250.
                    image.Width = (int)width;
                    if (imgWidth > 0 && imgHeight > 0)
                    {
                        // Keeps the source aspect ratio: with a column width of 250 and a 500×300
                        // source, the height is 250 / 500 × 300 = 150.
                        image.Height = (int)(width / imgWidth * imgHeight);
                    }
                    if (!String.IsNullOrWhiteSpace(targetUrl))
                    {
                        // A Hyperlink is an inline element, so it is hosted in a TextBlock before
                        // being added to the WrapPanel.
                        TextBlock textBlock = new TextBlock();
                        Hyperlink hyperlink = new Hyperlink();
                        hyperlink.Inlines.Add(image);
                        hyperlink.Tag = targetUrl;
                        hyperlink.Click += Hyperlink_Click;
                        textBlock.Inlines.Add(hyperlink);
                        wrapPanel.Children.Add(textBlock);
                    }
                    else
                    {
                        wrapPanel.Children.Add(image);
                    }
                }
            }
            return wrapPanel;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the target URL set in CreateImage.
            var url = (sender as Hyperlink)?.Tag as string;
            if (!String.IsNullOrWhiteSpace(url))
            {
                WebUtility.OpenUrl(url);
            }
        }

        private UIElement CreateText(JToken jToken)
        {
            string content = jToken.Value<string>("content");
            return new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(8d),
                Text = content
            };
        }
    }
}
