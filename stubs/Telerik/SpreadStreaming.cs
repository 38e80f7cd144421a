// Stand-in for Telerik Document Processing SpreadStreaming (Telerik.Documents.SpreadsheetStreaming): writes XLSX (through DocumentFormat.OpenXml) or CSV row by row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Sml = DocumentFormat.OpenXml.Spreadsheet;

namespace Telerik.Documents.SpreadsheetStreaming
{
    public enum SpreadDocumentFormat { Xlsx, Csv }

    public interface ICellExporter : IDisposable
    {
        void SetValue(string value);
        void SetValue(double value);
    }

    public interface IRowExporter : IDisposable
    {
        ICellExporter CreateCellExporter();
    }

    public interface IWorksheetExporter : IDisposable
    {
        IRowExporter CreateRowExporter();
    }

    public interface IWorkbookExporter : IDisposable
    {
        IWorksheetExporter CreateWorksheetExporter(string name);
    }

    /// <summary>Collects the cells; the file is written to the stream when the workbook exporter is disposed.</summary>
    public static class SpreadExporter
    {
        public static IWorkbookExporter CreateWorkbookExporter(SpreadDocumentFormat format, Stream stream) => new WorkbookExporter(format, stream);

        private sealed class WorkbookExporter : IWorkbookExporter
        {
            private readonly SpreadDocumentFormat format;
            private readonly Stream stream;
            private readonly List<WorksheetExporter> sheets = new List<WorksheetExporter>();
            private bool written;

            public WorkbookExporter(SpreadDocumentFormat format, Stream stream) { this.format = format; this.stream = stream; }

            public IWorksheetExporter CreateWorksheetExporter(string name)
            {
                var sheet = new WorksheetExporter(name);
                sheets.Add(sheet);
                return sheet;
            }

            public void Dispose()
            {
                if (written) return;
                written = true;
                var sheet = sheets.FirstOrDefault() ?? new WorksheetExporter("Sheet1");
                if (format == SpreadDocumentFormat.Csv)
                {
                    var writer = new StreamWriter(stream, new UTF8Encoding(true));
                    foreach (var row in sheet.Rows)
                        writer.Write(string.Join(",", row.Select(CsvText)) + "\r\n");
                    writer.Flush();
                }
                else XlsxWriter.Write(stream, sheet.Name, sheet.Rows);
            }

            private static string CsvText(object value)
            {
                var text = value is double d ? d.ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
            }
        }

        private sealed class WorksheetExporter : IWorksheetExporter
        {
            public WorksheetExporter(string name) { Name = name; }
            public string Name { get; }
            public List<List<object>> Rows { get; } = new List<List<object>>();

            public IRowExporter CreateRowExporter()
            {
                var row = new List<object>();
                Rows.Add(row);
                return new RowExporter(row);
            }

            public void Dispose() { }
        }

        private sealed class RowExporter : IRowExporter
        {
            private readonly List<object> row;
            public RowExporter(List<object> row) { this.row = row; }

            public ICellExporter CreateCellExporter()
            {
                row.Add(null);
                return new CellExporter(row, row.Count - 1);
            }

            public void Dispose() { }
        }

        private sealed class CellExporter : ICellExporter
        {
            private readonly List<object> row;
            private readonly int index;
            public CellExporter(List<object> row, int index) { this.row = row; this.index = index; }
            public void SetValue(string value) => row[index] = value;
            public void SetValue(double value) => row[index] = value;
            public void Dispose() { }
        }
    }

    /// <summary>Writes one worksheet of strings (inline) and numbers (double) as an .xlsx package.</summary>
    internal static class XlsxWriter
    {
        public static void Write(Stream stream, string sheetName, IEnumerable<IEnumerable<object>> rows)
        {
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Sml.Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new Sml.SheetData();
                worksheetPart.Worksheet = new Sml.Worksheet(sheetData);
                uint rowNumber = 1;
                foreach (var line in rows)
                {
                    var row = new Sml.Row { RowIndex = rowNumber };
                    int column = 0;
                    foreach (var value in line)
                    {
                        var cell = new Sml.Cell { CellReference = ColumnName(column) + rowNumber };
                        if (value is double number)
                            cell.CellValue = new Sml.CellValue(number);
                        else if (value != null)
                        {
                            cell.DataType = Sml.CellValues.InlineString;
                            cell.InlineString = new Sml.InlineString(new Sml.Text(Convert.ToString(value, CultureInfo.CurrentCulture)) { Space = SpaceProcessingModeValues.Preserve });
                        }
                        row.Append(cell);
                        column++;
                    }
                    sheetData.Append(row);
                    rowNumber++;
                }
                var sheets = workbookPart.Workbook.AppendChild(new Sml.Sheets());
                sheets.Append(new Sml.Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName });
                workbookPart.Workbook.Save();
            }
        }

        private static string ColumnName(int index)
        {
            var name = "";
            for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }
    }
}
