/*
 * Holds two values so one XAML constant converts implicitly to whichever of the two types its
 * target expects.
 */
namespace ALVITIA.Xaml.Extensions
{
	public sealed class XamlMultiEnum<T1, T2>
	{
		private readonly T1 _a;
		private readonly T2 _b;

		public XamlMultiEnum(T1 a, T2 b)
		{
			_a = a;
			_b = b;
		}

		public static implicit operator T1(XamlMultiEnum<T1, T2> o)
		{
			return o._a;
		}

		public static implicit operator T2(XamlMultiEnum<T1, T2> o)
		{
			return o._b;
		}
	}
}
