using System;
using System.Drawing;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Map;

namespace InfoCenter
{
	public partial class MapsControl
	{
		/// <summary>
		/// Tiles come from OpenStreetMap.
		/// </summary>
		private void SetupProviders()
		{
			OpenStreetMapProvider osmProvider = new OpenStreetMapProvider();
			map1.MapElement.Providers.Add(osmProvider);
		}

		/// <summary>
		/// Geocodes the search text and puts a pin, with the found address as tool tip, on the
		/// layer, then shows the place. Returns -1 (m_strErrorMsg says why) when nothing was found
		/// or the layer does not exist.
		/// </summary>
		public int mark_location(string strLayer, string strSearch)
		{
			MapLayer layer = map1.Layers[strLayer];
			if (layer == null || string.IsNullOrEmpty(strSearch))
				return -1;

			bool blFound = false;
			string strFormattedAddress = null;
			PointG location = search_location(strSearch, ref blFound, ref strFormattedAddress);
			if (!blFound)
				return -1;

			MapPin pushpin = new MapPin(location);
			pushpin.Size = new Size(20, 40);
			pushpin.BackColor = Properties.ContainsKey(strLayer.ToUpper() + "::COLOR") ? Helpers.ColorFromValue(Properties[strLayer.ToUpper() + "::COLOR"]) : Color.Red;
			pushpin.ToolTipText = strFormattedAddress;
			layer.Add(pushpin);

			map1.MapElement.BringIntoView(location);
			return 0;
		}
	}
}
