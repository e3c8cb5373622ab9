// Stand-in for the KSJ SDK's Excel helpers (KSJ.SDK.Tools.OpenXML), over DocumentFormat.OpenXml:
// read a sheet's header and rows as text, write strings into cells.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace KSJ.SDK.Tools.OpenXML
{
    public class OpenExcelCell
    {
        /// <summary>A value for the cell at row and column, both counted from 1.</summary>
        public OpenExcelCell(uint row, uint column, string value) { Row = row; Column = column; Value = value; }
        public uint Row { get; private set; }
        public uint Column { get; private set; }
        public string Value { get; private set; }
    }

    public static class OpenExcelTools
    {
        /// <summary>The non-empty texts of the sheet's first row; empty when the file or sheet is missing.</summary>
        public static List<string> GetExcelColumns(string path, string sheet)
        {
            var rows = ReadRows(path, sheet);
            if (rows == null || rows.Count == 0) return new List<string>();
            return rows[0].OrderBy(c => c.Key).Select(c => c.Value.Trim()).Where(t => t.Length > 0).Distinct().ToList();
        }

        /// <summary>The rows under the header, with the given columns (found by header text) as strings.
        /// Rows with none of these values are left out. Null when the file or sheet is missing.</summary>
        public static DataTable LoadExcel(string path, string sheet, string[] columns)
        {
            var rows = ReadRows(path, sheet);
            if (rows == null) return null;
            var table = new DataTable(sheet);
            var header = rows.Count > 0 ? rows[0] : new Dictionary<int, string>();
            var index = new Dictionary<string, int>();
            foreach (var column in columns.Distinct())
            {
                table.Columns.Add(column, typeof(string));
                var cell = header.Where(h => h.Value.Trim() == column).Select(h => (int?)h.Key).FirstOrDefault();
                if (cell.HasValue) index[column] = cell.Value;
            }
            foreach (var row in rows.Skip(1))
            {
                var values = table.Columns.Cast<DataColumn>().Select(c =>
                {
                    string v; int i;
                    return index.TryGetValue(c.ColumnName, out i) && row.TryGetValue(i, out v) ? v : "";
                }).ToArray();
                if (values.Any(v => v.Length > 0)) table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>Writes each value as a string into its cell, creating rows and cells as needed.</summary>
        public static void SetCellsValue(string path, string sheet, OpenExcelCell[] cells)
        {
            using (var document = SpreadsheetDocument.Open(Normalise(path), true))
            {
                var part = FindSheet(document, sheet);
                if (part == null) throw new ArgumentException(string.Format("工作簿 {0} 没有工作表 {1}", path, sheet));
                var data = part.Worksheet.GetFirstChild<SheetData>();
                bool formulaRemoved = false;
                foreach (var value in cells)
                {
                    var row = data.Elements<Row>().FirstOrDefault(r => r.RowIndex != null && r.RowIndex.Value == value.Row);
                    if (row == null)
                    {
                        row = new Row { RowIndex = value.Row };
                        var before = data.Elements<Row>().LastOrDefault(r => r.RowIndex != null && r.RowIndex.Value < value.Row);
                        if (before == null) data.PrependChild(row); else data.InsertAfter(row, before);
                    }
                    row.Spans = null;
                    string reference = ColumnName(value.Column) + value.Row;
                    var cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference != null && c.CellReference.Value == reference);
                    if (cell == null)
                    {
                        cell = new Cell { CellReference = reference };
                        var before = row.Elements<Cell>().LastOrDefault(c => c.CellReference != null && ColumnIndex(c.CellReference.Value) < value.Column);
                        if (before == null) row.PrependChild(cell); else row.InsertAfter(cell, before);
                    }
                    formulaRemoved |= cell.CellFormula != null;
                    cell.CellFormula = null;
                    cell.CellValue = null;
                    cell.DataType = CellValues.InlineString;
                    cell.InlineString = new InlineString(new Text(value.Value ?? ""));
                }
                if (formulaRemoved && document.WorkbookPart.CalculationChainPart != null)
                    document.WorkbookPart.DeletePart(document.WorkbookPart.CalculationChainPart);
                part.Worksheet.Save();
            }
        }

        static string Normalise(string path) { return path.Replace('\\', '/'); }

        static WorksheetPart FindSheet(SpreadsheetDocument document, string name)
        {
            var workbook = document.WorkbookPart;
            var sheet = workbook == null ? null : workbook.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name == name);
            return sheet == null ? null : (WorksheetPart)workbook.GetPartById(sheet.Id);
        }

        /// <summary>Each row's cell texts by column number (from 1); null when the file or sheet is missing.</summary>
        static List<Dictionary<int, string>> ReadRows(string path, string sheet)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(Normalise(path))) return null;
            using (var document = SpreadsheetDocument.Open(Normalise(path), false))
            {
                var part = FindSheet(document, sheet);
                if (part == null) return null;
                var strings = document.WorkbookPart.SharedStringTablePart;
                var rows = new List<Dictionary<int, string>>();
                foreach (var row in part.Worksheet.Descendants<Row>())
                {
                    var cells = new Dictionary<int, string>();
                    int column = 0;
                    foreach (var cell in row.Elements<Cell>())
                    {
                        column = cell.CellReference != null ? ColumnIndex(cell.CellReference.Value) : column + 1;
                        cells[column] = CellText(cell, strings);
                    }
                    if (cells.Count > 0) rows.Add(cells);
                }
                return rows;
            }
        }

        static string CellText(Cell cell, SharedStringTablePart strings)
        {
            var type = cell.DataType == null ? CellValues.Number : cell.DataType.Value;
            if (type == CellValues.InlineString) return cell.InlineString == null ? "" : cell.InlineString.InnerText;
            string raw = cell.CellValue == null ? "" : cell.CellValue.Text;
            if (type == CellValues.SharedString && strings != null)
                return strings.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(raw)).InnerText;
            double number;
            // Numbers as Excel shows them: 15 significant digits (0.30000000000000004 reads 0.3).
            if (type == CellValues.Number && double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number.ToString("G15", CultureInfo.InvariantCulture);
            return raw;
        }

        static int ColumnIndex(string reference)
        {
            int index = 0;
            foreach (char ch in reference.TakeWhile(char.IsLetter)) index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return index;
        }

        static string ColumnName(uint column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }
    }
}
