/*
 * Adds pinning to context menus. The template of each CustomMenuItem can host an identification
 * button that pins the item to the top of its ContextMenu, by inserting a copy and a separator at
 * index 0, or unpins it again. Pinned entries are saved as header lines in a text file named after
 * the ContextMenu's Tag, under the settings folder. Submenu items are saved as "Parent:Child".
 * ContextMenu_Opened reads that file and rebuilds the pinned copies, and ContextMenu_Closed
 * removes them, so the pinned section is recreated each time the menu opens. SourceMenuItem and
 * NewMenuItem link each copy to its source, and IsTop marks pinned state.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Shell;
#endregion

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Declares the part the template must supply for the pin button. Without it, OnApplyTemplate
    /// attaches no handler.
    /// </summary>
    [TemplatePart(Name = Elementidentification, Type = typeof(ImageButton))]
    public class CustomMenuItem : MenuItem
    {
        private const string Elementidentification = "identification";

        /// <summary>
        /// On a pinned copy, the original item that clicks are forwarded to. It is set only by
        /// NewInitialize.
        /// </summary>
        public CustomMenuItem SourceMenuItem;
        /// <summary>
        /// On an original item, the copy most recently created from it by NewInitialize.
        /// </summary>
        public CustomMenuItem NewMenuItem;
        /// <summary>
        /// Maximum length of a copy's header before it is cut. It is static, so one value applies
        /// to every menu.
        /// </summary>
        public static int Characters = 16;

        static CustomMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomMenuItem), new FrameworkPropertyMetadata(typeof(CustomMenuItem)));
        }

        public override void OnApplyTemplate()
        {
            // Detaches from the previous part first, so re-applying the template does not leave
            // two Click handlers.
            if (_identification != null)
            {
                _identification.Click -= Identification_Click;
            }

            _identification = GetTemplateChild(Elementidentification) as ImageButton;

            if (_identification != null)
            {
                _identification.Click += Identification_Click;
            }
        }

        /// <summary>
        /// Builds the pinned copy of item. For a submenu item the header becomes "Parent - Child",
        /// cut to Characters-1 characters plus "..." when it is too long. With Characters at 16,
        /// "Orders - Export all" (19 characters) becomes "Orders - Export...". Tag, ToolTip,
        /// CommandParameter, IsEnabled and IsChecked are copied once and are not kept in sync.
        /// </summary>
        public static CustomMenuItem NewInitialize(CustomMenuItem item)
        {
            var customMenuItem = new CustomMenuItem();
            customMenuItem.Header = item.Header;
            if (item.Parent is MenuItem)
            {
                var menu = item.Parent as MenuItem;
                customMenuItem.Header = $"{menu.Header.ToString()} - {item.Header}";
                if (customMenuItem.Header.ToString().Length > Characters)
                {
                    customMenuItem.Header = customMenuItem.Header.ToString().Substring(0, Characters - 1) + "...";
                }
            }
            customMenuItem.Tag = item.Tag;
            customMenuItem.ToolTip = item.ToolTip;
            customMenuItem.CommandParameter = item.CommandParameter;
            customMenuItem.IsEnabled = item.IsEnabled;
            customMenuItem.IsChecked = item.IsChecked;
            customMenuItem.SourceMenuItem = item;
            // The source gets IsTop null and the copy gets true. Callers that need a submenu
            // source marked as pinned set it again afterwards.
            item.IsTop = null;
            customMenuItem.IsTop = true;
            customMenuItem.Click += (a, b) =>
            {
                // Clicking the copy invokes the source through its automation peer, so the
                // source's own Click and Command run as if it had been clicked.
                IInvokeProvider peer = new MenuItemAutomationPeer(item).GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                if (peer != null)
                {
                    peer.Invoke();
                }
            };
            item.NewMenuItem = customMenuItem;
            return customMenuItem;
        }

        private void Identification_Click(object sender, RoutedEventArgs e)
        {
            // The button's TemplatedParent is the menu item that owns it. The ContextMenu is found
            // by walking up Parent links, and its Tag names the settings file.
            FrameworkElement element = sender as FrameworkElement;
            ContextMenu contextMenu = GetContextMenu(element.TemplatedParent);
            string path = Path.Combine(AppUtility.SettingsPath, "MenuItem_Identification");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string identificationPath = Path.Combine(path, $"{contextMenu.Tag}.txt");
            if (element.TemplatedParent is CustomMenuItem)
            {
                var customMenuitem = element.TemplatedParent as CustomMenuItem;
                var header = customMenuitem.Header.ToString();
                var list = new List<string>();
                // Loads the current pin list so the file can be rewritten with this change added
                // or removed.
                if (File.Exists(identificationPath))
                {
                    list.AddRange(File.ReadLines(identificationPath));
                }
                // Not pinned yet, so pin it. The saved header is "Parent:Child" for submenu items,
                // which lets ContextMenu_Opened find them again.
                if (IsTop == false)
                {
                    if (customMenuitem.Parent is MenuItem)
                    {
                        var menu = customMenuitem.Parent as MenuItem;
                        header = $"{menu.Header.ToString()}:{header}";
                    }
                    // A separator is inserted only when index 0 is not already a pinned copy, so a
                    // single separator divides all pinned copies from the rest of the menu.
                    if (contextMenu.Items[0] is CustomMenuItem && (contextMenu.Items[0] as CustomMenuItem).IsTop == true)
                    {

                    }
                    else
                    {
                        contextMenu.Items.Insert(0, new Separator());
                    }
                    customMenuitem.IsTop = true;
                    var menuItem = NewInitialize(customMenuitem);
                    // NewInitialize has just set the source's IsTop to null. Submenu sources are
                    // marked true again, while top-level sources stay null.
                    if (customMenuitem.Parent is MenuItem)
                    {
                        customMenuitem.IsTop = true;
                    }
                    contextMenu.Items.Insert(0, menuItem);
                    list.Add(header);
                }
                else
                {
                    // Already pinned, so unpin it. If this item is a copy, its source is reset and
                    // the copy removed. If it is the source, it is reset and its copy removed.
                    // Either way the header is rebuilt in "Parent:Child" form to match the saved
                    // line.
                    if (IsTop == true)
                    {
                        if (SourceMenuItem != null)
                        {
                            SourceMenuItem.IsTop = false;
                            if (SourceMenuItem.Parent is MenuItem)
                            {
                                var menu = SourceMenuItem.Parent as MenuItem;
                                header = $"{menu.Header.ToString()}:{SourceMenuItem.Header.ToString()}";
                            }
                            contextMenu.Items.Remove(this);
                        }
                        else
                        {
                            IsTop = false;
                            if (customMenuitem.Parent is MenuItem)
                            {
                                var menu = customMenuitem.Parent as MenuItem;
                                header = $"{menu.Header.ToString()}:{header}";
                            }
                            contextMenu.Items.Remove(NewMenuItem);
                        }

                        // Drops the separator once it reaches index 0, which happens when no
                        // pinned copies remain above it.
                        if (contextMenu.Items[0] is Separator)
                        {
                            contextMenu.Items.RemoveAt(0);
                        }
                        if (list.IsEmptyAndGreaterThanZero())
                        {
                            // List.Remove deletes only the first matching line.
                            list.Remove(header);
                        }
                    }
                }
                // Rewrites the whole file with the updated list.
                File.WriteAllLines(identificationPath, list);
            }
        }

        private ImageButton _identification;

        /// <summary>
        /// Follows Parent recursively until it reaches a ContextMenu, so the argument must sit
        /// inside one.
        /// </summary>
        public ContextMenu GetContextMenu(DependencyObject dependency)
        {
            return dependency is ContextMenu ? dependency as ContextMenu : GetContextMenu((dependency as FrameworkElement).Parent);
        }

        /// <summary>
        /// Pin state. It is false by default for unpinned items, true for pinned copies and for
        /// pinned sources inside submenus, and null for pinned top-level sources.
        /// </summary>
        public bool? IsTop
        {

            get
            {
                return (bool?)GetValue(IsTopProperty);
            }
            set
            {
                SetValue(IsTopProperty, value);
            }
        }

        public static readonly DependencyProperty IsTopProperty = DependencyProperty.Register("IsTop", typeof(bool?), typeof(CustomMenuItem), new UIPropertyMetadata(false));

        /// <summary>
        /// Rebuilds the pinned copies when the menu opens. Top-level CustomMenuItems are matched by
        /// their plain header. Submenu items are matched through ChildrenAdd using "Parent:Child".
        /// Saved lines with no matching item are ignored.
        /// </summary>
        public static void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            string path = Path.Combine(AppUtility.SettingsPath, "MenuItem_Identification");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string identificationPath = Path.Combine(path, $"{contextMenu.Tag}.txt");
            if (File.Exists(identificationPath))
            {
                string[] settings = File.ReadAllLines(identificationPath);
                var IdentificationList = new List<CustomMenuItem>();
                if (settings.IsEmptyAndGreaterThanZero())
                {
                    var newList = new List<CustomMenuItem>();
                    foreach (var item in contextMenu.Items)
                    {
                        if (item is CustomMenuItem)
                        {
                            var param = item as CustomMenuItem;
                            IdentificationList.Add(param);
                        }
                        else if (item is MenuItem)
                        {
                            var param = item as MenuItem;
                            if (param.Items?.Count > 0)
                            {
                                ChildrenAdd(param, settings, newList);
                            }
                        }
                    }
                    foreach (var setting in settings)
                    {
                        var menuItem = IdentificationList.FirstOrDefault(o => o.Header.ToString() == setting);
                        if (menuItem != null)
                        {
                            newList.Add(menuItem);
                        }
                    }
                    if (newList.IsEmptyAndGreaterThanZero())
                    {
                        // Rebuilds only when none of the matched items already has IsTop true.
                        if (newList.FirstOrDefault(o => o.IsTop == true) == null)
                        {
                            contextMenu.Items.Insert(0, new Separator());
                            // Each saved line inserts its copy at index 0, so items show in
                            // reverse file order. For example, lines "A" then "B:C" give the B-C
                            // copy, then the A copy, then the separator.
                            foreach (var item in settings)
                            {
                                if (!string.IsNullOrWhiteSpace(item) && newList.FirstOrDefault(o => ConvertHeader(o) == item) != null)
                                {
                                    var newMenuItem = NewInitialize(newList.FirstOrDefault(o => ConvertHeader(o) == item));
                                    if (newList.FirstOrDefault(o => ConvertHeader(o) == item).Parent is MenuItem)
                                    {
                                        newList.FirstOrDefault(o => ConvertHeader(o) == item).IsTop = true;
                                    }
                                    contextMenu.Items.Insert(0, newMenuItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key used in the settings file: "Parent:Child" for an item in a submenu,
        /// otherwise the header alone.
        /// </summary>
        public static string ConvertHeader(CustomMenuItem menuItem)
        {
            if (menuItem.Parent is MenuItem)
            {
                var parent = menuItem.Parent as MenuItem;
                var header = $"{parent.Header.ToString()}:{menuItem.Header.ToString()}";
                return header;
            }
            return menuItem.Header.ToString();
        }

        /// <summary>
        /// Adds to the given list each CustomMenuItem directly under oldMenuItem whose
        /// "Parent:Child" key matches a setting, in settings order. Deeper submenus are searched
        /// recursively, each keyed by its own immediate parent.
        /// </summary>
        public static void ChildrenAdd(MenuItem oldMenuItem, string[] settings, List<CustomMenuItem> IdentificationList)
        {
            var newList = new List<CustomMenuItem>();
            foreach (var item in oldMenuItem.Items)
            {
                if (item is CustomMenuItem)
                {
                    var param = item as CustomMenuItem;
                    newList.Add(param);
                }
                else if (item is MenuItem)
                {
                    var param = item as MenuItem;
                    if (param.Items?.Count > 0)
                    {
                        ChildrenAdd(param, settings, IdentificationList);
                    }
                }
            }
            foreach (var setting in settings)
            {
                var menuItem = newList.FirstOrDefault(o => $"{oldMenuItem.Header.ToString()}:{o.Header.ToString()}" == setting);
                if (menuItem != null)
                {
                    IdentificationList.Add(menuItem);
                }
            }
        }

        public static void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            var contextMenuItems = new List<CustomMenuItem>();
            // Items are collected first because the Items collection cannot be changed while it is
            // being enumerated.
            foreach (var item in contextMenu.Items)
            {
                if (item is CustomMenuItem)
                {
                    contextMenuItems.Add(item as CustomMenuItem);
                }
            }
            foreach (var item in contextMenuItems)
            {
                // Removes each pinned copy and clears its source's pin flag, so the next Opened
                // rebuilds the section from the file.
                if (item.IsTop == true)
                {
                    contextMenu.Items.Remove(item);
                    item.SourceMenuItem.IsTop = false;
                }
            }
            // Removes the separator left at index 0.
            if (contextMenu.Items[0] is Separator)
            {
                contextMenu.Items.RemoveAt(0);
            }
        }

        /// <summary>
        /// Applies the same removal as ContextMenu_Closed to a submenu and, recursively, to its
        /// nested submenus.
        /// </summary>
        public static void ChildrenRemove(MenuItem oldMenuItem)
        {
            var menuItems = new List<CustomMenuItem>();
            foreach (var item in oldMenuItem.Items)
            {
                if (item is CustomMenuItem)
                {
                    menuItems.Add(item as CustomMenuItem);
                }
                else if (item is MenuItem)
                {
                    var param = item as MenuItem;
                    if (param.Items?.Count > 0)
                    {
                        ChildrenRemove(param);
                    }
                }
            }
            foreach (var item in menuItems)
            {
                if (item.IsTop == true)
                {
                    oldMenuItem.Items.Remove(item);
                    item.SourceMenuItem.IsTop = false;
                }
            }
            if (oldMenuItem.Items[0] is Separator)
            {
                oldMenuItem.Items.RemoveAt(0);
            }
        }

    }
}
