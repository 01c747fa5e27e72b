/*
 * A button that registers itself as a shortcut-key target once it has been initialized. It has
 * three dependency properties: the key, an optional display name and the window tab it belongs to.
 * If WindowTab is not None and KeyName is set, it adds itself to KeyHookBLL.Current with NodeName,
 * or its content text when NodeName is blank, as the name. A public OnClick lets outside code
 * raise Click, and run any bound command, as a user click would.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 快捷键Button
    /// </summary>
    public class ShortcutKeyButton : Button
    {

        public ShortcutKeyButton()
        {
        }

        public static readonly DependencyProperty KeyNameProperty = DependencyProperty.Register("KeyName", typeof(string), typeof(ShortcutKeyButton), new PropertyMetadata(null));
        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }

        public static readonly DependencyProperty NodeNameProperty = DependencyProperty.Register("NodeName", typeof(string), typeof(ShortcutKeyButton), new PropertyMetadata(null));
        public string NodeName
        {
            get { return (string)GetValue(NodeNameProperty); }
            set { SetValue(NodeNameProperty, value); }
        }

        public static readonly DependencyProperty WindowTabProperty = DependencyProperty.Register("WindowTab", typeof(GTAWindowTab), typeof(ShortcutKeyButton), new PropertyMetadata(GTAWindowTab.None));
        public GTAWindowTab WindowTab
        {
            get { return (GTAWindowTab)GetValue(WindowTabProperty); }
            set { SetValue(WindowTabProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Attributes set in XAML are applied before OnInitialized runs, so WindowTab and
            // KeyName already hold their markup values here. Buttons left at None register only if
            // AddKeyList is called directly.
            if (this.WindowTab != GTAWindowTab.None)
            {
                AddKeyList();
            }
        }

        /// <summary>
        /// 将当前的button加载到KeyHook集合中
        /// </summary>
        public void AddKeyList()
        {
            if (!string.IsNullOrWhiteSpace(this.KeyName))
            {
                // When NodeName is blank, the button's Content is converted to text and used as
                // the name.
                KeyHookBLL.Current.Addkey(this.WindowTab, this, string.IsNullOrWhiteSpace(this.NodeName) ? this.Content.ToString() : this.NodeName, this.KeyName, null);
            }
        }

        /// <summary>
        /// 触发点击事件
        /// </summary>
        public new void OnClick()
        {
            //手动触发点击事件
            base.OnClick();
        }

    }
}
