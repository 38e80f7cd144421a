/*
 * Turns template series into one series per value of an SQL query, applies the per-series settings
 * read from the Properties table, and writes the chart out as a minimal PDF. Properties is shared
 * state keyed "SERIES::KEY": create_sub_series copies a template's entries to each new series name
 * before calling add_series, so lookups by the new name, as in update_properties, find them.
 * m_SubSeriesValues ties each generated name to the query value it stands for. ExportPDF stands
 * apart: it renders the chart to an image and builds the PDF objects, cross-reference table and
 * trailer by hand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using Telerik.WinControls.UI;
using Telerik.Charting;

namespace InfoCenter
{
    /// <summary>
    /// Sub series, the per-series properties ("SERIES::KEY") and the PDF export of the chart.
    /// </summary>
    public partial class ChartControl
    {
        // Sub series name -> the value passed as the "?" parameter of the template's SQL.
        private readonly Dictionary<string, string> m_SubSeriesValues = new Dictionary<string, string>();

        /// <summary>
        /// A series with the property "SERIES::SUBSERIES" is a template: that property is an SQL
        /// script whose first column lists the sub series. Each value v becomes the series
        /// "SERIES.V" with the template's type, connection, SQL and properties (legend title v);
        /// bind_element passes v as the "?" parameter of the SQL. The template itself is removed.
        /// Runs once until clear().
        /// </summary>
        protected void create_sub_series()
        {
            // The flag is set before any work, so a template whose query fails is not retried on
            // later calls.
            if (m_blSubSeriesCreated)
                return;
            m_blSubSeriesCreated = true;
            m_SubSeriesValues.Clear();

            // Templates are gathered into a list first because the loop below removes them from
            // chartControl1.Series, and a collection may not be changed while it is being
            // enumerated.
            var templates = new List<ChartSeries>();
            foreach (ChartSeries series in chartControl1.Series)
                if (Properties.ContainsKey(series.Name + "::SUBSERIES") && !String.IsNullOrEmpty(Properties[series.Name + "::SUBSERIES"]))
                    templates.Add(series);

            foreach (var template in templates)
            {
                string strTemplate = template.Name;
                var values = new List<string>();
                try
                {
                    // The connection string is looked up by the template's name, so each template
                    // can use its own connection.
                    using (var connection = new OleDbConnection(get_ConnectionString(strTemplate)))
                    {
                        connection.Open();
                        var command = new OleDbCommand(prepare_sqlscript(Properties[strTemplate + "::SUBSERIES"]), connection);
                        command.CommandTimeout = CommandTimeout;
                        // Only the first column is read, and null values are skipped. Duplicate
                        // values are dropped later, once their names are built.
                        using (var reader = command.ExecuteReader())
                            while (reader.Read())
                                if (!reader.IsDBNull(0))
                                    values.Add(Convert.ToString(reader[0]));
                    }
                }
                catch (Exception e)
                {
                    // On failure the error is logged and the template stays in the chart as an
                    // ordinary series, while the other templates are still processed. The code
                    // equals 0x10000002, the same value GanttControl.fill returns when a query
                    // fails.
                    m_strErrorMsg = e.GetType().ToString() + ": " + e.Message;
                    m_nErrorCode = 268435458;
                    infoCenterBase.SysLog(m_strErrorMsg, "CHART", m_nErrorCode, 3);
                    continue;
                }

                // This point is reached even when the query returned no rows, so a template with
                // an empty result is removed and leaves no series behind.
                m_blSubSeriesFound = true;
                chartControl1.Series.Remove(template);
                template.Dispose();

                // The template's properties are copied into a list because the loop below adds
                // entries to Properties while this snapshot is read.
                var templateProperties = new List<KeyValuePair<string, string>>();
                foreach (var property in Properties)
                    if (property.Key.StartsWith(strTemplate + "::"))
                        templateProperties.Add(property);

                foreach (var value in values)
                {
                    // The new name is upper-cased: template "SALES" and value "north" give
                    // "SALES.NORTH". Values differing only in case, such as "North" and "north",
                    // give the same name, so only the first one becomes a series.
                    string strSubSeries = (strTemplate + "." + value).ToUpper();
                    if (m_SubSeriesValues.ContainsKey(strSubSeries))
                        continue;

                    // Each template property except SUBSERIES is copied with its prefix rewritten,
                    // for example "SALES::COLOR" becomes "SALES.NORTH::COLOR", overwriting any
                    // existing entry of that name. Leaving out SUBSERIES keeps the new series from
                    // becoming a template itself.
                    foreach (var property in templateProperties)
                        if (!property.Key.EndsWith("::SUBSERIES"))
                            Properties[strSubSeries + property.Key.Substring(strTemplate.Length)] = property.Value;
                    // The raw value becomes the legend title only when no title was copied from
                    // the template or set before.
                    if (!Properties.ContainsKey(strSubSeries + "::LEGENDTITLE"))
                        Properties[strSubSeries + "::LEGENDTITLE"] = value;
                    if (SQLConnections.Contains(strTemplate))
                        SQLConnections[strSubSeries] = SQLConnections[strTemplate];

                    // The value is recorded before add_series runs, so the SQL parameter for this
                    // name is already known when the series is added.
                    m_SubSeriesValues[strSubSeries] = value;
                    add_series(strSubSeries, Properties[strTemplate + "::CHARTTYPE"], get_SQLCommand(strTemplate));
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the properties set for one series: LEGENDTITLE (or TITLE), LABELFORMAT,
        /// SHOWLABELS, COLOR with TRANSPARENCY (0-100 percent, '.' as decimal separator) and YAXIS2
        /// (plots the series against a second value axis on the right). Values are macro-expanded
        /// at each fill.
        /// </summary>
        protected void update_properties(string strSeries)
        {
            // This is a linear search. If several series share the name, the last one wins; if
            // none matches, nothing is changed.
            ChartSeries series = null;
            foreach (ChartSeries chartSeries in chartControl1.Series)
                if (chartSeries.Name == strSeries)
                    series = chartSeries;
            if (series == null)
                return;

            // Legend title, label format and the second axis apply only to cartesian series;
            // labels and color apply to any series.
            var cartesian = series as CartesianSeries;
            string strValue;

            // LEGENDTITLE takes precedence; TITLE is read only when LEGENDTITLE is absent or null.
            if (cartesian != null && (TryGetSeriesProperty(strSeries, "LEGENDTITLE", out strValue) || TryGetSeriesProperty(strSeries, "TITLE", out strValue)))
                cartesian.LegendTitle = strValue;

            if (cartesian != null && TryGetSeriesProperty(strSeries, "LABELFORMAT", out strValue))
                cartesian.LabelFormat = strValue;

            // SHOWLABELS is read through PropertyValueIsTrue on the raw key, without the macro
            // expansion that TryGetSeriesProperty applies.
            if (Properties.ContainsKey(strSeries + "::SHOWLABELS"))
                series.ShowLabels = PropertyValueIsTrue(strSeries + "::SHOWLABELS");

            if (TryGetSeriesProperty(strSeries, "COLOR", out strValue))
            {
                Color color = Helpers.ColorFromValue(strValue);
                double transparency;
                // The parsed percentage is clamped and truncated: 25 gives an alpha of 255*75/100
                // = 191 by integer division, 150 is clamped to 100 and gives alpha 0, -5 becomes 0
                // and gives 255, and 12.7 is stored as 12. TRANSPARENCY without COLOR has no
                // effect.
                if (TryGetSeriesProperty(strSeries, "TRANSPARENCY", out strValue) && Double.TryParse(strValue, NumberStyles.Float, m_PropertyProvider, out transparency))
                {
                    m_Transparency[strSeries] = (int)Math.Max(0, Math.Min(100, transparency));
                    color = Color.FromArgb(255 * (100 - m_Transparency[strSeries]) / 100, color);
                }
                // The same color is used for both fill and border.
                series.BackColor = color;
                series.BorderColor = color;
            }

            if (cartesian != null && PropertyValueIsTrue(strSeries + "::YAXIS2"))
            {
                // An existing second axis is reused if there is one; otherwise a new axis is
                // placed on the right.
                LinearAxis axis = GetYAxis2(series);
                if (axis == null)
                {
                    axis = new LinearAxis();
                    axis.AxisType = AxisType.Second;
                    axis.HorizontalLocation = AxisHorizontalLocation.Right;
                }
                cartesian.VerticalAxis = axis;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns false for a missing or null value. The macros are expanded on every call, so the
        /// result reflects the macro values at that moment.
        /// </summary>
        private bool TryGetSeriesProperty(string strSeries, string strKey, out string strValue)
        {
            if (!Properties.TryGetValue(strSeries + "::" + strKey, out strValue) || strValue == null)
                return false;

            strValue = infoCenterBase.do_macros(strValue);
            return true;
        }

        /// <summary>
        /// Writes the chart as a one-page PDF (A4 landscape) holding the chart image; returns true
        /// once the document is written. The stream is left open.
        /// </summary>
        public bool ExportPDF(Stream stream)
        {
            // The sizes are in PDF points of 1/72 inch: 842 x 595 is the A4 page, and 28 is a
            // margin of about 1 cm on each side.
            const int nPageWidth = 842, nPageHeight = 595, nMargin = 28;

            // Same image path as the clipboard export, re-encoded as JPEG for the PDF.
            var png = new MemoryStream();
            // 1123 x 794 pixels has about the same aspect ratio as the page, roughly 1.414, so
            // little space is lost when the image is scaled.
            chartControl1.ExportToImage(png, new Size(1123, 794), ImageFormat.Png);
            png.Position = 0;
            byte[] jpeg;
            int nWidth, nHeight;
            // The PNG is flattened onto white in a 24-bit bitmap because JPEG has no alpha
            // channel; transparent areas come out white.
            using (var image = new Bitmap(png))
            using (var rgb = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(rgb))
                {
                    g.Clear(Color.White);
                    g.DrawImage(image, 0, 0, image.Width, image.Height);
                }
                var buffer = new MemoryStream();
                rgb.Save(buffer, ImageFormat.Jpeg);
                jpeg = buffer.ToArray();
                nWidth = rgb.Width;
                nHeight = rgb.Height;
            }

            // The image is fitted inside the margins. For a 1123 x 794 bitmap the scale is
            // min(786/1123, 539/794) ≈ 0.679, giving about 762 x 539 points.
            double scale = Math.Min((nPageWidth - 2.0 * nMargin) / nWidth, (nPageHeight - 2.0 * nMargin) / nHeight);
            double w = nWidth * scale, h = nHeight * scale;
            // The cm matrix stretches the unit-square image to w x h and moves it to the centre;
            // in the example above the offsets are about 39.8 and 28. The invariant culture makes
            // sure PDF numbers use '.' as the decimal point.
            string content = String.Format(CultureInfo.InvariantCulture, "q {0:0.##} 0 0 {1:0.##} {2:0.##} {3:0.##} cm /Im0 Do Q", w, h, (nPageWidth - w) / 2, (nPageHeight - h) / 2);

            var pdf = new MemoryStream();
            // Records the byte offset where each of objects 1 to 5 begins, taken just before that
            // object is written. The cross-reference table needs these offsets.
            var offsets = new List<long>();
            // Every text written is ASCII, so a string's Length equals its byte count; this is why
            // object 5 can use content.Length as its /Length.
            Action<string> write = text => { byte[] b = Encoding.ASCII.GetBytes(text); pdf.Write(b, 0, b.Length); };

            write("%PDF-1.4\n");
            offsets.Add(pdf.Position);
            write("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
            offsets.Add(pdf.Position);
            write("2 0 obj\n<< /Type /Pages /Kids [3 0 R] /Count 1 >>\nendobj\n");
            offsets.Add(pdf.Position);
            write("3 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + nPageWidth + " " + nPageHeight + "] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>\nendobj\n");
            offsets.Add(pdf.Position);
            // /DCTDecode marks the stream data as JPEG. /Length is the JPEG byte count, and the
            // dimensions come from the flattened bitmap.
            write("4 0 obj\n<< /Type /XObject /Subtype /Image /Width " + nWidth + " /Height " + nHeight + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length + " >>\nstream\n");
            pdf.Write(jpeg, 0, jpeg.Length);
            write("\nendstream\nendobj\n");
            offsets.Add(pdf.Position);
            write("5 0 obj\n<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream\nendobj\n");

            long xref = pdf.Position;
            // "0 6" declares six entries, starting with the free entry for object 0. Every entry
            // is exactly 20 bytes: a 10-digit offset, a 5-digit generation number, the letter n or
            // f, and a space plus newline.
            write("xref\n0 6\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                write(offset.ToString("0000000000") + " 00000 n \n");
            // startxref gives the byte offset of the xref keyword, which the reader uses to find
            // the table.
            write("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");

            // The whole document is built in memory and only then copied, so the target stream
            // receives nothing if building fails midway.
            pdf.WriteTo(stream);
            stream.Flush();

            GC.KeepAlive(this);
            // Reaching this line means everything was written; exceptions from rendering or
            // writing are not caught here and reach the caller.
            return true;
        }
    }
}
