/*
 * Writes a HipaaBook out either as an .xlsx workbook or as one CSV text, chosen by
 * parameters.OutputExcelFile. Each table is flattened into a title row, a column row and its data
 * rows, and every cell is turned into invariant-culture text. The same row stream feeds either
 * ClosedXML cells or quoted CSV lines. Cancellation is checked once per worksheet and passed on to
 * the final text write.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calvirix.Hipaa.App.Def;
using ClosedXML.Excel;

namespace Calvirix.Hipaa.App.DxExcel
{
    class DxExcelFileAsync
    {
        readonly CancellationToken token;

        public DxExcelFileAsync(object owner, CancellationToken token)
        {
            this.token = token;
        }

        /// <summary>
        /// Writes .xlsx, a sheet per worksheet, or one .csv file. A table is its
        /// title row, header row and rows; the tables of a sheet stand one under another.
        /// </summary>
        public async Task WriteAsync(HipaaBook book, string file, HipaaParameters parameters)
        {
            using (var workbook = new XLWorkbook())
            using (var csv = new StringWriter())
            {
                foreach (HipaaWorkSheet sheet in book.WorkSheets)
                {
                    token.ThrowIfCancellationRequested();
                    // ws is null exactly when writing CSV, so the rows of every sheet go into the
                    // one csv text, one after another.
                    IXLWorksheet ws = parameters.OutputExcelFile ? workbook.Worksheets.Add(sheet.Name) : null;
                    // r counts rows across all tables of one sheet, so a second table starts right
                    // below the last row of the first; it is raised before use, which puts the
                    // first title row on row 1.
                    int r = 0;
                    foreach (HipaaTable table in sheet.Tables)
                        foreach (IList<object> row in table.Rows.Select(x => x.Cells)
                            .Prepend(table.Columns.ToList<object>()).Prepend(new object[] { table.Title }))
                        {
                            r++;
                            // Text, so IDs keep their leading zeros.
                            var texts = row.Select(c => System.Convert.ToString(c, CultureInfo.InvariantCulture)).ToList();
                            if (ws == null)
                                csv.WriteLine(string.Join(",", texts.Select(Quote)));
                            else
                                for (int c = 0; c < texts.Count; c++)
                                    ws.Cell(r, c + 1).Value = texts[c];
                        }
                }

                // Only one of the two targets was filled in the loop above: the workbook for Excel
                // output, csv otherwise.
                if (parameters.OutputExcelFile)
                    using (var stream = File.Create(file))
                        workbook.SaveAs(stream);
                else
                    await File.WriteAllTextAsync(file, csv.ToString(), token);
            }
        }

        static string Quote(string text)
        {
            // A field is quoted only if it holds a comma, quote or line break, with inner quotes
            // doubled; for example 12 MAIN ST, SUITE 4 becomes "12 MAIN ST, SUITE 4".
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
