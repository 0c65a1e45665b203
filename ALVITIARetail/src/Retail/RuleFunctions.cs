namespace ALVITIA.Retail
{
    /// <summary>
    /// Home of the helper functions that rule code of forms may use; the form models import it
    /// statically.
    /// </summary>
    public static class RuleFunctions
    {
    }
}
