/*
 * Declares a sealed class with only an empty public constructor; it holds no state and does no
 * work.
 */
using System.Collections.Immutable;

using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Retail;
using ALVITIA.Retail.Postool;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Retail.Request;

namespace ALVITIA.Retail
{
    public sealed class RolloutDummyCheckoutAction
    {
        public RolloutDummyCheckoutAction()
        {
        }
    }
}
