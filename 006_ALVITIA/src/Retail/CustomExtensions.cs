// The namespace that ColoredDotControl and SerialEntryStockControl import with `using CustomExtensions;`.
// The extension methods they call live in the ALVITIA namespaces, so it declares no types.
namespace CustomExtensions
{
}
