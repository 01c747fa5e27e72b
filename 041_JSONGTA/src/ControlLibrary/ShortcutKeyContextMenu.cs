/*
 * Context menu meant to list shortcut keys for one window tab and node. The tab and the node name
 * are dependency properties, so they can be set or bound from XAML. After initialization it calls
 * AddKeyList only when a tab other than None was assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 快捷键菜单
    /// </summary>
    public class ShortcutKeyContextMenu : ContextMenu
    {
        public GTAWindowTab WindowTab
        {
            get { return (GTAWindowTab)GetValue(WindowTabProperty); }
            set { SetValue(WindowTabProperty, value); }
        }

        public string NodeName
        {
            get { return (string)GetValue(NodeNameProperty); }
            set { SetValue(NodeNameProperty, value); }
        }
        /// <summary>
        /// Defaults to GTAWindowTab.None, which OnInitialized treats as no tab, so the key list is
        /// skipped.
        /// </summary>
        public static readonly DependencyProperty WindowTabProperty =
                DependencyProperty.Register("WindowTab", typeof(GTAWindowTab),
                typeof(ShortcutKeyContextMenu), new PropertyMetadata(GTAWindowTab.None));

        public static readonly DependencyProperty NodeNameProperty =
                DependencyProperty.Register("NodeName", typeof(string),
                typeof(ShortcutKeyContextMenu), new PropertyMetadata(null));
        /// <summary>
        /// WPF runs this after XAML attributes are applied, so a WindowTab set in markup is already
        /// visible here.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (WindowTab != GTAWindowTab.None)
            {
                AddKeyList();
            }
        }

        public void AddKeyList()
        {
        }
    }
}
