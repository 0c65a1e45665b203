/*
 * A label that shows the field's stored string value. The value is read once in the constructor,
 * and nothing in this class updates it when the row changes later.
 */
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Expressions;

namespace ALVITIA.Retail {
    public class FormDataLabelControl : TextControl, IPermissionsDisable {

        private readonly IFormEntity row;
        private readonly IFormData form_data;
        private readonly IField field;
        public FormDataLabelControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context) {

            this.row = row;
            this.form_data = form_data;
            this.field = field;

            StyleId = field.field_name;

            Text = row.GetString(field);
        }
    }
}
