/*
 * Describes one footer: what to aggregate, how to align it, and the format string, which defaults
 * to "{0}".
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridFooterDefinition
    {
        public DataGridFooterType Type;
        public TextAlignment HorizontalTextAlignment;
        public string Format = "{0}";

        /// <summary>
        /// This single instance is handed to every footer cell that has no definition of its own.
        /// </summary>
        public static DataGridFooterDefinition None = new DataGridFooterDefinition
        {
             Type = DataGridFooterType.NONE
        };
    }
}
