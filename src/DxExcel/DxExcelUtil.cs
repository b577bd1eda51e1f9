using System;
using System.Globalization;
using System.IO;
using ClosedXML.Excel;

namespace Calvirix.Hipaa.App.DxExcel
{
    static class DxExcelUtil
    {
        /// <summary>
        /// Used cells of a column of the first sheet get the number format; number text becomes a number.
        /// </summary>
        public static void SetFormula4ConsoliPlex(string file, int column, string format)
        {
            Edit(file, 0, ws =>
            {
                foreach (IXLCell cell in ws.Column(column + 1).CellsUsed())
                {
                    if (cell.Value.IsText && double.TryParse(cell.Value.GetText(), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        cell.Value = number;
                    cell.Style.NumberFormat.Format = format;
                }
            });
        }

        // Through streams, since the file's name need not end in .xlsx.
        internal static void Edit(string file, int sheet, Action<IXLWorksheet> change)
        {
            using (var workbook = new XLWorkbook(new MemoryStream(File.ReadAllBytes(file))))
            {
                change(workbook.Worksheet(sheet + 1));
                using (var stream = File.Create(file))
                    workbook.SaveAs(stream);
            }
        }
    }

    static class DxExcelUpdate
    {
        /// <summary>
        /// Deletes a range of cells from a sheet; the cells below move up.
        /// </summary>
        public static void DeleteCells(string file, int firstColumn, int firstRow, int lastColumn, int lastRow, int sheet)
        {
            DxExcelUtil.Edit(file, sheet, ws => ws.Range(firstRow + 1, firstColumn + 1, lastRow + 1, lastColumn + 1)
                .Delete(XLShiftDeletedCells.ShiftCellsUp));
        }
    }
}
