/*
 * Gives FormText a fixed width of 200 and its own height request for simplified measurement.
 */
using ALVITIA.Forms;
using Xamarin.Forms;


namespace ALVITIA.Framework
{
    public partial class FormText : ISimplifiedMeasureControl
    {
        public double SimplifiedMeasureWidth => 200;
        public double SimplifiedMeasureHeight => HeightRequest;
    }
}
