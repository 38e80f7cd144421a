// Stand-in for Telerik UI for WinForms RadPivotGrid: groups its DataSource by the layout's row and column fields and aggregates the layout's aggregate fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls.UI.PivotFieldList;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// The pivot layout. Written by SaveLayout and read by LoadLayout as plain XML:
    /// &lt;RadPivotGrid&gt;&lt;RowGroupDescriptions&gt;&lt;Field Name="..."/&gt;...&lt;/RowGroupDescriptions&gt;
    /// &lt;ColumnGroupDescriptions&gt;...&lt;/ColumnGroupDescriptions&gt;
    /// &lt;AggregateDescriptions&gt;&lt;Field Name="..." Function="Sum|Count|Average|Min|Max"/&gt;...&lt;/AggregateDescriptions&gt;&lt;/RadPivotGrid&gt;
    /// </summary>
    public class PivotLayout
    {
        public List<string> RowFields { get; } = new List<string>();
        public List<string> ColumnFields { get; } = new List<string>();
        public List<PivotAggregateField> AggregateFields { get; } = new List<PivotAggregateField>();
        public List<string> FilterFields { get; } = new List<string>();

        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement("RadPivotGrid");
            WriteFields(writer, "RowGroupDescriptions", RowFields);
            WriteFields(writer, "ColumnGroupDescriptions", ColumnFields);
            writer.WriteStartElement("AggregateDescriptions");
            foreach (var aggregate in AggregateFields)
            {
                writer.WriteStartElement("Field");
                writer.WriteAttributeString("Name", aggregate.Name);
                writer.WriteAttributeString("Function", aggregate.Function);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            WriteFields(writer, "FilterDescriptions", FilterFields);
            writer.WriteEndElement();
        }

        private static void WriteFields(XmlWriter writer, string name, List<string> fields)
        {
            writer.WriteStartElement(name);
            foreach (var field in fields)
            {
                writer.WriteStartElement("Field");
                writer.WriteAttributeString("Name", field);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public static PivotLayout Read(XmlReader reader)
        {
            var document = new XmlDocument();
            document.Load(reader);
            var root = document.DocumentElement;
            if (root != null && root.Name != "RadPivotGrid")
                root = root.SelectSingleNode("//RadPivotGrid") as XmlElement ?? root;
            var layout = new PivotLayout();
            if (root == null) return layout;
            ReadFields(root, "RowGroupDescriptions", layout.RowFields);
            ReadFields(root, "ColumnGroupDescriptions", layout.ColumnFields);
            ReadFields(root, "FilterDescriptions", layout.FilterFields);
            if (root.SelectSingleNode("AggregateDescriptions") is XmlElement aggregates)
            {
                foreach (XmlElement field in aggregates.ChildNodes.OfType<XmlElement>())
                {
                    var name = FieldName(field);
                    if (string.IsNullOrEmpty(name)) continue;
                    var function = field.GetAttribute("Function");
                    if (string.IsNullOrEmpty(function)) function = field.GetAttribute("AggregateFunction");
                    layout.AggregateFields.Add(new PivotAggregateField(name, string.IsNullOrEmpty(function) ? "Sum" : function));
                }
            }
            return layout;
        }

        private static void ReadFields(XmlElement root, string name, List<string> target)
        {
            if (!(root.SelectSingleNode(name) is XmlElement list)) return;
            foreach (XmlElement field in list.ChildNodes.OfType<XmlElement>())
            {
                var fieldName = FieldName(field);
                if (!string.IsNullOrEmpty(fieldName)) target.Add(fieldName);
            }
        }

        private static string FieldName(XmlElement field)
        {
            var name = field.GetAttribute("Name");
            if (string.IsNullOrEmpty(name)) name = field.GetAttribute("PropertyName");
            if (string.IsNullOrEmpty(name)) name = field.InnerText.Trim();
            return name;
        }
    }

    public class PivotAggregateField
    {
        public PivotAggregateField(string name, string function)
        {
            Name = name;
            Function = NormalizeFunction(function);
        }

        public string Name { get; }

        /// <summary>Sum, Count, Average, Min or Max.</summary>
        public string Function { get; }

        public string DisplayName => Function + " of " + Name;

        private static string NormalizeFunction(string function)
        {
            // Only these five names are kept and any other name falls back to Sum, while Telerik's
            // pivot also offers aggregate functions such as Product, StdDev and Var.
            foreach (var known in new[] { "Sum", "Count", "Average", "Min", "Max" })
                if (string.Equals(known, function, StringComparison.OrdinalIgnoreCase)) return known;
            return "Sum";
        }

        /// <summary>Aggregates the values: Count counts the non-empty ones; the others work on their decimal values.</summary>
        internal object Aggregate(IEnumerable<object> values)
        {
            var present = values.Where(v => v != null && !(v is DBNull)).ToList();
            if (Function == "Count") return present.Count;
            var numbers = new List<decimal>();
            foreach (var value in present)
            {
                try { numbers.Add(Convert.ToDecimal(value, CultureInfo.CurrentCulture)); }
                catch (FormatException) { }
                catch (InvalidCastException) { }
            }
            if (numbers.Count == 0) return null;
            switch (Function)
            {
                case "Average": return numbers.Average();
                case "Min": return numbers.Min();
                case "Max": return numbers.Max();
                default: return numbers.Sum();
            }
        }
    }

    /// <summary>One group of a row or column field (a distinct value, under its parent group).</summary>
    public class PivotGroup
    {
        internal PivotGroup(object key, int level, PivotGroup parent)
        {
            Key = key;
            Level = level;
            Parent = parent;
            Name = key == null || key is DBNull ? "(blank)" : Convert.ToString(key, CultureInfo.CurrentCulture);
        }

        public object Key { get; }
        public string Name { get; }
        public int Level { get; }
        public PivotGroup Parent { get; }
        internal List<PivotGroup> Children { get; } = new List<PivotGroup>();

        internal object[] Path()
        {
            var path = new List<object>();
            for (var g = this; g != null; g = g.Parent) path.Insert(0, g.Key);
            return path.ToArray();
        }

        public override string ToString() => Name;
    }

    public enum PivotGroupNodeType { Data, Subtotal, GrandTotal, Aggregate }

    /// <summary>A row or column of the pivot: a group, a subtotal of a group, or the grand total (Group is null).</summary>
    public class PivotGroupNode
    {
        internal PivotGroupNode(PivotGroup group, PivotGroupNodeType type, int aggregateIndex, string aggregateName)
        {
            Group = group;
            Type = type;
            AggregateIndex = aggregateIndex;
            Keys = group?.Path() ?? new object[0];
            string baseName = type == PivotGroupNodeType.GrandTotal ? "Grand Total" : type == PivotGroupNodeType.Subtotal ? group.Name + " Total" : group?.Name ?? "";
            Name = aggregateName != null ? baseName + " " + aggregateName : baseName;
        }

        public PivotGroup Group { get; }
        public int Index { get; internal set; }
        public string Name { get; }
        public PivotGroupNodeType Type { get; }
        public int Level => Group?.Level ?? 0;
        internal object[] Keys { get; }
        internal int AggregateIndex { get; }

        public override string ToString() => Name;
    }

    /// <summary>The computed pivot: row nodes, column nodes and the aggregated cell values.</summary>
    internal class PivotResult
    {
        public PivotLayout Layout;
        public List<PivotGroupNode> Rows = new List<PivotGroupNode>();
        public List<PivotGroupNode> Columns = new List<PivotGroupNode>();
        public object[,] Values = new object[0, 0];

        public static PivotResult Compute(IList source, PivotLayout layout)
        {
            var result = new PivotResult { Layout = layout };
            var records = new List<Func<string, object>>();
            if (source != null)
            {
                PropertyDescriptorCollection properties = source is ITypedList typed ? typed.GetItemProperties(null) : null;
                foreach (var item in source)
                {
                    var row = item;
                    records.Add(field => GetField(row, field, properties));
                }
            }

            var rowFields = layout.RowFields;
            var columnFields = layout.ColumnFields;
            var aggregates = layout.AggregateFields;

            var rowRoots = BuildGroups(records, rowFields);
            var columnRoots = BuildGroups(records, columnFields);

            AddNodes(result.Rows, rowRoots, rowFields.Count, -1, null);
            result.Rows.Add(new PivotGroupNode(null, PivotGroupNodeType.GrandTotal, -1, null));

            if (aggregates.Count > 1)
            {
                var plain = new List<PivotGroupNode>();
                AddNodes(plain, columnRoots, columnFields.Count, -1, null);
                plain.Add(new PivotGroupNode(null, PivotGroupNodeType.GrandTotal, -1, null));
                foreach (var node in plain)
                    for (int a = 0; a < aggregates.Count; a++)
                        result.Columns.Add(new PivotGroupNode(node.Group, node.Type, a, aggregates[a].DisplayName));
            }
            else
            {
                AddNodes(result.Columns, columnRoots, columnFields.Count, 0, null);
                result.Columns.Add(new PivotGroupNode(null, PivotGroupNodeType.GrandTotal, 0, null));
            }
            for (int i = 0; i < result.Rows.Count; i++) result.Rows[i].Index = i;
            for (int i = 0; i < result.Columns.Count; i++) result.Columns[i].Index = i;

            result.Values = new object[result.Rows.Count, result.Columns.Count];
            if (aggregates.Count == 0) return result;
            for (int r = 0; r < result.Rows.Count; r++)
            {
                var rowNode = result.Rows[r];
                var rowRecords = records.Where(rec => Matches(rec, rowFields, rowNode.Keys)).ToList();
                for (int c = 0; c < result.Columns.Count; c++)
                {
                    var columnNode = result.Columns[c];
                    var aggregate = aggregates[Math.Max(0, columnNode.AggregateIndex)];
                    var cellRecords = rowRecords.Where(rec => Matches(rec, columnFields, columnNode.Keys)).ToList();
                    result.Values[r, c] = cellRecords.Count == 0 ? null : aggregate.Aggregate(cellRecords.Select(rec => rec(aggregate.Name)));
                }
            }
            return result;
        }

        private static object GetField(object item, string field, PropertyDescriptorCollection properties)
        {
            switch (item)
            {
                case DataRowView view:
                    return view.Row.Table.Columns.Contains(field) ? view[field] : null;
                case DataRow row:
                    return row.Table.Columns.Contains(field) ? row[field] : null;
                default:
                    var property = (properties ?? TypeDescriptor.GetProperties(item)).Find(field, true);
                    return property?.GetValue(item);
            }
        }

        private static bool Matches(Func<string, object> record, List<string> fields, object[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
                if (!KeyEquals(Normalize(record(fields[i])), keys[i])) return false;
            return true;
        }

        private static object Normalize(object value) => value is DBNull ? null : value;

        private static bool KeyEquals(object a, object b) => a == null ? b == null : a.Equals(b);

        /// <summary>Distinct values per level, sorted, nested under their parent value.</summary>
        private static List<PivotGroup> BuildGroups(List<Func<string, object>> records, List<string> fields)
        {
            var roots = new List<PivotGroup>();
            if (fields.Count == 0) return roots;
            foreach (var record in records)
            {
                List<PivotGroup> level = roots;
                PivotGroup parent = null;
                for (int i = 0; i < fields.Count; i++)
                {
                    var key = Normalize(record(fields[i]));
                    var group = level.FirstOrDefault(g => KeyEquals(g.Key, key));
                    if (group == null)
                    {
                        group = new PivotGroup(key, i, parent);
                        level.Add(group);
                    }
                    parent = group;
                    level = group.Children;
                }
            }
            SortGroups(roots);
            return roots;
        }

        private static void SortGroups(List<PivotGroup> groups)
        {
            groups.Sort((a, b) => CompareKeys(a.Key, b.Key));
            foreach (var group in groups) SortGroups(group.Children);
        }

        private static int CompareKeys(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            if (a.GetType() == b.GetType() && a is IComparable comparable) return comparable.CompareTo(b);
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        /// <summary>Leaf groups give data nodes; a group with children gives its children, then its subtotal.</summary>
        private static void AddNodes(List<PivotGroupNode> target, List<PivotGroup> groups, int depth, int aggregateIndex, string aggregateName)
        {
            foreach (var group in groups)
            {
                if (group.Level == depth - 1)
                    target.Add(new PivotGroupNode(group, PivotGroupNodeType.Data, aggregateIndex, aggregateName));
                else
                {
                    AddNodes(target, group.Children, depth, aggregateIndex, aggregateName);
                    target.Add(new PivotGroupNode(group, PivotGroupNodeType.Subtotal, aggregateIndex, aggregateName));
                }
            }
        }

        /// <summary>Header text of a node at one header level (one per field; an extra level for several aggregates).</summary>
        public static string HeaderText(PivotGroupNode node, int level, int fieldCount, PivotLayout layout, bool columns)
        {
            if (level < fieldCount)
            {
                if (node.Type == PivotGroupNodeType.GrandTotal) return level == 0 ? "Grand Total" : "";
                if (level < node.Keys.Length)
                {
                    var group = node.Group;
                    while (group != null && group.Level > level) group = group.Parent;
                    var name = group?.Name ?? "";
                    return node.Type == PivotGroupNodeType.Subtotal && level == node.Keys.Length - 1 ? name + " Total" : name;
                }
                return "";
            }
            if (columns)
            {
                if (layout.AggregateFields.Count == 0) return "";
                return layout.AggregateFields[Math.Max(0, node.AggregateIndex)].DisplayName;
            }
            return node.Type == PivotGroupNodeType.GrandTotal ? "Grand Total" : "";
        }

        /// <summary>
        /// The pivot as a table of cells: header rows (one per column field, one more for several aggregates,
        /// at least one), then one row per row node: its row headers (one per row field, at least one) and its values.
        /// </summary>
        public List<List<PivotTableCell>> ToTable()
        {
            var layout = Layout;
            int columnLevels = layout.ColumnFields.Count + (layout.AggregateFields.Count > 1 ? 1 : 0);
            bool aggregateHeader = layout.ColumnFields.Count == 0 && layout.AggregateFields.Count == 1;
            int headerRows = Math.Max(1, columnLevels);
            int rowHeaderColumns = Math.Max(1, layout.RowFields.Count);
            var table = new List<List<PivotTableCell>>();
            for (int h = 0; h < headerRows; h++)
            {
                var line = new List<PivotTableCell>();
                for (int c = 0; c < rowHeaderColumns; c++)
                {
                    string text = h == headerRows - 1 && c < layout.RowFields.Count ? layout.RowFields[c] : "";
                    line.Add(new PivotTableCell(text, text, true));
                }
                foreach (var column in Columns)
                {
                    string text = aggregateHeader ? (column.Type == PivotGroupNodeType.GrandTotal ? layout.AggregateFields[0].DisplayName : "")
                        : HeaderText(column, h, layout.ColumnFields.Count, layout, true);
                    if (aggregateHeader && column.Type == PivotGroupNodeType.GrandTotal && layout.ColumnFields.Count == 0) text = layout.AggregateFields[0].DisplayName;
                    line.Add(new PivotTableCell(text, text, true) { ColumnNode = column });
                }
                table.Add(line);
            }
            for (int r = 0; r < Rows.Count; r++)
            {
                var row = Rows[r];
                var line = new List<PivotTableCell>();
                for (int c = 0; c < rowHeaderColumns; c++)
                {
                    string text = layout.RowFields.Count == 0 ? "Grand Total" : HeaderText(row, c, layout.RowFields.Count, layout, false);
                    line.Add(new PivotTableCell(text, text, true) { RowNode = row });
                }
                for (int c = 0; c < Columns.Count; c++)
                {
                    var value = Values[r, c];
                    line.Add(new PivotTableCell(value, FormatValue(value), false) { RowNode = row, ColumnNode = Columns[c] });
                }
                table.Add(line);
            }
            return table;
        }

        public static string FormatValue(object value)
        {
            if (value == null) return "";
            if (value is decimal d) return d.ToString("#,##0.##", CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>One cell of the pivot's table (see PivotResult.ToTable).</summary>
    internal class PivotTableCell
    {
        public PivotTableCell(object value, string text, bool isHeader)
        {
            Value = value;
            Text = text ?? "";
            IsHeader = isHeader;
        }

        public object Value;
        public string Text;
        public bool IsHeader;
        public PivotGroupNode RowNode;
        public PivotGroupNode ColumnNode;
    }

    public class PivotCellElement : LightVisualElement
    {
        public PivotCellElement() { }

        internal PivotCellElement(PivotGroupNode row, PivotGroupNode column, object value)
        {
            Row = row;
            Column = column;
            Value = value;
            Text = PivotResult.FormatValue(value);
            TextAlignment = ContentAlignment.MiddleRight;
        }

        public PivotGroupNode Row { get; }
        public PivotGroupNode Column { get; }
        public object Value { get; }
    }

    public class PivotHeaderCellElement : PivotCellElement
    {
        internal PivotHeaderCellElement(string text) { Text = text; TextAlignment = ContentAlignment.MiddleLeft; }
    }

    public class PivotCellEventArgs : EventArgs
    {
        public PivotCellEventArgs(PivotCellElement cellElement) { CellElement = cellElement; }
        public PivotCellElement CellElement { get; }
    }

    public delegate void PivotCellEventHandler(object sender, PivotCellEventArgs e);

    public class PivotGroupFilterPopup
    {
        public event EventHandler PopupOpened;

        public bool IsShown { get; private set; }

        /// <summary>
        /// Show only sets IsShown, so no popup appears and PopupOpened is not raised by it, whereas
        /// Telerik's filter popup opens on screen and raises PopupOpened.
        /// </summary>
        public void Show() => IsShown = true;

        internal void OnPopupOpened() => PopupOpened?.Invoke(this, EventArgs.Empty);
    }

    public class PivotGroupDescriptorElement : LightVisualElement
    {
        internal PivotGroupDescriptorElement(string fieldName) { Text = fieldName; }

        public PivotGroupFilterPopup FilterPopup { get; } = new PivotGroupFilterPopup();
    }

    public class PivotFilterDescriptorElement : LightVisualElement
    {
        internal PivotFilterDescriptorElement(string fieldName) { Text = fieldName; }
    }

    public class GroupDescriptorElementCreatingEventArgs : EventArgs
    {
        public GroupDescriptorElementCreatingEventArgs(PivotGroupDescriptorElement element) { GroupDescriptorElement = element; }
        public PivotGroupDescriptorElement GroupDescriptorElement { get; set; }
    }

    public delegate void GroupDescriptorElementCreatingEventHandler(object sender, GroupDescriptorElementCreatingEventArgs e);

    public class FilterDescriptorElementCreatingEventArgs : EventArgs
    {
        public FilterDescriptorElementCreatingEventArgs(PivotFilterDescriptorElement element) { FilterDescriptorElement = element; }
        public PivotFilterDescriptorElement FilterDescriptorElement { get; set; }
    }

    public delegate void FilterDescriptorElementCreatingEventHandler(object sender, FilterDescriptorElementCreatingEventArgs e);

    public class PivotGridPrintStyle
    {
        public bool ShowGridLines { get; set; }
        public Font HeaderCellsFont { get; set; }
        public Font DataCellsFont { get; set; }
    }

    /// <summary>The pivot's context menu; it is made anew for the element it is opened on (Context).</summary>
    public class PivotGridContextMenu : RadContextMenu
    {
        public PivotGridContextMenu(RadPivotGridElement pivotGridElement)
        {
            PivotGridElement = pivotGridElement;
            Context = pivotGridElement;
        }

        public RadPivotGridElement PivotGridElement { get; }

        public object Context { get; set; }

        /// <summary>Starts the menu afresh with the pivot's own item, "Reload Data".</summary>
        protected virtual void AdjustItemsForContext()
        {
            // Only the Reload Data item is made, whatever the Context is, while Telerik's pivot
            // context menu adds further items for the cell or header it opens on, such as sorting.
            Items.Clear();
            var reload = new RadMenuItem(Localized("Reload Data"));
            reload.Click += (s, e) => PivotGridElement.Owner.ReloadData();
            Items.Add(reload);
        }

        internal static string Localized(string id)
        {
            var text = PivotGridLocalizationProvider.CurrentProvider?.GetLocalizedString(id);
            return string.IsNullOrEmpty(text) ? id : text;
        }

        internal void Show(object context, Control control, Point location)
        {
            Context = context ?? PivotGridElement;
            AdjustItemsForContext();
            Show(control, location);
        }
    }

    /// <summary>The pivot's element: the status Text, the row/column groups, the cell selection and the context menu.</summary>
    public class RadPivotGridElement : LightVisualElement
    {
        internal RadPivotGridElement(RadPivotGrid owner) { Owner = owner; }

        internal RadPivotGrid Owner { get; }

        internal HashSet<(int row, int column)> Selection { get; } = new HashSet<(int, int)>();

        public RadContextMenu ContextMenu { get; set; }

        public override string Text
        {
            get => base.Text;
            set { base.Text = value; Owner.ShowStatus(value); }
        }

        public IEnumerable<PivotGroupNode> GetRowGroups() => Owner.Result.Rows;

        public IEnumerable<PivotGroupNode> GetColumnGroups() => Owner.Result.Columns;

        public void SelectAll()
        {
            Selection.Clear();
            foreach (var row in Owner.Result.Rows)
                foreach (var column in Owner.Result.Columns)
                    Selection.Add((row.Index, column.Index));
            Owner.ShowSelection();
        }

        public void ClearSelection()
        {
            Selection.Clear();
            Owner.ShowSelection();
        }

        /// <summary>Selects one cell; with neither ctrl nor shift the selection starts afresh.</summary>
        public void SelectCell(PivotGroupNode row, PivotGroupNode column, bool ctrlPressed, bool shiftPressed)
        {
            if (row == null || column == null) return;
            if (!ctrlPressed && !shiftPressed) Selection.Clear();
            Selection.Add((row.Index, column.Index));
            Owner.ShowSelection();
        }

        /// <summary>Copies the block of cells between the two corners (row headers and column headers included) as tab-separated text.</summary>
        public void CopyToClipboard(PivotGroupNode startRow, PivotGroupNode startColumn, PivotGroupNode endRow, PivotGroupNode endColumn)
        {
            var text = Owner.BlockText(Math.Min(startRow.Index, endRow.Index), Math.Min(startColumn.Index, endColumn.Index),
                Math.Max(startRow.Index, endRow.Index), Math.Max(startColumn.Index, endColumn.Index));
            Clipboard.SetText(text);
        }
    }

    /// <summary>
    /// Feeds a chart from the pivot: one bar series per column group, with one point per row group. SelectionOnly
    /// limits it to the selected cells; the Include* flags let totals in.
    /// </summary>
    public class PivotGridChartDataProvider
    {
        private RadChartView chartView;

        internal PivotGridChartDataProvider(RadPivotGrid owner) { Owner = owner; }

        internal RadPivotGrid Owner { get; }

        public RadChartView ChartView
        {
            get => chartView;
            set { chartView = value; UpdateChart(); }
        }

        // A change of what the chart shows updates the chart at once.
        private bool selectionOnly, includeColumnSubTotals, includeRowSubTotals, includeColumnGrandTotals, includeRowGrandTotals;
        private void Set(ref bool field, bool value) { field = value; UpdateChart(); }

        public bool SelectionOnly { get => selectionOnly; set => Set(ref selectionOnly, value); }
        /// <summary>
        /// DelayUpdate and DelayAmount are only stored here, and every change updates the chart at
        /// once, while Telerik's provider can hold chart updates back by DelayAmount when
        /// DelayUpdate is set.
        /// </summary>
        public bool DelayUpdate { get; set; }
        public int DelayAmount { get; set; }
        public bool IncludeColumnSubTotals { get => includeColumnSubTotals; set => Set(ref includeColumnSubTotals, value); }
        public bool IncludeRowSubTotals { get => includeRowSubTotals; set => Set(ref includeRowSubTotals, value); }
        public bool IncludeColumnGrandTotals { get => includeColumnGrandTotals; set => Set(ref includeColumnGrandTotals, value); }
        public bool IncludeRowGrandTotals { get => includeRowGrandTotals; set => Set(ref includeRowGrandTotals, value); }

        private bool Included(PivotGroupNode node, bool column)
        {
            if (node.Type == PivotGroupNodeType.Subtotal) return column ? IncludeColumnSubTotals : IncludeRowSubTotals;
            if (node.Type == PivotGroupNodeType.GrandTotal)
            {
                // With no fields on an axis, the grand total is the only group there.
                var fields = column ? Owner.Layout.ColumnFields : Owner.Layout.RowFields;
                return fields.Count == 0 || (column ? IncludeColumnGrandTotals : IncludeRowGrandTotals);
            }
            return true;
        }

        /// <summary>The series the chart gets: (series name, points of (category, value)).</summary>
        public List<KeyValuePair<string, List<KeyValuePair<string, double>>>> GetSeries()
        {
            var result = Owner.Result;
            var selection = Owner.PivotGridElement.Selection;
            var series = new List<KeyValuePair<string, List<KeyValuePair<string, double>>>>();
            foreach (var column in result.Columns)
            {
                if (!Included(column, true)) continue;
                var points = new List<KeyValuePair<string, double>>();
                foreach (var row in result.Rows)
                {
                    if (!Included(row, false)) continue;
                    if (SelectionOnly && !selection.Contains((row.Index, column.Index))) continue;
                    var value = result.Values[row.Index, column.Index];
                    if (value == null) continue;
                    double number;
                    try { number = Convert.ToDouble(value, CultureInfo.CurrentCulture); } catch (FormatException) { continue; }
                    points.Add(new KeyValuePair<string, double>(row.Name, number));
                }
                if (points.Count > 0) series.Add(new KeyValuePair<string, List<KeyValuePair<string, double>>>(column.Name, points));
            }
            return series;
        }

        internal void UpdateChart()
        {
            if (chartView == null) return;
            chartView.Series.Clear();
            foreach (var entry in GetSeries())
            {
                var bar = new BarSeries { LegendTitle = entry.Key, Name = entry.Key };
                foreach (var point in entry.Value) bar.DataPoints.Add(new CategoricalDataPoint(point.Value, point.Key));
                chartView.Series.Add(bar);
            }
        }
    }

    /// <summary>
    /// A pivot grid. DataSource (DataTable, DataView, BindingSource, IList) is grouped by the row and column
    /// fields of the layout (LoadLayout/SaveLayout) and aggregated by its aggregate fields; a WinForms
    /// DataGridView inside shows the result.
    /// </summary>
    public class RadPivotGrid : RadControl
    {
        private readonly DataGridView view;
        private readonly Label status;
        private object dataSource;
        private string dataMember;
        private List<List<PivotTableCell>> table = new List<List<PivotTableCell>>();
        private int headerRows;
        private int headerColumns;
        private bool syncing;

        public RadPivotGrid()
        {
            Layout = new PivotLayout();
            PivotGridElement = new RadPivotGridElement(this);
            ChartDataProvider = new PivotGridChartDataProvider(this);
            view = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                ColumnHeadersVisible = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                BackgroundColor = SystemColors.Window,
            };
            view.MouseDown += View_MouseDown;
            view.MouseClick += (s, e) => OnMouseClick(e);
            view.KeyDown += (s, e) => OnKeyDown(e);
            view.KeyUp += (s, e) => OnKeyUp(e);
            view.SelectionChanged += View_SelectionChanged;
            status = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20, Visible = false };
            Controls.Add(view);
            Controls.Add(status);
            Result = PivotResult.Compute(null, Layout);
        }

        internal PivotLayout Layout { get; private set; }

        internal PivotResult Result { get; private set; }

        public RadPivotGridElement PivotGridElement { get; }

        public PivotGridChartDataProvider ChartDataProvider { get; }

        public bool ShowFilterArea { get; set; }

        public PivotGridPrintStyle PrintStyle { get; set; } = new PivotGridPrintStyle();

        public event PivotCellEventHandler CellFormatting;
        public event EventHandler UpdateCompleted;
        public event FilterDescriptorElementCreatingEventHandler FilterDescriptorElementCreating;
        public event GroupDescriptorElementCreatingEventHandler GroupDescriptorElementCreating;

        public object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is BindingSource oldSource) oldSource.ListChanged -= Source_ListChanged;
                dataSource = value;
                if (dataSource is BindingSource newSource) newSource.ListChanged += Source_ListChanged;
                Recompute();
            }
        }

        public string DataMember
        {
            get => dataMember;
            set { dataMember = value; Recompute(); }
        }

        private void Source_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.Reset) Recompute();
        }

        internal void ReloadData() => Recompute();

        /// <summary>Groups and aggregates the data source by the layout, shows it and raises UpdateCompleted.</summary>
        private void Recompute()
        {
            var list = GridViewTemplate.ResolveList(dataSource, dataMember);
            Result = PivotResult.Compute(list, Layout);
            PivotGridElement.Selection.Clear();
            foreach (var field in Layout.RowFields.Concat(Layout.ColumnFields))
                GroupDescriptorElementCreating?.Invoke(this, new GroupDescriptorElementCreatingEventArgs(new PivotGroupDescriptorElement(field)));
            // ShowFilterArea shows no filter area in this stub and only decides whether these
            // creation events are raised. The filter fields never filter the data, because Compute
            // does not read them, unlike RadPivotGrid, whose report filters limit the records that
            // are aggregated.
            if (ShowFilterArea)
                foreach (var field in Layout.FilterFields)
                    FilterDescriptorElementCreating?.Invoke(this, new FilterDescriptorElementCreatingEventArgs(new PivotFilterDescriptorElement(field)));
            ShowTable();
            if (ChartDataProvider.ChartView != null) ChartDataProvider.UpdateChart();
            UpdateCompleted?.Invoke(this, EventArgs.Empty);
        }

        internal List<List<PivotTableCell>> GetTable() => Result.ToTable();

        private void ShowTable()
        {
            table = GetTable();
            var layout = Layout;
            headerRows = Math.Max(1, layout.ColumnFields.Count + (layout.AggregateFields.Count > 1 ? 1 : 0));
            headerColumns = Math.Max(1, layout.RowFields.Count);
            syncing = true;
            try
            {
                view.Rows.Clear();
                view.Columns.Clear();
                int columns = table.Count > 0 ? table[0].Count : 0;
                for (int c = 0; c < columns; c++) view.Columns.Add("c" + c, "");
                if (dataSource == null || columns == 0) return;
                foreach (var line in table)
                {
                    int index = view.Rows.Add(line.Select(cell => (object)cell.Text).ToArray());
                    var viewRow = view.Rows[index];
                    for (int c = 0; c < line.Count; c++)
                    {
                        var cell = line[c];
                        var element = cell.IsHeader ? new PivotHeaderCellElement(cell.Text) : new PivotCellElement(cell.RowNode, cell.ColumnNode, cell.Value);
                        CellFormatting?.Invoke(this, new PivotCellEventArgs(element));
                        // Only the TextAlignment that a CellFormatting handler leaves on the
                        // element reaches the grid cell. Colors or fonts the handler sets are not
                        // carried over, unlike RadPivotGrid, where the formatted element is the
                        // one that is drawn.
                        viewRow.Cells[c].Style.Alignment = ToGridAlignment(element.TextAlignment);
                        if (cell.IsHeader) viewRow.Cells[c].Style.BackColor = SystemColors.Control;
                    }
                }
                view.ClearSelection();
            }
            finally { syncing = false; }
        }

        private static DataGridViewContentAlignment ToGridAlignment(ContentAlignment alignment) => (DataGridViewContentAlignment)(int)alignment;

        internal void ShowSelection()
        {
            syncing = true;
            try
            {
                view.ClearSelection();
                foreach (var (row, column) in PivotGridElement.Selection)
                {
                    int r = headerRows + row, c = headerColumns + column;
                    if (r < view.Rows.Count && c < view.Columns.Count) view.Rows[r].Cells[c].Selected = true;
                }
            }
            finally { syncing = false; }
            if (ChartDataProvider.ChartView != null && ChartDataProvider.SelectionOnly) ChartDataProvider.UpdateChart();
        }

        private void View_SelectionChanged(object sender, EventArgs e)
        {
            if (syncing) return;
            PivotGridElement.Selection.Clear();
            foreach (DataGridViewCell cell in view.SelectedCells)
            {
                int row = cell.RowIndex - headerRows, column = cell.ColumnIndex - headerColumns;
                if (row >= 0 && column >= 0) PivotGridElement.Selection.Add((row, column));
            }
            if (ChartDataProvider.ChartView != null && ChartDataProvider.SelectionOnly) ChartDataProvider.UpdateChart();
        }

        private void View_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
            if (e.Button != MouseButtons.Right) return;
            var hit = view.HitTest(e.X, e.Y);
            object context = PivotGridElement;
            if (hit.RowIndex >= 0 && hit.ColumnIndex >= 0 && hit.RowIndex < table.Count && hit.ColumnIndex < table[hit.RowIndex].Count)
            {
                var cell = table[hit.RowIndex][hit.ColumnIndex];
                context = cell.IsHeader ? new PivotHeaderCellElement(cell.Text) : new PivotCellElement(cell.RowNode, cell.ColumnNode, cell.Value);
            }
            if (PivotGridElement.ContextMenu is PivotGridContextMenu pivotMenu) pivotMenu.Show(context, view, e.Location);
            else PivotGridElement.ContextMenu?.Show(view, e.Location);
        }

        internal void ShowStatus(string text)
        {
            status.Text = text ?? "";
            status.Visible = !string.IsNullOrEmpty(text);
        }

        /// <summary>Tab-separated text of the cells between the given row and column node indexes, with their headers.</summary>
        internal string BlockText(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            var lines = GetTable();
            var sb = new StringBuilder();
            for (int r = 0; r < lines.Count; r++)
            {
                bool headerRow = r < headerRows;
                int dataRow = r - headerRows;
                if (!headerRow && (dataRow < firstRow || dataRow > lastRow)) continue;
                var parts = new List<string>();
                for (int c = 0; c < lines[r].Count; c++)
                {
                    int dataColumn = c - headerColumns;
                    if (c >= headerColumns && (dataColumn < firstColumn || dataColumn > lastColumn)) continue;
                    parts.Add(lines[r][c].Text);
                }
                sb.Append(string.Join("\t", parts)).Append("\r\n");
            }
            return sb.ToString();
        }

        public void SaveLayout(string fileName)
        {
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true })) SaveLayout(writer);
        }

        public void SaveLayout(Stream stream)
        {
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false })) SaveLayout(writer);
        }

        public void SaveLayout(XmlWriter writer) => Layout.Write(writer);

        public void LoadLayout(string fileName)
        {
            using (var reader = XmlReader.Create(fileName)) LoadLayout(reader);
        }

        public void LoadLayout(Stream stream)
        {
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false })) LoadLayout(reader);
        }

        public void LoadLayout(XmlReader reader)
        {
            Layout = PivotLayout.Read(reader);
            Recompute();
        }

        /// <summary>Prints the shown table (with grid lines when PrintStyle.ShowGridLines) through a WinForms print preview.</summary>
        public void PrintPreview()
        {
            var lines = GetTable();
            var document = new System.Drawing.Printing.PrintDocument { DocumentName = Name ?? "Pivot" };
            int next = 0;
            document.PrintPage += (s, e) =>
            {
                // Every cell, header or not, prints in DataCellsFont, or in the control's font
                // when that is null, so HeaderCellsFont has no effect in this stub, unlike
                // RadPivotGrid, which prints its header cells in HeaderCellsFont.
                var font = PrintStyle?.DataCellsFont ?? Font;
                int columns = lines.Count > 0 ? lines[0].Count : 1;
                float width = e.MarginBounds.Width / (float)Math.Max(1, columns);
                float height = font.GetHeight(e.Graphics) + 4;
                float y = e.MarginBounds.Top;
                while (next < lines.Count && y + height <= e.MarginBounds.Bottom)
                {
                    for (int c = 0; c < lines[next].Count; c++)
                    {
                        var rect = new RectangleF(e.MarginBounds.Left + c * width, y, width, height);
                        e.Graphics.DrawString(lines[next][c].Text, font, Brushes.Black, rect);
                        if (PrintStyle != null && PrintStyle.ShowGridLines) e.Graphics.DrawRectangle(Pens.Gray, rect.X, rect.Y, rect.Width, rect.Height);
                    }
                    y += height;
                    next++;
                }
                e.HasMorePages = next < lines.Count;
                if (!e.HasMorePages) next = 0;
            };
            using (var dialog = new PrintPreviewDialog { Document = document }) if (!ScriptedPrint.Run(document)) dialog.ShowDialog();
        }
    }

    /// <summary>The visual item of one field in the field list; it holds a drop-down button (private field "button") whose menu moves the field.</summary>
    public class PivotFieldListVisualItem : LightVisualElement
    {
        private CommandBarDropDownButton button;

        public PivotFieldListVisualItem(FieldListViewModel viewModel) { ViewModel = viewModel; }

        public FieldListViewModel ViewModel { get; }

        protected override void CreateChildElements()
        {
            base.CreateChildElements();
            button = new CommandBarDropDownButton();
            AddChild(button);
        }

        internal RadDropDownMenu Build()
        {
            EnsureChildElements();
            return button.DropDownMenu;
        }
    }

    /// <summary>
    /// The field list of a pivot: the fields of its data source, then its row, column and value fields, each
    /// list shown by name. A right click on a field opens its menu: a field of the data source goes to Row
    /// Labels, Column Labels or Values (a sum for numbers, else a count); a field of an area moves to another
    /// area or leaves (Hide) through the drop-down menu of its visual item. The pivot is laid out anew at once.
    /// </summary>
    public class RadPivotFieldList : UserControl
    {
        private const string Rows = "Row Labels", Columns = "Column Labels", Values = "Values";
        private RadPivotGrid pivot;
        private readonly ListBox fields = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private RadDropDownMenu menu;

        /// <summary>A line of the list: a field of the data source (Area null) or a field of an area (Item: its name or aggregate).</summary>
        private class Entry
        {
            public string Text, Field, Area;
            public object Item;
            public RadDropDownMenu Menu;
            public override string ToString() => Text;
        }

        public RadPivotFieldList()
        {
            RowLabelsControl = new RadListControl();
            ColumnLabelsControl = new RadListControl();
            ValuesControl = new RadListControl();
            ReportFiltersControl = new RadListControl();
            fields.MouseDown += Fields_MouseDown;
            // Only the ListBox is added to Controls, so the four RadListControls are filled but
            // not displayed. Row, column and value fields appear as indented entries under
            // bracketed area titles instead, and report filters do not appear in the list. This
            // differs from Telerik's field list, which shows each area as its own list and moves
            // fields by drag and drop.
            Controls.Add(fields);
        }

        public RadListControl RowLabelsControl { get; }
        public RadListControl ColumnLabelsControl { get; }
        public RadListControl ValuesControl { get; }
        public RadListControl ReportFiltersControl { get; }

        public FieldListViewModel ViewModel { get; private set; } = new FieldListViewModel();

        public RadPivotGrid AssociatedPivotGrid
        {
            get => pivot;
            set
            {
                if (pivot != null) pivot.UpdateCompleted -= Pivot_UpdateCompleted;
                pivot = value;
                if (pivot != null) pivot.UpdateCompleted += Pivot_UpdateCompleted;
                Fill();
            }
        }

        private void Pivot_UpdateCompleted(object sender, EventArgs e) => Fill();

        private void Fill()
        {
            ViewModel = new FieldListViewModel();
            fields.Items.Clear();
            types.Clear();
            if (pivot == null) return;
            var list = GridViewTemplate.ResolveList(pivot.DataSource, pivot.DataMember);
            var properties = list is ITypedList typed ? typed.GetItemProperties(null) : null;
            if (properties != null)
                foreach (PropertyDescriptor property in properties)
                {
                    ViewModel.Fields.Add(property.Name);
                    types[property.Name] = property.PropertyType;
                }
            FillList(ReportFiltersControl, pivot.Layout.FilterFields);
            foreach (var field in ViewModel.Fields) fields.Items.Add(new Entry { Text = field, Field = field });
            fields.Items.Add("");
            AddArea(Rows, RowLabelsControl, pivot.Layout.RowFields, f => f);
            AddArea(Columns, ColumnLabelsControl, pivot.Layout.ColumnFields, f => f);
            AddArea(Values, ValuesControl, pivot.Layout.AggregateFields, a => a.Name);
        }

        private void AddArea<T>(string area, RadListControl control, List<T> items, Func<T, string> field)
        {
            var menus = FillList(control, items.Select(i => i is PivotAggregateField a ? a.DisplayName : field(i)));
            fields.Items.Add("[" + PivotGridContextMenu.Localized(area) + "]");
            for (int i = 0; i < items.Count; i++)
                fields.Items.Add(new Entry { Text = "  " + control.Items[i].Text, Field = field(items[i]), Area = area, Item = items[i], Menu = menus[i] });
        }

        /// <summary>The list control's items, each with the visual item CreatingVisualListItem gives; the menus of their drop-down buttons.</summary>
        private List<RadDropDownMenu> FillList(RadListControl control, IEnumerable<string> names)
        {
            var menus = new List<RadDropDownMenu>();
            control.Items.Clear();
            foreach (var name in names)
            {
                control.Items.Add(new RadListDataItem(name));
                var visual = control.OnCreatingVisualListItem(new PivotFieldListVisualItem(ViewModel)) as PivotFieldListVisualItem;
                menus.Add(visual?.Build());
            }
            return menus;
        }

        private void Fields_MouseDown(object sender, MouseEventArgs e)
        {
            int index = fields.IndexFromPoint(e.Location);
            if (e.Button != MouseButtons.Right || index < 0 || !(fields.Items[index] is Entry entry)) return;
            fields.SelectedIndex = index;
            // A field of an area shows the texts' ids; its visual item's menu localizes them as it opens.
            menu = entry.Menu ?? new RadDropDownMenu();
            menu.Items.Clear();
            foreach (var area in new[] { Rows, Columns, Values })
                if (area != entry.Area) AddMenuItem(entry, area, area);
            if (entry.Area != null) AddMenuItem(entry, "Hide", null);
            menu.Show(fields, e.Location);
        }

        private void AddMenuItem(Entry entry, string text, string area)
        {
            var item = new RadMenuItem(entry.Menu == null ? PivotGridContextMenu.Localized(text) : text);
            item.Click += (s, e) => Move(entry, area);
            menu.Items.Add(item);
        }

        /// <summary>Takes the field out of its area and puts it into the other (none: it leaves the layout); a row or column field is in only one of the two.</summary>
        private void Move(Entry entry, string area)
        {
            var layout = pivot.Layout;
            if (entry.Item is PivotAggregateField aggregate) layout.AggregateFields.Remove(aggregate);
            else if (entry.Area != null) (entry.Area == Rows ? layout.RowFields : layout.ColumnFields).Remove(entry.Field);
            if (area == Values)
            {
                var code = Type.GetTypeCode(types.TryGetValue(entry.Field, out var type) ? Nullable.GetUnderlyingType(type) ?? type : typeof(string));
                layout.AggregateFields.Add(new PivotAggregateField(entry.Field, code >= TypeCode.SByte && code <= TypeCode.Decimal ? "Sum" : "Count"));
            }
            else if (area != null)
            {
                layout.RowFields.Remove(entry.Field);
                layout.ColumnFields.Remove(entry.Field);
                (area == Rows ? layout.RowFields : layout.ColumnFields).Add(entry.Field);
            }
            pivot.ReloadData();
        }
    }
}

namespace Telerik.WinControls.UI.PivotFieldList
{
    public class FieldListViewModel
    {
        public List<string> Fields { get; } = new List<string>();
    }
}
