// Stand-in for Telerik UI for WinForms pivot exporters (PivotGridSpreadExport to CSV/XLSX, PivotGridPdfExport, PivotExportToExcelML): they write the pivot's table in the named format.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Export;

namespace Telerik.WinControls.Export
{
    public enum SpreadExportFormat { Xlsx, Csv, Pdf }

    /// <summary>Renderers are chosen by the exporter's format; they carry no state here.</summary>
    public class SpreadExportRenderer { }

    public class PdfExportRenderer { }

    /// <summary>One exported cell: its value, the text written, alignment and colours.</summary>
    public class PivotGridSpreadExportCellElement
    {
        internal PivotGridSpreadExportCellElement(object value, string text, bool isHeader)
        {
            Value = value;
            Text = text;
            IsHeader = isHeader;
            TextAlignment = isHeader ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleRight;
        }

        public object Value { get; set; }
        public string Text { get; set; }
        public bool IsHeader { get; }
        public ContentAlignment TextAlignment { get; set; }
        /// <summary>
        /// None of the stub's exporters writes BackColor or ForeColor. Colours set in a
        /// CellFormatting handler therefore do not reach the output here, unlike in Telerik, which
        /// applies them to the exported cell.
        /// </summary>
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Empty;
        public string FormatString { get; set; }
    }

    public class PivotGridSpreadExportCellFormattingEventArgs : EventArgs
    {
        public PivotGridSpreadExportCellFormattingEventArgs(PivotGridSpreadExportCellElement cell, int rowIndex, int columnIndex)
        {
            Cell = cell;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public PivotGridSpreadExportCellElement Cell { get; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }

    public delegate void PivotGridSpreadExportCellFormattingEventHandler(object sender, PivotGridSpreadExportCellFormattingEventArgs e);

    /// <summary>Reads the pivot's table and lets CellFormatting see each cell (row by row) before it is written.</summary>
    public abstract class PivotExportBase
    {
        protected PivotExportBase(RadPivotGrid pivotGrid) { PivotGrid = pivotGrid; }

        protected RadPivotGrid PivotGrid { get; }

        internal List<List<PivotGridSpreadExportCellElement>> FormattedTable()
        {
            var rows = new List<List<PivotGridSpreadExportCellElement>>();
            var table = PivotGrid.GetTable();
            for (int r = 0; r < table.Count; r++)
            {
                var line = new List<PivotGridSpreadExportCellElement>();
                for (int c = 0; c < table[r].Count; c++)
                {
                    var source = table[r][c];
                    var cell = new PivotGridSpreadExportCellElement(source.Value, source.Text, source.IsHeader);
                    FormatCell(new PivotGridSpreadExportCellFormattingEventArgs(cell, r, c));
                    line.Add(cell);
                }
                rows.Add(line);
            }
            return rows;
        }

        internal abstract void FormatCell(PivotGridSpreadExportCellFormattingEventArgs e);

        internal static string CellText(PivotGridSpreadExportCellElement cell)
        {
            if (cell.Value == null || cell.IsHeader) return cell.Text ?? "";
            if (!string.IsNullOrEmpty(cell.FormatString)) return string.Format(CultureInfo.CurrentCulture, cell.FormatString, cell.Value);
            return cell.Text ?? Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
        }

        internal static bool IsNumber(object value) => value is decimal || value is double || value is float || value is int || value is long || value is short || value is byte;
    }

    /// <summary>Exports the pivot to CSV (text, separated by the culture's list separator) or XLSX (through DocumentFormat.OpenXml).</summary>
    public class PivotGridSpreadExport : PivotExportBase
    {
        public PivotGridSpreadExport(RadPivotGrid pivotGrid) : base(pivotGrid) { }

        public SpreadExportFormat ExportFormat { get; set; } = SpreadExportFormat.Xlsx;

        /// <summary>
        /// This property is never read in this stub, so NewSheetInExistingFile still replaces the
        /// whole file through FileMode.Create in RunExport. In Telerik, that mode adds a new sheet
        /// to an existing workbook.
        /// </summary>
        public FileExportMode FileExportMode { get; set; } = FileExportMode.CreateOrOverrideFile;

        public string SheetName { get; set; } = "Sheet1";

        public event PivotGridSpreadExportCellFormattingEventHandler CellFormatting;

        protected virtual void OnCellFormatting(PivotGridSpreadExportCellFormattingEventArgs e) => CellFormatting?.Invoke(this, e);

        internal override void FormatCell(PivotGridSpreadExportCellFormattingEventArgs e) => OnCellFormatting(e);

        /// <summary>
        /// The exportRenderer argument is ignored here. The CSV or XLSX output is built by the
        /// stub's own writers, whereas in Telerik the SpreadExportRenderer passed in does the
        /// writing.
        /// </summary>
        public void RunExport(string fileName, SpreadExportRenderer exportRenderer)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite)) RunExport(stream, exportRenderer);
        }

        public void RunExport(Stream stream, SpreadExportRenderer exportRenderer)
        {
            var table = FormattedTable();
            if (ExportFormat == SpreadExportFormat.Csv) WriteCsv(stream, table);
            else WriteXlsx(stream, table, SheetName);
        }

        private static void WriteCsv(Stream stream, List<List<PivotGridSpreadExportCellElement>> table)
        {
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var writer = new StreamWriter(stream, new UTF8Encoding(true));
            foreach (var line in table)
                writer.Write(string.Join(separator, line.Select(cell => Quote(CellText(cell), separator))) + "\r\n");
            writer.Flush();
        }

        private static string Quote(string text, string separator)
        {
            if (text.Contains(separator) || text.Contains("\"") || text.Contains("\n") || text.Contains("\r"))
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }

        internal static void WriteXlsx(Stream stream, List<List<PivotGridSpreadExportCellElement>> table, string sheetName)
        {
            Telerik.Documents.SpreadsheetStreaming.XlsxWriter.Write(stream, sheetName, table.Select(line => line.Select(cell => !cell.IsHeader && IsNumber(cell.Value) ? (object)Convert.ToDouble(cell.Value, CultureInfo.InvariantCulture) : CellText(cell))));
        }
    }

    /// <summary>Exports the pivot's table to a PDF file: a grid of text cells in Helvetica, over as many pages as needed.</summary>
    public class PivotGridPdfExport : PivotExportBase
    {
        public PivotGridPdfExport(RadPivotGrid pivotGrid) : base(pivotGrid) { }

        /// <summary>Page size in millimetres (A4 portrait unless set).</summary>
        public Size PageSize { get; set; } = new Size(210, 297);

        public bool ShowGridLines { get; set; } = true;

        public event PivotGridSpreadExportCellFormattingEventHandler CellFormatting;

        internal override void FormatCell(PivotGridSpreadExportCellFormattingEventArgs e) => CellFormatting?.Invoke(this, e);

        /// <summary>
        /// The renderer argument is ignored in this stub, and the PDF is drawn by its own
        /// MinimalPdf writer. In Telerik, the PdfExportRenderer passed in produces the document.
        /// </summary>
        public void RunExport(string fileName, PdfExportRenderer renderer)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write)) RunExport(stream, renderer);
        }

        public void RunExport(Stream stream, PdfExportRenderer renderer)
        {
            var table = FormattedTable();
            double pageWidth = PageSize.Width * 72.0 / 25.4, pageHeight = PageSize.Height * 72.0 / 25.4;
            const double margin = 28.35, fontSize = 8, lineHeight = 12;
            int columns = table.Count > 0 ? table.Max(l => l.Count) : 1;
            double columnWidth = (pageWidth - 2 * margin) / Math.Max(1, columns);
            int rowsPerPage = Math.Max(1, (int)((pageHeight - 2 * margin) / lineHeight));
            var pages = new List<string>();
            for (int start = 0; start < Math.Max(1, table.Count); start += rowsPerPage)
            {
                var content = new StringBuilder();
                for (int r = start; r < Math.Min(table.Count, start + rowsPerPage); r++)
                {
                    double top = pageHeight - margin - (r - start) * lineHeight;
                    for (int c = 0; c < table[r].Count; c++)
                    {
                        var cell = table[r][c];
                        string text = Fit(CellText(cell), columnWidth - 4, fontSize);
                        double width = TextWidth(text, fontSize);
                        double left = margin + c * columnWidth;
                        double x = IsRight(cell.TextAlignment) ? left + columnWidth - 2 - width : left + 2;
                        if (ShowGridLines)
                            content.AppendFormat(CultureInfo.InvariantCulture, "0.6 G {0:0.##} {1:0.##} {2:0.##} {3:0.##} re S\n", left, top - lineHeight, columnWidth, lineHeight);
                        content.AppendFormat(CultureInfo.InvariantCulture, "BT /{0} {1:0.##} Tf 0 g {2:0.##} {3:0.##} Td ({4}) Tj ET\n",
                            cell.IsHeader ? "F2" : "F1", fontSize, x, top - lineHeight + 3, Escape(text));
                    }
                }
                pages.Add(content.ToString());
            }
            MinimalPdf.Write(stream, pages, pageWidth, pageHeight);
        }

        private static bool IsRight(ContentAlignment a) => a == ContentAlignment.TopRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.BottomRight;

        /// <summary>Approximate Helvetica width: 0.5 em per character, 0.28 em for narrow ones.</summary>
        private static double TextWidth(string text, double size) => text.Sum(ch => ".,:;'!il|".IndexOf(ch) >= 0 || ch == ' ' ? 0.28 : 0.55) * size;

        private static string Fit(string text, double width, double size)
        {
            while (text.Length > 1 && TextWidth(text, size) > width) text = text.Substring(0, text.Length - 1);
            return text;
        }

        private static string Escape(string text)
        {
            var sb = new StringBuilder();
            foreach (char ch in text)
            {
                if (ch == '(' || ch == ')' || ch == '\\') sb.Append('\\').Append(ch);
                else if (ch < 32) sb.Append(' ');
                else if (ch < 128) sb.Append(ch);
                else if (ch < 256) sb.Append('\\').Append(Convert.ToString(ch, 8).PadLeft(3, '0'));
                else sb.Append('?');
            }
            return sb.ToString();
        }
    }

    /// <summary>Writes a PDF 1.4 file with the standard fonts Helvetica and Helvetica-Bold (WinAnsi) and one content stream per page.</summary>
    internal static class MinimalPdf
    {
        public static void Write(Stream output, List<string> pageContents, double width, double height)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var objects = new List<string>();
            int pageCount = pageContents.Count;
            // 1 catalog, 2 pages, 3 font, 4 bold font, then per page: page object and content object.
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = string.Join(" ", Enumerable.Range(0, pageCount).Select(i => (5 + 2 * i) + " 0 R"));
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pageCount; i++)
            {
                objects.Add(string.Format(CultureInfo.InvariantCulture,
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {2} 0 R >>",
                    width, height, 6 + 2 * i));
                var content = pageContents[i];
                objects.Add("<< /Length " + latin1.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }
            var body = new MemoryStream();
            void Emit(string s) { var b = latin1.GetBytes(s); body.Write(b, 0, b.Length); }
            Emit("%PDF-1.4\n");
            var offsets = new List<long>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(body.Length);
                Emit((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = body.Length;
            var sb = new StringBuilder();
            sb.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets) sb.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            sb.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            Emit(sb.ToString());
            body.Position = 0;
            body.CopyTo(output);
        }
    }
}

namespace Telerik.WinControls.UI.Export
{
    using Telerik.WinControls.Export;

    public enum FileExportMode { NewSheetInExistingFile, CreateOrOverrideFile }

    /// <summary>Exports the pivot's table as SpreadsheetML (the Excel 2003 XML format).</summary>
    public class PivotExportToExcelML : PivotExportBase
    {
        public PivotExportToExcelML(RadPivotGrid pivotGrid) : base(pivotGrid) { }

        public bool ExportVisualSettings { get; set; }

        public string SheetName { get; set; } = "Sheet1";

        public event PivotGridSpreadExportCellFormattingEventHandler CellFormatting;

        internal override void FormatCell(PivotGridSpreadExportCellFormattingEventArgs e) => CellFormatting?.Invoke(this, e);

        public void RunExport(string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write)) RunExport(stream);
        }

        public void RunExport(Stream stream)
        {
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            var table = FormattedTable();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false }))
            {
                writer.WriteStartDocument();
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", ss);
                writer.WriteAttributeString("xmlns", "ss", null, ss);
                writer.WriteAttributeString("xmlns", "x", null, "urn:schemas-microsoft-com:office:excel");
                if (ExportVisualSettings)
                {
                    writer.WriteStartElement("Styles", ss);
                    writer.WriteStartElement("Style", ss);
                    writer.WriteAttributeString("ID", ss, "header");
                    writer.WriteStartElement("Font", ss);
                    writer.WriteAttributeString("Bold", ss, "1");
                    writer.WriteEndElement();
                    writer.WriteStartElement("Interior", ss);
                    writer.WriteAttributeString("Color", ss, "#E0E0E0");
                    writer.WriteAttributeString("Pattern", ss, "Solid");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("Worksheet", ss);
                writer.WriteAttributeString("Name", ss, SheetName);
                writer.WriteStartElement("Table", ss);
                foreach (var line in table)
                {
                    writer.WriteStartElement("Row", ss);
                    foreach (var cell in line)
                    {
                        writer.WriteStartElement("Cell", ss);
                        if (ExportVisualSettings && cell.IsHeader) writer.WriteAttributeString("StyleID", ss, "header");
                        writer.WriteStartElement("Data", ss);
                        bool number = !cell.IsHeader && IsNumber(cell.Value);
                        writer.WriteAttributeString("Type", ss, number ? "Number" : "String");
                        writer.WriteString(number ? Convert.ToString(cell.Value, CultureInfo.InvariantCulture) : CellText(cell));
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
    }
}
