using System.Threading.Tasks;

/// <summary>
/// The expression shell: interactive prompt (--interactive) or scripts from files and standard
/// input (--script); see ALVITIA.Expressions.ExpressionShell for the options.
/// </summary>
public static class Program
{
    public static Task Main(string[] args) => ALVITIA.Expressions.ExpressionShell.MainLoopAsync(args);
}
