using System;
using System.Collections.Generic;
using Calvirix.Hipaa.App.Def;
using Calvirix.Hipaa.App.DxExcel;

namespace Calvirix.Hipaa.App.Hipaa2ExcelBatchSub.ElectroBills
{
    class EBillXtraColumns
    {
        #region deleting excel cells
        /// <summary>
        /// Deletes a range of extra cells from the Excel file, since they are not
        /// part of Electronic Bill format
        /// </summary>
        public static void Remove(string ExcelFile, ExcelCell Start, ExcelCell End)
        {
            DxExcelUpdate.DeleteCells(ExcelFile,
                Start.Column, Start.Row, End.Column, End.Row, 0);
        }
        #endregion deleting excel cells

        /// <summary>
        /// delete the columns after FirstCol up to and including LastCol
        /// from the first table of the HipaaBook
        /// </summary>
        public static void Remove(HipaaBook book, string FirstCol, string LastCol)
        {
            // Works only on the first table of the first sheet.
            HipaaTable table = book.WorkSheets[0].Tables[0];

            // Lowercasing both sides makes the header match case-insensitive.
            FirstCol = FirstCol.ToLower();
            LastCol = LastCol.ToLower();

            int nStart = -1;
            int nEnd = -1;

            for (int i = 0; i < table.Columns.Count; i++)
            {
                string col = table.Columns[i].ToLower();

                if (col == FirstCol)
                {
                    nStart = i;
                }

                if (col == LastCol)
                {
                    nEnd = i;
                }

                // Stops early once both headers are found.
                if (nStart >= 0 && nEnd >= 0)
                { break; }
            }

            if (nStart < 0 || nEnd < 0)
            {
                throw new Exception("Remove Column could not find " + FirstCol + " or " + LastCol + " in table " + table.Title);
            }

            // FirstCol is kept. For FirstCol at 2 and LastCol at 5, count 3 removes indexes 3 to
            // 5. LastCol must not come before FirstCol, or the count is negative. Equal names
            // remove nothing.
            table.Columns.RemoveRange(nStart + 1, nEnd - nStart);

            // Every row loses the same range so cells stay aligned with headers; Cells must be a
            // List<object> for the cast.
            foreach (ObjectRow r in table.Rows)
            {
                ((List<object>)r.Cells).RemoveRange(nStart + 1, nEnd - nStart);
            }
        }
    }

    class ExcelCell
    {
        public int Row
        { get; set; }

        public int Column
        { get; set; }
    }
}
