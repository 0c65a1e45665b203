/*
 * Shows the module postools of a parent postool as a vertical stack of PostoolModuleControl
 * children, and holds the modules the user adds or removes in memory until they are saved.
 * SetPostool and Update trigger a reload, either inline or on a background task, and the
 * list-taking _update rebuilds the children. SaveAsync writes the pending removals first and then
 * the pending additions; each added module takes the parent's shop and action ids. The pending
 * lists also round-trip through SerializableState as delimited strings, and restoring them reloads
 * the control synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Unsafe;
using ALVITIA.Models.Converter;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed partial class PostoolModulesControl : Xamarin.Forms.Layout<Xamarin.Forms.View>, ISerializableControl
    {
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        /// <summary>
        /// Parent postool whose modules are shown; null until SetPostool is called, and _saveAsync
        /// throws while it is still null.
        /// </summary>
        private PostoolModel _postool;
        private readonly SerializableState _serializable_state = new SerializableState();
        /// <summary>
        /// Pending additions and removals, changed only through the internal Add/Remove methods
        /// below and read by _saveAsync and the serialization members.
        /// </summary>
        private readonly AtomicArray<UnsavedModulePostool> _unsaved_added_modules = new AtomicArray<UnsavedModulePostool>();
        private readonly AtomicArray<PostoolModel> _unsaved_removed_modules = new AtomicArray<PostoolModel>();

        public PostoolModulesControl(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
        }

        /// <summary>
        /// With synchronous false the reload runs on the thread pool, so this returns before the
        /// children reflect the new parent.
        /// </summary>
        public void SetPostool(PostoolModel postool, bool synchronous)
        {
            _postool = postool;
            this._update(synchronous);
        }

        public void Update(bool synchronous)
        {
            this._update(synchronous);
        }

        public async Task SaveAsync()
        {
            await this._saveAsync();
        }

        private void _update(bool synchronous)
        {
            if (synchronous == true)
            {
                this._reload();
                return;
            }
            // The task is handed to Tasks.Forget rather than awaited, so the caller continues
            // while the reload is still running.
            Tasks.Forget(Task.Run(() =>
            {
                this._reload();
            }));
        }

        private async Task _saveAsync()
        {
            if (_postool == null)
            {
                throw new ArgumentNullException(nameof(_postool));
            }
            // Removals are written before additions, each removed postool being picked up and then
            // saved on its own.
            foreach (PostoolModel unsaved_postool in _unsaved_removed_modules)
            {
                unsaved_postool.Pickup();
                await unsaved_postool.SaveAsync();
            }
            foreach (UnsavedModulePostool unsaved_postool in _unsaved_added_modules)
            {
                string serial = unsaved_postool.serial;
                // A postool that already has this serial is reused; otherwise a new row is created
                // in the parent's server table.
                PostoolModel postool = _wrapper.Get<PostoolService>().GetRow(o => o.postool_serial == serial) ?? new PostoolModel(TableInstance.Create(_wrapper, _postool.server_id));
                // A postool still tied to a shop is picked up and saved before it is reassigned to
                // the parent's shop.
                if (postool.shop_id != 0)
                {
                    postool.Pickup();
                    await postool.SaveAsync();
                }
                postool.AssignToShop(_postool.GetShop());
                postool.type_postool_id = unsaved_postool.type_postool_id;
                postool.postool_serial = serial;
                postool.postool_is_module = 1u;
                // A pending entry without a module type is saved with module id 0 and order 0.
                postool.postool_type_postool_module_id = unsaved_postool.type_postool_module?.id ?? 0;
                postool.postool_type_postool_module_order = unsaved_postool.type_postool_module?.type_postool_module_order ?? 0;
                // The module points at the parent through parent_postool_id and takes the parent's
                // action ids, so both share the same actions.
                postool.parent_postool_id = _postool.id;
                postool.action_id = _postool.action_id;
                postool.postool_visit_action_id = _postool.postool_visit_action_id;
                postool.postool_request_action_id = _postool.postool_request_action_id;
                postool.postool_ticket_action_id = _postool.postool_ticket_action_id;
                postool.postool_fms_survey_action_id = _postool.postool_fms_survey_action_id;
                await postool.SaveAsync();
            }
        }

        /// <summary>
        /// Null is ignored here and in the three methods below.
        /// </summary>
        internal void AddAsUnsavedRemovedModule(PostoolModel value)
        {
            if (value == null)
            {
                return;
            }
            _unsaved_removed_modules.Add(value);
        }
        internal void AddAsUnsavedAddedModule(UnsavedModulePostool value)
        {
            if (value == null)
            {
                return;
            }
            _unsaved_added_modules.Add(value);
        }
        internal void RemoveAsUnsavedRemovedModule(PostoolModel value)
        {
            if (value == null)
            {
                return;
            }
            _unsaved_removed_modules.Remove(value);
        }
        internal void RemoveAsUnsavedAddedModule(UnsavedModulePostool value)
        {
            if (value == null)
            {
                return;
            }
            _unsaved_added_modules.Remove(value);
        }

        private void _clear()
        {
            this.Children.Clear();
        }

        /// <summary>
        /// Builds one child per module type in type_postool_module_order, then one per postool or
        /// pending entry that matched no type. Example: types B (order 1) and A (order 2), saved p1
        /// of type A and p2 of an unknown type, pending u1 of type A; B gets an empty control, A
        /// gets u1, p1 is dropped, and p2 gets its own untyped control.
        /// </summary>
        private void _update(PostoolModel parent_postool, IReadOnlyList<ListTypePostoolModuleModel> type_postool_modules, IReadOnlyList<PostoolModel> postools_of_modules, IReadOnlyList<UnsavedModulePostool> unsaved_postools_of_modules)
        {
            this.Children.Clear();
            ImmutableArray<PostoolModel> modified_postools_of_modules = postools_of_modules.ToImmutableArray();
            ImmutableArray<UnsavedModulePostool> modified_unsaved_postools_of_modules = unsaved_postools_of_modules.ToImmutableArray();
            foreach (ListTypePostoolModuleModel type_postool_module in type_postool_modules.OrderBy(o => o.type_postool_module_order))
            {
                ImmutableArray<PostoolModel> current_postools_of_modules = ImmutableArray<PostoolModel>.Empty;
                ImmutableArray<UnsavedModulePostool> current_unsaved_postools_of_modules = ImmutableArray<UnsavedModulePostool>.Empty;
                // For a type, pending entries take precedence over saved postools; a pending entry
                // with no module type never matches here.
                if (modified_unsaved_postools_of_modules.Any(delegate (UnsavedModulePostool p)
                {
                    return p.type_postool_module?.id == type_postool_module.id;
                }))
                {
                    current_unsaved_postools_of_modules = modified_unsaved_postools_of_modules.Where(delegate (UnsavedModulePostool p)
                    {
                        return p.type_postool_module?.id == type_postool_module.id;
                    }).ToImmutableArray();
                    modified_unsaved_postools_of_modules = modified_unsaved_postools_of_modules.RemoveRange(current_unsaved_postools_of_modules);
                    // Saved postools of a type that has pending entries are removed from the
                    // leftovers too, so they get no control at all.
                    modified_postools_of_modules = modified_postools_of_modules.RemoveAll(p => p.postool_type_postool_module_id == type_postool_module.id);
                }
                else if (modified_postools_of_modules.Any(p => p.postool_type_postool_module_id == type_postool_module.id))
                {
                    current_postools_of_modules = modified_postools_of_modules.Where(p => p.postool_type_postool_module_id == type_postool_module.id).ToImmutableArray();
                    modified_postools_of_modules = modified_postools_of_modules.RemoveRange(current_postools_of_modules);
                }
                // Every module type gets a control even when both current lists are empty, and
                // each control also receives the full, unfiltered input lists.
                PostoolModuleControl postool_module_control = new PostoolModuleControl(_window_context, this, parent_postool, type_postool_module, current_postools_of_modules, current_unsaved_postools_of_modules, type_postool_modules, postools_of_modules, unsaved_postools_of_modules);
                this.Children.Add(postool_module_control);
            }
            // Saved postools whose module id matched no type, each shown alone with a null module
            // type.
            foreach (PostoolModel module_postool in modified_postools_of_modules)
            {
                PostoolModuleControl postool_module_control = new PostoolModuleControl(_window_context, this, parent_postool, null, module_postool.AsArray(), new UnsavedModulePostool[0], type_postool_modules, postools_of_modules, unsaved_postools_of_modules);
                this.Children.Add(postool_module_control);
            }
            foreach (UnsavedModulePostool unsaved_module_postool in modified_unsaved_postools_of_modules)
            {
                PostoolModuleControl postool_module_control = new PostoolModuleControl(_window_context, this, parent_postool, null, new PostoolModel[0], unsaved_module_postool.AsArray(), type_postool_modules, postools_of_modules, unsaved_postools_of_modules);
                this.Children.Add(postool_module_control);
            }
            // Children were added without triggering invalidation (see
            // ShouldInvalidateOnChildAdded), so the layout is invalidated once here.
            this.InvalidateLayout();
        }

        private void _performUpdate()
        {
            this._clear();
            // Children are cleared first so RecalculateGridTable starts from an empty layout.
            this.RecalculateGridTable();
        }

        /// <summary>
        /// Stacks children top to bottom at full width with a 20-unit gap. Children of height 100
        /// and 50 are placed at y and y+120.
        /// </summary>
        protected override void LayoutChildren(double x,double y,double width,double height)
        {
            double next_height = 0;
            foreach (var child in this.Children)
            {
                var child_size = new Size(width, child.HeightRequest);
                // A HeightRequest of zero or less means no fixed height, so the child is measured
                // instead.
                if (child_size.Height <= 0)
                    child_size = new Size(child_size.Width, child.Measure(width, height).Request.Height);
                child.Layout(new Rectangle(x, y+next_height, child_size.Width, child_size.Height));
                next_height += child_size.Height+20;
            }
        }

        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint,double heightConstraint)
        {
            double next_height = 0;
            foreach (var child in this.Children)
            {
                var child_height_request = child.HeightRequest;
                if (child_height_request <= 0)
                    child_height_request = child.Measure(widthConstraint,heightConstraint).Request.Height;
                next_height += child_height_request + 20;
            }
            // Width is always reported as 1000, whatever the constraint. Height counts the 20-unit
            // gap after every child, the last included, so heights 100 and 50 give 190.
            return new Xamarin.Forms.SizeRequest(new Size(1000, next_height));
        }

        /// <summary>
        /// Returning false here and in the override below avoids a layout pass for each child the
        /// rebuild adds or removes.
        /// </summary>
        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return false;
        }

        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            return false;
        }

        #region ISerializableControl
        /// <summary>
        /// With no name and no children, only this control's own pending lists are saved as state.
        /// </summary>
        string ISerializableControl.GetSerializableName()
        {
            return null;
        }
        IEnumerable<object> ISerializableControl.GetSerializableChildren()
        {
            yield break;
        }
        SerializableState ISerializableControl.GetSerializableState()
        {

            // Removed modules are written as "server_id,id" pairs joined by semicolons; added ones
            // as five fields: server id, serial, type id, module type server id and module type
            // id.
            _serializable_state.SetValue("_unsaved_removed_modules", _unsaved_removed_modules.Select(p => new SettingsValue[] { (SettingsValue)p.server_id, (SettingsValue)p.id }.Join(",")).Join(";"));
            _serializable_state.SetValue("_unsaved_added_modules", _unsaved_added_modules.Select(p => new SettingsValue[] { (SettingsValue)p.server_id, p.serial, (SettingsValue)p.type_postool_id, (SettingsValue)(p.type_postool_module?.server_id ?? 0), (SettingsValue)(p.type_postool_module?.id ?? 0) }.Join(",")).Join(";"));
            return _serializable_state;
        }

        Task ISerializableControl.RestoreSerializedStateAsync(SerializedState state)
        {
            // Both pending lists are cleared first, so the restored state replaces the current one
            // instead of adding to it.
            _unsaved_removed_modules.Clear();
            _unsaved_added_modules.Clear();

            foreach (var value in ((string)state.GetValue("_unsaved_removed_modules",(SettingsValue)default)).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var segments = value.Split(',', 2);
                ServerIdentifier server_id = segments.Get(0);
                RowIdentifier row_id = segments.Get(1);
                // Entries with a zero id, or whose row can no longer be found, are skipped.
                if (server_id != 0 && row_id != 0)
                {
                    PostoolModel? postool = _wrapper.Get<PostoolService>().GetById(server_id, row_id);
                    if (postool != null)
                    {
                        _unsaved_removed_modules.Add(postool);
                    }
                }
            }
            foreach (var value in ((string)state.GetValue("_unsaved_added_modules", (SettingsValue)default)).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                // Splits into at most five segments, so any commas after the fourth stay inside
                // the last segment.
                var segments = value.Split(',', 5);
                ServerIdentifier server_id = segments.Get(0);
                string serial = segments.Get(1);
                RowIdentifier type_postool_id = segments.Get(2);
                ServerIdentifier type_postool_module_server_id = segments.Get(3);
                RowIdentifier type_postool_module_id = segments.Get(4);
                // Every field must be set, so a pending addition saved without a module type
                // (written as 0) is not restored.
                if (server_id != 0 && serial != null && type_postool_id != 0 && type_postool_module_server_id != 0 && type_postool_module_id != 0)
                {
                    ListTypePostoolModuleModel? type_postool_module = _wrapper.Get<ListTypePostoolModuleService>().GetById(type_postool_module_server_id, type_postool_module_id);
                    if (type_postool_module != null)
                    {
                        _unsaved_added_modules.Add(new UnsavedModulePostool(_wrapper,server_id, serial, type_postool_id, type_postool_module));
                    }
                }
            }

            // The reload is synchronous, so the children match the restored lists before the
            // completed task is returned.
            this._update(true);

            return Task.CompletedTask;
        }
        #endregion
    }

    /// <summary>
    /// Holds one module addition that is not yet saved: the serial and type chosen for it, plus the
    /// module type slot it fills, which may be null.
    /// </summary>
    public sealed class UnsavedModulePostool
    {
        private readonly Wrapper _wrapper;
        private readonly ServerIdentifier _server_id;
        private readonly string _serial;
        private readonly RowIdentifier _type_postool_id;
        private readonly ListTypePostoolModuleModel _type_postool_module;
        public ServerIdentifier server_id => _server_id;
        public string serial => _serial;
        public RowIdentifier type_postool_id => _type_postool_id;
        public ListTypePostoolModuleModel type_postool_module => _type_postool_module;

        public UnsavedModulePostool(Wrapper wrapper,ServerIdentifier server_id, string serial, RowIdentifier type_postool_id, ListTypePostoolModuleModel type_postool_module)
        {
            _wrapper = wrapper;
            _server_id = server_id;
            _serial = serial;
            _type_postool_id = type_postool_id;
            _type_postool_module = type_postool_module;
        }

        /// <summary>
        /// Looks up the postool type in this entry's own server; returns null when no type id is
        /// set.
        /// </summary>
        internal ListTypePostoolModel? GetListTypePostool()
        {
            if (type_postool_id != 0)
            {
                return _wrapper.Get<ListTypePostoolService>().GetById(server_id, type_postool_id);
            }
            return null;
        }
    }
}
