/*
 * Serves as the base for a rollout-action form page. The constructor stacks a headline, a command
 * label and a role-gated diagnostic label at the top of a responsive table, and subclasses add the
 * rest through _whenInitializingAsync. Navigation events arrive through explicit
 * IControlWithNavigationEvents members, which forward to overridable hooks, and initialization
 * errors are logged and shown in a message box rather than propagated. Saving stamps the location,
 * marks the action edited, saves it on a background task, optionally saves photos, records user
 * activity and can then navigate back.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;
using ALVITIA.AppFramework;
using ALVITIA.Barcode;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Logging;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
    public abstract class FormActionContent_Abstract : ResponsiveTable, IWindowContextReference, IPermissionsEnable, IControlWithNavigationEvents
    {
#region Static
#endregion

#region Implementation

#region Control

        protected readonly ShopModel _shop;
        protected readonly IRolloutViewModel _rollout;
        protected readonly IRolloutActionViewModel _rollout_action;
        protected readonly ResponsiveFormHeadlineCell _headline;
        protected readonly TextControl _label_command;

        protected bool _has_scrollview;

        protected abstract Task _whenInitializingAsync();

        protected FormActionContent_Abstract(IWindowContext window_context, ShopModel shop, IRolloutViewModel rollout, IRolloutActionViewModel rollout_action)
            : base(window_context)
        {
            _shop = shop;
            _rollout = rollout;
            _rollout_action = rollout_action;
            // Starts true; subclasses may clear it, and HasScrollView reports the current value.
            _has_scrollview = true;

            Padding = new Thickness(10, 10, 10, 10);
            AppStyle.SetHasAutoBottomPadding(this, true);
            Spacing = 10;

            // _getHeadlineText is virtual and called from the constructor, so an override runs
            // before the subclass constructor body has assigned its own fields.
            var headline_string_text = _getHeadlineText();
            var command_text = rollout_action.GetCommand();

            // With no headline (the base default), the command becomes the headline and the
            // command label gets empty text, which OnlyVisibleIfNotEmptyBehavior hides. For
            // example, headline "" and command "Count stock" give the headline "Count stock" and a
            // hidden command label.
            if (string.IsNullOrEmpty(headline_string_text))
            {
                headline_string_text = command_text;
                command_text = string.Empty;
            }

            // Each line holds one identifier, joined with " \n". The tenant ID comes from looking
            // up the server by the rollout's server ID.
            var info_string_text = new[]
            {
                $"Server ID: {rollout.GetServerId()}",
                $"Tenant ID: {Server.From(_window_context.Wrapper, rollout.GetServerId()).TenantId}",
                $"Shop ID: {rollout.GetShopId()}",
                $"Rollout ViewModel: {rollout.GetType()}",
                $"Rollout ID: {rollout.GetId()}",
                $"Rollout Action ViewModel: {rollout_action.GetType()}",
                $"Rollout Action ID: {rollout_action.GetId()}"
            }.Join(" \n");

            var label_info = new TextControl(window_context)
            {
                Text = info_string_text,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColorNormal = Color.FromHex("#FF69B4")
            };

            // Whether the diagnostic label is visible depends on the current user holding the
            // listed roles.
            ALVITIA.Forms.Properties.DeclarationScope.IsVisible[label_info] = _wrapper.AuthenticationDetails.CurrentUser.HasRole(new[] { "root", "app-admin", "app-debug" });

            // Every cell is inserted at index 0, so the final order is the headline, then the
            // command label, then this info label, ahead of any existing children.
            Children.Insert(0, new ResponsiveCell(window_context) { Content = label_info, IsMeasureContentAllowed = true });

            _label_command = new TextControl(window_context)
            {
                Text = command_text,
                LineBreakMode = LineBreakMode.WordWrap,
                Behaviors = { new OnlyVisibleIfNotEmptyBehavior(window_context) }
            };

            Children.Insert(0, new ResponsiveCell(window_context) { Content = _label_command, IsMeasureContentAllowed = true });

            _headline = new ResponsiveFormHeadlineCell(window_context) { Text = headline_string_text, Level = 1 };

            Children.Insert(0, _headline);
        }

        protected virtual string _getHeadlineText()
        {
            return string.Empty;
        }

        IWindowContext IWindowContextReference.GetWindowContext()
        {
            return _window_context;
        }

        public bool HasScrollView()
        {
            return _has_scrollview;
        }

        /// <summary>
        /// The explicit interface members forward to these public virtual hooks, so subclasses
        /// override these rather than the interface methods.
        /// </summary>
        public virtual Task _whenAppearingAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task _whenAppearedAsync()
        {
            // Once the page is on screen, the grid table is invalidated and the layout is forced
            // so the table is measured again.
            this.InvalidateGridTable();
            ForceLayout();

            return Task.CompletedTask;
        }

        public virtual Task _whenDisappearingAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each null check logs a fatal entry and returns without throwing, so a save that reaches
        /// this point still completes and can navigate back.
        /// </summary>
        protected static async Task _createTimeRecordAsync(IWindowContext window_context, IRolloutActionViewModel rollout_action, IRolloutViewModel rollout)
        {
            if (rollout_action == null)
            {
                Log.Fatal("The rollout_action is null in _createTimeRecordAsync.");

                return;
            }

            if (rollout == null)
            {
                Log.Fatal("The rollout is null in _createTimeRecordAsync.");

                return;
            }

            var shop = rollout_action.GetShop();

            if ((Model) shop == null)
            {
                Log.Fatal($"The shop {rollout_action.GetShopId()} is null in {nameof(_createTimeRecordAsync)}.");

                return;
            }

            // The user activity is added on the action's shop, and the action writes its own JSON
            // record for the rollout.
            await shop.AddUserActivityAsync(window_context, json =>
            {
                rollout_action.WriteToJsonRecord(rollout, json);
            });
        }

        public virtual bool BeforeValidatePage()
        {
            return true;
        }

        public virtual bool AfterValidatePage()
        {
            return true;
        }

        /// <summary>
        /// There are no validation buttons by default; GetValidationSubmitElements returns this
        /// sequence.
        /// </summary>
        protected virtual IEnumerable<View> _defaultValidationButtons => Array.Empty<View>();
#endregion

#region Wizard

        protected virtual IEnumerable<FloatingActionButtonControl> _getFloatingActionButtons()
        {
            return ImmutableArray<FloatingActionButtonControl>.Empty;
        }

#endregion

#region IControlWithNavigationEvents

        /// <summary>
        /// Plain auto-properties; nothing in this class updates them, so the code that raises the
        /// navigation events sets them.
        /// </summary>
        public bool IsInitialized { get; set; }
        public int TimesAppearing { get; set; }
        public int TimesAppeared { get; set; }
        public int TimesDisappearing { get; set; }
        public int TimesDisappeared { get; set; }

        public IEnumerable<View> GetValidationSubmitElements()
        {
            return _defaultValidationButtons;
        }

        public IEnumerable<FloatingActionButtonControl> GetFloatingActionButtons()
        {
            return _getFloatingActionButtons();
        }

#endregion

#region Saving

        protected async Task _saveInternallyAsync(PhotoControl photo_control, bool go_back = true)
        {
            // Coordinates are stored only when the current location is accurate; otherwise the
            // action keeps whatever coordinates it already had.
            var current_location = Geo.GetCurrentLocation(_wrapper);

            if (current_location.IsAccurate())
            {
                _rollout_action.SetGeoCoordinates(current_location);
            }

            _rollout_action.MarkEdited();

            // The save and the follow-up work run on a background task, and navigation back waits
            // until all of it has finished.
            await Task.Run(async () =>
            {
                await _rollout_action.SaveAsync();

                // Photos are saved only when the status after saving is OK, CREATED or empty. The
                // time record below is created whatever the status.
                if (_rollout_action.GetStatus().IsAny(new[] { "OK", "CREATED", "" }))
                {
                    if (photo_control != null)
                    {
                        // The subclass hooks are applied to the photo control's ShopAssetModel
                        // items, then to its FileModel items, before the photos are saved.
                        await photo_control.ApplyAsync<ShopAssetModel>(_beforeSaveForShopAsset);
                        await photo_control.ApplyAsync<FileModel>(_beforeSaveForFile);

                        await photo_control.SaveAsync();
                    }
                }

                await _createTimeRecordAsync(_window_context, _rollout_action, _rollout);
            });

            if (go_back)
            {
                await _window_context.GetNavigation().NavigateBackAsync();
            }
        }

        protected virtual void _beforeSaveForShopAsset(ShopAssetModel shop_asset)
        {
        }

        protected virtual void _beforeSaveForFile(FileModel file)
        {
        }

#endregion

#region IControlWithNavigationEvents (Explicit Implementations)

        /// <summary>
        /// If subclass initialization throws, RecalculateGridTable is skipped, and the error is
        /// logged and shown instead of reaching the caller.
        /// </summary>
        async Task IControlWithNavigationEvents.WhenInitializingAsync()
        {
            try
            {
                await _whenInitializingAsync();

                this.RecalculateGridTable();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        async Task IControlWithNavigationEvents.WhenAppearingAsync()
        {
            await _whenAppearingAsync();
        }

        async Task IControlWithNavigationEvents.WhenAppearedAsync()
        {
            await _whenAppearedAsync();
        }

        async Task IControlWithNavigationEvents.WhenDisappearingAsync()
        {
            await _whenDisappearingAsync();
        }

        Task IControlWithNavigationEvents.WhenDisappearedAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false for every press; being explicit and non-virtual, it cannot be overridden
        /// by subclasses.
        /// </summary>
        bool IControlWithNavigationEvents.HandleBackButtonPressed()
        {
            return false;
        }

#endregion
#endregion
    }
}
