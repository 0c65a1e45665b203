/*
 * Builds a cache key for a field from optional segments: field name, form data id, entity id,
 * shop, status and lifecycle event. A segment is filled only when the field's matching flag is
 * set, and null form data or entity leaves it empty. Dashes are always written, keeping positions
 * fixed.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Models;
using System;
using System.Text;

namespace ALVITIA.Retail {

	public static class FormDataCacheKey {

		public static string Build(IField field, IFormData form_data, IFormEntity entity, Identifier lifecycle_event, params string[] payload) {
			if (field == null) {
				throw new ArgumentNullException(nameof(field));
			}

			var sb = new StringBuilder();

			if (field.field_cachekey_include_field) {
				sb.Append(field.field_name);
			}

			sb.Append("-");
			if (field.field_cachekey_include_formdata) {
				sb.Append(form_data?.form_data_id);
			}

			sb.Append("-");
			if (field.field_cachekey_include_entity) {
				sb.Append(entity?.id);
			}

			sb.Append("-");
			if (field.field_cachekey_include_shop) {
				sb.Append(entity?.shop_id);
			}

			sb.Append("-");
			if (field.field_cachekey_include_status) {
				sb.Append(entity?.status_id);
			}

			sb.Append("-");
			if (field.field_cachekey_include_lifecycleevent) {
				sb.Append(lifecycle_event);
			}

			// Example: only the field flag set, name "x", payload "a" gives "x------a".
			foreach (var p in payload) {
				sb.Append("-");
				sb.Append(p);
			}

			return sb.ToString();
		}
	}
}
