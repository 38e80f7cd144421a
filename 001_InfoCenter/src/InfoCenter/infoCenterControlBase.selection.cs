using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace InfoCenter
{
	/// <summary>
	/// Selection area (controls, values, reset, saved layout), the selection XML and link actions.
	/// </summary>
	public partial class InfoCenterControlBase
	{
		// Layout read by LoadSelectionSettings before the selection area exists; applied when it
		// is built.
		private int m_nSavedSelectionPanelSize = -1;
		private String m_strSavedSelectionOrientation;

		/// <summary>
		/// Opens the link action stored under "TYPE::NAME". An ACTION whose panel is still open is
		/// refreshed; otherwise the hidden action opens a new panel linked to this one, whose name
		/// becomes the PanelID. Other types run their IMA script or start the hidden action.
		/// </summary>
		public virtual void ShowLinkAction(String strKey)
		{
			InfoCenterLinkAction action;
			if (!LinkActions.TryGetValue(strKey, out action))
				return;

			if (action.Type != "ACTION")
			{
				if (!String.IsNullOrEmpty(action.IMAScript))
					infoCenterBase.execute_ima_script(action.IMAScript);
				else
					infoCenterBase.start_hidden_action(action.Name, this);
				return;
			}

			if (!String.IsNullOrEmpty(action.PanelID) && infoCenterBase.is_window_existing(action.PanelID))
			{
				UpdateLinkAction(strKey);
				return;
			}

			var control = infoCenterBase.start_hidden_action(action.Name, this);
			if (control == null)
				return;

			control.InfoCenterLinkParent = this;
			action.Control = control;
			action.PanelID = control.Name;
		}

		/// <summary>
		/// Sets every selection back to its preset values and forgets the loaded user values.
		/// </summary>
		public virtual void ResetSelection()
		{
			foreach (var selection in Selections.Values)
			{
				selection.InitValue1 = null;
				selection.InitValue2 = null;
				SetSelectionValues(selection, selection.PresetValue1, selection.PresetValue2);
			}
		}

		/// <summary>
		/// Normalises the text of a selection input to its format: "D" becomes dd.MM.yyyy (e.g.
		/// "1.2.24" gives "01.02.2024"), "N" a number with a decimal comma; other text is trimmed.
		/// Text that does not parse is left as typed.
		/// </summary>
		public virtual void CheckSelection(Control control)
		{
			if (control == null || control is RadCheckBox)
				return;

			foreach (var selection in Selections.Values)
			{
				if (selection.Control1 != control && selection.Control2 != control)
					continue;

				String format = (selection.Format ?? "").ToUpper();
				String text = control.Text.Trim();
				CultureInfo culture = CultureInfo.GetCultureInfo("de-DE");

				if (text.Length > 0 && format == "D")
				{
					DateTime date;
					String[] formats = { "d.M.yyyy", "d.M.yy", "d.M.", "d.M", "ddMMyyyy", "ddMMyy" };
					if (DateTime.TryParseExact(text, formats, culture, DateTimeStyles.None, out date))
						text = date.ToString("dd.MM.yyyy", culture);
				}
				else if (text.Length > 0 && format.StartsWith("N"))
				{
					decimal number;
					int digits;
					if (decimal.TryParse(text.Replace('.', ','), NumberStyles.Number, culture, out number))
						text = int.TryParse(format.Substring(1), out digits) ? number.ToString("F" + digits, culture) : number.ToString(culture);
				}

				control.Text = text;
				return;
			}
		}

		/// <summary>
		/// Publishes this panel's selection XML in the global variable GV_IC_selection_xml, e.g.
		/// for the script of an action button.
		/// </summary>
		public void set_GV_IC_selection_xml()
		{
			XmlDocument xmlDoc = new XmlDocument();
			query_selection_values(ref xmlDoc);
			infoCenterBase.set_gv("GV_IC_selection_xml", xmlDoc.OuterXml);
		}

		public virtual int query_selection_values(ref XmlDocument xmlDoc, XmlElement xmlParentElement)
		{
			XmlElement root = AppendSelectionValues(null, ref xmlDoc, xmlParentElement);
			return query_selection_values__custom(ref xmlDoc, root);
		}

		public virtual int query_selection_values(String[] aFields, ref XmlDocument xmlDoc, XmlElement xmlParentElement)
		{
			XmlElement root = AppendSelectionValues(aFields, ref xmlDoc, xmlParentElement);
			return query_selection_values__custom(aFields, ref xmlDoc, root);
		}

		/// <summary>
		/// Adds an element named by TryGetSelection_xmlRootName ("Selection" otherwise) under the
		/// parent, or under the document, with one Filter[@Name,@Placeholder,@Value1,@Value2] per
		/// selection; aFields (names, any case) restricts the selections when given.
		/// </summary>
		private XmlElement AppendSelectionValues(String[] aFields, ref XmlDocument xmlDoc, XmlElement xmlParentElement)
		{
			if (xmlDoc == null)
				xmlDoc = new XmlDocument();

			String strRootName = null;
			if (!TryGetSelection_xmlRootName(ref strRootName) || String.IsNullOrEmpty(strRootName))
				strRootName = "Selection";

			XmlElement root = xmlDoc.CreateElement(strRootName);
			root.SetAttribute("InfoCenterActionID", InfoCenterActionID);
			if (xmlParentElement != null)
				xmlParentElement.AppendChild(root);
			else if (xmlDoc.DocumentElement != null)
				xmlDoc.DocumentElement.AppendChild(root);
			else
				xmlDoc.AppendChild(root);

			foreach (var selection in Selections.Values)
			{
				if (aFields != null && Array.FindIndex(aFields, f => String.Equals(f, selection.Name, StringComparison.OrdinalIgnoreCase)) < 0)
					continue;

				XmlElement filterNode = xmlDoc.CreateElement("Filter");
				filterNode.SetAttribute("Name", selection.Name);
				filterNode.SetAttribute("Placeholder", selection.SQLPlaceholder);
				filterNode.SetAttribute("Value1", SelFieldValue(selection.Name));
				filterNode.SetAttribute("Value2", SelFieldMaxValue(selection.Name));
				root.AppendChild(filterNode);
			}

			return root;
		}

		/// <summary>
		/// Reads what SaveSelectionSettings writes: the filter values (only for selections that
		/// save their value and still have the saved format) and the area's size and orientation.
		/// </summary>
		public virtual void LoadSelectionSettings(XmlElement xmlNode)
		{
			var areaNode = xmlNode.SelectSingleNode("./SelectionArea") as XmlElement;
			if (areaNode == null)
				return;

			if (!int.TryParse(areaNode.GetAttribute("PanelSize"), out m_nSavedSelectionPanelSize))
				m_nSavedSelectionPanelSize = -1;
			m_strSavedSelectionOrientation = areaNode.GetAttribute("Orientation");

			foreach (XmlElement filterNode in areaNode.SelectNodes("Filter"))
			{
				InfoCenterSelection selection;
				if (!Selections.TryGetValue(filterNode.GetAttribute("Name").ToUpper(), out selection) || !selection.SaveValue)
					continue;
				if (filterNode.GetAttribute("Format") != (selection.Format ?? ""))
					continue;

				// Applied when the area is built, so a refresh keeps what the user typed.
				selection.InitValue1 = filterNode.GetAttribute("Value1");
				selection.InitValue2 = filterNode.GetAttribute("Value2");
			}

			if (HasSelectionArea)
				ApplySavedSelectionLayout();
		}

		private void ApplySavedSelectionLayout()
		{
			if (m_strSavedSelectionOrientation == "horizontal" && SelectionOrientation != Orientation.Horizontal)
				SelectionOrientation = Orientation.Horizontal;
			else if (m_strSavedSelectionOrientation == "vertical" && SelectionOrientation != Orientation.Vertical)
				SelectionOrientation = Orientation.Vertical;

			if (m_nSavedSelectionPanelSize > 0)
				SetPanelSize(m_nSavedSelectionPanelSize);

			m_strSavedSelectionOrientation = null;
			m_nSavedSelectionPanelSize = -1;
		}

		/// <summary>
		/// Creates a label and the input controls for each visible selection: a check box for
		/// CHECKBOX, "from"/"to" text boxes for RANGEFILTER and one text box otherwise. They start
		/// with the loaded user values or the presets, are numbered for the Tab cycle and run the
		/// selection on Enter.
		/// </summary>
		protected virtual void AddSelectionContols()
		{
			int nTabIndex = 0;

			foreach (var selection in Selections.Values)
			{
				if (selection == null || !selection.Visible)
					continue;

				selection.Label = new RadLabel();
				selection.Label.Text = String.IsNullOrEmpty(selection.Text) ? selection.Name : selection.Text;
				selection.Label.AutoSize = false;
				SelectionContainer.PanelContainer.Controls.Add(selection.Label);

				if (selection.Type == "CHECKBOX")
					selection.Control1 = new RadCheckBox();
				else
					selection.Control1 = new RadTextBox();
				AddSelectionInput(selection.Control1, ref nTabIndex);

				if (selection.Type == "RANGEFILTER")
				{
					selection.LabelControl1 = new RadLabel();
					selection.LabelControl1.Text = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("From");
					SelectionContainer.PanelContainer.Controls.Add(selection.LabelControl1);

					selection.LabelControl2 = new RadLabel();
					selection.LabelControl2.Text = CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider.GetLocalizedString("To");
					SelectionContainer.PanelContainer.Controls.Add(selection.LabelControl2);

					selection.Control2 = new RadTextBox();
					AddSelectionInput(selection.Control2, ref nTabIndex);
				}

				SetSelectionValues(selection, selection.InitValue1 ?? selection.PresetValue1, selection.InitValue2 ?? selection.PresetValue2);
			}

			ApplySavedSelectionLayout();
		}

		private void AddSelectionInput(RadControl control, ref int nTabIndex)
		{
			control.TabStop = true;
			control.TabIndex = nTabIndex++;
			control.KeyDown += sel_KeyDown;
			control.KeyPress += sel_KeyPress;
			control.LostFocus += sel_LostFocus;
			SelectionContainer.PanelContainer.Controls.Add(control);
		}

		private static void SetSelectionValues(InfoCenterSelection selection, String strValue1, String strValue2)
		{
			if (selection.Control1 == null)
				return;

			if (selection.Type == "CHECKBOX")
				((RadCheckBox) selection.Control1).ToggleState = (strValue1 == "1") ? ToggleState.On : ToggleState.Off;
			else
				selection.Control1.Text = strValue1 ?? "";

			if (selection.Control2 != null)
				selection.Control2.Text = strValue2 ?? "";
		}

		/// <summary>
		/// Gives the focus back to the panel's data control.
		/// </summary>
		public virtual void SetPanelFocus()
		{
			if (m_DataControl != null && m_DataControl.CanFocus)
				m_DataControl.Focus();
			else if (CanFocus)
				Focus();
		}
	}
}
