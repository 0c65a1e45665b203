/*
 * Turns one test protocol message into a ResponseObject. The second space-separated token of the
 * message is read as a slash path: its first segment picks the command, and the rest, with '+' as
 * space and percent-escapes decoded, are the arguments. The expression commands evaluate the first
 * argument and return its printed value together with the captured log lines. Any exception after
 * the wrapper is read comes back as an error response instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

using Newtonsoft.Json;

namespace Framework.UITest {
  public static class Worker {
    public static async Task<ResponseObject> HandleMessageAsync(IWindowContext window_context, ProtocolMessage msg) {
      var wrapper = window_context.Wrapper;

      // the default response object
      ResponseObject result = new ResponseObject { Error = "unhandled message" };
      try {
        // remove first token
        var path_str = msg.Message.Split(' ')?.Skip(1).FirstOrDefault()?.TrimStart('/') ?? string.Empty;
        var parts = path_str.Split('/');
        string command = parts.FirstOrDefault();
        string[] commandArgs = parts.Skip(1).Select(p => Uri.UnescapeDataString(p.Replace("+", " "))).ToArray();

        DK_Benchmark.StartMethod(command, nameof(HandleMessageAsync));
        try {
          switch (command) {
            case "expression":
            case "expression-app": {
              if (commandArgs.Length >= 1) {
                string s_expr = commandArgs[0];
                string s_output = "";

                // this is to capture log statements
                var sb_log = new StringBuilder();

                try {
                  var ctx = new AppRuleContext(wrapper, window_context, ServerIdentifier.None, new ExpressionSource {
                    WindowContext = window_context,
                    ClassName = nameof(Worker),
                    MethodName = nameof(HandleMessageAsync),
                  });
                  // Each log call made by the expression becomes one line of sb_log, which is
                  // returned as Error, so Error here carries log output rather than a failure.
                  ctx.AddLogHandler((s_type, idx, s_func) => {
                    sb_log.Append($"{s_type}_{idx}: {s_func()}\n");
                  });
                  var o = await ExpressionInterpreter.EvaluateCodeAsync(ctx, $"{{ {s_expr} }}");
                  Log.Debug($"Expression evaluation: {s_expr}");
                  s_output += ExpressionHelper.ToString(o);
                }
                catch (Exception ex) {
                  // Evaluation errors go into Message instead of the outer catch, so the log
                  // captured so far is still returned.
                  s_output += (s_output.Length > 0 ? "\n\n" : "");
                  s_output += $"{ex}";
                }
                s_output = s_output.ToUnicodeLettersAndAscii();

                result = new ResponseObject {
                  Message = s_output,
                  Error = sb_log.ToString(),
                };
                break;
              }
              // Reached only when no argument was given.
              throw new MessageException("invalid arguments: " + commandArgs.Join(", "));
            }
            default:
              throw new MessageException("unknown path: " + path_str);
          }
        }
        finally {
          DK_Benchmark.StopMethod(command, nameof(HandleMessageAsync));
        }
      }
      catch (Exception ex) {

        Log.Error(ex);
        if (ex is MessageException) {
          result = new ResponseObject { Error = ex.Message };
        }
        else {
          result = new ResponseObject { Error = "exception: " + ex };
        }
        Log.Fatal(ex);
      }
      return result;
    }
  }
}
