using System;

using ALVITIA.Forms;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// Only members marked for JSON are serialized; the back reference to the rollout stays out.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class RolloutObject : IDataGridAwareObject
    {
        public readonly Rollout Rollout;

        /// <summary>
        /// New objects start selected, so everything shows until the user narrows the selection.
        /// </summary>
        private bool _isSelected = true;

        protected RolloutObject(Rollout rollout)
        {
            Rollout = rollout ?? throw new ArgumentNullException(nameof(rollout));
            // Registering here means every derived object is known to the rollout before its own
            // constructor body runs.
            rollout.AddRolloutObject(this);
        }

        public TourplannerContext Context => Rollout.Context;

        /// <summary>
        /// Grows by one on each change; views compare it to a stored value to decide whether to
        /// redraw.
        /// </summary>
        public virtual long PropertyChangedCount { get; private set; }

        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (_isSelected != value) {
                    _isSelected = value;
                    SetChanged();
                    // Only a real change raises the map event, so setting the same value again
                    // causes no redraw.
                    Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
                }
            }
        }

        // For performance: sets IsSelected property, but does not send the invalidation event
        public void SetSelectedFromRenderer(bool value)
        {
            // Always counts as a change, even when the value is the same.
            _isSelected = value;
            SetChanged();
        }

        /// <summary>
        /// "SetChanged" is called when there is a change in this Abstract Class.
        /// It increments "PropertyChangedCount" and calls "_handleSetChanged" which handles the case there is a
        /// change in a field of the Abstract Class.
        /// </summary>
        public virtual void SetChanged()
        {
            PropertyChangedCount++;
            _handleSetChanged();
        }

        // "_handleSetChanged" handles the case there is a change in a field of a derived class.
        protected virtual void _handleSetChanged()
        {
            // no implementation in base or shop class
        }

        public abstract void ReceiveSpecialEvent(RolloutSpecialEvent e);
    }
}
