/*
 * Interfaces for form models: comments, field definitions, file rows, form blocks, form comments,
 * form data entries and form entities. Blocks and data entries point to a parent block and a
 * parent tab, and they expose read and write rules as IExpression. A form entity ties these
 * together: it finds fields by name, reads and writes virtual field values, records changes, and
 * creates or lists the files and comments attached to a field. Most model fields are read-only
 * here, while the file model also allows writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	#region IComment

	public interface IComment {
		/// <summary>
		/// Besides its row fields, a comment exposes its Wrapper.
		/// </summary>
		Wrapper Wrapper { get; }

		#region Model fields

		RowIdentifier _id { get; }
		UnixTimestamp date { get; }
		string user_guid { get; }
		string text { get; }

		#endregion Model fields
	}

	#endregion IComment

	#region IField

	public interface IField {
		#region Model fields

		/// <summary>
		/// field_source to field_source4 are four separate strings. The three transform and barcode
		/// properties are typed as IExpression, not as raw strings.
		/// </summary>
		RowIdentifier field_id { get; }
		string field_title { get; }
		string field_name { get; }
		string field_type { get; }
		string field_source { get; }
		string field_source2 { get; }
		string field_source3 { get; }
		string field_source4 { get; }
		IExpression field_source_transform_row_code { get; }
		IExpression field_source_transform_label_code { get; }
		IExpression field_barcode_scanner_getrow_code { get; }
		string field_helptext { get; }
		bool field_use_app_cell_layout { get; }
		bool field_in_database { get; }
		bool field_has_barcode_scanner { get; }
		/// <summary>
		/// Each field_cachekey_include_* property is an independent boolean, so any combination may
		/// be set.
		/// </summary>
		bool field_cachekey_include_field { get; }
		bool field_cachekey_include_formdata { get; }
		bool field_cachekey_include_entity { get; }
		bool field_cachekey_include_shop { get; }
		bool field_cachekey_include_status { get; }
		bool field_cachekey_include_lifecycleevent { get; }
		bool field_is_shared_on_create { get; }
		bool field_is_shared_on_edit { get; }
		bool field_is_shared_ask_confirmation { get; }
		bool field_is_shared_allow_inconsistency { get; }

		#endregion Model fields

		Table Table { get; }
	}

	#endregion IField

	#region IFileModel

	/// <summary>
	/// A file model extends IModel and can be compared and converted to an option.
	/// </summary>
	public interface IFileModel: IModel, IComparable, IOptionConvertible {
		#region Model fields

		/// <summary>
		/// Unlike the other interfaces here, these model fields have setters, so implementers must
		/// accept writes.
		/// </summary>
		string local_file_path { get; set; }
		/// <summary>
		/// local_file_path and the two underscore-prefixed path variants are separate properties,
		/// and each can be set on its own.
		/// </summary>
		string _local_file_path_queued { get; set; }
		string _local_file_path_by_guid { get; set; }
		string comment { get; set; }
		RowIdentifier user_id { get; set; }
		UnixTimestamp ctime { get; set; }
		/// <summary>
		/// in_app is a uint rather than a bool, like the flag fields of blocks and data entries.
		/// Values other than 0 and 1 can therefore be stored.
		/// </summary>
		uint in_app { get; set; }

		#endregion Model fields

		/// <summary>
		/// Whether the row was changed since it was read or last saved.
		/// </summary>
		bool IsDirty { get; }

		UserModel GetUser();

		/// <summary>
		/// The thumbnail is exposed twice, as a plain base64 string and as a gzip base64 string,
		/// each with its own setter.
		/// </summary>
		string thumbnail_base64 { get; set; }

		string thumbnail_gzip_base64 { get; set; }
	}

	#endregion IFileModel

	#region IFormBlock

	public interface IFormBlock: IFormItem {
		#region Model fields

		/// <summary>
		/// A block stores both a parent block id and a parent tab id. GetParentBlock and
		/// GetParentTab return the matching objects.
		/// </summary>
		RowIdentifier form_block_id { get; }
		RowIdentifier form_block_parent_block_id { get; }
		RowIdentifier form_block_parent_tab_id { get; }
		string form_block_name { get; }
		string form_block_title { get; }
		uint form_block_show_title { get; }
		uint form_block_has_border { get; }

		#endregion Model fields

		IFormBlock GetParentBlock();
		IFormTab GetParentTab();
		/// <summary>
		/// Read and write rules come back as IExpression, the same type the data entries use.
		/// </summary>
		IExpression GetReadRule();
		IExpression GetWriteRule();

		Table Table { get; }
	}

	#endregion IFormBlock

	#region IFormCommentModel

	public interface IFormCommentModel: IModel, IComparable, IOptionConvertible {
		string GetHeaderCellText();

		string comment_text { get; }
	}

	#endregion IFormCommentModel

	#region IFormData

	public interface IFormData: IFormItem {
		#region Model fields

		/// <summary>
		/// Each entry links form_data_field_id to an IField, returned by GetRelatedField.
		/// form_data_order is a uint.
		/// </summary>
		RowIdentifier form_data_id { get; }
		RowIdentifier form_data_field_id { get; }
		RowIdentifier form_data_parent_block_id { get; }
		RowIdentifier form_data_parent_tab_id { get; }
		uint form_data_order { get; }
		string form_data_title { get; }
		string form_data_text { get; }
		string form_data_helptext { get; }
		uint form_data_read_in_app { get; }
		uint form_data_write_in_app { get; }
		uint form_data_required_in_app { get; }
		uint form_data_layout_show_title { get; }
		uint form_data_has_new_entry { get; }

		#endregion Model fields

		IField GetRelatedField();
		IExpression GetOptionFilterRule();
		IExpression GetReadRule();
		IExpression GetWriteRule();
		IExpression GetRequiredRule();
		/// <summary>
		/// ParseCode turns raw rule text into an IExpression and records the ExpressionSource
		/// caller. Its result has the same type as the Get*Rule methods.
		/// </summary>
		IExpression ParseCode(string rule_code, ExpressionSource caller);
		IFormBlock GetParentBlock();
		IFormTab GetParentTab();

		Table Table { get; }
	}

	#endregion IFormData

	#region IFormEntity

	/// <summary>
	/// Unlike the other models here, a form entity also implements IIndexedObject.
	/// </summary>
	public interface IFormEntity: IModel, IComparable, IOptionConvertible, IIndexedObject {
		RowIdentifier shop_id { get; }
		RowIdentifier status_id { get; }
		IFormEntityStatus GetStatus();
		void EnsureCache();
		IField SearchField(string field_name);
		Column GetColumn(IField field);
		/// <summary>
		/// GetVirtualField follows the try pattern: it returns a bool and passes the value out.
		/// SetVirtualField writes a value for the same IField.
		/// </summary>
		bool GetVirtualField(IField field, out string value);
		void SetVirtualField(IField field, string value);
		/// <summary>
		/// Changes can be marked by IField or by a plain name, and saving is a separate call.
		/// </summary>
		void MarkFieldChanged(IField field);
		void MarkSpecialFieldChanged(string name);
		void TriggerSave();
		/// <summary>
		/// A field's files and comments come back as ImmutableArray. CreateFileOfField wraps an
		/// existing IFileModel into an IFormFileModel for that field.
		/// </summary>
		System.Collections.Immutable.ImmutableArray<IFormFileModel> GetFilesOfField(IField field);
		System.Collections.Immutable.ImmutableArray<IFormCommentModel> GetCommentsOfField(IField field);
		IFormFileModel CreateFileOfField(IField field, IFileModel file);
		IFormCommentModel CreateCommentOfField(IField field, string text);
		void OnFileSetValuesOfField(FileModel fileModel, IField field);
		IExpressionContext NewRuleContext(ExpressionSource caller);
		ImmutableArray<IFormEntity> GetLinkedFormEntities();
		IReadOnlyDictionary<string, object> GetShopAssetReferenceData();
		/// <summary>
		/// Generic accessors read or write a property by string name, with the type chosen by the
		/// caller.
		/// </summary>
		T GetPropertyValue<T>(string name);
		void SetPropertyValue<T>(string name, T value);
	}

	#endregion IFormEntity
}
