// Stands in for Xamarin.Forms.Maps: a Map view with its pins and shapes (nothing is drawn) and the map click the
// phone raises for "map <lat> <lon>" through SendMapClicked.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new List<Pin>();
        public IList<MapElement> MapElements { get; } = new List<MapElement>();

        public event EventHandler<MapClickedEventArgs> MapClicked;

        /// <summary>Moves the visible region; there is no screen to move.</summary>
        public void MoveToRegion(MapSpan mapSpan) { }

        /// <summary>A tap on the map at the position (the host's "map" command).</summary>
        public void SendMapClicked(Position position) => MapClicked?.Invoke(this, new MapClickedEventArgs(position));
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public struct Position
    {
        [Newtonsoft.Json.JsonConstructor]
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public abstract class MapElement
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
    }

    public class Polygon : MapElement
    {
        public Color FillColor { get; set; }
        public IList<Position> Geopath { get; } = new List<Position>();
    }

    public enum PinType { Place }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }
    }
}
