/*
 * Converts the text of its first parameter from Markdown to HTML with Markdig, and a null value is
 * rendered as empty input.
 */
using Markdig;
using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class MarkdownToHtmlExpression : BaseExpression
	{
		public MarkdownToHtmlExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var value = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0)) ?? string.Empty;
			return Markdig.Markdown.ToHtml(value.Replace("\n", "\r\n"), _markdownPipeline.Value);
		}

		/// <summary>
		/// The pipeline with Markdig's advanced extensions is built once, on first use, and shared
		/// by every instance of this class.
		/// </summary>
		private static Lazy<MarkdownPipeline> _markdownPipeline = new Lazy<MarkdownPipeline>(() =>
			new MarkdownPipelineBuilder().UseAdvancedExtensions().Build());
	}
}
