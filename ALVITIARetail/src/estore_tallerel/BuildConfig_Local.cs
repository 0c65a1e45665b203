/*
 * Build configuration for a variant with German, English and Czech, location and sync services,
 * database cipher, the base database version, and a 900-second service interval. It appends three
 * fixed servers to the base server list and opens HomePage as the main page. Each server has its
 * own server id and tenant id, a lambda that ignores its argument and returns a fixed base URL, a
 * lambda that returns null, and five enabled switches.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace estore_tallerel {
	public sealed class BuildConfig_Local : BuildConfig {
		public override string AppTitleLong { get; } = "eStore";
		public override string AppTitleShort { get; } = "eStore";
		public override string AppNameShort { get; } = "estore-tallerel-v3";
		public override string DatabaseFileNameBase { get; } = "database-v2.sqlite";
		/// <summary>
		/// Three languages are visible here, against two in the other variants.
		/// </summary>
		public override HashSet<string> VisibleLanguages { get; } = new HashSet<string> { "DE", "EN", "CZ" };
		public override bool IsServiceLocationEnabled { get; } = true;
		public override bool IsServiceSyncEnabled { get; } = true;
		public override bool IsDatabaseCipherEnabled { get; } = true;
		public override bool DebugQueries { // true for debug
			[PermitDeadCode] get => false; }
		public override int DatabaseVersion {
			// Returns the base version unchanged.
			[PermitDeadCode] get => base.DatabaseVersion; }
		public override int RunServiceIntervalInSeconds { get; } = 15 * 60;

		/// <summary>
		/// ImmutableArray.Add returns a new array and leaves the original untouched. Each result is
		/// therefore assigned back to servers, or the addition would be lost.
		/// </summary>
		public override ImmutableArray<Server> GetStaticServers() {
			var servers = base.GetStaticServers();
			// Server id 1 with tenant 15. The discard parameter means the URL does not depend on
			// the argument passed.
			servers = servers.Add(new Server((ServerIdentifier) 1, ServerIdentifier.Null, (TenantIdentifier) 15, "wb", "obreto", "tallerel", _ =>
						"https://estore.wb-obreto.example/",
						_ => null, // no access rights url
						true, // 123 enabled
						true, // login enabled
						true, // autosync enabled
						true, // autoonlineauth enabled
						true, // ssl cert primary fingerprint enabled
						ImmutableArray<string>.Empty
					)
				);
			// Server id 2 with tenant 11, built in the same shape as the first.
			servers = servers.Add(new Server((ServerIdentifier) 2, ServerIdentifier.Null, (TenantIdentifier) 11, "wb", "pritator", "tallerel", _ =>
						"https://pritator.wb.tallerel.example/",
						_ => null, // no access rights url
						true, // 123 enabled
						true, // login enabled
						true, // autosync enabled
						true, // autoonlineauth enabled
						true, // ssl cert primary fingerprint enabled
						ImmutableArray<string>.Empty
					)
				);
			// Server id 3 with tenant 16, built in the same shape.
			servers = servers.Add(new Server((ServerIdentifier) 3, ServerIdentifier.Null, (TenantIdentifier) 16, "cynovio", "", "tallerel", _ =>
						"https://cynovio.estore.example/",
						_ => null, // no access rights url
						true, // 123 enabled
						true, // login enabled
						true, // autosync enabled
						true, // autoonlineauth enabled
						true, // ssl cert primary fingerprint enabled
						ImmutableArray<string>.Empty
					)
				);
			// The result holds the base servers followed by the three added here, in the order
			// added.
			return servers;
		}

		protected override Task _navigateToMainPageAsync(IWindowContext window_context) => MainThread.Of(((IBaseWindowHandle) window_context).Wrapper).InvokeOnMainThreadAsync(async () =>
			(BasePageControl) await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context), NavigationFlags.Replace));
	}
}
