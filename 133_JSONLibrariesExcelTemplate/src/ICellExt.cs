/*
 * Turns an NPOI cell into text chosen by its cell type.
 */
using NPOI.SS.UserModel;
using System;

namespace JSON.Libraries.ExcelTemplate
{
    public static class ICellExt
    {
        public static String CellValue(this ICell cell)
        {
            switch (cell.CellType)
            {
                case CellType.Numeric:
                    {
                        // Dates are stored as numbers, so the date-format check picks date text or
                        // number text, both formatted with the current culture.
                        if (DateUtil.IsCellDateFormatted(cell))
                        {
                            return cell.DateCellValue.ToString();
                        }
                        else
                        {
                            return cell.NumericCellValue.ToString();
                        }
                    }

                case CellType.String:
                    return cell.StringCellValue;

                case CellType.Formula:
                    // Formula cells give the formula text, not its computed result.
                    return cell.CellFormula;

                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();

                case CellType.Error:
                    return cell.ErrorCellValue.ToString();
            }
            // Blank cells and any unmatched type give an empty string.
            return String.Empty;
        }
    }
}
