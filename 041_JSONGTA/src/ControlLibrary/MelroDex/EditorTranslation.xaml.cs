/*
 * Shows a window whose embedded web browser loads a local HTML page from the kindeditor folder
 * beside the application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.IO;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// EditorTranslation.xaml 的交互逻辑
    /// </summary>
    public partial class EditorTranslation : BaseWindow
    {
        public EditorTranslation()
        {
            InitializeComponent();
            Uri uri;
            // The browser navigates only when the combined path parses as an absolute URI;
            // otherwise it stays blank and no error is raised.
            if (Uri.TryCreate(GetDefalutConfigPath(AppDomain.CurrentDomain.BaseDirectory), UriKind.Absolute, out uri))
                webBrowser.Navigate(uri);
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
        }

        public static string GetDefalutConfigPath(string execPath)
        {
            // For example, a base directory of C:\App\ yields
            // C:\App\kindeditor\EditorTranslation.html.
            return Path.Combine(execPath, "kindeditor", @"EditorTranslation.html");
        }
    }
}
