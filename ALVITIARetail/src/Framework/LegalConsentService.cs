/*
 * Exposes the AbstractService operations for LegalConsentModel and adds nothing.
 */
using System.Collections.Immutable;
using ALVITIA.Forms;
using ALVITIA.Models;
using static ALVITIA.Framework.FrameworkSettings;

namespace ALVITIA.Framework
{
    public sealed class LegalConsentService : AbstractService<LegalConsentModel>
    {
    }
}
