/*
 * A WPF user control that, when clicked, builds a link from its Href value according to
 * HrefFormat. It opens the link with WebUtil.OpenUrl, or shows an invalid-link message if no
 * absolute URI results. Text, Href and HrefFormat are dependency properties, so they can be bound
 * from XAML. The click handler reads them only at click time, so bound values just need to be
 * current when the user clicks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// CustomHyperlink.xaml 的交互逻辑
    /// </summary>
    public partial class CustomHyperlink : UserControl
    {
        public CustomHyperlink()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// None (-1) is the default metadata value of HrefFormatProperty, and in that case Href
        /// itself is taken as the complete link.
        /// </summary>
        public enum HrefFormats : int
        {
            None = -1,
            AliOrderDetail = 0,
            AliEditDetailModuleInfo = 1,
            AliAddDetailModuleInfoForRelation = 2,
            AliAddDetailModuleInfoForCostom = 3
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomHyperlink), new UIPropertyMetadata(null));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Href is either a full link (None) or an id placed into the page address for
        /// AliOrderDetail and AliEditDetailModuleInfo; the two Add formats ignore it.
        /// </summary>
        public static readonly DependencyProperty HrefProperty = DependencyProperty.Register("Href", typeof(string), typeof(CustomHyperlink), new UIPropertyMetadata(null));
        public string Href
        {
            get { return (string)GetValue(HrefProperty); }
            set { SetValue(HrefProperty, value); }
        }

        public static readonly DependencyProperty HrefFormatProperty = DependencyProperty.Register("HrefFormat", typeof(HrefFormats), typeof(CustomHyperlink), new UIPropertyMetadata(HrefFormats.None));
        public HrefFormats HrefFormat
        {
            get { return (HrefFormats)GetValue(HrefFormatProperty); }
            set { SetValue(HrefFormatProperty, value); }
        }
        private void CustomHyperlink_Click(object sender, RoutedEventArgs e)
        {

            // link stays null when a format that needs Href finds it null or empty, or when
            // HrefFormat holds a value outside the enum; Uri.TryCreate then fails and the message
            // is shown.
            string link = null;
            switch (this.HrefFormat)
            {
                case HrefFormats.None:
                    if (!string.IsNullOrEmpty(this.Href))
                    {
                        link = this.Href;
                    }
                    break;
                case HrefFormats.AliOrderDetail: //ali订单明细
                    if (!string.IsNullOrEmpty(this.Href))
                    {
                        // For example, Href "123" yields the order detail page address ending in
                        // orderId=123.
                        link = string.Format("http://trade.alibaba.com/order_detail.htm?orderId={0}", this.Href);
                    }
                    break;
                case HrefFormats.AliEditDetailModuleInfo: //ali详细模块
                    if (!string.IsNullOrEmpty(this.Href))
                    {
                        link = string.Format("http://cn.ae.alibaba.com/wsproduct/detailmodule/editRelationProductModule.htm?moduleId={0}", this.Href);
                    }
                    break;
                case HrefFormats.AliAddDetailModuleInfoForRelation: //ali添加关联详细模块
                    // The two Add formats open fixed creation pages without reading Href, so they
                    // never reach the invalid-link message.
                    link = "http://cn.ae.alibaba.com/wsproduct/detailmodule/createRelationProductModule.htm";
                    break;
                case HrefFormats.AliAddDetailModuleInfoForCostom://ali添加自定义详细模块
                    link = "http://cn.ae.alibaba.com/wsproduct/detailmodule/createSelfModule.htm";
                    break;
            }
            Uri uri;
            // Requiring UriKind.Absolute means plain text such as "abc" given in None mode is
            // rejected and shown as invalid instead of being opened.
            if (Uri.TryCreate(link, UriKind.Absolute, out uri))
            {
                WebUtil.OpenUrl(uri);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.InvalidUriLinksMessage);
            }
        }
    }
}
