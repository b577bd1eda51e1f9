/*
 * End-to-end tests run Program.Main on a sample 837 file copied into a temporary folder, capture
 * the console, then open the results with ClosedXML. They cover batch Excel and CSV output, bad
 * input files, ebill column removal and amount formatting, and ebill failures.
 */
using System;
using System.IO;
using System.Linq;
using Calvirix.Hipaa.App.Hipaa2ExcelBatchSub;
using ClosedXML.Excel;
using Xunit;

// BatchSettings and Console's output are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calvirix.Hipaa.App.Tests
{
    public class ProgramTests
    {
        static readonly string Sample = File.ReadAllText("claims.837");
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName;

        string In(string name, string text = null)
        {
            File.WriteAllText(Path.Combine(dir, name), text ?? Sample);
            return Path.Combine(dir, name);
        }

        static (int, string) Run(params string[] args)
        {
            var printed = new StringWriter();
            Console.SetOut(printed);
            return (Program.Main(args), printed.ToString());
        }

        static string Row(IXLWorksheet ws, int row, int cells)
        {
            // Cells 1 to cells of a row are joined by commas as displayed after number formatting,
            // so 1 with format 0.00 reads 1.00.
            return string.Join(",", ws.Row(row).Cells(1, cells).Select(c => c.GetFormattedString()));
        }

        [Fact]
        public void BatchConvertsEachFileAndMovesIt()
        {
            In("claims.837");
            In("notes.txt", "not X12");
            // Only the 106-character ISA passes the header check, but with no ST, ToHipaaBook
            // throws.
            In("isa.x12", Sample.Substring(0, 106));
            // Two sheets of one name: the Excel write fails.
            In("twice.837", Sample.Replace("SE*12*0001~", "SE*12*0001~ST*837*0001~SE*2*0001~"));

            // Output goes to a subfolder, so a single file there shows that only claims.837
            // produced output.
            var (code, printed) = Run(dir, dir + "/out");

            Assert.Equal(1, code);
            Assert.Contains("claims.837: OK", printed);
            Assert.Contains("notes.txt: The file does not start with a whole ISA segment", printed);
            Assert.Contains("isa.x12: The file holds no transaction set", printed);
            Assert.Contains("twice.837: Conversion error: ", printed);
            Assert.True(File.Exists(dir + "/Processed/claims.837"));
            // notes.txt, isa.x12 and twice.837 are the three failed files.
            Assert.Equal(3, Directory.GetFiles(dir + "/Failed").Length);
            Assert.Single(Directory.GetFiles(dir + "/out"));
            using (var book = new XLWorkbook(dir + "/out/claims.xlsx"))
            {
                IXLWorksheet ws = book.Worksheet("837 0001");
                Assert.Equal("837 0001", Row(ws, 1, 1));
                // Ten columns mean the longest segment of the sample has nine elements.
                Assert.Equal("Segment,E01,E02,E03,E04,E05,E06,E07,E08,E09", Row(ws, 2, 10));
                Assert.Equal("NM1,IL,1,DOE,JOHN,,,,MI,00123", Row(ws, 8, 10));
            }
        }

        [Fact]
        public void BatchWritesCsv()
        {
            In("claims.837");
            Assert.Equal(0, Run(dir, dir, "csv").Item1);
            // The sixth line is N3: title and header rows come first, the comma inside the address
            // forces quotes, and padding adds eight empty cells.
            Assert.Equal("N3,\"12 MAIN ST, SUITE 4\",,,,,,,,", File.ReadLines(dir + "/claims.csv").ElementAt(5));
        }

        [Fact]
        public void EbillStartsAtTheHeaderRowWithAmountsFormatted()
        {
            // The path first holds text that is not a workbook, so a passing run shows the file
            // was replaced.
            string bill = In("bill.xlsx", "an older bill");
            // Column names match regardless of case: e01 acts like E01.
            Assert.Equal(0, Run("ebill", In("claims.837"), bill, "e01", "E03").Item1);

            using (var book = new XLWorkbook(bill))
            {
                IXLWorksheet ws = book.Worksheet(1);
                // E01 to E03 are gone, and with the title row deleted the header row is row 1.
                Assert.Equal("Segment,E01,E04,E05,E06,E07", Row(ws, 1, 6));
                // Column F (5 from 0) is an amount column: numbers get 0.00, text stays.
                Assert.Equal("CLM,A1,,11:B:1,Y,A", Row(ws, 8, 6));
                Assert.Equal("SV1,HC:99213,1,11,,1.00", Row(ws, 9, 6));
                // F9 holds a real number, not text, so the amount format applies to it.
                Assert.Equal(XLDataType.Number, ws.Cell("F9").DataType);
            }
        }

        [Fact]
        public void EbillWithAnUnknownColumnWritesNothing()
        {
            var (code, printed) = Run("ebill", In("claims.837"), dir + "/bill.xlsx", "E01", "E99");

            Assert.Equal(1, code);
            Assert.StartsWith("Remove Column could not find e01 or e99", printed);
            // The failure comes before any write, so no file is created.
            Assert.False(File.Exists(dir + "/bill.xlsx"));
            // Ebill with one path is a wrong argument count, which gives code 2.
            Assert.Equal(2, Run("ebill", dir).Item1);
        }
    }
}
