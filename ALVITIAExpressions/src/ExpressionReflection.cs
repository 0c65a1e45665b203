using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Type names the reflection operators (NATIVE...) know without an assembly lookup: the C#
    /// keywords of the built-in types.
    /// </summary>
    public static class ExpressionReflection
    {
        public static readonly ImmutableDictionary<string, Type> BuiltinTypes = new Dictionary<string, Type>
        {
            ["bool"] = typeof(bool),
            ["byte"] = typeof(byte),
            ["sbyte"] = typeof(sbyte),
            ["char"] = typeof(char),
            ["decimal"] = typeof(decimal),
            ["double"] = typeof(double),
            ["float"] = typeof(float),
            ["int"] = typeof(int),
            ["uint"] = typeof(uint),
            ["long"] = typeof(long),
            ["ulong"] = typeof(ulong),
            ["short"] = typeof(short),
            ["ushort"] = typeof(ushort),
            ["object"] = typeof(object),
            ["string"] = typeof(string),
            ["void"] = typeof(void),
        }.ToImmutableDictionary();
    }
}
