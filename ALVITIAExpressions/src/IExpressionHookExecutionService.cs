namespace ALVITIA.Expressions
{
    /// <summary>
    /// The app's service that gives each hook call the context it runs in.
    /// </summary>
    public interface IExpressionHookExecutionService : IService
    {
        IExpressionContext GetContextForHook(ServerIdentifier server_id = default, ExpressionSource caller = default);
    }
}
