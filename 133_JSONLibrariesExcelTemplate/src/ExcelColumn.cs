/*
 * Describes one spreadsheet column: its title and data template, an NPOI cell type and styles,
 * optional head and bottom cells, a hyperlink, width and column index.
 */
using System;

	using NPOI.SS.UserModel;
	using NPOI.Util;
	using JSON.Libraries.ExcelTemplate.Engine;

namespace JSON.Libraries.ExcelTemplate
{
		public class ExcelColumn
		{
			/// <summary>
			/// Chains to the three-argument constructor, passing CellType.Unknown as the cell type.
			/// </summary>
			public ExcelColumn(String title, String dataTemplate)
				: this(title, dataTemplate, CellType.Unknown)
			{
			}
			
			public ExcelColumn(String title, String dataTemplate, CellType cellType)
			{
				Title = title;
				DataTemplate = dataTemplate;
				CellType = cellType;
			}
			
			public String Title { get; set; }
			
			public String DataTemplate { get; set; }
			/// <summary>
			/// Returns Title, so a column appears as its title text wherever it is converted to a
			/// string.
			/// </summary>
			public override String ToString()
			{
				return Title;
			}
			
			#region public properties
			/// <summary>
			/// Neither constructor sets any property in this region, so each stays null or zero
			/// until assigned.
			/// </summary>
			public ITemplate<Object> OwnTemplate { get; set; }
			public CellType CellType { get; set; }
			public ICellStyle CellStyle { get; set; }
			public ExcelCell BottomCell { get; set; }
			public ExcelCell HeadCell { get; set; }
			public ICellStyle TitleStyle { get; set; }
			public Hyperlink Hyperlink { get; set; }
			public int Width { get; set; }
			public int ColumnIndex { get; set; }
			
			public ICellStyle HeadCellNowStyle { get;set; }
			public ICellStyle TitleNowStyle { get;set; }
			public ICellStyle CellNowStyle { get;set; }
			public ICellStyle BottomCellNowStyle { get;set; }
			#endregion
		}
	
}
