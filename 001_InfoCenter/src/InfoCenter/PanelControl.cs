/*
 * Lays out several child InfoCenter controls in nested split containers and connects them so that
 * actions in one panel update the others. AddDataControl registers children by their uppercased
 * action ID and keeps their order. set_property collects per-element orientations, link actions
 * and link controls. prepare_control_custom then builds the layout and the wiring in
 * InitializeControls before preparing each child, so all registrations must come first. At run
 * time OnUpdatingLinkAction refreshes the panels linked to the panel that raised the event, and a
 * drag-and-drop update is passed on to every other panel. Refresh, fill, selection queries and
 * action-control lookups are forwarded to the children.
 */
#pragma warning disable format
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Orientation = System.Windows.Forms.Orientation;

namespace InfoCenter
{
	public class PanelControl : InfoCenterControlBase
	{
		/// <summary>
		/// The outermost container, exposed as DataControl; every nested container created in
		/// InitializeControls is added directly to it.
		/// </summary>
		private RadSplitContainer RootRadSplitContainer;

		/// <summary>
		/// Maps the uppercased action ID of a source panel to the uppercased action IDs of the
		/// panels that are refreshed when it raises UpdatingLinkAction.
		/// </summary>
		protected Dictionary<string, List<string>> InternalLinkActions;

		/// <summary>
		/// Maps a panel's action ID to the names of action controls that InitializeControls
		/// resolves and attaches to that panel with AddLinkControl.
		/// </summary>
		protected Dictionary<string, List<string>> PanelLinkControls;

		protected Dictionary<string, InfoCenterControlBase> m_PanelsDictionary;

		/// <summary>
		/// Panels without an entry here take the first panel's orientation.
		/// </summary>
		protected Dictionary<string, Orientation> m_Orientations;

		/// <summary>
		/// The order of AddDataControl calls is the order in which panels are placed in the layout.
		/// </summary>
		protected List<string> m_OrderedPanelNames;

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool TryGetSelection_xmlRootName(ref string strSelection_xmlRootName)
		{
			strSelection_xmlRootName = "MultiView";
			return true;
		}

		public PanelControl(InfoCenterBase _base)
			: base(_base)
		{
			RootRadSplitContainer = new RadSplitContainer();
			InternalLinkActions = new Dictionary<string, List<string>>();
			PanelLinkControls = new Dictionary<string, List<string>>();
			m_PanelsDictionary = new Dictionary<string, InfoCenterControlBase>();
			m_Orientations = new Dictionary<string, Orientation>();
			m_OrderedPanelNames = new List<string>();
			RootRadSplitContainer.Dock = DockStyle.Fill;
			DataControl = RootRadSplitContainer;
		}

		/// <summary>
		/// Unhooks only the panels that are keys in InternalLinkActions, which are the panels
		/// InitializeControls subscribed to.
		/// </summary>
		private void protected_Dispose(bool A_0)
		{
			InfoCenterControlBase value = null;
			foreach (string key in InternalLinkActions.Keys)
			{
				value = null;
				if (m_PanelsDictionary.TryGetValue(key, out value) && value != null)
				{
					value.UpdatingLinkAction -= OnUpdatingLinkAction;
					value.UpdatedAfter_DragAndDrop_Button -= OnUpdatedAfterDragAndDrop;
				}
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool refresh_data_after_button_press()
		{
			foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
			{
				value.refresh_data_after_button_press();
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool refresh_data()
		{
			foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
			{
				// Each child is refilled through fill rather than refresh_data; PanelControl.fill
				// calls refresh_data, so the two never call each other in a loop.
				value.fill();
			}
			GC.KeepAlive(this);
			return true;
		}

		public override int fill()
		{
			refresh_data();
			return 0;
		}

		protected override void prepare_control_custom()
		{
			// The layout and event wiring must exist before each child prepares itself.
			InitializeControls();
			foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
			{
				value.prepare_control();
			}
			GC.KeepAlive(this);
		}

		public override int set_property(string strElement, string strKey, string strValue)
		{
			List<string> value = null;
			List<string> value2 = null;
			value = null;
			strKey = strKey.ToUpper();
			// StartsWith lets numbered keys such as LINKACTION1 and LINKACTION2 add to the same
			// list; repeated values are kept as duplicates.
			if (strKey.StartsWith("LINKACTION"))
			{
				value2 = null;
				if (!InternalLinkActions.TryGetValue(strElement.ToUpper(), out value2))
				{
					value2 = new List<string>();
					InternalLinkActions.Add(strElement.ToUpper(), value2);
				}
				value2.Add(strValue.ToUpper());
			}
			if (strKey.StartsWith("LINKCONTROL"))
			{
				value = null;
				if (!PanelLinkControls.TryGetValue(strElement.ToUpper(), out value))
				{
					value = new List<string>();
					PanelLinkControls.Add(strElement.ToUpper(), value);
				}
				value.Add(strValue.ToUpper());
			}
			// Any value other than "HORIZONTAL" in any case gives Vertical; a second ORIENTATION
			// for the same element throws, because Dictionary.Add rejects duplicate keys.
			if (strKey == "ORIENTATION")
			{
				Orientation value3 = ((strValue.ToUpper() == "HORIZONTAL") ? Orientation.Horizontal : Orientation.Vertical);
				m_Orientations.Add(strElement.ToUpper(), value3);
			}
			GC.KeepAlive(this);
			return 0;
		}

		public void InitializeControls()
		{
			SplitPanel newSplitContainer = null;
			InfoCenterControlBase panel = null;
			Orientation value = Orientation.Horizontal;
			RadSplitContainer ParentSplitContainer = RootRadSplitContainer;
			// At least one panel must be registered, or indexing the first name throws; that
			// panel's orientation, or Vertical by default, sets the root container.
			if (!m_Orientations.TryGetValue(m_OrderedPanelNames[0], out value))
			{
				value = Orientation.Vertical;
			}
			RootRadSplitContainer.Orientation = value;
			for (int i = 0; i < m_OrderedPanelNames.Count; i++)
			{
				// value never changes inside the loop, so each panel is compared with the first
				// panel's orientation and not with the previous panel's.
				if (!m_Orientations.TryGetValue(m_OrderedPanelNames[i], out var value2))
				{
					value2 = value;
				}
				else if (value != value2)
				{
					// Each panel whose orientation differs gets a new container added to the root,
					// and later panels without an orientation go into it. For [V, H, none], panel
					// 0 goes into the root, and panels 1 and 2 share the new horizontal container.
					RadSplitContainer newSplitPanel = new RadSplitContainer();
					newSplitPanel.Dock = DockStyle.Fill;
					newSplitPanel.Orientation = ((value != Orientation.Vertical) ? Orientation.Vertical : Orientation.Horizontal);
					RootRadSplitContainer.Controls.Add(newSplitPanel);
					ParentSplitContainer = newSplitPanel;
				}
				panel = m_PanelsDictionary[m_OrderedPanelNames[i]];
				newSplitContainer = new SplitPanel();
				newSplitContainer.BeginInit();
				newSplitContainer.SuspendLayout();
				RadLabel label = new RadLabel();
				label.Text = panel.Title;
				label.Dock = DockStyle.Top;
				newSplitContainer.Controls.Add(label);
				// The title label is docked at the top of the same split panel, so the child is
				// padded by the label's height to keep its content uncovered.
				panel.DockPadding.Top = label.Height;
				newSplitContainer.Controls.Add(panel);
				newSplitContainer.Name = "DataControlPanel";
				newSplitContainer.Dock = DockStyle.Fill;
				// A zero minimum size lets a splitter shrink this panel all the way down.
				newSplitContainer.RootElement.MinSize = new Size(0, 0);
				newSplitContainer.TabStop = false;
				newSplitContainer.Parent = ParentSplitContainer;
				ParentSplitContainer.Controls.Add(newSplitContainer);
				newSplitContainer.EndInit();
				newSplitContainer.ResumeLayout(performLayout: false);
				List<string> value3 = null;
				// Only panels that have link targets subscribe; each target records this panel as
				// its InfoCenterLinkParent.
				if (InternalLinkActions.TryGetValue(panel.InfoCenterActionID.ToUpper(), out value3) && value3 != null)
				{
					panel.UpdatingLinkAction += OnUpdatingLinkAction;
					panel.UpdatedAfter_DragAndDrop_Button += OnUpdatedAfterDragAndDrop;
					InfoCenterControlBase value5 = null;
					foreach (string item in value3)
					{
						value5 = null;
						if (m_PanelsDictionary.TryGetValue(item, out value5) && value5 != null)
						{
							value5.InfoCenterLinkParent = panel;
						}
					}
				}
				List<string> value6 = null;
				if (!PanelLinkControls.TryGetValue(panel.InfoCenterActionID.ToUpper(), out value6) || value6 == null)
				{
					continue;
				}
				InfoCenterControlBase.iActionControl result = null;
				foreach (string item2 in value6)
				{
					// Names that resolve neither here nor in any child are skipped.
					if (TryGetActionControl(item2, ref result) && result != null)
					{
						panel.AddLinkControl(result);
					}
				}
			}
			Dock = DockStyle.Fill;
			Controls.Add(RootRadSplitContainer);
			GC.KeepAlive(this);
		}

		public void OnUpdatingLinkAction(object sender, EventArgs e)
		{
			InfoCenterControlBase value = null;
			List<string> value2 = null;
			InfoCenterControlBase infoCenterControlBase = sender as InfoCenterControlBase;
			value2 = null;
			if (InternalLinkActions.TryGetValue(infoCenterControlBase.InfoCenterActionID.ToUpper(), out value2))
			{
				foreach (string item in value2)
				{
					value = null;
					if (m_PanelsDictionary.TryGetValue(item, out value) && value != null)
					{
						// The current link control is set before each refresh_control call, so the
						// refresh sees which panel it is working for.
						infoCenterBase.m_currentLinkControl = value;
						value.ManualRefresh = true;
						infoCenterBase.refresh_control(value);
					}
				}
			}
			GC.KeepAlive(this);
		}

		public void OnUpdatedAfterDragAndDrop(InfoCenterControlBase sender, EventArgs e)
		{
			foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
			{
				// The sender is skipped; every other panel runs its custom update first and then
				// its link-action update.
				if (value != sender)
				{
					value.UpdateAfter_DragAndDrop_Button__custom();
					value.UpdateLinkActionsAfter_DragAndDrop_Button();
				}
			}
			GC.KeepAlive(this);
		}

		public override void AddDataControl(InfoCenterControlBase panel)
		{
			string text = panel.InfoCenterActionID.ToUpper();
			// Action IDs are uppercased first, so two children whose IDs differ only in case make
			// Dictionary.Add throw.
			m_PanelsDictionary.Add(text, panel);
			m_OrderedPanelNames.Add(text);
			GC.KeepAlive(this);
		}

		public override int query_control_id(string actionID, ref string strResult)
		{
			InfoCenterControlBase value = null;
			strResult = string.Empty;
			value = null;
			if (m_PanelsDictionary.TryGetValue(actionID.ToUpper(), out value))
			{
				// A registered child answers with its control Name; any other ID falls back to the
				// base lookup.
				strResult = value.Name;
				GC.KeepAlive(this);
				return 0;
			}
			return base.query_control_id(actionID, ref strResult);
		}

		protected override int query_selection_values__custom(string[] aFields, ref XmlDocument xmlDoc, XmlElement xmlRoot)
		{
			foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
			{
				// All children write their selection values into the same root element, under the
				// "MultiView" root name given above.
				value.query_selection_values(aFields, ref xmlDoc, xmlRoot);
			}
			GC.KeepAlive(this);
			return 0;
		}

		protected override int query_selection_values__custom(ref XmlDocument xmlDoc, XmlElement xmlRoot)
		{
			foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
			{
				value.query_selection_values(ref xmlDoc, xmlRoot);
			}
			GC.KeepAlive(this);
			return 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool TryGetActionControl(string name, ref InfoCenterControlBase.iActionControl result)
		{
			name = name.ToUpper();
			// This panel's own action controls are checked first, then each child in turn; the
			// first child that reports a match wins.
			if (!m_ActionControls.TryGetValue(name, out result))
			{
				foreach (InfoCenterControlBase value in m_PanelsDictionary.Values)
				{
					if (value.TryGetActionControl(name, ref result))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			return true;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool A_0)
		{
			if (A_0)
			{
				try
				{
					protected_Dispose(A_0);
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
#pragma warning restore format
