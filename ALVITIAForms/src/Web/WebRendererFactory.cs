/*
 * Builds TRenderer by reflection from the wrapper and element; TElement appears only in the
 * implemented interface.
 */
using System;
using Xamarin.Forms;


namespace ALVITIA.Web {

    public class WebRendererFactory<TRenderer, TElement> : BaseService, IWebRendererFactory<TElement> where TRenderer : WebBaseRenderer {

        public WebBaseRenderer CreateRenderer(Wrapper wrapper, VisualElement element) {
            return (WebBaseRenderer)Activator.CreateInstance(typeof(TRenderer), wrapper, element);
        }

    }

}
