/*
 * Runs a command-line shell that evaluates expressions, either once over a script or line by line
 * at a prompt. MainLoopAsync parses the options into locals and starts optional watchdogs that end
 * the process. It then sets the static Platform and MainThread hooks, registers services on one
 * Wrapper and picks a mode. Both modes build their context through _makeContext and pass source
 * text to ExpressionInterpreter.EvaluateCodeAsync, printing each result with FormatForDebugOutput.
 * The nested classes supply the application info, expression context, window handle and
 * translation service the shell runs with.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

using Newtonsoft.Json;

using ALVITIA.Standard;
using ALVITIA.Standard.Services;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Expressions
{
  public static class ExpressionShell
  {
    #region Private Class Variables

    /// <summary>
    /// Held statically because the "&lt;&gt;" callback reads it to report an unknown option while
    /// Parse is running.
    /// </summary>
    private static MonoOptionSet _options; // Options Set

    #endregion

    #region Task Start & InterativeEditMode

    /// <summary>
    /// Help is checked first, then --script, then --interactive. With neither flag, bare arguments
    /// select script mode and no arguments select interactive mode. Help is printed only after all
    /// platform and service setup has run.
    /// </summary>
    public static async Task MainLoopAsync(string[] args)
    {
      bool show_help = false;
      bool run_interactive = false;
      bool run_script = false;
      int verbose = 0;
      string runtime_file = null;
      int max_runtime_seconds = 0;
      string pid_file = null;
      string custom_storage_directory = null;

      // Parameter Set
      string[] extra_parameters = new string[] { };
      // The "<>" entry sees every argument no option takes: a bare argument is a script file
      // (Parse returns it); only an unknown option is reported.
      _options = new MonoOptionSet
          {
            { 
              "interactive", 
              "start the interactive mode", 
              v => run_interactive = v != null 
            },
            { 
              "script", 
              "start the script mode", 
              v => run_script = v != null
            },
            { 
              "verbose=", 
              "verbosity", 
              (int v) => verbose = v 
            },
            { 
              "runtime-file=", 
              "app should exit if file is deleted", 
              (string v) => runtime_file = v 
            },
            { 
              "max-runtime=", 
              "seconds before the app exists", 
              (int v) => max_runtime_seconds = v 
            },
            { 
              "pid-file=", 
              "file to write the process id into", 
              (string v) => pid_file = v 
            },
            {
              "storage=",
              "set the storage directory",
              (string v) => custom_storage_directory = v
            },
            { 
              "h|help", 
              "show this message and exit", 
              v => show_help = v != null 
            },
            { 
              "<>", 
              (v) => { if (v.StartsWith("-")) ShowError("Unknown parameter: " + v, _options); }
            }
          };

      // Parse the parameters
      try
      {
        // Parse returns the arguments no option consumed, and these become the script file names.
        // A parse failure prints usage and ends the shell before any setup.
        extra_parameters = _options.Parse(args).ToArray();
      }
      catch (MonoOptionException ex)
      {
        ShowError(ex, _options);
        return;
      }

      var wrapper = new Wrapper();
      var window_context = new ShellWindowContext(wrapper);

      // Zero or a negative value disables the limit. Otherwise a background task ends the whole
      // process with exit code 0 after that many seconds, whatever mode is running.
      if (max_runtime_seconds > 0)
      {
        Tasks.Forget(Task.Run(async () =>
        {
          await Task.Delay(TimeSpan.FromSeconds(max_runtime_seconds));
          System.Environment.Exit(0);
        }));
      }

      // The runtime file acts as a keep-alive. It is created empty, along with its directory,
      // overwriting any existing file. It is then polled every 100 ms, and once it no longer
      // exists the process exits with code 0.
      if (runtime_file != null)
      {
        string runtime_directory = Path.GetDirectoryName(runtime_file);
        if (!string.IsNullOrEmpty(runtime_directory))
        {
          Directory.CreateDirectory(runtime_directory);
        }
        File.WriteAllText(runtime_file, "");
        Tasks.Forget(Task.Run(async () =>
        {
          while (true)
          {
            if (!File.Exists(runtime_file))
            {
              System.Environment.Exit(0);
            }

            await Task.Delay(100);
          }
        }));
      }

      // An empty path is ignored here, whereas --runtime-file is only checked for null.
      if (!string.IsNullOrEmpty(pid_file))
      {
        File.WriteAllText(pid_file, Process.GetCurrentProcess().Id.ToString());
      }


      Platform.IsForeground = true;
      Platform.SetApplication(new ShellApplicationInfo("dk-expression"));
      Platform.SetUserInterface(new UserInterfaceInfo(UserInterface.FULL));
      Platform.SetHardware(new HardwareInfo(null, null, null, null, "x86_64", "intel64"));
      Platform.AutoDetect();

      // The shell has no UI thread, so main-thread dispatches run the action inline on the caller
      // and every thread counts as the main thread.
      MainThread.PlatformBeginInvokeOnMainThread = (w, a) => { a?.Invoke(); };
      MainThread.PlatformIsMainThread = (w) => { return true; };

      Log.LogHandler.DisableBackgroundLogging();

      wrapper.Services.Add<ShellTranslationService, ITranslationService>(9999);

      wrapper.Settings().Set(ExpressionSettings.DebugLevel, (uint)0);

      wrapper.Services.AddFromAssembly<ALVITIA.Standard.Server>();
      wrapper.Services.AddFromAssembly<ALVITIA.Expressions.LengthExpressionService>();

      // Storage paths are redirected only when ToBool yields true for the --storage value. The
      // same directory then serves as both the external and the internal base, and is marked as
      // custom.
      if (ExpressionHelper.ToBool(custom_storage_directory))
      {
        wrapper.Services.AddFromAssembly<IStoragePathService>();
        wrapper.Get<IStoragePathService>().SetExternalBaseDirectory(custom_storage_directory);
        wrapper.Get<IStoragePathService>().SetInternalBaseDirectory(custom_storage_directory);
        wrapper.Get<IStoragePathService>().SetHasCustomDirectories(true);
      }

      if (show_help)
      {
        ShowHelp(_options);
      }
      else if (run_script)
      {
        await _loopScriptAsync(wrapper, window_context, extra_parameters);
      }
      else if (run_interactive)
      {
        await _loopInteractiveAsync(wrapper, window_context);
      }
      else if (extra_parameters.Length > 0)
      {
        await _loopScriptAsync(wrapper, window_context, extra_parameters);
      }
      else
      {
        await _loopInteractiveAsync(wrapper, window_context);
      }
    }

    /// <summary>
    /// Builds one source text from every listed file in order, followed by everything on standard
    /// input up to its end, with no separator between the parts. A file that cannot be read is
    /// reported on stderr and skipped, so the rest still runs. Stdin is read even when files are
    /// given, so script mode waits for input to close.
    /// </summary>
    private static string _getInputCode(Wrapper wrapper, string[] extra_files)
    {
      string ret = "";

      foreach (string extra_file in extra_files)
      {
        try
        {
          ret += File.ReadAllText(extra_file);
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine($"{ex}");
        }
      }

      try
      {
        ret += Console.In.ReadToEnd();
      }
      catch (Exception ex)
      {
        Console.Error.WriteLine($"{ex}");
      }

      return ret;
    }

    /// <summary>
    /// Each mode gets a fresh context on the static server, with DEBUG set to 1 and direct logging
    /// off. Log lines go to stderr only when the context's Debug value is at least the message
    /// level, and the message function is called only in that case. The EVALUATION target is pushed
    /// before any code is evaluated.
    /// </summary>
    private static ShellExpressionContext _makeContext(Wrapper wrapper, ShellWindowContext window_context)
    {
      var expression_context = new ShellExpressionContext(wrapper, window_context, (ALVITIA.Standard.ServerIdentifier)1 /* STATIC_SERVER */, new ExpressionSource());
      expression_context.SetVariable("DEBUG", 1, VariableScope.DEFAULT);
      expression_context.DirectLoggingEnabled = false;
      expression_context.AddLogHandler((string log_type, uint log_level, Func<string> log_message_func) =>
      {
        if (expression_context.Debug >= log_level)
        {
          Console.Error.WriteLine($"[{log_type}] [{log_level}]: {log_message_func()}");
        }
      });

      expression_context.PushTarget(ExpressionTargetLanguage.EVALUATION);
      return expression_context;
    }

    /// <summary>
    /// Evaluates the whole combined input as one program and prints only its final value. A null
    /// formatted result prints an empty line, and exceptions go to stderr.
    /// </summary>
    private static async Task _loopScriptAsync(Wrapper wrapper, ShellWindowContext window_context, string[] extra_files)
    {
      ShellExpressionContext expression_context = _makeContext(wrapper, window_context);

      string script = _getInputCode(wrapper, extra_files);

      try
      {
        object ret = await ExpressionInterpreter.EvaluateCodeAsync(expression_context, script);
        Console.WriteLine(ExpressionHelper.FormatForDebugOutput(ret, DebugOutputFormatStyle.DEFAULT) ?? "");
      }
      catch (Exception ex)
      {
        Console.Error.WriteLine($"{ex}");
      }
    }

    /// <summary>
    /// Uses one context for the whole session, so variables set on one line stay visible on later
    /// lines. Completion candidates are the lower-cased operator names of every expression service,
    /// collected once before the prompt starts.
    /// </summary>
    private static async Task _loopInteractiveAsync(Wrapper wrapper, ShellWindowContext window_context)
    {
      ShellExpressionContext expression_context = _makeContext(wrapper, window_context);

      IEnumerable<BaseExpressionService> expression_services = wrapper.GetExpressionServices();

      var operators = expression_services
          .SelectMany(es => es.MatchingOperators)
          .Select(o => o.ToLower())
          .ToImmutableArray();

      var le = new LineEditor("dk-expression", 1000000);
      // Completes the run of letters and digits just before the cursor. For text "x+le" with the
      // cursor at 4, the scan stops at '+' and the word is "le". An operator "length" then offers
      // "ngth", since only the missing tail is returned. Up to 20 matches are offered, and with no
      // match every operator is offered in full. A cursor past the end of the text yields an empty
      // word.
      le.AutoCompleteEvent += (text, pos) =>
      {
        string word = string.Empty;
        for (int i = pos - 1; i >= 0 && i < text.Length; --i)
        {
          char c = text[i];
          if (!char.IsLetterOrDigit(c))
          {
            break;
          }

          word = c + word;
        }

        Console.WriteLine("word: " + word);

        LineEditor.Completion completion;
        {
          string prefix = "";
          var completions = operators.ToArray();
          {
            var filtered_completions_array = operators
              .Where(o => o.StartsWith(word, StringComparison.InvariantCultureIgnoreCase))
              .Select(o => o.Substring(word.Length))
              .ToArray();

            if (filtered_completions_array.Length > 0)
            {
              completions = filtered_completions_array.Take(20).ToArray();
            }
          }

          Console.WriteLine("completions: " + completions.Join(";"));
          completion = new LineEditor.Completion(prefix, completions);
        }
        return completion;
      };

      string s;
      // The loop ends when Edit returns null, and blank lines are skipped without being evaluated.
      while ((s = le.Edit("shell> ", "")) != null)
      {
        string line = s?.ToString() ?? string.Empty;

        if (string.IsNullOrEmpty(line))
        {
          continue;
        }

        try
        {
          object ret = await ExpressionInterpreter.EvaluateCodeAsync(expression_context, line);
          Console.WriteLine(ExpressionHelper.FormatForDebugOutput(ret, DebugOutputFormatStyle.DEFAULT) ?? "");
        }
        catch (Exception ex)
        {
          // Unlike script mode, errors here go to stdout and the session carries on with the next
          // line.
          Console.WriteLine($"{ex}");
        }
      }
    }

    #endregion

    #region ShowHelp

    private static void ShowHelp(MonoOptionSet options)
    {
      string file_name = Process.GetCurrentProcess().ProcessName;

      Console.WriteLine("Usage: " + file_name + " [OPTIONS]");
      Console.WriteLine("Version: " + Platform.MSBuild.AppVersionName);
      Console.WriteLine();
      Console.WriteLine("Options:");
      options.WriteOptionDescriptions(Console.Out);
      Console.WriteLine();
    }

    #endregion

    #region ShowError

    private static void ShowError(Exception ex, MonoOptionSet options)
    {
      ShowError(ex.ToString(), options);
    }

    /// <summary>
    /// Prints the same usage block as ShowHelp, then the message with carriage returns dropped and
    /// each line indented by four spaces, so "a\r\nb" becomes "    a" and "    b". It only prints;
    /// ending the run is left to the caller, as MainLoopAsync does after a parse exception.
    /// </summary>
    private static void ShowError(string errorMessage, MonoOptionSet options)
    {
      string file_name = Process.GetCurrentProcess().ProcessName;

      Console.WriteLine("Usage: " + file_name + " [OPTIONS]");
      Console.WriteLine("Version: " + Platform.MSBuild.AppVersionName);
      Console.WriteLine();
      Console.WriteLine("Options:");
      options.WriteOptionDescriptions(Console.Out);
      Console.WriteLine();

      Console.WriteLine("Exception:");
      Console.WriteLine(errorMessage.Replace("\r","").Split('\n').Select(l => "    " + l).Join("\n"));
      Console.WriteLine();
    }

    #endregion

    #region Support Classes

    /// <summary>
    /// Every title is the given name, there are no static or dynamic servers, the database file
    /// name is fixed, and no table is syncable.
    /// </summary>
    public sealed class ShellApplicationInfo : IApplicationInfo
    {
      private readonly string _app_name;
      public ShellApplicationInfo(string app_name)
      {
        _app_name = app_name;
      }

      string IApplicationInfo.AppTitleLong => _app_name;
      string IApplicationInfo.AppTitleShort => _app_name;
      string IApplicationInfo.AppNameShort => _app_name;
      string IApplicationInfo.BuildComment => "";

      bool IApplicationInfo.IsExtendedSupportRelease => false;

      bool IApplicationInfo.HasDynamicServers => false;
      ImmutableArray<Server> IApplicationInfo.GetStaticServers() => ImmutableArray<Server>.Empty;

      string IApplicationInfo.GetDatabaseFileName(Wrapper wrapper, DatabaseOptions options) => "expression-shell.sqlite";

      bool IApplicationInfo.IsTableSyncable(Wrapper wrapper, string table_name) => false;
      bool IApplicationInfo.IsTableSyncable(Wrapper wrapper, string table_name, Server server) => false;
    }

    /// <summary>
    /// Stores the window context as the global variable "window_context", returns null from
    /// GetService for any name, loads no scripts and lists no script names.
    /// </summary>
    public sealed class ShellExpressionContext : ExpressionContextBase
    {
      public ShellExpressionContext(Wrapper wrapper, ShellWindowContext window_context, ServerIdentifier server_id, ExpressionSource caller)
        : base(wrapper, server_id, new[] { "app" }, caller)
      {
        _global_variables.SetVariable("window_context", window_context);
      }

      public override IService GetService(IExpressionContext context, string wrapper_name, string service_name)
      {
        return null;
      }

      /// <summary>
      /// Child contexts reuse this wrapper and server. If the caller's WindowContext is not a
      /// ShellWindowContext, the as-cast passes null.
      /// </summary>
      public override IExpressionContext CreateNewContext(ExpressionSource caller)
      {
        return new ShellExpressionContext(_wrapper, (caller.WindowContext as ShellWindowContext), _server_id, caller);
      }

      protected override void _loadScript(ScriptName script_name)
      {
      }

      protected override IEnumerable<ScriptName> _getScriptNames()
      {
        return ImmutableArray<ScriptName>.Empty;
      }
    }
    #endregion

    #region ShellWindowContext

    /// <summary>
    /// Window handle that only carries the Wrapper, so code reaching it through window_context can
    /// get back to the services.
    /// </summary>
    public sealed class ShellWindowContext : IBaseWindowHandle
    {
      private readonly Wrapper _wrapper;

      public ShellWindowContext(Wrapper wrapper)
      {
        _wrapper = wrapper;
      }

      public Wrapper Wrapper => _wrapper;
    }

    #endregion

    #region ShellTranslationService

    /// <summary>
    /// Claims only texts starting with '#'. The single known key returns a day-first date format,
    /// and any other '#' text comes back unchanged, '#' included.
    /// </summary>
    public sealed class ShellTranslationService : BaseService, ITranslationService
    {
      bool ITranslationService.CanTranslate(string text)
      {
        return text.StartsWith("#");
      }

      string ITranslationService.Translate(string text)
      {
        if (text == "#yyyy-MM-dd HH:mm")
        {
          return "dd.MM.yyyy HH:mm";
        }
        return text;
      }
    }
    #endregion
  }
}
