/*
 * Build configuration for another app variant. It sets titles, short name, database file base
 * name, German and English, location and sync services, database cipher, a hidden time icon, a
 * database version one above the base, and a 900-second service interval. The first page is
 * TourplannerSelectTenantPage, not HomePage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Retail.Tourplanner.Pages;
using ALVITIA.Standard;

namespace dk_tourplanner {
	public sealed class BuildConfig_Local : BuildConfig {
		public override string AppTitleLong { get; } = "syvonex Tourenplaner";
		public override string AppTitleShort { get; } = "dkTourenplaner";
		public override string AppNameShort { get; } = "dk-tourplanner-v3";
		public override string DatabaseFileNameBase { get; } = "database-v11.sqlite";
		public override HashSet<string> VisibleLanguages { get; } = new HashSet<string> { "DE", "EN" };
		public override bool IsServiceLocationEnabled { get; } = true;
		public override bool IsServiceSyncEnabled { get; } = true;
		public override bool IsDatabaseCipherEnabled { get; } = true;
		/// <summary>
		/// This variant overrides the time icon visibility to false.
		/// </summary>
		public override bool IsTimeIconVisible { get; } = false;
		public override bool DebugQueries { // true for debug
			[PermitDeadCode] get => false; }
		public override int DatabaseVersion {
			// Adds 1 to the base version. If the base returns 5, this returns 6.
			[PermitDeadCode] get => base.DatabaseVersion + 1; }
		/// <summary>
		/// 15 * 60 gives 900 seconds. As an auto-property initializer, the value is computed once
		/// per instance.
		/// </summary>
		public override int RunServiceIntervalInSeconds { get; } = 15 * 60;

		/// <summary>
		/// Same main-thread navigation as the other variants, with the Wrapper taken through the
		/// IBaseWindowHandle cast, but it opens TourplannerSelectTenantPage.
		/// </summary>
		protected override Task _navigateToMainPageAsync(IWindowContext window_context) => MainThread.Of(((IBaseWindowHandle) window_context).Wrapper).InvokeOnMainThreadAsync(async () =>
			(BasePageControl) await window_context.GetNavigation().NavigateToAsync(new TourplannerSelectTenantPage(window_context), NavigationFlags.Replace));
	}
}
