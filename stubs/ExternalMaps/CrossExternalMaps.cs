// Stand-in for Plugin.ExternalMaps (the library is not served here): on a device it hands a
// destination to the maps app; here there is no maps app, so each request is kept in Requests
// for the host (or a test) to see.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType
    {
        Default,
        Driving,
        Walking,
    }

    public interface IExternalMaps
    {
        Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
    }
}

namespace Plugin.ExternalMaps
{
    public static class CrossExternalMaps
    {
        public static IExternalMaps Current { get; } = new ExternalMapsImplementation();
    }

    public sealed class ExternalMapsImplementation : IExternalMaps
    {
        public List<(string name, double latitude, double longitude, NavigationType type)> Requests { get; } = new List<(string, double, double, NavigationType)>();

        public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
        {
            lock (Requests)
            {
                Requests.Add((name, latitude, longitude, navigationType));
            }
            return Task.FromResult(true);
        }
    }
}
