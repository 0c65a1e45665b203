using System;

namespace ALVITIA.Examples
{
    /// <summary>
    /// <c>dotnet run --project examples/WebForms</c>: renders a page of the app's controls for a
    /// browser and writes the scripts it would run to standard output.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("// the page's views get their renderers; elements not on the page yet are removed from it:");
            var host = new WebFormsHost(Console.Out);
            Console.WriteLine("// the page, into the browser's element #app:");
            host.Render("app");
            Console.WriteLine("// the browser reports a click on the check box; the next script:");
            host.Click(host.Confirmed);
            Console.WriteLine($"// the check box is {(host.Confirmed.Checked ? "ticked" : "not ticked")}");
            return 0;
        }
    }
}
