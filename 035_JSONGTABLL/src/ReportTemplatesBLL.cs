/*
 * Lists the .frx print templates of one folder per platform and category, keeping one
 * ReportTemplatesBLL per folder path in a static map that ignores case. Each instance fills an
 * observable collection when built and reloads it whenever its watcher sees an .frx file created,
 * deleted or renamed; the list is sorted by file name and always ends with the shared placeholder
 * ReportTemplate.Empty. Visibility comes from Hidden.txt in the same folder, read on every load
 * and rewritten by UpdateVisibleStatus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 一个打印模版（FastReport 的 .frx 文件）
    /// </summary>
    public class ReportTemplate
    {
        /// <summary>
        /// 列表末尾“更多模版下载”的占位项（不是文件）
        /// </summary>
        public static readonly ReportTemplate Empty = new ReportTemplate { ReportName = "更多模版下载", Location = "more", IsVisible = true };

        public ReportTemplate()
        { }

        /// <summary>
        /// 一个指定文件的模版（如采购单的 采购单.frx）
        /// </summary>
        public ReportTemplate(string reportFile, string reportName)
        {
            ReportFile = reportFile;
            ReportName = reportName;
            Location = Path.GetDirectoryName(reportFile);
            IsVisible = true;
        }

        public string ReportName { get; set; }

        public string ReportFile { get; set; }

        public string Location { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// True for the placeholder and for any template built with the parameterless constructor
        /// and no file set.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(ReportFile); }
        }
    }

    /// <summary>
    /// 某平台某类（如 Orders）的本地打印模版：Platforms\&lt;平台&gt;\PrintTemplates\&lt;类&gt;\*.frx，
    /// 隐藏的模版名记在同目录的 Hidden.txt 中
    /// </summary>
    public class ReportTemplatesBLL
    {
        private const string HiddenFile = "Hidden.txt";
        private static readonly Dictionary<string, ReportTemplatesBLL> _instances = new Dictionary<string, ReportTemplatesBLL>(StringComparer.OrdinalIgnoreCase);
        private readonly FileSystemWatcher _watcher;

        private ReportTemplatesBLL(string templatePath)
        {
            TemplatePath = templatePath;
            // The folder is created first because Directory.GetFiles and FileSystemWatcher both
            // throw on a missing directory.
            Directory.CreateDirectory(templatePath);
            ReportTemplates = new ObservableCollection<ReportTemplate>();
            // The first list is loaded before the watcher starts, so it does not depend on any
            // file event.
            Load();
            _watcher = new FileSystemWatcher(templatePath, "*.frx") { EnableRaisingEvents = true };
            // Watcher events are raised on a worker thread, and Load updates the collection
            // through ClearForThread and AddRangeForThread; Changed is not handled, so editing a
            // template's content does not reload the list.
            _watcher.Created += (s, e) => Load();
            _watcher.Deleted += (s, e) => Load();
            _watcher.Renamed += (s, e) => Load();
        }

        public static ReportTemplatesBLL EnsureInstance(ShopType shopType, string type)
        {
            // Example: ShopType.Ebay with type Orders gives
            // ExecPath\Platforms\Ebay\PrintTemplates\Orders.
            return Get(Path.Combine(AppUtility.ExecPath, "Platforms", shopType.ToString(), "PrintTemplates", type));
        }

        /// <summary>
        /// 多平台订单的模版
        /// </summary>
        public static ReportTemplatesBLL MsEnsureInstance(string type)
        {
            return Get(Path.Combine(AppUtility.ExecPath, "MsOrderTemplate", "Print", type));
        }

        public static ReportTemplatesBLL EnsureInstanceEbayOrders
        {
            get { return EnsureInstance(ShopType.Ebay, "Orders"); }
        }

        /// <summary>
        /// Paths that differ only in case share one instance; instances are never removed, so each
        /// folder's watcher lives as long as the process, and the lock makes callers on different
        /// threads get the same instance for one path.
        /// </summary>
        private static ReportTemplatesBLL Get(string templatePath)
        {
            lock (_instances)
            {
                ReportTemplatesBLL bll;
                if (!_instances.TryGetValue(templatePath, out bll))
                    _instances[templatePath] = bll = new ReportTemplatesBLL(templatePath);
                return bll;
            }
        }

        public string TemplatePath { get; private set; }

        /// <summary>
        /// 模版（按名称），最后是 ReportTemplate.Empty
        /// </summary>
        public ObservableCollection<ReportTemplate> ReportTemplates { get; private set; }

        private void Load()
        {
            // Hidden names are read on every load, so a reload after an .frx change picks up the
            // current Hidden.txt.
            var hidden = ReadHidden();
            var templates = Directory.GetFiles(TemplatePath, "*.frx")
                .OrderBy(f => f, StringComparer.CurrentCultureIgnoreCase)
                .Select(f => new ReportTemplate
                {
                    ReportName = Path.GetFileNameWithoutExtension(f),
                    ReportFile = f,
                    Location = TemplatePath,
                    IsVisible = !hidden.Contains(Path.GetFileNameWithoutExtension(f))
                })
                .Concat(new[] { ReportTemplate.Empty })
                .ToArray();
            // The collection is cleared and refilled rather than replaced, so anything bound to
            // ReportTemplates keeps the same object; between the two calls it is briefly empty.
            ReportTemplates.ClearForThread();
            ReportTemplates.AddRangeForThread(templates);
        }

        private HashSet<string> ReadHidden()
        {
            string file = Path.Combine(TemplatePath, HiddenFile);
            // Lines are matched to file names without extension, ignoring case; a missing file
            // means nothing is hidden.
            return new HashSet<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0], StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// 保存各模版是否显示
        /// </summary>
        public void UpdateVisibleStatus()
        {
            // Overwrites the file with one name per line for real templates that are not visible;
            // the placeholder is left out because IsEmpty is true for it, and writing the .txt
            // file does not trigger a reload since the watcher filters *.frx.
            File.WriteAllLines(Path.Combine(TemplatePath, HiddenFile),
                ReportTemplates.Where(t => !t.IsEmpty && !t.IsVisible).Select(t => t.ReportName));
        }
    }
}
