// Stand-in for Telerik UI for WinForms RadGridView and the GridView* types: a bound DataTable/BindingSource becomes columns, rows, cells and selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls.XmlSerialization;

namespace Telerik.WinControls.UI
{
    public enum GridViewAutoSizeColumnsMode { None, Fill }

    public class ViewDefinition { }

    public class TableViewDefinition : ViewDefinition { }

    /// <summary>A column; FieldName names the member of the bound item it shows.</summary>
    public class GridViewColumn
    {
        public GridViewColumn() { }

        public GridViewColumn(string fieldName) { Name = fieldName; FieldName = fieldName; HeaderText = fieldName; }

        public string Name { get; set; }
        public string FieldName { get; set; }
        public string HeaderText { get; set; }
        public int Width { get; set; } = 100;
        public bool IsVisible { get; set; } = true;
        public bool ReadOnly { get; set; }
        public Type DataType { get; set; } = typeof(object);
        public string FormatString { get; set; }
        public int Index { get; internal set; }
        public object Tag { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public GridViewDataColumn() { }

        public GridViewDataColumn(string fieldName) : base(fieldName) { }
    }

    public class GridViewTextBoxColumn : GridViewDataColumn
    {
        public GridViewTextBoxColumn() { }

        public GridViewTextBoxColumn(string fieldName) : base(fieldName) { }
    }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
        public GridViewColumn this[string name] => this.FirstOrDefault(c => c.Name == name) ?? this.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string name) => this[name] != null;

        public int IndexOf(string name) => FindIndex(c => c.Name == name);
    }

    /// <summary>A cell: its value is read from (and written to) the row's bound item through the column's FieldName.</summary>
    public class GridViewCellInfo
    {
        internal GridViewCellInfo(GridViewRowInfo row, GridViewColumn column)
        {
            RowInfo = row;
            ColumnInfo = column;
        }

        public GridViewRowInfo RowInfo { get; }

        public GridViewColumn ColumnInfo { get; }

        public object Value
        {
            get => RowInfo.GetValue(ColumnInfo);
            set => RowInfo.SetValue(ColumnInfo, value);
        }

        public object Tag { get; set; }
    }

    public class GridViewCellInfoCollection : List<GridViewCellInfo>
    {
        public GridViewCellInfo this[string columnName]
        {
            get
            {
                var cell = this.FirstOrDefault(c => c.ColumnInfo.Name == columnName) ?? this.FirstOrDefault(c => c.ColumnInfo.FieldName == columnName);
                if (cell == null) throw new ArgumentException("Column '" + columnName + "' not found");
                return cell;
            }
        }
    }

    /// <summary>A row bound to one item of the data source (a DataRowView, DataRow or object).</summary>
    public class GridViewRowInfo
    {
        private GridViewCellInfoCollection cells;
        private readonly Dictionary<GridViewColumn, object> unboundValues = new Dictionary<GridViewColumn, object>();

        public GridViewRowInfo(GridViewTemplate template)
        {
            ViewTemplate = template;
        }

        internal GridViewRowInfo(GridViewTemplate template, object dataBoundItem) : this(template)
        {
            DataBoundItem = dataBoundItem;
        }

        public GridViewTemplate ViewTemplate { get; }

        public object DataBoundItem { get; }

        public int Index => ViewTemplate.Rows.IndexOf(this);

        public object Tag { get; set; }

        public bool IsVisible { get; set; } = true;

        public GridViewCellInfoCollection Cells
        {
            get
            {
                if (cells == null || cells.Count != ViewTemplate.Columns.Count)
                {
                    cells = new GridViewCellInfoCollection();
                    foreach (var column in ViewTemplate.Columns) cells.Add(new GridViewCellInfo(this, column));
                }
                return cells;
            }
        }

        public bool IsSelected
        {
            get => ViewTemplate.SelectedRows.Contains(this);
            set => ViewTemplate.SetSelected(this, value);
        }

        public bool IsCurrent
        {
            get => ViewTemplate.CurrentRow == this;
            set { if (value) ViewTemplate.CurrentRow = this; }
        }

        internal object GetValue(GridViewColumn column)
        {
            if (DataBoundItem != null && !string.IsNullOrEmpty(column.FieldName))
            {
                switch (DataBoundItem)
                {
                    case DataRowView view:
                        if (view.Row.RowState == DataRowState.Detached || view.Row.RowState == DataRowState.Deleted) return null;
                        return view.Row.Table.Columns.Contains(column.FieldName) ? Normalize(view[column.FieldName]) : null;
                    case DataRow row:
                        return row.Table.Columns.Contains(column.FieldName) ? Normalize(row[column.FieldName]) : null;
                    default:
                        var property = TypeDescriptor.GetProperties(DataBoundItem).Find(column.FieldName, true);
                        if (property != null) return property.GetValue(DataBoundItem);
                        break;
                }
            }
            return unboundValues.TryGetValue(column, out var value) ? value : null;
        }

        internal void SetValue(GridViewColumn column, object value)
        {
            if (DataBoundItem != null && !string.IsNullOrEmpty(column.FieldName))
            {
                switch (DataBoundItem)
                {
                    case DataRowView view when view.Row.Table.Columns.Contains(column.FieldName):
                        view.Row[column.FieldName] = value ?? DBNull.Value;
                        return;
                    case DataRow row when row.Table.Columns.Contains(column.FieldName):
                        row[column.FieldName] = value ?? DBNull.Value;
                        return;
                    case DataRowView _:
                    case DataRow _:
                        break;
                    default:
                        var property = TypeDescriptor.GetProperties(DataBoundItem).Find(column.FieldName, true);
                        if (property != null && !property.IsReadOnly) { property.SetValue(DataBoundItem, value); return; }
                        break;
                }
            }
            unboundValues[column] = value;
        }

        private static object Normalize(object value) => value is DBNull ? null : value;
    }

    public class GridViewDataRowInfo : GridViewRowInfo
    {
        public GridViewDataRowInfo(GridViewTemplate template) : base(template) { }

        internal GridViewDataRowInfo(GridViewTemplate template, object dataBoundItem) : base(template, dataBoundItem) { }
    }

    public class GridViewRowCollection : List<GridViewRowInfo>
    {
    }

    public class GridViewSelectedRowsCollection : List<GridViewRowInfo>
    {
    }

    /// <summary>
    /// The grid's data: the bound source is read into Columns and Rows (in the order of the source, as
    /// the DataView presents it); CurrentRow and SelectedRows follow the grid's selection.
    /// </summary>
    public class GridViewTemplate : ISupportInitialize
    {
        private GridViewRowInfo currentRow;

        internal GridViewTemplate(RadGridView owner) { Owner = owner; }

        internal RadGridView Owner { get; }

        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
        public GridViewRowCollection Rows { get; } = new GridViewRowCollection();
        public GridViewSelectedRowsCollection SelectedRows { get; } = new GridViewSelectedRowsCollection();

        public bool AllowAddNewRow { get; set; } = true;
        public bool AllowDeleteRow { get; set; } = true;
        public bool AllowEditRow { get; set; } = true;
        public bool AllowRowResize { get; set; } = true;
        public bool AllowColumnReorder { get; set; } = true;
        public bool AllowDragToGroup { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool EnableGrouping { get; set; } = true;
        public bool EnableSorting { get; set; } = true;
        public bool ShowRowHeaderColumn { get; set; } = true;
        public bool AutoGenerateColumns { get; set; } = true;
        public bool MultiSelect { get; set; }
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode { get; set; }
        public ViewDefinition ViewDefinition { get; set; } = new TableViewDefinition();

        public GridViewRowInfo CurrentRow
        {
            get => currentRow;
            set
            {
                if (currentRow == value) return;
                currentRow = value;
                SelectedRows.Clear();
                if (value != null) SelectedRows.Add(value);
                Owner?.OnCurrentRowChangedInternal();
            }
        }

        internal void SetSelected(GridViewRowInfo row, bool selected)
        {
            if (selected)
            {
                if (!MultiSelect) SelectedRows.Clear();
                if (!SelectedRows.Contains(row)) SelectedRows.Add(row);
            }
            else SelectedRows.Remove(row);
            Owner?.OnSelectionChangedInternal();
        }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>Reads the source into columns and rows; the first row becomes current.</summary>
        internal void Bind(object dataSource, string dataMember)
        {
            Rows.Clear();
            SelectedRows.Clear();
            currentRow = null;
            if (AutoGenerateColumns) Columns.Clear();
            if (dataSource == null) return;

            IEnumerable items;
            PropertyDescriptorCollection properties;
            var list = ResolveList(dataSource, dataMember);
            items = list;
            properties = list is ITypedList typed ? typed.GetItemProperties(null) : null;
            if (properties == null && list != null)
            {
                object first = null;
                foreach (var item in list) { first = item; break; }
                if (first != null) properties = TypeDescriptor.GetProperties(first);
            }
            if (AutoGenerateColumns && properties != null)
            {
                foreach (PropertyDescriptor property in properties)
                    Columns.Add(new GridViewTextBoxColumn(property.Name) { DataType = property.PropertyType, Index = Columns.Count });
            }
            if (items != null)
            {
                foreach (var item in items)
                    Rows.Add(new GridViewDataRowInfo(this, item));
            }
            if (Rows.Count > 0)
            {
                currentRow = Rows[0];
                SelectedRows.Add(currentRow);
            }
        }

        internal static IList ResolveList(object dataSource, string dataMember)
        {
            switch (dataSource)
            {
                case DataTable table: return table.DefaultView;
                case DataSet set:
                    var named = !string.IsNullOrEmpty(dataMember) && set.Tables.Contains(dataMember) ? set.Tables[dataMember] : set.Tables.Count > 0 ? set.Tables[0] : null;
                    return named?.DefaultView;
                case IList list: return list;
                case IListSource source: return source.GetList();
                case IEnumerable enumerable: return enumerable.Cast<object>().ToList();
                default: return null;
            }
        }
    }

    public class MasterGridViewTemplate : GridViewTemplate
    {
        internal MasterGridViewTemplate(RadGridView owner) : base(owner) { }
    }

    public class GridViewCellEventArgs : EventArgs
    {
        public GridViewCellEventArgs(GridViewRowInfo row, GridViewColumn column, int rowIndex, int columnIndex)
        {
            Row = row;
            Column = column;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public GridViewRowInfo Row { get; }
        public GridViewColumn Column { get; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public object Value => Row != null && Column != null ? Row.GetValue(Column) : null;
    }

    public delegate void GridViewCellEventHandler(object sender, GridViewCellEventArgs e);

    /// <summary>The shown cell; colours set here are applied to it when DrawFill is on (ForeColor always).</summary>
    public class GridCellElement : LightVisualElement
    {
        internal GridCellElement(GridViewRowInfo row, GridViewColumn column) { RowInfo = row; ColumnInfo = column; }
        public GridViewRowInfo RowInfo { get; }
        public GridViewColumn ColumnInfo { get; }
        public object Value => RowInfo?.GetValue(ColumnInfo);
    }

    /// <summary>The shown header cell of a column (RowInfo is null); ViewCellFormatting hands it out.</summary>
    public class GridHeaderCellElement : GridCellElement
    {
        internal GridHeaderCellElement(GridViewColumn column) : base(null, column) { }
    }

    public class CellFormattingEventArgs : EventArgs
    {
        public CellFormattingEventArgs(GridCellElement cellElement) { CellElement = cellElement; }
        public GridCellElement CellElement { get; }
        public GridViewRowInfo Row => CellElement.RowInfo;
        public GridViewColumn Column => CellElement.ColumnInfo;
        public int RowIndex => Row?.Index ?? -1;
        public int ColumnIndex => Column?.Index ?? -1;
    }

    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    public class CurrentRowChangedEventArgs : EventArgs
    {
        public CurrentRowChangedEventArgs(GridViewRowInfo oldRow, GridViewRowInfo currentRow) { OldRow = oldRow; CurrentRow = currentRow; }
        public GridViewRowInfo OldRow { get; }
        public GridViewRowInfo CurrentRow { get; }
    }

    public delegate void CurrentRowChangedEventHandler(object sender, CurrentRowChangedEventArgs e);

    /// <summary>Visual element of a row under the mouse.</summary>
    public class GridRowElement : LightVisualElement
    {
        public GridRowElement(GridViewRowInfo rowInfo) { RowInfo = rowInfo; }
        public GridViewRowInfo RowInfo { get; }
        public object Data => RowInfo;
    }

    public class GridDataRowElement : GridRowElement
    {
        public GridDataRowElement(GridViewRowInfo rowInfo) : base(rowInfo) { }
    }

    /// <summary>Drag-and-drop of grid rows; Start hands the row to WinForms drag-and-drop.</summary>
    public class RadGridViewDragDropService : RadDragDropService
    {
        internal RadGridViewDragDropService(RadGridView grid) { Grid = grid; }

        internal RadGridView Grid { get; }

        public bool AllowAutoScrollColumnsWhileDragging { get; set; } = true;
        public bool AllowAutoScrollRowsWhileDragging { get; set; } = true;

        public object Context { get; private set; }

        /// <summary>
        /// This stub hands the row to the blocking WinForms DoDragDrop and stops as soon as that
        /// returns, so drop targets get the GridViewRowInfo itself as data. Telerik's service
        /// instead tracks the drag with its own mouse handling and raises its own events.
        /// </summary>
        protected override void PerformStart(object context)
        {
            Context = context;
            var row = (context as GridRowElement)?.RowInfo;
            try
            {
                if (row != null) Grid.DoDragDrop(row, DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                Stop(true);
            }
        }
    }

    public class RadGridViewElement : LightVisualElement
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        internal RadGridViewElement(RadGridView grid) { GridControl = grid; }

        public RadGridView GridControl { get; }

        public GridViewTemplate Template => GridControl.MasterTemplate;

        public T GetService<T>() where T : class
        {
            if (!services.TryGetValue(typeof(T), out var service))
            {
                if (typeof(T) == typeof(RadGridViewDragDropService)) service = new RadGridViewDragDropService(GridControl);
                else service = Activator.CreateInstance(typeof(T), true);
                services[typeof(T)] = service;
            }
            return (T)service;
        }
    }

    /// <summary>Base of the per-row-type mouse behaviours.</summary>
    public class GridRowBehavior
    {
        public RadGridViewElement GridViewElement { get; internal set; }

        public RadGridView GridControl => GridViewElement?.GridControl;

        /// <summary>The element of the row at a point of the grid, or null.</summary>
        public virtual RadElement GetRowAtPoint(Point point) => GridControl?.RowElementAt(point);

        public virtual bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) return OnMouseDownLeft(e);
            return false;
        }

        protected virtual bool OnMouseDownLeft(MouseEventArgs e)
        {
            var row = (GetRowAtPoint(e.Location) as GridRowElement)?.RowInfo;
            if (row != null) row.ViewTemplate.CurrentRow = row;
            return false;
        }
    }

    public class GridDataRowBehavior : GridRowBehavior { }

    /// <summary>Holds the row behaviour per row type; the grid asks it on mouse down.</summary>
    public class BaseGridBehavior
    {
        private readonly Dictionary<Type, GridRowBehavior> behaviors = new Dictionary<Type, GridRowBehavior>();

        internal BaseGridBehavior(RadGridView grid)
        {
            Grid = grid;
            RegisterBehavior(typeof(GridViewDataRowInfo), new GridDataRowBehavior());
        }

        internal RadGridView Grid { get; }

        public void RegisterBehavior(Type rowType, GridRowBehavior behavior)
        {
            behavior.GridViewElement = Grid.GridViewElement;
            behaviors[rowType] = behavior;
        }

        public void UnregisterBehavior(Type rowType) => behaviors.Remove(rowType);

        public GridRowBehavior GetBehavior(Type rowType) => behaviors.TryGetValue(rowType, out var behavior) ? behavior : null;

        internal bool OnMouseDown(MouseEventArgs e)
        {
            var row = (Grid.RowElementAt(e.Location) as GridRowElement)?.RowInfo;
            var behavior = GetBehavior(row?.GetType() ?? typeof(GridViewDataRowInfo));
            return behavior != null && behavior.OnMouseDown(e);
        }
    }

    /// <summary>Writes and reads the grid's column layout (name, field, header, width, visibility) as XML.</summary>
    public class GridViewLayoutSerializer
    {
        public GridViewLayoutSerializer(ComponentXmlSerializationInfo componentSerializationInfo)
        {
            SerializationInfo = componentSerializationInfo;
        }

        public ComponentXmlSerializationInfo SerializationInfo { get; }

        protected virtual string GetElementNameByType(Type elementType) => elementType.Name;

        public virtual void WriteObjectElement(XmlWriter writer, object component)
        {
            var grid = (RadGridView)component;
            writer.WriteStartElement("RadGridView");
            writer.WriteStartElement("MasterTemplate");
            writer.WriteStartElement("Columns");
            foreach (var column in grid.Columns)
            {
                writer.WriteStartElement(GetElementNameByType(column.GetType()));
                writer.WriteAttributeString("Name", column.Name ?? "");
                writer.WriteAttributeString("FieldName", column.FieldName ?? "");
                writer.WriteAttributeString("HeaderText", column.HeaderText ?? "");
                writer.WriteAttributeString("Width", column.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("IsVisible", column.IsVisible ? "True" : "False");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only columns already in the grid, matched by Name, are changed, and only header text,
        /// width and visibility are read. No column is added or removed, and the element name and
        /// FieldName are ignored. Telerik's layout loading restores far more, such as sorting,
        /// grouping and filtering.
        /// </summary>
        public virtual void ReadObjectElement(XmlReader reader, object component)
        {
            var grid = (RadGridView)component;
            var document = new XmlDocument();
            document.Load(reader);
            var nodes = document.SelectNodes("//Columns/*");
            if (nodes == null) return;
            foreach (XmlElement node in nodes)
            {
                var column = grid.Columns[node.GetAttribute("Name")];
                if (column == null) continue;
                if (node.HasAttribute("HeaderText")) column.HeaderText = node.GetAttribute("HeaderText");
                if (int.TryParse(node.GetAttribute("Width"), out var width)) column.Width = width;
                if (node.HasAttribute("IsVisible")) column.IsVisible = node.GetAttribute("IsVisible") != "False";
            }
            grid.RefreshView();
        }
    }

    /// <summary>
    /// A data grid. DataSource (DataTable, DataView, DataSet, BindingSource, IList) becomes Columns, Rows/ChildRows
    /// and cells; the first row becomes CurrentRow and the selection. A WinForms DataGridView inside shows the data
    /// and reports the user's selection, double clicks and mouse downs.
    /// </summary>
    public class RadGridView : RadControl
    {
        private readonly DataGridView view;
        private object dataSource;
        private string dataMember = "";
        private bool syncing;
        private GridViewRowInfo lastCurrent;

        public RadGridView()
        {
            MasterTemplate = new MasterGridViewTemplate(this);
            GridViewElement = new RadGridViewElement(this);
            GridBehavior = new BaseGridBehavior(this);
            view = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoGenerateColumns = false,
                RowHeadersVisible = false,
                BackgroundColor = SystemColors.Window,
            };
            view.SelectionChanged += View_SelectionChanged;
            view.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                var row = RowOfViewIndex(e.RowIndex);
                var column = e.ColumnIndex >= 0 && e.ColumnIndex < view.Columns.Count ? view.Columns[e.ColumnIndex].Tag as GridViewColumn : null;
                OnCellDoubleClick(new GridViewCellEventArgs(row, column, row?.Index ?? -1, column?.Index ?? -1));
            };
            view.CellClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                var row = RowOfViewIndex(e.RowIndex);
                var column = e.ColumnIndex >= 0 && e.ColumnIndex < view.Columns.Count ? view.Columns[e.ColumnIndex].Tag as GridViewColumn : null;
                CellClick?.Invoke(this, new GridViewCellEventArgs(row, column, row?.Index ?? -1, column?.Index ?? -1));
            };
            view.MouseDown += (s, e) => { GridBehavior.OnMouseDown(e); OnMouseDown(e); };
            view.MouseUp += (s, e) => OnMouseUp(e);
            view.MouseClick += (s, e) => OnMouseClick(e);
            view.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            view.KeyDown += (s, e) => OnKeyDown(e);
            view.KeyUp += (s, e) => OnKeyUp(e);
            view.DragEnter += (s, e) => OnDragEnter(e);
            view.DragOver += (s, e) => OnDragOver(e);
            view.DragDrop += (s, e) => OnDragDrop(e);
            view.DragLeave += (s, e) => OnDragLeave(e);
            Controls.Add(view);
        }

        public MasterGridViewTemplate MasterTemplate { get; }

        public RadGridViewElement GridViewElement { get; }

        public BaseGridBehavior GridBehavior { get; }

        public GridViewColumnCollection Columns => MasterTemplate.Columns;

        /// <summary>
        /// ChildRows returns this same collection here, whereas in Telerik ChildRows holds only the
        /// rows left after filtering, sorting and grouping, in their shown order.
        /// </summary>
        public GridViewRowCollection Rows => MasterTemplate.Rows;

        /// <summary>The rows as shown (the grid shows every row of the source).</summary>
        public GridViewRowCollection ChildRows => MasterTemplate.Rows;

        public GridViewSelectedRowsCollection SelectedRows => MasterTemplate.SelectedRows;

        public GridViewRowInfo CurrentRow
        {
            get => MasterTemplate.CurrentRow;
            set => MasterTemplate.CurrentRow = value;
        }

        /// <summary>
        /// This is set only by code, because clicks in the inner grid never change it, whereas in
        /// Telerik it follows the current cell. Until it is assigned, CurrentCell stays null.
        /// </summary>
        public GridViewColumn CurrentColumn { get; set; }

        public GridViewCellInfo CurrentCell => CurrentRow != null && CurrentColumn != null ? CurrentRow.Cells.FirstOrDefault(c => c.ColumnInfo == CurrentColumn) : null;

        public bool ShowCellErrors { get; set; } = true;
        /// <summary>
        /// No group panel or filtering row is drawn, whatever these flags hold. In Telerik,
        /// ShowGroupPanel defaults to true and shows a panel above the grid.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowFilteringRow { get; set; }
        public bool EnableHotTracking { get; set; } = true;

        /// <summary>
        /// ReadOnly is only stored here, since the inner DataGridView is always read-only. A
        /// Telerik grid edits cells in place unless this is set.
        /// </summary>
        public bool ReadOnly { get; set; }

        public bool MultiSelect
        {
            get => MasterTemplate.MultiSelect;
            set { MasterTemplate.MultiSelect = value; view.MultiSelect = value; }
        }

        /// <summary>
        /// These flags are only stored. The inner grid never shows a new-row line and never adds,
        /// edits or deletes rows, whereas Telerik shows a new row and allows editing by default.
        /// </summary>
        public bool AllowAddNewRow { get => MasterTemplate.AllowAddNewRow; set => MasterTemplate.AllowAddNewRow = value; }
        public bool AllowDeleteRow { get => MasterTemplate.AllowDeleteRow; set => MasterTemplate.AllowDeleteRow = value; }
        public bool AllowEditRow { get => MasterTemplate.AllowEditRow; set => MasterTemplate.AllowEditRow = value; }
        /// <summary>
        /// Filtering, grouping and sorting flags are only stored, and nothing here filters or
        /// groups rows or reorders Rows. In Telerik these flags turn those features on.
        /// </summary>
        public bool EnableFiltering { get => MasterTemplate.EnableFiltering; set => MasterTemplate.EnableFiltering = value; }
        public bool EnableGrouping { get => MasterTemplate.EnableGrouping; set => MasterTemplate.EnableGrouping = value; }
        public bool EnableSorting { get => MasterTemplate.EnableSorting; set => MasterTemplate.EnableSorting = value; }
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get => MasterTemplate.AutoSizeColumnsMode;
            set { MasterTemplate.AutoSizeColumnsMode = value; RefreshView(); }
        }

        public event GridViewCellEventHandler CellDoubleClick;
        /// <summary>
        /// Both formatting events fire only inside RefreshView, once per cell, and their colours
        /// are copied into fixed cell styles. Telerik raises them again whenever a visual cell is
        /// reused or updated, and its ViewCellFormatting also covers data cells.
        /// </summary>
        public event CellFormattingEventHandler CellFormatting;
        /// <summary>Raised here for the header cells (data cells raise CellFormatting).</summary>
        public event CellFormattingEventHandler ViewCellFormatting;
        public event GridViewCellEventHandler CellClick;
        public event CurrentRowChangedEventHandler CurrentRowChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler DataBindingComplete;

        public object DataSource
        {
            get => dataSource;
            set
            {
                // Only a BindingSource is listened to. A DataTable, DataView or list bound
                // directly is read once, so added or removed items appear only after DataSource or
                // DataMember is set again. Telerik follows such changes.
                if (dataSource is BindingSource oldSource) oldSource.ListChanged -= Source_ListChanged;
                dataSource = value;
                if (dataSource is BindingSource newSource) newSource.ListChanged += Source_ListChanged;
                Rebind();
            }
        }

        public string DataMember
        {
            get => dataMember;
            set { dataMember = value ?? ""; Rebind(); }
        }

        private void Source_ListChanged(object sender, ListChangedEventArgs e)
        {
            // ItemChanged and ItemMoved do not rebind, so a changed value of an existing item
            // shows only on the next RefreshView or rebind. Each handled change rebuilds every row
            // and makes the first row current again, whereas Telerik keeps the current row.
            if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.PropertyDescriptorChanged
                || e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
                Rebind();
        }

        private void Rebind()
        {
            MasterTemplate.Bind(dataSource, dataMember);
            lastCurrent = MasterTemplate.CurrentRow;
            RefreshView();
            DataBindingComplete?.Invoke(this, EventArgs.Empty);
            if (lastCurrent != null) CurrentRowChanged?.Invoke(this, new CurrentRowChangedEventArgs(null, lastCurrent));
        }

        /// <summary>Shows the model's columns and rows in the inner DataGridView.</summary>
        public void RefreshView()
        {
            syncing = true;
            try
            {
                view.Rows.Clear();
                view.Columns.Clear();
                foreach (var column in Columns)
                {
                    var viewColumn = new DataGridViewTextBoxColumn
                    {
                        Name = column.Name,
                        HeaderText = column.HeaderText ?? column.Name,
                        Width = column.Width,
                        Visible = column.IsVisible,
                        Tag = column,
                        AutoSizeMode = MasterTemplate.AutoSizeColumnsMode == GridViewAutoSizeColumnsMode.Fill ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet,
                    };
                    // Only a format of the whole form {0:spec} carries over, for example "{0:N2}"
                    // becomes "N2" for the DataGridView. Telerik applies FormatString as a
                    // composite format.
                    if (!string.IsNullOrEmpty(column.FormatString)) viewColumn.DefaultCellStyle.Format = column.FormatString.Replace("{0:", "").TrimEnd('}');
                    if (ViewCellFormatting != null)
                    {
                        var header = new GridHeaderCellElement(column);
                        ViewCellFormatting(this, new CellFormattingEventArgs(header));
                        if (header.DrawFill && !header.BackColor.IsEmpty) { view.EnableHeadersVisualStyles = false; viewColumn.HeaderCell.Style.BackColor = header.BackColor; }
                        if (!header.ForeColor.IsEmpty) viewColumn.HeaderCell.Style.ForeColor = header.ForeColor;
                    }
                    view.Columns.Add(viewColumn);
                }
                if (view.Columns.Count > 0)
                {
                    var viewRows = new List<DataGridViewRow>();
                    foreach (var row in Rows)
                    {
                        var viewRow = new DataGridViewRow();
                        viewRow.CreateCells(view, row.Cells.Select(c => c.Value).ToArray());
                        viewRow.Tag = row;
                        viewRows.Add(viewRow);
                        if (CellFormatting != null)
                        {
                            for (int c = 0; c < Columns.Count; c++)
                            {
                                var element = new GridCellElement(row, Columns[c]);
                                CellFormatting(this, new CellFormattingEventArgs(element));
                                if (element.DrawFill && !element.BackColor.IsEmpty) viewRow.Cells[c].Style.BackColor = element.BackColor;
                                if (!element.ForeColor.IsEmpty) viewRow.Cells[c].Style.ForeColor = element.ForeColor;
                            }
                        }
                    }
                    view.Rows.AddRange(viewRows.ToArray());
                }
                view.ClearSelection();
                var current = CurrentRow;
                if (current != null)
                {
                    int viewIndex = ViewIndexOf(current);
                    if (viewIndex >= 0) view.Rows[viewIndex].Selected = true;
                }
            }
            finally { syncing = false; }
        }

        private GridViewRowInfo RowOfViewIndex(int index) => index >= 0 && index < view.Rows.Count ? view.Rows[index].Tag as GridViewRowInfo : null;

        private int ViewIndexOf(GridViewRowInfo row)
        {
            for (int i = 0; i < view.Rows.Count; i++) if (view.Rows[i].Tag == row) return i;
            return -1;
        }

        private void View_SelectionChanged(object sender, EventArgs e)
        {
            if (syncing) return;
            syncing = true;
            try
            {
                SelectedRows.Clear();
                foreach (DataGridViewRow viewRow in view.SelectedRows)
                    if (viewRow.Tag is GridViewRowInfo row) SelectedRows.Insert(0, row);
                var current = RowOfViewIndex(view.CurrentCell?.RowIndex ?? -1) ?? SelectedRows.FirstOrDefault();
                if (current != null && !SelectedRows.Contains(current)) SelectedRows.Add(current);
                SetCurrentSilently(current);
            }
            finally { syncing = false; }
            OnSelectionChangedInternal();
        }

        private void SetCurrentSilently(GridViewRowInfo row)
        {
            var selected = SelectedRows.ToList();
            MasterTemplate.CurrentRow = row;
            SelectedRows.Clear();
            SelectedRows.AddRange(selected);
        }

        internal void OnCurrentRowChangedInternal()
        {
            var current = MasterTemplate.CurrentRow;
            if (!syncing)
            {
                syncing = true;
                try
                {
                    view.ClearSelection();
                    int index = current != null ? ViewIndexOf(current) : -1;
                    if (index >= 0) view.Rows[index].Selected = true;
                }
                finally { syncing = false; }
            }
            if (current == lastCurrent) return;
            var old = lastCurrent;
            lastCurrent = current;
            CurrentRowChanged?.Invoke(this, new CurrentRowChangedEventArgs(old, current));
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnSelectionChangedInternal() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnCellDoubleClick(GridViewCellEventArgs e) => CellDoubleClick?.Invoke(this, e);

        public override bool AllowDrop
        {
            get => base.AllowDrop;
            set { base.AllowDrop = value; view.AllowDrop = value; }
        }

        protected internal override RadElement GetElementAtPoint(Point clientPoint) => RowElementAt(clientPoint);

        internal RadElement RowElementAt(Point point)
        {
            var hit = view.HitTest(point.X, point.Y);
            if (hit.Type != DataGridViewHitTestType.Cell && hit.Type != DataGridViewHitTestType.RowHeader) return null;
            var row = RowOfViewIndex(hit.RowIndex);
            return row != null ? new GridDataRowElement(row) : null;
        }

        /// <summary>Index (in Rows) of the row at a point of the grid, or -1.</summary>
        public int RowIndexAt(Point point) => (RowElementAt(point) as GridRowElement)?.RowInfo.Index ?? -1;

        protected virtual GridViewLayoutSerializer CreateGridViewLayoutSerializer(ComponentXmlSerializationInfo info) => new GridViewLayoutSerializer(info);

        public virtual void SaveLayout(string fileName)
        {
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true })) SaveLayout(writer);
        }

        public virtual void SaveLayout(Stream stream)
        {
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false })) SaveLayout(writer);
        }

        public virtual void SaveLayout(XmlWriter writer)
        {
            CreateGridViewLayoutSerializer(new ComponentXmlSerializationInfo()).WriteObjectElement(writer, this);
        }

        public virtual void LoadLayout(string fileName)
        {
            using (var reader = XmlReader.Create(fileName)) LoadLayout(reader);
        }

        public virtual void LoadLayout(Stream stream)
        {
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false })) LoadLayout(reader);
        }

        public virtual void LoadLayout(XmlReader reader)
        {
            CreateGridViewLayoutSerializer(new ComponentXmlSerializationInfo()).ReadObjectElement(reader, this);
        }

        public void BestFitColumns() => view.AutoResizeColumns();

        public void ClearSelection()
        {
            SelectedRows.Clear();
            view.ClearSelection();
        }
    }
}
