/*
 * Builds an editable list that compares the materials actually on one postool port with the
 * material types expected there, and keeps the user's choices as deferred save actions. _update
 * rebuilds all rows from the result of PostoolLayoutPortService.DiffMaterials. Each row's checkbox
 * adds or removes a closure in _changes under a string key. Nothing is written until SaveChanges
 * runs every pending closure, so the owner calls Update to fill the rows and later SaveChanges to
 * apply them. Children are stacked vertically with 5 units between them.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System.Collections.Immutable;
using CheckedChangedEventArgs = ALVITIA.Forms.CheckedChangedEventArgs;

namespace ALVITIA.Retail
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	public sealed class PostoolPortMaterialControl : Layout<View> 
	{
		/// <summary>
		/// Fixed height given to every PostoolPortMaterialRow, so the stacking code uses it instead
		/// of measuring those rows.
		/// </summary>
		private static readonly double                                                _row_height = 28.0;
		private readonly        IWindowContext                                        _window_context;
		private readonly        Wrapper                                               _wrapper;
		private readonly        ShopModel                                             _shop;
		private readonly        PostoolModel                                          _postool;
		private readonly        string                                                _port;
		private readonly        ImmutableArray<MaterialModel>                         _port_actual_materials;
		private readonly        ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> _port_expected_materials;
		/// <summary>
		/// Pending save actions, keyed by the ObjectId of an expected alternative or the id of an
		/// actual material; each key holds at most one action, so toggling a checkbox back and
		/// forth leaves either one action or none.
		/// </summary>
		private readonly        Dictionary<string, Action>                            _changes;

		public PostoolPortMaterialControl(
			IWindowContext  window_context,
			ShopModel       shop,
			PostoolModel    postool,
			string          port,
			ImmutableArray<MaterialModel>                 port_actual_materials,
			ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> port_expected_materials)
		{
			_window_context = window_context;
			// The cast requires window_context to also implement IBaseWindowHandle; otherwise the
			// constructor throws InvalidCastException.
			_wrapper  = ((IBaseWindowHandle) window_context).Wrapper;
			_shop                    = shop;
			_postool                 = postool;
			_port                    = port;
			_port_actual_materials   = port_actual_materials;
			_port_expected_materials = port_expected_materials;
			_changes = new Dictionary<string, Action>();

		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double select = 0.0;
			foreach (var child in Children)
			{
				// A child with a positive HeightRequest keeps that height; only children without
				// one, such as the debug text, are measured against the full width and height.
				var size = new Size(width, child.HeightRequest);
				if (size.Height <= 0)
				{
					size = new Size(size.Width, child.Measure(width, height).Request.Height);
				}

				child.Layout(new Rectangle(x, y + select, size.Width, size.Height));
				// The running offset adds a 5-unit gap after each child, so two 28-high rows put
				// the second one at y+33.
				select += size.Height + 5;
			}
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var select = 0.0;
			foreach (var child in Children)
			{
				var height = child.HeightRequest;
				if (height <= 0)
				{
					height = child.Measure(widthConstraint, heightConstraint).Request.Height;
				}
				select += height + 5;
			}

			// The height matches the total used by LayoutChildren, including the 5-unit gap after
			// the last child: two rows give 2*(28+5) = 66.
			return new SizeRequest(new Size(1000, select));
		}

		/// <summary>
		/// Adding or removing children does not trigger a relayout by itself; _update calls
		/// InvalidateLayout once after it rebuilds the rows.
		/// </summary>
		protected override bool ShouldInvalidateOnChildAdded(View child)
		{
			return false;
		}

		protected override bool ShouldInvalidateOnChildRemoved(View child)
		{
			return false;
		}

		public void Update()
		{
			_update();
		}

		public void SaveChanges()
		{
			// Each action runs on its own, so a failure shows a message box naming its key and the
			// remaining actions still run; _changes is not cleared here.
			foreach (var (key, saveFn) in _changes)
			{
				try
				{
					saveFn();
				}
				catch (Exception ex)
				{
					Dialogs.OpenMessageBox(_window_context, "Error", $"{key}: {ex}");
				}
			}
		}

		private void _update()
		{
			// Clearing the pending actions together with the rows stops _changes from holding
			// closures for checkboxes that no longer exist.
			_changes.Clear();
			Children.Clear();
			_addPortMaterials(_port_actual_materials, _port_expected_materials);

			// Only users with the root role get an extra text block listing the raw ids of the
			// actual materials and the expected type ids.
			if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("root"))
			{
				Children.Add(new TextControl(_window_context)
				{
					Text = "Debug:\n" +
					       "port_actual_materials: \n" + string.Join("", _port_actual_materials.Select(m => $"- material {m.id} of type {m.material_type_material_id}\n").ToArray()) +
					       "\nport_expected_materials: \n" + string.Join("", _port_expected_materials.Select(m => $"- type {string.Join(" or ", m.GetTypeMaterialIds())}\n").ToArray()) +
					       "\n",
					LineBreakMode = LineBreakMode.WordWrap,
					TextColorNormal = Color.HotPink
				});
			}
			InvalidateLayout();
		}
		
		private void _addPortMaterials(ImmutableArray<MaterialModel> port_actual_materials, ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> port_expected_materials)
		{
			// The found pairs become OK rows that start checked. The missing tuples are read twice
			// below, once for their expected alternatives and once for their actual materials, and
			// null entries are skipped.
			_wrapper.Get<PostoolLayoutPortService>().DiffMaterials(port_actual_materials, port_expected_materials, out var found, out var missing);
			foreach (var (material_type_alternatives, actual_material) in found)
			{
				var type_material     = material_type_alternatives?.GetTypeMaterials().FirstOrDefault();
				var type_material_actual = actual_material != null ? _wrapper.Get<ListTypeMaterialService>().GetById(actual_material.server_id, actual_material.material_type_material_id) : null;
				// The key is the expected alternative's ObjectId, the same key format used for the
				// missing-expected rows.
				var key           = $"{material_type_alternatives.ObjectId}";

				Children.Add(new PostoolPortMaterialRow
				{
					HeightRequest = _row_height,
					Children =
					{
						new TextControl(_window_context) { Text = "OK: "},
						new TextControl(_window_context) {Text = type_material_actual.ToLabelShort("null"), LineBreakMode = LineBreakMode.WordWrap},
						new CheckBoxControl(_window_context)
						{
							HorizontalOptions = LayoutOptions.End,
							VerticalOptions = LayoutOptions.Start,
							Checked       = true,
							ColorChecked   = Color.Black,
							ColorUnchecked = AssetsSyvonex.COLOR_ROLLOUT_ORANGE,
							
							CheckedChangedCommand = new Command<CheckedChangedEventArgs>(e =>
							{
								// Unchecking an OK row queues Pickup then Save on the actual
								// material; checking it again withdraws that action.
								if (e.NewValue)
								{
									_changes.Remove(key);
								}
								else
								{
									_changes[key] = () => {
										actual_material.Pickup();
										actual_material.Save();
									};
								}
							})
						}
					}
				});
			}

			// Only the first type material of each alternative set is offered; an alternative set
			// with no type materials produces no row.
			foreach (var material_type_alternatives in missing.Select(o => o.Item1).Where(o => o != null))
			{
				var type_material_expected = material_type_alternatives?.GetTypeMaterials().FirstOrDefault();
				if (type_material_expected != null)
				{
					var key              = $"{material_type_alternatives.ObjectId}"; 
					var expected =  (type_material_expected != null) ? type_material_expected.ToLabelShort("null") : "-";
					// Optional expectations show black when unchecked and required ones show the
					// rollout orange, which marks a required material that is still absent.
					var is_optional = material_type_alternatives.IsOptional;
					Children.Add(new PostoolPortMaterialRow
					{
						HeightRequest = _row_height,
						Children =
						{
							new TextControl(_window_context) {Text = "#material on port expected: ".Translate()},
							new TextControl(_window_context) {Text = expected, LineBreakMode = LineBreakMode.WordWrap},
							new CheckBoxControl(_window_context)
							{
								HorizontalOptions = LayoutOptions.End,
								VerticalOptions = LayoutOptions.Start,
								Checked  = false,
								ColorChecked = Color.Black,
								ColorUnchecked = is_optional ? Color.Black : AssetsSyvonex.COLOR_ROLLOUT_ORANGE,

								CheckedChangedCommand = new Command<CheckedChangedEventArgs>(e =>
								{
									// Checking queues the creation of a new material of the shown
									// expected type, assigned to this postool's shop, postool and
									// port; unchecking withdraws it.
									if (e.NewValue)
									{
										_changes[key] = () =>
										{
											var material = new MaterialModel(TableInstance.Create(_wrapper, _postool.server_id));
											material.AssignToShop(_postool.GetShop(), _postool);
											material.material_type_material_id = type_material_expected.id;
											material.material_postool_id = _postool?.id ?? 0;
											material.material_postool_port = _port;
											material.Save();
										};
									}
									else
									{
										_changes.Remove(key);
									}
								})
							}
						}
					});
				}
			}

			// Actual materials without a matching expectation start checked and colored orange;
			// unchecking one queues Pickup and Save, the same action used in the OK rows.
			foreach (var actual_material in missing.Select(o => o.Item2).Where(o => o != null))
			{
				var type_material_actual = actual_material != null ? _wrapper.Get<ListTypeMaterialService>().GetById(actual_material.server_id, actual_material.material_type_material_id) : null;
				if (actual_material != null)
				{
					// These rows are keyed by the material's own id rather than an ObjectId,
					// because they have no expected alternative.
					var key              = $"{actual_material.id}";
					Children.Add(new PostoolPortMaterialRow
					{
						HeightRequest = _row_height,
						Children =
						{
							new TextControl(_window_context) {Text = "#material on port actual: ".Translate()},
							new TextControl(_window_context) {Text = (type_material_actual != null) ? type_material_actual.ToLabelShort("null") : "-", LineBreakMode = LineBreakMode.WordWrap},
							new CheckBoxControl(_window_context)
							{
								HorizontalOptions      = LayoutOptions.End,
								VerticalOptions = LayoutOptions.Start,
								Checked       = true,
								ColorChecked   = AssetsSyvonex.COLOR_ROLLOUT_ORANGE,
								ColorUnchecked = Color.Black,
							
								CheckedChangedCommand = new Command<CheckedChangedEventArgs>(e =>
								{
									if (e.NewValue) 
									{
										_changes.Remove(key);
									}
									else
									{
										_changes[key] = () => {
											actual_material.Pickup();
											actual_material.Save();
										};
									}
								})
							}
						}
					});
				}
			}
		}
	}
}
