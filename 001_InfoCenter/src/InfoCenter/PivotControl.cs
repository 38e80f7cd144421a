/*
 * Shows the rows of an SQL query in a pivot grid. A field list sits in a collapsible side panel,
 * and an optional chart in its own window can follow the grid. fill runs the prepared SQL command
 * over a reused OleDb connection, loads the rows into a DataTable and binds that table through a
 * reused BindingSource. LoadSettings and SaveSettings write and read the grid layout as XML,
 * guarded by a version hash, together with the chart window and a map of selected cells. After a
 * load, UpdateCompleted uses the m_blSettingsLoaded flag and that map to select the cells again
 * and bind the chart. The print, export, mail, document and clipboard actions each render the
 * current grid through an exporter and show any exception in a message box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Export;

using Telerik.WinControls.Export;
using Telerik.WinForms.Documents.FormatProviders.Html;
using Telerik.WinForms.Documents.Model;

namespace InfoCenter
{
    /// <summary>
    /// A data control of the host whose content area is the split container. The host reaches it
    /// through the overridden fill, settings and export members.
    /// </summary>
    public class PivotControl : InfoCenterControlBase
    {
        private RadPivotGrid PivotGridView1;
        private RadPivotFieldList PivotFieldList1;
        private RadSplitContainer radSplitContainer1;
        private SplitPanel splitPanel1;
        private SplitPanel splitPanel2;
        /// <summary>
        /// Raised only while select_sorted_item moves the binding source, so code reacting to that
        /// move can tell an automatic selection from a user's one.
        /// </summary>
        private bool m_blInAutoSelect;
        /// <summary>
        /// Set by LoadSettings once a layout has been applied and cleared by clear, which fill
        /// calls first. While it is false, UpdateCompleted does nothing.
        /// </summary>
        private bool m_blSettingsLoaded;
        private int m_nLastVisibleColumn;
        private bool m_blAutoSize;
        /// <summary>
        /// Created on the first fill and kept for later fills. The data adapter opens and closes it
        /// around each query.
        /// </summary>
        private OleDbConnection m_pConnection;
        /// <summary>
        /// Created once. Each fill replaces only its DataSource, so the grid stays bound to the
        /// same object.
        /// </summary>
        private BindingSource m_pBindingSource;
        /// <summary>
        /// Collects the texts passed to add_header_text until reset empties it.
        /// </summary>
        private readonly ArrayList m_ColumnHeaders;
        private readonly ArrayList m_SelectorList;
        /// <summary>
        /// The chart window fed by this grid, or null when there is none. ShowChart and
        /// LoadSettings create it; HideChart and the window's HandleDestroyed event set it back to
        /// null.
        /// </summary>
        private ChartControl m_ChartControl;
        /// <summary>
        /// A document whose root is the saved SelectionMap element, so the XPath in UpdateCompleted
        /// can start at SelectionMap. It stays null until a load brings such an element.
        /// </summary>
        private XmlDocument m_xmlSelectionMap;

        protected static Color colDefault = default(Color);

        /// <summary>
        /// If any step below throws, blConstructed is still false, and the finally block disposes
        /// the base before the exception leaves the constructor.
        /// </summary>
        public PivotControl(InfoCenterBase _base) : base(_base)
        {
            m_ColumnHeaders = new ArrayList();
            m_SelectorList = new ArrayList();
            bool blConstructed = false;
            try
            {
                m_pBindingSource = null;
                m_pConnection = null;
                m_blInAutoSelect = false;
                m_blSettingsLoaded = false;
                m_blAutoSize = true;
                m_nLastVisibleColumn = -1;
                m_ChartControl = null;
                m_xmlSelectionMap = null;
                InitializeComponent();
                // The host places and sizes the split container, not the grid alone, so the field
                // list panel moves with it.
                DataControl = radSplitContainer1;
                Dock = DockStyle.Fill;
                // The field list starts hidden; FieldListVisible opens it.
                splitPanel2.Collapsed = true;
                PivotGridView1.CellFormatting += PivotGridView1_CellFormatting;
                // By default the chart shows only the selected cells, and it updates 500 units
                // after a change instead of on every change.
                PivotGridView1.ChartDataProvider.SelectionOnly = true;
                PivotGridView1.ChartDataProvider.DelayUpdate = true;
                PivotGridView1.ChartDataProvider.DelayAmount = 500;
                PivotGridView1.UpdateCompleted += PivotGridView1_UpdateCompleted;
                // The same handler serves all four areas of the field list, so rows, columns,
                // filters and values all get the same item type.
                PivotFieldList1
                    .RowLabelsControl
                    .CreatingVisualListItem += PivotFieldList1_CreatingVisualListItem;
                PivotFieldList1
                    .ColumnLabelsControl
                    .CreatingVisualListItem += PivotFieldList1_CreatingVisualListItem;
                PivotFieldList1
                    .ReportFiltersControl
                    .CreatingVisualListItem += PivotFieldList1_CreatingVisualListItem;
                PivotFieldList1
                    .ValuesControl
                    .CreatingVisualListItem += PivotFieldList1_CreatingVisualListItem;
                PivotGridView1.ShowFilterArea = true;
                PivotGridView1.FilterDescriptorElementCreating += PivotGridView1_FilterDescriptorElementCreating;
                PivotGridView1.MouseClick += PivotGridView1_MouseClick;
                PivotGridView1.GroupDescriptorElementCreating += PivotGridView1_GroupDescriptorElementCreating;
                // The custom menu gets this control as well, so its entries can call back into it.
                var myContextMenu = new MyPivotGridContextMenu(PivotGridView1.PivotGridElement, this);
                PivotGridView1.PivotGridElement.ContextMenu = myContextMenu;
                // Keeps the control reachable until this point. The same call closes most members
                // below.
                GC.KeepAlive(this);
                blConstructed = true;
            } finally {
                if (!blConstructed) {
                    base.Dispose(true);
                }
            }
        }

        #region Designer Code

        /// <summary>
        /// Builds the grid and field list and sets them in two panels of a split container: the
        /// grid on the left, the field list on the right. The field list drives the grid through
        /// AssociatedPivotGrid. The SplitterCorrection values of +126 and -126 move width from one
        /// panel to the other so the total stays the same. BeginInit and SuspendLayout at the start
        /// pair with EndInit and ResumeLayout at the end.
        /// </summary>
        private void InitializeComponent()
        {
            PivotGridView1 = new RadPivotGrid();
            PivotFieldList1 = new RadPivotFieldList();
            radSplitContainer1 = new RadSplitContainer();
            splitPanel1 = new SplitPanel();
            splitPanel2 = new SplitPanel();
            ((ISupportInitialize) PivotGridView1).BeginInit();
            ((ISupportInitialize) radSplitContainer1).BeginInit();
            radSplitContainer1.SuspendLayout();
            ((ISupportInitialize) splitPanel1).BeginInit();
            splitPanel1.SuspendLayout();
            ((ISupportInitialize) splitPanel2).BeginInit();
            splitPanel2.SuspendLayout();
            SuspendLayout();
            // PivotGridView1
            PivotGridView1.AutoScroll = true;
            PivotGridView1.Dock = DockStyle.Fill;
            PivotGridView1.Location = new Point(0, 0);
            PivotGridView1.Name = "PivotGridView1";
            PivotGridView1.Size = new Size(618, 487);
            PivotGridView1.TabIndex = 0;
            PivotGridView1.KeyDown += PivotGridView1_KeyDown;
            PivotGridView1.KeyUp += PivotGridView1_KeyUp;
            // PivotFieldList1
            PivotFieldList1.AssociatedPivotGrid = PivotGridView1;
            PivotFieldList1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            PivotFieldList1.Dock = DockStyle.Fill;
            PivotFieldList1.Location = new Point(0, 0);
            PivotFieldList1.MinimumSize = new Size(225, 305);
            PivotFieldList1.Name = "PivotFieldList1";
            PivotFieldList1.Size = new Size(379, 487);
            PivotFieldList1.TabIndex = 2;
            PivotFieldList1.Load += PivotFieldList1_Load;
            // radSplitContainer1
            radSplitContainer1.Controls.Add(splitPanel1);
            radSplitContainer1.Controls.Add(splitPanel2);
            radSplitContainer1.Dock = DockStyle.Fill;
            radSplitContainer1.Location = new Point(0, 0);
            radSplitContainer1.Name = "radSplitContainer1";
            radSplitContainer1.RootElement.MinSize = new Size(0, 0);
            radSplitContainer1.Size = new Size(1001, 487);
            radSplitContainer1.TabIndex = 3;
            radSplitContainer1.TabStop = false;
            radSplitContainer1.Text = "radSplitContainer1";
            // splitPanel1
            splitPanel1.Controls.Add(PivotGridView1);
            splitPanel1.Location = new Point(0, 0);
            splitPanel1.Name = "splitPanel1";
            splitPanel1.RootElement.MinSize = new Size(0, 0);
            splitPanel1.Size = new Size(618, 487);
            splitPanel1.SizeInfo.AutoSizeScale = new SizeF(0.1200957F, 0F);
            splitPanel1.SizeInfo.SplitterCorrection = new Size(126, 0);
            splitPanel1.TabIndex = 0;
            splitPanel1.TabStop = false;
            splitPanel1.Text = "splitPanel1";
            // splitPanel2
            splitPanel2.Controls.Add(PivotFieldList1);
            splitPanel2.Location = new Point(622, 0);
            splitPanel2.Name = "splitPanel2";
            splitPanel2.RootElement.MinSize = new Size(0, 0);
            splitPanel2.Size = new Size(379, 487);
            splitPanel2.SizeInfo.AutoSizeScale = new SizeF(0.1200957F, 0F);
            splitPanel2.SizeInfo.SplitterCorrection = new Size(-126, 0);
            splitPanel2.TabIndex = 1;
            splitPanel2.TabStop = false;
            splitPanel2.Text = "splitPanel2";
            // PivotControl
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(radSplitContainer1);
            Name = "PivotControl";
            Size = new Size(1001, 487);
            ((ISupportInitialize) PivotGridView1).EndInit();
            ((ISupportInitialize) radSplitContainer1).EndInit();
            radSplitContainer1.ResumeLayout(false);
            ((ISupportInitialize) splitPanel1).EndInit();
            splitPanel1.ResumeLayout(false);
            ((ISupportInitialize) splitPanel2).EndInit();
            splitPanel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion Designer Code

        public bool FieldListVisible {
            get {
                // Visible means the right panel is not collapsed; the setter writes the inverse
                // back.
                bool blVisible = !splitPanel2.Collapsed;
                GC.KeepAlive(this);
                return blVisible;
            }
            set {
                splitPanel2.Collapsed = !value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The getter reads only SelectionOnly. The setter also switches the chart's subtotals and
        /// grand totals for rows and columns, all on together or all off together.
        /// </summary>
        public bool ChartSelectionOnly {
            get {
                bool blSelectionOnly = PivotGridView1.ChartDataProvider.SelectionOnly;
                GC.KeepAlive(this);
                return blSelectionOnly;
            }
            set {
                PivotGridView1.ChartDataProvider.SelectionOnly = value;
                if (value) {
                    PivotGridView1.ChartDataProvider.IncludeColumnSubTotals = true;
                    PivotGridView1.ChartDataProvider.IncludeRowSubTotals = true;
                    PivotGridView1.ChartDataProvider.IncludeColumnGrandTotals = true;
                    PivotGridView1.ChartDataProvider.IncludeRowGrandTotals = true;
                } else {
                    PivotGridView1.ChartDataProvider.IncludeColumnSubTotals = false;
                    PivotGridView1.ChartDataProvider.IncludeRowSubTotals = false;
                    PivotGridView1.ChartDataProvider.IncludeColumnGrandTotals = false;
                    PivotGridView1.ChartDataProvider.IncludeRowGrandTotals = false;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// True while a chart window is attached to this grid.
        /// </summary>
        public bool HasChart()
        {
            return m_ChartControl != null;
        }

        /// <summary>
        /// Applies a layout written by SaveSettings. It returns at once when the grid or the node
        /// is missing.
        /// </summary>
        public override void LoadSettings(XmlElement xmlNode)
        {
            int nVersionHash;

            if (PivotGridView1 == null || xmlNode == null) {
                return;
            }
            // A missing or unparsable VersionHash leaves 0, which is accepted like a match.
            nVersionHash = 0;
            if (xmlNode.Attributes["VersionHash"] != null) {
                int.TryParse(xmlNode.Attributes["VersionHash"].Value, out nVersionHash);
            }

            // For example, a stored hash of 12345 loads only while this[""] also gives 12345. Any
            // other stored non-zero value skips the whole block and leaves the flag and the chart
            // unchanged.
            if (nVersionHash == 0 || nVersionHash == this[""]) {
                var strUDC = xmlNode.GetAttribute("PivotChart", "");
                var strChartSelectionOnly = xmlNode.GetAttribute("PivotChartSelectionOnly", "");
                // The map is copied into its own document. When the node has no SelectionMap, the
                // map of an earlier load stays in place.
                var xmlSelectionMap = xmlNode.SelectSingleNode("./SelectionMap");
                if (xmlSelectionMap != null) {
                    m_xmlSelectionMap = new XmlDocument();
                    var domNode = m_xmlSelectionMap.ImportNode(xmlSelectionMap, true);
                    m_xmlSelectionMap.AppendChild(domNode);
                }
                var xmlData = xmlNode.SelectSingleNode("./RadPivotGrid");
                // Without a layout element, no chart is created and m_blSettingsLoaded stays
                // false, so UpdateCompleted keeps doing nothing.
                if (xmlData == null) {
                    GC.KeepAlive(this);
                    return;
                }
                // LoadLayout needs an XmlReader, so the element is written to text and read back
                // from a string.
                var sbOuterXml = new StringBuilder();
                var xmlWriter = XmlWriter.Create(sbOuterXml);
                xmlData.WriteTo(xmlWriter);
                xmlWriter.Flush();
                xmlWriter.Close();
                var pStringReader = new StringReader(sbOuterXml.ToString());
                var pXmlReader = XmlReader.Create(pStringReader);
                PivotGridView1.LoadLayout(pXmlReader);

                //Chart
                if (strUDC != "") {
                    // The chart of an earlier load gives its window to the new one: the grid lets it go
                    // first, so that its end does not drop the new chart.
                    if (m_ChartControl != null) {
                        m_ChartControl.HandleDestroyed -= ChartControl_HandleDestroyed;
                        PivotGridView1.ChartDataProvider.ChartView = null;
                    }
                    // The chart is placed in the window whose name was saved as PivotChart.
                    // Binding it is left to UpdateCompleted, after the loaded layout has been
                    // applied.
                    m_ChartControl = new ChartControl(infoCenterBase);
                    m_ChartControl.HandleDestroyed += ChartControl_HandleDestroyed;
                    m_ChartControl.InfoCenterActionID = "[PIVOTCHART]";
                    infoCenterBase.add_data_control("CHART:", "Chart zu " + Title, m_ChartControl, strUDC);
                    m_ChartControl.CreateControl();
                    m_ChartControl.Show();
                    // Only the text "1" turns selection-only mode on; any other value, including a
                    // missing attribute, turns it off.
                    if (strChartSelectionOnly == "1") {
                        ChartSelectionOnly = true;
                    } else {
                        ChartSelectionOnly = false;
                    }
                }
                // From here on, the next UpdateCompleted may select the saved cells and bind the
                // chart.
                m_blSettingsLoaded = true;
            }
        }

        /// <summary>
        /// Writes what LoadSettings reads: the grid layout with the hash of its SQL, and the window
        /// of the pivot's chart with its selection-only mode.
        /// </summary>
        public override bool SaveSettings(XmlElement xmlNode)
        {
            if (PivotGridView1 == null) {
                return false;
            }
            // Stored so a later LoadSettings can reject a layout that does not fit the current
            // query.
            xmlNode.SetAttribute("VersionHash", this[""].ToString());
            // A chart without a parent window has no name to restore, so it is left out of the
            // saved settings.
            if (m_ChartControl != null && m_ChartControl.Parent != null) {
                xmlNode.SetAttribute("PivotChart", m_ChartControl.Parent.Name);
                xmlNode.SetAttribute("PivotChartSelectionOnly", ChartSelectionOnly ? "1" : "0");
            }
            var sbLayout = new StringBuilder();
            // The XML declaration is left out, so the text holds only the layout element, which is
            // then parsed as a document of its own.
            using (var xmlWriter = XmlWriter.Create(sbLayout, new XmlWriterSettings { OmitXmlDeclaration = true })) {
                PivotGridView1.SaveLayout(xmlWriter);
            }
            var xmlLayout = new XmlDocument();
            xmlLayout.LoadXml(sbLayout.ToString());
            // A node from another XmlDocument cannot be appended directly, so it is imported into
            // the owner document first.
            xmlNode.AppendChild(xmlNode.OwnerDocument.ImportNode(xmlLayout.DocumentElement, true));
            return true;
        }

        /// <summary>
        /// Lets the user save the grid layout to an XML file of their choice. A failure is shown in
        /// a message box, and the cursor is reset in every path.
        /// </summary>
        public override void SettingsSave()
        {
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "Layout " + Title;
            pDlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    PivotGridView1.SaveLayout(pDlg.SafeFileName);
                } catch (Exception pEx) {
                    // The cursor is reset before the message box so the box does not show a wait
                    // cursor.
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads a layout file picked by the user into the grid. Unlike LoadSettings, it does no
        /// version check and does not touch the chart or the selection map.
        /// </summary>
        public override void SettingsLoad()
        {
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.OpenFileDialog();
            pDlg.FileName = "Layout " + Title;
            pDlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    PivotGridView1.LoadLayout(pDlg.FileName);
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reports success whatever code fill returns; error details stay in m_strErrorMsg and
        /// m_nErrorCode.
        /// </summary>
        public override bool refresh_data()
        {
            fill();
            return true;
        }

        /// <summary>
        /// Passes the property to the base, runs the host's macros on the value, and returns 0.
        /// </summary>
        public override int set_property(string strElement, string strKey, string strValue)
        {
            base.set_property(strElement, strKey, strValue);
            infoCenterBase.do_macros(strValue);
            CultureInfo.CreateSpecificCulture("en-US");
            strKey.ToUpper();
            try {
            } catch (Exception) {
            }

            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Binding any element reloads the whole grid and returns fill's result code.
        /// </summary>
        public override int bind_element(string strElement)
        {
            return fill();
        }

        /// <summary>
        /// Reloads the grid. It returns 0 on success, or an error code with m_strErrorMsg set.
        /// Clearing first also resets m_blSettingsLoaded, so only settings loaded during this fill
        /// bring back the chart and the selection.
        /// </summary>
        public override int fill()
        {
            m_strErrorMsg = "";
            clear();
            load_local_settings();
            // Refresh paints the waiting text before the blocking query runs.
            PivotGridView1.PivotGridElement.Text = CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Loading data - please wait...");
            PivotGridView1.Refresh();
            try {
                // The connection string is read only once, when the connection is first created.
                // Later fills reuse that connection.
                if (m_pConnection == null) {
                    m_pConnection = new OleDbConnection(get_ConnectionString(""));
                }

            } catch (Exception pEx) {
                // A failure to create the connection returns its own code without touching the
                // grid text, which still shows the waiting message.
                m_strErrorMsg = pEx.GetType() + ": " + pEx.Message;
                m_nErrorCode = 0x10000001;
                GC.KeepAlive(this);
                return m_nErrorCode;
            }

            var pDataAdapter = new OleDbDataAdapter();
            try {
                OleDbConnection pConnection = m_pConnection;
                pDataAdapter.SelectCommand = new OleDbCommand(get_SQLCommandPrepared(""), pConnection);
                pDataAdapter.SelectCommand.CommandTimeout = CommandTimeout;
                var pTable = new DataTable();
                // The table uses the current culture, so its sorting and comparing follow the
                // user's settings.
                pTable.Locale = CultureInfo.CurrentCulture;
                pDataAdapter.Fill(pTable);
                if (m_pBindingSource == null) {
                    m_pBindingSource = new BindingSource();
                }
                // The grid stays bound to the same BindingSource; only the table behind it
                // changes.
                m_pBindingSource.DataSource = pTable;

                PivotGridView1.DataSource = (object)m_pBindingSource;
                DataRow pDataRow = null;
                if ((pTable.Rows.Count > 0)) {
                    pDataRow = pTable.Rows[0];
                }
                PivotGridView1.Focus();

            } catch (Exception pEx) {
                // A failed query is logged to the host if there is one. The grid text then shows
                // the error message until the next fill replaces it.
                m_strErrorMsg = pEx.GetType() + ": " + pEx.Message;
                m_nErrorCode = 0x10000002;
                infoCenterBase?.SysLog(m_strErrorMsg, "PIVOTGRID", 0x10000002, 3);
                PivotGridView1.PivotGridElement.Text = CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on request!");
                return m_nErrorCode;
            }
            // An empty text removes the waiting message once the data is bound.
            PivotGridView1.PivotGridElement.Text = "";
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Unbinds the grid and resets the settings flag. Any exception from the grid is swallowed,
        /// so reset and fill go on.
        /// </summary>
        public void clear()
        {
            try {
                m_blSettingsLoaded = false;
                PivotGridView1.DataSource = (object)null;
                
                PivotGridView1.DataMember = null;
                PivotGridView1.DataBindings.Clear();
                PivotGridView1.Update();
            } catch (Exception) {
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The pointer must point to null-terminated text, which becomes the grid's name.
        /// </summary>
        public unsafe void set_name(sbyte* pszText)
        {
            PivotGridView1.Name = new string(pszText);
            GC.KeepAlive(this);
        }

        public void set_focus()
        {
            PivotGridView1.Focus();
            GC.KeepAlive(this);
        }

        public void set_header_color(int lRGB)
        {
        }

        public unsafe void set_header_font(sbyte* pszFontName, float fPoints, bool blBold, bool blItalic)
        {
        }

        /// <summary>
        /// Bold and italic combine: both true gives Bold|Italic, and both false gives Regular. The
        /// font is set on this control.
        /// </summary>
        public unsafe void set_font(sbyte* pszFontName, float fPoints, bool blBold, bool blItalic)
        {
            System.Drawing.FontStyle nStyle = System.Drawing.FontStyle.Regular;
            if (blBold) {
                nStyle = System.Drawing.FontStyle.Bold;
            }
            if (blItalic) {
                nStyle = nStyle | System.Drawing.FontStyle.Italic;
            }
            Font = new System.Drawing.Font(new string(pszFontName), fPoints, nStyle, GraphicsUnit.Point, 0);
        }

        public unsafe void add_header_text(sbyte* pszText)
        {
            m_ColumnHeaders.Add((object)(new string(pszText)));
            GC.KeepAlive(this);
        }

        public void set_last_visible_column(int nLastVisibleColumn)
        {
            m_nLastVisibleColumn = nLastVisibleColumn;
        }

        /// <summary>
        /// Unbinds the grid and empties both lists. The connection, the binding source and the
        /// chart stay as they are.
        /// </summary>
        public void reset()
        {
            clear();
            m_ColumnHeaders.Clear();
            m_SelectorList.Clear();
            GC.KeepAlive(this);
        }

        public int locate_sorted_item(string strText)
        {
            return -1;
        }

        /// <summary>
        /// A negative result from locate_sorted_item becomes position 0. Setting the position needs
        /// the binding source, which only a fill that got past its query creates.
        /// </summary>
        public int select_sorted_item(string strText)
        {
            int nFound = locate_sorted_item(strText);
            if (nFound >= 0) {
                nFound = nFound;
            } else {
                nFound = 0;
            }
            m_blInAutoSelect = true;
            m_pBindingSource.Position = nFound;
            m_blInAutoSelect = false;
            return nFound;
        }

        /// <summary>
        /// The error code and message are set before the attempt, so an exception leaves them
        /// describing the failure. A result of 0 or more clears the code to 0.
        /// </summary>
        public int excel_export()
        {
            int nResult = -1;
            try {
                m_nErrorCode = 0x10000004;
                m_strErrorMsg = "Excel wurde nicht gefunden oder ist nicht korrekt installiert!";
                nResult = excel_export_try();
                if (nResult >= 0) {
                    m_nErrorCode = 0;
                }
                return nResult;
            } catch (Exception pEx) {
                // On an exception the preset code stays, and the message is replaced by the
                // exception's type and text.
                this.m_strErrorMsg = pEx.GetType() + ": " + pEx.Message;
            }
            GC.KeepAlive(this);
            return nResult;
        }

        public int excel_export_try()
        {
            m_nErrorCode = 0x10000005;
            return 0;
        }

        /// <summary>
        /// Does nothing while a chart exists. Unlike the chart from LoadSettings, this one is bound
        /// to the grid at once, since no saved selection has to be applied first.
        /// </summary>
        public void ShowChart()
        {
            if (m_ChartControl == null) {
                m_ChartControl = new ChartControl(infoCenterBase);
                // When the chart window is destroyed, the handler unbinds it and clears the field,
                // so a later ShowChart can create a new one.
                m_ChartControl.HandleDestroyed += ChartControl_HandleDestroyed;
                m_ChartControl.InfoCenterActionID = "[PIVOTCHART]";
                infoCenterBase.add_data_control("CHART:", "Chart zu " + Title, m_ChartControl);
                m_ChartControl.CreateControl();
                m_ChartControl.Show();
                m_ChartControl.bind_pivot(PivotGridView1);
                GC.KeepAlive(this);
            }
        }

        public void HideChart()
        {
            if (m_ChartControl != null) {
                // The chart is unbound before it is removed, so the grid's chart provider no
                // longer refers to it.
                PivotGridView1.ChartDataProvider.ChartView = null;
                infoCenterBase.remove_data_control(m_ChartControl);
                m_ChartControl = null;
            }
        }

        #region Exports

        /// <summary>
        /// Opens a print preview of the grid with grid lines. The new print style replaces any
        /// earlier one on the grid.
        /// </summary>
        public override void Print()
        {
            PivotGridPrintStyle printStyle;

            try {
                printStyle = new PivotGridPrintStyle();
                printStyle.ShowGridLines = true;
                PivotGridView1.PrintStyle = printStyle;
                PivotGridView1.PrintPreview();
            } catch (Exception pEx) {
                const string pszError = "Error";
                RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);

            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the grid as a PDF to the chosen file and reports the file name, or the exception,
        /// in a message box.
        /// </summary>
        public override void ExportPDF()
        {
            Telerik.WinControls.RichTextEditor.UI.SaveFileDialog pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "infoCenter";
            pDlg.Filter = "pdf files (*.pdf)|*.pdf|All files (*.*)|*.*";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    var pdfExport = new PivotGridPdfExport(PivotGridView1);
                    var renderer = new PdfExportRenderer();
                    //landscape
                    pdfExport.PageSize = new Size(297, 210);
                    pdfExport.RunExport(pDlg.SafeFileName, renderer);
                    Cursor.Current = Cursors.Default;
                    const string output = "Output";
                    const string s = "'{0}' was saved";
                    RadMessageBox.Show(this, string.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(s), pDlg.SafeFileName), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(output), MessageBoxButtons.OK, RadMessageIcon.Info);
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the grid as an XLSX file, replacing any file already at that path. The formatting
        /// handler is called for each exported cell.
        /// </summary>
        public override void ExportXLSX()
        {
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "infoCenter";
            pDlg.Filter = "Excel files (*.xlsx|*.xlsx|All files (*.*)|*.*";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    var exporter = new PivotGridSpreadExport(PivotGridView1);
                    var renderer = new SpreadExportRenderer();
                    exporter.CellFormatting += PivotGridView1_PivotGridSpreadExportCellFormatting;
                    exporter.ExportFormat = SpreadExportFormat.Xlsx;
                    exporter.FileExportMode = FileExportMode.CreateOrOverrideFile;
                    exporter.RunExport(pDlg.SafeFileName, renderer);
                    Cursor.Current = Cursors.Default;
                    const string output = "Output";
                    const string s = "'{0}' was saved";
                    RadMessageBox.Show(this, string.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(s), pDlg.SafeFileName), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(output), MessageBoxButtons.OK, RadMessageIcon.Info);
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same flow as the XLSX export, but with CSV format and no cell formatting handler.
        /// </summary>
        public override void ExportCSV()
        {
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "infoCenter";
            pDlg.Filter = "CSV files (*.csv|*.csv|All files (*.*)|*.*";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    var exporter = new PivotGridSpreadExport(PivotGridView1);
                    var renderer = new SpreadExportRenderer();
                    exporter.ExportFormat = SpreadExportFormat.Csv;
                    exporter.FileExportMode = FileExportMode.CreateOrOverrideFile;
                    exporter.RunExport(pDlg.SafeFileName, renderer);
                    Cursor.Current = Cursors.Default;
                    const string output = "Output";
                    const string s = "'{0}' was saved";
                    RadMessageBox.Show(this, string.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(s), pDlg.SafeFileName), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(output), MessageBoxButtons.OK, RadMessageIcon.Info);
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the grid as Excel XML with its visual settings. The file filter is joined from
        /// two strings: the .xls entry comes first, then XML and all files.
        /// </summary>
        public override void ExportXML()
        {
            Telerik.WinControls.RichTextEditor.UI.SaveFileDialog pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "infoCenter";
            pDlg.Filter = "XLS files (*.xls)|*.xls";
            const string excel2002 = "|XML files (*.xml)|*.xml|All files (*.*)|*.*";
            pDlg.Filter = $"{pDlg.Filter}{excel2002}";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    PivotExportToExcelML exporter = new PivotExportToExcelML(PivotGridView1);
                    exporter.ExportVisualSettings = true;
                    exporter.RunExport(pDlg.SafeFileName);
                    Cursor.Current = Cursors.Default;
                    const string output = "Output";
                    const string s = "'{0}' was saved";
                    RadMessageBox.Show(this, string.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(s), pDlg.SafeFileName),
                        CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(output), MessageBoxButtons.OK, RadMessageIcon.Info);
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the grid as HTML, with the control's Title as caption.
        /// </summary>
        public override void ExportHTML()
        {
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "infoCenter";
            pDlg.Filter = "HTML files (*.html|*.html|All files (*.*)|*.*";
            if (pDlg.ShowDialog()) {
                var cur = Cursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    var exporter = new TelerikExtensions.PivotGridHtmlExport(PivotGridView1);
                    exporter.Caption = Title;
                    exporter.RunExport(pDlg.SafeFileName);
                    Cursor.Current = Cursors.Default;
                    string output, s;
                    output = "Output";
                    s = "'{0}' was saved";
                    RadMessageBox.Show(this, string.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(s), pDlg.SafeFileName), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(output), MessageBoxButtons.OK, RadMessageIcon.Info);
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the grid as the body of a mail. This works only when the host reports the named
        /// mail component as available; otherwise it shows a notice.
        /// </summary>
        public override void MailDoc()
        {
            const string strMailControlName = "infraMail";
            if (infoCenterBase.is_available(strMailControlName)) {
                Cursor.Current = Cursors.WaitCursor;
                try {
                    var exporter = new TelerikExtensions.PivotGridHtmlExport(PivotGridView1);
                    exporter.Caption = Title;
                    var pMemory = new MemoryStream();
                    // The HTML goes to memory, and the position is rewound before the whole stream
                    // is read back as a string.
                    exporter.RunExport(pMemory);
                    pMemory.Position = 0;
                    StreamReader pReader = new StreamReader(pMemory);
                    string strHTML = pReader.ReadToEnd();
                    pMemory.Close();
                    // The body goes through a host variable because the mail macro takes the title
                    // as text but not the HTML itself.
                    infoCenterBase.set_gv("GV_MAIL_BODY", strHTML, true);
                    Cursor.Current = Cursors.Default;
                    const string maildoc = "\")";
                    const string mailsend = "SendMailEx(,??,,\"";
                    // The macro text is the prefix, then the Title, then the suffix. What
                    // do_macros returns is kept as the error message.
                    m_strErrorMsg = infoCenterBase.do_macros(mailsend + Title + maildoc);
                    // The variable is emptied again once the macro has run.
                    infoCenterBase.set_gv("GV_MAIL_BODY", "");
                } catch (Exception pEx) {
                    Cursor.Current = Cursors.Default;
                    const string pszError = "Error";
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                Cursor.Current = Cursors.Default;
            } else {
                const string y = "infraMail";
                const string x = "This action requires the not installed component 'infraMail'.";
                RadMessageBox.Show(this, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(x), y, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the grid in a new text editor window. The HTML export is turned into a RadDocument
        /// with landscape pages and 10 mm margins.
        /// </summary>
        public override void CreateDoc()
        {
            Cursor.Current = Cursors.WaitCursor;
            try {
                var pFlowEditor = new TextEditorControl(infoCenterBase);
                var pMemory = new MemoryStream();
                TelerikExtensions.PivotGridHtmlExport pExporter = new TelerikExtensions.PivotGridHtmlExport(PivotGridView1);
                pExporter.Caption = Title;
                pExporter.RunExport(pMemory);
                pMemory.Position = 0;
                RadDocument pDocument = new Telerik.WinForms.Documents.FormatProviders.Html.HtmlFormatProvider().Import(pMemory);
                pMemory.Close();
                // If the HTML cannot be imported, the editor still opens, just without content.
                if ((pDocument != null)) {
                    pDocument.SectionDefaultPageOrientation = PageOrientation.Landscape;
                    Telerik.WinForms.Documents.Layout.Padding pPadding = new Telerik.WinForms.Documents.Layout.Padding((int)Telerik.Windows.Documents.Media.Unit.MmToDip(10));
                    pDocument.SectionDefaultPageMargin = pPadding;
                    pFlowEditor.load_document(pDocument);
                }
                pFlowEditor.InfoCenterActionID = "[TEXTEDITOR]";
                Size pSize = new Size();
                Point pPoint = new Point();
                // The window is three quarters of the owner's screen in each direction and
                // centred. For example, on a 1920x1080 screen it is 1440x810 at (240, 135).
                pSize = Screen.FromControl(infoCenterBase.Owner).Bounds.Size;
                pSize.Width = (int)(pSize.Width * 0.75);
                pSize.Height = (int)(pSize.Height * 0.75);
                pPoint.X = (Screen.FromControl(infoCenterBase.Owner).Bounds.Size.Width - pSize.Width) / 2;
                pPoint.Y = (Screen.FromControl(infoCenterBase.Owner).Bounds.Size.Height - pSize.Height) / 2;
                infoCenterBase.add_data_control("TEXTEDITOR:", string.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Document of {0}"), Title), pFlowEditor, pPoint, pSize);
                pFlowEditor.CreateControl();
                pFlowEditor.Show();
            } catch (Exception pEx) {
                Cursor.Current = Cursors.Default;
                const string pszError = "Error";
                RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
            }
            Cursor.Current = Cursors.Default;
            GC.KeepAlive(this);
        }

        // clipboard format
        public override void Clipboard()
        {
            // Places the grid on the clipboard as plain text and as RTF. The RTF is converted from
            // the HTML export through the format providers chosen by file extension.
            Cursor.Current = Cursors.WaitCursor;
            try {
                RadRichTextEditor pHiddenControl = new RadRichTextEditor();
                MemoryStream pDocumentStream = new MemoryStream();
                TelerikExtensions.PivotGridHtmlExport pExporter = new TelerikExtensions.PivotGridHtmlExport(PivotGridView1);
                pExporter.Caption = Title;
                pExporter.RunExport(pDocumentStream);
                pDocumentStream.Position = 0;
                var pDocumentFormatProvider = Telerik.WinForms.Documents.FormatProviders.DocumentFormatProvidersManager.GetProviderByExtension(".html");
                RadDocument pDocument = pDocumentFormatProvider.Import(pDocumentStream);
                pDocumentStream.Close();
                pDocumentFormatProvider = null;
                if ((pDocument != null)) {
                    pDocument.SectionDefaultPageOrientation = PageOrientation.Landscape;
                    var pPadding = new Telerik.WinForms.Documents.Layout.Padding((int)Telerik.Windows.Documents.Media.Unit.MmToDip(10));
                    pDocument.SectionDefaultPageMargin = pPadding;
                    DataObject pObject = new DataObject();
                    // The grid's own copy puts plain text on the clipboard. That text is read back
                    // so it can join the RTF in one data object.
                    if (TelerikExtensions.PivotGridHtmlExport.CopyToClipboard(PivotGridView1.PivotGridElement))
                      {
                        var pLastCopyData = System.Windows.Forms.Clipboard.GetData(DataFormats.Text);
                        if (pLastCopyData != null) {
                            pObject.SetData(DataFormats.Text, pLastCopyData);
                        }
                    }
                    // If no RTF provider is registered, the data object holds only the plain text.
                    pDocumentFormatProvider = Telerik.WinForms.Documents.FormatProviders.DocumentFormatProvidersManager.GetProviderByExtension(".rtf");
                    if (pDocumentFormatProvider != null) {
                        MemoryStream pMemory = new MemoryStream();
                        pDocumentFormatProvider.Export(pDocument, pMemory);
                        pMemory.Position = 0;
                        StreamReader pReader = new StreamReader(pMemory);
                        string strRTF = pReader.ReadToEnd();
                        pObject.SetData(DataFormats.Rtf, strRTF);
                        pReader.Close();
                        pMemory.Close();
                        pDocumentFormatProvider = null;
                    }
                    // Replaces the whole clipboard with both formats. The true argument keeps the
                    // data after the application exits.
                    System.Windows.Forms.Clipboard.SetDataObject(pObject, true);
                }
            } catch (Exception pEx) {
                Cursor.Current = Cursors.Default;
                const string pszError = "Error";
                RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(pszError), MessageBoxButtons.OK, RadMessageIcon.Error);
            }
            Cursor.Current = Cursors.Default;
            GC.KeepAlive(this);
        }

        #endregion Exports

        /// <summary>
        /// Runs when the chart window goes away. Unbinding first means the grid no longer feeds a
        /// destroyed control; clearing the field lets ShowChart or LoadSettings create a new chart.
        /// </summary>
        public void ChartControl_HandleDestroyed(object sender, EventArgs e)
        {
            PivotGridView1.ChartDataProvider.ChartView = null;
            m_ChartControl = null;
        }

        public void PivotGridView1_CellMouseClick(object sender, MouseEventArgs e)
        {
        }

        public void PivotGridView1_CellFormatting(object sender, PivotCellEventArgs e)
        {
            // Right-aligns the text of every grid cell.
            e.CellElement.TextAlignment = ContentAlignment.MiddleRight;
            GC.KeepAlive(this);
        }

        public void PivotGridView1_PivotGridSpreadExportCellFormatting(object sender, PivotGridSpreadExportCellFormattingEventArgs e)
        {
        }

        public void PivotGridView1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void PivotGridView1_KeyUp(object sender, KeyEventArgs e)
        {
        }
 
        /// <summary>
        /// Runs after each grid update but acts only after a settings load. It acts only while a
        /// chart exists that is not yet fed by the grid's chart provider.
        /// </summary>
        public void PivotGridView1_UpdateCompleted(object sender, System.EventArgs e)
        {
            if (m_blSettingsLoaded) {
                if (m_ChartControl != null && PivotGridView1.ChartDataProvider.ChartView == null) {
                    bool blFound = false;
                    if (m_xmlSelectionMap != null) {
                        // Each pair of a column group and a row group that both carry a group is
                        // looked up in the selection map, and each match is selected. TrimEnd with
                        // an empty array trims trailing white space before the names are compared.
                        foreach (var ColumnGroup in PivotGridView1.PivotGridElement.GetColumnGroups()) {
                            if (ColumnGroup.Group == null) {
                                continue;
                            }
                            foreach (var RowGroup in PivotGridView1.PivotGridElement.GetRowGroups()) {
                                if (RowGroup.Group == null) {
                                    continue;
                                }
                                // The path asks for a Row element with the row's name under a
                                // Column element with the column's name, both directly under
                                // SelectionMap.
                                if (m_xmlSelectionMap.SelectSingleNode("SelectionMap/Column[@Name=" + XPathLiteral(ColumnGroup.Name.TrimEnd(new char[] { })) + "]/Row[@Name=" + XPathLiteral(RowGroup.Name.TrimEnd(new char[] { })) + "]") == null) {
                                    continue;
                                }
                                PivotGridView1.PivotGridElement.SelectCell(RowGroup, ColumnGroup, false, true);
                                blFound = true;
                            }
                        }
                    }
                    // In selection-only mode with no saved cell found, everything is selected so
                    // the chart does not start empty.
                    if (this.PivotGridView1.ChartDataProvider.SelectionOnly && !blFound) {
                        PivotGridView1.PivotGridElement.SelectAll();
                    }                        
                    m_ChartControl.bind_pivot(PivotGridView1);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The text as an XPath string literal, so a group name with quotes in it matches as it
        /// is: each apostrophe is joined in by concat(), which takes two or more arguments.
        /// </summary>
        private static string XPathLiteral(string strText)
        {
            // For example, O'Brien becomes concat('O', "'", 'Brien', ''), and Nord becomes
            // concat('Nord', ''). The trailing empty string keeps at least two arguments when the
            // name has no apostrophe.
            return "concat('" + strText.Replace("'", "', \"'\", '") + "', '')";
        }

        public void PivotFieldList1_CreatingVisualListItem(object sender, CreatingVisualListItemEventArgs e)
        {
            // Every item in the four field list areas is built as the custom visual item on the
            // field list's view model.
            e.VisualItem = new MyPivotFieldListVisualItem(PivotFieldList1.ViewModel);
            GC.KeepAlive(this);
        }

        public void PivotFieldList1_Load(object sender, EventArgs e)
        {
        }

        public void PivotGridView1_FilterDescriptorElementCreating(object sender, FilterDescriptorElementCreatingEventArgs e)
        {
        }

        public void PivotGridView1_MouseClick(object sender, MouseEventArgs e)
        {
        }

        public void PivotGridView1_GroupDescriptorElementCreating(object sender, GroupDescriptorElementCreatingEventArgs e)
        {
            // Removing before adding means the handler is attached once, even when an element with
            // the same popup is created again.
            e.GroupDescriptorElement.FilterPopup.PopupOpened -= FilterPopup_PopupOpened;
            e.GroupDescriptorElement.FilterPopup.PopupOpened += FilterPopup_PopupOpened;
            GC.KeepAlive(this);
        }

        public void FilterPopup_PopupOpened(object sender, EventArgs e)
        {
            // Acts only on pivot group filter popups and calls Show on the popup that just opened;
            // other popups are ignored.
            if (sender is PivotGroupFilterPopup) {
                ((PivotGroupFilterPopup)sender).Show();
                GC.KeepAlive(this);
            }
        }
    }
}
