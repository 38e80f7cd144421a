/*
 * Exports a RadPivotGrid to HTML and copies a pivot grid's group range to the clipboard.
 * RunExport(fileName) opens the file and hands it to RunExport(Stream), which builds a RadDocument
 * through GenerateRadDocument and writes it with the HtmlFormatProvider. While the base spread
 * export formats cells, OnCellFormatting right-aligns Decimal values, keeps each cell in Cells and
 * records the largest row and column index met. CopyToClipboard is static and works on any pivot
 * grid element, apart from the exporter's state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Telerik.WinControls.Export;
using Telerik.WinControls.UI;

namespace TelerikExtensions
{/// <summary>
/// Provides ability to export data from a RadPivotGrid to an HTML stream. To perform the export,
/// call the RunExport() method
/// </summary>
    public partial class PivotGridHtmlExport : PivotGridSpreadExport
    {
        private string m_caption;
        private int m_rowCount;
        private int m_columnCount;
        /// <summary>
        /// Holds every formatted cell in the order OnCellFormatting receives them; the list is
        /// created once in the constructor.
        /// </summary>
        List<Telerik.WinControls.Export.PivotGridSpreadExportCellElement> Cells;
        private Telerik.WinControls.UI.RadPivotGrid pivot;

        public PivotGridHtmlExport(RadPivotGrid _pivot) : base(_pivot)
        {

            this.Cells = new List<PivotGridSpreadExportCellElement>();
            this.m_rowCount = 0;
            this.m_columnCount = 0;
            pivot = _pivot;
        }


        public void RunExport(string fileName)
        {
            // FileMode.Create overwrites an existing file. The file is closed also when
            // RunExport(Stream) throws.
            FileStream fs = new FileStream(fileName, FileMode.Create);
            try
            {
                this.RunExport(fs);
            }
            finally
            {
                fs.Close();
            }
        }

        /// <summary>
        /// If GenerateRadDocument returns null, nothing is written. The stream is not closed here,
        /// so the caller keeps ownership of it.
        /// </summary>
        public void RunExport(Stream stream)
        {


            // Every exception from document generation or HTML export reaches the caller, which
            // reports the failed export.
            try
            {
                var document = this.GenerateRadDocument();

                if (document != null)
                {
                    Telerik.WinForms.Documents.FormatProviders.Html.HtmlFormatProvider provider = new Telerik.WinForms.Documents.FormatProviders.Html.HtmlFormatProvider();
                    provider.Export(document, stream);
                }
            }
            catch (Exception)
            {

                throw;
            }
       }

        /// <summary>
        /// Finds the row and column group nodes with the smallest and largest Index among nodes
        /// that have a Group, then copies the range they span. Example: row nodes with indices 3, 1
        /// and 5 give minRow 1 and maxRow 5; on equal indices the node met first is kept, because
        /// the comparisons are strict. Returns false, copying nothing, when either axis has no node
        /// with a Group.
        /// </summary>
        public static bool CopyToClipboard(RadPivotGridElement pivotGrid)
        {
            PivotGroupNode minRow = null;
            PivotGroupNode maxRow = null;
            PivotGroupNode minColumn = null;
            PivotGroupNode maxColumn = null;

            foreach (PivotGroupNode node in pivotGrid.GetRowGroups())
            {
                if (node.Group != null)
                {
                    if (null == minRow)
                    {
                        minRow = node;
                    }
                    else
                    {
                        if (minRow.Index > node.Index)
                            minRow = node;
                    }

                    if (null == maxRow)
                    {
                        maxRow = node;
                    }
                    else
                    {
                        if (maxRow.Index < node.Index)
                            maxRow = node;
                    }
                }

            }

            foreach (PivotGroupNode node in pivotGrid.GetColumnGroups())
            {
                if (node.Group != null)
                {
                    if (null == minColumn)
                    {
                        minColumn = node;
                    }
                    else
                    {
                        if (minColumn.Index > node.Index)
                            minColumn = node;
                    }

                    if (null == maxColumn)
                    {
                        maxColumn = node;
                    }
                    else
                    {
                        if (maxColumn.Index < node.Index)
                            maxColumn = node;
                    }
                }
            }

            if (null != minRow && null != maxRow && null != minColumn && null != maxColumn)
            {
                pivotGrid.CopyToClipboard(minRow, minColumn, maxRow, maxColumn);
                return true;
            }

            return false;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the caption
        /// </summary>
        public string Caption
        {
            get
            {
                return this.m_caption;
            }
            set
            {
                this.m_caption = value;
            }
        }

        private int rowCount
        {
            get { return m_rowCount; }
            set { m_rowCount = value; }
        }

        private int columnCount
        {
            get { return m_columnCount; }
            set { m_columnCount = value; }
        }
        #endregion

        /// <summary>
        /// Base handling runs first, so for values whose exact type is Decimal the right alignment
        /// set here is the one that stays. Other numeric types keep their alignment.
        /// </summary>
        protected override void OnCellFormatting(PivotGridSpreadExportCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.Cell.Value != null && e.Cell.Value.GetType() == typeof(Decimal))
            {
                e.Cell.TextAlignment = ContentAlignment.MiddleRight;
            }
            Cells.Add(e.Cell);
            // These hold the largest indices, not counts: cells at row indices 0 to 4 leave
            // rowCount at 4.
            columnCount = Math.Max(columnCount, e.ColumnIndex);
            rowCount = Math.Max(rowCount, e.RowIndex);
        }

        /// <summary>
        /// Maps a ContentAlignment to its vertical part: Top, Middle and Bottom values give Top,
        /// Center and Bottom. Any other value, such as a combined flag, falls back to Top.
        /// </summary>
        protected Telerik.WinForms.Documents.Layout.RadVerticalAlignment GetVerticalAlignment(ContentAlignment verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    return Telerik.WinForms.Documents.Layout.RadVerticalAlignment.Top;

                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleRight:
                    return Telerik.WinForms.Documents.Layout.RadVerticalAlignment.Center;

                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomRight:
                    return Telerik.WinForms.Documents.Layout.RadVerticalAlignment.Bottom;
                default:
                    return Telerik.WinForms.Documents.Layout.RadVerticalAlignment.Top;
            }
        }

        /// <summary>
        /// Maps a ContentAlignment to its horizontal part: Center values give Center, Right values
        /// give Right, and Left values and anything else give Left. Example: MiddleRight gives
        /// Right here and Center in GetVerticalAlignment.
        /// </summary>
        protected Telerik.WinForms.Documents.Layout.RadTextAlignment GetTextAlignment(ContentAlignment textAlignment)
        {
            switch (textAlignment)
            {

                case ContentAlignment.BottomCenter:
                    return Telerik.WinForms.Documents.Layout.RadTextAlignment.Center;
                case ContentAlignment.BottomRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.TopRight:
                    return Telerik.WinForms.Documents.Layout.RadTextAlignment.Right;
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.TopCenter:
                    return Telerik.WinForms.Documents.Layout.RadTextAlignment.Center;
                default:

                    return Telerik.WinForms.Documents.Layout.RadTextAlignment.Left;
            }
        }


    }
}
