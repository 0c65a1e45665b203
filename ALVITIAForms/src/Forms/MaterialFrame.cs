using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A frame whose shadow is given as a material elevation (applied by the platform renderer).
	/// </summary>
	public class MaterialFrame : Frame
	{
		public static readonly BindableProperty ElevationProperty = BindableProperty.Create(nameof(Elevation), typeof(double), typeof(MaterialFrame), 0.0);

		public double Elevation
		{
			get { return (double)GetValue(ElevationProperty); }
			set { SetValue(ElevationProperty, value); }
		}
	}
}
