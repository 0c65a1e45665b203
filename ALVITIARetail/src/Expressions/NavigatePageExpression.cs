/*
 * Navigates the calling window to a page given either as a page object or as a page name. A name
 * is matched against the BasePageControl types in this assembly by comparing cleaned names, and
 * the matching type is built through its public parameterless constructor. Failures are logged and
 * the method still returns true.
 */
namespace ALVITIA.Expressions
{
	using System;
	using System.Collections.Immutable;
	using System.Linq;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Forms;
	using Logging;

	
	public sealed class NavigatePageExpression : BaseExpression
	{
		public NavigatePageExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator,
		                                                                                                    source)
		{
		}

		/// <summary>
		/// Matches every character outside ASCII letters and digits, so Replace deletes them.
		/// </summary>
		private static readonly Regex rgxAlphaNumericOnly = new Regex(@"[^a-zA-Z0-9]");

		private static string toCleanName(string input)
		{
			// Lowercasing comes first, so both cases survive the regex. For example,
			// "Order-Details Page" and a type named OrderDetailsPage both become
			// "orderdetailspage", and null becomes the empty string.
			return rgxAlphaNumericOnly.Replace((input?.ToLowerInvariant()) ?? string.Empty, "");
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var activity = interpreter.Context.Caller.WindowContext;

			if (activity is IWindowContext window_context)
			{
				var page_handle = await interpreter.evaluate_param_async(0);
				BasePageControl page_instance = null;

				// A page object already produced by another expression is used as is, which skips
				// the name lookup and reflection.
				if (page_handle is BasePageControl expression_page)
				{
					page_instance = expression_page;
				}
				else
				{
					var page_name = ExpressionHelper.ToString(page_handle);
					var pageCleanName = toCleanName(page_name);

					// These debug entries do not stop the method. With a missing name or an
					// unknown type, the steps below find no constructor and page_instance stays
					// null.
					if (string.IsNullOrEmpty(page_name))
						context.AddLog(LogLevel.Debug,
						               0,
						               () => { return "Cannot navigate to a page: page parameter is missing"; });

					Log.Information($"Prepare navigate to Page: {page_name}");

					// The first type whose clean name matches wins, so page classes that differ
					// only in case or punctuation cannot be told apart.
					var page_type = _getPageTypes().FirstOrDefault(t => toCleanName(t.Name) == pageCleanName);
					if (page_type == null)
						context.AddLog(LogLevel.Debug,
						               0,
						               () =>
						               {
							               return $"Cannot navigate to page \"{page_name}\" (clean name: {pageCleanName}): page does not exist";
						               });

					var constructors = page_type?.GetConstructors().Where(c => c.GetParameters().Length == 0) ?? Enumerable.Empty<ConstructorInfo>();
					foreach (var constructor in constructors)
					{
						Log.Information($"Calling page constructor: {constructor}");

						// Constructor failures are caught and logged, which leaves page_instance
						// null instead of failing the expression.
						try
						{
							if (constructor.Invoke(new object[0]) is BasePageControl instance)
							{
								page_instance = instance;
								Log.Information("Call to page constructor succeeded.");
							}
							else
							{
								Log.Information("Call to page constructor did not return a page.");
							}
						}
						catch (Exception ex)
						{
							Log.Information($"Call to page constructor failed: {ex}.");
						}
					}
				}

				if (page_instance != null)
				{
					Log.Information($"Navigating to Page: {page_instance.GetType()}");

					window_context.GetNavigation().NavigateTo(() => { return page_instance; });

					Log.Information($"Navigated to Page: {page_instance.GetType()}");
				}
				else
				{
					Log.Information($"No page instance found.");
				}
			}
			else
			{
				context.AddLog(LogLevel.Debug,
				               0,
				               () =>
				               {
					               return "Cannot navigate back when running in an expression context with no window context.";
				               });
			}

			return true;
		}

		private static ImmutableArray<Type> _getPageTypes()
		{
			// If some types cannot be loaded, GetTypes throws ReflectionTypeLoadException. The
			// handler logs each loader error and falls back to the non-null entries of ex.Types,
			// which are the types that did load.
			try
			{
				return typeof(NavigatePageExpression).GetTypeInfo().Assembly.GetTypes()
				                                     .Where(t => typeof(BasePageControl).IsAssignableFrom(t))
				                                     .ToImmutableArray();
			}
			catch (ReflectionTypeLoadException ex)
			{
				Log.Warning(ex);

				// Handle logging here
				foreach (var loaderException in ex.LoaderExceptions)
				{
					Log.Warning($"{nameof(ReflectionTypeLoadException)}: {loaderException}");
				}

				// If it crashed, just get good types.
				var validTypes = new System.Collections.Generic.List<Type>();
				foreach (var type in ex.Types)
				{
					try
					{
						if (type != null)
							validTypes.Add(type);
					}
					catch (BadImageFormatException) // these types can be part of the array!
					{
					}
				}

				Log.Warning($"Found {validTypes.Count} valid types in the assembly.");
				return validTypes.ToImmutableArray();
			}
		}
	}
}
