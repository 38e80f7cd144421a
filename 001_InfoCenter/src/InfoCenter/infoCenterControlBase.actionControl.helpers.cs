using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace InfoCenter
{
	public partial class InfoCenterControlBase
	{
		public partial interface iActionControl
		{
			/// <summary>
			/// The value of a field in the current row of the panel the control is linked to; ""
			/// without a linked panel.
			/// </summary>
			static String ParentLinkValue(InfoCenterControlBase parent, String strFieldName)
			{
				if (parent == null)
					return "";

				return parent.CurrentLinkValue(strFieldName);
			}

			/// <summary>
			/// The label shown above an input or drop-down action control.
			/// </summary>
			static RadLabel CreateLabel(String text, Image image)
			{
				var label = new RadLabel();
				label.Text = text;
				if (image != null)
					label.Image = image;
				return label;
			}

			/// <summary>
			/// Check boxes, radio buttons and buttons carry their label themselves.
			/// </summary>
			static int SetLabel(RadButtonBase control, String text, Image image, TextImageRelation relation)
			{
				control.Text = text;
				if (image != null)
				{
					control.Image = image;
					control.TextImageRelation = relation;
				}
				return 0;
			}
		}

		public partial class ActionControlDropDownList
		{
			/// <summary>
			/// PRESET_INDEX, PRESET_VALUE and PRESET_TEXT (PRESET counts as text) store the key and
			/// the raw value in Preset and apply it at once; macros in the value are expanded on
			/// each UpdatePreset.
			/// </summary>
			public virtual int set_property(String strKey, String strValue)
			{
				strKey = strKey.ToUpper();
				if (strKey == iActionControl.PRESET)
					strKey = PRESET_TEXT;

				if (strKey == PRESET_INDEX || strKey == PRESET_VALUE || strKey == PRESET_TEXT)
				{
					Preset = new KeyValuePair<String, String>(strKey, strValue);
					UpdatePreset();
				}
				return 0;
			}

			/// <summary>
			/// Selects the item at the preset index, or the first item whose value (column "Value"
			/// of the bound row, else the item's value) or text equals the preset. A preset that
			/// matches no item leaves the selection unchanged.
			/// </summary>
			public virtual int UpdatePreset()
			{
				if (!(Preset is KeyValuePair<String, String>) || infoCenterBase == null)
					return 0;

				var preset = (KeyValuePair<String, String>) Preset;
				String strValue = infoCenterBase.do_macros(preset.Value);
				int index = -1;

				if (preset.Key == PRESET_INDEX)
				{
					if (!int.TryParse(strValue, out index))
						index = -1;
				}
				else
				{
					for (int i = 0; i < Items.Count; i++)
					{
						String strItem;
						if (preset.Key == PRESET_TEXT)
							strItem = Items[i].Text;
						else if (Items[i].DataBoundItem is DataRowView && ((DataRowView) Items[i].DataBoundItem).Row.Table.Columns.Contains("Value"))
							strItem = Convert.ToString(((DataRowView) Items[i].DataBoundItem)["Value"]);
						else
							strItem = Convert.ToString(Items[i].Value);

						if (strItem == strValue)
						{
							index = i;
							break;
						}
					}
				}

				if (index >= 0 && index < Items.Count)
					SelectedIndex = index;
				return 0;
			}
		}
	}
}
