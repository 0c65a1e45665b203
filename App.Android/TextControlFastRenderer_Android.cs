using System;
using System.Collections.Generic;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The renderers of TextControl on Android register here (weakly), so GlobalReferenceTracking can
    /// count the renderers still alive, with an element, and with an element still rendered.
    /// </summary>
    public partial class TextControlFastRenderer_Android
    {
        public static readonly List<WeakReference<TextControlFastRenderer_Android>> WeakRefs = new List<WeakReference<TextControlFastRenderer_Android>>();

        public TextControlFastRenderer_Android()
        {
            lock (WeakRefs)
            {
                WeakRefs.RemoveAll(w => !w.TryGetTarget(out _));
                WeakRefs.Add(new WeakReference<TextControlFastRenderer_Android>(this));
            }
        }
    }
}
