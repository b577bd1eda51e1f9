/*
 * Turns X12 text into a HipaaBook in two steps. ToEDI reads the separators from the fixed-width
 * ISA header and splits the text into segments and elements. ToHipaaBook then gives the segments
 * from each ST through its SE a sheet of their own and drops segments outside such a pair. Each
 * table is finally padded so that every row has as many cells as its longest segment.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calvirix.Hipaa.App.Def;

namespace Calvirix.Hipaa.App.HipaaExport
{
    static class Convert
    {
        /// <summary>
        /// Segments, each an array of its elements, from a file, or from the text when isText.
        /// </summary>
        public static List<string[]> ToEDI(string input, bool isText)
        {
            string text = isText ? input : File.ReadAllText(input);

            // ISA is 106 characters: 16 elements, the element separator at 3, the terminator at 105.
            if (text.Length < 106 || !text.StartsWith("ISA") || text.Substring(0, 106).Split(text[3]).Length != 17)
                throw new InvalidDataException("The file does not start with a whole ISA segment");

            // The text is split at the terminator taken from position 105, then each segment at
            // the separator from position 3. Trim drops line breaks that follow terminators, and
            // empty pieces, such as the one after the last terminator, are removed.
            return text.Split(text[105])
                .Select(s => s.Trim('\r', '\n'))
                .Where(s => s.Length > 0)
                .Select(s => s.Split(text[3]))
                .ToList();
        }

        /// <summary>
        /// A worksheet per transaction set (ST to SE), its table a row per segment.
        /// </summary>
        public static HipaaBook ToHipaaBook(List<string[]> edi, HipaaParameters parameters)
        {
            var book = new HipaaBook();
            HipaaTable table = null;
            foreach (string[] segment in edi)
            {
                if (segment[0] == "ST")
                {
                    // The title joins ST01 and ST02, so ST*837*0001 gives "837 0001". It also
                    // names the sheet, so two sets with the same code and control number get the
                    // same sheet name.
                    table = new HipaaTable { Title = string.Join(" ", segment.Skip(1).Take(2)) };
                    var sheet = new HipaaWorkSheet { Name = table.Title };
                    sheet.Tables.Add(table);
                    book.WorkSheets.Add(sheet);
                }
                if (table == null)
                    continue;
                table.Rows.Add(new ObjectRow { Cells = segment.ToList<object>() });
                // Clearing the table after SE leaves later segments, such as GE and IEA, outside
                // any sheet until the next ST.
                if (segment[0] == "SE")
                    table = null;
            }
            if (book.WorkSheets.Count == 0)
                throw new InvalidDataException("The file holds no transaction set (ST to SE)");

            foreach (HipaaTable t in book.WorkSheets.Select(s => s.Tables[0]))
            {
                // count includes the segment ID, so a longest segment of 10 cells gives the
                // columns Segment and E01 through E09.
                int count = t.Rows.Max(r => r.Cells.Count);
                t.Columns.Add("Segment");
                for (int i = 1; i < count; i++)
                    t.Columns.Add("E" + i.ToString("00"));
                foreach (ObjectRow row in t.Rows)
                    while (row.Cells.Count < count)
                        row.Cells.Add("");
            }
            return book;
        }
    }
}
