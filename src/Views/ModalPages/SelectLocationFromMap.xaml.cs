/*
 * Shows a modal map with a service area drawn as a yellow polygon and lets the user pick a point
 * inside it. The constructor stores the vertices and draws them. On appearing, the device location
 * is pinned, and each map click replaces the pins with one at the clicked spot. Both paths test
 * the point with IsPointInPolygon against the stored positions: inside sets SelectedLocation and
 * shows the OK button, outside clears SelectedLocation. OK and close both pop the modal without
 * clearing SelectedLocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelnoLin.Languages;
using WelnoLin.Popups.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
namespace WelnoLin.Views.ModalPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLocationFromMap : Views.Pages.Base.BasePage
    {
        /// <summary>
        /// The map always opens on a 1.2 km radius around this fixed point, wherever the polygon
        /// lies.
        /// </summary>
        Position MarketPosition = new Position(33.50071304611188, 36.27518112825988);
        /// <summary>
        /// May be null, in which case IsPointInPolygon returns false, so no point is accepted.
        /// </summary>
        public List<Position> positions;
        public SelectLocationFromMap(List<Position> positions)
        {
            InitializeComponent();
            Load(positions);
        }
        async void Load(List<Position> _positions)
        {
            positions = _positions;
            Polygon polygon = new Polygon()
            {
                StrokeWidth = 8,
                StrokeColor = Color.FromHex("#ffcb08"),
                FillColor = Color.FromHex("#88ffcb08"),
            };
            // A null list leaves the polygon with no vertices, but it is still added to the map.
            if (positions != null)
                foreach (Position p in positions)
                {
                    polygon.Geopath.Add(p);
                }
            var mapSpan = MapSpan.FromCenterAndRadius(MarketPosition, Distance.FromKilometers(1.2));

            map.MoveToRegion(mapSpan);
            map.MapElements.Add(polygon);

        }
        void ClosePageClick(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {


        }
        public Position? SelectedLocation { get; set; }
        /// <summary>
        /// Ray casting with a bounding-box early exit, with Latitude as the X axis and Longitude as
        /// the Y axis; a null or empty polygon gives false.
        /// </summary>
        public bool IsPointInPolygon(Position p, List<Position> polygon)
        {
            if (polygon == null || polygon.Count == 0)
            {
                return false;
            }

            double minX = polygon[0].Latitude;
            double maxX = polygon[0].Latitude;
            double minY = polygon[0].Longitude;
            double maxY = polygon[0].Longitude;
            for (int i = 1; i < polygon.Count; i++)
            {
                Position q = polygon[i];
                minX = Math.Min(q.Latitude, minX);
                maxX = Math.Max(q.Latitude, maxX);
                minY = Math.Min(q.Longitude, minY);
                maxY = Math.Max(q.Longitude, maxY);
            }

            // A point outside the min/max box cannot be inside, so the crossing loop is skipped;
            // with box latitudes 0..2, a point at latitude 3 returns false here.
            if (p.Latitude < minX || p.Latitude > maxX || p.Longitude < minY || p.Longitude > maxY)
            {
                return false;
            }

            bool inside = false;
            // j trails i by one and starts at the last vertex, so each edge (j, i) is visited
            // once, including the closing edge.
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                // Counts an edge that straddles p's longitude, which also guarantees the two
                // longitudes differ, so the division is never by zero. For square
                // (0,0),(0,2),(2,2),(2,0) and p=(1,1), only edges (0,0)-(0,2) and (2,2)-(2,0)
                // straddle; their crossing latitudes are 0 and 2, and only 1<2 toggles, giving one
                // crossing, so inside.
                if ((polygon[i].Longitude > p.Longitude) != (polygon[j].Longitude > p.Longitude) &&
                     p.Latitude < (polygon[j].Latitude - polygon[i].Latitude) * (p.Longitude - polygon[i].Longitude) / (polygon[j].Longitude - polygon[i].Longitude) + polygon[i].Latitude)
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        private async void map_MapClicked(object sender, MapClickedEventArgs e)
        {
            // Clearing first keeps only the latest click pinned; the pin is placed even when the
            // point is outside.
            map.Pins.Clear();
            Pin loc = new Pin()
            {
                Label = "",
                Address = "",
                Type = PinType.Place,
                Position = e.Position,
            };
            map.Pins.Add(loc);
            if (!IsPointInPolygon(e.Position, positions))
            {
                // Hiding OK and nulling the selection stops an outside point from being confirmed.
                NavBar.OkVisible = false;
                SelectedLocation = null;
                Application.Current.MainPage.ShowPopup(new MessageBox(AppResources.OutOfServiceMessage, "error.png"));
                return;
            }
            NavBar.OkVisible = true;
            SelectedLocation = e.Position;
        }
        void NavigationBarPartialView_OkButtonClick(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        async void BasePage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // A null result changes nothing; any exception ends the handler before state
                // changes.
                var requestLocation = await Geolocation.GetLocationAsync();
                if (requestLocation != null)
                {
                    // Set before the check and reset to null when outside; OK is only shown here,
                    // never hidden.
                    SelectedLocation = new Position(requestLocation.Latitude, requestLocation.Longitude);

                    Pin loc = new Pin()
                    {
                        Label = "",
                        Address = "",
                        Type = PinType.Place,
                        Position = new Position(requestLocation.Latitude, requestLocation.Longitude),
                    };
                    map.Pins.Add(loc);
                    if (IsPointInPolygon(new Position(requestLocation.Latitude, requestLocation.Longitude), positions))
                        NavBar.OkVisible = true;
                    else
                        SelectedLocation = null;

                }
            }
            catch
            {

            }
        }
    }
}
