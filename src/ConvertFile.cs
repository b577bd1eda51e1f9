/*
 * Converts one input file to an output file in the batch output folder, then moves the input into
 * the processed or failed folder. Do1File parses the input to EDI, builds a HipaaBook, writes it
 * through CreateExcel to a randomly named temp file, and moves that to its final name. Failures
 * come back as message strings instead of exceptions, and null means success.
 */
using Calvirix.Hipaa.App.Def;
using Calvirix.Hipaa.App.DxExcel;
using System;
using System.IO;
using System.Threading;


namespace Calvirix.Hipaa.App.Hipaa2ExcelBatchSub
{
    internal static class ConvertFile
    {
        internal static void CreateExcel(HipaaBook book, string outfile)
        {
            var parameter = Program.SetParameters();
            var writer = new DxExcelFileAsync(null, default(CancellationToken));

            // Blocks the calling thread until the asynchronous write has finished.
            writer.WriteAsync(book, outfile, parameter).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Generate Output Excel file from input file
        /// </summary>
        /// <param name="infile">input file.</param>
        /// <returns> error code if string is not null </returns>
        internal static string Do1File(string infile)
        {
            string error = null;

            try
            {
                var edi = HipaaExport.Convert.ToEDI(infile, false);
                var book = HipaaExport.Convert.ToHipaaBook(edi, Program.SetParameters());

                // A random name keeps a half-written file from ever carrying the final output
                // name.
                var tag = Path.GetRandomFileName();
                var tempFile = Path.Combine(BatchSettings.OutputFolder, tag);
                try
                {
                    CreateExcel(book, tempFile);
                    try
                    {
                        string name = Path.GetFileName(infile);
                        string outFile = Path.Combine(BatchSettings.OutputFolder, outputFileName(name));
                        DiskIO.MoveFile(tempFile, outFile);
                    }
                    catch (Exception exm)
                    {
                        // Caught here, so a move failure gives its own message and does not reach
                        // the conversion handler below.
                        error = "Error while moving files:" + exm.Message;
                    }
                }
                catch (Exception ex)
                {
                    error = "Conversion error: " + ex.Message;
                }
                finally
                {
                    // Removes the temp file if it is still there, for example after a failed write
                    // or a failed move.
                    if (File.Exists(tempFile))
                        File.Delete(tempFile);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                // Runs on every path, so the input is always moved. On failure, any move error is
                // appended to the existing message, and a null move result adds nothing.
                if (string.IsNullOrEmpty(error))
                    error = MoveInputFilesAfterProcessing(infile, BatchSettings.ProcessedFolder);
                else
                    error += MoveInputFilesAfterProcessing(infile, BatchSettings.FailedFolder);
            }

            return error;
        }

        /// <summary>
        /// Move input files to .../Processed or .../Failed folder after successful or failed conversions.
        /// </summary>
        /// <param name="infile">file to move</param>
        /// <param name="folder">folder where the file is moved</param>
        static string MoveInputFilesAfterProcessing(string infile, string folder)
        {
            try
            {
                string name = Path.GetFileName(infile);
                DiskIO.MoveFile(infile, Path.Combine(folder, name));
            }
            catch (Exception ex) { return "Error while moving files:" + ex.Message; }
            // Null tells the caller the move succeeded.
            return null;
        }

        static string outputFileName(string infile)
        {
            // For example, "claim.edi" becomes "claim.xlsx" when OutputExcelFile is set, otherwise
            // "claim.csv".
            return Path.GetFileNameWithoutExtension(infile) + (BatchSettings.OutputExcelFile ? ".xlsx" : ".csv");
        }
    }
}
