// Stand-in for Telerik RadMap: keeps its layers and their pins; converts between map pixels and latitude/longitude (Web Mercator). Draws no tiles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Telerik.WinControls.UI.Map;

namespace Telerik.WinControls.UI.Map
{
    public struct PointG
    {
        public PointG(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Telerik.WinControls.UI
{
    public enum MapNavigationBarLocation { TopLeft, TopRight, BottomLeft, BottomRight }

    public struct PointL
    {
        public PointL(long x, long y) { X = x; Y = y; }

        public long X { get; set; }
        public long Y { get; set; }
    }

    public struct SizeL
    {
        public SizeL(long width, long height) { Width = width; Height = height; }

        public long Width { get; set; }
        public long Height { get; set; }
    }

    /// <summary>Web Mercator tiles of 256 pixels.</summary>
    public static class MapTileSystemHelper
    {
        private static double MapSize(int zoom) => 256L << zoom;

        public static PointG PixelXYToLatLong(long pixelX, long pixelY, int zoomLevel)
        {
            double size = MapSize(zoomLevel);
            double x = pixelX / size - 0.5, y = 0.5 - pixelY / size;
            return new PointG(90 - 360 * Math.Atan(Math.Exp(-y * 2 * Math.PI)) / Math.PI, 360 * x);
        }

        public static PointL LatLongToPixelXY(PointG location, int zoomLevel)
        {
            double size = MapSize(zoomLevel);
            double lat = Math.Max(-85.05112878, Math.Min(85.05112878, location.Latitude));
            double sinLat = Math.Sin(lat * Math.PI / 180);
            double x = (location.Longitude + 180) / 360;
            double y = 0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI);
            return new PointL((long)(x * size), (long)(y * size));
        }
    }

    public class MapVisualElement : LightVisualElement
    {
        public MapVisualElement(PointG location) { Location = location; }

        public PointG Location { get; set; }
    }

    public class MapPin : MapVisualElement
    {
        public MapPin(PointG location) : base(location) { Size = new Size(20, 40); }
    }

    /// <summary>A named layer of map elements.</summary>
    public class MapLayer
    {
        private readonly List<MapVisualElement> elements = new List<MapVisualElement>();

        public MapLayer(string name) { Name = name; }

        public string Name { get; set; }
        public bool IsVisible { get; set; } = true;
        internal RadMapElement Owner { get; set; }

        public IReadOnlyList<MapVisualElement> Overlays => elements;

        public void Add(MapVisualElement element) { elements.Add(element); Owner?.Invalidate(); }

        public void Remove(MapVisualElement element) { elements.Remove(element); Owner?.Invalidate(); }

        public void Clear() { elements.Clear(); Owner?.Invalidate(); }

        /// <summary>The last added element whose pin (its tip at the location, drawn above it) covers the location at the map's zoom level.</summary>
        public MapVisualElement HitTest(PointG location)
        {
            int zoom = Owner?.ZoomLevel ?? 1;
            var p = MapTileSystemHelper.LatLongToPixelXY(location, zoom);
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                var e = elements[i];
                var q = MapTileSystemHelper.LatLongToPixelXY(e.Location, zoom);
                var size = e.Size.IsEmpty ? new Size(20, 40) : e.Size;
                if (Math.Abs(p.X - q.X) <= size.Width / 2 && p.Y <= q.Y && q.Y - p.Y <= size.Height)
                    return e;
            }
            return null;
        }
    }

    public class LayerCollection : List<MapLayer>
    {
        private readonly RadMapElement owner;

        internal LayerCollection(RadMapElement owner) { this.owner = owner; }

        /// <summary>The layer of that name, or null.</summary>
        public MapLayer this[string name] => this.FirstOrDefault(l => l.Name == name);

        public new void Add(MapLayer layer) { layer.Owner = owner; base.Add(layer); }
    }

    public class MapSearchEventArgs : EventArgs
    {
        public MapSearchEventArgs(string searchCriteria) { SearchCriteria = searchCriteria; }
        public string SearchCriteria { get; }
    }

    public class MapSearchBarElement : LightVisualElement
    {
        /// <summary>
        /// This stub never raises SearchCriteriaChanged, unlike Telerik's search bar, which raises
        /// it when the user submits a search.
        /// </summary>
        public event EventHandler<MapSearchEventArgs> SearchCriteriaChanged;
    }

    public interface IMapProvider { }

    /// <summary>Names the tile source; no tiles are fetched.</summary>
    public class OpenStreetMapProvider : IMapProvider { }

    public class RadMapElement : LightVisualElement
    {
        internal RadMap Control { get; set; }

        public RadMapElement() { Layers = new LayerCollection(this); }

        public LayerCollection Layers { get; }
        /// <summary>
        /// NavigationBarLocation is only stored here, because the stub draws no navigation bar,
        /// whereas RadMap places its navigation bar in the chosen corner.
        /// </summary>
        public MapNavigationBarLocation NavigationBarLocation { get; set; }
        public SizeL PanOffset { get; set; }
        public MapSearchBarElement SearchBarElement { get; } = new MapSearchBarElement();
        public int ZoomLevel { get; set; } = 1;
        public List<IMapProvider> Providers { get; } = new List<IMapProvider>();

        /// <summary>Pans the map so that the location is in the middle of the control.</summary>
        public void BringIntoView(PointG location)
        {
            var p = MapTileSystemHelper.LatLongToPixelXY(location, ZoomLevel);
            var size = Control?.ClientSize ?? Size.Empty;
            PanOffset = new SizeL(size.Width / 2 - p.X, size.Height / 2 - p.Y);
            Invalidate();
        }

        internal void Invalidate() => Control?.Invalidate();
    }

    /// <summary>The map control: layers with pins, zoom level and pan offset; it draws only its pins on a blank ground.</summary>
    public class RadMap : RadControl
    {
        public RadMap() { MapElement = new RadMapElement { Control = this }; }

        public RadMapElement MapElement { get; }
        public LayerCollection Layers => MapElement.Layers;
        /// <summary>
        /// ShowLegend, ShowMiniMap and ShowSearchBar are only stored here, and the stub draws none
        /// of these parts, while RadMap shows or hides its legend, mini map and search bar by them.
        /// </summary>
        public bool ShowLegend { get; set; }
        public bool ShowMiniMap { get; set; }
        public bool ShowSearchBar { get; set; }

        public void Zoom(int zoomLevel) { MapElement.ZoomLevel = zoomLevel; Invalidate(); }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var layer in Layers.Where(l => l.IsVisible))
                foreach (var pin in layer.Overlays)
                {
                    var p = MapTileSystemHelper.LatLongToPixelXY(pin.Location, MapElement.ZoomLevel);
                    int x = (int)(p.X + MapElement.PanOffset.Width), y = (int)(p.Y + MapElement.PanOffset.Height);
                    using (var brush = new SolidBrush(pin.BackColor.IsEmpty ? Color.Red : pin.BackColor))
                        e.Graphics.FillEllipse(brush, x - 5, y - 15, 10, 10);
                    e.Graphics.DrawLine(Pens.Black, x, y - 5, x, y);
                }
        }
    }
}
