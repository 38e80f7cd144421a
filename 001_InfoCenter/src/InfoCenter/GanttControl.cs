using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace InfoCenter
{
    /// <summary>
    /// Gantt panel: the panel's SQL gives the tasks (columns ID, ParentID, Title, Start, End, Progress,
    /// ToolTip; all but Title, Start and End may be missing), the element SPECIALDATES the days painted
    /// as special (first column, a date). Ctrl+wheel zooms, the week timeline shows ISO week numbers,
    /// and resting the mouse on a task shows its ToolTip (HTML; a link "…!ima:&lt;name&gt;:&lt;value&gt;"
    /// runs an IMA).
    /// </summary>
    public class GanttControl : InfoCenterControlBase
    {
        public const string SpecialDatesElement = "SPECIALDATES";

        private CustomGanttView gantt1;
        private GanttScreenTip m_ScreenTip;

        public GanttControl(InfoCenterBase _base)
            : base(_base)
        {
            bool blConstructed = false;
            try
            {
                InitializeComponent();
                DataControl = gantt1;
                Dock = DockStyle.Fill;

                GanttViewGraphicalViewElement graphicalView = gantt1.GanttViewElement.GraphicalViewElement;
                graphicalView.TimelineBehavior = new GanttViewTimelineBehavior();
                ((CustomGanttViewGraphicalViewElement) graphicalView).DrawElements = true;
                gantt1.TimelineItemElementCreating += Gantt1_TimelineItemElementCreating;
                gantt1.MouseMove += Gantt1_MouseMove;

                m_ScreenTip = new GanttScreenTip(this);
                blConstructed = true;
            }
            finally
            {
                if (!blConstructed)
                    base.Dispose(true);
            }
        }

        private void InitializeComponent()
        {
            gantt1 = new CustomGanttView();
            SuspendLayout();
            // gantt1
            gantt1.Dock = DockStyle.Fill;
            gantt1.Location = new Point(0, 0);
            gantt1.Name = "gantt1";
            gantt1.Size = new Size(1001, 487);
            gantt1.TabIndex = 0;
            gantt1.GanttViewElement.Columns.Add(new GanttViewTextViewColumn("Title"));
            gantt1.GanttViewElement.Columns.Add(new GanttViewTextViewColumn("Start"));
            gantt1.GanttViewElement.Columns.Add(new GanttViewTextViewColumn("End"));
            // GanttControl
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gantt1);
            Name = "GanttControl";
            Size = new Size(1001, 487);
            ResumeLayout(false);
        }

        /// <summary>
        /// The Gantt view; the screen tip places itself relative to it.
        /// </summary>
        public Control GanttView()
        {
            return gantt1;
        }

        /// <summary>
        /// Zoom step of the time scale (6..255, see CustomGanttView.ZoomValue).
        /// </summary>
        public int ZoomValue
        {
            get { return gantt1.ZoomValue; }
            set { gantt1.ZoomValue = value; }
        }

        /// <summary>
        /// Key ZOOM sets the zoom step; everything else is kept as the base keeps it.
        /// </summary>
        public override int set_property(string strKey, string strValue)
        {
            base.set_property(strKey, strValue);
            int nZoom;
            if (strKey.ToUpper() == "ZOOM" && int.TryParse(infoCenterBase.do_macros(strValue), out nZoom))
                gantt1.ZoomValue = nZoom;
            return 0;
        }

        public override int bind_element(string strElement)
        {
            return fill();
        }

        public override bool refresh_data()
        {
            fill();
            return true;
        }

        /// <summary>
        /// Loads tasks and special dates. Returns 0, 0x10000001 when no connection can be made,
        /// 0x10000002 when a query fails.
        /// </summary>
        public override int fill()
        {
            m_strErrorMsg = "";
            OleDbConnection conn;
            try
            {
                conn = new OleDbConnection(get_ConnectionString(""));
                conn.Open();
            }
            catch (Exception e)
            {
                m_strErrorMsg = e.GetType() + ": " + e.Message;
                m_nErrorCode = 0x10000001;
                infoCenterBase.SysLog(m_strErrorMsg, "GANTT", m_nErrorCode, 3);
                return m_nErrorCode;
            }

            try
            {
                DataTable tasks = Query(conn, get_SQLCommandPrepared(""));
                List<DateTime> specialDates = new List<DateTime>();
                if (SQLCommands.Contains(SpecialDatesElement))
                {
                    foreach (DataRow row in Query(conn, get_SQLCommandPrepared(SpecialDatesElement)).Rows)
                        if (row[0] != DBNull.Value)
                            specialDates.Add(Convert.ToDateTime(row[0]).Date);
                }
                conn.Close();

                ((CustomGanttViewGraphicalViewElement) gantt1.GanttViewElement.GraphicalViewElement).SpecialDates = specialDates;
                LoadTasks(tasks);
            }
            catch (Exception e)
            {
                m_strErrorMsg = e.GetType() + ": " + e.Message;
                m_nErrorCode = 0x10000002;
                infoCenterBase.SysLog(m_strErrorMsg, "GANTT", m_nErrorCode, 3);
                try
                {
                    conn.Close();
                }
                catch (Exception)
                {
                }
                return m_nErrorCode;
            }
            return 0;
        }

        private DataTable Query(OleDbConnection conn, string strSQL)
        {
            var adapter = new OleDbDataAdapter();
            adapter.SelectCommand = new OleDbCommand(strSQL, conn);
            adapter.SelectCommand.CommandTimeout = CommandTimeout;
            var table = new DataTable();
            table.Locale = CultureInfo.CurrentCulture;
            adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// One item per row; a row whose ParentID names an earlier row's ID becomes its child. The
        /// timeline spans the tasks plus one day on either side.
        /// </summary>
        private void LoadTasks(DataTable tasks)
        {
            DataColumnCollection columns = tasks.Columns;
            var byId = new Dictionary<string, GanttViewDataItem>();
            DateTime dtMin = DateTime.MaxValue, dtMax = DateTime.MinValue;

            gantt1.Items.Clear();
            foreach (DataRow row in tasks.Rows)
            {
                var item = new GanttViewDataItem();
                item.Title = Convert.ToString(row["Title"]);
                item.Start = Convert.ToDateTime(row["Start"]);
                item.End = Convert.ToDateTime(row["End"]);
                if (columns.Contains("Progress") && row["Progress"] != DBNull.Value)
                    item.Progress = Convert.ToDecimal(row["Progress"]);
                if (columns.Contains("ToolTip") && row["ToolTip"] != DBNull.Value)
                    item.Tag = Convert.ToString(row["ToolTip"]);

                GanttViewDataItem parent = null;
                if (columns.Contains("ParentID") && row["ParentID"] != DBNull.Value)
                    byId.TryGetValue(Convert.ToString(row["ParentID"]), out parent);
                if (parent != null)
                    parent.Items.Add(item);
                else
                    gantt1.Items.Add(item);
                if (columns.Contains("ID") && row["ID"] != DBNull.Value)
                    byId[Convert.ToString(row["ID"])] = item;

                if (item.Start < dtMin)
                    dtMin = item.Start;
                if (item.End > dtMax)
                    dtMax = item.End;
            }

            if (dtMin <= dtMax)
            {
                GanttViewGraphicalViewElement graphicalView = gantt1.GanttViewElement.GraphicalViewElement;
                graphicalView.TimelineStart = dtMin.Date.AddDays(-1);
                graphicalView.TimelineEnd = dtMax.Date.AddDays(2);
            }
        }

        private void Gantt1_TimelineItemElementCreating(object sender, GanttViewTimelineItemElementCreatingEventArgs e)
        {
            e.ItemElement = new CustomGanttViewTimelineItemElement(e.Item, gantt1.GanttViewElement.GraphicalViewElement);
        }

        /// <summary>
        /// Remembers the task under the mouse; the tip asks UpdateScreenTip after the mouse has rested.
        /// </summary>
        private void Gantt1_MouseMove(object sender, MouseEventArgs e)
        {
            m_ScreenTip.LastItem = ItemElementAt(e.Location);
            m_ScreenTip.MouseMoved(e);
        }

        private GanttViewBaseItemElement ItemElementAt(Point clientPoint)
        {
            RadElement element = gantt1.ElementTree.GetElementAtPoint(clientPoint);
            while (element != null && !(element is GanttViewBaseItemElement))
                element = element.Parent;
            return element as GanttViewBaseItemElement;
        }

        /// <summary>
        /// Shows the tip of the task at a screen point: its ToolTip text, or title and dates.
        /// </summary>
        public void UpdateScreenTip(Point pos)
        {
            GanttViewBaseItemElement element = ItemElementAt(gantt1.PointToClient(pos));
            if (element == null || element.Data == null)
            {
                m_ScreenTip.Hide();
                return;
            }
            GanttViewDataItem item = element.Data;
            string text = item.Tag as string;
            if (string.IsNullOrEmpty(text))
                text = String.Format(CultureInfo.CurrentCulture, "<html><b>{0}</b><br>{1:g} - {2:g}</html>", item.Title, item.Start, item.End);
            m_ScreenTip.BodyText = text;
            m_ScreenTip.LastItem = element;
            m_ScreenTip.Show(new Point(pos.X + 10, pos.Y + 10));
        }

        protected override void CleanupDataControl()
        {
            if (m_ScreenTip != null)
            {
                m_ScreenTip.Dispose();
                m_ScreenTip = null;
            }
        }
    }
}
