/*
 * Window showing an HTML string: the constructor builds the XAML components, then LoadHtml renders
 * the markup through webHtml's NavigateToString.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Preview.xaml 的交互逻辑
    /// </summary>
    public partial class Preview : BaseWindow
    {
        public Preview(String html)
        {
            InitializeComponent();
            LoadHtml(html);
        }

        public void LoadHtml(String html)
        {
            this.webHtml.NavigateToString(html);
        }
    }
}
