/*
 * Handles a member's size templates and talks to the SizeTemplate service through
 * SizeTemplateClient. GetList returns light list items, and GetById returns a full
 * SizeTemplateInfo. The table of a SizeTemplateInfo is checked through IDataErrorInfo before Save
 * sends it back, and Save returns the template number. Data moves both ways as these plain
 * objects, and the client keeps no state beyond its member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract.Client;

namespace GTA.Collect.Model.SizeTempalte
{
    /// <summary>
    /// 尺码模板的样式
    /// </summary>
    public enum SizeTemplateStyle
    {
        Standard = 0,
        SizeChart = 1,
        Custom = 2,
        AliSizeChart = 3,
        ShopeeMasterSizeChart = 4,
    }

    /// <summary>
    /// 尺码模板列表中的一项
    /// </summary>
    public class SizeTemplateListModel
    {
        public long TemplateId { get; set; }

        public string TemplateName { get; set; }

        public SizeTemplateStyle TemplateStyle { get; set; }

        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Returns the name, so a bound list or combo box shows each template by its name.
        /// </summary>
        public override string ToString()
        {
            return TemplateName;
        }
    }

    /// <summary>
    /// 一个尺码模板：名称、样式、单位和尺码表（Table 的第一行是表头，其后每行一个尺码，每行的格数与表头相同）
    /// </summary>
    public class SizeTemplateInfo : IDataErrorInfo
    {
        /// <summary>
        /// A new template starts in centimetres with an empty table, which fails the Table check
        /// until a header row and a size row are added.
        /// </summary>
        public SizeTemplateInfo()
        {
            Unit = "cm";
            Table = new List<List<string>>();
        }

        public long TemplateId { get; set; }

        public string TemplateName { get; set; }

        public SizeTemplateStyle TemplateStyle { get; set; }

        public string Unit { get; set; }

        public List<List<string>> Table { get; set; }

        public DateTime UpdateTime { get; set; }

        public string Error
        {
            get
            {
                // Joins the messages of both checked columns with new lines and skips the empty
                // ones; an empty string means the template passed every check.
                return string.Join(Environment.NewLine, new[] { this["TemplateName"], this["Table"] }.Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Returns null for a valid value and for any column that is not listed here.
                switch (columnName)
                {
                    case "TemplateName":
                        return string.IsNullOrWhiteSpace(TemplateName) ? "请输入模板名称" : null;
                    case "Table":
                        // Example: a header of Size and Chest with a row of S and 90 passes. A
                        // table with only a header, or a header of one cell, fails here. A null
                        // table fails here as well.
                        if (Table == null || Table.Count < 2 || Table[0].Count < 2)
                            return "尺码表至少要有表头和一个尺码，每行至少两格";
                        // The header is compared with itself too, so only the other rows can fail;
                        // under a two-cell header, a row that holds only M fails.
                        if (Table.Any(row => row.Count != Table[0].Count))
                            return "尺码表每行的格数要与表头相同";
                        return null;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// 会员的尺码模板（程序自身服务的 SizeTemplate 服务）
    /// </summary>
    public class SizeTemplateClient : ApiClientBase
    {
        public SizeTemplateClient(JSON.GTA.API.Contract.MemberInfo member)
            : base("SizeTemplate", member)
        { }

        public List<SizeTemplateListModel> GetList()
        {
            // A null reply becomes an empty list, so callers can loop over the result without
            // checking it.
            return Invoke<List<SizeTemplateListModel>>("GetList") ?? new List<SizeTemplateListModel>();
        }

        public SizeTemplateInfo GetById(long templateId)
        {
            return Invoke<SizeTemplateInfo>("GetById", new { templateId });
        }

        /// <summary>
        /// 保存（TemplateId 为 0 时新增），返回模板编号
        /// </summary>
        public long Save(SizeTemplateInfo template)
        {
            return Invoke<long>("Save", new { template });
        }

        public bool Delete(long templateId)
        {
            return Invoke<bool>("Delete", new { templateId });
        }
    }
}
