/*
 * Renders rollout action entries as framed cells. Each cell has a bold first line of the command,
 * a status line, a required-marker column, and an icon whose glyph and colour follow the action
 * type and status. InitializeCell lays out the views and binders, and SetupCell picks the icon for
 * the bound action using the _icon that InitializeCell created. For most types the icon is black
 * for an empty status, green for "OK" and red for anything else.
 * RolloutDummyCheckoutActionEntryCell uses the same grid for a fixed checkout entry with constant
 * text, marker and upload icon.
 */
using ALVITIA.Forms;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    using ALVITIA.Framework;
    using ALVITIA.Models;

    /// <summary>
    /// Cell bound to IRolloutActionViewModel; the text comes from the binders and the icon from
    /// SetupCell.
    /// </summary>
    public sealed class FormActionEntryCell 
        : ItemLayout<IRolloutActionViewModel>
    {
        /// <summary>
        /// Created in InitializeCell and only given a new glyph in SetupCell, so SetupCell needs
        /// InitializeCell to have run first or _icon is null.
        /// </summary>
        private ItemIcon _icon;

        public FormActionEntryCell(IWindowContext window_context)
            : base(window_context, true)
        {
            this.SetHasFrame(true);
        }

        protected override void InitializeCell()
        {
            // Column 2 holds the required marker and is fixed at 22 units wide.
            _builder.SetColumnWidth(2, new GridLength(22, GridUnitType.Absolute));

            _icon = _builder.AddIcon(null);

            // row is not incremented for the marker, so the marker and the command share row 0;
            // the command's row++ moves the status to row 1.
            int row = 0;
            _builder.AddText(row, 2,
                            (it, o, action) =>
                            {
                                // Only actions where IsRequired is true show the asterisk; all
                                // others get an empty string.
                                o.Text = action.IsRequired() ? "*" : "";
                            },
                            (o) =>
                            {
                                o.FontSize = 26;
                                o.HorizontalTextAlignment = TextAlignment.Center;
                            },
                            LineBreakMode.WordWrap);
            _builder.AddText(row++, 0, 1, 2,
                        (it, o, action) =>
                        {
                            o.Text = _formatCommand(action);
                        },
                        (o) =>
                        {
                            o.FontAttributes = FontAttributes.Bold;
                            o.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                            o.HeightRequest = 36;
                        },
                        LineBreakMode.WordWrap);
            _builder.AddText(row++, 0, 1, 2,
                        (it, o, action) =>
                        {
                            o.Text = _formatStatus(action);
                        },
                        null,
                        LineBreakMode.TailTruncation,
                        true);
        }

        private String _formatCommand(IRolloutActionViewModel action)
        {
            var command = action.GetCommand();

            // Only the first line of a multi-line command is shown, so "Drive\nNote" gives
            // "Drive".
            return command.Split('\n').First();
        }

        /// <summary>
        /// A null or empty status and the raw value "CREATED" are replaced by translated texts; any
        /// other status is shown as it comes.
        /// </summary>
        private String _formatStatus(IRolloutActionViewModel action)
        {
            var status = action.GetStatus();
            if (String.IsNullOrEmpty(status) == true)
                return "#form action status empty".Translate();
            else if (status == "CREATED")
                return "#form action status created".Translate();
            else
                return status;
        }

        /// <summary>
        /// Chooses the glyph by action type, then the colour by status. The branches are tested in
        /// order, so the first matching type wins.
        /// </summary>
        protected override void SetupCell(IRolloutActionViewModel action)
        {
            var action_type = action.GetActionType();
            var command = action.GetCommand();
            var status = action.GetStatus();

            // A command containing "Shop anfahren" gets the car icon whatever its action type,
            // because this test comes before all others. For example, a TEXT action with that
            // command still shows a car.
            if (action_type == "DRIVE" || command?.Contains("Shop anfahren") == true)
            {
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_DIRECTIONS_CAR_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_DIRECTIONS_CAR_GREEN;
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_DIRECTIONS_CAR_RED;
            }
            else if (action_type.IsAny("TEXT",
                                       "TEXTACTION"))
            {
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_TEXT_FIELDS_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_TEXT_FIELDS_GREEN;
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_TEXT_FIELDS_RED;
            }

            else if (action_type == "PHOTO")
            {
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_CAMERA_ALT_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_CAMERA_ALT_GREEN;
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_CAMERA_ALT_RED;
            }
            else if (action_type == "ADAPTION")
            {
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_SHAPES_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_SHAPES_GREEN;
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_SHAPES_RED;
            }
            else if (action_type == "FMS")
            {
                // FMS is the only type here that separates "CREATED" from the red fallback.
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_ASSIGNMENT_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_ASSIGNMENT_GREEN;
                else if (status == "CREATED")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_ASSIGNMENT_BLACK; // indifferent state
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_ASSIGNMENT_RED;
            }
            else if (action_type.IsAny("PICKUP",
                                       "DELIVERY"))
            {
                // For pickups and deliveries, the icon depends on which type id is set, checked as
                // material, then postool, then product. With none set, the black pool icon is used
                // whatever the status.
                if (action.GetTypeMaterialId().HasValue)
                {
                    if (String.IsNullOrEmpty(status))
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_BLACK;
                    else if (status == "OK")
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_GREEN;
                    else
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_RED;
                }
                else if (action.GetTypePostoolId().HasValue)
                {
                    if (String.IsNullOrEmpty(status))
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK;
                    else if (status == "OK")
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_GREEN;
                    else
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_DEVICES_OTHER_RED;
                }
                else if (action.GetTypeProductId().HasValue)
                {
                    if (String.IsNullOrEmpty(status))
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_DEVICE_TABLET_BLACK;
                    else if (status == "OK")
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_DEVICE_TABLET_GREEN;
                    else
                        _icon.FontIcon = AssetsSyvonex.FONT_ICON_DEVICE_TABLET_RED;
                }
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_POOL_BLACK;
            }
            else if (action_type == "MASS-PICKUP-MATERIAL")
            {
                // Mass material pickups reuse the same pages icons as material pickups and
                // deliveries.
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_GREEN;
                else
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_RED;
            }
            else
            {
                // Unknown types use pool black, done green or close red. A status other than
                // empty, "OK" or "NOT OK" assigns nothing, so the icon keeps the glyph it last
                // had.
                if (String.IsNullOrEmpty(status))
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_POOL_BLACK;
                else if (status == "OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_DONE_GREEN;
                else if (status == "NOT OK")
                    _icon.FontIcon = AssetsSyvonex.FONT_ICON_CLOSE_RED;
            }
        }
    }

    /// <summary>
    /// Cell for the checkout entry; none of its content depends on the bound
    /// RolloutDummyCheckoutAction.
    /// </summary>
    public sealed class RolloutDummyCheckoutActionEntryCell
        : ItemLayout<RolloutDummyCheckoutAction>
    {
        /// <summary>
        /// Created in InitializeCell and given its fixed glyph in SetupCell.
        /// </summary>
        private ItemIcon _icon;

        public RolloutDummyCheckoutActionEntryCell(IWindowContext window_context)
            : base(window_context, true)
        {
            this.SetHasFrame(true);
        }

        protected override void InitializeCell()
        {
            // Uses the same fixed-width marker column as FormActionEntryCell.
            _builder.SetColumnWidth(2, new GridLength(22, GridUnitType.Absolute));

            _icon = _builder.AddIcon(null);

            // Only row 0 is used: the marker and the translated checkout text share it.
            int row = 0;
            _builder.AddText(row, 2,
                            (it, o, action) =>
                            {
                                // The marker is always shown here, unlike FormActionEntryCell,
                                // where it depends on IsRequired.
                                o.Text = "*";
                            },
                            (o) =>
                            {
                                o.FontSize = 26;
                                o.HorizontalTextAlignment = TextAlignment.Center;
                            },
                            LineBreakMode.WordWrap);
            _builder.AddText(row++, 0, 1, 2,
                        (it, o, action) =>
                        {
                            o.Text = "#form checkout action text".Translate();
                        },
                        (o) =>
                        {
                            o.FontAttributes = FontAttributes.Bold;
                        },
                        LineBreakMode.WordWrap);
        }

        protected override void SetupCell(RolloutDummyCheckoutAction action)
        {
            // Every action gets the same black upload glyph.
            _icon.FontIcon = AssetsSyvonex.FONT_ICON_CLOUD_UPLOAD_BLACK;
        }
    }
}
