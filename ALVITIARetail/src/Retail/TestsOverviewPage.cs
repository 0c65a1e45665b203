/*
 * Builds a scrolling column of buttons that open diagnostic pages or start self-test runs. For
 * each of the request, ticket and app rule kinds, one button opens the expression unit tests page
 * and another opens the function list page. Those pages are handed a factory that builds a new
 * rule context from _wrapper on each call, not a ready-made context. Two further buttons start
 * SelfTestsHelper with a new SelfTestsState: one without a filter and one limited to the
 * "Controls" test class.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using System;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The attribute attaches the "app-superadmin" permission string to this page as its default
    /// permissions.
    /// </summary>
    [DefaultPagePermissions("app-superadmin")]
    public sealed class TestsOverviewPage : PageControl, IPermissionsDisable
    {
        public TestsOverviewPage(IWindowContext window_context) : base(window_context, "#tests overview")
        {
            _layout = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 10d, Margin = 10d };

            // The ScrollView keeps all nine buttons reachable when their total height exceeds the
            // window.
            Content = new ScrollView() { Content = _layout };

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "Unit Tests Request Rule",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    // The lambda is a factory: every call creates a new RequestRuleContext from
                    // _wrapper with a null second argument, so each use by the target page gets an
                    // unshared context.
                    _window_context.GetNavigation().NavigateTo(new ExpressionUnitTestsPage(window_context, () => new RequestRuleContext(_wrapper, null)), NavigationFlags.None);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "Unit Tests Ticket Rule",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    // Same factory pattern as above, but producing TicketRuleContext instances.
                    _window_context.GetNavigation().NavigateTo(new ExpressionUnitTestsPage(window_context, () => new TicketRuleContext(_wrapper, null)), NavigationFlags.None);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "Unit Tests App Rule",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    // Same factory pattern, producing AppRuleContext instances.
                    _window_context.GetNavigation().NavigateTo(new ExpressionUnitTestsPage(window_context, () => new AppRuleContext(_wrapper, null)), NavigationFlags.None);
                })
            });


            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "List of functions (Request)",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    // The function list page gets the same kind of factory, so it and the unit
                    // test page never share a context instance.
                    _window_context.GetNavigation().NavigateTo(new ExpressionListPage(window_context, () => new RequestRuleContext(_wrapper, null)), NavigationFlags.None);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "List of functions (Ticket)",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    _window_context.GetNavigation().NavigateTo(new ExpressionListPage(window_context, () => new TicketRuleContext(_wrapper, null)), NavigationFlags.None);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "List of functions (App)",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    _window_context.GetNavigation().NavigateTo(new ExpressionListPage(window_context, () => new AppRuleContext(_wrapper, null)), NavigationFlags.None);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "Visibility Debug",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() =>
                {
                    // Unlike the pages above, the visibility debug page needs only the window
                    // context.
                    _window_context.GetNavigation().NavigateTo(new VisibilityDebugPage(window_context), NavigationFlags.None);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "Self Tests",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new AsyncCommand(async () =>
                {
                    // A new SelfTestsState is created on each click, so no settings carry over
                    // between runs; allowed_test_class_names keeps its default here.
                    SelfTestsHelper.Start(window_context, new SelfTestsState());
                    // The command's task completes only 2000 ms after Start returns, whatever
                    // Start does in the meantime.
                    await System.Threading.Tasks.Task.Delay(2000);
                })
            });

            _layout.Children.Add(new TextButton(window_context)
            {
                Text = "Self Tests (only controls)",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new AsyncCommand(async () =>
                {
                    // Setting allowed_test_class_names to the single name "Controls" is the only
                    // difference from the previous button.
                    SelfTestsHelper.Start(window_context, new SelfTestsState()
                    {
                        allowed_test_class_names = new string[] { "Controls" }
                    });
                    await System.Threading.Tasks.Task.Delay(2000);
                })
            });
        }

        /// <summary>
        /// Created once in the constructor, filled with the buttons and used as the ScrollView's
        /// content.
        /// </summary>
        private readonly StackLayout _layout;
    }
}
