/*
 * Bundles one cell's data template text with its NPOI cell type and cell style, and carries an
 * optional template object.
 */
using System;

	using NPOI.SS.UserModel;
	using NPOI.Util;
	using JSON.Libraries.ExcelTemplate.Engine;

namespace JSON.Libraries.ExcelTemplate
{
		public class ExcelCell
		{
			public String DataTemplate;
			public CellType cellType;
			public ICellStyle iCellStyle;
			
			public ExcelCell(String dateTemplate, CellType cellType, ICellStyle iCellStyle)
			{
				this.DataTemplate = dateTemplate;
				this.cellType = cellType;
				this.iCellStyle = iCellStyle;
			}
			
			/// <summary>
			/// The constructor does not set this, so it is null until assigned.
			/// </summary>
			public ITemplate<Object> OwnTemplate { get; set; }
		}
	
}
