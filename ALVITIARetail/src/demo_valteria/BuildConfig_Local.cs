/*
 * Build configuration for one app variant. It sets titles, short name, database file base name,
 * German and English as visible languages, location and sync services, database cipher, and a
 * 300-second service interval. It opens HomePage as the main page and passes link routing and user
 * identification to Router.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace demo_valteria {
	public sealed class BuildConfig_Local : BuildConfig {
		public override string AppTitleLong { get; } = "DEMO VALTERIA";
		public override string AppTitleShort { get; } = "DEMO VALTERIA";
		public override string AppNameShort { get; } = "demo-valteria-v3";
		public override string DatabaseFileNameBase { get; } = "database-v30.sqlite";
		/// <summary>
		/// HashSet&lt;string&gt; with the default comparer is case-sensitive, so "DE" and "de"
		/// count as different languages.
		/// </summary>
		public override HashSet<string> VisibleLanguages { get; } = new HashSet<string> { "DE", "EN" };
		public override bool IsServiceLocationEnabled { get; } = true;
		public override bool IsServiceSyncEnabled { get; } = true;
		public override bool IsDatabaseCipherEnabled { get; } = true;
		public override bool DebugQueries { // true for debug
			[PermitDeadCode] get => false; }
		public override int RunServiceIntervalInSeconds {
			// 5 * 60 gives 300 seconds between service runs.
			[PermitDeadCode] get => 5 * 60; }

		/// <summary>
		/// The window context is cast to IBaseWindowHandle to reach its Wrapper, and a context
		/// without that interface throws InvalidCastException. HomePage is then opened on that
		/// wrapper's main thread with NavigationFlags.Replace, and the result is cast to
		/// BasePageControl.
		/// </summary>
		protected override Task _navigateToMainPageAsync(IWindowContext window_context) => MainThread.Of(((IBaseWindowHandle) window_context).Wrapper).InvokeOnMainThreadAsync(async () =>
			(BasePageControl) await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context), NavigationFlags.Replace));

		/// <summary>
		/// Being async void, this override gives the caller no Task, so the caller cannot wait for
		/// routing to finish.
		/// </summary>
		public override async void RouteLink(IWindowContext window_context, string url) => await Router.RouteLink(window_context, url);

		/// <summary>
		/// Passes the same context and url on to Router.GetUserIdentifier unchanged.
		/// </summary>
		public override string LinkGetUserIdentifier(IWindowContext window_context, string url) => Router.GetUserIdentifier(window_context, url);
	}
}
