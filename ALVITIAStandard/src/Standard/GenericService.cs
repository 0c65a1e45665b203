namespace ALVITIA.Standard
{
    /// <summary>
    /// Base of a service class that is registered under its own type (<c>class X : GenericService&lt;X&gt;</c>)
    /// as well as under the interfaces it implements.
    /// </summary>
    public abstract class GenericService<TSelf> : BaseService where TSelf : GenericService<TSelf>
    {
    }
}
