/*
 * Keeps one shared registry of functions triggered by shortcut keys. Windows register menu items,
 * buttons or other senders per tab, and each function's key comes from the saved settings or a
 * default. The main window passes each key press to OnKeyHookEvent, which checks it against every
 * registered key text through IsMatch. A match clicks the sender, or raises KeyHookSpecialEvent
 * for senders that are neither menu items nor buttons. The node list is locked on every read and
 * write, and readers get a copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 快捷键：各窗口登记可触发的功能（Addkey），主窗体把按键交给 OnKeyHookEvent。
    /// 功能名对应的快捷键保存在设置文件 KeyHook.xml 中（功能名=快捷键，如 Ctrl+F1）。
    /// </summary>
    public class KeyHookBLL
    {
        public delegate void KeyHookEventHandler(GTAKeyHookNode sender, KeyEventArgs e);

        private const string SettingFileName = "KeyHook.xml";

        private static readonly KeyHookBLL _current = new KeyHookBLL();

        private readonly List<GTAKeyHookNode> _nodes = new List<GTAKeyHookNode>();

        public static KeyHookBLL Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 主窗体当前选中的标签
        /// </summary>
        public static GTAWindowTab SelectTab { get; set; }

        /// <summary>
        /// 快捷键触发的功能不是按键或菜单项时，由登记它的窗口处理
        /// </summary>
        public event KeyHookEventHandler KeyHookSpecialEvent;

        /// <summary>
        /// 已登记的功能
        /// </summary>
        public IEnumerable<GTAKeyHookNode> Nodes
        {
            // Returns a copy taken under the lock, so handlers fired while iterating can call
            // Addkey without changing the collection being walked.
            get { lock (_nodes) { return _nodes.ToArray(); } }
        }

        /// <summary>
        /// 登记功能；同一标签下同名功能再登记时替换旧的
        /// </summary>
        /// <param name="defaultKey">没有保存的快捷键时使用的快捷键</param>
        public void Addkey(GTAWindowTab tab, object sender, string describe, string functionName, string defaultKey = null)
        {
            if (string.IsNullOrWhiteSpace(functionName))
            {
                return;
            }
            string key;
            // The settings file is read on every registration. A saved key overrides defaultKey;
            // with neither, the node gets a null key, which IsMatch never matches.
            if (!AppUtility.ReadDictionaryForSetting(SettingFileName).TryGetValue(functionName, out key))
            {
                key = defaultKey;
            }
            lock (_nodes)
            {
                // Removing first keeps one node per tab and function name, so a second
                // registration replaces the earlier sender instead of both firing.
                _nodes.RemoveAll(n => n.GTATab == tab && n.FunctionName == functionName);
                _nodes.Add(new GTAKeyHookNode { GTATab = tab, Sender = sender, Describe = describe, FunctionName = functionName, Key = key });
            }
        }

        /// <summary>
        /// 登记一组菜单项（含子项）；子项的说明和功能名接在父项之后
        /// </summary>
        public void AddKeyList(GTAWindowTab tab, IEnumerable items, string pDescribe = "", string pKeyName = "")
        {
            // Example: a ShortcutKeyMenuItem "File" with KeyName "F" holding an "Open" item with
            // KeyName "O" registers "File" under "F" and "File->Open" under "FO". Items without a
            // KeyName register nothing but still pass their header down as a prefix.
            foreach (var item in items.OfType<MenuItem>())
            {
                string describe = pDescribe + Convert.ToString(item.Header);
                string keyName = pKeyName;
                var keyItem = item as ShortcutKeyMenuItem;
                if (keyItem != null && !string.IsNullOrWhiteSpace(keyItem.KeyName))
                {
                    keyName += keyItem.KeyName;
                    if (!string.IsNullOrWhiteSpace(keyItem.NodeName))
                    {
                        describe = pDescribe + keyItem.NodeName;
                    }
                    Addkey(tab, item, describe, keyName);
                }
                if (item.HasItems)
                {
                    AddKeyList(tab, item.Items, describe + "->", keyName);
                }
            }
        }

        /// <summary>
        /// 按键：找到快捷键相同的功能并触发
        /// </summary>
        public void OnKeyHookEvent(KeyEventArgs e)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Every matching node fires, not only the first.
            foreach (var node in Nodes)
            {
                if (!IsMatch(node.Key, key, Keyboard.Modifiers))
                {
                    continue;
                }
                if (node.Sender is ShortcutKeyMenuItem)
                {
                    ((ShortcutKeyMenuItem)node.Sender).OnClick();
                }
                else if (node.Sender is ShortcutKeyButton)
                {
                    ((ShortcutKeyButton)node.Sender).OnClick();
                }
                else if (node.Sender is MenuItem)
                {
                    ((MenuItem)node.Sender).RaiseEvent(new System.Windows.RoutedEventArgs(MenuItem.ClickEvent));
                }
                else
                {
                    var handler = KeyHookSpecialEvent;
                    if (handler != null)
                    {
                        handler(node, e);
                    }
                }
                // The press is marked handled only when at least one node matched.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 快捷键文字（如 "Ctrl+Shift+F1"）与按下的键是否相同
        /// </summary>
        public static bool IsMatch(string keyText, Key key, ModifierKeys modifiers)
        {
            if (string.IsNullOrWhiteSpace(keyText))
            {
                return false;
            }
            try
            {
                // "Ctrl+Shift+F1" parses to F1 with Control and Shift. Modifiers must be equal, so
                // a press of Ctrl+F1 does not match it.
                var gesture = (KeyGesture)new KeyGestureConverter().ConvertFromInvariantString(keyText);
                return gesture.Key == key && gesture.Modifiers == modifiers;
            }
            catch (NotSupportedException)
            {
                // A single key without modifier (such as "F1" or "A") is no valid KeyGesture.
                Key single;
                // The key name is read case-insensitively, e.g. "f5" matches Key.F5, and only
                // while no modifier is held.
                return modifiers == ModifierKeys.None && Enum.TryParse(keyText, true, out single) && single == key;
            }
        }
    }
}
