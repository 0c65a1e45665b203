/*
 * Locates the IWindowContext for a UI element by walking up its parents, and provides an empty
 * context per wrapper for when none applies. FindOrReport adds a report to the user and falls back
 * to the first root page.
 */
using System;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public static class WindowContext
    {
        private static readonly Reference<IWindowContext> _empty_instances = Reference.Create<IWindowContext>( w => new NullWindowContext( w ) );

        public static IWindowContext GetEmpty( Wrapper wrapper )
        {
            // A null wrapper falls back to Wrappers.LatestInstance.
            wrapper ??= Wrappers.LatestInstance;
            return _empty_instances.GetValue( wrapper );
        }

        public static IWindowContext Find( Element element, bool verbose = true )
        {
            // At each element, a reference that returns a context wins. One that returns null does
            // not stop the search, but a RootPageControl ends it by returning itself.
            for ( Element temp_element = element; temp_element != null; temp_element = temp_element.Parent )
            {
                if ( temp_element is IWindowContextReference temp_window_context_reference )
                {
                    var temp_window_context = temp_window_context_reference.GetWindowContext();
                    if ( temp_window_context != null )
                        return temp_window_context;
                }

                if ( temp_element is RootPageControl temp_root_page )
                    return temp_root_page;
            }

            // Callers passing verbose false get null without any log entry.
            if ( verbose )
            {
                Log.Fatal( "Could not find window context: " + Environment.StackTrace );
            }

            return null;
        }

        public static IWindowContext FindOrReport( Element element )
        {
            // Find runs in verbose mode here, so a miss is logged as fatal and also reported to
            // the user.
            var result = Find( element );
            if ( result is null )
            {
                Log.ReportToUser( "Could not find window context: \n\n" + Environment.StackTrace );
                result = RootPageControl.FirstInstance;
            }

            return result;
        }
    }
}
