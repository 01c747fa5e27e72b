/*
 * View model of the size-template edit dialog. It starts with an empty standard template, or loads
 * an existing one in the background and, when copying, clears its id and renames it. The size
 * table is edited as text in TableText, one line per row with Tab- or comma-separated cells, and
 * each set re-parses that text into SizeTemplateInfo.Table. PreviewData checks the table through
 * the template's own error lookup, and Save stores the template and keeps the id the server
 * returns.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GTA.Collect.Model.SizeTempalte;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 添加、编辑或复制一个尺码模板（EditSizeTemplate）：尺码表按行编辑，格之间用 Tab 或逗号分开，首行为表头
    /// </summary>
    public class SizeTemplateViewModel : ProcessViewModelBase
    {
        public SizeTemplateViewModel(SizeTemplateListModel sizeTemplate = null, bool isCopy = false)
        {
            SizeTemplateInfo = new SizeTemplateInfo { TemplateStyle = SizeTemplateStyle.Standard };
            if (sizeTemplate == null)
                return;

            IsWaiting = true;
            WaitMessage = "正在加载数据，请稍后...";
            ThreadProxy.Execute(() =>
            {
                var template = ApiClient.GetSizeTemplateClient().GetById(sizeTemplate.TemplateId);
                if (template != null && isCopy)
                {
                    // the copy is saved as a new template
                    template.TemplateId = 0;
                    template.TemplateName = template.TemplateName + " - 复制";
                }
                return template;
            }, result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                if (result.Result is SizeTemplateInfo template)
                {
                    SizeTemplateInfo = template;
                    // Writes the field, not TableText, so the loaded table is shown as
                    // Tab-separated lines without being re-parsed back into the table it came
                    // from.
                    _tableText = string.Join(Environment.NewLine, (template.Table ?? new System.Collections.Generic.List<System.Collections.Generic.List<string>>()).Select(row => string.Join("\t", row)));
                    OnPropertyChanged("TableText");
                }
            });
        }

        private SizeTemplateInfo _sizeTemplateInfo;
        public SizeTemplateInfo SizeTemplateInfo
        {
            get { return _sizeTemplateInfo; }
            private set
            {
                _sizeTemplateInfo = value;
                OnPropertyChanged("SizeTemplateInfo");
            }
        }

        private string _tableText;
        /// <summary>
        /// 尺码表的文本：一行一个尺码（首行为表头），格之间用 Tab 或逗号分开
        /// </summary>
        public string TableText
        {
            get { return _tableText; }
            set
            {
                _tableText = value;
                // Blank lines are dropped and cells trimmed; for example, "S, 80" and "S\t80" both
                // give the row [S, 80]. A comma inside a cell always splits it.
                SizeTemplateInfo.Table = (value ?? string.Empty)
                    .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(line => !string.IsNullOrWhiteSpace(line))
                    .Select(line => line.Split('\t', ',').Select(cell => cell.Trim()).ToList())
                    .ToList();
                OnPropertyChanged("TableText");
            }
        }

        public string Error
        {
            // Only a blank table text is reported as an error.
            get { return string.IsNullOrWhiteSpace(TableText) ? "请填写尺码表" : null; }
        }

        /// <summary>
        /// 预览用的模板（尺码表有误时为空，并提示）
        /// </summary>
        public SizeTemplateInfo PreviewData()
        {
            var error = SizeTemplateInfo["Table"];
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxHelper.ShowMessage(error);
                return null;
            }
            return SizeTemplateInfo;
        }

        /// <summary>
        /// 保存到服务器，新模板取得编号
        /// </summary>
        public bool Save()
        {
            SizeTemplateInfo.TemplateId = ApiClient.GetSizeTemplateClient().Save(SizeTemplateInfo);
            // A returned id of zero or less counts as a failed save.
            return SizeTemplateInfo.TemplateId > 0;
        }
    }
}
