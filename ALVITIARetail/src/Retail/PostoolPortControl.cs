/*
 * Shows, for one postool, each port's products and materials that are not yet picked up, compared
 * against the most recent layout's expectations for that port. SetPostool or Update loads the
 * data, either on the calling thread or on a background task. The grid is then always rebuilt
 * inside a main-thread callback, which clears all children and row definitions and adds rows port
 * by port. Products whose type matches the layout show as OK, and the rest show expected against
 * actual. A materials icon per port opens a dialog, and product icons open edit pages or an action
 * sheet for creating the missing product.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA;
using ALVITIA.Models;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Network;
using ALVITIA.Framework;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Standard;

using async = System.Threading.Tasks;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A Grid whose whole content is regenerated on every update; nothing is patched in place, so
    /// any child added from outside is lost on the next refresh.
    /// </summary>
    public sealed class PostoolPortControl : Xamarin.Forms.Grid
    {
        /// <summary>
        /// Used to create every child control and to reach navigation for the pages and dialogs
        /// opened from click handlers.
        /// </summary>
        private readonly ALVITIA.Forms.IWindowContext _window_context;
        /// <summary>
        /// Service locator used to resolve the layout, product, material and type-product services,
        /// plus the current user's roles and the main-thread dispatcher.
        /// </summary>
        private readonly Wrapper _wrapper;

        /// <summary>
        /// The postool being displayed; when it is null, an update only shows the root-only debug
        /// label instead of ports.
        /// </summary>
        private PostoolModel _postool;

        /// <summary>
        /// Columns hold, in order, the port label, the status text, the stretching type-product
        /// label, the product icon and the materials icon. Rows start empty and are replaced on
        /// each rebuild.
        /// </summary>
        public PostoolPortControl(ALVITIA.Forms.IWindowContext window_context)
        {
            this._window_context = window_context;
            this._wrapper = window_context.Wrapper;

            this.RowDefinitions = new Xamarin.Forms.RowDefinitionCollection();
            this.ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection()
            {
                new Xamarin.Forms.ColumnDefinition() { Width = 40 },
                new Xamarin.Forms.ColumnDefinition() { Width = 40 },
                new Xamarin.Forms.ColumnDefinition() { Width = Xamarin.Forms.GridLength.Star },
                new Xamarin.Forms.ColumnDefinition() { Width = 48 },
                new Xamarin.Forms.ColumnDefinition() { Width = 48 },
            };
        }

        /// <summary>
        /// Replaces the displayed postool and refreshes immediately; passing null clears the grid
        /// through the same path.
        /// </summary>
        public void SetPostool(PostoolModel postool, bool synchronous)
        {
            this._postool = postool;
            this._update(synchronous);
        }

        /// <summary>
        /// Reloads data for the current postool, for example after products or materials changed
        /// elsewhere.
        /// </summary>
        public void Update(bool synchronous)
        {
            this._update(synchronous);
        }

        /// <summary>
        /// With synchronous true the database queries run on the caller's thread; otherwise they
        /// run on a thread-pool task that is not awaited, so exceptions and completion are not
        /// observed here.
        /// </summary>
        private void _update(bool synchronous)
        {
            if (synchronous)
            {
                this._update_internal();
            }
            else
            {
                Tasks.Forget(async.Task.Run(() =>
                {
                    {
                        this._update_internal();
                    }
                }));
            }
        }

        /// <summary>
        /// Gathers everything the rebuild needs off the UI objects, then hands the results to the
        /// main thread. Touching Children or RowDefinitions here directly would be wrong on the
        /// background path.
        /// </summary>
        private void _update_internal()
        {
            if (this._postool != null)
            {
                // Takes the newest layout among those with HISTORY or CURRENT guideline status,
                // then loads its port definitions.
                PostoolLayoutModel postool_layout = this._wrapper.Get<PostoolLayoutService>().GetMostRecentLayout(this._postool, PostoolGuidelineStatus.HISTORY | PostoolGuidelineStatus.CURRENT, null);
                IReadOnlyList<PostoolLayoutPortModel> postool_layout_ports = this._wrapper.Get<PostoolLayoutPortService>().GetByPostoolLayout(postool_layout);

                // The id is copied into a local so the query lambdas use a fixed value even if
                // SetPostool replaces the field while this runs.
                RowIdentifier postool_id = this._postool.id;

                // The database query filters only by postool; the product_time_pickup null check
                // runs in memory afterwards, so products already picked up are excluded from every
                // port.
                ImmutableArray<ProductModel> products = this._wrapper.Get<ProductService>()
                    .GetByUnfiltered<ProductModel>(query => query.Where(row => row.postool_id == postool_id))
                    .Where(row => row.product_time_pickup.IsNull())
                    .ToImmutableArray();

                // Same rule for materials: only rows linked to this postool and with no pickup
                // time are kept.
                ImmutableArray<MaterialModel> materials = this._wrapper.Get<MaterialService>()
                    .GetByUnfiltered<MaterialModel>(query => query.Where(row => row.material_postool_id == postool_id))
                    .Where(row => row.material_time_pickup.IsNull())
                    .ToImmutableArray();

                // The rebuild and the table recalculation must both run on the main thread, and in
                // this order, so the recalculation sees the new children.
                MainThread.Of(this._wrapper).BeginInvokeOnMainThread(() =>
                {
                    this._update(products, materials, postool_layout, postool_layout_ports);
                    GridTableExtensions.RecalculateGridTable(this);
                });
            }
            else
            {
                MainThread.Of(this._wrapper).BeginInvokeOnMainThread(() =>
                {
                    this._clear();
                    GridTableExtensions.RecalculateGridTable(this);
                });
            }
        }

        /// <summary>
        /// Reduces the grid to one 28-unit row. Only users with the root role get a label there,
        /// and since this runs when the postool is null it shows the "null" fallback text.
        /// </summary>
        private void _clear()
        {
            this.Children.Clear();

            int row = 0;

            this.RowDefinitions = new Xamarin.Forms.RowDefinitionCollection()
            {
                new Xamarin.Forms.RowDefinition() { Height = 28 },
            };

            if (this._wrapper.AuthenticationDetails.CurrentUser.HasRole("root"))
            {
                this.Children.Add(new TextControl(this._window_context)
                {
                    Text = "postool: " + Table.ToLabelLong(this._postool, "null"),
                    LineBreakMode = Xamarin.Forms.LineBreakMode.HeadTruncation,
                }.UseAsGrid(row++, 0, 4));
            }
        }

        /// <summary>
        /// Builds all rows top to bottom with a shared row counter. Only the root debug row gets an
        /// explicit Auto height here; every other row gets its definition in the loop at the end.
        /// </summary>
        private void _update(ImmutableArray<ProductModel> products, ImmutableArray<MaterialModel> materials, PostoolLayoutModel postool_layout, IReadOnlyList<PostoolLayoutPortModel> postool_layout_ports)
        {
            this.Children.Clear();

            int row = 0;

            var row_definitions = new Xamarin.Forms.RowDefinitionCollection();

            // The debug text lists the layout id, the postool's layout type id and each layout
            // port's raw type product and type material id strings, in hot pink, spanning columns
            // 0 to 3.
            if (this._wrapper.AuthenticationDetails.CurrentUser.HasRole("root"))
            {
                this.Children.Add(new TextControl(this._window_context)
                {
                    Text =
                        "Debug:\n" +
                        "postool: " + (postool_layout != null ? postool_layout.id.ToString() : null ?? "none") + " (" + Table.ToLabelLong(this._postool, "null") + ")\n" +
                        string.Format("type_postool_layout_id: {0}\n", _postool?.type_postool_layout_id) +
                        "postool_layout: " + (postool_layout != null ? postool_layout.id.ToString() : null ?? "none") + "\n" +
                        postool_layout_ports.Select(p => "postool_layout_port: type_product_ids = \"" + p.postool_layout_port_type_product_ids + "\", type_material_ids = \"" + p.postool_layout_port_type_material_ids + "\"\n").Join(""),
                    LineBreakMode = Xamarin.Forms.LineBreakMode.HeadTruncation,
                    TextColorNormal = Xamarin.Forms.Color.HotPink,
                }.UseAsGrid(row++, 0, 4));

                row_definitions.Add(new Xamarin.Forms.RowDefinition() { Height = Xamarin.Forms.GridLength.Auto });
            }

            // Shows the layout's guideline name and id when a layout exists and has one; this row
            // gets the default 20 height later.
            PostoolGuidelineModel postool_guideline = postool_layout?.GetPostoolGuideline();
            if (postool_guideline != null)
            {
                this.Children.Add(new TextControl(this._window_context)
                {
                    Text = "#guideline".Translate() + ": " + postool_guideline.postool_guideline_name + " [" + postool_guideline.id + "]",
                }.UseAsGrid(row++, 0, 4));
            }

            // Ports come from actual products, actual materials and layout ports, deduplicated
            // through a hash set. The empty port gets sort key 2 so it goes last, and the others
            // sort by string order. Example: {"B", "", "A", "A"} yields "A", "B", "".
            foreach (string port in products.Select(p => p.postool_port).Concat(materials.Select(p => p.material_postool_port)).Concat(postool_layout_ports.Select(p => p.postool_layout_port_postool_port)).ToImmutableHashSet().OrderBy(p => p.Length == 0 ? 2 : 1).ThenBy(p => p))
            {
                ImmutableArray<ProductModel> port_actual_products = products.Where(p => p.postool_port == port).ToImmutableArray();
                ImmutableArray<PostoolLayoutPortTypeProductAlternatives> port_expected_products = postool_layout_ports.Where(p => p.postool_layout_port_postool_port == port).SelectMany(p => p.GetTypeProductAlternatives()).ToImmutableArray();

                ImmutableArray<MaterialModel> port_actual_materials = materials.Where(p => p.material_postool_port == port).ToImmutableArray();
                ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> port_expected_materials = postool_layout_ports.Where(p => p.postool_layout_port_postool_port == port).SelectMany(p => p.GetTypeMaterialAlternatives()).ToImmutableArray();

                // A port can end up with nothing to show, for instance when a layout port has no
                // product or material alternatives, and then it adds no rows at all.
                if (port_actual_products.Length == 0 && port_expected_products.Length == 0 && port_actual_materials.Length == 0 && port_expected_materials.Length == 0)
                {
                    // empty port
                }
                else
                {
                    this._addPortProducts(port, ref row, port_actual_products, port_expected_products, port_actual_materials, port_expected_materials);
                }
            }

            // workaround for tables being wonky without having at least one * row definition sets;
            // it seems that if you add more than one rowdefinition,
            // the second and later rowdefinitions automatically get the * value, even if you explicitly set it otherwise
            // so, the solution is to always set the second rowdefinition and later ourselves
            for (int i = row_definitions.Count; i < row; i++)
            {
                row_definitions.Add(new Xamarin.Forms.RowDefinition() { Height = 20 });
            }

            this.RowDefinitions = row_definitions;
        }

        /// <summary>
        /// Writes one port's rows starting at row and advances row past them, so the caller's
        /// counter stays in step with the children added. The product diff drives the rows; the
        /// material diff only decides the materials icon colour.
        /// </summary>
        private void _addPortProducts(string port, ref int row, ImmutableArray<ProductModel> port_actual_products, ImmutableArray<PostoolLayoutPortTypeProductAlternatives> port_expected_products, ImmutableArray<MaterialModel> port_actual_materials, ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> port_expected_materials)
        {
            // Passed to the materials dialog. When it reports a change, the whole control reloads
            // on a background task and rebuilds every port.
            Action materials_handled_updated = () =>
            {
                this._update(false);
            };

            // match pairs a layout alternative with the product that satisfies it. miss holds the
            // unpaired entries, where either side may be null: an expected type with no product,
            // or a product with no expectation.
            this._wrapper.Get<PostoolLayoutPortService>().DiffProducts(port_actual_products, port_expected_products, out ImmutableArray<(PostoolLayoutPortTypeProductAlternatives, ProductModel)> match, out ImmutableArray<(PostoolLayoutPortTypeProductAlternatives, ProductModel)> miss);
            this._wrapper.Get<PostoolLayoutPortService>().DiffMaterials(port_actual_materials, port_expected_materials, out ImmutableArray<(PostoolLayoutPortTypeMaterialAlternatives, MaterialModel)> match_, out ImmutableArray<(PostoolLayoutPortTypeMaterialAlternatives, MaterialModel)> miss_);

            // Materials count as fine when nothing is missing or every missing expectation is
            // optional. A miss with a null expectation counts as not optional, which turns the
            // icon orange.
            bool are_materials_ok = miss_.Length == 0 || miss_.All(m => m.Item1?.IsOptional ?? false);

            bool are_materials_handled = false;

            // Yields the port's materials button only on its first call and null afterwards, via
            // the shared are_materials_handled flag. This puts the button on the first product
            // row, or after all rows when there are none.
            ALVITIA.Forms.IconButton create_port_materials_button()
            {
                if (are_materials_handled)
                {
                    return null;
                }

                var port_materials_button = new ALVITIA.Forms.IconButton(this._window_context, true)
                {
                    SizeRequest = 30,
                    FontSize = 24,
                    FontIcon = are_materials_ok ? AssetsSyvonex.FONT_ICON_PAGES_BLACK : AssetsSyvonex.FONT_ICON_PAGES_ORANGE,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Start,
                    Transparency = ALVITIA.Forms.Properties.ControlTransparency.Transparent,
                    ClickedCommand = new Xamarin.Forms.Command(() =>
                    {
                        this._window_context.GetNavigation().OpenDialog(() =>
                        {
                            return new PostoolPortMaterialDialog(this._window_context, _postool.GetShop(), this._postool, port, port_actual_materials, port_expected_materials, materials_handled_updated);
                        });
                    }),
                };

                are_materials_handled = true;

                return port_materials_button;
            }

            // The port label sits in column 0 of the port's first row; the empty port is labelled
            // "#no port" instead.
            this.Children.Add(new TextControl(this._window_context) { Text = port.Length != 0 ? port : "#no port" }.UseAsGrid(row, 0));

            // Each match takes two rows: the content row and an empty spacer spanning columns 0 to
            // 3. The icons use rows: 2 so they overlap the spacer.
            foreach ((PostoolLayoutPortTypeProductAlternatives expected_product, ProductModel actual_product) in match)
            {
                ListTypeProductModel type_product_expected = expected_product?.GetTypeProducts().FirstOrDefault(); // NOTE: type_product_expected == actual, but the actual service is likely faster, so don't use expected service
                // The actual type product is looked up by the product's server id and type product
                // id; the label falls back to "null" if none is found.
                ListTypeProductModel type_product_actual = actual_product != null ? this._wrapper.Get<ListTypeProductService>().GetById(actual_product.server_id, actual_product.type_product_id) : null;
                // labels
                {
                    this.Children.Add(new TextControl(this._window_context) { Text = "OK: " }.UseAsGrid(row, 1));
                    string type_product_label = Table.ToLabelLong(type_product_actual, "null");

                    this.Children.Add(new TextControl(this._window_context) { Text = type_product_label }.UseAsGrid(row, 2));

                    this.Children.Add(new ALVITIA.Forms.IconButton(this._window_context, true)
                    {
                        SizeRequest = 30,
                        FontSize = 24,
                        FontIcon = AssetsSyvonex.FONT_ICON_DEVICE_TABLET_BLACK,
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                        VerticalOptions = Xamarin.Forms.LayoutOptions.Start,
                        Transparency = ALVITIA.Forms.Properties.ControlTransparency.Transparent,
                        ClickedCommand = new Xamarin.Forms.Command(() => this._handleIconResolvedClicked(expected_product, actual_product, type_product_actual, type_product_expected)),
                    }.UseAsGrid(row, 3, rows: 2));

                    var port_materials_button = create_port_materials_button();
                    if (port_materials_button != null)
                    {
                        this.Children.Add(port_materials_button.UseAsGrid(row, 4, rows: 2));
                    }

                    row++;
                    this.Children.Add(new TextControl(this._window_context).UseAsGrid(row, 0, columns: 4));
                    row++;
                }
            }

            // Each miss takes three rows: the expected type, the actual type and a spacer. A
            // missing side is shown as "-", and the orange tablet icon marks the product as
            // unresolved.
            foreach ((PostoolLayoutPortTypeProductAlternatives expected_product, ProductModel actual_product) in miss)
            {
                ListTypeProductModel type_product_expected = expected_product?.GetTypeProducts().FirstOrDefault(); // NOTE: type_product_expected == actual, but the actual service is likely faster, so don't use expected service
                ListTypeProductModel type_product_actual = actual_product != null ? this._wrapper.Get<ListTypeProductService>().GetById(actual_product.server_id, actual_product.type_product_id) : null;
                // labels
                {
                    this.Children.Add(new TextControl(this._window_context) { Text = "#product on port expected: ".Translate() }.UseAsGrid(row, 1));

                    string product_name = type_product_expected != null ? Table.ToLabelLong(type_product_expected, "null") : "-";
                    this.Children.Add(new TextControl(this._window_context) { Text = product_name }.UseAsGrid(row, 2));

                    this.Children.Add(new ALVITIA.Forms.IconButton(this._window_context, true)
                    {
                        SizeRequest = 30,
                        FontSize = 24,
                        FontIcon = AssetsSyvonex.FONT_ICON_DEVICE_TABLET_ORANGE,
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                        VerticalOptions = Xamarin.Forms.LayoutOptions.Start,
                        Transparency = ALVITIA.Forms.Properties.ControlTransparency.Transparent,
                        ClickedCommand = new Xamarin.Forms.Command(() => this._handleIconUnresolvedClicked(port, expected_product, actual_product, type_product_actual, type_product_expected)),
                    }.UseAsGrid(row, 3, rows: 2));

                    var port_materials_button = create_port_materials_button();
                    if (port_materials_button != null)
                    {
                        this.Children.Add(port_materials_button.UseAsGrid(row, 4, rows: 2));
                    }

                    row++;
                    this.Children.Add(new TextControl(this._window_context) { Text = "#product on port actual: ".Translate() }.UseAsGrid(row, 1));

                    string product_actual_name = type_product_actual != null ? Table.ToLabelLong(type_product_actual, "null") : "-";
                    this.Children.Add(new TextControl(this._window_context) { Text = product_actual_name }.UseAsGrid(row, 2));

                    row++;
                    this.Children.Add(new TextControl(this._window_context).UseAsGrid(row, 0, columns: 4));
                    row++;
                }
            }

            // Only non-null here when the port had no product rows. The button then gets its own
            // row, spans into the following spacer row, and row advances by two.
            ALVITIA.Forms.IconButton materials_button = create_port_materials_button();
            if (materials_button != null)
            {
                this.Children.Add(materials_button.UseAsGrid(row, 4, rows: 2));
                row++;

                this.Children.Add(new TextControl(this._window_context).UseAsGrid(row, 0, columns: 4));
                row++;
            }
        }

        /// <summary>
        /// A matched product always exists, so the icon just opens its edit page in update mode;
        /// the other arguments are not used.
        /// </summary>
        private void _handleIconResolvedClicked(PostoolLayoutPortTypeProductAlternatives expected_product, ProductModel product, ListTypeProductModel type_product_actual, ListTypeProductModel type_product_expected)
        {
            this._window_context.GetNavigation().NavigateTo(new ProductEditPage(this._window_context, EditPageMode.UPDATE, product, true, true));
        }

        /// <summary>
        /// With an actual product present, the unresolved icon edits it like a match. Otherwise it
        /// offers to create a product for one of the expected alternatives, or for another type
        /// chosen by the user.
        /// </summary>
        private void _handleIconUnresolvedClicked(string port, PostoolLayoutPortTypeProductAlternatives expected_product, ProductModel product, ListTypeProductModel type_product_actual, ListTypeProductModel type_product_expected)
        {
            if (product != null)
            {
                this._window_context.GetNavigation().NavigateTo(new ProductEditPage(this._window_context, EditPageMode.UPDATE, product, true, true));
            }
            else
            {
                var buttons = new List<(string Label, Action Action)>();

                // One action-sheet button per type product listed by the expected alternative,
                // labelled by its long label passed through Translate.
                foreach (ListTypeProductModel type_product in expected_product.GetTypeProducts())
                {
                    buttons.Add((Table.ToLabelLong(type_product, "null").Translate(), () =>
                    {
                        // The page is built inside a factory, so the new product row is only
                        // created when the user picks this option.
                        this._window_context.GetNavigation().NavigateTo(() =>
                        {
                            // The new product is created for the postool's server, assigned to its
                            // shop and postool, and given the chosen type and this port, then
                            // opened in INSERT_OR_DUPLICATE mode.
                            var new_product = new ProductModel(TableInstance.Create(_wrapper, _postool.server_id));
                            new_product.AssignToShop(_postool.GetShop(), _postool);
                            new_product.type_product_id = type_product.id;
                            new_product.postool_id = _postool?.id ?? RowIdentifier.DefaultValue;
                            new_product.postool_port = port;
                            return new ProductEditPage(this._window_context, EditPageMode.INSERT_OR_DUPLICATE, new_product, false, true);
                        });
                    }));
                }

                // Opens the type product selection page, whose callback stamps the postool id and
                // this port onto the product it prepares before continuing.
                buttons.Add(("#other".Translate(), () => Tasks.Forget(this._window_context.GetNavigation().NavigateToAsync
                    (
                    () => new TypeProductSelectPage(this._window_context, new TypeProductSelectOptions(this._window_context, _postool.server_id, _postool.GetShop(), _postool, null, p =>
                    {
                        p.postool_id = _postool?.id ?? RowIdentifier.DefaultValue;
                        p.postool_port = port;
                        return async.Task.CompletedTask;
                    }))
                    ))));

                // The sheet reports the chosen label, or null when dismissed. The action is found
                // by label, so with duplicate labels the first button wins, and an unknown label
                // gives a default tuple whose null Action is skipped.
                Dialogs.OpenActionSheet(new ActionSheetParameters(_window_context)
                {
                    Title = "#products".Translate(),
                    Buttons = buttons.Select(b => b.Label).ToImmutableArray(),
                    HandleResult = (string label) =>
                    {
                        if (label != null)
                        {
                            buttons.FirstOrDefault(b => b.Label == label).Action?.Invoke();
                        }
                    },
                });
            }
        }
    }
}
