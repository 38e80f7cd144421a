// Stand-in for Telerik's flow document model (Telerik.WinForms.Documents): RadDocument with paragraphs and tables, HTML import/export, RTF export.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Telerik.WinForms.Documents.Model
{
    public enum PageOrientation { Portrait, Landscape, Rotate180, Rotate270 }

    public enum DocumentLayoutMode { Paged, Flow, FlowNoWrap }

    /// <summary>A document: blocks (paragraphs and tables) in one section.</summary>
    public class RadDocument
    {
        public List<Block> Blocks { get; } = new List<Block>();

        public PageOrientation SectionDefaultPageOrientation { get; set; }

        public Layout.Padding SectionDefaultPageMargin { get; set; }

        /// <summary>The document's text, paragraphs and table rows on lines, cells tab-separated.</summary>
        public override string ToString() => string.Join(Environment.NewLine, Blocks.Select(b => b.ToString()));
    }

    public abstract class Block { }

    public class Paragraph : Block
    {
        public Paragraph() { }

        public Paragraph(string text) { Inlines.Add(new Span(text)); }

        public List<Span> Inlines { get; } = new List<Span>();

        public Layout.RadTextAlignment TextAlignment { get; set; }

        public override string ToString() => string.Concat(Inlines.Select(i => i.Text));
    }

    public class Span
    {
        public Span(string text) { Text = text ?? ""; }

        public string Text { get; set; }

        public bool FontBold { get; set; }
    }

    public class Table : Block
    {
        public List<TableRow> Rows { get; } = new List<TableRow>();

        public override string ToString() => string.Join(Environment.NewLine, Rows.Select(r => string.Join("\t", r.Cells.Select(c => c.ToString()))));
    }

    public class TableRow
    {
        public List<TableCell> Cells { get; } = new List<TableCell>();
    }

    public class TableCell
    {
        public TableCell() { }

        public TableCell(string text) { Blocks.Add(new Paragraph(text)); }

        public List<Block> Blocks { get; } = new List<Block>();

        public Layout.RadVerticalAlignment VerticalAlignment { get; set; }

        public int ColumnSpan { get; set; } = 1;

        public override string ToString() => string.Join(" ", Blocks.Select(b => b.ToString()));
    }
}

namespace Telerik.WinForms.Documents.Model.Styles
{
    public enum BuiltInStylesVersion { Office2013, Office2019 }
}

namespace Telerik.WinForms.Documents.Layout
{
    public enum RadTextAlignment { Left, Center, Right, Justify }

    public enum RadVerticalAlignment { Top, Center, Bottom }

    public class Padding
    {
        public Padding(int all) : this(all, all, all, all) { }

        public Padding(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}

namespace Telerik.Windows.Documents.Media
{
    public static class Unit
    {
        /// <summary>Millimetres to device independent pixels (1/96 inch).</summary>
        public static double MmToDip(double mm) => mm * 96.0 / 25.4;
    }
}

namespace Telerik.WinForms.Documents.FormatProviders
{
    using Telerik.WinForms.Documents.Model;

    public interface IDocumentFormatProvider
    {
        RadDocument Import(Stream input);
        void Export(RadDocument document, Stream output);
    }

    public static class DocumentFormatProvidersManager
    {
        /// <summary>HTML and RTF providers by file extension; null for any other.</summary>
        public static IDocumentFormatProvider GetProviderByExtension(string extension)
        {
            switch ((extension ?? "").ToLowerInvariant())
            {
                case ".html":
                case ".htm": return new Html.HtmlFormatProvider();
                case ".rtf": return new Rtf.RtfFormatProvider();
                default: return null;
            }
        }
    }
}

namespace Telerik.WinForms.Documents.FormatProviders.Html
{
    using Telerik.WinForms.Documents.Layout;
    using Telerik.WinForms.Documents.Model;

    /// <summary>Writes paragraphs as &lt;p&gt; and tables as &lt;table&gt;; reads the same back (other tags are dropped, their text kept).</summary>
    public class HtmlFormatProvider : IDocumentFormatProvider
    {
        public void Export(RadDocument document, Stream output)
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\" /></head>\n<body>\n");
            foreach (var block in document.Blocks)
                WriteBlock(sb, block);
            sb.Append("</body>\n</html>\n");
            var bytes = new UTF8Encoding(false).GetBytes(sb.ToString());
            output.Write(bytes, 0, bytes.Length);
        }

        private static void WriteBlock(StringBuilder sb, Block block)
        {
            if (block is Paragraph p)
            {
                sb.Append(p.TextAlignment == RadTextAlignment.Left ? "<p>" : "<p style=\"text-align:" + p.TextAlignment.ToString().ToLowerInvariant() + "\">");
                foreach (var span in p.Inlines)
                {
                    var text = WebUtility.HtmlEncode(span.Text).Replace("\n", "<br />");
                    sb.Append(span.FontBold ? "<b>" + text + "</b>" : text);
                }
                sb.Append("</p>\n");
            }
            else if (block is Table t)
            {
                sb.Append("<table border=\"1\">\n");
                foreach (var row in t.Rows)
                {
                    sb.Append("<tr>");
                    foreach (var cell in row.Cells)
                    {
                        sb.Append(cell.ColumnSpan > 1 ? "<td colspan=\"" + cell.ColumnSpan + "\">" : "<td>");
                        foreach (var inner in cell.Blocks)
                            WriteBlock(sb, inner);
                        sb.Append("</td>");
                    }
                    sb.Append("</tr>\n");
                }
                sb.Append("</table>\n");
            }
        }

        public RadDocument Import(Stream input)
        {
            string html = new StreamReader(input, Encoding.UTF8).ReadToEnd();
            var doc = new RadDocument();
            var body = Regex.Match(html, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (body.Success)
                html = body.Groups[1].Value;
            html = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>|<!--.*?-->", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            Table table = null;
            TableRow row = null;
            TableCell cell = null;
            var text = new StringBuilder();
            var align = RadTextAlignment.Left;

            void Flush()
            {
                string s = WebUtility.HtmlDecode(Regex.Replace(text.ToString(), @"[ \t\r\n]+", " ")).Replace("\u0001", "\n").Trim(' ');
                text.Clear();
                if (s.Length == 0)
                    return;
                var para = new Paragraph(s) { TextAlignment = align };
                if (cell != null)
                    cell.Blocks.Add(para);
                else
                    doc.Blocks.Add(para);
            }

            foreach (Match m in Regex.Matches(html, @"<(/?)([a-zA-Z0-9]+)([^>]*)>|[^<]+|<", RegexOptions.Singleline))
            {
                if (!m.Groups[2].Success)
                {
                    text.Append(m.Value);
                    continue;
                }
                bool close = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                switch (tag)
                {
                    case "br":
                        text.Append('\u0001');
                        break;
                    case "p": case "div": case "h1": case "h2": case "h3": case "h4": case "h5": case "h6": case "li":
                        Flush();
                        var a = Regex.Match(m.Groups[3].Value, @"text-align\s*:\s*(\w+)|align\s*=\s*""?(\w+)", RegexOptions.IgnoreCase);
                        align = RadTextAlignment.Left;
                        if (!close && a.Success)
                            Enum.TryParse(a.Groups[1].Success ? a.Groups[1].Value : a.Groups[2].Value, true, out align);
                        break;
                    case "table":
                        Flush();
                        if (!close) { table = new Table(); doc.Blocks.Add(table); }
                        else table = null;
                        break;
                    case "tr":
                        Flush();
                        cell = null;
                        if (!close && table != null) { row = new TableRow(); table.Rows.Add(row); }
                        break;
                    case "td": case "th":
                        Flush();
                        if (!close && row != null)
                        {
                            cell = new TableCell();
                            var span = Regex.Match(m.Groups[3].Value, @"colspan\s*=\s*""?(\d+)", RegexOptions.IgnoreCase);
                            if (span.Success) cell.ColumnSpan = int.Parse(span.Groups[1].Value);
                            row.Cells.Add(cell);
                        }
                        else cell = null;
                        break;
                }
            }
            Flush();
            return doc;
        }
    }
}

namespace Telerik.WinForms.Documents.FormatProviders.Rtf
{
    using Telerik.WinForms.Documents.Layout;
    using Telerik.WinForms.Documents.Model;

    /// <summary>Writes plain RTF: paragraphs with their alignment and tables as RTF rows.</summary>
    public class RtfFormatProvider : IDocumentFormatProvider
    {
        /// <summary>
        /// Import always throws in this stub, whereas Telerik's RtfFormatProvider reads RTF into a
        /// RadDocument.
        /// </summary>
        public RadDocument Import(Stream input) => throw new NotSupportedException("RTF import is not part of this stand-in.");

        public void Export(RadDocument document, Stream output)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20" + "\n");
            foreach (var block in document.Blocks)
            {
                if (block is Paragraph p)
                    sb.Append(@"\pard" + Align(p.TextAlignment) + " " + Text(p) + "\\par\n");
                else if (block is Table t)
                {
                    foreach (var row in t.Rows)
                    {
                        sb.Append(@"\trowd");
                        int x = 0;
                        foreach (var cell in row.Cells)
                            sb.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx" + (x += 1800 * Math.Max(1, cell.ColumnSpan)));
                        foreach (var cell in row.Cells)
                        {
                            var first = cell.Blocks.OfType<Paragraph>().FirstOrDefault();
                            sb.Append(@"\pard\intbl" + Align(first?.TextAlignment ?? RadTextAlignment.Left) + " "
                                + string.Join(@"\line ", cell.Blocks.OfType<Paragraph>().Select(Text)) + @"\cell");
                        }
                        sb.Append("\\row\n");
                    }
                    sb.Append("\\pard\n");
                }
            }
            sb.Append("}");
            var bytes = Encoding.ASCII.GetBytes(sb.ToString());
            output.Write(bytes, 0, bytes.Length);
        }

        private static string Align(RadTextAlignment a) =>
            a == RadTextAlignment.Center ? @"\qc" : a == RadTextAlignment.Right ? @"\qr" : a == RadTextAlignment.Justify ? @"\qj" : @"\ql";

        private static string Text(Paragraph p)
        {
            var sb = new StringBuilder();
            foreach (var span in p.Inlines)
            {
                if (span.FontBold) sb.Append(@"{\b ");
                foreach (char c in span.Text)
                {
                    if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                    else if (c == '\n') sb.Append(@"\line ");
                    else if (c > 127) sb.Append(@"\u" + (short)c + "?");
                    else sb.Append(c);
                }
                if (span.FontBold) sb.Append("}");
            }
            return sb.ToString();
        }
    }
}

