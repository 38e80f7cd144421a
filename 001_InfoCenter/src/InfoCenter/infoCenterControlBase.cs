/*
 * Serves as the base class for data panels: it stores per-panel SQL and connection strings,
 * selection filters, link actions, report links, exports and action controls from configuration
 * calls, and lays out an optional selection area and action area around the panel's data control.
 * Configuration arrives through set_property, add_selection, add_link and add_Control before
 * prepare_control builds the split layout; prepare_sqlscript later fills selection values into SQL
 * text. Panels form parent chains through InfoCenterLinkParent, along which link actions refresh
 * child panels and drag-and-drop refreshes spread. A static Instances list and a static Settings
 * cache keyed by action ID are shared by all panels.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using Telerik.WinControls.UI.Docking;
using Size = System.Drawing.Size;

namespace InfoCenter
{
	public partial class InfoCenterControlBase : UserControl, iLinkControl
	{
		/// <summary>
		/// Disposed in ReleaseResources; created empty in the constructor.
		/// </summary>
		protected IContainer components;
		/// <summary>
		/// Split container holding the selection, data and action panels; created lazily by
		/// whichever of InitializeSelectionArea or InitializeActionArea runs first, and its
		/// Orientation is what SelectionOrientation reads.
		/// </summary>
		private RadSplitContainer ControlBaseContainer;
		private SplitPanel SelectionPanel;
		private SplitPanel ActionPanel;
		/// <summary>
		/// Hosts m_DataControl; added once by AddDataControlPanel.
		/// </summary>
		private SplitPanel DataControlPanel;
		private RadButton radButtonShowSelection;
		private RadButton radButtonSelectionHV;
		private RadButton radButtonHideSelection;
		private RadButton radButtonClearSelection;
		private RadButton radButtonProcessSelection;
		private RadScrollablePanel SelectionContainer;
		private RadScrollablePanel ActionContainer;

		/// <summary>
		/// Message and code handed out and reset together by query_error; ProcessException sets the
		/// code.
		/// </summary>
		protected String m_strErrorMsg;
		protected int m_nErrorCode;
		protected IntPtr m_hwndParent;
		protected System.Windows.Forms.Control m_DataControl;
		protected HelpAction m_HelpAction;
		/// <summary>
		/// Action controls keyed by upper-cased name; add_Control fills it, and AddLinkControl and
		/// set_actioncontrol_property look names up in it.
		/// </summary>
		protected Dictionary<String, iActionControl> m_ActionControls;
		/// <summary>
		/// Top-down flow panel receiving action controls without a group box; has_visible_action
		/// tests whether it has children, and InitializeActionArea places it in the action panel.
		/// </summary>
		protected FlowLayoutPanel m_ControlsFlowLayoutPanel;
		/// <summary>
		/// One inner flow panel per group-box caption, so later controls with the same caption join
		/// the same box.
		/// </summary>
		protected Dictionary<String, FlowLayoutPanel> m_RadGroupBoxesFlowLayoutPanel;
		/// <summary>
		/// Set by set_DropScript, set_CanDropScript and set_CanDragScript; each wraps an unopened
		/// OLE DB connection and its script, and a later call replaces the earlier one.
		/// </summary>
		protected ScriptWithConnection m_DropScript;
		protected ScriptWithConnection m_CanDropScript;
		protected ScriptWithConnection m_CanDragScript;

		/// <summary>
		/// Disposed and cleared in ReleaseResources.
		/// </summary>
		public readonly Dictionary<String, ControlTimer> Timers = new Dictionary<String, ControlTimer>();
		/// <summary>
		/// Filters keyed by upper-cased element name, created by add_selection; their control
		/// values feed the SQL placeholders.
		/// </summary>
		public Dictionary<String, InfoCenterSelection> Selections;
		/// <summary>
		/// Raw property values as given to set_property, keyed "::KEY" for the whole panel or
		/// "ELEMENT::KEY" for one element.
		/// </summary>
		public Dictionary<String, String> Properties;
		/// <summary>
		/// Keyed "TYPE::NAME", e.g. "ACTION::ORDERS"; filled by add_link and AddLinkAction.
		/// </summary>
		public Dictionary<String, InfoCenterLinkAction> LinkActions;
		/// <summary>
		/// Action controls whose presets UpdateLinkControls refreshes and whose link parent is this
		/// panel.
		/// </summary>
		public List<iActionControl> LinkControls;
		/// <summary>
		/// Keyed "column::text" by AddReportLink.
		/// </summary>
		public Dictionary<String, InfoCenterReportLink> ReportLinks;
		/// <summary>
		/// Keyed "::NAME" by add_export.
		/// </summary>
		public Dictionary<String, InfoCenterExport> Exports;
		public Dictionary<String, String> DbDominantProperties;

		/// <summary>
		/// Each panel whose constructor completes adds itself here, and ReleaseResources removes
		/// it; query_datacontrol_by_name searches it.
		/// </summary>
		public static List<InfoCenterControlBase> Instances = new List<InfoCenterControlBase>();
		/// <summary>
		/// Shared by all panels and keyed by InfoCenterActionID; each value is a document whose
		/// first child is the DataControl element.
		/// </summary>
		public static Dictionary<String, XmlDocument> Settings = new Dictionary<String, XmlDocument>();

		/// <summary>
		/// Static, so a single drag source and drop target are tracked across all panels at once.
		/// </summary>
		public static String CurrentDragSource { get; set; }
		public static String CurrentDropTarget { get; set; }

		public InfoCenterBase infoCenterBase { get; set; }

		public ComponentResourceManager Resources { get; set; }

		public bool ControlDestroyed { get; set; }

		public String Title { get; set; }
		public String InfoCenterActionID { get; set; }
		public String InfoCenterActionType { get; set; }
		public String InfoCenterDropDataColumn { get; set; }
		public String InfoCenterDropValue { get; set; }
		/// <summary>
		/// Both start at -1 in the constructor, meaning no row.
		/// </summary>
		public int CurrentDragRow { get; set; }
		public int CurrentDropRow { get; set; }
		/// <summary>
		/// Parent in the link chain; UpdateLinkAction sets it on child panels, and ParentLinkValue,
		/// HasAsParent and UpdateAfter_DragAndDrop_Button walk it upward.
		/// </summary>
		public InfoCenterControlBase InfoCenterLinkParent { get; set; }

		/// <summary>
		/// When both this and an action's Restriction are non-empty and differ, default_link_action
		/// skips that action.
		/// </summary>
		public String LinkRestriction { get; set; }

		/// <summary>
		/// Seconds for OLE DB commands; defaults to 30 and is overwritten by a "Command Timeout="
		/// entry that get_ConnectionString finds.
		/// </summary>
		public int CommandTimeout { get; set; }
		/// <summary>
		/// Set by ProcessSelection; while true, LoadLinkActionsSettings leaves saved panel IDs
		/// unapplied.
		/// </summary>
		public bool ManualRefresh { get; set; }
		/// <summary>
		/// Set by show_selections and show_actions only after the area was built;
		/// SaveSelectionSettings and ReleaseResources depend on them.
		/// </summary>
		public bool HasSelectionArea { get; set; }
		public bool HasActionArea { get; set; }
		/// <summary>
		/// Both default to 200: the width is the opened length of a vertical selection panel and
		/// the height that of a horizontal one, and both cap splitter drags and size the action
		/// panel.
		/// </summary>
		public int SelectionAreaWidth { get; set; }
		public int SelectionAreaHeight { get; set; }

		public event UpdatingLinkActionEventHandler UpdatingLinkAction;
		public event UpdatedAfterDragAndDropEventHandler UpdatedAfter_DragAndDrop_Button;

		/// <summary>
		/// Linear search returning the first registered panel with the given Name, or null.
		/// </summary>
		public static InfoCenterControlBase query_datacontrol_by_name(String strName)
		{
			foreach (var control in Instances)
				if (control != null && control.Name == strName)
					return control;

			return null;
		}

		/// <summary>
		/// Copies each DataControl node into its own document, so the cache does not depend on the
		/// source document; nodes without InfoCenterActionID are skipped, and a later node with the
		/// same ID replaces an earlier one.
		/// </summary>
		public static void load_datacontrol_settings(XmlNode xmlNode)
		{
			foreach (XmlNode node in xmlNode.SelectNodes("./DataControls/DataControl"))
			{
				var xml = new XmlDocument();
				var import = xml.ImportNode(node, true);
				xml.AppendChild(import);

				var attribute = import.Attributes["InfoCenterActionID"];
				if (attribute == null)
					continue;

				Settings[attribute.Value.ToString()] = xml;
			}
		}

		public System.Windows.Forms.Control DataControl
		{
			get { return m_DataControl; }
			set { m_DataControl = value; }
		}

		/// <summary>
		/// False without a base; otherwise the base decides.
		/// </summary>
		public bool IsCurrentControl
		{
			get
			{
				if (infoCenterBase == null)
					return false;

				return infoCenterBase.is_current_control(this);
			}
		}

		protected String _ConnectionString;
		public readonly ListDictionary SQLConnections = new ListDictionary();  // for dynamic db objects

		/// <summary>
		/// An empty or null element sets the panel-wide string; otherwise the string is stored
		/// under the upper-cased element name, which get_ConnectionString prefers over the
		/// panel-wide one.
		/// </summary>
		public void set_ConnectionString(String strElement, String value)
		{
			if (String.IsNullOrEmpty(strElement))
				_ConnectionString = value;
			else                        // Elementbezogen
				SQLConnections[strElement.ToUpper()] = value;
		}

		/// <summary>
		/// Chooses the element's string if one is stored, else the panel-wide one, then strips a
		/// "Command Timeout=" entry (matched in any case) into CommandTimeout and prepends an
		/// SQLOLEDB provider when none is named. A null strElement throws before the try; any
		/// failure inside the try is swallowed and the string is returned as far as it was
		/// processed.
		/// </summary>
		public String get_ConnectionString(String strElement)
		{
			String connection = _ConnectionString;
			strElement = strElement.ToUpper();
			if (!String.IsNullOrEmpty(strElement) && SQLConnections.Contains(strElement))
				connection = (String)SQLConnections[strElement];

			try
			{
				String strValue;
				int nStart, nEnd;
				String findString = "COMMAND TIMEOUT=";

				// Example: "Data Source=x;Command Timeout=60;User=y" gives nStart 14; the value
				// text "60;User=y" is cut at nEnd 2 to "60", CommandTimeout becomes 60, and
				// joining the first 14 characters with the tail from index 14+2+17=33 leaves "Data
				// Source=x;User=y".
				nStart = connection.ToUpper().IndexOf(findString);
				if (nStart >= 0)
				{
					// 16 is the length of "COMMAND TIMEOUT=", so the value starts right after the
					// equals sign.
					strValue = connection.Substring(nStart + 16);
					nEnd = strValue.IndexOf(";");
					// Without a trailing semicolon, nEnd becomes Length - 1, so nStart + nEnd + 17
					// lands exactly at the end of the string and everything from the entry onward
					// is dropped.
					if (nEnd >= 0)
						strValue = strValue.Substring(0, nEnd);
					else
						nEnd = strValue.Length - 1;

					strValue = strValue.Trim();
					int nTimeout;
					// A non-numeric value leaves CommandTimeout unchanged, but the entry is still
					// removed.
					if (int.TryParse(strValue, out nTimeout))
						CommandTimeout = nTimeout;
					connection = connection.Substring(0, nStart) + connection.Substring(nStart + nEnd + 17);
				}

				// The check ignores case; an existing Provider= entry is kept as it is.
				if (!connection.ToUpper().Contains("PROVIDER="))
					connection = "Provider=SQLOLEDB;" + connection;
			}
			catch (Exception)
			{
			}

			return connection;
		}

		protected String _SQLCommand;
		public readonly ListDictionary SQLCommands = new ListDictionary();  // for dynamic SQL

		/// <summary>
		/// Same scheme as set_ConnectionString: empty element for the panel-wide SQL, otherwise
		/// stored under the upper-cased element name.
		/// </summary>
		public void set_SQLCommand(String strElement, String value)
		{
			if (String.IsNullOrEmpty(strElement))
				_SQLCommand = value;
			else                        // Elementbezogen
				SQLCommands[strElement.ToUpper()] = value;
		}

		/// <summary>
		/// Element's SQL if one is stored under its upper-cased name, otherwise the panel-wide SQL;
		/// the text is returned unexpanded, unlike get_SQLCommandPrepared.
		/// </summary>
		public String get_SQLCommand(String strElement)
		{
			String sql = _SQLCommand;

			strElement = strElement.ToUpper();
			if (!String.IsNullOrEmpty(strElement) && SQLCommands.Contains(strElement))
				sql = (String)SQLCommands[strElement];

			return sql;
		}

		/// <summary>
		/// Same choice of SQL as get_SQLCommand, passed through prepare_sqlscript so placeholders
		/// are filled from the current selections.
		/// </summary>
		public String get_SQLCommandPrepared(String strElement)
		{
			String sql = _SQLCommand;

			strElement = strElement.ToUpper();
			if (!String.IsNullOrEmpty(strElement) && SQLCommands.Contains(strElement))
				sql = (String)SQLCommands[strElement];

			return prepare_sqlscript(sql);
		}

		/// <summary>
		/// Returns the hash code of the SQL text get_SQLCommand would return for the element.
		/// </summary>
		[IndexerName("SQLCommandHash")]
		public int this[String strElement]
		{
			get
			{
				String sql = _SQLCommand;

				strElement = strElement.ToUpper();
				if (!String.IsNullOrEmpty(strElement) && SQLCommands.Contains(strElement))
					sql = (String)SQLCommands[strElement];

				return sql.GetHashCode();
			}
		}

		/// <summary>
		/// Each selection's value stands in for %PLACEHOLDER% (a range's bounds for %PLACEHOLDER_MIN% and
		/// %PLACEHOLDER_MAX%), quotes doubled; the panel is published as the current link control, whose link values
		/// the base fills in.
		/// </summary>
		public virtual String prepare_sqlscript(String strSQL)
		{
			// Example: selection "ORDER DATE" has placeholder ORDER_DATE, so %ORDER_DATE_MIN%,
			// %ORDER_DATE_MAX% and %ORDER_DATE% are all replaced, and a value O'Neil is inserted
			// as O''Neil. Null or empty SQL skips the replacement but still reaches the base.
			if (!String.IsNullOrEmpty(strSQL))
				foreach (var selection in Selections.Values)
					strSQL = strSQL.Replace("%" + selection.SQLPlaceholder + "_MIN%", SelFieldMinValue(selection.Name).Replace("'", "''"))
						.Replace("%" + selection.SQLPlaceholder + "_MAX%", SelFieldMaxValue(selection.Name).Replace("'", "''"))
						.Replace("%" + selection.SQLPlaceholder + "%", SelFieldValue(selection.Name).Replace("'", "''"));
			infoCenterBase.m_currentLinkControl = this;
			return infoCenterBase.prepare_sqlscript(strSQL);
		}

		/// <summary>
		/// The base fills nothing and reports 0.
		/// </summary>
		public virtual int fill()
		{

			return 0;
		}

		/// <summary>
		/// Order matters: the custom hook runs first, then show_selections, which adds the
		/// selection panel and the data panel, then show_actions, which adds the action panel after
		/// them. Both show steps need DataControl and do nothing without it.
		/// </summary>
		public void prepare_control()
		{
			prepare_control_custom();
			show_selections();
			show_actions();
		}

		/// <summary>
		/// This and the export, mail, clipboard and settings methods below only show a
		/// not-supported message unless a subclass overrides them.
		/// </summary>
		public virtual void Print()
		{
			ShowNotSupported();
		}

		public virtual void OpenXLSX()
		{
			ShowNotSupported();
		}

		public virtual void Export(String strName)
		{
			ShowNotSupported();
		}

		public virtual void ExportPDF()
		{
			ShowNotSupported();
		}

		public virtual void ExportXLSX()
		{
			ShowNotSupported();
		}

		public virtual void ExportXML()
		{
			ShowNotSupported();
		}

		public virtual void ExportCSV()
		{
			ShowNotSupported();
		}

		public virtual void ExportHTML()
		{
			ShowNotSupported();
		}

		public virtual void MailDoc()
		{
			ShowNotSupported();
		}

		public virtual void MailDocAttached()
		{
			ShowNotSupported();
		}

		public virtual void CreateDoc()
		{
			ShowNotSupported();
		}

		public virtual void Clipboard()
		{
			ShowNotSupported();
		}

		public virtual void SettingsSave()
		{
			ShowNotSupported();
		}

		public virtual void SettingsLoad()
		{
			ShowNotSupported();
		}

		/// <summary>
		/// Read-once: returns the stored code and message and clears both, so an immediate second
		/// call returns 0 and an empty message.
		/// </summary>
		public virtual int query_error(ref String strResult)
		{
			int nResult = m_nErrorCode;
			strResult = m_strErrorMsg;

			m_strErrorMsg = "";
			m_nErrorCode = 0;
			return nResult;
		}

		/// <summary>
		/// Puts this panel's Name into strResult only when actionID equals InfoCenterActionID, else
		/// an empty string; the result is 0 in either case.
		/// </summary>
		public virtual int query_control_id(String actionID, ref String strResult)
		{
			String strTmp;

			if (actionID == this.InfoCenterActionID)
				strTmp = this.Name;
			else
				strTmp = String.Empty;

			strResult = strTmp;
			return 0;
		}

		public virtual int query_field_value(String strField, ref String strResult)
		{
			strResult = "";
			return 0;
		}

		public virtual int query_selection_values(ref XmlDocument xmlDoc)
		{
			return query_selection_values(ref xmlDoc, null);
		}

		public virtual int query_selection_values(String[] aFields, ref XmlDocument xmlDoc)
		{
			return query_selection_values(aFields, ref xmlDoc, null);
		}

		public virtual int add_element(String strElement, String strType)
		{
			return 0;
		}

		public virtual int bind_element(String strElement)
		{
			return 0;
		}

		/// <summary>
		/// Upper-cases the key, keeps the raw value in Properties under "::KEY", then applies known
		/// keys: a non-empty CONNECTION replaces the panel-wide connection, SQL replaces the
		/// panel-wide SQL, and keys starting with LINKACTION, LINKCONTROL or REPORTLINKS are parsed
		/// further. Other keys are only stored, and no macro expansion happens here.
		/// </summary>
		public virtual int set_property(String strKey, String strValue)
		{
			strKey = strKey.ToUpper();
			Properties["::" + strKey] = strValue;

			if (strKey == "CONNECTION")
				if (!String.IsNullOrEmpty(strValue))
					_ConnectionString = strValue;
			if (strKey == "SQL")
				_SQLCommand = strValue;
			// The key may carry a restriction in angle brackets, e.g. LINKACTION<R1>, which
			// AddLinkAction extracts; the value names the hidden action.
			if (strKey.StartsWith("LINKACTION"))
				AddLinkAction(strKey, strValue);
			// LINKCONTROL looks the value up among controls created by add_Control, so the control
			// must be added before this property is set; an unknown name changes nothing.
			if (strKey.StartsWith("LINKCONTROL"))
				AddLinkControl(strKey, strValue);
			if (strKey.StartsWith("REPORTLINKS"))
				AddReportLinks(strKey, strValue);
			return 0;
		}

		/// <summary>
		/// The raw value goes to Properties under "ELEMENT::KEY" before expansion; every value
		/// except SQL is then macro-expanded, so SQL is stored exactly as written.
		/// </summary>
		public virtual int set_property(String strElement, String strKey, String strValue)
		{
			strKey = strKey.ToUpper();
			String strElementKey = strElement.ToUpper();
			Properties[strElementKey + "::" + strKey] = strValue;

			if (strKey != "SQL")
				strValue = infoCenterBase.do_macros(strValue);

			// A connection that is empty after expansion is not stored, leaving the element on the
			// panel-wide connection.
			if (strKey == "CONNECTION")
				if (!String.IsNullOrEmpty(strValue))
					SQLConnections[strElementKey] = strValue;
			if (strKey == "SQL")
				SQLCommands[strElementKey] = strValue;
			if (strKey.StartsWith("LINKACTION"))
				AddLinkAction(strKey, strValue);
			if (strKey.StartsWith("LINKCONTROL"))
				AddLinkControl(strKey, strValue);
			if (strKey.StartsWith("REPORTLINKS"))
				AddReportLinks(strKey, strValue);
			return 0;
		}

		/// <summary>
		/// Stores the value under the key as given; set_db_dominant_properties does nothing in this
		/// class.
		/// </summary>
		public virtual int add_db_dominant_property(String strKey, String strValue)
		{
			DbDominantProperties[strKey] = strValue;
			return 0;
		}

		public virtual int set_db_dominant_properties()
		{
			return 0;
		}

		/// <summary>
		/// Creates or updates the link action keyed "TYPE::NAME", both upper-cased. An empty text
		/// leaves LinkActions untouched; an existing entry is updated in place, so its PanelID and
		/// Control survive a repeated call.
		/// </summary>
		public virtual int add_link(String strElement, String strLinkName, String strType, String strText, bool blIsDefault, String strProperties, String strRefValue, String strIMAFile, String strIMAScript,
		  String strIMAFunction, String strIMACGW, String strIMAField)
		{
			strLinkName = strLinkName.ToUpper();
			strType = strType.ToUpper();
			String strElementKey = strElement.ToUpper();

			if (!String.IsNullOrEmpty(strText))
			{
				if (!LinkActions.ContainsKey(strType + "::" + strLinkName))
				{
					String strSeparator = "::";
					LinkActions.Add(strType + strSeparator + strLinkName, new InfoCenterLinkAction());
				}

				LinkActions[strType + "::" + strLinkName].Name = strLinkName;
				LinkActions[strType + "::" + strLinkName].Text = strText;
				LinkActions[strType + "::" + strLinkName].Type = strType;
				LinkActions[strType + "::" + strLinkName].IsDefault = blIsDefault;
				LinkActions[strType + "::" + strLinkName].Properties = strProperties;
				LinkActions[strType + "::" + strLinkName].RefValue = strRefValue;
				LinkActions[strType + "::" + strLinkName].IMAFile = strIMAFile;
				LinkActions[strType + "::" + strLinkName].IMAScript = strIMAScript;

				if (!String.IsNullOrEmpty(strProperties))
				{
					// Only LinkRestriction is taken from the resolved properties; without it the
					// action keeps whatever Restriction it had.
					var properties = infoCenterBase.resolve_properties(strProperties);
					if (properties.ContainsKey("LinkRestriction"))
						LinkActions[strType + "::" + strLinkName].Restriction = properties["LinkRestriction"];
				}
			}
			return 0;
		}

		/// <summary>
		/// Same create-or-update scheme as add_link, keyed "::NAME" with the name upper-cased; an
		/// empty text leaves Exports untouched.
		/// </summary>
		public virtual int add_export(String strExportName, String strText, String strExportString, String strRowDelimiter, String strExportHeader, String strExportFooter,
		  String strFormat, String strFileName, String strProperties, String strScriptName)
		{
			strExportName = strExportName.ToUpper();
			if (!String.IsNullOrEmpty(strText))
			{
				if (!Exports.ContainsKey("::" + strExportName))
				{
					String strSeparator = "::";
					Exports.Add(strSeparator + strExportName, new InfoCenterExport());
				}

				Exports["::" + strExportName].Name = strExportName;
				Exports["::" + strExportName].Text = strText;
				Exports["::" + strExportName].ExportString = strExportString;
				Exports["::" + strExportName].RowDelimiter = strRowDelimiter;
				Exports["::" + strExportName].ExportHeader = strExportHeader;
				Exports["::" + strExportName].ExportFooter = strExportFooter;
				Exports["::" + strExportName].Format = strFormat;
				Exports["::" + strExportName].FileName = strFileName;
				Exports["::" + strExportName].Properties = strProperties;
				Exports["::" + strExportName].ScriptName = strScriptName;
			}
			return 0;
		}

		/// <summary>
		/// Builds one action control of the given type, labels it, sizes it to the flow panel and
		/// files it under its upper-cased name. type is compared exactly and must be INPUT,
		/// DROPDOWN, CHECKBOX, RADIOBUTTON or BUTTON; any other value leaves ctrl null and the call
		/// throws at the naming step. A name already in use throws when it is registered, after its
		/// controls were already placed.
		/// </summary>
		public virtual int add_Control(String strName, String type, String text, String groupBox, String connectionString, String script, Image image)
		{
			FlowLayoutPanel addToPanel = null;
			iActionControl resultControl = null;
			RadControl ctrl = null;
			resultControl = null;

			// Erzeuge passendes Control
			if (type == "INPUT")
			{
				ActionControlTextBox control = new ActionControlTextBox(infoCenterBase);
				// Each value control publishes its value to the base as a global named after the
				// control; see OnTextChanged and the handlers below it.
				control.TextChanged += OnTextChanged;
				ctrl = control;
				resultControl = control;
			}

			if (type == "DROPDOWN")
			{
				ActionControlDropDownList control = new ActionControlDropDownList(infoCenterBase);
				control.SelectedIndexChanged += OnSelectedIndexChangedDropDownActionButton;
				ctrl = control;
				resultControl = control;

				// Hier werden die Datensätze für das DropDown erfasst.
				var dataAdapter = new OleDbDataAdapter();
				// The drop-down's items are loaded only here, by running the prepared script, so
				// selections used in the script take their values at this moment.
				using (var connection = new OleDbConnection(connectionString))
				{
					dataAdapter.SelectCommand = new OleDbCommand(prepare_sqlscript(script), connection);
					dataAdapter.SelectCommand.CommandTimeout = CommandTimeout;
					var dataSet = new DataSet
					{
						Locale = CultureInfo.CurrentCulture
					};
					// Fill opens and closes the connection itself; the first result table becomes
					// the data source, and its Description column supplies the shown text.
					dataAdapter.Fill(dataSet);
					dataAdapter.Dispose();
					((RadDropDownList) control).DataSource = dataSet.Tables[0];
					((RadDropDownList) control).DisplayMember = "Description";
				}
			}

			if (type == "CHECKBOX")
			{
				ActionControlCheckBox control = new ActionControlCheckBox(infoCenterBase);
				control.CheckStateChanged += OnCheckStateChanged;
				ctrl = control;
				resultControl = control;
			}

			if (type == "RADIOBUTTON")
			{
				ActionControlRadioButton control = new ActionControlRadioButton(infoCenterBase);
				control.CheckStateChanged += OnCheckStateChangedRadioButtonActionButton;
				ctrl = control;
				resultControl = control;
			}

			if (type == "BUTTON")
			{
				// Nothing runs yet; the script and its unopened connection travel in Tag until
				// OnClickButtonActionButton.
				ScriptWithConnection scriptWithConnection = GetScriptWithConnectionStruct(connectionString, script);
				ActionControlButton control = new ActionControlButton();
				control.Visible = true;
				control.Tag = scriptWithConnection;
				control.Click += OnClickButtonActionButton;
				ctrl = control;
				resultControl = control;
			}

			// The control's Name is the raw strName; the change handlers use it as the global's
			// name, while the dictionary uses the upper-cased form.
			ctrl.Name = strName;
			resultControl.set_Label(text, image);

			// Größenanpassung

			Size ctrlSize = ctrl.Size;
			// Width is the main flow panel's width minus 20, e.g. 250 gives 230, even for controls
			// placed in a group box; the height the control chose is kept.
			Size panelSize = m_ControlsFlowLayoutPanel.Size;
			int width = panelSize.Width - 20;
			Size newSize = new Size(width, ctrlSize.Height);
			ctrl.Size = newSize;

			// Zuweisung zu Panel
			addToPanel = null;
			if (!String.IsNullOrEmpty(groupBox)) // Falls die Aktion eine Gruppenbox hat => Panel in der Gruppenbox verlinken.
			{
				// The first control with a given caption creates a top-docked, auto-sized group
				// box holding a top-down flow panel and adds it to the main panel; later controls
				// with that caption reuse the flow panel.
				if (!m_RadGroupBoxesFlowLayoutPanel.TryGetValue(groupBox, out addToPanel))
				{
					// So, Neue RadGroupBox und FlowPanel anlegen.
					var radBox = new RadGroupBox();
					radBox.Text = groupBox;
					radBox.Dock = DockStyle.Top;
					radBox.AutoSize = true;

					var panel = new FlowLayoutPanel();
					panel.Name = groupBox;
					panel.AutoSize = true;
					panel.FlowDirection = FlowDirection.TopDown;
					addToPanel = panel;

					m_RadGroupBoxesFlowLayoutPanel.Add(groupBox, panel);

					radBox.Controls.Add(panel);
					m_ControlsFlowLayoutPanel.Controls.Add(radBox);
				}
			}
			else // Ansonsten zum Haupt-Panel hinzufügen.
			{
				addToPanel = m_ControlsFlowLayoutPanel;
			}

			// Text boxes and drop-down lists add their label before themselves; the other controls
			// add only themselves.
			addToPanel.Controls.AddRange(resultControl.get_controls());

			// ActionControl im Dictionary registrieren
			m_ActionControls.Add(strName.ToUpper(), resultControl);

			return 0;
		}

		public virtual int add_Control(String strName, String type, String text, String groupBox, String connectionString, String script)
		{
			return add_Control(strName, type, text, groupBox, connectionString, script, null);
		}

		public virtual int set_CanDropScript(String elementName, String connection, String script)
		{
			m_CanDropScript = GetScriptWithConnectionStruct(connection, script);
			return 0;
		}

		public virtual int set_DropScript(String elementName, String connection, String script)
		{
			m_DropScript = GetScriptWithConnectionStruct(connection, script);
			return 0;
		}

		public virtual int set_CanDragScript(String elementName, String connection, String script)
		{
			m_CanDragScript = GetScriptWithConnectionStruct(connection, script);
			return 0;
		}

		/// <summary>
		/// Replaces the help action that menuLoadHelp opens; it must be set before that menu entry
		/// is used.
		/// </summary>
		public int set_HelpAction(String actionName, String actionType)
		{
			var help = new HelpAction();
			m_HelpAction = help;
			help.ActionName = actionName;
			m_HelpAction.ActionType = actionType;
			return 0;
		}

		public virtual void AddDataControl(InfoCenterControlBase control)
		{
		}

		/// <summary>
		/// Drag-and-drop hooks: the base refuses drops, does nothing on drop, and allows drags
		/// through can_drag.
		/// </summary>
		public virtual bool can_drop(DataRowView dataRowView)
		{
			return false;
		}

		public virtual void do_drop(DataRowView dataRowView)
		{ }

		/// <summary>
		/// The base leaves the menu untouched and reports true.
		/// </summary>
		public virtual bool modify_context_menue(ref RadContextMenu menue)
		{
			return true;
		}

		/// <summary>
		/// Opens the first default action, in dictionary order, whose restriction is compatible,
		/// and reports whether one was opened. Example: with LinkRestriction "A", an action
		/// restricted to "B" is skipped, while unrestricted ones and those restricted to "A"
		/// qualify.
		/// </summary>
		public virtual bool default_link_action()
		{
			if (LinkActions.Count == 0)
				return false;

			foreach (InfoCenterLinkAction action in LinkActions.Values)
			{
				if (!action.IsDefault)
					continue;

				if (!String.IsNullOrEmpty(LinkRestriction))
					if (!String.IsNullOrEmpty(action.Restriction))
						if (LinkRestriction != action.Restriction)
							continue;

				String strKeyPrefix = "::";
				ShowLinkAction(action.Type + strKeyPrefix + action.Name);
				return true;
			}
			return false;
		}

		/// <summary>
		/// By default the same as refresh_data, which does nothing and returns false here.
		/// </summary>
		public virtual bool refresh_data_after_button_press()
		{
			return refresh_data();
		}

		public virtual bool refresh_data()
		{
			return false;    // kein Refresh
		}

		/// <summary>
		/// Registers the hidden action named by strValue, upper-cased, as a link action when the
		/// base knows a text for it; otherwise nothing is added. The restriction comes from the
		/// key's angle brackets, e.g. LINKACTION&lt;R1&gt; gives R1; with no brackets, or with
		/// "&gt;" before "&lt;", it is empty.
		/// </summary>
		public void AddLinkAction(String strKey, String strValue)
		{
			int nSta, nEnd;
			String strType;
			String strRestriction = "";

			nSta = strKey.IndexOf("<");
			if (nSta >= 0)
			{
				nEnd = strKey.IndexOf(">");
				if (nEnd > nSta)
					strRestriction = strKey.Substring(nSta + 1, nEnd - nSta - 1);
			}

			strValue = strValue.ToUpper();
			String strText = infoCenterBase.query_hidden_action_text(strValue);

			if (!String.IsNullOrEmpty(strText))
			{
				strType = infoCenterBase.query_hidden_action_type(strValue);

				// Every type other than IMAEXECUTE is filed as ACTION, so the key is either
				// ACTION::NAME or IMAEXECUTE::NAME.
				if (strType != "IMAEXECUTE")
					strType = "ACTION";

				if (!LinkActions.ContainsKey(strType + "::" + strValue))
				{
					String strSeparator = "::";
					LinkActions.Add(strType + strSeparator + strValue, new InfoCenterLinkAction());
				}

				LinkActions[strType + "::" + strValue].Name = strValue;
				LinkActions[strType + "::" + strValue].Text = strText;
				LinkActions[strType + "::" + strValue].Type = strType;
				LinkActions[strType + "::" + strValue].Restriction = strRestriction;
			}
		}

		/// <summary>
		/// Links one action control to this panel, so UpdateLinkControls refreshes it and its link
		/// values come from this panel; a control added twice is refreshed twice.
		/// </summary>
		public void AddLinkControl(iActionControl control)
		{
			LinkControls.Add(control);
			control.SetLinkParent(this);
		}

		public void AddLinkControl(String strKey, String strValue)
		{
			iActionControl control = null;

			if (m_ActionControls != null)
				if (m_ActionControls.TryGetValue(strValue.ToUpper(), out control))
					AddLinkControl(control);
		}

		/// <summary>
		/// The name is used as given, while add_Control stores keys upper-cased, so callers must
		/// pass the upper-cased name.
		/// </summary>
		public virtual bool TryGetActionControl(String name, ref iActionControl result)
		{
			return m_ActionControls.TryGetValue(name, out result);
		}

		/// <summary>
		/// Reads the value as NAME::column, splits NAME into up to three dot parts (field,
		/// index.field or class.index.field) and scans the ReportLinks ini entries twice. Pass 0
		/// only collects prototypes, written as Prototyp(X) entries in matching sections, into a
		/// list like "[X][Y]"; pass 1 adds a report link for each other entry in a matching section
		/// or in a section named in that list. Values without "::", or with an empty name or
		/// column, add nothing.
		/// </summary>
		public void AddReportLinks(String strLKey, String strColumn)
		{
			String strSection = null;
			String strEntry = null;
			int i;
			String strName, strCurrent, strClass, strIndex, strPrototypes, strRestriction = "";
			int nSta, nEnd;

			nSta = strLKey.IndexOf("<");
			if (nSta >= 0)
			{
				nEnd = strLKey.IndexOf(">");
				if (nEnd > nSta)
					strRestriction = strLKey.Substring(nSta + 1, nEnd - nSta - 1);
			}

			// nEnd 0, a value starting with "::", is rejected like a missing separator.
			nEnd = strColumn.IndexOf("::");
			if (nEnd <= 0)
				return;
			String[] arrClass;
			strIndex = strClass = strCurrent = "";
			strName = strColumn.Substring(0, nEnd).Trim().ToUpper();
			strColumn = strColumn.Substring(nEnd + 2).Trim();
			if (String.IsNullOrEmpty(strName) || String.IsNullOrEmpty(strColumn))
				return;

			// A name with more than three parts matches no case and leaves strCurrent empty.
			arrClass = strName.Split(new char[] {'.'});
			switch (arrClass.GetLength(0))
			{
				case 0:
					return;       // Fehler
				case 1:
					strCurrent = arrClass[0];
					break;          // Nur Feld
				case 2:
					strIndex = arrClass[0];
					strCurrent = arrClass[1];
					break;          // Klasse.Feld
				case 3:
					strClass = arrClass[0];
					strIndex = arrClass[1];
					strCurrent = arrClass[2];
					break;      // SAPClass.Index.Feld
			}

			strSection = strEntry = strPrototypes = "";
			i = 0;
			// Two passes, i = 0 then 1, so a prototype entry anywhere in the file is known before
			// any link is added in pass 1.
			do
			{
				int nCount = 1;
				String strNextEntry = "ReportLinks";

				// IniQueryEntry returns 0 while an entry exists at the 1-based position; nCount is
				// raised at the top of each iteration, so a continue, which jumps to the while
				// test, still moves on to the next entry.
				if (infoCenterBase.IniQueryEntry(strNextEntry, 1, ref strSection, ref strEntry) == 0)
					do
					{
						nCount++;
						strSection = strSection.Trim();
						if (String.IsNullOrEmpty(strSection) || String.IsNullOrEmpty(strEntry))
						{
							continue;
						}

						// A trailing dot part made only of digits is stripped, so CLASS.FIELD.2 is
						// treated as CLASS.FIELD, and a section ending in a dot loses the dot;
						// CLASS.FIELD keeps its name because F is no digit.
						int nPos = strSection.LastIndexOf('.');
						if (nPos >= 0)
						{
							int nStart = nPos + 1;
							if (nStart < strSection.Length)
								while (Char.IsDigit(strSection, nStart))
								{
									nStart++;
									if (nStart >= strSection.Length)
										break;
								}

							if (nStart >= strSection.Length)
								strSection = strSection.Substring(0, nPos);
						}
						// In pass 1 any section listed as a prototype contributes its entries
						// directly; the list was upper-cased after pass 0, so only upper-case
						// section names match it.
						if (i == 1)
							if (!String.IsNullOrEmpty(strPrototypes))
								if (strPrototypes.IndexOf("[" + strSection + "]") >= 0)
								{ AddReportLink(strCurrent, strEntry, strColumn, strRestriction); continue; }

						// With an index part, the full class.index.field section is tried first;
						// for a two-part name strClass is empty, so this compares against
						// ".INDEX.FIELD". An entry matched here is always finished here.
						if (!String.IsNullOrEmpty(strIndex))
							if (strSection == strClass + "." + strIndex + "." + strCurrent)
							{
								// Prototype entries are recognised by their first 9 characters in
								// any case; the text up to ')' is trimmed and added in brackets,
								// e.g. Prototyp( ORDER ) adds [ORDER]. Without ')' the rest of the
								// entry is used untrimmed.
								if (String.Compare(strEntry, 0, "Prototyp(", 0, 9, true) == 0)
								{
									if (i != 0)
										continue;

									String prot = strEntry.Substring(9);
									int nProt = prot.IndexOf(')');
									if (nProt >= 0)
										prot = prot.Substring(0, nProt).Trim();
									strPrototypes += "[" + prot + "]";
									continue;
								}

								if (i != 1)
									continue;

								AddReportLink(strCurrent, strEntry, strColumn, strRestriction);
								continue;
							}

						// The remaining checks try class.field, then index.field, then the bare
						// field, and only the first match counts; for ORDER.CUSTOMER these are
						// ".CUSTOMER", "ORDER.CUSTOMER" and "CUSTOMER".
						if (strSection == strClass + "." + strCurrent)
						{
							if (String.Compare(strEntry, 0, "Prototyp(", 0, 9, true) == 0)
							{
								if (i == 0)
								{
									String prot = strEntry.Substring(9);
									int nProt = prot.IndexOf(')');
									if (nProt >= 0)
										prot = prot.Substring(0, nProt).Trim();
									strPrototypes += "[" + prot + "]";
								}
							}
							else
							{
								if (i == 1)
									AddReportLink(strCurrent, strEntry, strColumn, strRestriction);
							}
						}
						else if (!String.IsNullOrEmpty(strIndex) && strSection == strIndex + "." + strCurrent)
						{
							if (String.Compare(strEntry, 0, "Prototyp(", 0, 9, true) == 0)
							{
								if (i == 0)
								{
									String prot = strEntry.Substring(9);
									int nProt = prot.IndexOf(')');
									if (nProt >= 0)
										prot = prot.Substring(0, nProt).Trim();
									strPrototypes += "[" + prot + "]";
								}
							}
							else
							{
								if (i == 1)
									AddReportLink(strCurrent, strEntry, strColumn, strRestriction);
							}
						}
						else if (strSection == strCurrent)
						{
							if (String.Compare(strEntry, 0, "Prototyp(", 0, 9, true) == 0)
							{
								if (i == 0)
								{
									String prot = strEntry.Substring(9);
									int nProt = prot.IndexOf(')');
									if (nProt >= 0)
										prot = prot.Substring(0, nProt).Trim();
									strPrototypes += "[" + prot + "]";
								}
							}
							else
							{
								if (i == 1)
									AddReportLink(strCurrent, strEntry, strColumn, strRestriction);
							}
						}

					} while (infoCenterBase.IniQueryEntry(strNextEntry, (uint)nCount, ref strSection, ref strEntry) == 0);
				strPrototypes = strPrototypes.ToUpper();
			} while (++i < 2);
		}

		/// <summary>
		/// Parses an entry of the form text,data,callback, where text may be quoted to hold commas,
		/// and creates or updates the link keyed column::text. Example: "Open order",ID,OnOpen,x
		/// gives text Open order, data ID and callback OnOpen; anything after the third comma is
		/// ignored. With fewer than two commas after the text nothing is added.
		/// </summary>
		public void AddReportLink(String strField, String strEntry, String strColumn, String strRestriction)
		{
			String strSingle = "";
			int nStart, nEnd;

			if (strEntry.StartsWith("\""))
			{
				// Without a closing quote only the opening quote is dropped and the text runs to
				// the first comma; with one, strEntry keeps the closing quote so the next comma
				// search starts there.
				nEnd = strEntry.IndexOf("\"", 1);
				if (nEnd < 0)
					strEntry = strEntry.Substring(1);
				else
				{
					strSingle = strEntry.Substring(1, nEnd - 1);
					strEntry = strEntry.Substring(nEnd);
				}
			}

			int nSplit = strEntry.IndexOf(",");
			if (nSplit < 0)
				return;
			if (String.IsNullOrEmpty(strSingle))
				strSingle = strEntry.Substring(0, nSplit);

			strEntry = strEntry.Substring(nSplit + 1);
			nStart = strEntry.IndexOf(",");

			if (nStart < 0)          // CB-Name fehlt          
				return;

			String strData = strEntry.Substring(0, nStart).Trim();
			strEntry = strEntry.Substring(nStart + 1);

			nEnd = strEntry.IndexOf(",");
			String strCallback;
			if (nEnd < 0)
				strCallback = strEntry.Trim();
			else
				strCallback = strEntry.Substring(0, nEnd).Trim();

			if (!ReportLinks.ContainsKey(strColumn + "::" + strSingle))
			{
				String strSeparator = "::";
				ReportLinks.Add(strColumn + strSeparator + strSingle, new InfoCenterReportLink());
			}

			ReportLinks[strColumn + "::" + strSingle].Text = strSingle;
			ReportLinks[strColumn + "::" + strSingle].RefValue = strColumn;
			ReportLinks[strColumn + "::" + strSingle].CBData = strData;
			ReportLinks[strColumn + "::" + strSingle].Callback = strCallback;
			ReportLinks[strColumn + "::" + strSingle].Restriction = strRestriction;
		}

		/// <summary>
		/// Refreshes the child panel of one ACTION-type link action: the panel is looked up by
		/// PanelID once and cached in Control, gets this panel as its link parent so its link
		/// values come from here, and is then refreshed by the base. Unknown names, other types and
		/// actions without a PanelID are skipped.
		/// </summary>
		public void UpdateLinkAction(String strName)
		{
			if (!LinkActions.ContainsKey(strName))
				return;

			InfoCenterLinkAction action = LinkActions[strName];
			String strType = "ACTION";
			if (action.Type != strType)
				return;

			if (String.IsNullOrEmpty(action.PanelID))
				return;

			if (action.Control == null)
				action.Control = infoCenterBase.query_data_control(action.PanelID);

			if (action.Control != null)
				action.Control.InfoCenterLinkParent = this;

			infoCenterBase.refresh_panel(action.PanelID);
		}

		/// <summary>
		/// Raises UpdatingLinkAction before any child refresh, then keeps a wait cursor while each
		/// non-empty key is refreshed.
		/// </summary>
		public void UpdateLinkActions()
		{
			UpdatingLinkAction?.Invoke(this, EventArgs.Empty);
			Cursor.Current = Cursors.WaitCursor;

			foreach (var name in LinkActions.Keys)
				if (!String.IsNullOrEmpty(name))
					UpdateLinkAction(name);

			Cursor.Current = Cursors.Default;
			return;
		}

		/// <summary>
		/// Re-evaluates each linked control's preset against this panel's current state, in the
		/// order the controls were linked.
		/// </summary>
		public void UpdateLinkControls()
		{
			foreach (var control in LinkControls)
			{
				// The current control is published on the base before each UpdatePreset, for the
				// link values in its preset.
				infoCenterBase.m_currentLinkControl = control;
				control.UpdatePreset();
			}
		}

		public virtual void UpdateAfter_DragAndDrop_Button__custom()
		{ }

		/// <summary>
		/// Hands the call up the parent chain to the root panel, which runs its custom hook, pushes
		/// the refresh down through its link actions and then raises
		/// UpdatedAfter_DragAndDrop_Button. Errors are shown by the panel whose try caught them,
		/// with OLE DB errors given their own caption.
		/// </summary>
		public void UpdateAfter_DragAndDrop_Button()
		{
			try
			{
				if (InfoCenterLinkParent == null)
				{
					UpdateAfter_DragAndDrop_Button__custom();
					UpdateLinkActionsAfter_DragAndDrop_Button();
					UpdatedAfter_DragAndDrop_Button?.Invoke(this, EventArgs.Empty);
				}
				else
				{
					InfoCenterLinkParent.UpdateAfter_DragAndDrop_Button();
				}
			}
			catch (OleDbException e)
			{
				String strCaption = "Data base error (refresh of action '{0}')";
				ProcessException(e, String.Format(CustomLocalization.infoCenterControlBaseLocalizationProvider.CurrentProvider.GetLocalizedString(strCaption), this.InfoCenterActionID), 0x40000002);
			}
			catch (Exception e)
			{
				String strCaption = "Error (refresh of action '{0}')";
				ProcessException(e, String.Format(CustomLocalization.infoCenterControlBaseLocalizationProvider.CurrentProvider.GetLocalizedString(strCaption), this.InfoCenterActionID), 0x40000002);
			}
		}

		/// <summary>
		/// Depth-first: each child resolved in a link action runs its custom hook and then passes
		/// the refresh to its own children; actions whose Control was never resolved are skipped.
		/// </summary>
		public void UpdateLinkActionsAfter_DragAndDrop_Button()
		{
			foreach (var action in LinkActions.Values)
			{
				if (action.Control != null)
				{
					action.Control.UpdateAfter_DragAndDrop_Button__custom();
					action.Control.UpdateLinkActionsAfter_DragAndDrop_Button();
				}
			}
		}

		/// <summary>
		/// Walks the parent chain upward and reports whether dataControl is any ancestor, not only
		/// the direct parent; the panel itself does not count.
		/// </summary>
		public bool HasAsParent(InfoCenterControlBase dataControl)
		{
			var master = this.InfoCenterLinkParent;
			if (master != null)
				do
				{
					if (master == dataControl)
						return true;
					master = master.InfoCenterLinkParent;
				} while (master != null);

			return false;
		}

		/// <summary>
		/// Empty without a parent; otherwise the parent reports the field's current value, which
		/// the base class gives as empty.
		/// </summary>
		public virtual String ParentLinkValue(String strFieldName)
		{
			if (InfoCenterLinkParent == null)
				return "";

			return InfoCenterLinkParent.CurrentLinkValue(strFieldName);
		}

		public virtual String CurrentLinkValue(String strFieldName)
		{
			return "";
		}

		/// <summary>
		/// Refreshes this panel's cached settings first, then copies the cached attributes and
		/// child nodes into the caller's node.
		/// </summary>
		public virtual void save_settings(XmlElement xmlNode)
		{
			// After the handle is destroyed save_local_settings does nothing, so the last cached
			// state is copied. Attributes of the same name already on xmlNode are replaced by
			// Append.
			save_local_settings();

			if (!Settings.ContainsKey(InfoCenterActionID))
				return;

			try
			{
				foreach (XmlAttribute attribute in Settings[InfoCenterActionID].FirstChild.Attributes)
					xmlNode.Attributes.Append((XmlAttribute) xmlNode.OwnerDocument.ImportNode(attribute, true));

				foreach (XmlNode child in Settings[InfoCenterActionID].FirstChild)
					xmlNode.AppendChild(xmlNode.OwnerDocument.ImportNode(child, true));
			}
			catch (Exception e)
			{
				// Errors while copying are swallowed, and part of the settings may already have
				// been copied.
				e.ToString();
			}
		}

		// Einlesen der Properties aus einem XML-Doc

		public virtual void load_settings(XmlElement xmlNode)
		{
			// Replaces this panel's cache entry with a copy of xmlNode and applies it at once; any
			// failure is swallowed, possibly after the cache was already replaced.
			try
			{
				var xml = new XmlDocument();
				var import = xml.ImportNode(xmlNode, true);
				xml.AppendChild(import);
				Settings[InfoCenterActionID] = xml;
				load_local_settings();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Applies the cached settings: unless the panel property IGNOREUSERSETTINGS is true, the
		/// drop value and selections are restored; link-action panel IDs are restored in either
		/// case, and LoadSettings runs whenever an entry exists, or with null when none does.
		/// </summary>
		public void load_local_settings()
		{
			if (Settings.ContainsKey(InfoCenterActionID))
			{
				if (Settings[InfoCenterActionID].FirstChild != null)
				{
					// The key is looked up as "::IGNOREUSERSETTINGS", so only a panel-wide
					// set_property call counts, not an element one.
					if (!PropertyValueIsTrue("::IGNOREUSERSETTINGS"))
					{
						const String namespaceURI = "";
						InfoCenterDropValue = ((XmlElement) Settings[InfoCenterActionID].FirstChild).GetAttribute("InfoCenterDropValue", namespaceURI);
						LoadSelectionSettings((XmlElement) Settings[InfoCenterActionID].FirstChild);
					}

					LoadLinkActionsSettings((XmlElement) Settings[InfoCenterActionID].FirstChild);
				}

				LoadSettings((XmlElement) Settings[InfoCenterActionID].FirstChild);
			}
			else
			{
				LoadSettings(null);
			}
		}

		/// <summary>
		/// Rebuilds the cache entry from live state as a DataControl element with ID, type and drop
		/// value, followed by selection and link-action children. The cache is replaced only when
		/// SaveSettings returns true; errors are swallowed and leave the old entry. Does nothing
		/// once ControlDestroyed is set.
		/// </summary>
		public void save_local_settings()
		{
			if (!ControlDestroyed)
			{
				try
				{
					var xml = new XmlDocument();
					var dataControlNode = xml.CreateElement("DataControl");
					xml.AppendChild(dataControlNode);

					dataControlNode.SetAttribute("InfoCenterActionID", InfoCenterActionID);
					dataControlNode.SetAttribute("InfoCenterActionType", InfoCenterActionType);
					dataControlNode.SetAttribute("InfoCenterDropValue", InfoCenterDropValue);

					SaveSelectionSettings(dataControlNode);
					SaveLinkActionsSettings(dataControlNode);

					if (SaveSettings(dataControlNode))
						Settings[InfoCenterActionID] = xml;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Hooks for subclasses: the base loads nothing extra and SaveSettings always accepts the
		/// save.
		/// </summary>
		public virtual void LoadSettings(XmlElement xmlNode)
		{ }

		public virtual bool SaveSettings(XmlElement xmlNode)
		{
			return true;
		}

		/// <summary>
		/// Restores the PanelID of each ACTION-type link action from the LinkAction element with
		/// the same Name; missing elements or empty IDs leave the action unchanged. Skipped
		/// entirely while ManualRefresh is set or when there are no link actions.
		/// </summary>
		public virtual void LoadLinkActionsSettings(XmlElement xmlNode)
		{
			if (LinkActions.Count == 0)
				return;

			if (ManualRefresh)
				return;

			var actionsNode = (XmlElement) xmlNode.SelectSingleNode("./LinkActions");
			if (actionsNode == null)
				return;

			foreach (var action in LinkActions.Values)
			{
				String strType = "ACTION";

				if (action.Type != strType)
					continue;

				var actionNode = (XmlElement) actionsNode.SelectSingleNode("LinkAction[@Name='" + action.Name + "']");
				if (actionNode == null)
					continue;

				var panelID = actionNode.GetAttribute("PanelID");
				if (string.IsNullOrEmpty(panelID))
					continue;

				action.PanelID = panelID;
			}
		}

		/// <summary>
		/// Writes a LinkActions element with one LinkAction (Name, PanelID) per ACTION-type action,
		/// the shape LoadLinkActionsSettings reads back; nothing is written when there are no link
		/// actions.
		/// </summary>
		public virtual void SaveLinkActionsSettings(XmlElement xmlNode)
		{
			// Ausgabe der LinkActions im XML-Format.

			if (LinkActions.Count == 0)
				return;

			XmlElement actionNode;
			var actionsNode = xmlNode.OwnerDocument.CreateElement("LinkActions");
			xmlNode.AppendChild(actionsNode);

			foreach (var action in LinkActions.Values)
			{
				String strType = "ACTION";

				if (action.Type != strType)
					continue;

				actionNode = xmlNode.OwnerDocument.CreateElement("LinkAction");
				actionsNode.AppendChild(actionNode);

				var name = "Name";
				actionNode.SetAttribute(name, action.Name);

				var id = "PanelID";
				actionNode.SetAttribute(id, action.PanelID);
			}
		}

		/// <summary>
		/// Writes a SelectionArea element with the splitter length and orientation, plus one Filter
		/// per selection marked SaveValue holding its name, format and the texts of both controls;
		/// a check box saves 1 or 0, and a missing control saves an empty value. Nothing is written
		/// unless the selection area was built.
		/// </summary>
		public virtual void SaveSelectionSettings(XmlElement xmlNode)
		{
			if (!HasSelectionArea)
				return;

			XmlElement filterNode;
			var areaNode = xmlNode.OwnerDocument.CreateElement("SelectionArea");
			xmlNode.AppendChild(areaNode);

			const String panelSize = "PanelSize";
			areaNode.SetAttribute(panelSize, SelectionPanel.SizeInfo.MeasuredLength.ToString());

			if (SelectionOrientation == Orientation.Vertical)
				areaNode.SetAttribute("Orientation", "vertical");
			else
				areaNode.SetAttribute("Orientation", "horizontal");

			foreach (var selection in Selections.Values)
			{
				if (selection.SaveValue)
				{
					var selNode = "Filter";
					filterNode = xmlNode.OwnerDocument.CreateElement(selNode);
					areaNode.AppendChild(filterNode);

					var name = "Name";
					filterNode.SetAttribute(name, selection.Name);

					var format = "Format";
					filterNode.SetAttribute(format, selection.Format);

					if (selection.Control1 != null)
					{
						var checkBox = "CHECKBOX";
						if (selection.Type == checkBox)
						{
							String value;
							if (((RadCheckBox) selection.Control1).ToggleState == ToggleState.On)
								value = "1";
							else
								value = "0";

							filterNode.SetAttribute("Value1", value);
						}
						else
						{
							var value1 = "Value1";
							filterNode.SetAttribute(value1, selection.Control1.Text);
						}
					}
					else
					{
						filterNode.SetAttribute("Value1", "");
					}

					if (selection.Control2 != null)
					{
						var value = "Value2";
						filterNode.SetAttribute(value, selection.Control2.Text);
					}
					else
					{
						filterNode.SetAttribute("Value2", "");
					}
				}
			}
		}

		/// <summary>
		/// Creates or replaces the selection under its upper-cased name; the SQL placeholder is
		/// that name with spaces turned into underscores, e.g. ORDER DATE gives ORDER_DATE. Must
		/// precede set_selection_property for the same name.
		/// </summary>
		public virtual int add_selection(String strElement, String strType)
		{
			strElement = strElement.ToUpper();
			strType = strType.ToUpper();

			try
			{
				Selections[strElement] = new InfoCenterSelection();
				Selections[strElement].Type = strType;
				Selections[strElement].Name = strElement;
				Selections[strElement].Format = "";
				String replacer = "_";
				String pattern = " ";
				Selections[strElement].SQLPlaceholder = strElement.Replace(pattern, replacer);
			}
			catch (Exception)
			{
			}

			return 0;
		}

		/// <summary>
		/// Trims and upper-cases element and key, trims and macro-expands the value, keeps it in
		/// the selection's Properties and applies known keys; returns -1 when no such selection
		/// exists.
		/// </summary>
		public virtual int set_selection_property(String strElement, String strKey, String strValue)
		{
			strElement = strElement.ToUpper().Trim();
			strKey = strKey.ToUpper().Trim();
			strValue = infoCenterBase.do_macros(strValue.Trim());
			try
			{
				if (!Selections.ContainsKey(strElement))
					return -1;

				var result = Selections[strElement];
				result.Properties[strKey] = strValue;

				// HIDE 1 hides and any other HIDE value shows; VISIBLE and SHOW 1 show and any
				// other value hides. Whichever of these keys is set last decides.
				if (strKey == "HIDE")
					result.Visible = strValue != "1" ? true : false;

				if (strKey == "VISIBLE")
					result.Visible = strValue != "1" ? false : true;

				if (strKey == "SHOW")
					result.Visible = strValue != "1" ? false : true;

				if (strKey == "SAVEVALUE")
					result.SaveValue = strValue != "1" ? false : true;

				if (strKey == "TEXT")
					result.Text = strValue;

				if (strKey == "FORMAT")
					result.Format = strValue;

				// PRESET and PRESET_MIN share the first preset value; PRESET_MAX fills the second,
				// used by range filters.
				if (strKey == "PRESET" || strKey == "PRESET_MIN")
					result.PresetValue1 = strValue;
				if (strKey == "PRESET_MAX")
					result.PresetValue2 = strValue;
			}
			catch (Exception)
			{
			}

			return 0;
		}

		/// <summary>
		/// True when any selection is visible; with none, show_selections builds no area.
		/// </summary>
		public virtual bool has_visible_selection()
		{
			if (Selections.Count == 0)
				return false;
			else
				foreach (var selection in Selections.Values)
					if (selection.Visible == true)
						return true;
			return false;
		}

		/// <summary>
		/// Judges by the panel's absolute size: wider than 50 in vertical layout or taller than 60
		/// in horizontal. The collapsed sizes 16 and 28 set by radButtonHideSelection_Click count
		/// as hidden.
		/// </summary>
		public bool IsSelectionVisible()
		{
			if (this.SelectionOrientation == Orientation.Vertical)
			{
				var prop = SelectionPanel.SizeInfo.AbsoluteSize;

				if (prop.Width > 50)
					return true;

				else
					return false;
			}
			else
			{
				Size size = SelectionPanel.SizeInfo.AbsoluteSize;
				if (size.Height > 60)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Flags ManualRefresh, which LoadLinkActionsSettings checks, then asks the base to refresh
		/// the current panel and returns focus to the panel.
		/// </summary>
		public virtual void ProcessSelection()
		{
			ManualRefresh = true;
			infoCenterBase.refresh_current_panel();
			this.SetPanelFocus();
		}

		/// <summary>
		/// Reads the first control of a selection: a check box gives 1 or 0, other controls their
		/// text. Format D reorders text laid out as dd.mm.yyyy into yyyymmdd by fixed positions; a
		/// format starting with N turns commas into dots, e.g. 1,5 into 1.5. An unknown name, a
		/// missing control, text shorter than 10 characters under D, or a null format returns an
		/// empty string.
		/// </summary>
		public virtual String SelFieldValue(String strFieldID)
		{
			try
			{
				var result = Selections[strFieldID.ToUpper()];
				if (result != null)
					if (result.Control1 != null)
					{
						String value;
						String checkbox = "CHECKBOX";
						if (result.Type == checkbox)
						{
							if (((RadCheckBox) result.Control1).ToggleState == ToggleState.On)
								return "1";
							else
								return "0";
						}

						value = result.Control1.Text;
						String podate = "D";
						if (result.Format.ToUpper() == podate)
						{
							value = value.Substring(6, 4) + value.Substring(3, 2) + value.Substring(0, 2);
						}

						String pofloat = "N";
						if (result.Format.ToUpper().StartsWith(pofloat))
						{
							value = value.Replace(",", ".");
						}

						return value;
					}
			}
			catch (Exception)
			{
			}

			return "";
		}

		/// <summary>
		/// True once add_Control has placed at least one control or group box in the main flow
		/// panel.
		/// </summary>
		public virtual bool has_visible_action()
		{
			return m_ControlsFlowLayoutPanel != null && m_ControlsFlowLayoutPanel.Controls.Count > 0;
		}

		/// <summary>
		/// Same text as SelFieldValue with each * replaced by þ; this is the value used for %X_MIN%
		/// placeholders.
		/// </summary>
		public virtual String SelFieldMinValue(String strFieldID)
		{
			var strMinValue = SelFieldValue(strFieldID);
			strMinValue = strMinValue.Replace("*", "þ");
			return strMinValue;
		}

		/// <summary>
		/// Reads the second control of a range selection with the same D and N handling as
		/// SelFieldValue, but no check-box case, and * replaced by þ before the date reordering.
		/// Returns empty when there is no second control or on any error.
		/// </summary>
		public virtual String SelFieldMaxValue(String strFieldID)
		{
			try
			{
				var result = Selections[strFieldID.ToUpper()];
				if (result != null)
					if (result.Control2 != null)
					{
						String value = result.Control2.Text;
						value = value.Replace("*", "þ");
						String podate = "D";
						if (result.Format.ToUpper() == podate)
						{
							value = value.Substring(6, 4) + value.Substring(3, 2) + value.Substring(0, 2);
						}

						String pofloat = "N";
						if (result.Format.ToUpper().StartsWith(pofloat))
						{
							value = value.Replace(",", ".");
						}

						return value;
					}
			}
			catch (Exception)
			{
			}

			return "";
		}

		/// <summary>
		/// Passes the property to the named action control; an unknown name throws
		/// KeyNotFoundException.
		/// </summary>
		public virtual int set_actioncontrol_property(String strElement, String strKey, String strValue)
		{
			m_ActionControls[strElement.ToUpper()].set_property(strKey, strValue);
			return 0;
		}

		/// <summary>
		/// True when the stored value starts with Y in any case or is exactly 1: yes and Y qualify,
		/// true and 0 do not, and a missing key gives false. The argument is the full Properties
		/// key, such as ::NAME.
		/// </summary>
		public virtual bool PropertyValueIsTrue(String strProperty)
		{
			String strValue = null;
			if (!Properties.TryGetValue(strProperty, out strValue))
				return false;

			String strIfTrue = "Y";
			if (!strValue.ToUpper().StartsWith(strIfTrue) && strValue != "1")
				return false;

			return true;
		}

		/// <summary>
		/// Sets defaults (30-second command timeout, 200 by 200 areas, rows at -1), creates the
		/// collections and the main flow panel, and registers the panel in Instances last, so a
		/// panel whose constructor throws is never registered; it is then disposed through the base
		/// class without running ReleaseResources.
		/// </summary>
		public InfoCenterControlBase(InfoCenterBase _base)
		{
			bool ok = false;
			try
			{
				infoCenterBase = _base;
				ControlDestroyed = false;
				CurrentDragRow = -1;
				CurrentDropRow = -1;
				Title = "";
				InfoCenterActionID = "";
				InfoCenterLinkParent = null;
				_ConnectionString = "";
				_SQLCommand = "";
				CommandTimeout = 30;
				m_strErrorMsg = "";
				m_nErrorCode = 0;
				m_hwndParent = IntPtr.Zero;
				m_DataControl = null;
				ManualRefresh = false;
				HasSelectionArea = false;
				HasActionArea = false;
				Selections = new Dictionary<string, InfoCenterSelection>();
				Properties = new Dictionary<string, string>();
				DbDominantProperties = new Dictionary<string, string>();
				LinkActions = new Dictionary<string, InfoCenterLinkAction>();
				ReportLinks = new Dictionary<string, InfoCenterReportLink>();
				Exports = new Dictionary<string, InfoCenterExport>();
				m_ControlsFlowLayoutPanel = new FlowLayoutPanel();
				m_ControlsFlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
				m_ControlsFlowLayoutPanel.Dock = DockStyle.Fill;
				m_ActionControls = new Dictionary<String, iActionControl>();
				LinkControls = new List<iActionControl>();
				m_RadGroupBoxesFlowLayoutPanel = new Dictionary<String, FlowLayoutPanel>();
				SelectionAreaWidth = 200;
				SelectionAreaHeight = 200;
				Resources = new ComponentResourceManager(typeof(infoCenterControl));
				components = new Container();
				Instances.Add(this);
				ok = true;
			}
			finally
			{
				if (!ok)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// The base has no selection root name and returns false.
		/// </summary>
		protected virtual bool TryGetSelection_xmlRootName(ref String strSelection_xmlRootName)
		{
			strSelection_xmlRootName = null;
			return false;
		}

		/// <summary>
		/// Resets the cursor so a wait cursor does not stay behind the message box, shows the
		/// exception message under the given caption and keeps the code for query_error; the stored
		/// message is left unchanged.
		/// </summary>
		protected virtual void ProcessException(Exception exception, String caption, int nErrorCode)
		{
			Cursor.Current = Cursors.Default;

			RadMessageBox.Show(this, exception.Message, caption, MessageBoxButtons.OK, RadMessageIcon.Error);

			m_nErrorCode = nErrorCode;
		}

		protected void ShowNotSupported()
		{
			RadMessageBox.Show(this, "Aktion wird vom ausgwählten Element nicht unterstützt.", "Ausgabe", MessageBoxButtons.OK, RadMessageIcon.Info);
		}

		protected virtual void CleanupDataControl()
		{
		}

		/// <summary>
		/// Builds the selection panel with its five buttons and the scrollable filter container
		/// inside the shared split container. DataControl must be set, since its layout is
		/// suspended here; show_selections checks that. The theme handler added here is removed by
		/// ReleaseResources when HasSelectionArea is set.
		/// </summary>
		protected void InitializeSelectionArea()
		{
			if (null == ControlBaseContainer)
			{
				ControlBaseContainer = new RadSplitContainer();
				this.InalizeControlBaseContainer();
			}


			this.SelectionPanel = new SplitPanel();
			this.radButtonShowSelection = new RadButton();
			this.radButtonSelectionHV = new RadButton();
			this.radButtonHideSelection = new RadButton();
			this.radButtonClearSelection = new RadButton();
			this.radButtonProcessSelection = new RadButton();
			this.SelectionContainer = new RadScrollablePanel();
			((ISupportInitialize) (this.SelectionPanel)).BeginInit();
			this.SelectionPanel.SuspendLayout();
			((ISupportInitialize) (this.radButtonShowSelection)).BeginInit();
			((ISupportInitialize) (this.radButtonSelectionHV)).BeginInit();
			((ISupportInitialize) (this.radButtonHideSelection)).BeginInit();
			((ISupportInitialize) (this.radButtonClearSelection)).BeginInit();
			((ISupportInitialize) (this.radButtonProcessSelection)).BeginInit();
			((ISupportInitialize) (this.SelectionContainer)).BeginInit();
			this.SelectionContainer.SuspendLayout();
			this.m_DataControl.SuspendLayout();
			this.SuspendLayout();

			//
			// SelectionPanel
			//
			this.ControlBaseContainer.Controls.Add(this.SelectionPanel);

			// Adds the data panel after the selection panel when no area has added it yet;
			// otherwise the selection panel's child index is set relative to the existing data
			// panel.
			if (this.ControlBaseContainer.Controls.Contains(this.DataControlPanel) == false)
				AddDataControlPanel();
			else
				this.ControlBaseContainer.Controls.SetChildIndex(this.SelectionPanel, this.ControlBaseContainer.Controls.IndexOf(this.DataControlPanel) - 1);

			this.SelectionPanel.Controls.AddRange(new RadControl[] {this.radButtonShowSelection, this.radButtonSelectionHV, this.radButtonHideSelection, this.radButtonClearSelection, this.radButtonProcessSelection, this.SelectionContainer});
			this.SelectionPanel.Location = new Point(0, 0);
			this.SelectionPanel.Name = "SelectionPanel";
			this.SelectionPanel.RootElement.MinSize = new Size(0, 0);
			// Initial size comes from SelectionAreaWidth and SelectionAreaHeight; the absolute
			// size mode set below keeps the panel at its own length instead of sharing space.
			this.SelectionPanel.Size = new Size(this.SelectionAreaWidth, this.SelectionAreaHeight);
			this.SelectionPanel.TabStop = false;

			this.SelectionPanel.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
			Telerik.WinControls.ThemeResolutionService.ApplicationThemeChanged += SelectionPanel_ThemeNameChanged;
			//
			// DataControlPanel
			//
			this.DataControlPanel.TabStop = false;
			//
			// radButtonShowSelection
			//
			this.radButtonShowSelection.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)));
			this.radButtonShowSelection.DisplayStyle = DisplayStyle.Image;
			this.radButtonShowSelection.Font = new System.Drawing.Font("AcmeFont", 18F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.radButtonShowSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("right.Image")));
			this.radButtonShowSelection.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			// The five buttons sit in one row at x 1, 19, 37, 55 and 73, 18 pixels apart, each
			// fixed at 14 by 24 with border and fill hidden so only the image shows.
			this.radButtonShowSelection.Location = new System.Drawing.Point(1, 3);
			this.radButtonShowSelection.MaximumSize = new System.Drawing.Size(14, 24);
			this.radButtonShowSelection.MinimumSize = new System.Drawing.Size(14, 24);
			this.radButtonShowSelection.Name = "radButtonShowSelection";
			this.radButtonShowSelection.Focusable = false;
			this.radButtonShowSelection.TabStop = false;
			((Telerik.WinControls.RadElement) (this.radButtonShowSelection.RootElement)).AutoSize = false;
			((Telerik.WinControls.RadElement) (this.radButtonShowSelection.RootElement)).MaxSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonShowSelection.RootElement)).MinSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonShowSelection.ButtonElement)).Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			((Telerik.WinControls.RadElement) (this.radButtonShowSelection.ButtonElement.BorderElement)).Visibility = Telerik.WinControls.ElementVisibility.Hidden;
			((Telerik.WinControls.RadElement) (this.radButtonShowSelection.ButtonElement.ButtonFillElement)).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadItem) (this.radButtonShowSelection.ButtonElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.radButtonShowSelection.ButtonElement)).ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Show selections");
			this.radButtonShowSelection.Size = new System.Drawing.Size(14, 24);
			this.radButtonShowSelection.Click += new EventHandler(this.radButtonShowSelection_Click);
			//
			// radButtonSelectionHV
			//
			this.radButtonSelectionHV.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)));
			this.radButtonSelectionHV.DisplayStyle = DisplayStyle.Image;
			this.radButtonSelectionHV.Font = new System.Drawing.Font("AcmeFont", 18F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.radButtonSelectionHV.Image = ((System.Drawing.Image) (this.Resources.GetObject("horizontal.Image")));
			this.radButtonSelectionHV.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.radButtonSelectionHV.Location = new System.Drawing.Point(19, 3);
			this.radButtonSelectionHV.MaximumSize = new System.Drawing.Size(14, 24);
			this.radButtonSelectionHV.MinimumSize = new System.Drawing.Size(14, 24);
			this.radButtonSelectionHV.Size = new System.Drawing.Size(14, 24);
			this.radButtonSelectionHV.Name = "radButtonSelectionHV";
			this.radButtonSelectionHV.Focusable = false;
			this.radButtonSelectionHV.TabStop = false;
			((Telerik.WinControls.RadElement) (this.radButtonSelectionHV.RootElement)).AutoSize = false;
			((Telerik.WinControls.RadElement) (this.radButtonSelectionHV.RootElement)).MaxSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonSelectionHV.RootElement)).MinSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonSelectionHV.ButtonElement)).Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			((Telerik.WinControls.RadElement) (this.radButtonSelectionHV.ButtonElement.BorderElement)).Visibility = Telerik.WinControls.ElementVisibility.Hidden;
			((Telerik.WinControls.RadElement) (this.radButtonSelectionHV.ButtonElement.ButtonFillElement)).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadItem) (this.radButtonSelectionHV.ButtonElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.radButtonSelectionHV.ButtonElement)).ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Show selections at top");
			this.radButtonSelectionHV.Click += new EventHandler(this.radButtonSelectionHV_Click);
			//
			// radButtonHideSelection
			//
			this.radButtonHideSelection.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)));
			this.radButtonHideSelection.DisplayStyle = DisplayStyle.Image;
			this.radButtonHideSelection.Font = new System.Drawing.Font("AcmeFont", 18F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.radButtonHideSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("left.Image")));
			this.radButtonHideSelection.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.radButtonHideSelection.Location = new System.Drawing.Point(37, 3);
			this.radButtonHideSelection.MaximumSize = new System.Drawing.Size(14, 24);
			this.radButtonHideSelection.MinimumSize = new System.Drawing.Size(14, 24);
			this.radButtonHideSelection.Size = new System.Drawing.Size(14, 24);
			this.radButtonHideSelection.Name = "radButtonHideSelection";
			this.radButtonHideSelection.Focusable = false;
			this.radButtonHideSelection.TabStop = false;
			((Telerik.WinControls.RadElement) (this.radButtonHideSelection.RootElement)).AutoSize = false;
			((Telerik.WinControls.RadElement) (this.radButtonHideSelection.RootElement)).MaxSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonHideSelection.RootElement)).MinSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonHideSelection.ButtonElement)).Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			((Telerik.WinControls.RadElement) (this.radButtonHideSelection.ButtonElement.BorderElement)).Visibility = Telerik.WinControls.ElementVisibility.Hidden;
			((Telerik.WinControls.RadElement) (this.radButtonHideSelection.ButtonElement.ButtonFillElement)).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadItem) (this.radButtonHideSelection.ButtonElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.radButtonHideSelection.ButtonElement)).ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Hide selections");
			this.radButtonHideSelection.Click += new EventHandler(this.radButtonHideSelection_Click);
			//
			// radButtonClearSelection
			//
			this.radButtonClearSelection.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)));
			this.radButtonClearSelection.DisplayStyle = DisplayStyle.Image;
			this.radButtonClearSelection.Font = new System.Drawing.Font("AcmeFont", 18F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.radButtonClearSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("delete.Image")));
			this.radButtonClearSelection.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.radButtonClearSelection.Location = new System.Drawing.Point(55, 3);
			this.radButtonClearSelection.MaximumSize = new System.Drawing.Size(14, 24);
			this.radButtonClearSelection.MinimumSize = new System.Drawing.Size(14, 24);
			this.radButtonClearSelection.Size = new System.Drawing.Size(14, 24);
			this.radButtonClearSelection.Name = "radButtonClearSelection";
			this.radButtonClearSelection.Focusable = false;
			this.radButtonClearSelection.TabStop = false;
			((Telerik.WinControls.RadElement) (this.radButtonClearSelection.RootElement)).AutoSize = false;
			((Telerik.WinControls.RadElement) (this.radButtonClearSelection.RootElement)).MaxSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonClearSelection.RootElement)).MinSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonClearSelection.ButtonElement)).Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			((Telerik.WinControls.RadElement) (this.radButtonClearSelection.ButtonElement.BorderElement)).Visibility = Telerik.WinControls.ElementVisibility.Hidden;
			((Telerik.WinControls.RadElement) (this.radButtonClearSelection.ButtonElement.ButtonFillElement)).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadItem) (this.radButtonClearSelection.ButtonElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.radButtonClearSelection.ButtonElement)).ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Reset selections");
			this.radButtonClearSelection.Click += new EventHandler(this.radButtonClearSelection_Click);
			//
			// radButtonProcessSelection
			//
			this.radButtonProcessSelection.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left)));
			this.radButtonProcessSelection.DisplayStyle = DisplayStyle.Image;
			this.radButtonProcessSelection.Font = new System.Drawing.Font("AcmeFont", 18F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.radButtonProcessSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("radButtonRefresh.Image")));
			this.radButtonProcessSelection.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.radButtonProcessSelection.Location = new System.Drawing.Point(73, 3);
			this.radButtonProcessSelection.MaximumSize = new System.Drawing.Size(14, 24);
			this.radButtonProcessSelection.MinimumSize = new System.Drawing.Size(14, 24);
			this.radButtonProcessSelection.Size = new System.Drawing.Size(14, 24);
			this.radButtonProcessSelection.Name = "radButtonProcessSelection";
			this.radButtonProcessSelection.Focusable = false;
			this.radButtonProcessSelection.TabStop = false;
			((Telerik.WinControls.RadElement) (this.radButtonProcessSelection.RootElement)).AutoSize = false;
			((Telerik.WinControls.RadElement) (this.radButtonProcessSelection.RootElement)).MaxSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonProcessSelection.RootElement)).MinSize = new System.Drawing.Size(14, 24);
			((Telerik.WinControls.RadElement) (this.radButtonProcessSelection.ButtonElement)).Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			((Telerik.WinControls.RadElement) (this.radButtonProcessSelection.ButtonElement.BorderElement)).Visibility = Telerik.WinControls.ElementVisibility.Hidden;
			((Telerik.WinControls.RadElement) (this.radButtonProcessSelection.ButtonElement.ButtonFillElement)).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadItem) (this.radButtonProcessSelection.ButtonElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.radButtonProcessSelection.ButtonElement)).ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Execute");
			this.radButtonProcessSelection.Click += new EventHandler(this.radButtonProcessSelection_Click);
			// 
			// SelectionContainer
			// 
			this.SelectionContainer.Location = new System.Drawing.Point(19, 30);
			// The filter container starts at (19, 30), below the button row, and fills the panel
			// less 25 by 35 pixels; anchoring on all sides keeps it sized with the panel.
			this.SelectionContainer.Size = new System.Drawing.Size(this.SelectionPanel.SizeInfo.AbsoluteSize.Width - 25, this.SelectionPanel.SizeInfo.AbsoluteSize.Height - 35);
			this.SelectionContainer.Name = "SelectionContainer";
			this.SelectionContainer.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom)
			  | AnchorStyles.Left)
			  | AnchorStyles.Right)));
			this.SelectionContainer.PanelElement.Border.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadElement) (this.SelectionContainer.PanelElement)).BorderThickness = new System.Windows.Forms.Padding(0);
			((Telerik.WinControls.RadItem) (this.SelectionContainer.PanelElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.SelectionContainer.PanelElement)).EnableBorderHighlight = false;
			this.SelectionContainer.AutoScroll = true;
			this.SelectionContainer.HorizontalScrollBarState = Telerik.WinControls.UI.ScrollState.AlwaysHide;
			this.SelectionContainer.VerticalScrollBarState = Telerik.WinControls.UI.ScrollState.AutoHide;
			//
			// InfoCenterControlBase
			//
			Controls.Add(this.ControlBaseContainer);
			((ISupportInitialize) (this.ControlBaseContainer)).EndInit();
			this.ControlBaseContainer.ResumeLayout(false);
			((ISupportInitialize) (this.SelectionPanel)).EndInit();
			this.SelectionPanel.ResumeLayout(false);
			((ISupportInitialize) (this.radButtonShowSelection)).EndInit();
			((ISupportInitialize) (this.radButtonSelectionHV)).EndInit();
			((ISupportInitialize) (this.radButtonHideSelection)).EndInit();
			((ISupportInitialize) (this.radButtonClearSelection)).EndInit();
			((ISupportInitialize) (this.radButtonProcessSelection)).EndInit();
			((ISupportInitialize) (this.SelectionContainer)).EndInit();
			this.SelectionContainer.ResumeLayout(false);
			this.m_DataControl.ResumeLayout();
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Adds the panel hosting DataControl to the split container; called by whichever area is
		/// built first.
		/// </summary>
		protected void AddDataControlPanel()
		{
			this.DataControlPanel = new SplitPanel();
			((ISupportInitialize) (this.DataControlPanel)).BeginInit();
			this.DataControlPanel.SuspendLayout();

			this.ControlBaseContainer.Controls.Add(this.DataControlPanel);
			this.DataControlPanel.Controls.Add(this.m_DataControl);
			this.DataControlPanel.Name = "DataControlPanel";
			((Telerik.WinControls.RadElement) (this.DataControlPanel.RootElement)).MinSize = new System.Drawing.Size(0, 0);
			this.DataControlPanel.TabStop = false;
			((ISupportInitialize) (this.DataControlPanel)).EndInit();
			this.DataControlPanel.ResumeLayout(false);
		}

		/// <summary>
		/// Sets up the shared split container: filling the control, vertical by default so the
		/// selection sits at the side, collapsible with splitter buttons, and wired to the collapse
		/// and splitter handlers that replace the default collapsing.
		/// </summary>
		protected void InalizeControlBaseContainer()
		{
			((ISupportInitialize) (this.ControlBaseContainer)).BeginInit();
			this.ControlBaseContainer.SuspendLayout();
			//
			// ControlBaseContainer
			//
			this.ControlBaseContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ControlBaseContainer.Location = new System.Drawing.Point(0, 0);
			this.ControlBaseContainer.Name = "ControlBaseContainer";
			this.ControlBaseContainer.TabStop = false;
			this.ControlBaseContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.ControlBaseContainer.EnableCollapsing = true;
			this.ControlBaseContainer.UseSplitterButtons = true;
			this.ControlBaseContainer.PanelCollapsing += new Telerik.WinControls.UI.RadSplitContainer.PanelCollapsingEventHandler(ControlBaseContainer_PanelCollapsing);
			this.ControlBaseContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(ControlBaseContainer_SplitterMoved);
		}

		/// <summary>
		/// Builds the action panel docked at the bottom, holding the flow panel of action controls
		/// and a scrollable container, after the data panel. Like the selection area it needs
		/// DataControl, and its theme handler is removed by ReleaseResources when HasActionArea is
		/// set.
		/// </summary>
		protected void InitializeActionArea()
		{
			if (null == this.ControlBaseContainer)
			{
				this.ControlBaseContainer = new RadSplitContainer();
				InalizeControlBaseContainer();
			}

			this.ActionPanel = new SplitPanel();

			this.ActionContainer = new RadScrollablePanel();
			((ISupportInitialize) (this.ActionContainer)).BeginInit();
			this.m_DataControl.SuspendLayout();
			this.SuspendLayout();
			this.ActionContainer.SuspendLayout();
			// 
			// DataControlPanel
			// 
			if (!this.ControlBaseContainer.Controls.Contains(this.DataControlPanel))
				AddDataControlPanel();

			this.ControlBaseContainer.Controls.Add(this.ActionPanel);

			Telerik.WinControls.ThemeResolutionService.ApplicationThemeChanged += SelectionPanel_ThemeNameChanged;
			//
			// ActionPanel
			//
			this.ActionPanel.Dock = DockStyle.Bottom;
			this.ActionPanel.Controls.Add(this.m_ControlsFlowLayoutPanel);
			this.ActionPanel.Controls.Add(this.ActionContainer);
			this.ActionPanel.Location = new System.Drawing.Point(0, 0);
			this.ActionPanel.Name = "ActionPanel";
			this.ActionPanel.RootElement.MinSize = new Size(0, 0);
			// Sized from the selection-area settings, with absolute sizing set below.
			this.ActionPanel.Size = new Size(this.SelectionAreaWidth, this.SelectionAreaHeight);
			this.ActionPanel.TabStop = false;

			this.ActionPanel.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
			// 
			// ActionContainer
			// 
			this.ActionContainer.Location = new System.Drawing.Point(19, 30);
			this.ActionContainer.Size = new System.Drawing.Size(this.ActionPanel.SizeInfo.AbsoluteSize.Width - 25, this.ActionPanel.SizeInfo.AbsoluteSize.Height - 35);
			this.ActionContainer.Name = "ActionContainer";
			this.ActionContainer.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom)
			  | AnchorStyles.Left)
			  | AnchorStyles.Right)));
			this.ActionContainer.PanelElement.Border.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
			((Telerik.WinControls.RadElement) (this.ActionContainer.PanelElement)).BorderThickness = new System.Windows.Forms.Padding(0);
			((Telerik.WinControls.RadItem) (this.ActionContainer.PanelElement)).EnableElementShadow = false;
			((Telerik.WinControls.RadItem) (this.ActionContainer.PanelElement)).EnableBorderHighlight = false;
			this.ActionContainer.AutoScroll = true;
			this.ActionContainer.HorizontalScrollBarState = Telerik.WinControls.UI.ScrollState.AlwaysHide;
			this.ActionContainer.VerticalScrollBarState = Telerik.WinControls.UI.ScrollState.AutoHide;
			// 
			// InfoCenterControlBase
			// 
			Controls.Add(this.ControlBaseContainer);
			((ISupportInitialize) (this.ControlBaseContainer)).EndInit();
			this.ControlBaseContainer.ResumeLayout(false);
			((ISupportInitialize) (this.ActionContainer)).EndInit();
			this.ActionContainer.ResumeLayout(false);
			this.m_DataControl.ResumeLayout();
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Builds the area only when at least one selection is visible and a data control exists,
		/// then places the filters; HasSelectionArea is set only after the build succeeded.
		/// </summary>
		protected virtual void show_selections()
		{
			if (has_visible_selection() && m_DataControl != null)
			{
				InitializeSelectionArea();
				AddSelectionContols();
				AdjustSelectionControls();
				this.Show();
				HasSelectionArea = true;
			}
		}

		/// <summary>
		/// Builds the action area only when add_Control placed at least one control and a data
		/// control exists.
		/// </summary>
		protected virtual void show_actions()
		{
			if (has_visible_action() && m_DataControl != null)
			{
				InitializeActionArea();
				this.Show();
				HasActionArea = true;
			}
		}

		/// <summary>
		/// Positions labels and controls of all selections from top to bottom, with pos as the
		/// running y value. Vertical layout stacks label, caption and control and starts pos at -16
		/// so the first label sits at y 0. Horizontal layout puts each selection on one row: label
		/// at x 0, first control at x 150 and a range's second control at x 300, with captions at y
		/// 0.
		/// </summary>
		protected virtual void AdjustSelectionControls()
		{
			var pos = 0;

			if (this.SelectionOrientation == Orientation.Vertical)
				pos = -16;

			foreach (var selection in Selections.Values)
			{
				if (selection != null)
				{
					if (selection.Label != null)
						selection.Label.Location = new Point(0, pos + 16);
					if (selection.Control1 != null)
					{
						var type = "RANGEFILTER";
						// Only range, static and check-box filters are moved; other types get
						// their label placed and advance pos.
						if ((selection.Type == type)
						  || (selection.Type == "STATICFILTER")
						  || (selection.Type == "CHECKBOX"))
						{
							int x;
							if (this.SelectionOrientation == Orientation.Horizontal)
								x = 150;
							else
							{
								var check = "CHECKBOX";
								// Vertical example for a range filter with 24-pixel controls and
								// pos -16: label at y 0, pos becomes 24, the first caption goes to
								// y 24 and the control to y 40; then pos becomes 64 with the
								// second caption at 64 and control at 80, and pos ends at 92 for
								// the next selection.
								if (selection.Type != check)
									pos += selection.Control1.Size.Height + 16;

								x = 10;
							}

							selection.Control1.Location = new Point(x, pos + 16);

							var type1 = "RANGEFILTER";
							// In horizontal layout single-value filters hide their caption and get
							// a 300-pixel control; ranges, and every filter in vertical layout,
							// show captions and use 148 pixels.
							if (this.SelectionOrientation == Orientation.Horizontal && selection.Type != type1)
							{
								if (selection.LabelControl1 != null)
									selection.LabelControl1.Visible = false;

								selection.Control1.Size = new Size(300, 24);
							}
							else
							{
								if (selection.LabelControl1 != null)
								{
									selection.LabelControl1.Visible = true;
									var y = this.SelectionOrientation == Orientation.Horizontal ? 0 : pos;
									selection.LabelControl1.Location = new Point(x, y);
								}

								selection.Control1.Size = new Size(148, 24);

							}

							if (selection.Label != null)
							{
								var size = new Size(150, selection.Control1.Size.Height);
								selection.Label.Size = size;
							}

							var type2 = "RANGEFILTER";
							if (selection.Type == type2)
							{
								if (this.SelectionOrientation == Orientation.Horizontal)
									x = 300;
								else
								{
									pos += selection.Control1.Size.Height + 16;
									x = 10;
								}

								// Range filters need Control2 and LabelControl2 set, since only
								// Control1 is checked above.
								selection.Control2.Location = new Point(x, pos + 16);
								var y = this.SelectionOrientation == Orientation.Horizontal ? 0 : pos;
								selection.LabelControl2.Location = new Point(x, y);
							}
						}

						// Each selection with a first control advances pos by that control's
						// height plus 4.
						pos += selection.Control1.Size.Height + 4;
					}
				}
			}
			// Only horizontal layout sizes the panel to its content: pos plus the container's top
			// of 30 plus 20, e.g. two 24-pixel rows give 56 + 30 + 20 = 106, which also becomes
			// the opened height and the drag limit.
			if (this.SelectionOrientation == Orientation.Horizontal)
			{
				this.SelectionAreaHeight = pos + SelectionContainer.Location.Y + 20;
				SetPanelSize(this.SelectionAreaHeight);

			}

		}

		/// <summary>
		/// Reads and sets the split container's orientation; setting it also swaps button images
		/// and tooltip to match the new layout and places the filters again.
		/// </summary>
		protected Orientation SelectionOrientation
		{
			get { return ControlBaseContainer.Orientation; }
			set
			{
				if (value == Orientation.Horizontal)
				{
					this.ControlBaseContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;

					this.radButtonSelectionHV.Image = ((System.Drawing.Image) (this.Resources.GetObject("vertical.Image")));
					this.radButtonSelectionHV.ButtonElement.ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Show selections at side");
					this.radButtonShowSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("down.Image")));
					this.radButtonHideSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("up.Image")));
				}
				else
				{
					// A horizontal panel collapsed to 28 pixels or less is collapsed again after
					// the switch, through the hide handler, instead of opening at that size.
					var autoHide = false;
					if (this.SelectionPanel.SizeInfo.AbsoluteSize.Height <= 28)
						autoHide = true;

					this.ControlBaseContainer.Orientation = System.Windows.Forms.Orientation.Vertical;

					this.radButtonSelectionHV.Image = ((System.Drawing.Image) (this.Resources.GetObject("horizontal.Image")));
					this.radButtonSelectionHV.ButtonElement.ToolTipText = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("Show selections at top");
					this.radButtonShowSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("right.Image")));
					this.radButtonHideSelection.Image = ((System.Drawing.Image) (this.Resources.GetObject("left.Image")));

					if (autoHide)
						this.radButtonHideSelection_Click(this.radButtonHideSelection, null);

				}
				AdjustSelectionControls();
			}
		}

		/// <summary>
		/// Sets the selection panel's length along the split direction, width when vertical and
		/// height when horizontal, keeping the other dimension and recording it as the measured
		/// length.
		/// </summary>
		protected void SetPanelSize(int nSize)
		{
			if (this.SelectionOrientation == Orientation.Vertical)
			{
				Size size;

				Size value = new Size(nSize, 0);
				size = value;
				size.Height = this.SelectionPanel.SizeInfo.AbsoluteSize.Height;
				this.SelectionPanel.SizeInfo.AbsoluteSize = size;
				this.SelectionPanel.SizeInfo.MeasuredLength = nSize;
			}
			else
			{
				Size size;

				Size value = new Size(0, nSize);
				size = value;
				size.Width = this.SelectionPanel.SizeInfo.AbsoluteSize.Width;
				this.SelectionPanel.SizeInfo.AbsoluteSize = size;
				this.SelectionPanel.SizeInfo.MeasuredLength = nSize;
			}
		}

		/// <summary>
		/// Disposes components and timers, empties the SQL dictionaries, unregisters from Instances
		/// and detaches the static theme handler, which would otherwise keep this panel reachable
		/// through the static event.
		/// </summary>
		private void ReleaseResources()
		{
			if (components != null)
				components.Dispose();

			// Entries may be null; the conditional call skips them.
			foreach (var timerOwner in Timers.Values)
				((IDisposable)timerOwner)?.Dispose();

			Timers.Clear();
			SQLCommands.Clear();
			SQLConnections.Clear();
			Instances.Remove(this);
			// The selection and the action area each added the theme handler once.
			if (HasSelectionArea)
				Telerik.WinControls.ThemeResolutionService.ApplicationThemeChanged -= SelectionPanel_ThemeNameChanged;
			if (HasActionArea)
				Telerik.WinControls.ThemeResolutionService.ApplicationThemeChanged -= SelectionPanel_ThemeNameChanged;
		}

		/// <summary>
		/// Does its work once: saves the settings while the controls still exist, sets
		/// ControlDestroyed so later saves do nothing, runs the cleanup hook and, unless the base
		/// reports it is closing, removes each child panel opened through a link action and clears
		/// its ID and control.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (!ControlDestroyed)
			{
				save_local_settings();
				ControlDestroyed = true;
				CleanupDataControl();

				if (!infoCenterBase.is_closing)
				{
					foreach (InfoCenterLinkAction Current in LinkActions.Values)
					{
						if (!String.IsNullOrEmpty(Current.PanelID))
						{
							infoCenterBase.remove_panel(Current.PanelID);
							Current.PanelID = "";
							Current.Control = null;
						}
					}
				}
			}

			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Places the filters again after an application theme change, using the controls' new
		/// sizes.
		/// </summary>
		protected void SelectionPanel_ThemeNameChanged(object sender, ThemeChangedEventArgs e)
		{
			AdjustSelectionControls();
		}

		/// <summary>
		/// Cancels the built-in collapse and toggles instead: a vertical panel longer than 16
		/// shrinks to 16, otherwise it opens to SelectionAreaWidth; horizontally the limits are 28
		/// and SelectionAreaHeight. The selection panel is used when it exists, else the action
		/// panel.
		/// </summary>
		protected void ControlBaseContainer_PanelCollapsing(object sender, RadSplitContainer.PanelCollapsingEventArgs e)
		{
			e.Cancel = true;

			SplitPanel panel = SelectionPanel ?? ActionPanel;


			if (this.SelectionOrientation == Orientation.Vertical)
			{
				Size size;

				var value = panel.SizeInfo.MeasuredLength > 16 ? 16 : SelectionAreaWidth;


				size = new Size(value, 0);
				size.Height = panel.SizeInfo.AbsoluteSize.Height;
				panel.SizeInfo.AbsoluteSize = size;
				panel.SizeInfo.MeasuredLength = value;

			}
			else
			{
				Size size;

				var value = panel.SizeInfo.MeasuredLength > 28 ? 28 : SelectionAreaHeight;


				size = new Size(0, value);
				size.Width = panel.SizeInfo.AbsoluteSize.Width;
				panel.SizeInfo.AbsoluteSize = size;
				panel.SizeInfo.MeasuredLength = value;

			}
		}

		/// <summary>
		/// Clamps a dragged panel between the collapsed size and the configured size and leaves
		/// lengths in between alone. Example with SelectionAreaWidth 200 in vertical layout: 250
		/// becomes 200, 10 becomes 16, and 120 keeps panelsize at -1, so the method returns without
		/// change.
		/// </summary>
		protected void ControlBaseContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			SplitPanel panel = SelectionPanel ?? ActionPanel;

			int panelsize = -1;

			var size = new Size(0, 0);

			if (this.SelectionOrientation == Orientation.Vertical)
			{
				panelsize = panel.SizeInfo.MeasuredLength < 16 ? 16 : panelsize;
				panelsize = panel.SizeInfo.MeasuredLength > SelectionAreaWidth ? SelectionAreaWidth : panelsize;
				size.Width = panelsize;
				size.Height = panel.SizeInfo.AbsoluteSize.Height;
			}
			else
			{
				panelsize = panel.SizeInfo.MeasuredLength < 28 ? 28 : panelsize;
				panelsize = panel.SizeInfo.MeasuredLength > SelectionAreaHeight ? SelectionAreaHeight : panelsize;
				size.Height = panelsize;
				size.Width = panel.SizeInfo.AbsoluteSize.Width;
			}

			if (panelsize == -1) return;

			panel.SizeInfo.AbsoluteSize = size;
			panel.SizeInfo.MeasuredLength = panelsize;
		}

		/// <summary>
		/// Opens the selection panel to its configured width or height and returns focus to the
		/// panel.
		/// </summary>
		protected void radButtonShowSelection_Click(object sender, EventArgs e)
		{
			if (this.SelectionOrientation == Orientation.Vertical)
			{
				Size size;
				int value = SelectionAreaWidth;
				size = new Size(value, 0);
				size.Height = this.SelectionPanel.SizeInfo.AbsoluteSize.Height;
				this.SelectionPanel.SizeInfo.AbsoluteSize = size;
				this.SelectionPanel.SizeInfo.MeasuredLength = value;
			}
			else
			{
				Size size;
				int value = SelectionAreaHeight;
				size = new Size(0, value);
				size.Width = this.SelectionPanel.SizeInfo.AbsoluteSize.Width;
				this.SelectionPanel.SizeInfo.AbsoluteSize = size;
				this.SelectionPanel.SizeInfo.MeasuredLength = value;
			}
			SetPanelFocus();
		}

		/// <summary>
		/// Collapses to 16 pixels wide in vertical layout or 28 high in horizontal layout, the
		/// sizes IsSelectionVisible treats as hidden.
		/// </summary>
		protected void radButtonHideSelection_Click(object sender, EventArgs e)
		{
			if (this.SelectionOrientation == Orientation.Vertical)
			{
				Size size;
				int value = 16;
				size = new Size(value, 0);
				size.Height = this.SelectionPanel.SizeInfo.AbsoluteSize.Height;
				this.SelectionPanel.SizeInfo.AbsoluteSize = size;
				this.SelectionPanel.SizeInfo.MeasuredLength = value;
			}
			else
			{
				Size size;
				int value = 28;
				size = new Size(0, value);
				size.Width = this.SelectionPanel.SizeInfo.AbsoluteSize.Width;
				this.SelectionPanel.SizeInfo.AbsoluteSize = size;
				this.SelectionPanel.SizeInfo.MeasuredLength = value;
			}
		}

		protected void radButtonSelectionHV_Click(object sender, EventArgs e)
		{
			if (this.SelectionOrientation == Orientation.Vertical)
			{
				this.SelectionOrientation = Orientation.Horizontal;
			}
			else
			{
				this.SelectionOrientation = Orientation.Vertical;
			}
		}

		protected void radButtonClearSelection_Click(object sender, EventArgs e)
		{
			ResetSelection();
		}

		protected void radButtonProcessSelection_Click(object sender, EventArgs e)
		{
			ProcessSelection();
		}

		/// <summary>
		/// Moves focus itself on Tab: Shift+Tab goes backward, other Tab presses forward, skipping
		/// controls without TabStop; a masked edit element is mapped to the control hosting its
		/// text box. When a forward Tab lands on a control with TabIndex 0 the selection is
		/// processed, and the key is marked handled so the default Tab handling does not move focus
		/// again.
		/// </summary>
		protected void sel_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				System.Windows.Forms.Control parent = sender as System.Windows.Forms.Control;
				if (parent == null)
				{
					RadMaskedEditBoxElement orgSender = sender as RadMaskedEditBoxElement;
					if (orgSender != null && orgSender.TextBoxItem != null && orgSender.TextBoxItem.TextBoxControl != null && orgSender.TextBoxItem.TextBoxControl.Parent != null)
					{
						parent = orgSender.TextBoxItem.TextBoxControl.Parent;
					}
					else
						return;
				}

				do
				{
					// Only Shift alone counts as backward; Ctrl+Shift+Tab moves forward.
					byte forward = (e.Modifiers == Keys.Shift) ? (byte) 0 : (byte) 1; // Anhand des Shift-Key-Inputs die Richtung festlegen

					parent = ControlHelper.GetNextControl<System.Windows.Forms.Control>(parent.Parent, parent, false, forward != 0, true);
					if (parent == null)
						break;

					if (!parent.TabStop)
						continue;

					parent.Select();
					parent.Focus();

					if (parent.TabIndex == 0 && e.Modifiers != Keys.Shift)
						ProcessSelection();

					break;
				} while (true);

				e.Handled = true;
			}
		}

		protected void sel_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Tab (9) is swallowed because sel_KeyDown already moved focus; Enter (13) checks the
			// sending control's input and then processes the selection.
			if (e.KeyChar == 9)
			{
				e.Handled = true;
				return;
			}

			if (e.KeyChar == 13)
			{
				e.Handled = true;
				CheckSelection(sender as System.Windows.Forms.Control);
				ProcessSelection();
			}
		}

		/// <summary>
		/// Checks the input of the control that lost focus, with the same masked-edit mapping as
		/// sel_KeyDown.
		/// </summary>
		protected void sel_LostFocus(object sender, EventArgs e)
		{
			System.Windows.Forms.Control control = sender as System.Windows.Forms.Control;
			if (control == null)
			{
				var orgSender = sender as RadMaskedEditBoxElement;
				if (orgSender != null && orgSender.TextBoxItem != null && orgSender.TextBoxItem.TextBoxControl != null && orgSender.TextBoxItem.TextBoxControl.Parent != null)
				{
					control = orgSender.TextBoxItem.TextBoxControl.Parent;
				}
				else
					return;
			}

			CheckSelection(control);
		}

		/// <summary>
		/// Exports the selection to the base before running the script, then closes the connection;
		/// a failed script is reported and refreshes nothing.
		/// </summary>
		protected void OnClickButtonActionButton(object sender, EventArgs e)
		{
			// Tag carries the ScriptWithConnection built by add_Control, so every click of this
			// button reuses the same connection object, opening it only when closed.
			var button = (RadButton) sender;

			set_GV_IC_selection_xml();

			var scriptWithConnection = (ScriptWithConnection) button.Tag;

			try
			{
				if (scriptWithConnection.Connection.State == ConnectionState.Closed)
					scriptWithConnection.Connection.Open();

				using (var cmd = scriptWithConnection.Connection.CreateCommand())
				{
					cmd.CommandText = prepare_sqlscript(scriptWithConnection.Script);
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				scriptWithConnection.Connection.Close();
				ProcessException(ex, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on action!"), 0x10000003);
				return;
			}
			scriptWithConnection.Connection.Close();

			refresh_data_after_button_press();
		}

		/// <summary>
		/// Publishes the text under the control's Name as a global on every change.
		/// </summary>
		protected void OnTextChanged(object sender, EventArgs e)
		{
			RadTextBox mysender = sender as RadTextBox;
			infoCenterBase.set_gv(mysender.Name, mysender.Text);
		}

		/// <summary>
		/// Publishes two globals, NAME_INDEX with the index and NAME_ITEM with the item text; e.g.
		/// a list named COLOR with its third item chosen gives COLOR_INDEX 2.
		/// </summary>
		protected void OnSelectedIndexChangedDropDownActionButton(object sender, PositionChangedEventArgs e)
		{
			RadDropDownList mysender = sender as RadDropDownList;
			String pattern = "_INDEX";
			String suffix = "_ITEM";
			infoCenterBase.set_gv(mysender.Name + pattern, Convert.ToString(mysender.SelectedIndex));
			infoCenterBase.set_gv(mysender.Name + suffix, mysender.SelectedItem.Text);
		}

		/// <summary>
		/// Radio buttons here, and check boxes below, publish 1 or 0 under their Name.
		/// </summary>
		protected void OnCheckStateChangedRadioButtonActionButton(object sender, EventArgs e)
		{
			RadRadioButton mysender = sender as RadRadioButton;
			infoCenterBase.set_gv(mysender.Name, ConvertBool(mysender.IsChecked));
		}

		protected void OnCheckStateChanged(object sender, EventArgs e)
		{
			RadCheckBox mysender = sender as RadCheckBox;
			infoCenterBase.set_gv(mysender.Name, ConvertBool(mysender.IsChecked));
		}

		protected String ConvertBool(bool b)
		{
			if (b)
				return "1";
			else
				return "0";
		}

		/// <summary>
		/// The menu item's Name is the link-action key TYPE::NAME; an unnamed item does nothing.
		/// </summary>
		protected void menuLinkAction(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(((RadMenuItem) sender).Name))
				return;

			ShowLinkAction(((RadMenuItem) sender).Name);
		}

		protected void menuPrint(object sender, EventArgs e)
		{
			Print();
		}

		protected void menuCreateDoc(object sender, EventArgs e)
		{
			CreateDoc();
		}

		protected void menuMailDoc(object sender, EventArgs e)
		{
			MailDoc();
		}

		protected void menuMailDocAttached(object sender, EventArgs e)
		{
			MailDocAttached();
		}

		protected void menuClipboard(object sender, EventArgs e)
		{
			Clipboard();
		}

		protected void menuOpenXLSX(object sender, EventArgs e)
		{
			OpenXLSX();
		}

		/// <summary>
		/// The menu item's Name is the export name passed to Export; an unnamed item does nothing.
		/// </summary>
		protected void menuExportInd(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(((RadMenuItem) sender).Name))
				return;

			Export(((RadMenuItem) sender).Name);
		}

		protected void menuExportPDF(object sender, EventArgs e)
		{
			ExportPDF();
		}

		protected void menuExportXLSX(object sender, EventArgs e)
		{
			ExportXLSX();
		}

		protected void menuExportXML(object sender, EventArgs e)
		{
			ExportXML();
		}

		protected void menuExportCSV(object sender, EventArgs e)
		{
			ExportCSV();
		}

		protected void menuExportHTML(object sender, EventArgs e)
		{
			ExportHTML();
		}

		protected void menuSettingsSave(object sender, EventArgs e)
		{
			SettingsSave();
		}

		protected void menuSettingsLoad(object sender, EventArgs e)
		{
			SettingsLoad();
		}

		/// <summary>
		/// Refreshes through the base without setting ManualRefresh, unlike ProcessSelection.
		/// </summary>
		protected void menuRefreshData(object sender, EventArgs e)
		{
			infoCenterBase.refresh_current_panel();
		}

		/// <summary>
		/// Needs set_HelpAction to have run; otherwise m_HelpAction is null and this throws.
		/// </summary>
		protected void menuLoadHelp(object sender, EventArgs e)
		{
			var help = m_HelpAction;
			var type = help.ActionType;
			var name = help.ActionName;
			infoCenterBase.OpenHelp(type, name);
		}

		/// <summary>
		/// Pairs a new OLE DB connection, not yet opened, with its script; callers open it when
		/// they run the script.
		/// </summary>
		protected ScriptWithConnection GetScriptWithConnectionStruct(String connection, String script)
		{
			ScriptWithConnection scriptWithConnection = new ScriptWithConnection();

			var dbConnection = new OleDbConnection(connection);
			scriptWithConnection.Connection = dbConnection;
			if (dbConnection.State != ConnectionState.Closed)
				scriptWithConnection.Connection.Close();

			scriptWithConnection.Script = script;
			return scriptWithConnection;
		}

		protected virtual void prepare_control_custom()
		{
		}

		protected virtual bool can_drag(DataRowView dataRowView)
		{
			return true;
		}

		/// <summary>
		/// Runs the prepared script and reads its first row: true when the first column's text is
		/// 1, with the second column, if present, returned as the reason, else null. The connection
		/// is opened if closed and closed in finally; an empty result throws on read[0], and the
		/// exception propagates after closing.
		/// </summary>
		protected bool boolSelect(ScriptWithConnection scriptWithConnection, out String reason)
		{
			if (scriptWithConnection.Connection.State == ConnectionState.Closed)
				scriptWithConnection.Connection.Open();

			String result;

			var cmd = scriptWithConnection.Connection.CreateCommand();
			try
			{
				cmd.CommandText = prepare_sqlscript(scriptWithConnection.Script);
				using (var read = cmd.ExecuteReader())
				{
					read.Read();

					object resultOne = read[0];

					if (read.FieldCount > 1)
						result = read[1].ToString();
					else
						result = null;

					reason = result;

					var trueValue = "1";

					bool res = (resultOne.ToString() == trueValue);

					return res;
				}
			}
			finally
			{
				scriptWithConnection.Connection.Close();
			}
		}

		protected virtual int query_selection_values__custom(ref XmlDocument xmlDoc, XmlElement xmlParentElement)
		{
			return 0;
		}

		protected virtual int query_selection_values__custom(String[] aFields, ref XmlDocument xmlDoc, XmlElement xmlParentElement)
		{
			return 0;
		}

		/// <summary>
		/// When disposing, releases this panel's resources first and calls the base in finally, so
		/// a failure in ReleaseResources still disposes the control; the non-disposing path skips
		/// ReleaseResources.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			else
				base.Dispose(false);
		}
	}
}
