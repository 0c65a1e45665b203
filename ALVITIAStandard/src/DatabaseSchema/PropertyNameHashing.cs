namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The key under which a model keeps a property value: the property name's hash
    /// (<see cref="PropertyNameHashes.Of"/>), which the generated model properties carry as
    /// constants (account_user_addr_city is -3681807680089254916).
    /// </summary>
    public static class PropertyNameHashing
    {
        public static long Compute(string name) => (long)PropertyNameHashes.Of(name ?? string.Empty);
    }
}
