/*
 * Sets the app's configuration: titles, database file name and cipher flag, visible language
 * codes, service switches with a run interval, and two static sync servers added after the base
 * list. After startup it navigates to HomePage through the window's main-thread invoker and
 * removes the initial page from navigation.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Appls.Documents;
using ALVITIA.Centric;
using ALVITIA.Diagnostics;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.SyncEngine;

namespace daldetec {
  public sealed class BuildConfig_Local : BuildConfig {
    public override string AppTitleLong { get; } = "Nordlicht Handel Datenbank";
    public override string AppTitleShort { get; } = "NH DB";
    public override string AppNameShort { get; } = "wb-tallerel-v3";
    public override string DatabaseFileNameBase { get; } = "database-v1.sqlite";
    public override HashSet<string> VisibleLanguages { get; } = new HashSet<string> {
      "DE", "EN", "CZ", "SK", "NL", "FR", "PL", "BG", "ET", "IT", "HR", "LV", "LT", "PT", "RO", "ES", "HU"
    };
    public override bool IsServiceLocationEnabled { get; } = true;
    public override bool IsServiceSyncEnabled { get; } = true;
    public override bool IsDatabaseCipherEnabled { get; } = true;
    /// <summary>
    /// 15 * 60 = 900 seconds.
    /// </summary>
    public override int RunServiceIntervalInSeconds { get; } = 15 * 60;

    /// <summary>
    /// With no initializer and no constructor in this class, this stays false.
    /// </summary>
    public override bool DebugQueries {
      get;
    }

    /// <summary>
    /// Returns the base value unchanged.
    /// </summary>
    public override int DatabaseVersion {
      get => base.DatabaseVersion;
    }

    public override ImmutableArray<Server> GetStaticServers() {
      // ImmutableArray.Add returns a new array, so each result is reassigned; the final order is
      // base servers, then primary, then secondary.
      var servers = base.GetStaticServers();

      // Both servers share name and group and are read-only with sync enabled; each url delegate
      // ignores its hint and returns a fixed address.
      servers = servers.Add(new Server(
          id: ServerIdentifier.Primary,
          ServerIdentifier.None,
          tenantId: TenantIdentifier.Wb,
          name: "wb",
          role: "pritator",
          group: "tallerel",
          url: hint => "https://primary.store-sync.example/",
          backupUrl: null,
          isVisible: true,
          isSyncEnabled: true,
          isReadOnly: true,
          isLiveScanEnabled: true,
          isDocumentFormAssignmentEditable: true,
          documentTypes: ImmutableArray<string>.Empty
      ));

      servers = servers.Add(new Server(
          id: ServerIdentifier.Secondary,
          ServerIdentifier.None,
          tenantId: TenantIdentifier.Pritator,
          name: "wb",
          role: "obreto",
          group: "tallerel",
          url: hint => "https://estore.store-sync.example/",
          backupUrl: null,
          isVisible: true,
          isSyncEnabled: true,
          isReadOnly: true,
          isLiveScanEnabled: true,
          isDocumentFormAssignmentEditable: true,
          documentTypes: ImmutableArray<string>.Empty
      ));

      return servers;
    }

    protected override Task _navigateToMainPageAsync(IWindowContext window_context) {
      return MainThread.Of(window_context.Wrapper).InvokeOnMainThreadAsync(async () => {
        return await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context), NavigationFlags.RemoveInitialPage);
      });
    }
  }
}
