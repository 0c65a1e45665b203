/*
 * Selects the current legal documents and checks whether the user has consented to all of them.
 * GetCurrentLegals reduces the stored legals to the newest version per company and type, then
 * drops copies that appear on several servers. CheckIfConsentMissingThreaded opens a consent page
 * for the first unconsented document, then records the overall state through
 * WriteConsentsToConfig.
 */
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Models;
using static ALVITIA.Framework.FrameworkSettings;

namespace ALVITIA.Framework
{
    public sealed class LegalService : AbstractService<LegalModel>, IInAppFilteredService
    {
        public ImmutableArray<LegalModel> GetCurrentLegals()
        {
            // only show most recent version, depending on server order and legal id

            var legals = GetAll(1000).OrderBy(l => l.legal_order).ThenBy(l => l.server_id).ToList();

            // Iterates over a snapshot so items can be removed from legals during the loop.
            // Example: versions 1, 2 and 3 of one company's legal type leave only version 3.
            foreach (var legal in legals.ToImmutableArray())
            {
                if (legals.Any(l => 
                        l.legal_company_id == legal.legal_company_id && 
                        l.legal_type == legal.legal_type &&
                        l.legal_version_id > legal.legal_version_id))
                {
                    legals.Remove(legal);
                }
            }

            // Among entries with the same company, type, version and id on several servers, only
            // the one with the lowest server_id is kept.
            foreach (var legal in legals.ToImmutableArray())
            {
                if (legals.Any(l => 
                        l.legal_company_id == legal.legal_company_id && 
                        l.legal_type == legal.legal_type && 
                        l.legal_version_id == legal.legal_version_id &&
                        l.id == legal.id &&
                        l.server_id < legal.server_id))
                {
                    legals.Remove(legal);
                }
            }

            return legals.ToImmutableArray();
        }

        /// <summary>
        /// At most one consent page opens per call, for the first unconsented legal in legal_order;
        /// navigation is posted to the main thread while the settings write runs on the calling
        /// thread.
        /// </summary>
        public void CheckIfConsentMissingThreaded(IWindowContext window_context)
        {
            var legals = _wrapper.Get<LegalService>().GetCurrentLegals();

            foreach (var legal in legals)
            {
                if (legal.HasCurrentUserConsented() == false)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        window_context.GetNavigation().NavigateTo(new LegalConsentPage(window_context, legal));
                    });

                    break;
                }
            }

            WriteConsentsToConfig();
        }

        public void WriteConsentsToConfig()
        {
            // True when every current legal is consented, including when there are none; the
            // setting is written only when this value differs from the stored one.
            var any_missing = _wrapper.Get<LegalService>().GetCurrentLegals().All(l => l.HasCurrentUserConsented());

            if (_wrapper.Settings().Get(LegalHasAllConsents) != any_missing)
            {
                _wrapper.Settings().Set(LegalHasAllConsents, any_missing);
            }
        }
    }
}
