/*
 * Builds an Excel file from a HipaaBook in a temporary file, applies the "0.00" format through
 * SetFormula4ConsoliPlex to a fixed list of column numbers, then moves the result to the output
 * path. Failures come back as a message string, and null means success.
 */
using System;
using Calvirix.Hipaa.App.Def;
using System.IO;
using Calvirix.Hipaa.App.DxExcel;

namespace Calvirix.Hipaa.App.Hipaa2ExcelBatchSub.ElectroBills
{
    static class EbillWriteExcel
    {
        public static string Write(HipaaBook book, string outfile)
        {
            string err = null;
            string tmpFile = Path.GetTempFileName();
            try
            {
                ConvertFile.CreateExcel(book, tmpFile);

                FormatEBill(tmpFile);

                if (File.Exists(outfile))
                { File.Delete(outfile); }
                DiskIO.MoveFile(tmpFile, outfile);
            }
            catch (Exception err1)
            {
                // Exceptions from creating, formatting or moving the file all end here as one
                // returned message.
                err = "Disk IO fail: " + err1.Message;
            }
            finally
            {
                // This cleans up after a failure; once the move has succeeded, the temporary file
                // is normally no longer at this path.
                if (File.Exists(tmpFile))
                { File.Delete(tmpFile); }
            }

            return err;
        }

        private static void FormatEBill(string tmpFile)
        {
            // Each call reopens the same temporary file in turn.
            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 5, "0.00");

            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 7, "0.00");

            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 8, "0.00");

            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 10, "0.00");

            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 11, "0.00");

            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 12, "0.00");

            DxExcelUtil.SetFormula4ConsoliPlex(tmpFile, 16, "0.00");
        }

    }
}
