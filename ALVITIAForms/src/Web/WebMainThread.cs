/*
 * Holds one InvokableThread that acts as the main thread for the web host. Init creates it lazily,
 * and every other member forwards to it, so Init must run before any of them is used.
 */
using System;
using ALVITIA.Standard;
using System.Security.Cryptography;

namespace ALVITIA.Web {
  public static class WebMainThread {
    static private InvokableThread _thread;

    public static void Init() {
      if( _thread == null ) {
        _thread = new InvokableThread( null, "WebMainThread" );
      }
    }

    public static bool IsInvokeRequired => _thread.IsInvokeRequired;

    public static void BeginInvokeOnMainThread( Action action ) {
      _thread.QueueInvoke( action );
    }

    public static void WaitForInvokeOnMainThread( Action action ) {
      _thread.WaitForInvoke( action );
    }
  }
}
