using System;
using ALVITIA.Skia;

namespace ALVITIA.Forms
{
    public static class DesktopWindowExtensions
    {
        /// <summary>
        /// The renderer that draws the element; null while it is not shown.
        /// </summary>
        public static SkiaBaseRenderer GetRenderer(this IElementModel model) => SkiaRegistrar.GetRenderer(model);

        /// <summary>
        /// A further desktop window of the host the element is shown on, kept under the key.
        /// Throws on a host that has no further windows.
        /// </summary>
        public static IDesktopWindow AllocateDesktopWindow(this IElementModel model, string key)
        {
            var factory = model.GetRenderer()?.Platform?.SkiaWindow?.GetDesktopWindowFactory()
                ?? throw new InvalidOperationException("This host opens no further desktop windows.");
            return factory.AllocateDesktopWindow(key);
        }
    }
}
