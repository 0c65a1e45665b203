/*
 * Builds the list of form cells, views and deferred rule callbacks for one entity row from flat
 * lists of form data, blocks and tabs, and also turns form data into label/text pairs for list
 * cells. RenderAsync walks the tree recursively: RenderItemsAsync orders siblings, RenderItemAsync
 * dispatches on the item's runtime type, and the data, block and tab renderers append
 * FormControlInfo entries to one shared result list. Parent/child links are found by filtering the
 * flat lists on parent block and tab ids. Visibility and enablement come from static flags at
 * render time and from rules whose evaluation is stored in ApplyRulesFunc. The depth and
 * style_id_history arguments feed log indentation and the AutomationId/StyleId of cells.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Threading;
using ALVITIA.Expressions;
using ALVITIA.Forms.Properties;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public static class FormExtensions
	{
		/// <summary>
		/// Entry point: creates the result list and starts the recursion at depth 0 with an empty
		/// style id path, returning every entry appended along the way.
		/// </summary>
		public static async Task<IReadOnlyList<FormControlInfo>> RenderAsync(ALVITIA.Forms.IWindowContext window_context, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, ALVITIA.Expressions.IFormRuleViewCollection view_collection)
		{
			var ret = new List<FormControlInfo>();
			await RenderAsync(window_context, ret, row, form_datas, form_blocks, form_tabs, view_collection, 0, "");
			return ret;
		}

		#region RenderAsync

		/// <summary>
		/// Renders FormTabExtensions.MainTab first, then each of form_tabs, so main-tab entries
		/// always come before the other tabs' entries in the result.
		/// </summary>
		public static async Task RenderAsync(ALVITIA.Forms.IWindowContext window_context, List<FormControlInfo> result, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, ALVITIA.Expressions.IFormRuleViewCollection view_collection, int depth, string style_id_history)
		{
			await FormExtensions.RenderItemAsync(window_context, result, row, form_datas, form_blocks, form_tabs, FormTabExtensions.MainTab, view_collection, (depth + 1), style_id_history+$"MainTab > ");
			await FormExtensions.RenderItemsAsync(window_context, result, row, form_datas, form_blocks, form_tabs, form_tabs, view_collection, (depth + 1), style_id_history + $"form_tabs > ");
		}

		/// <summary>
		/// Renders siblings one at a time in ascending form_item_order; OrderBy is stable, so items
		/// with equal order keep their input order. The depth is used only to indent log lines.
		/// </summary>
		public static async Task RenderItemsAsync(ALVITIA.Forms.IWindowContext window_context, List<FormControlInfo> result, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, IEnumerable<IFormItem> form_items, ALVITIA.Expressions.IFormRuleViewCollection view_collection, int depth, string style_id_history)
		{
			Log.Debug($"{new string(' ', depth * 2)} RenderItems");

			foreach (var form_item in form_items.OrderBy((f) => f.form_item_order))
			{
				// Returns control to the scheduler between items so a long form does not render in
				// one uninterrupted run.
				await Task.Yield();

				await FormExtensions.RenderItemAsync(window_context, result, row, form_datas, form_blocks, form_tabs, form_item, view_collection, (depth + 1), style_id_history);
			}
		}

		/// <summary>
		/// Chooses the renderer from the item's runtime type, checked as form data, then block,
		/// then tab; a null item or any other type adds nothing and completes at once.
		/// </summary>
		public static Task RenderItemAsync(ALVITIA.Forms.IWindowContext window_context, List<FormControlInfo> result, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, IFormItem form_item, ALVITIA.Expressions.IFormRuleViewCollection view_collection, int depth, string style_id_history)
		{
			Log.Debug($"{new string(' ', depth * 2)} RenderItem: " + form_item?.GetType().Name);
			if (form_item is IFormData form_data)
				return RenderFormDataAsync(window_context, result, row, form_datas, form_blocks, form_tabs, form_data, view_collection, (depth + 1), style_id_history);
			if (form_item is IFormBlock form_block)
				return RenderFormBlockAsync(window_context, result, row, form_datas, form_blocks, form_tabs, form_block, view_collection, (depth + 1), style_id_history);
			if (form_item is IFormTab form_tab)
				return RenderFormTabAsync(window_context, result, row, form_datas, form_blocks, form_tabs, form_tab, view_collection, (depth + 1), style_id_history);

			return Task.CompletedTask;
		}

		/// <summary>
		/// Emits up to two entries for one form data: an optional title cell, then one of three
		/// content cells. Fixed text wins over a field; with no text and no resolvable field, an
		/// error text cell is shown instead.
		/// </summary>
		public static async Task RenderFormDataAsync(ALVITIA.Forms.IWindowContext window_context, List<FormControlInfo> result, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, IFormData form_data, ALVITIA.Expressions.IFormRuleViewCollection view_collection, int depth, string style_id_history)
		{
			// Form data not readable in the app produces nothing at all, not even its title.
			if (form_data.form_data_read_in_app == 0) return;

			// Local helper shared by the rule closures below; it looks the related field up each
			// time it runs and sets no variables when there is none.
			void _setFieldVariables(IExpressionContext context)
			{
				var related_field = form_data.GetRelatedField();
				if (related_field != null)
				{
					context.SetVariable("fieldid", related_field.field_id);
					context.SetVariable("fieldname", related_field.field_name);
					context.SetVariable("fieldtype", related_field.field_type);
				}
			}

			// Extends the style id path with the title reduced to alphanumerics, whitespace and
			// dashes, with the dashes then removed; for example "First-Name" becomes
			// "RenderFormData_FirstName > ".
			style_id_history += $"RenderFormData_{form_data.form_data_title.ToAlphaNumericOnly(ALVITIA.StringExtensions.AlphaNumericFlags.WhiteSpace | ALVITIA.StringExtensions.AlphaNumericFlags.MinusDash).Replace("-", "")}" + " > ";
			Log.Debug($"{new string(' ', depth * 2)} " + style_id_history);

			// Falls back from the form data title to the related field's title, then to an empty
			// string; NullIfEmpty makes an empty title fall through as well.
			var title = form_data.form_data_title?.NullIfEmpty() ?? form_data.GetRelatedField()?.field_title?.NullIfEmpty() ?? string.Empty;
			var translated_title = title.Translate();

			ResponsiveHeaderCell cell_for_title = null;
			if (form_data.form_data_layout_show_title != 0)
			{
				// A colon is appended unless the translated title already has a colon or question
				// mark, so "Name" shows as "Name:" while "Valid?" stays as is.
				cell_for_title = new ResponsiveHeaderCell(window_context)
				{
					Text = translated_title.Any((c) => c == ':' || c == '?') ? translated_title : $"{translated_title}:"
				};

				result.Add(new FormControlInfo
				{
					Cell = cell_for_title
				});
			}

			// Static text branch: the form data carries its own text, so the translated text is
			// shown read-only and no field control is built.
			if (form_data.form_data_text is string data_text && !string.IsNullOrEmpty(data_text))
			{
				var dataControl = new ALVITIA.Forms.TextControl(window_context)
				{
					Text = data_text.Translate(),
					FontAttributes = Xamarin.Forms.FontAttributes.None,
					VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
					LineBreakMode = LineBreakMode.WordWrap,
				};

				var dataCell = new ResponsiveDataCell(window_context)
				{
					Content = dataControl,
				};

				// Without a title cell the data cell gets Always = 100; with one it keeps its
				// default.
				if (form_data.form_data_layout_show_title == 0)
				{
					dataCell.Always = 100;	
				}

				if (cell_for_title != null)
				{
					// Links the title cell to the data control with the AlwaysVisible and Read
					// relationship flags.
					cell_for_title.SetMaster(dataControl, MasterSlaveRelationshipType.AlwaysVisible | MasterSlaveRelationshipType.Read);
				}

				// The rule callback is stored, not run; only the read rule and the status/type
				// rules apply, since plain text has nothing to write.
				result.Add(new FormControlInfo { Cell = dataCell, Field = form_data.GetRelatedField(), View = dataControl, ApplyRulesFunc = async () =>
					{
						bool read_from_rule_of_data = await view_collection.ExecuteRuleAsync(form_data.GetReadRule(), true, new ExpressionSource
						{
							WindowContext = window_context,
							CodeTableName = form_data.Table?.TableName,
							CodeColumnName = "GetReadRule",
							CodeEntityId = form_data.form_data_id
						});

						// Each rule source writes under its own scope key, here
						// "form_data_GetReadRule", so other sources use different keys on the same
						// control.
						dataControl.SetIsVisibleScoped("form_data_GetReadRule", read_from_rule_of_data ? NullableBool.True : NullableBool.False);	
						await _applyStatusAndTypeRulesAsync(window_context, dataControl, row, view_collection, (context) =>
						{
							_setFieldVariables(context);
							context.SetVariable("permission", "read");
						});
					},
				});

				return;
			}

			// Field branch: builds an editable control for the related field and attaches help,
			// validation and the read/write rules.
			var form_data_field = form_data.GetRelatedField();
			if (form_data_field != null)
			{
				if (cell_for_title != null)
				{
					// Help text prefers the form data's own text, then the field's; help is only
					// offered when a title cell exists to carry it.
					var helptext = form_data.form_data_helptext?.NullIfEmpty() ?? form_data_field.field_helptext?.NullIfEmpty();
					if (!string.IsNullOrEmpty(helptext))
					{
						cell_for_title.EnableHelp("#help dialog title".Translate(), helptext);
					}
				}

				var dataControl = await FormDataControl.CreateAsync(window_context, row, form_data, form_data_field, view_collection);

				// The cell uses the accumulated style id path as both AutomationId and StyleId.
				var dataCell = new ResponsiveDataCell(window_context)
				{
					Content = dataControl,
					AutomationId = style_id_history,
					StyleId = style_id_history,
				};

				if (form_data.form_data_layout_show_title == 0)
				{
					dataCell.Always = 100;
				}

				if (cell_for_title != null)
				{
					cell_for_title.SetMaster(dataControl, MasterSlaveRelationshipType.AlwaysVisible | MasterSlaveRelationshipType.Read);
				}

				// Static flags: only a value of exactly 1 enables writing or makes the field
				// required; 0 or any other value gives False or NotRequired.
				dataControl.SetIsEnabledScoped("form_data_write_in_app", form_data.form_data_write_in_app == 1 ? NullableBool.True : NullableBool.False);
				dataControl.SetIsValidatableScoped("form_data_required_in_app", form_data.form_data_required_in_app == 1 ? Validatability.Required : Validatability.NotRequired);
				// Registers a callback that evaluates the required rule and sets the control's
				// required state under the "form_data_GetRequiredRule" scope. The read and write
				// rules pass true as the second ExecuteRuleAsync argument, and this one passes
				// false.
				dataControl.SetPreValidationFunction(async (b) =>
				{
					bool is_required_from_rule_of_data = await view_collection.ExecuteRuleAsync(form_data.GetRequiredRule(), false, new ExpressionSource
					{
						WindowContext = window_context,
						CodeTableName = form_data.Table?.TableName,
						CodeColumnName = "GetReadRule",
						CodeEntityId = form_data.form_data_id
					});

					b.SetIsValidatableScoped("form_data_GetRequiredRule", is_required_from_rule_of_data ? Validatability.Required : Validatability.NotRequired);
				});

				// The deferred callback evaluates read and write rules with the field variables
				// and a "permission" variable of "read" or "write", then applies status and type
				// rules.
				result.Add(new FormControlInfo () { Cell = dataCell, View = dataControl, ApplyRulesFunc = async () =>
				{
					bool read_from_rule = await view_collection.ExecuteRuleAsync(form_data.GetReadRule(), true, new ExpressionSource
					{
						WindowContext = window_context,
						CodeTableName = form_data.Table?.TableName,
						CodeColumnName = "GetReadRule",
						CodeEntityId = form_data.form_data_id
					}, context =>
					{
						_setFieldVariables(context);
						context.SetVariable("permission", "read");
					});

					bool write_from_rule = await view_collection.ExecuteRuleAsync(form_data.GetWriteRule(), true, new ExpressionSource
					{
						WindowContext = window_context,
						CodeTableName = form_data.Table?.TableName,
						CodeColumnName = "GetWriteRule",
						CodeEntityId = form_data.form_data_id
					}, context =>
					{
						_setFieldVariables(context);
						context.SetVariable("permission", "write");
					});

					dataControl.SetIsVisibleScoped("form_data_GetReadRule", read_from_rule ? NullableBool.True : NullableBool.False);
					dataControl.SetIsEnabledScoped("form_data_GetWriteRule", write_from_rule ? NullableBool.True : NullableBool.False);

					await _applyStatusAndTypeRulesAsync(window_context, dataControl, row, view_collection, _setFieldVariables);
					
					// Controls implementing IFormDataControl get a post-rules hook, and can
					// override the cell's Always value with their own width; a null width keeps
					// the value set earlier.
					if (dataControl is IFormDataControl formDataControl)
					{
						await formDataControl.AfterAppliedRulesAsync();

						int? data_cell_width = formDataControl.GetDataCellWidth();
						if(data_cell_width != null)
						{
							int data_cell_width_value = (int)data_cell_width;
							dataCell.Always = data_cell_width_value;
						}
					}
				}, Field = form_data_field });
				
				return;
			}

			// Fallback when the form data has neither text nor a resolvable field: shows a
			// translated message with the form data id, title and field id so the misconfiguration
			// is visible on the form.
			var dataControl2 = new ALVITIA.Forms.TextControl(window_context)
			{
				Text = "#form data doesnt have a valid field: ".Translate() + $"#{form_data.form_data_id} '{form_data.form_data_title}', field: '{form_data.form_data_field_id}'",
				FontAttributes = Xamarin.Forms.FontAttributes.None,
				VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap
			};

			ResponsiveDataCell dataCell2 = new ResponsiveDataCell(window_context)
			{
				Content = dataControl2,
				AutomationId = style_id_history,
				StyleId = style_id_history,
			};

			if (form_data.form_data_layout_show_title == 0)
			{
				dataCell2.Always = 100;
			}

			if (cell_for_title != null)
			{
				cell_for_title.SetMaster(dataControl2, MasterSlaveRelationshipType.AlwaysVisible | MasterSlaveRelationshipType.Read);
			}

			// No rule callback and no Field are attached, so this entry is never affected by
			// rules.
			result.Add(new FormControlInfo { Cell = dataCell2, View = dataControl2 });
		}

		/// <summary>
		/// Renders a block's direct children, then adds one extra entry per child entry whose
		/// callback applies the block's read/write rules to that child's view.
		/// </summary>
		public static async Task RenderFormBlockAsync(ALVITIA.Forms.IWindowContext window_context, List<FormControlInfo> result, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, ALVITIA.Models.IFormBlock form_block, ALVITIA.Expressions.IFormRuleViewCollection view_collection, int depth, string style_id_history)
		{
			var form_block_id = form_block.form_block_id;

			style_id_history += $"RenderFormBlock_{form_block.form_block_id}" + " > ";
			Log.Debug($"{new string(' ', depth * 2)} " + style_id_history);

			// Direct children have this block as parent and no tab parent (tab id 0); items
			// attached to both a block and a tab are never picked here.
			var child_form_datas = form_datas.Where((f) => f.form_data_parent_block_id == form_block_id && f.form_data_parent_tab_id == 0);
			var child_form_blocks = form_blocks.Where((f) => f.form_block_parent_block_id == form_block_id && f.form_block_parent_tab_id == 0);

			// Children render into a separate list so the block knows exactly which entries it
			// wraps; they are then copied unchanged into the result.
			var result_for_block = new List<FormControlInfo>();
			await RenderItemsAsync(window_context, result_for_block, row, form_datas, form_blocks, form_tabs, child_form_datas.Concat<IFormItem>(child_form_blocks), view_collection, (depth + 1), style_id_history);

			result.AddRange(result_for_block);
			// Entries without a View, such as title cells and the rule-only entries of a nested
			// block, get wrappers whose callback does nothing. Entries from nested blocks do have
			// views, so an outer block's rules reach every control inside it.
			foreach (var o in result_for_block)
			{
				result.Add(new FormControlInfo
				{
					ApplyRulesFunc = async () =>
					{
						var view = o.View;
						if (view != null)
						{
							// Block rules get blockid, blockname, blocktitle and a "permission"
							// variable in their context, and write under their own
							// "form_block_..." scope keys.
							bool read_from_rule_of_block = await view_collection.ExecuteRuleAsync(form_block.GetReadRule(), true, new ExpressionSource
							{
								WindowContext = window_context,
								CodeTableName = form_block.Table?.TableName,
								CodeColumnName = "GetReadRule",
								CodeEntityId = form_block.form_block_id
							}, context =>
							{
								context.SetVariable("blockid", form_block.form_block_id);
								context.SetVariable("blockname", form_block.form_block_name);
								context.SetVariable("blocktitle", form_block.form_block_title);
								context.SetVariable("permission", "read");
							});

							bool write_from_rule_of_block = await view_collection.ExecuteRuleAsync(form_block.GetWriteRule(), true, new ExpressionSource
							{
								WindowContext = window_context,
								CodeTableName = form_block.Table?.TableName,
								CodeColumnName = "GetWriteRule",
								CodeEntityId = form_block.form_block_id
							}, context =>
							{
								context.SetVariable("blockid", form_block.form_block_id);
								context.SetVariable("blockname", form_block.form_block_name);
								context.SetVariable("blocktitle", form_block.form_block_title);
								context.SetVariable("permission", "write");
							});

							view.SetIsVisibleScoped("form_block_GetReadRule", read_from_rule_of_block ? NullableBool.True : NullableBool.False);
							view.SetIsEnabledScoped("form_block_GetWriteRule", write_from_rule_of_block ? NullableBool.True : NullableBool.False);
							
						}
					},
				});
			}
		}

		/// <summary>
		/// Renders a tab as a collapsible group: header plus a body holding the child cells, with
		/// tab-level static flags and rules on the group itself.
		/// </summary>
		public static async Task RenderFormTabAsync(ALVITIA.Forms.IWindowContext window_context, List<FormControlInfo> result, IFormEntity row, IReadOnlyList<IFormData> form_datas, IReadOnlyList<ALVITIA.Models.IFormBlock> form_blocks, IReadOnlyList<IFormTab> form_tabs, ALVITIA.Models.IFormTab form_tab, ALVITIA.Expressions.IFormRuleViewCollection view_collection, int depth, string style_id_history)
		{
			style_id_history += $"RenderFormTab_{form_tab.form_tab_title.ToAlphaNumericOnly(ALVITIA.StringExtensions.AlphaNumericFlags.WhiteSpace | ALVITIA.StringExtensions.AlphaNumericFlags.MinusDash).Replace("-", "")}" + " > ";
			Log.Debug($"{new string(' ', depth * 2)} " + style_id_history);

			var collapse_body = new CollapseBody(window_context);
			var form_tab_id = form_tab.form_tab_id;

			// Direct children have this tab as parent and no block parent (block id 0).
			var child_form_datas = form_datas.Where((f) => f.form_data_parent_tab_id == form_tab_id && f.form_data_parent_block_id == 0);
			var child_form_blocks = form_blocks.Where((f) => f.form_block_parent_tab_id == form_tab_id && f.form_block_parent_block_id == 0);

			var result_for_collapsebody = new List<FormControlInfo>();
			await RenderItemsAsync(window_context, result_for_collapsebody, row, form_datas, form_blocks, form_tabs, child_form_datas.Concat<IFormItem>(child_form_blocks), view_collection, (depth + 1), style_id_history);

			// Child cells move into the collapse body, and the child entries are re-added without
			// their Cell, so each cell appears only once, inside the group, while their views,
			// fields and rule callbacks still reach the result.
			foreach (var o in result_for_collapsebody)
			{
				// Only cells that are ResponsiveCell instances are added to the body; child
				// entries with any other cell type or no cell add nothing to it.
				if (o.Cell is ResponsiveCell i_cell)
				{
					collapse_body.Add(i_cell);
				}
				result.Add(new FormControlInfo { View = o.View, ApplyRulesFunc = o.ApplyRulesFunc, Field = o.Field });
			}

			var collapse_group = new CollapseGroup(window_context)
			{
				AutomationId = style_id_history,
				StyleId = style_id_history,
			};

			collapse_group.Add(new CollapseHeader(window_context) { Text = form_tab.form_tab_title });
			collapse_group.Add(collapse_body);
			// As with form data, only 1 counts as readable or writable; rules evaluated later set
			// separate scope keys on the same group.
			collapse_group.SetIsVisibleScoped("form_tab_read_in_app", form_tab.form_tab_read_in_app == 1 ? NullableBool.True : NullableBool.False);
			collapse_group.SetIsEnabledScoped("form_tab_write_in_app", form_tab.form_tab_write_in_app == 1 ? NullableBool.True : NullableBool.False);
			// The group entry is appended after all child entries, so the tab's controls precede
			// it in the result.
			result.Add(new FormControlInfo { Cell = collapse_group, ApplyRulesFunc = async () =>
			{
					bool read_from_rule_of_tab = await view_collection.ExecuteRuleAsync(form_tab.GetReadRule(), true, new ExpressionSource{
						WindowContext = window_context,
						CodeTableName = form_tab.Table?.TableName,
						CodeColumnName = "GetReadRule",
						CodeEntityId = form_tab.form_tab_id
				}, c =>
				{
					c.SetVariable("tabid", form_tab.form_tab_id);
					c.SetVariable("tabname", form_tab.form_tab_name);
					c.SetVariable("tabtitle", form_tab.form_tab_title);
					c.SetVariable("permission", "read");
				});

					bool write_from_rule_of_tab = await view_collection.ExecuteRuleAsync(form_tab.GetWriteRule(), true, new ExpressionSource
					{
						WindowContext = window_context,
						CodeTableName = form_tab.Table?.TableName,
						CodeColumnName = "GetWriteRule",
						CodeEntityId = form_tab.form_tab_id
					}, c =>
					{
						c.SetVariable("tabid", form_tab.form_tab_id);
						c.SetVariable("tabname", form_tab.form_tab_name);
						c.SetVariable("tabtitle", form_tab.form_tab_title);
						c.SetVariable("permission", "write");
					});

					collapse_group.SetIsVisibleScoped("form_tab_GetReadRule", read_from_rule_of_tab ? NullableBool.True : NullableBool.False);
					collapse_group.SetIsEnabledScoped("form_tab_GetWriteRule", write_from_rule_of_tab ? NullableBool.True : NullableBool.False);
				}});	
		}

		/// <summary>
		/// Applies the row's status rules, then the rules of the status's entity type, to one
		/// control. With no status nothing is applied, and type rules are only reached through a
		/// status.
		/// </summary>
		private static async Task _applyStatusAndTypeRulesAsync(ALVITIA.Forms.IWindowContext window_context, BindableObject control, IFormEntity row, ALVITIA.Expressions.IFormRuleViewCollection view_collection, Action<IExpressionContext> context_set_variables)
		{
			var status = row.GetStatus();
			if (status != null)
			{
				// Status rules get the caller's variables plus "permission"; for the text branch
				// the caller's callback already sets "permission" to "read", and this call then
				// sets it again.
				bool read_from_rule_of_status = await view_collection.ExecuteRuleAsync(status.GetReadRule(), true, new ExpressionSource
				{
					WindowContext = window_context,
					CodeTableName = status.Table?.TableName,
					CodeColumnName = "GetReadRule",
					CodeEntityId = status.form_entity_status_id
				}, (c) =>
				{
					context_set_variables(c);
					c.SetVariable("permission", "read");
				});

				bool write_from_rule_of_status = await view_collection.ExecuteRuleAsync(status.GetWriteRule(), true, new ExpressionSource
				{
					WindowContext = window_context,
					CodeTableName = status.Table?.TableName,
					CodeColumnName = "GetWriteRule",
					CodeEntityId = status.form_entity_status_id
				}, (c) =>
				{
					context_set_variables(c);
					c.SetVariable("permission", "write");
				});

				control.SetIsVisibleScoped("status_GetReadRule", read_from_rule_of_status ? NullableBool.True : NullableBool.False);
				control.SetIsEnabledScoped("status_GetWriteRule", write_from_rule_of_status ? NullableBool.True : NullableBool.False);

				var type = status.GetEntityType();
				if(type != null)
				{
					// Type rules are evaluated without a context callback, so none of the field or
					// permission variables set above are supplied to them.
					bool read_from_rule_of_type = await view_collection.ExecuteRuleAsync(type.GetReadRule(), true, new ExpressionSource
					{
						WindowContext = window_context,
						CodeTableName = type.Table?.TableName,
						CodeColumnName = "GetReadRule",
						CodeEntityId = type.form_entity_type_id
					});

					bool write_from_rule_of_type = await view_collection.ExecuteRuleAsync(type.GetWriteRule(), true, new ExpressionSource
					{
						WindowContext = window_context,
						CodeTableName = type.Table?.TableName,
						CodeColumnName = "GetWriteRule",
						CodeEntityId = type.form_entity_type_id
					});

					control.SetIsVisibleScoped("type_GetReadRule", read_from_rule_of_type ? NullableBool.True : NullableBool.False);
					control.SetIsEnabledScoped("type_GetWriteRule", write_from_rule_of_type ? NullableBool.True : NullableBool.False);
				}
			}
		}

		/// <summary>
		/// Produces label/text pairs for showing a row in a list cell, processing the form datas in
		/// input order and one at a time.
		/// </summary>
		public static async Task<IReadOnlyList<(string label, string text)>> RenderInListCellAsync(this IFormEntity row, IReadOnlyList<IFormData> form_datas, IFormRuleExecutor executor)
		{
            var ret = new List<(string, string)>();
            foreach (var d in form_datas)
            {
                await FormExtensions.RenderFormDataInListCellAsync(ret, row, d, executor);
            }
            return ret;
        }

		/// <summary>
		/// Form data without a related field adds nothing. Known field types delegate to their
		/// control's list-cell renderer; a pair is added only when the label or the text is
		/// non-empty.
		/// </summary>
		public static async Task RenderFormDataInListCellAsync(List<(string label, string text)> result, IFormEntity row, IFormData form_data, IFormRuleExecutor executor)
		{
			var form_data_field = form_data.GetRelatedField();
			if(form_data_field != null)
			{
				string label = string.Empty;
				string text = string.Empty;
				switch(form_data_field.field_type)
				{
					case "DROPDOWN-TABLE":
					case "DROPDOWN-TABLE-SEARCH":
						{
							(label, text) = await FormDataDropdownTableControl.RenderInListCellAsync(row, form_data, form_data_field, executor);
							break;
						}
                    case "DATETIME":
                        {
                            (label, text) = await FormDataDateTimeControl.RenderInListCellAsync(row, form_data, form_data_field, executor);
                            break;
                        }
					case "DATE":
                        {
                            (label, text) = await FormDataDateControl.RenderInListCellAsync(row, form_data, form_data_field, executor);
                            break;
                        }
                    case "RULE-RESULT":
						{
							(label, text) = await FormDataRuleResultControl.RenderInListCellAsync(row, form_data, form_data_field, executor);
							break;
						}
					// "TEXT" and any unlisted field type use the form data title (empty if null)
					// as the label and the row's string value for the field as the text.
					case "TEXT":
					default:
						{
							label = form_data.form_data_title ?? string.Empty;
							text = row.GetString(form_data_field);
							break;
						}
				}

				if (!string.IsNullOrEmpty(label) || !string.IsNullOrEmpty(text))
				{
					result.Add((label, text));
				}
			}
		}
		#endregion
	}
}
