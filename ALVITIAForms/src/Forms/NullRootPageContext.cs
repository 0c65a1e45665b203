/*
 * IRootPageContext that supplies nothing: its master page ignores page and menu changes, there are
 * no additional icons and no template selector, and the menu icon is always allowed. Its master
 * page still runs MasterPage's constructor, so it gets a toolbar and a background like any other.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class NullRootPageContext : IRootPageContext
    {
        private sealed class NullMasterPage : MasterPage
        {
            public NullMasterPage( IWindowContext window_context ) : base( window_context )
            {
            }

            public override Task SetPageAsync( BasePageControl page ) => Task.CompletedTask;

            public override Task SetMenuAsync( MenuDefinition menu ) => Task.CompletedTask;
        }

        MasterPage IRootPageContext.CreateMasterPage( IWindowContext window_context )
        {
            // A new NullMasterPage is created on every call rather than cached.
            return new NullMasterPage( window_context );
        }

        ImmutableArray<View> IRootPageContext.GetAdditionalIcons( RootPageControl root_page, string suffix )
        {
            return ImmutableArray<View>.Empty;
        }

        bool IRootPageContext.ShouldEverShowAdditionalIcon( RootPageControl root_page, View a )
        {
            return false;
        }

        bool IRootPageContext.ShouldEverShowMenuIcon( RootPageControl root_page )
        {
            return true;
        }

        DataTemplateSelector IRootPageContext.GetTemplateSelector( IWindowContext window_context )
        {
            return null;
        }
    }
}
