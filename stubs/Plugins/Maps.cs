// Stand-in for the Xamarin.Forms.Maps package (not served by any registry here).
// A map is a renderer: this view only holds the region and the pins it is given. There is
// no geocoding service, so an address resolves to no position.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A latitude and longitude.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>
    /// A distance on the map.
    /// </summary>
    public struct Distance
    {
        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * 1609.344);
        }
    }

    /// <summary>
    /// The region a map shows.
    /// </summary>
    public class MapSpan
    {
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
        }

        public Position Center { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    /// <summary>
    /// A marked place on the map.
    /// </summary>
    public class Pin
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    /// <summary>
    /// The map view.
    /// </summary>
    public class Map : View
    {
        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public MapSpan VisibleRegion { get; }
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
    }

    /// <summary>
    /// Turns an address into positions; with no geocoding service here it finds none.
    /// </summary>
    public class Geocoder
    {
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            return Task.FromResult(Enumerable.Empty<Position>());
        }
    }
}
