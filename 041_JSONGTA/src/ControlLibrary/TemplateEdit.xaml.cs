using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using TemplateInfo = JSON.GTA.ControlLibrary.Message.TemplateInfo;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The editor of the message templates (017 MessageTemplate; SendMessage2 offers them): the
    /// member's 站内信 templates on the program's server (MsgTemplateBLL), one edited at a time; the
    /// templates saved before in the shop's folder (SavePath, *.dat) are uploaded through the
    /// window's UploadClick. The templates the user ticks in the list are hidden from the send
    /// windows: their SeqIds are kept in a local setting (GetTemplateSetting).
    /// </summary>
    public partial class TemplateEdit : UserControl
    {
        /// <summary>
        /// One entry of the list: the template (Value) and whether it has unsaved edits
        /// </summary>
        public class TemplateEditItem
        {
            public TemplateEditItem(object value)
            {
                Value = value;
                var notify = value as INotifyPropertyChanged;
                if (notify != null)
                    notify.PropertyChanged += (s, e) => IsUpdated = true;
            }

            public object Value { get; private set; }

            public bool IsUpdated { get; set; }
        }

        public TemplateEdit()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
                ThreadProxy.Execute(LoadItemsSource, LoadCallback);
        }

        public event EventHandler UploadClick;

        public event EventHandler SaveCloseClick;

        /// <summary>
        /// The shop's folder of locally saved templates
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// Everything edited has been saved (the upload asks no more)
        /// </summary>
        public bool IsUpLoad { get; set; }

        public TemplateEditItem CurrentItem
        {
            get { return list.SelectedItem as TemplateEditItem; }
        }

        private List<TemplateEditItem> Items
        {
            get { return (list.ItemsSource as IEnumerable<TemplateEditItem> ?? new TemplateEditItem[0]).ToList(); }
        }

        /// <summary>
        /// The member's message templates on the server
        /// </summary>
        public static TemplateEditItem[] LoadItemsSource()
        {
            return new MsgTemplateBLL().RefreshMesTemplateFoType(MsgTemplateType.TEMPLATE_TYPE_1)
                .Select(t => new TemplateEditItem(new TemplateInfo { SeqId = t.SeqId, Title = t.Title, Content = t.Content }))
                .ToArray();
        }

        /// <summary>
        /// The templates saved as files (*.dat, binary) in a folder, of the given type
        /// </summary>
        public static TemplateEditItem[] LoadItemsSource(string path, Type type)
        {
            var items = new List<TemplateEditItem>();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return items.ToArray();
            foreach (var file in Directory.GetFiles(path, "*.dat"))
            {
                using (var stream = File.OpenRead(file))
                {
                    object value = new BinaryFormatter().Deserialize(stream);
                    if (type == null || type.IsInstanceOfType(value))
                        items.Add(new TemplateEditItem(value));
                }
            }
            return items.ToArray();
        }

        public void LoadCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            list.ItemsSource = result.Result as TemplateEditItem[];
        }

        /// <summary>
        /// Saves the template on the server (a new one gets its SeqId)
        /// </summary>
        public void Save(TemplateEditItem item)
        {
            var template = item.Value as TemplateInfo;
            if (template == null)
                return;
            var entity = new MemberMsgTemplate { SeqId = template.SeqId, Title = template.Title, Content = template.Content, MType = MsgTemplateType.TEMPLATE_TYPE_1 };
            new MsgTemplateBLL().SetMsgTemplate(entity);
            template.SeqId = entity.SeqId;
            item.IsUpdated = false;
            IsUpLoad = !Items.Any(i => i.IsUpdated);
        }

        private static string SettingFile
        {
            get { return Path.Combine(AppUtility.DataPath, "MsgTemplateSetting.txt"); }
        }

        /// <summary>
        /// The templates hidden from the send windows (SeqId, as "SeqId=false" lines)
        /// </summary>
        public static Dictionary<int, bool> GetTemplateSetting()
        {
            var setting = new Dictionary<int, bool>();
            if (!File.Exists(SettingFile))
                return setting;
            foreach (var line in File.ReadAllLines(SettingFile))
            {
                var parts = line.Split('=');
                int seqId;
                bool value;
                if (parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out seqId) && bool.TryParse(parts[1], out value))
                    setting[seqId] = value;
            }
            return setting;
        }

        /// <summary>
        /// Ticking a template hides it from the send windows; ticking it again shows it
        /// </summary>
        public static void SettingSource(TemplateInfo template)
        {
            if (template == null)
                return;
            lock (typeof(TemplateEdit))
            {
                var setting = GetTemplateSetting();
                if (!setting.Remove(template.SeqId))
                    setting[template.SeqId] = false;
                Directory.CreateDirectory(Path.GetDirectoryName(SettingFile));
                File.WriteAllLines(SettingFile, setting.Select(s => string.Format(CultureInfo.InvariantCulture, "{0}={1}", s.Key, s.Value)).ToArray());
            }
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            editor.DataContext = CurrentItem;
            editor.IsEnabled = CurrentItem != null;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            var items = Items;
            var item = new TemplateEditItem(new TemplateInfo()) { IsUpdated = true };
            items.Add(item);
            list.ItemsSource = items.ToArray();
            list.SelectedItem = item;
            IsUpLoad = false;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var item = CurrentItem;
            if (item == null || !MessageBoxHelper.Confirm("确定删除选中的模板？"))
                return;
            var template = item.Value as TemplateInfo;
            if (template != null && template.SeqId > 0 && !new MsgTemplateBLL().DeleteTemplate(template.SeqId))
                return;
            list.ItemsSource = Items.Where(i => i != item).ToArray();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var item = CurrentItem;
            if (item == null)
                return;
            var error = (item.Value as IDataErrorInfo)?.Error;
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBoxHelper.ShowMessage(error);
                return;
            }
            ThreadProxy.Execute(Save, item, r =>
            {
                if (r.HasError)
                    MessageBoxHelper.ShowMessage(r.Error.Message);
            });
        }

        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            UploadClick?.Invoke(this, EventArgs.Empty);
        }

        private void SaveClose_Click(object sender, RoutedEventArgs e)
        {
            SaveCloseClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
