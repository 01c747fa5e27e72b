/*
 * Edits one detail template kept in an XML file under the program folder. Every operation loads
 * the file fresh with LoadDocument, finds or changes elements by Guid through FindTemplate,
 * GetText and SetText, and writes back with Save, so no part of the file is held between calls.
 * The editor works on one HTML string holding a placeholder. Saving splits that string at the
 * placeholder into Header and Tail, and loading joins them back around it. _template is set by the
 * constructor or cleared by LoadAdd, and it decides whether SaveAdd, SetDefault and Delete act on
 * an existing template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 详情模板的编辑（Templates 窗口）。模板存于 TemplateSettingPath：
    /// &lt;Templates&gt;&lt;Template&gt;&lt;Name/&gt;&lt;Guid/&gt;&lt;Default/&gt;&lt;Header/&gt;&lt;Tail/&gt;&lt;/Template&gt;…，
    /// 模板的 HTML 以占位 [描述图片] 分为头部和尾部，导入时采集的描述图片放在占位处
    /// </summary>
    public class TemplateViewModel : PropertyChangedObject
    {
        /// <summary>
        /// 模板设置文件
        /// </summary>
        public static string TemplateSettingPath
        {
            get { return Path.Combine(AppUtility.ExecPath, "Capture", "CaptureXml", "DetailTemplates.xml"); }
        }

        /// <summary>
        /// Templates already known to the caller, used only for the duplicate-name check; it is
        /// never null after construction.
        /// </summary>
        private readonly List<DetailTemplateEntity> _existTemplates;
        /// <summary>
        /// The template being edited; null while adding.
        /// </summary>
        private DetailTemplateEntity _template;

        public TemplateViewModel(bool isAdd, List<DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null)
        {
            _existTemplates = listExistTemplates ?? new List<DetailTemplateEntity>();
            // An empty or missing template falls back to adding, so the editor always starts with
            // the placeholder.
            if (isAdd || template == null || template.IsEmpty)
            {
                LoadAdd();
            }
            else
            {
                _template = template;
                TemplateName = template.TemplateName;
                XmlElement element = FindTemplate(LoadDocument(), template.Guid);
                // Rebuilds the editor text: Header "<p>A</p>" and Tail "<p>B</p>" give
                // "<p>A</p>[描述图片]<p>B</p>". If the file no longer holds this Guid, the editor
                // starts empty.
                Html = element == null ? string.Empty : GetText(element, "Header") + ImageHtml() + GetText(element, "Tail");
            }
        }

        /// <summary>
        /// 描述图片占位的名称
        /// </summary>
        public string DetailsString
        {
            get { return "描述图片"; }
        }

        private string _templateName;
        public string TemplateName
        {
            get { return _templateName; }
            set
            {
                if (_templateName != value)
                {
                    _templateName = value;
                    OnPropertyChanged("TemplateName");
                }
            }
        }

        private string _html;
        /// <summary>
        /// 模板的 HTML
        /// </summary>
        public string Html
        {
            // Returns empty for null so that IndexOf and Replace on Html never receive null.
            get { return _html ?? string.Empty; }
            set
            {
                if (_html != value)
                {
                    _html = value;
                    OnPropertyChanged("Html");
                }
            }
        }

        /// <summary>
        /// 插入到模板中的描述图片占位
        /// </summary>
        public string ImageHtml()
        {
            return "[" + DetailsString + "]";
        }

        /// <summary>
        /// 预览：占位换成一张示意图片
        /// </summary>
        public string PreviewDetailHtml()
        {
            // Replaces every occurrence of the placeholder, not only the first.
            return Html.Replace(ImageHtml(), string.Format("<p>{0}</p>", DetailsString));
        }

        /// <summary>
        /// 开始新增一个模板
        /// </summary>
        public void LoadAdd()
        {
            _template = null;
            TemplateName = string.Empty;
            // A new template starts as the bare placeholder, which means an empty header and an
            // empty tail.
            Html = ImageHtml();
        }

        /// <summary>
        /// 保存（新增或修改）模板；名称为空、与其他模板重名或没有描述图片占位时不保存
        /// </summary>
        public bool SaveAdd()
        {
            if (string.IsNullOrWhiteSpace(TemplateName))
            {
                MessageBoxHelper.ShowMessage("请输入模板名称");
                return false;
            }
            // Names are compared with ordinal, case-sensitive equality. The template being edited
            // is excluded by Guid, so saving it under its own name passes.
            if (_existTemplates.Any(t => t.TemplateName == TemplateName && (_template == null || t.Guid != _template.Guid)))
            {
                MessageBoxHelper.ShowMessage("模板名称已存在");
                return false;
            }
            // Only the first placeholder splits the text. For "<p>A</p>[描述图片]<p>B</p>" the index
            // is 8, Header is "<p>A</p>" and Tail is "<p>B</p>"; any later placeholder stays
            // inside Tail.
            int index = Html.IndexOf(ImageHtml(), StringComparison.Ordinal);
            if (index < 0)
            {
                MessageBoxHelper.ShowMessage("请插入" + DetailsString);
                return false;
            }
            XmlDocument document = LoadDocument();
            XmlElement element = _template == null ? null : FindTemplate(document, _template.Guid);
            // There is no element when adding, or when the edited template was removed from the
            // file in the meantime. In either case a new element is appended with a fresh Guid and
            // marked as not default.
            if (element == null)
            {
                element = document.CreateElement("Template");
                document.DocumentElement.AppendChild(element);
                SetText(element, "Guid", Guid.NewGuid().ToString());
                SetText(element, "Default", "false");
            }
            SetText(element, "Name", TemplateName);
            SetText(element, "Header", Html.Substring(0, index));
            SetText(element, "Tail", Html.Substring(index + ImageHtml().Length));
            Save(document);
            return true;
        }

        /// <summary>
        /// 把当前模板设为默认模板
        /// </summary>
        public void SetDefault()
        {
            if (_template == null)
            {
                return;
            }
            XmlDocument document = LoadDocument();
            foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                // Sets "true" on the template whose Guid matches and "false" on every other one,
                // so one call also clears the previous default.
                SetText(element, "Default", GetText(element, "Guid") == _template.Guid ? "true" : "false");
            }
            Save(document);
        }

        /// <summary>
        /// 删除当前模板
        /// </summary>
        public void Delete()
        {
            if (_template == null)
            {
                return;
            }
            XmlDocument document = LoadDocument();
            XmlElement element = FindTemplate(document, _template.Guid);
            // When the Guid is not found, nothing is written.
            if (element != null)
            {
                document.DocumentElement.RemoveChild(element);
                Save(document);
            }
        }

        private static XmlDocument LoadDocument()
        {
            XmlDocument document = new XmlDocument();
            // A missing file yields an empty Templates root in memory; the file itself is created
            // only on Save.
            if (File.Exists(TemplateSettingPath))
            {
                document.Load(TemplateSettingPath);
            }
            else
            {
                document.AppendChild(document.CreateElement("Templates"));
            }
            return document;
        }

        private static void Save(XmlDocument document)
        {
            // XmlDocument.Save fails when the folder does not exist, so the folder is created
            // first; this does nothing when it is already there.
            Directory.CreateDirectory(Path.GetDirectoryName(TemplateSettingPath));
            document.Save(TemplateSettingPath);
        }

        private static XmlElement FindTemplate(XmlDocument document, string guid)
        {
            // Child elements without a Guid read as empty text, so they match only an empty guid.
            return document.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => GetText(e, "Guid") == guid);
        }

        private static string GetText(XmlElement element, string name)
        {
            // The indexer returns the first child element with that name, or null.
            XmlNode node = element[name];
            return node == null ? string.Empty : node.InnerText;
        }

        private static void SetText(XmlElement element, string name, string value)
        {
            XmlElement node = element[name];
            // A missing child is appended at the end, so the order of elements in the file follows
            // the order of their first write.
            if (node == null)
            {
                node = element.OwnerDocument.CreateElement(name);
                element.AppendChild(node);
            }
            node.InnerText = value;
        }
    }
}
