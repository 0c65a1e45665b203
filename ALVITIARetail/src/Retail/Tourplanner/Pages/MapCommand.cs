/*
 * Wraps a click on the map into an AsyncCommand that carries the clicked coordinates, the nearby
 * shops and an optional tour. Every constructor chains into the last one, so the given action runs
 * synchronously with those three values, adapted to its own parameters, and the command then
 * reports a task that has already completed.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// MapCommand for the MapControl which passes the map location together with the nearest shops and tour.
    /// </summary>
    public class MapCommand : AsyncCommand
    {
        /// <summary>
        /// A single shop is wrapped in an array and filtered, so a null shop yields an empty list
        /// and any other shop a one-element list; the tour is passed on as null.
        /// </summary>
        public MapCommand(GeographicCoordinates latlng, RolloutShop nearest_shop, System.Action<GeographicCoordinates, ImmutableArray<RolloutShop>> action) : this(latlng, new RolloutShop?[] { nearest_shop }.Where(s => s is not null).ToImmutableArray(), null, (c, ns, nt) => action(c, ns)) { }
        public MapCommand(GeographicCoordinates latlng, System.Action<GeographicCoordinates> action) : this(latlng, ImmutableArray<RolloutShop>.Empty, null, (c, ns, nt) => action(c)) { }
        public MapCommand(GeographicCoordinates latlng, ImmutableArray<RolloutShop> nearest_shops, System.Action<GeographicCoordinates, ImmutableArray<RolloutShop>> action) : this(latlng, nearest_shops, null, (c, ns, nt) => action(c, ns)) { }
        public MapCommand(GeographicCoordinates latlng, RolloutShop nearest_shop, RolloutStartingpoint? nearest_tour, System.Action<GeographicCoordinates, ImmutableArray<RolloutShop>, RolloutStartingpoint?> action) : this(latlng, new RolloutShop?[] { nearest_shop }.Where(s => s != null).ToImmutableArray(), nearest_tour, action) { }
        public MapCommand(GeographicCoordinates latlng, ImmutableArray<RolloutShop> nearest_shops, RolloutStartingpoint? nearest_tour, System.Action<GeographicCoordinates, ImmutableArray<RolloutShop>, RolloutStartingpoint?> action) : base(() =>
        {
            action(latlng, nearest_shops, nearest_tour);
            return Task.CompletedTask;
        }) { }
    }
}
