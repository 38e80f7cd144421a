/*
 * Shows database rows as pins on a Telerik map and lets the user delete pins placed through the
 * search bar. The host declares layers with add_element, then fill (or refresh_data) runs
 * bind_element for each layer. Each layer is cleared and refilled from the OLE DB query configured
 * for its id, with every row placed either by a Places text search in search_location or by its
 * own latitude and longitude columns. Errors go to m_strErrorMsg and m_nErrorCode, are logged and
 * returned. A right click hit-tests the layers and stores the hit pin and its layer, and
 * show_pin_context_menue and menuDeletePin work on that pair.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Data.OleDb;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Runtime.Serialization.Json;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Web;
using Common.Forms;
using TraceLog;
using iWebAccess;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Map;
using CustomLocalization;
using GermanRadControlsLocalization;
#endregion

namespace InfoCenter
{
	public partial class MapsControl : InfoCenterControlBase
	{
		public delegate void MouseClickEventHandler(object sender, MouseEventArgs e);

		public new event MouseClickEventHandler MouseClick;

		/// <summary>
		/// Created in InitializeComponent, so nothing in the constructor may use it before that
		/// call.
		/// </summary>
		private RadMap map1;
		/// <summary>
		/// Pin and layer found by the last right click; read by the context menu and its delete
		/// handler, and reset by a delete or by the next right click.
		/// </summary>
		private MapPin m_CurrentPin;
		private MapLayer m_CurrentLayer;
		/// <summary>
		/// Last context menu made; kept so it can be disposed when the next one is made or when the
		/// control is disposed.
		/// </summary>
		private RadContextMenu m_PinMenu;
		

		public MapsControl(InfoCenterBase _base)
			: base(_base)
		{

			m_CurrentPin = null;
			m_CurrentLayer = null;

			InitializeComponent();

			// DataControl can only be set once InitializeComponent has made map1. SetupLayers adds
			// Pins and ManPins before any layer the host adds through add_element.
			DataControl = map1;
			this.Dock = DockStyle.Fill;

			SetupProviders();
			SetupLayers();
			SetupData();

			//Zoom 1 ist die ganzen Welt, Zoom 2 ist Europa
			map1.Zoom(2);

            this.map1.MapElement.SearchBarElement.SearchCriteriaChanged += new EventHandler<MapSearchEventArgs>(MapElement_SearchCriteriaChanged);

            // Here you can regist for event MouseClick ((Control)this.map1).MouseClick ..
            map1.MouseClick += Map1_MouseClick;
        }

		private void InitializeComponent()
		{
			this.map1 = new Telerik.WinControls.UI.RadMap();
			((System.ComponentModel.ISupportInitialize)(this.map1)).BeginInit();
			this.SuspendLayout();
			// 
			// map1
			// 
			this.map1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.map1.Location = new System.Drawing.Point(24, 22);
			this.map1.Name = "radMap1";
			this.map1.ShowLegend = false;
			this.map1.ShowMiniMap = false;
			this.map1.ShowSearchBar = true;
			this.map1.MapElement.NavigationBarLocation = Telerik.WinControls.UI.MapNavigationBarLocation.BottomRight;
			this.map1.Size = new System.Drawing.Size(859, 521);
			this.map1.TabIndex = 0;
			this.map1.Text = "radMap1";
			// 
			// MapsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.map1);
			this.Name = "MapsControl";
			this.Size = new System.Drawing.Size(1006, 510);
			((System.ComponentModel.ISupportInitialize)(this.map1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		// Eventhandler für den Klick mit der rechte Maustaste
		private void Map1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only right clicks are handled; other buttons leave the stored pin and layer as they
			// were.
			if (e.Button != MouseButtons.Right)
				return;

			MapPin currentPin;
			PointG currentPosition;

			// Position im Client-Bereich ermitteln, wir müssen uns um alle Pan-Effekte kümmern
			SizeL panSize = map1.MapElement.PanOffset;
			// Subtracting the pan offset gives pixel coordinates on the whole map at the current
			// zoom. For example, a click at (300, 200) with a pan offset of (100, 50) becomes
			// (200, 150).
			PointL currentPoint = new PointL(e.X - panSize.Width, e.Y - panSize.Height);

			// Lat./Long.-Werte ermitteln
			currentPosition = MapTileSystemHelper.PixelXYToLatLong(currentPoint.X, currentPoint.Y, map1.MapElement.ZoomLevel);

			// Die Longitude (Wert geht zwischen -180 bis+ 180 bzw. 0 - 360) korrigieren
			// falls wir weit nach Osten schauen, sind die Koordinaten etwas falsch
			while (currentPosition.Longitude > 180)
				currentPosition.Longitude -= 360;

			// Jetzt permanente Layer untersuchen, ob einer unserer Pins angeklickt worden ist.
			m_CurrentLayer = null;
			// Both fields are reset before the hit test, so a click beside every pin leaves
			// nothing selected. The loop above has already folded the longitude, e.g. 190 becomes
			// -170.
			m_CurrentPin = null;
 
			// Layers are tested in collection order, Pins and ManPins first, then layers added by
			// add_element. The first layer whose hit test yields a MapPin wins.
			foreach (MapLayer layer in map1.MapElement.Layers)
			{
				currentPin = layer.HitTest(currentPosition) as MapPin;
				if (currentPin != null)
				{
					m_CurrentLayer = layer;
					m_CurrentPin = currentPin;
					break;
				}
			}

			// No menu opens when the click missed every pin.
			if (m_CurrentPin != null)
			{
				// Zeige das Popup-Menue an!
				show_pin_context_menue();
			}
		}

		/// <summary>
		/// Element and type are uppercased, so a layer declared as 'shops' is stored as 'SHOPS' and
		/// a second declaration adds nothing. Other types only reach the base call, and the result
		/// is always 0.
		/// </summary>
		public override int add_element(string strElement, string strType)
		{
			base.add_element(strElement, strType);

			strElement = strElement.ToUpper();
			strType = strType.ToUpper();
			
			if (strType == "LAYER" && map1.Layers[strElement] == null)
			{
				MapLayer pLayer = new MapLayer(strElement);

				map1.Layers.Add(pLayer);
			}
			return 0;
		}

		public override int set_property(string strElement, string strKey, string strValue)
		{
			base.set_property(strElement, strKey, strValue);

			// Macros are expanded before use. Only the key TITLE has an effect here, setting the
			// map text; any exception is swallowed, so the result is always 0.
			strValue = infoCenterBase.do_macros(strValue);

			// invarianten Localen benutzen..
			CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

			strKey = strKey.ToUpper();
			
			try
			{
				if (strKey == "TITLE")
				{
					map1.Text = strValue;
				}

			}
			catch (Exception)
			{
			}

			return 0;
		}

		/// <summary>
		/// The id is uppercased before the lookup, matching the names made by add_element. An id
		/// with no layer returns 0 without touching the database.
		/// </summary>
		public override int bind_element(string ElementID)
		{
			OleDbDataReader result;
			OleDbConnection conn = null;

			m_strErrorMsg = "";
			ElementID = ElementID.ToUpper();


    		RadMap map = map1;
    		if (map == null) return 0;
			MapLayer pLayer = map.Layers[ElementID];
			if (pLayer == null)
			{
				return 0;
			}
			// The layer is emptied before the connection is tried, so after an open or
			// configuration error it stays empty instead of showing old pins.
			pLayer.Clear();

            // Verbindung zur DB aufbauen
            conn = null;
            try
			{
				// If opening the connection fails, the error text and code are set, a warning is
				// logged, a localized error text is shown on the map, and the code is returned.
				conn = new OleDbConnection(get_ConnectionString(ElementID));
				conn.Open();
			}
			catch (Exception  e)
			{
				string str = e.GetType() + ": " + e.Message;
				m_strErrorMsg = str;
				m_nErrorCode = 0x10000001;
				infoCenterBase.SysLog(str, "MAPS", m_nErrorCode, TraceLog.ITracer.Priority.WARN);
				map1.MapElement.Text =  CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on request!");
				return m_nErrorCode;
			}

            // a request must be defined
            if (string.IsNullOrEmpty(get_SQLCommand(ElementID)))
			{
				// The connection is already open, and no reader exists yet to close it, so it is
				// closed here before returning.
				conn.Close();
				string str = "Konfigurationsfehler: es wurde kein SQL Skript zum Map-Layer '" + ElementID + "/" + this.InfoCenterActionID + "' gefunden!";
				m_strErrorMsg = str;
				m_nErrorCode = 0x10000002;
				infoCenterBase.SysLog(str, "MAPS", m_nErrorCode, TraceLog.ITracer.Priority.WARN);
                map1.MapElement.Text =  CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on request!");
                return m_nErrorCode;
			}

            try
			{
				// do request
                OleDbCommand dbCommand = new OleDbCommand(get_SQLCommandPrepared(ElementID), conn);
                dbCommand.CommandTimeout = this.CommandTimeout;
                // CloseConnection ties the connection to the reader, so closing the reader also
                // closes the connection.
                result = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);

				// Layer
				Color pinColor = Color.Red;
				// A layer colour can be set as the property '<ID>::COLOR', e.g. 'SHOPS::COLOR';
				// without it pins are red.
				if (Properties.ContainsKey(ElementID + "::COLOR"))
					pinColor = Helpers.ColorFromValue(Properties[ElementID + "::COLOR"]);

				string name,strValue,strLink;
				double longitude, latitude;

				while (result.HasRows && result.Read())
				{
					name = Helpers.GetSaveColumnString(result, "Name");
					strValue = Helpers.GetSaveColumnString(result, "SearchValue");
					// noch unbenutzt
					strLink = Helpers.GetSaveColumnString(result, "LinkValue");
					string formattedAddress = null;
					PointG location = default(PointG);
					bool blLocationFound = false;
					// A non-empty SearchValue column wins over the coordinate columns. A row whose
					// search fails is skipped, so one unknown address does not stop the layer.
					if (!string.IsNullOrEmpty(strValue))						      // Wert für Location mit Suche
					{
						location = search_location(strValue, ref blLocationFound, ref formattedAddress);
						if (!blLocationFound)
							continue;
					}
					else
					{
						// Versuche Koordinaten zu lesen..
						string lat = Helpers.GetSaveColumnString(result, "Latitude");
						string lon = Helpers.GetSaveColumnString(result, "Longitude");
						// Rows missing either coordinate are skipped.
						if (string.IsNullOrEmpty(lat) || string.IsNullOrEmpty(lon))
							continue;

						longitude = latitude = 0;
						// Like the search result, a value like "48.1" is read with a dot as decimal
						// separator on any system; one that does not read so (a number column the
						// current culture wrote as "48,1") is read in the current culture. Failure
						// leaves 0.
						if (!Double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude))
							Double.TryParse(lat, out latitude);
						location.Latitude = latitude;
						if (!Double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
							Double.TryParse(lon, out longitude);
						location.Longitude = longitude;
					}

					// Pin erzeugen
					MapPin pushpin = new MapPin(location);
					pushpin.Size = new Size(20, 40);
					pushpin.BackColor = pinColor;
					// Coordinate rows have no formatted address (it stays null), so a name gives a
					// tooltip like 'Depot' plus a line break, and no name gives a null tooltip
					// text.
					if (!string.IsNullOrEmpty(name))
						pushpin.ToolTipText = name + "\n" + formattedAddress;
					else
						pushpin.ToolTipText = formattedAddress;
					pLayer.Add(pushpin);
				}
				result.Close();
				conn.Close();
			}
			catch (Exception e)
			{
				// Pins added before the failure stay on the layer. The error is reported like a
				// connection error, the connection is closed, and an error while closing is
				// ignored.
				string str = e.GetType() + ": " + e.Message;
				m_strErrorMsg = str;
				m_nErrorCode = 0x10000002;
				infoCenterBase.SysLog(str, "MAPS", m_nErrorCode, TraceLog.ITracer.Priority.WARN);
                map1.MapElement.Text =  CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on request!");
                try
				{
					if (conn != null)
						conn.Close();
				}
				catch (Exception ex)
				{
					ex.ToString();
				}

				return m_nErrorCode;
			}

			return 0; // OK
		}

		/// <summary>
		/// Layer names are copied first and each layer is then bound in turn. The result of
		/// bind_element is not checked, so a failing layer does not stop the others, and fill
		/// always returns 0.
		/// </summary>
		public override int fill()
		{
			// Alle Elemente durchgehen und füllen mit FillSourceDataset
			List<string> mapList = new List<string>();
			foreach (MapLayer layer in map1.Layers)
				mapList.Add(layer.Name);

			foreach (string stationID in mapList)
			{
				bind_element(stationID);
			}
			return 0;
		}

        public override bool refresh_data()
        {
            // Refreshing reloads every layer from the database through fill.
            fill();
            return(true);
        }

        public void clear()
		{
			// Empties every layer, including Pins and ManPins, without reading data; reset does
			// the same.
			foreach (MapLayer layer in map1.Layers)
				layer.Clear();
		}

		public unsafe void set_name(sbyte* pszText)
		{
			// The pointer must reference a zero-terminated 8-bit string, which this string
			// constructor reads in the system's default code page.
			map1.Name = new string(pszText);
		}

		public void set_focus()
		{
			map1.Focus();
		}

			

		public unsafe void set_font(sbyte* pszFontName, float fPoints, [MarshalAs(UnmanagedType.U1)] bool blBold, [MarshalAs(UnmanagedType.U1)] bool blItalic)
		{
			FontStyle fs = FontStyle.Regular;
			// Bold and italic combine, e.g. both true gives Bold | Italic. The font is set on the
			// control itself, not on map1.
			fs = (!blBold) ? FontStyle.Regular : FontStyle.Bold;
			if (blItalic)
				fs |= FontStyle.Italic;

			this.Font = new Font(new string(pszFontName), fPoints, fs, GraphicsUnit.Point, 0);
		}

		public void reset()
		{
			clear();
		}

		public PointG search_location(string strSearch, ref bool blFound, ref string strFormattedAddress)
		{
			XElement xResult;
			string status;
			PointG pos = default(PointG);
			strFormattedAddress = string.Empty;
			blFound = false;

			m_strErrorMsg = "";

			// Google Place-API validiert die Suche; ini INFOCENTER/Maps.PlacesTextSearchUrl may point
			// the request elsewhere (e.g. a local service).
			string request = string.Empty;
			// A configured URL replaces the default one and must end so that 'query=' can follow,
			// e.g. with '?'.
			infoCenterBase.IniQueryValue("INFOCENTER", "Maps.PlacesTextSearchUrl", ref request);
			if (string.IsNullOrEmpty(request))
				request = @"https://maps.googleapis.com/maps/api/place/textsearch/json?";
			// The search text is URL-encoded, e.g. a space becomes '+'.
			request += @"query=" + HttpUtility.UrlEncode(strSearch);
			request += "&key=YOUR_GOOGLE_API_KEY"; // Dies ist der InfoCenter Browser Key..

			Http myWeb = new Http();
			myWeb.HandleCookies = true;
			byte[] result = myWeb.GetUrlBytes(request);
			try
			{
				// The JSON reply is read as XML, where each array entry becomes an item element. A
				// status other than OK leaves blFound false and returns (0, 0), with the status
				// and any error_message in m_strErrorMsg.
				xResult = XElement.Load(JsonReaderWriterFactory.CreateJsonReader(result, new XmlDictionaryReaderQuotas()));
				status = Http.DecodeHtmlString(xResult.XPathSelectElement("//status").Value);
				if (status != "OK")
				{
					XElement xerror = xResult.XPathSelectElement("//error_message");
					if (xerror != null)
						m_strErrorMsg = status + ": " + Http.DecodeHtmlString(xerror.Value);
					else
						m_strErrorMsg = status;

					if (infoCenterBase.is_debug)
						infoCenterBase.SysLog("Places-API: " + m_strErrorMsg + ", search for '" + strSearch + "'", "MAPS", 0, ITracer.Priority.DEBUG);
					return pos;
				}

				// item[1] is the first result, since XPath counts from one. If any of these
				// elements is missing, .Value throws, the catch keeps the message, and blFound
				// stays false.
				XElement formatted = xResult.XPathSelectElement("//results/item[1]/formatted_address");
				XElement lat = xResult.XPathSelectElement("//results/item[1]/geometry/location/lat");
				XElement lon = xResult.XPathSelectElement("//results/item[1]/geometry/location/lng");
				strFormattedAddress = Http.DecodeHtmlString(formatted.Value);
				string slat = Http.DecodeHtmlString(lat.Value);
				string slon = Http.DecodeHtmlString(lon.Value);

				// invarianten Localen benutzen..
				double latitude = 0.0;
				double longitude = 0.0;
				// Parsing with en-US reads '48.137' as 48.137 on any system. A value that does not
				// parse leaves 0 and still counts as found.
				CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
				Double.TryParse(slat, NumberStyles.Float, culture, out latitude);
				Double.TryParse(slon, NumberStyles.Float, culture, out longitude);

				pos.Latitude = latitude;
				pos.Longitude = longitude;
				
				blFound = true;
			}
			catch (Exception e)
			{
				m_strErrorMsg = e.Message;
			}

			return pos;
		}

		/// <summary>
		/// Öffnet das RighClick-Popup
		/// </summary>
		public void show_pin_context_menue()
		{
            if (m_CurrentPin != null)
            {
				// The new menu replaces and disposes the previous one, even when it ends up with
				// no items and is never shown.
				RadContextMenu pop = new RadContextMenu();
				// The menu of the previous right click is disposed when the next one is made.
				if (m_PinMenu != null)
					m_PinMenu.Dispose();
				m_PinMenu = pop;
				RadMenuItem menu;
				
				// Popup, wenn ein Icon angeklickt worden ist??
				if (m_CurrentLayer.Name == "ManPins")
				{
					menu = new RadMenuItem();
					// The German text itself is the key passed to the PivotGrid localization
					// provider.
					menu.Text = Telerik.WinControls.Localization.LocalizationProvider<PivotGridLocalizationProvider>.CurrentProvider.GetLocalizedString("Markierung &löschen...");
					menu.Click += new System.EventHandler(menuDeletePin);
					pop.Items.Add(menu);
				}

                
                if (pop.Items.Count == 0)
                    return;

                // The menu opens at the current mouse position in screen coordinates.
                Point pt = Control.MousePosition;
                pop.Show(pt);
            }

            return;
        }

		/// <summary>
		/// Layer erzeugen, die für den Benutzer auszwählbar sind.
		/// Das setzen der wirklich benötigten Layer erfolgt später.
		/// </summary>
		private void SetupLayers()
		{
			// These mixed-case names differ from the uppercased names that add_element and
			// bind_element use.
			MapLayer layer = new MapLayer("Pins");
			map1.Layers.Add(layer);
			layer = new MapLayer("ManPins");
			map1.Layers.Add(layer);
		}


		private void SetupData()
		{
		}

		

		/// <summary>
		/// Diese Baustelle wird von dem SearchBar-Element benutzt, um Koordinaten zu einer Ort-Suche herbei zu fühen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void MapElement_SearchCriteriaChanged(object sender, MapSearchEventArgs e)
		{
			// Every search on the bar goes to the ManPins layer, whose pins can be deleted from
			// the context menu.
			mark_location("ManPins", e.SearchCriteria);
		}

		/// <summary>
		/// der eine Datensatz auf der Karte wurde gelöscht
		/// </summary>
		void menuDeletePin(object sender, EventArgs e)
		{
			if (m_CurrentPin != null && m_CurrentLayer != null)
			{
				// After the removal the layer is switched off and on again. Both fields are then
				// cleared, so a second click on the menu item does nothing.
				m_CurrentLayer.Remove(m_CurrentPin);
				m_CurrentLayer.IsVisible = false;
				m_CurrentLayer.IsVisible = true;
				m_CurrentLayer = null;
				m_CurrentPin = null;
			}
		}

	
		/// <summary>
		/// Wird das Control beendet dann wird diese Bastelbude aufgeräumt.
		/// </summary>
		/// <param name="disposing"></param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the last menu is still held here; earlier ones were disposed when they were
			// replaced.
			if (disposing && m_PinMenu != null)
				m_PinMenu.Dispose();
			base.Dispose(disposing);
		}


	}
}
