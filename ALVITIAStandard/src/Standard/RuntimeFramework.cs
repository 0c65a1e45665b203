namespace ALVITIA.Standard
{
    public enum RuntimeFramework
    {
        Unknown,
        Mono,
        DotNet,
        DotNetFramework,
        Wasm,
    }
}
