/*
 * Finds and creates a Skia renderer for an element model. EnsureRendererExists returns early if
 * the model already has a renderer for this platform. Otherwise it walks the element's type and
 * its base types, asking Wrapper services for an ISkiaRendererFactory of each type, and falls back
 * to a page, view or base renderer factory when none is found. Factories that are found are cached
 * per type in a static dictionary. The return value of CreateRenderer is not kept here.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public static class SkiaRegistrar
    {
        /// <summary>
        /// Only successful lookups are stored, so a type with no factory is looked up again on
        /// every call. Keys are element types only, so a factory found through one Wrapper is
        /// returned for later calls with any Wrapper.
        /// </summary>
        private static readonly Dictionary<Type, ISkiaRendererFactory> _cache = new Dictionary<Type, ISkiaRendererFactory>();

        public static ISkiaRendererFactory GetFactory(Wrapper wrapper, Type elementType)
        {
            if (_cache.TryGetValue(elementType, out var result))
            {
                return result;
            }

            // Example: for element type Button this asks the services for
            // ISkiaRendererFactory<Button>.
            var service_type = typeof(ISkiaRendererFactory<>).MakeGenericType(elementType);
            if (wrapper.Services.Get(service_type, canFail: false) is ISkiaRendererFactory factory)
            {
                result = factory;

                _cache[elementType] = factory;
            }

            return result;
        }

        public static SkiaBaseRenderer GetRenderer(IElementModel bindable)
        {
            return bindable.SkiaRenderer;
        }

        public static void SetRenderer(IElementModel bindable, SkiaBaseRenderer value)
        {
            bindable.SkiaRenderer = value;
        }

        public static void EnsureRendererExists(Wrapper wrapper, SkiaPlatform platform, IElementModel model)
        {
            var current_renderer = GetRenderer(model);
            if (current_renderer != null && current_renderer.Platform == platform)
            {
                return;
            }

            var bindable_type = model.Element.GetType();
            var root_type = typeof(Xamarin.Forms.View);

            // try to find renderer
            // non-class members (ex: VisualElement) are not supported
            ISkiaRendererFactory factory = null;
            // Example: for MyButton : Button : View, the loop asks for MyButton, then Button, and
            // stops at View without asking for it. For a type that does not derive from View, the
            // walk continues up to object and ends when BaseType is null.
            while (factory == null && bindable_type != null && bindable_type != root_type)
            {
                factory = GetFactory(wrapper, bindable_type);
                bindable_type = bindable_type.BaseType;
            }

            // if not found, use our default implementation
            // all Xamarin.Forms.View are covered like this
            if (factory == null)
            {
                if (SkiaPlatform.IS_DEBUG)
                {
                    Log.Warning($"Skia factory not found: {model.Element.GetType()}");
                }

                if (model.Element is Xamarin.Forms.Page)
                {
                    factory = wrapper.Get<SkiaRendererFactory<SkiaPageRenderer, Xamarin.Forms.Page>>();
                }
                else if (model.Element is Xamarin.Forms.View)
                {
                    factory = wrapper.Get<SkiaRendererFactory<SkiaViewRenderer, Xamarin.Forms.View>>();
                }
                else
                {
                    factory = wrapper.Get<SkiaRendererFactory<SkiaBaseRenderer, VisualElement>>();
                }
            }

            var _ = factory.CreateRenderer(platform, model);
        }
    }

    public class SkiaRendererFactory<TRenderer, TElement> : BaseService, ISkiaRendererFactory<TElement>
             where TRenderer : SkiaBaseRenderer
    {
        /// <summary>
        /// Builds TRenderer by reflection with the arguments (platform, model.Element). A TRenderer
        /// without a public constructor accepting these two arguments makes CreateInstance throw.
        /// </summary>
        public SkiaBaseRenderer CreateRenderer(SkiaPlatform platform, IElementModel model)
        {
            return (SkiaBaseRenderer)Activator.CreateInstance(typeof(TRenderer), new object[] { platform, model.Element });
        }
    }
}
