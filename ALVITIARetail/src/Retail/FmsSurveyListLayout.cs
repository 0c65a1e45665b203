/*
 * Builds the list cells for survey actions and for surveys. In each class, InitializeCell
 * registers the text views, and each view gets a binder lambda that fills it from the bound row.
 * Survey action cells show the survey name, a label taken from the action's stored form values,
 * the id, the shop and the save time. Survey cells show the name, id, end date, diagnostics and a
 * last completion time looked up through FmsSurveyActionService. When its source value is missing,
 * each formatter returns an empty string, except the diagnostics one, which can return null.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using System;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Cell for one FmsSurveyActionModel, holding header, label, id, shop and completion time in
    /// that order.
    /// </summary>
    public sealed class FmsSurveyActionItemLayout : Framework.ItemLayout<FmsSurveyActionModel>
    {
        public FmsSurveyActionItemLayout(IWindowContext window_context)
            : base(window_context,
                   true)        
        {
        }

        /// <summary>
        /// Registers the views. In each binder, o is the view and row is the bound model, and the
        /// per-row text is computed there; the optional second lambda sets fixed styling on the
        /// view.
        /// </summary>
        protected override void InitializeCell()
        {
            // header
            _builder.AddText(0, 0, 1, 2,
                            (it, o, row) => { o.Text = _formatHeader(row); },
                            (o) =>
                            {
                                o.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
                            });
            // label
            _builder.AddText(1, 0, 1, 2,
                             (it, o, row) => { o.Text = _formatLabel(row); },
                             (o) =>
                             {
                                 o.Behaviors.Add(new OnlyVisibleIfNotEmptyBehavior(_window_context));
                             });
            // #id
            _builder.AddTextWithHeader(2,
                              "#id: ",
                              (it, o, row) => { o.Text = row.id < DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE &&
                                                          _wrapper.AuthenticationDetails.CurrentUser.HasRole("root",
                                                                                                             "app-admin",
                                                                                                             "app-debug") ?
                                                                            $"{row.id}" :
                                                                            String.Empty; },
                              header_bold: true);
            // #shop
            _builder.AddTextWithHeader(3,
                              "#shop: ",
                              (it, o, row) => { o.Text = _formatShop(row); },
                              header_bold: true);
            // #time_save
            _builder.AddTextWithHeader(4,
                              "#timestamp completed: ",
                              (it, o, row) => { o.Text = _formatTimeLastCompleted(row); },
                              header_bold: true);
        }

        private String _formatShop(FmsSurveyActionModel row)
        {
            // The shop is looked up only when the row asks for it through ShowShopInCell and has a
            // positive shop_id. A zero or negative id gives an empty string without calling
            // GetShop.
            if (row.ShowShopInCell && row.shop_id > 0)
                return row.GetShop().ToLabelLong("null");
            else
                return String.Empty;
        }

        /// <summary>
        /// Reads the label from the action's saved form values, using the survey's
        /// fms_survey_label_form_id, turned into a string, as the key into ActionData.mValues.
        /// </summary>
        private String _formatLabel(FmsSurveyActionModel row)
        {
            var survey = row.GetFmsSurvey();
            if (survey == null)
                return String.Empty;

            // The survey check comes first, so a row without a survey returns before the action is
            // loaded; ActionData is only read after this call.
            row.Load(); // need the action data 
            var label = String.Empty;
            // If ActionData or mValues is null, the null-conditional chain yields null, which is
            // not equal to true, so the method returns an empty string. A value that is found but
            // empty also returns empty. Example: a key "7" mapped to "Main entrance" returns "Main
            // entrance".
            if (row.ActionData?.mValues?.TryGetValue(survey.fms_survey_label_form_id.ToString() ?? "",
                                                     out label) == true &&
                String.IsNullOrEmpty(label) == false)
                return label;
            else
                return String.Empty;
        }

        /// <summary>
        /// The completion time comes straight from the action's own fms_survey_action_time_save,
        /// formatted as local time, unlike the survey cell, which asks the service.
        /// </summary>
        private String _formatTimeLastCompleted(FmsSurveyActionModel row)
        {
            if (row.fms_survey_action_time_save.IsNotNull())
                return row.fms_survey_action_time_save.FormatLocal();
            else
                return String.Empty;
        }

        /// <summary>
        /// A missing survey gives an empty header instead of a null dereference.
        /// </summary>
        private String _formatHeader(FmsSurveyActionModel row)
        {
            var survey = row.GetFmsSurvey();
            if (survey == null)
                return String.Empty;

            return survey.fms_survey_name;
        }

        /// <summary>
        /// Does nothing per row here; every value comes from the binders registered in
        /// InitializeCell.
        /// </summary>
        protected override void SetupCell(FmsSurveyActionModel row)
        {
        }
    }

    /// <summary>
    /// Cell for one FmsSurveyModel. It is laid out like the action cell, but shows an end date and
    /// diagnostics instead of label and shop.
    /// </summary>
    public sealed class FmsSurveyItemLayout : Framework.ItemLayout<FmsSurveyModel>
    {
        public FmsSurveyItemLayout(IWindowContext window_context)
            : base(window_context,
                   true)
        {
        }

        protected override void InitializeCell()
        {
            // header
            _builder.AddText(0, 0, 1, 2,
                            (it, o, row) => { o.Text = _formatHeader(row); },
                            (o) =>
                            {
                                o.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
                            });
            // #id
            _builder.AddTextWithHeader(1,
                              "#id: ",
                              (it, o, row) => { o.Text = row.id < DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE &&
                                                          _wrapper.AuthenticationDetails.CurrentUser.HasRole("root",
                                                                                                             "app-admin",
                                                                                                             "app-debug") ?
                                                                            $"{row.id}" :
                                                                            String.Empty; },
                              header_bold: true);
            // #valid until date
            _builder.AddTextWithHeader(2,
                              "#valid until date: ",
                              (it, o, row) => { o.Text = _formatTimeEnd(row); },
                              header_bold: true);
            // #timestamp completed
            _builder.AddTextWithHeader(3,
                              "#timestamp completed: ",
                              (it, o, row) => { o.Text = _formatTimeLastCompleted(row); },
                              header_bold: true);
            // #diagnostics
            _builder.AddTextWithHeader(4,
                                       "#diagnostics: ",
                                       (it, o, row) => { o.Text = _formatDiagnostics(row); },
                                       (o) => { o.LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap; },
                                       header_bold: true);
        }

        private String _formatTimeLastCompleted(FmsSurveyModel row)
        {
            // Asks FmsSurveyActionService for the latest completion of this survey. It passes the
            // current user's id, picked from user_ids by the row's server_id, and the row's
            // shop_id, read by property name. This runs each time the binder sets the text.
            var last_timestamp = _wrapper.Get<Framework.FmsSurveyActionService>().GetLastCompletedTimestamp(row,
                                                                                                           _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => row.server_id],
                                                                                                           row.GetPropertyValue<RowIdentifier>("shop_id"));
            if (last_timestamp.IsNotNull())
                return last_timestamp.FormatLocal();
            else
                return String.Empty;
        }

        private String _formatTimeEnd(FmsSurveyModel row)
        {
            // Keeps only the text before the first space of the local format, so a date-and-time
            // string such as "D T" becomes "D". A string with no space comes back whole.
            if (row.fms_survey_time_end.IsNotNull())
                return (row.fms_survey_time_end.FormatLocal().Split(' '))[0];
            else
                return String.Empty;
        }

        private String _formatHeader(FmsSurveyModel row) =>
            row.fms_survey_name;

        /// <summary>
        /// When Diagnostics is null, the text is set to null rather than String.Empty.
        /// </summary>
        private String _formatDiagnostics(FmsSurveyModel row) =>
            row.Diagnostics?.ToString();

        /// <summary>
        /// Does nothing per row, as in the action cell; all values come from the binders.
        /// </summary>
        protected override void SetupCell(FmsSurveyModel row)
        {
        }
    }
}
