/*
 * Connects Xamarin.Forms to a web host. Init registers placeholder resource and property services
 * and sends Forms log output to the console. It then installs the web device info and platform
 * services and sets the desktop idiom. PlatformServices_Web answers the platform queries Forms
 * makes: main-thread work goes to WebMainThread, and native measuring goes to the renderer
 * WebRegistrar has stored on each element. Init has to run before Forms is used, and IsInitialized
 * turns later calls into no-ops. The mock classes and WPFTicker supply fixed label styles, an
 * empty property store and a ticker whose timer hooks do nothing.
 */
using System;
using ALVITIA.Web;
using FFImageLoading.Forms;
using ALVITIA.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Console = System.Console;

namespace ALVITIA.Web {

  public static class WebForms {

    /// <summary>
    /// This is set only as the last step of Init, so if a step throws, it stays false and the next
    /// call runs every step again.
    /// </summary>
    public static bool IsInitialized { get; private set; }

    public static void Init() {
      if( IsInitialized ) {
        return;
      }
      var name = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

      DependencyService.Register< MockResourcesProvider >();
      DependencyService.Register< MockDeserializer >();

      // The listener receives the category first and the message second, so each printed line
      // reads "[message] category".
      Xamarin.Forms.Internals.Log.Listeners.Add( new DelegateLogListener( ( c, m ) => Console.WriteLine( "[{0}] {1}", m, c ) ) );

      Device.SetTargetIdiom( TargetIdiom.Desktop );
      Device.PlatformServices = new PlatformServices_Web();
      Device.Info = new DeviceInfo_Web();
      ExpressionSearch.Default = new WPFExpressionSearch();
      Ticker.SetDefault( new WPFTicker() );

      Device.SetIdiom( TargetIdiom.Desktop );

      // The PlatformServices_Web constructor above also calls this; WebMainThread.Init creates its
      // thread only once, so the second call does nothing.
      WebMainThread.Init();

      // This reaches the non-public static IsRendererInitialized on CachedImage through reflection
      // and sets it to true. If no such property exists, the null-conditional skips the assignment
      // without raising an error.
      var fFImageLoadingFormsCachedImageProperty = typeof( CachedImage ).GetProperty( "IsRendererInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static );
      fFImageLoadingFormsCachedImageProperty?.SetValue( null, true );

      IsInitialized = true;
    }
  }

}

namespace ALVITIA.Web {

  /// <summary>
  /// Reports a fixed 1000 by 1000 screen with a scaling factor of 1, so pixel and scaled sizes
  /// always agree.
  /// </summary>
  internal class DeviceInfo_Web : DeviceInfo {

    public DeviceInfo_Web() {
      PixelScreenSize = new Size( 1000, 1000 );
      ScaledScreenSize = new Size( 1000, 1000 );
    }

    public override Size PixelScreenSize { get; }

    public override Size ScaledScreenSize { get; }

    public override double ScalingFactor => 1;

    protected override void Dispose( bool disposing ) {
      base.Dispose( disposing );
    }
  }

  public partial class PlatformServices_Web : IPlatformServices {

    /// <summary>
    /// WebMainThread's members dereference its thread without a null check, so the thread is
    /// created here, before IsInvokeRequired can be read.
    /// </summary>
    public PlatformServices_Web() {
      WebMainThread.Init();
    }

    public bool IsInvokeRequired => WebMainThread.IsInvokeRequired;

    public string RuntimePlatform => "Web";

    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public void OpenUriAction( Uri uri ) {
      System.Diagnostics.Process.Start( uri.AbsoluteUri );
    }

    /// <summary>
    /// A null action is dropped here and is never queued.
    /// </summary>
    public void BeginInvokeOnMainThread( Action action ) {
      if( action != null ) {
        WebMainThread.BeginInvokeOnMainThread( action );
      }
    }

    public Ticker CreateTicker() => new WPFTicker();

    public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

    /// <summary>
    /// Each hash byte becomes two lower-case hex digits, so byte 0x0A gives "0a" and the 16-byte
    /// MD5 hash becomes a 32-character string.
    /// </summary>
    public string GetMD5Hash( string input ) {
      using( var md5 = System.Security.Cryptography.MD5.Create() ) {
        var hash = md5.ComputeHash( System.Text.Encoding.UTF8.GetBytes( input ) );
        var sb = new System.Text.StringBuilder();

        for( int i = 0; i < hash.Length; i++ ) {
          sb.Append( hash[i].ToString( "x2" ) );
        }

        return sb.ToString();
      }
    }

    /// <summary>
    /// Every named size maps to 12, whatever the element type or flag.
    /// </summary>
    public double GetNamedSize( NamedSize size, Type targetElementType, bool useOldSizes ) => 12;

    /// <summary>
    /// The result is delivered through a TaskCompletionSource. Errors from creating or starting the
    /// request fault the task instead of being thrown to the caller. The cancellation token is
    /// checked only when the response callback runs.
    /// </summary>
    public System.Threading.Tasks.Task< System.IO.Stream > GetStreamAsync( Uri uri, System.Threading.CancellationToken cancellationToken ) {
      System.Net.HttpWebRequest request;
      var tcs = new System.Threading.Tasks.TaskCompletionSource< System.IO.Stream >();

      try {
        request = System.Net.WebRequest.CreateHttp( uri );
        request.BeginGetResponse( new AsyncCallback( ar => {
          if( cancellationToken.IsCancellationRequested ) {
            tcs.SetCanceled();
            return;
          }
          try {
            var response = request.EndGetResponse( ar );
            var s = response.GetResponseStream();
            tcs.TrySetResult( s );
          }
          catch( Exception exc ) {
            tcs.TrySetException( exc );
          }
        } ), null );
      }
      catch( Exception exc ) {
        tcs.TrySetException( exc );
      }

      return tcs.Task;
    }

    public IIsolatedStorageFile GetUserStoreForApplication() => new WPFIsolatedStorageFile( System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly() );

    public void StartTimer( TimeSpan interval, Func< bool > callback ) {
    }

    public void QuitApplication() =>
      System.Environment.Exit( 0 );

    /// <summary>
    /// Reads the renderer already stored on the view; it does not create one. A negative or
    /// infinite constraint becomes -1 and is passed as unspecified. For example, a width of 250.7
    /// becomes 250 and is marked specified, while PositiveInfinity becomes -1 and is marked
    /// unspecified.
    /// </summary>
    public SizeRequest GetNativeSize( VisualElement view, double widthConstraint, double heightConstraint ) {
      var renderer = WebRegistrar.GetRenderer( view );

      int width = !double.IsPositiveInfinity( widthConstraint ) && widthConstraint >= 0 ? (int)widthConstraint : -1;
      int height = !double.IsPositiveInfinity( heightConstraint ) && heightConstraint >= 0 ? (int)heightConstraint : -1;

      var result = renderer.GetDesiredSizeRequest(
        width: width,
        height: height,
        is_width_specified: width >= 0,
        is_height_specified: height >= 0
      );
      // When the renderer reports no minimum, the requested size also becomes the minimum.
      if( result.Minimum == Size.Zero ) {
        result.Minimum = result.Request;
      }

      return new SizeRequest( request: new Size( result.Request.Width, result.Request.Height ), minimum: new Size( result.Minimum.Width, result.Minimum.Height ) );
    }

    /// <summary>
    /// Every color name resolves to HotPink.
    /// </summary>
    public Color GetNamedColor( string name ) => Color.HotPink;
  }
}

namespace ALVITIA.Web {
  /// <summary>
  /// The body style has no setters. The other label styles step down by 10 in font size, from 50
  /// for the title to 10 for list item detail.
  /// </summary>
  class MockResourcesProvider : ISystemResourcesProvider {

    public IResourceDictionary GetSystemResources() {
      var dictionary = new ResourceDictionary();

      Style style = new Style( typeof( Label ) );
      dictionary[ Device.Styles.BodyStyleKey ] = style;

      style = new Style( typeof( Label ) );
      style.Setters.Add( Label.FontSizeProperty, 50 );
      dictionary[ Device.Styles.TitleStyleKey ] = style;

      style = new Style( typeof( Label ) );
      style.Setters.Add( Label.FontSizeProperty, 40 );
      dictionary[ Device.Styles.SubtitleStyleKey ] = style;

      style = new Style( typeof( Label ) );
      style.Setters.Add( Label.FontSizeProperty, 30 );
      dictionary[ Device.Styles.CaptionStyleKey ] = style;

      style = new Style( typeof( Label ) );
      style.Setters.Add( Label.FontSizeProperty, 20 );
      dictionary[ Device.Styles.ListItemTextStyleKey ] = style;

      style = new Style( typeof( Label ) );
      style.Setters.Add( Label.FontSizeProperty, 10 );
      dictionary[ Device.Styles.ListItemDetailTextStyleKey ] = style;

      return dictionary;
    }
  }

  /// <summary>
  /// Each load returns a new empty dictionary, and saving completes at once without keeping the
  /// properties.
  /// </summary>
  class MockDeserializer : IDeserializer {

    public System.Threading.Tasks.Task< System.Collections.Generic.IDictionary< string, object > > DeserializePropertiesAsync() => System.Threading.Tasks.Task.FromResult< System.Collections.Generic.IDictionary< string, object > >( new System.Collections.Generic.Dictionary< string, object >() );

    public System.Threading.Tasks.Task SerializePropertiesAsync( System.Collections.Generic.IDictionary< string, object > properties ) => System.Threading.Tasks.Task.FromResult( false );
  }

  class WPFTicker : Ticker {

    protected override void DisableTimer() {
    }

    protected override void EnableTimer() {
    }
  }

}
