/*
 * Builds a form cell that lists the saved comments of one field of a form row and lets the user
 * add new ones. Local functions in the constructor share the isEditorShown flag. The show button
 * marks a special field changed and opens the editor. The submit button closes the editor,
 * triggers a row save and, if the trimmed text is not empty, creates, saves and appends a comment.
 * Each comment becomes a header cell plus a read-only text cell inserted before firstButtonCell,
 * so the comment history always sits above the editor and buttons.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public class FormDataCommentControl : ResponsiveTable, IPermissionsDisable, IPhotoControlRowParent
	{
		readonly IFormEntity row;
		readonly IFormData form_data;
		readonly IField field;

		public FormDataCommentControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, Expressions.IFormRuleViewCollection view_collection)
		: base(window_context)
		{
			this.row = row;
			this.form_data = form_data;
			this.field = field;

			StyleId = field.field_name;

			// Assigned only when the editor cell is added below; the existing comments are added
			// after that, so every InsertBefore has a real anchor.
			ResponsiveCell firstButtonCell = null;

			var editorComment = new TextEditMultilineControl(_window_context)
			{
				HeightRequest = 125,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Placeholder = "#request_comment_text placeholder".Translate()
			};

			var buttonSubmitComment = new TextButton(_window_context)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#request_comment button add send".Translate(),
				ColorType = ColorType.Accent
			};

			var buttonShowComment = new TextButton(_window_context)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#request_comment button add show".Translate(),
				ColorType = ColorType.Accent
			};

			// Shared by the local functions below; starting false means the first _updateEditor
			// call shows only the show button.
			bool isEditorShown = false;

			// Both branches set the same four scope entries to opposite values, so the show button
			// and the submit button are never visible together.
			void _updateEditor()
			{
				if (isEditorShown)
				{
					DeclarationScope.IsValid[buttonSubmitComment] = false;
					DeclarationScope.IsVisible[buttonShowComment] = false;
					DeclarationScope.IsVisible[new BindableObject[] { buttonSubmitComment, editorComment }] = true;
					DeclarationScope.IsValidatable[editorComment] = Validatability.Validatable;
				}
				else
				{
					DeclarationScope.IsValid[buttonSubmitComment] = true;
					DeclarationScope.IsVisible[buttonShowComment] = true;
					DeclarationScope.IsVisible[new BindableObject[] { buttonSubmitComment, editorComment }] = false;
					DeclarationScope.IsValidatable[editorComment] = Validatability.NotValidatable;
				}
			}

			// Closes the editor and triggers the row save before reading the text, then clears the
			// editor before the await.
			async void _submitComment()
			{
				isEditorShown = false;
				_updateEditor();
				row.TriggerSave();

				// Null text becomes empty, and text made only of whitespace trims to empty, so no
				// comment is created for it.
				var comment_text = (editorComment.Text ?? string.Empty).Trim().UppercaseFirst();
				editorComment.Text = string.Empty;

				if (!string.IsNullOrEmpty(comment_text))
				{
					// The comment is appended to the list only after SaveAsync completes.
					var comment = row.CreateCommentOfField(field, comment_text);
					await comment.SaveAsync();
					_add(comment);
				}
			}

			void _showComment()
			{
				// Marks the special field "RequestCommentModel" as changed on the row before the
				// editor opens.
				this.row.MarkSpecialFieldChanged("RequestCommentModel");

				isEditorShown = true;
				_updateEditor();
			}

			// Both cells go before firstButtonCell in order, so the header stays above its text
			// and each new comment lands below earlier ones, just above the editor.
			void _add(IFormCommentModel comment)
			{
				var label_header = new ResponsiveHeaderCell(_window_context)
				{
					Text = comment.GetHeaderCellText(),
					IsMeasureContentAllowed = true
				};
				this.InsertBefore(label_header, firstButtonCell);
				var editorComment_section = new TextControl(_window_context)
				{
					MarkupLanguage = MarkupLanguage._HtmlSafe,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = (comment.comment_text ?? string.Empty).Trim().UppercaseFirst(),
					LineBreakMode = LineBreakMode.WordWrap
				};
				// Disabling the text cell keeps shown comments read-only.
				DeclarationScope.IsEnabled[editorComment_section] = false;
				var commentSectionHolder = new ResponsiveDataCell(_window_context)
				{
					Content = editorComment_section,
					IsMeasureContentAllowed = true,
				};
				this.InsertBefore(commentSectionHolder, firstButtonCell);
			}

			buttonSubmitComment.ClickedCommand = new Command(_submitComment);
			buttonShowComment.ClickedCommand = new Command(_showComment);

			// ADD BUTTONS
			this.Add(firstButtonCell = new ResponsiveCell(window_context) { Content = editorComment, S = 100, M = 100, L = 100 });
			// Each button gets a spacer header cell, 50 wide at every size, in front of it.
			var submitCommentHeader = new ResponsiveHeaderCell(window_context) { Clear = true, S = 50, M = 50, L = 50 };
			this.Add(submitCommentHeader);
			this.Add(new ResponsiveCell(window_context) { Content = buttonSubmitComment, S = 50, M = 50, L = 50 });

			var showCommentHeader = new ResponsiveHeaderCell(window_context) { Clear = true, S = 50, M = 50, L = 50 };
			this.Add(showCommentHeader);
			this.Add(new ResponsiveCell(window_context) { Content = buttonShowComment, S = 50, M = 50, L = 50 });

			// Makes each button the master of its header cell with HideBoth, tying the header to
			// the button whose visibility _updateEditor switches.
			submitCommentHeader.SetMaster(buttonSubmitComment, type: MasterSlaveRelationshipType.HideBoth);
			showCommentHeader.SetMaster(buttonShowComment, type: MasterSlaveRelationshipType.HideBoth);

			// Sets the initial state, editor hidden, before the existing comments are loaded.
			_updateEditor();

			// Existing comments are added in the order GetCommentsOfField returns them; the debug
			// log lists their ids.
			var comments = row.GetCommentsOfField(field);
			Log.Debug($"comments of field {field}: {comments.Select(_ => _.id).Join(", ")}");

			foreach (var comment in comments)
			{
				_add(comment);
			}
		}

		private static readonly System.Collections.Generic.Dictionary<string, LazyCommonList> _lists = new System.Collections.Generic.Dictionary<string, Framework.LazyCommonList>();

		#region IPhotoControlRowParent
		/// <summary>
		/// Row height is half the page width: a page 400 wide gives rows 200 high.
		/// </summary>
		int IPhotoControlRowParent.GetRowHeight() => (int)(_window_context.GetPageBounds().Width * 0.5);
		int IPhotoControlRowParent.GetRowWidth() => _wrapper.Get<DeviceInformation.IDeviceService>().ScreenWidth;
		/// <summary>
		/// Image width is the fixed fraction 0.4, not a pixel count.
		/// </summary>
		float IPhotoControlRowParent.GetImageWidth() => 0.4f;
		public Aspect GetImageAspect() => Aspect.AspectFill;
		#endregion

	}
}
