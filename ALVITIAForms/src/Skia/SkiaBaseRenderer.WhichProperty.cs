using System;
using System.Linq.Expressions;

namespace ALVITIA.Skia
{
	public partial class SkiaBaseRenderer
	{
		/// <summary>
		/// The name of the property the expression reads (<c>p => p.Progress</c> gives "Progress"),
		/// for comparing with PropertyChanged names.
		/// </summary>
		protected static string WhichProperty<T>(Expression<Func<T, object>> property)
		{
			var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
			return ((MemberExpression)body).Member.Name;
		}
	}
}
