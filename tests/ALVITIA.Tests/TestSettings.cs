using Xunit;

// The app keeps process-wide state (the wrappers, Platform, Xamarin.Forms' platform services and
// main-thread loop, the console window size), so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
