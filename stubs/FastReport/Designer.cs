// Stand-in for the FastReport .NET designer (not served here): a plain window part that shows the
// report and a file menu; templates are loaded and saved as .frx files.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FastReport.Preview;

namespace FastReport.Design.StandardDesigner
{
    public class DesignerRibbonApplicationMenuButton
    {
        public ImageSource Image { get; set; }
        public string Text { get; set; }
        public object Parent { get; internal set; }
        public event EventHandler Click;

        internal void PerformClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class DesignerRibbonGroup
    {
        public DesignerRibbonGroup()
        {
            Items = new List<DesignerRibbonApplicationMenuButton>();
        }

        public List<DesignerRibbonApplicationMenuButton> Items { get; private set; }
    }

    public class DesignerRibbonTab
    {
        public DesignerRibbonTab()
        {
            Groups = new List<DesignerRibbonGroup>();
        }

        public List<DesignerRibbonGroup> Groups { get; private set; }
    }

    public class Designer : UserControl
    {
        private readonly Menu _menu = new Menu();
        private readonly DesignerRibbonTab _fileTab = new DesignerRibbonTab();
        protected DesignerRibbonApplicationMenuButton mainButton = new DesignerRibbonApplicationMenuButton { Text = "File" };
        protected DesignerRibbonApplicationMenuButton recentFiles = new DesignerRibbonApplicationMenuButton { Text = "Recent" };
        protected System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog { Filter = "Report (*.frx)|*.frx" };

        public Designer()
        {
            Preview = new PreviewControl();
            var panel = new DockPanel();
            DockPanel.SetDock(_menu, Dock.Top);
            panel.Children.Add(_menu);
            panel.Children.Add(Preview);
            base.Content = panel;
            Loaded += (s, e) =>
            {
                var window = Window.GetWindow(this);
                if (window != null) window.Closing += (ws, we) => OnClosing(we);
            };
        }

        public PreviewControl Preview { get; private set; }

        /// <summary>
        /// Nothing in this stub sets Modified to true; only Load resets it to false. FastReport's
        /// designer marks the report as modified when it is edited.
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>Builds the file menu: its group holds the recent files and what callers add.</summary>
        protected void InitMainMenu()
        {
            _fileTab.Groups.Clear();
            var group = new DesignerRibbonGroup();
            _fileTab.Groups.Add(group);
            recentFiles.Parent = _fileTab;
            var item = new MenuItem { Header = mainButton.Text };
            item.SubmenuOpened += (s, e) =>
            {
                item.Items.Clear();
                foreach (var b in group.Items)
                {
                    var button = b;
                    var mi = new MenuItem { Header = button.Text };
                    mi.Click += (ms, me) => button.PerformClick();
                    item.Items.Add(mi);
                }
            };
            item.Items.Add(new MenuItem());
            _menu.Items.Clear();
            _menu.Items.Add(item);
        }

        public void Load(string fileName)
        {
            var report = Preview.Report ?? new Report();
            report.Load(fileName);
            report.Prepare();
            Preview.Report = report;
            Modified = false;
        }

        public void SaveReport(string fileName)
        {
            Preview.Report.Save(fileName);
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
        }
    }
}
