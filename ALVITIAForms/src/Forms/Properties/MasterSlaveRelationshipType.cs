using System;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// What a master control passes on to its slave. Flags: one binding can carry several, and a
    /// lookup with Any matches every binding.
    /// </summary>
    [Flags]
    public enum MasterSlaveRelationshipType
    {
        None = 0,
        ReplicateVisible = 1 << 0,
        ReplicateEnabled = 1 << 1,
        ReplicateValidatable = 1 << 2,
        ReplicateValid = 1 << 3,
        Read = 1 << 4,
        AlwaysVisible = 1 << 5,
        HideBoth = 1 << 6,
        WidthOrHeight = 1 << 7,
        MasterSlaveHeight = 1 << 8,
        TopBottomOrChildParent = 1 << 9,
        GridRowCollapse = 1 << 10,
        FixedFirstOrLastPosition = 1 << 11,
        Date = 1 << 12,

        IsVisible = ReplicateVisible,
        Visibility = ReplicateVisible,
        VisibilityMatches = ReplicateVisible,
        Direct = ReplicateVisible | ReplicateEnabled,
        Regular = ReplicateVisible | ReplicateEnabled | ReplicateValidatable | ReplicateValid,
        MasterSlaveHeightAndEnabled = MasterSlaveHeight | ReplicateEnabled,
        VisibilityAndInvisibilityAndFixedFirstOrLastPosition = ReplicateVisible | FixedFirstOrLastPosition,
        EnabledAndVisibleAndDate = ReplicateVisible | ReplicateEnabled | Date,
        Any = ~0
    }
}
