// Stand-in for FFImageLoading.Work.LoadingPriority (the library is not served here).
namespace FFImageLoading.Work
{
    public enum LoadingPriority
    {
        Lowest = -10,
        Low = -5,
        Normal = 0,
        High = 5,
        Highest = 10
    }
}
