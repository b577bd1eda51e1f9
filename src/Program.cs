/*
 * Command-line entry with two modes. Batch mode fills the static BatchSettings from the arguments,
 * then passes every file of the input folder, in name order, to ConvertFile.Do1File and prints one
 * result line per file. Ebill mode converts one file into an .xlsx, removes a span of element
 * columns, then deletes the title row from the written file. Both return 0 on success and 1 on any
 * failure; a wrong argument count returns 2.
 */
using System;
using System.IO;
using System.Linq;
using Calvirix.Hipaa.App.Def;
using Calvirix.Hipaa.App.Hipaa2ExcelBatchSub.ElectroBills;

namespace Calvirix.Hipaa.App.Hipaa2ExcelBatchSub
{
    static class Program
    {
        const string Usage = "Usage: Hipaa2ExcelBatchSub <input folder> <output folder> [csv]\n"
            + "   or: Hipaa2ExcelBatchSub ebill <input file> <output .xlsx> <first column> <last column>";

        public static int Main(string[] args)
        {
            bool ebill = args.Length > 0 && args[0] == "ebill";
            // Ebill needs exactly five arguments; batch takes two or three, such as "in out csv".
            if (ebill ? args.Length != 5 : args.Length < 2 || args.Length > 3)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            if (ebill)
                return Ebill(args[1], args[2], args[3], args[4]);

            BatchSettings.InputFolder = args[0];
            BatchSettings.OutputFolder = args[1];
            // Any third argument other than csv keeps Excel output.
            BatchSettings.OutputExcelFile = args.Length < 3 || args[2] != "csv";
            BatchSettings.ProcessedFolder = Path.Combine(args[0], "Processed");
            BatchSettings.FailedFolder = Path.Combine(args[0], "Failed");
            Directory.CreateDirectory(BatchSettings.OutputFolder);

            int failed = 0;
            // GetFiles lists only files at the top of the folder, so the Processed and Failed
            // subfolders are not scanned. The list is taken once, before any file is handled.
            foreach (string file in Directory.GetFiles(BatchSettings.InputFolder).OrderBy(f => f))
            {
                string error = ConvertFile.Do1File(file);
                Console.WriteLine(Path.GetFileName(file) + ": " + (string.IsNullOrEmpty(error) ? "OK" : error));
                if (!string.IsNullOrEmpty(error))
                    failed++;
            }
            return failed == 0 ? 0 : 1;
        }

        static int Ebill(string infile, string outfile, string firstColumn, string lastColumn)
        {
            string error;
            // Ebill always writes Excel, whatever value the static setting held; SetParameters
            // copies it in the next step.
            BatchSettings.OutputExcelFile = true;
            try
            {
                var book = HipaaExport.Convert.ToHipaaBook(HipaaExport.Convert.ToEDI(infile, false), SetParameters());
                EBillXtraColumns.Remove(book, firstColumn, lastColumn);
                error = EbillWriteExcel.Write(book, outfile);
                // A bill starts at its header row: the title row goes.
                if (error == null)
                    EBillXtraColumns.Remove(outfile, new ExcelCell(),
                        new ExcelCell { Column = book.WorkSheets[0].Tables[0].Columns.Count - 1 });
            }
            catch (Exception ex)
            {
                // Any exception from reading, converting, removing or writing becomes the printed
                // message and exit code 1.
                error = ex.Message;
            }
            Console.WriteLine(error ?? "OK");
            return error == null ? 0 : 1;
        }

        public static HipaaParameters SetParameters()
        {
            // BatchSettings must be set before this call, since the flag is copied here.
            return new HipaaParameters { OutputExcelFile = BatchSettings.OutputExcelFile };
        }
    }

    static class BatchSettings
    {
        public static string InputFolder, OutputFolder, ProcessedFolder, FailedFolder;

        public static bool OutputExcelFile;
    }

    static class DiskIO
    {
        // Replaces a file already at the target.
        public static void MoveFile(string from, string to)
        {
            // The path is made full first, so a bare file name still yields a folder for
            // CreateDirectory rather than an empty string.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(to)));
            File.Move(from, to, true);
        }
    }
}
