/*
 * Plain containers hold a converted document: a book holds worksheets, a worksheet holds tables,
 * and a table holds a title, column names and rows of cells. Each collection except a row's cells
 * is created with its owner and can only be filled, not replaced.
 */
using System.Collections.Generic;

namespace Calvirix.Hipaa.App.Def
{
    class HipaaBook
    {
        public List<HipaaWorkSheet> WorkSheets { get; } = new List<HipaaWorkSheet>();
    }

    class HipaaWorkSheet
    {
        public string Name { get; set; }

        public List<HipaaTable> Tables { get; } = new List<HipaaTable>();
    }

    class HipaaTable
    {
        public string Title { get; set; }

        public List<string> Columns { get; } = new List<string>();

        public List<ObjectRow> Rows { get; } = new List<ObjectRow>();
    }

    class ObjectRow
    {
        public IList<object> Cells { get; set; } = new List<object>();
    }

    // Made by Program.SetParameters from BatchSettings.
    class HipaaParameters
    {
        public bool OutputExcelFile { get; set; }
    }
}
