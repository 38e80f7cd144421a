using System;
using System.IO;
using Telerik.WinControls.Export;
using Telerik.WinForms.Documents.Layout;
using Telerik.WinForms.Documents.Model;

namespace TelerikExtensions
{
    public partial class PivotGridHtmlExport
    {
        /// <summary>
        /// Runs the spread export into a scratch stream so that every cell passes OnCellFormatting
        /// (row by row), then lays the collected cells out as a table under the caption. Returns
        /// null when the pivot has no cells.
        /// </summary>
        private RadDocument GenerateRadDocument()
        {
            Cells.Clear();
            rowCount = 0;
            columnCount = 0;
            using (var scratch = new MemoryStream())
                base.RunExport(scratch, new SpreadExportRenderer());

            if (Cells.Count == 0)
                return null;

            var document = new RadDocument();
            if (!string.IsNullOrEmpty(Caption))
            {
                var caption = new Paragraph(Caption);
                caption.TextAlignment = RadTextAlignment.Center;
                document.Blocks.Add(caption);
            }

            // columnCount is the highest column index, so a row holds columnCount + 1 cells.
            var table = new Table();
            TableRow row = null;
            for (int i = 0; i < Cells.Count; i++)
            {
                if (i % (columnCount + 1) == 0)
                {
                    row = new TableRow();
                    table.Rows.Add(row);
                }

                var paragraph = new Paragraph(Cells[i].Text ?? Convert.ToString(Cells[i].Value));
                paragraph.TextAlignment = GetTextAlignment(Cells[i].TextAlignment);
                var cell = new TableCell();
                cell.Blocks.Add(paragraph);
                cell.VerticalAlignment = GetVerticalAlignment(Cells[i].TextAlignment);
                row.Cells.Add(cell);
            }
            document.Blocks.Add(table);

            return document;
        }
    }
}
