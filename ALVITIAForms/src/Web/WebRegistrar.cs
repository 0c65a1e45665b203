/*
 * Maps element types to renderer factories and keeps each element's renderer in an attached
 * bindable property. GetOrCreateRenderer returns the stored renderer if one exists. Otherwise it
 * walks the element's type hierarchy, asking GetFactory at each level; GetFactory looks the
 * factory up in wrapper.Services and caches any factory it finds. If no level has a factory, it
 * logs a warning and falls back to a generic page, view or visual element factory.
 */
using ALVITIA.Forms;
using System;
using System.Collections.Generic;
using ALVITIA.Web;
using Xamarin.Forms;

namespace ALVITIA.Web {

  public static class WebRegistrar {

    /// <summary>
    /// Only factories that were found are cached, so a type without a factory is looked up in the
    /// services again on every call.
    /// </summary>
    static Dictionary< Type, IWebRendererFactory > _cache = new Dictionary< Type, IWebRendererFactory >();

    public static IWebRendererFactory GetFactory( Wrapper wrapper, Type elementType ) {
      IWebRendererFactory factory;

      if( _cache.TryGetValue( elementType, out factory ) ) {
        return factory;
      }

      var factoryType = typeof( IWebRendererFactory< > ).MakeGenericType( elementType );
      var serviceObject = wrapper.Services.Get( factoryType, false );

      factory = serviceObject as IWebRendererFactory;

      if( factory != null ) {
        _cache[ elementType ] = factory;
      }

      return factory;
    }

    public static readonly BindableProperty WebRendererProperty = BindableProperty.Create( "WebRenderer", typeof( WebBaseRenderer ), typeof( WebRegistrar ), null, BindingMode.OneWay );

    public static WebBaseRenderer GetRenderer( VisualElement bindable ) => (WebBaseRenderer)bindable.GetValue( WebRendererProperty );

    public static void SetRenderer( VisualElement bindable, WebBaseRenderer value ) => bindable.SetValue( WebRendererProperty, value );

    public static WebBaseRenderer GetOrCreateRenderer( Wrapper wrapper, VisualElement bindable ) {
      var renderer = (WebBaseRenderer)bindable.GetValue( WebRendererProperty );
      if( renderer == null ) {
        Type targetType = bindable.GetType();
        var visualType = typeof( View );

        IWebRendererFactory factory = null;
        // For a type derived from View, the walk stops before View itself is checked. For a type
        // outside View, such as a Page, it climbs until BaseType returns null past object.
        while( factory == null && targetType != null && targetType != visualType ) {
          factory = GetFactory( wrapper, targetType );
          targetType = targetType.BaseType;
        }
        if( factory == null ) {
          Log.Warning( $"Web factory not found: {bindable.GetType()}" );
          
          if( bindable is Page ) {
            factory = wrapper.Get< WebRendererFactory< WebPageRenderer, Page > >();
          }
          else if( bindable is View ) {
            factory = wrapper.Get< WebRendererFactory< WebViewRenderer, View > >();
          }
          else  {
            factory = wrapper.Get< WebRendererFactory< WebBaseRenderer, VisualElement > >();
          }
        }
        // At this point, factory is either a type-specific match or one of the three fallbacks.
        renderer = factory.CreateRenderer( wrapper, bindable );
      }
      return renderer;
    }
  }
}
