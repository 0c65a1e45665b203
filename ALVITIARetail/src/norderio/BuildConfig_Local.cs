/*
 * Build configuration for a variant with German and English, location and sync services, database
 * cipher, a database version two above the base, and a 900-second service interval. It appends one
 * fixed server to the base list and opens HomePage as the main page.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace norderio {
	public sealed class BuildConfig_Local : BuildConfig {
		public override string AppTitleLong { get; } = "JALNENOR TALLEREL";
		public override string AppTitleShort { get; } = "JALNENOR TALLEREL";
		public override string AppNameShort { get; } = "jalnenor-tallerel-v3";
		public override string DatabaseFileNameBase { get; } = "database-v6.sqlite";
		public override HashSet<string> VisibleLanguages { get; } = new HashSet<string> { "DE", "EN" };
		public override bool IsServiceLocationEnabled { get; } = true;
		public override bool IsServiceSyncEnabled { get; } = true;
		public override bool IsDatabaseCipherEnabled { get; } = true;
		public override bool DebugQueries { // true for debug
			[PermitDeadCode] get => false; }
		public override int DatabaseVersion {
			// Adds 2 to the base version. If the base returns 5, this returns 7.
			[PermitDeadCode] get => base.DatabaseVersion + 2; }
		/// <summary>
		/// 15 * 60 gives 900 seconds between service runs.
		/// </summary>
		public override int RunServiceIntervalInSeconds { get; } = 15 * 60;

		/// <summary>
		/// The Add result is assigned back because ImmutableArray.Add returns a new array.
		/// </summary>
		public override ImmutableArray<Server> GetStaticServers() {
			var servers = base.GetStaticServers();
			// Server id 1 with tenant 1. The first lambda ignores its argument and returns a fixed
			// base URL, and the second returns null.
			servers = servers.Add(new Server((ServerIdentifier) 1, ServerIdentifier.Null, (TenantIdentifier) 1, "jalnenor", "", "tallerel", _ =>
						"https://jalnenor.tallerel.example/",
						_ => null, // no access rights url
						true, // 123 enabled
						true, // login enabled
						true, // autosync enabled
						true, // autoonlineauth enabled
						true, // ssl cert primary fingerprint enabled
						ImmutableArray<string>.Empty
					)
				);
			// The result is the base servers plus this single server at the end.
			return servers;
		}

		/// <summary>
		/// Same main-thread navigation as the other variants: cast to IBaseWindowHandle for the
		/// Wrapper, then open HomePage with NavigationFlags.Replace.
		/// </summary>
		protected override Task _navigateToMainPageAsync(IWindowContext window_context) => MainThread.Of(((IBaseWindowHandle) window_context).Wrapper).InvokeOnMainThreadAsync(async () =>
			(BasePageControl) await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context), NavigationFlags.Replace));
	}
}
