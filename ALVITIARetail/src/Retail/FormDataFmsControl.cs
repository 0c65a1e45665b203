/*
 * A button, labelled with field_source2, that opens the Fms survey page for the row. On click it
 * looks up the row's shop and resolves the survey from field_source. It then loads the survey
 * action whose id is stored in the row's field and navigates to FormEntityPage_Fms with these, the
 * row, the field and the view collection. A missing shop or survey stops the click with a
 * translated message and a log entry.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    public class FormDataFmsControl : StackLayout, IPermissionsDisable {

        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        public FormDataFmsControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) {

            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _row = row;
            _form_data = form_data;
            _field = field;

            StyleId = field.field_name;

            var button = new TextButton(window_context) {
                Text = field.field_source2,
                ClickedCommand = new AsyncCommand(async () => {
                    // Any exception thrown during lookup or navigation is only logged, so the user
                    // stays on the form without a message.
                    try {
                        var shop = _wrapper.Get<ShopService>().GetById(row.server_id, row.shop_id);
                        if(shop == null) {
                            Dialogs.OpenMessageBox(window_context, "#shop not found".Translate());
                            Log.Fatal($"No shop found with id '{row.shop_id}'.");
                            return;
                        }

                        var code = field.field_source;

                        FmsSurveyModel survey;
                        // An all-digit code is taken as a numeric survey id, for example "42". Any
                        // other code is looked up as a guid. An empty code also takes the id path,
                        // because All is true for an empty sequence.
                        if(code.All(c => char.IsDigit(c))) {
                            survey = _wrapper.Get<FmsSurveyService>().GetById(row.server_id, (RowIdentifier)code.ToLong());
                        } else {
                            var surveys = _wrapper.Get<FmsSurveyService>().GetByGuid(row.server_id, code);
                            // Of several surveys with the guid, the first is used. A null result
                            // gives a null survey.
                            survey = surveys?.FirstOrDefault();
                        }

                        if(survey == null) {
                            Dialogs.OpenMessageBox(window_context, "#fms survey not found".Translate());
                            Log.Fatal($"No survey found with guid '{code}'.");
                            return;
                        }

                        // The row's stored value is parsed as the survey action id. The action
                        // found is passed to the page without a null check.
                        var value = _row.GetString(_field).ToLong();
                        var survey_action = _wrapper.Get<FmsSurveyActionService>().GetById(_row.server_id, (RowIdentifier)value);
                        var form_data_fms_page = new FormEntityPage_Fms(_window_context, shop, row, field, survey, survey_action, view_collection, row.GetShopAssetReferenceData());
                        await _window_context.GetNavigation().NavigateToAsync(form_data_fms_page);
                    } catch(Exception ex) {
                        Log.Fatal(ex);
                    }
                })
            };

            Children.Add(button);
            
        }

    }
}
