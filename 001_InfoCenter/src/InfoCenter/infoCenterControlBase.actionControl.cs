/*
 * Wraps Telerik input controls so a panel's action area can treat text boxes, drop-down lists,
 * check boxes, radio buttons and buttons alike through iActionControl. add_Control builds one per
 * configured action, calls set_Label and adds whatever get_controls returns to a flow panel.
 * Properties arrive through set_property, and UpdatePreset turns the stored preset, after macro
 * expansion by the shared InfoCenterBase, into the control's value. A panel that links a control
 * becomes its link parent through SetLinkParent, and that panel's UpdateLinkControls later calls
 * UpdatePreset again.
 */
using System;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace InfoCenter
{
	public partial class InfoCenterControlBase
	{
		public partial interface iActionControl : iLinkControl
		{
			/// <summary>
			/// Property key that set_property recognizes; keys are upper-cased first, so preset or
			/// Preset also match.
			/// </summary>
			const String PRESET = "PRESET";
			int set_property(String strKey, String strValue);

			int UpdatePreset();

			int SetLinkParent(InfoCenterControlBase InfoCenterLinkParent);

			int set_Label(String text, System.Drawing.Image image);

			/// <summary>
			/// Controls to place in the flow panel, in the order they should appear.
			/// </summary>
			System.Windows.Forms.Control[] get_controls();
		}

		public class ActionControlTextBox : RadTextBox, iActionControl
		{
			/// <summary>
			/// Separate label built by set_Label and returned before the text box by get_controls.
			/// </summary>
			protected RadLabel m_Label;
			/// <summary>
			/// Raw preset text; macros are expanded each time UpdatePreset runs, so link values are
			/// read at that moment rather than when the preset is set.
			/// </summary>
			protected String Preset;
			protected readonly InfoCenterBase infoCenterBase;

			/// <summary>
			/// Set by SetLinkParent when a panel links this control; ParentLinkValue reads field
			/// values from it.
			/// </summary>
			protected InfoCenterControlBase InfoCenterLinkParent { get; set; }

			/// <summary>
			/// If an assignment in the try throws, ok stays false and the half-built control is
			/// disposed before the exception leaves; the other action controls repeat this pattern.
			/// </summary>
			public ActionControlTextBox(InfoCenterBase infoCenterBase)
			{
				bool ok = false;
				try
				{
					this.infoCenterBase = infoCenterBase;

					ok = true;
				}
				finally
				{
					if (!ok)
						base.Dispose(true);
				}
			}

			/// <summary>
			/// Only PRESET is handled, and it is stored and applied at once; other keys are
			/// accepted and change nothing, and a null key throws.
			/// </summary>
			public virtual int set_property(String strKey, String strValue)
			{
				strKey = strKey.ToUpper();
				if (iActionControl.PRESET == strKey)
				{
					Preset = strValue;
					UpdatePreset();
				}
				return 0;
			}

			public virtual int UpdatePreset()
			{
				// The expanded preset replaces whatever text the box held.
				this.Text = infoCenterBase.do_macros(Preset);
				return 0;
			}

			public virtual int SetLinkParent(InfoCenterControlBase infoCenterLinkParent)
			{
				InfoCenterLinkParent = infoCenterLinkParent;
				return 0;
			}

			public virtual String ParentLinkValue(String strFieldName)
			{
				return iActionControl.ParentLinkValue(InfoCenterLinkParent, strFieldName);
			}

			public virtual int set_Label(String text, System.Drawing.Image image)
			{
				m_Label = iActionControl.CreateLabel(text, image);
				return 0;
			}

			public virtual System.Windows.Forms.Control[] get_controls()
			{
				return new System.Windows.Forms.Control[] {this.m_Label, this};
			}
		}

		public partial class ActionControlDropDownList : RadDropDownList, iActionControl
		{
			protected const String PRESET_INDEX = "PRESET_INDEX";
			protected const String PRESET_VALUE = "PRESET_VALUE";
			protected const String PRESET_TEXT  = "PRESET_TEXT";

			protected ValueType Preset;
			protected readonly InfoCenterBase infoCenterBase;

			protected InfoCenterControlBase InfoCenterLinkParent { get; set; }

			protected RadLabel m_Label;

			/// <summary>
			/// Reapplies the preset each time the binding context changes, which happens once the
			/// list is placed on a parent.
			/// </summary>
			protected override void OnBindingContextChanged(EventArgs e)
			{
				base.OnBindingContextChanged(e);
				UpdatePreset();
			}

			public ActionControlDropDownList(InfoCenterBase infoCenterBase)
			{
				bool ok = false;
				try
				{
					// DropDownList style lets the user pick items but not type free text.
					this.DropDownStyle = RadDropDownStyle.DropDownList;
					this.infoCenterBase = infoCenterBase;

					ok = true;
				}
				finally
				{
					if (!ok)
						base.Dispose(true);
				}

			}

			public virtual int SetLinkParent(InfoCenterControlBase infoCenterLinkParent)
			{
				InfoCenterLinkParent = infoCenterLinkParent;
				return 0;
			}

			public virtual String ParentLinkValue(String strFieldName)
			{
				return iActionControl.ParentLinkValue(InfoCenterLinkParent, strFieldName);
			}

			public virtual int set_Label(String text, System.Drawing.Image image)
			{
				m_Label = iActionControl.CreateLabel(text, image);
				return 0;
			}

			public virtual System.Windows.Forms.Control[] get_controls()
			{
				return new System.Windows.Forms.Control[] {this.m_Label, this};
			}
		}

		public class ActionControlCheckBox : RadCheckBox, iActionControl
		{
			protected String Preset;
			protected readonly InfoCenterBase infoCenterBase;

			protected InfoCenterControlBase InfoCenterLinkParent { get; set; }

			public ActionControlCheckBox(InfoCenterBase infoCenterBase)
			{
				bool ok = false;
				try
				{
					this.infoCenterBase = infoCenterBase;

					ok = true;
				}
				finally
				{
					if (!ok)
						base.Dispose(true);
				}
			}

			/// <summary>
			/// Like the text box, stores PRESET and applies it at once.
			/// </summary>
			public virtual int set_property(String strKey, String strValue)
			{
				strKey = strKey.ToUpper();
				if (iActionControl.PRESET == strKey)
				{
					Preset = strValue;
					UpdatePreset();
				}
				return 0;
			}

			public virtual int UpdatePreset()
			{
				String trueValue = "1";
				// Checked only when the expanded preset is exactly 1; anything else, including
				// empty or 0, unchecks the box.
				this.IsChecked = (infoCenterBase.do_macros(Preset) == trueValue);
				return 0;
			}

			public virtual int SetLinkParent(InfoCenterControlBase infoCenterLinkParent)
			{
				InfoCenterLinkParent = infoCenterLinkParent;
				return 0;
			}

			public virtual String ParentLinkValue(String strFieldName)
			{
				return iActionControl.ParentLinkValue(InfoCenterLinkParent, strFieldName);
			}

			/// <summary>
			/// Text and image are drawn on the check box itself, image before text, so get_controls
			/// returns only the control.
			/// </summary>
			public virtual int set_Label(String text, System.Drawing.Image image)
			{
				return iActionControl.SetLabel(this, text, image, System.Windows.Forms.TextImageRelation.ImageBeforeText);
			}

			public virtual System.Windows.Forms.Control[] get_controls()
			{
				return new System.Windows.Forms.Control[] {this};
			}

		}

		public class ActionControlRadioButton : RadRadioButton, iActionControl
		{
			protected String Preset;
			protected readonly InfoCenterBase infoCenterBase;

			protected InfoCenterControlBase InfoCenterLinkParent { get; set; }

			public ActionControlRadioButton(InfoCenterBase infoCenterBase)
			{
				bool ok = false;
				try
				{
					this.infoCenterBase = infoCenterBase;

					ok = true;
				}
				finally
				{
					if (!ok)
						base.Dispose(true);
				}
			}

			/// <summary>
			/// Unlike the check box, the radio button stores the preset without applying it; it
			/// takes effect on the next UpdatePreset, such as the one UpdateLinkControls runs.
			/// </summary>
			public virtual int set_property(String strKey, String strValue)
			{
				strKey = strKey.ToUpper();
				if (iActionControl.PRESET == strKey)
				{
					Preset = strValue;
				}
				return 0;
			}

			public virtual int UpdatePreset()
			{
				String trueValue = "1";
				this.IsChecked = (infoCenterBase.do_macros(Preset) == trueValue);
				return 0;
			}

			public virtual int SetLinkParent(InfoCenterControlBase infoCenterLinkParent)
			{
				InfoCenterLinkParent = infoCenterLinkParent;
				return 0;
			}

			public virtual String ParentLinkValue(String strFieldName)
			{
				return iActionControl.ParentLinkValue(InfoCenterLinkParent, strFieldName);
			}

			public virtual int set_Label(String text, System.Drawing.Image image)
			{
				return iActionControl.SetLabel(this, text, image, System.Windows.Forms.TextImageRelation.ImageBeforeText);
			}

			public virtual System.Windows.Forms.Control[] get_controls()
			{
				return new System.Windows.Forms.Control[] {this};
			}
		}


		/// <summary>
		/// Has no preset and no link parent: the base argument is not kept, set_property and
		/// UpdatePreset change nothing, and ParentLinkValue asks with a null parent.
		/// </summary>
		public class ActionControlButton : RadButton, iActionControl
		{
			public ActionControlButton(InfoCenterBase infoCenterBase) : this()
			{
			}

			public ActionControlButton()
			{
			}

			public virtual int set_property(String strKey, String strValue)
			{
				strKey.ToUpper();
				return 0;
			}

			public virtual int UpdatePreset()
			{
				return 0;
			}

			public virtual int SetLinkParent(InfoCenterControlBase infoCenterLinkParent)
			{
				return 0;
			}

			public virtual String ParentLinkValue(String strFieldName)
			{
				return iActionControl.ParentLinkValue(null, strFieldName);
			}

			public virtual int set_Label(String text, System.Drawing.Image image)
			{
				// Text and image overlay each other on the button face.
				return iActionControl.SetLabel(this, text, image, System.Windows.Forms.TextImageRelation.Overlay);
			}

			public virtual System.Windows.Forms.Control[] get_controls()
			{
				return new System.Windows.Forms.Control[] {this};
			}
		}
	}
}
