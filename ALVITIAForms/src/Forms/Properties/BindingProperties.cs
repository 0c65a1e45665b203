/*
 * Declares Xamarin.Forms attached properties and the helpers that read and write them. The first
 * group keeps a per-element registry of master/slave links. AddMasterSlaveBinding records each
 * link on both the slave's and the master's MasterSlaveInfo, so a query on either element finds
 * it. Color property changes are passed, with old and new values, to elements that implement
 * IColorPropertiesEventReceiver, and Groups changes call SendGroupPropertiesChanged on visual
 * elements. The indexer classes wrap a BindableProperty so that one element can be read, or
 * several can be written at once, with setter[element] syntax.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ALVITIA.Forms.Properties {
    public static class BindingProperties {
        /// <summary>
        /// defaultValueCreator builds a separate MasterSlaveInfo for each bindable the first time
        /// it is read, instead of sharing one default object. Because of this, GetMasterSlaveInfo
        /// returns a usable registry for any non-null element unless SetMasterSlaveInfo has stored
        /// null.
        /// </summary>
        public static readonly BindableProperty MasterSlaveInfoProperty = BindableProperty.Create ("MasterSlaveInfo",
            typeof (MasterSlaveInfo), typeof (BindingProperties),
            defaultValueCreator: o => new MasterSlaveInfo ());

        /// <summary>
        /// A null bindable gives null rather than throwing, and the Add methods rely on that
        /// through their ?. calls.
        /// </summary>
        public static MasterSlaveInfo GetMasterSlaveInfo (BindableObject bindable) =>
            (MasterSlaveInfo) bindable?.GetValue (MasterSlaveInfoProperty);

        /// <summary>
        /// A null bindable is ignored.
        /// </summary>
        public static void SetMasterSlaveInfo (BindableObject bindable, MasterSlaveInfo value) =>
            bindable?.SetValue (MasterSlaveInfoProperty, value);

        /// <summary>
        /// The same link is added to both elements' registries, each holding its own
        /// MasterSlaveBinding object. For example, a.SetMaster(b) stores (master b, slave a) in a's
        /// info and in b's info, so GetSlaves(b, …) yields a and GetMasters(a) yields b. If slave
        /// and master are the same element, the second AddBinding finds the entry just added and
        /// only ORs in the same flags, so nothing is duplicated.
        /// </summary>
        public static void AddMasterSlaveBinding (this VisualElement slave_control, VisualElement master_control,
            MasterSlaveRelationshipType relationship_type = MasterSlaveRelationshipType.Regular) {
            GetMasterSlaveInfo (slave_control)
                ?.AddBinding (slave_control, master_control, relationship_type);

            GetMasterSlaveInfo (master_control)
                ?.AddBinding (slave_control, master_control, relationship_type);
        }

        /// <summary>
        /// Same as AddMasterSlaveBinding, written as an extension on the slave.
        /// </summary>
        public static void SetMaster (this VisualElement slave_control, VisualElement master_control,
            MasterSlaveRelationshipType type = MasterSlaveRelationshipType.Regular) =>
            AddMasterSlaveBinding (slave_control, master_control, type);

        /// <summary>
        /// Gives only the slaves whose stored flags share at least one bit with relationship_type.
        /// The registry result is not null-checked, so a null bindable, or one whose info was set
        /// to null, throws here.
        /// </summary>
        public static IEnumerable<VisualElement> GetSlaves (VisualElement bindable,
            MasterSlaveRelationshipType relationship_type) => GetMasterSlaveInfo (bindable)
            .GetSlaves (bindable, relationship_type);

        public static IEnumerable<VisualElement> GetMasters (VisualElement bindable,
            MasterSlaveRelationshipType relationship_type) => GetMasterSlaveInfo (bindable)
            .GetMasters (bindable, relationship_type);

        /// <summary>
        /// Gives every slave of bindable together with its full combined flags, without filtering.
        /// </summary>
        public static IEnumerable<(VisualElement, MasterSlaveRelationshipType)> GetSlaves (VisualElement bindable) =>
            GetMasterSlaveInfo (bindable)
                .GetSlaves (bindable);

        /// <summary>
        /// Gives every master of bindable with its full flags; as with the other queries, this
        /// throws if the element has no registry.
        /// </summary>
        public static IEnumerable<(VisualElement master_control, MasterSlaveRelationshipType relationship_type)>
            GetMasters (this VisualElement bindable) => GetMasterSlaveInfo (bindable)
                .GetMasters (bindable);

        /// <summary>
        /// The default is null, so GetGroups returns null until a list is assigned.
        /// </summary>
        public static readonly BindableProperty GroupsProperty = BindableProperty.Create ("Groups",
            typeof (List<Group>), typeof (BindingProperties), propertyChanged: OnGroupsChanged, defaultValue: null);

        /// <summary>
        /// bindable is dereferenced directly, so a null element throws, unlike the MasterSlaveInfo
        /// accessors.
        /// </summary>
        public static List<Group> GetGroups (this BindableObject bindable) =>
            (List<Group>) bindable.GetValue (GroupsProperty);

        public static void SetGroups (this BindableObject bindable, List<Group> value) =>
            bindable.SetValue (GroupsProperty, value);

        /// <summary>
        /// Only VisualElement instances are notified; the value is still stored on other bindables.
        /// </summary>
        static void OnGroupsChanged (BindableObject bindable, object oldValue, object newValue) {
            if (bindable is VisualElement visualElement) visualElement.SendGroupPropertiesChanged ();
        }
    }


    /// <summary>
    /// Registry of the links that one element takes part in, whether as master or as slave. Because
    /// both ends hold a copy, each query filters by the element passed in.
    /// </summary>
    public sealed class MasterSlaveInfo {
        public MasterSlaveInfo () { }

        /// <summary>
        /// AddBinding appends to this collection and every query enumerates it.
        /// </summary>
        internal readonly ALVITIA.Standard.AtomicArray<MasterSlaveBinding> Bindings =
            new ALVITIA.Standard.AtomicArray<MasterSlaveBinding> ();

        /// <summary>
        /// Links are matched by reference on the ordered pair (slave, master), so (a→b) and (b→a)
        /// are separate entries. An existing pair gets the new flags ORed in, so each registry
        /// keeps at most one entry per ordered pair.
        /// </summary>
        internal void AddBinding (VisualElement slave_control, VisualElement master_control,
            MasterSlaveRelationshipType relationship_type) {
            foreach (var binding in this.Bindings)
                if (binding.SlaveControl == slave_control &&
                    binding.MasterControl == master_control) {
                    // Flags are combined, not replaced: a pair added once with one type and again
                    // with another ends up carrying both bits.
                    binding.RelationshipType |= relationship_type;
                    return;
                }

            // The constructor takes the master first, which is the reverse of this method's
            // parameter order.
            this.Bindings.Add (new MasterSlaveBinding (master_control, slave_control, relationship_type));
        }

        /// <summary>
        /// This is a lazy iterator, so the filtering happens during enumeration and sees the
        /// bindings present at that moment.
        /// </summary>
        internal IEnumerable<VisualElement> GetSlaves (VisualElement bindable,
            MasterSlaveRelationshipType relationship_type) {
            foreach (var binding in this.Bindings) {
                if (binding.MasterControl != bindable) continue;

                // relationship_type works as a mask: a link matches when any bit overlaps, and a
                // mask with no bits set matches nothing.
                if ((relationship_type & binding.RelationshipType) == 0) continue;

                yield return binding.SlaveControl;
            }
        }

        /// <summary>
        /// This mirrors GetSlaves, selecting the links where bindable is the slave.
        /// </summary>
        internal IEnumerable<VisualElement> GetMasters (VisualElement bindable,
            MasterSlaveRelationshipType relationship_type) {
            foreach (var binding in this.Bindings) {
                if (binding.SlaveControl != bindable) continue;

                if ((relationship_type & binding.RelationshipType) == 0) continue;

                yield return binding.MasterControl;
            }
        }

        /// <summary>
        /// Unfiltered variant that yields every slave together with its combined flags.
        /// </summary>
        internal IEnumerable<(VisualElement slave_control, MasterSlaveRelationshipType relationship_type)>
            GetSlaves (VisualElement bindable) {
            foreach (var binding in this.Bindings) {
                if (binding.MasterControl != bindable) continue;

                yield return (binding.SlaveControl, binding.RelationshipType);
            }
        }

        /// <summary>
        /// Unfiltered variant that yields every master together with its combined flags.
        /// </summary>
        internal IEnumerable<(VisualElement master_control, MasterSlaveRelationshipType relationship_type)>
            GetMasters (VisualElement bindable) {
            foreach (var binding in this.Bindings) {
                if (binding.SlaveControl != bindable) continue;

                yield return (binding.MasterControl, binding.RelationshipType);
            }
        }
    }

    /// <summary>
    /// The two controls are fixed when the link is created. RelationshipType stays writable so that
    /// AddBinding can merge more flags into an existing link.
    /// </summary>
    public sealed class MasterSlaveBinding {
        public readonly VisualElement MasterControl;
        public readonly VisualElement SlaveControl;
        public MasterSlaveRelationshipType RelationshipType;

        public MasterSlaveBinding (VisualElement master_control, VisualElement slave_control,
            MasterSlaveRelationshipType relationship_type) {
            this.MasterControl = master_control;
            this.SlaveControl = slave_control;
            this.RelationshipType = relationship_type;
        }
    }

    /// <summary>
    /// Attached styling properties with normal and disabled variants and per-property defaults.
    /// Text and placeholder colors default to black when normal and a grey when disabled, and the
    /// normal background defaults to Color.Default. Only the six color properties notify the
    /// element; border, transparency and padding are just stored.
    /// </summary>
    public static class ColorProperties {
        //
        // TextColor
        //
        public static readonly BindableProperty TextColorNormalProperty =
            BindableProperty.Create ("TextColorNormal", typeof (Color), typeof (ColorProperties), Color.Black,
                propertyChanged: OnTextColorNormalChanged);

        /// <summary>
        /// The value is unboxed to Color, so a null bindable throws.
        /// </summary>
        public static Color GetTextColorNormal (BindableObject bindable) =>
            (Color) bindable.GetValue (TextColorNormalProperty);

        public static void SetTextColorNormal (BindableObject bindable, Color value) =>
            bindable.SetValue (TextColorNormalProperty, value);

        public static readonly BindableProperty TextColorDisabledProperty =
            BindableProperty.Create ("TextColorDisabled", typeof (Color), typeof (ColorProperties),
                Color.FromHex ("#bcbcbc"),
                propertyChanged: OnTextColorDisabledChanged);

        public static Color GetTextColorDisabled (BindableObject bindable) =>
            (Color) bindable.GetValue (TextColorDisabledProperty);

        public static void SetTextColorDisabled (BindableObject bindable, Color value) =>
            bindable.SetValue (TextColorDisabledProperty, value);


        //
        // Placeholder
        //
        public static readonly BindableProperty PlaceholderColorNormalProperty =
            BindableProperty.Create ("PlaceholderColorNormal", typeof (Color), typeof (ColorProperties), Color.Black,
                propertyChanged: OnPlaceholderColorNormalChanged);

        public static Color GetPlaceholderColorNormal (BindableObject bindable) =>
            (Color) bindable.GetValue (PlaceholderColorNormalProperty);

        public static void SetPlaceholderColorNormal (BindableObject bindable, Color value) =>
            bindable.SetValue (PlaceholderColorNormalProperty, value);

        public static readonly BindableProperty PlaceholderColorDisabledProperty =
            BindableProperty.Create ("PlaceholderColorDisabled", typeof (Color), typeof (ColorProperties),
                Color.FromHex ("#bcbcbc"), propertyChanged: OnPlaceholderColorDisabledChanged);

        public static Color GetPlaceholderColorDisabled (BindableObject bindable) =>
            (Color) bindable.GetValue (PlaceholderColorDisabledProperty);

        public static void SetPlaceholderColorDisabled (BindableObject bindable, Color value) =>
            bindable.SetValue (PlaceholderColorDisabledProperty, value);

        //
        // BackgroundColor
        //
        public static readonly BindableProperty BackgroundColorNormalProperty =
            BindableProperty.Create ("BackgroundColorNormal", typeof (Color), typeof (ColorProperties), Color.Default,
                propertyChanged: OnBackgroundColorNormalChanged);

        public static Color GetBackgroundColorNormal (this BindableObject bindable) =>
            (Color) bindable.GetValue (BackgroundColorNormalProperty);

        public static void SetBackgroundColorNormal (this BindableObject bindable, Color value) =>
            bindable.SetValue (BackgroundColorNormalProperty, value);


        public static readonly BindableProperty BackgroundColorDisabledProperty =
            BindableProperty.Create ("BackgroundColorDisabled", typeof (Color), typeof (ColorProperties),
                Color.FromHex ("#dcdcdc"), propertyChanged: OnBackgroundColorDisabledChanged);

        public static Color GetBackgroundColorDisabled (this BindableObject bindable) =>
            (Color) bindable.GetValue (BackgroundColorDisabledProperty);

        public static void SetBackgroundColorDisabled (BindableObject bindable, Color value) =>
            bindable.SetValue (BackgroundColorDisabledProperty, value);

        //
        // Border
        //
        public static readonly BindableProperty BorderLengthProperty =
            BindableProperty.Create ("BorderLength", typeof (double), typeof (ColorProperties), 1.0,
                propertyChanged: OnBorderLengthChanged);

        public static double GetBorderLength (BindableObject bindable) =>
            (double) bindable.GetValue (BorderLengthProperty);

        public static void SetBorderLength (BindableObject bindable, double value) =>
            bindable.SetValue (BorderLengthProperty, value);

        //
        // Transparency
        //
        public static readonly BindableProperty TransparencyProperty = BindableProperty.Create ("Transparency",
            typeof (ControlTransparency), typeof (ColorProperties), ControlTransparency.Opaque,
            propertyChanged: OnTransparencyChanged);

        /// <summary>
        /// Unlike its setter, this getter is declared as an extension method.
        /// </summary>
        public static ControlTransparency GetTransparency (this BindableObject bindable) =>
            (ControlTransparency) bindable.GetValue (TransparencyProperty);

        public static void SetTransparency (BindableObject bindable, ControlTransparency value) =>
            bindable.SetValue (TransparencyProperty, value);

        // 
        // Padding
        // 
        public static readonly BindableProperty InnerPaddingProperty = BindableProperty.Create ("InnerPadding",
            typeof (Thickness), typeof (ColorProperties), new Thickness (),
            propertyChanged: OnInnerPaddingChanged);

        public static Thickness GetInnerPadding (BindableObject bindable) =>
            (Thickness) bindable.GetValue (InnerPaddingProperty);

        public static void SetInnerPadding (BindableObject bindable, Thickness value) =>
            bindable.SetValue (InnerPaddingProperty, value);

        //
        // Property-Changed-Methods
        // 

        static void OnTextColorNormalChanged (BindableObject bindable, object oldValue, object newValue) {
            // Elements that do not implement IColorPropertiesEventReceiver keep the new value but
            // get no callback. The boxed old and new values are unboxed to Color before
            // forwarding.
            if (bindable is IColorPropertiesEventReceiver damageableBindableObject)
                damageableBindableObject.SendTextColorNormalChanged ((Color) oldValue, (Color) newValue);
        }

        static void OnTextColorDisabledChanged (BindableObject bindable, object oldValue, object newValue) {
            if (bindable is IColorPropertiesEventReceiver damageableBindableObject)
                damageableBindableObject.SendTextColorDisabledChanged ((Color) oldValue, (Color) newValue);
        }

        static void OnPlaceholderColorNormalChanged (BindableObject bindable, object oldValue, object newValue) {
            if (bindable is IColorPropertiesEventReceiver damageableBindableObject)
                damageableBindableObject.SendPlaceholderColorNormalChanged ((Color) oldValue, (Color) newValue);
        }

        static void OnPlaceholderColorDisabledChanged (BindableObject bindable, object oldValue, object newValue) {
            if (bindable is IColorPropertiesEventReceiver damageableBindableObject)
                damageableBindableObject.SendPlaceholderColorDisabledChanged ((Color) oldValue, (Color) newValue);
        }

        static void OnBackgroundColorNormalChanged (BindableObject bindable, object oldValue, object newValue) {
            if (bindable is IColorPropertiesEventReceiver damageableBindableObject)
                damageableBindableObject.SendBackgroundColorNormalChanged ((Color) oldValue, (Color) newValue);
        }

        static void OnBackgroundColorDisabledChanged (BindableObject bindable, object oldValue, object newValue) {
            if (bindable is IColorPropertiesEventReceiver damageableBindableObject)
                damageableBindableObject.SendBackgroundColorDisabledChanged ((Color) oldValue, (Color) newValue);
        }

        /// <summary>
        /// No handler body: a change to BorderLength is stored but nothing here reacts to it. The
        /// same applies to Transparency and InnerPadding.
        /// </summary>
        static void OnBorderLengthChanged (BindableObject bindable, object oldValue, object newValue) { }

        static void OnTransparencyChanged (BindableObject bindable, object oldValue, object newValue) { }

        static void OnInnerPaddingChanged (BindableObject bindable, object oldValue, object newValue) { }
    }

    /// <summary>
    /// Exposes one BindableProperty through indexers: setter[el] reads or writes a single element,
    /// and setter[a, b, c] = v writes the same value to each listed element.
    /// </summary>
    public sealed class IndexPropertySetter<T> {
        public BindableProperty Property { get; set; }

        public IndexPropertySetter (BindableProperty property) => this.Property = property;

        /// <summary>
        /// The getter casts the stored value to T, so it throws for a null element or a stored
        /// value of another type.
        /// </summary>
        public T this[BindableObject a] {
            get => this._getValue (a);
            set => this._setValue (value, a);
        }

        /// <summary>
        /// Write-only, because there is no single value to return for several elements.
        /// </summary>
        public T this[params BindableObject[] a] {
            set => this._setValue (value, a);
        }

        /// <summary>
        /// Null entries in the list are skipped. A null array, however, makes Array.ForEach throw.
        /// </summary>
        void _setValue (T value, params BindableObject[] bindables) =>
            Array.ForEach (bindables,
                b => b?.SetValue (this.Property, value));

        T _getValue (BindableObject bindable) => (T) bindable.GetValue (this.Property);
    }

    /// <summary>
    /// Same pattern as IndexPropertySetter, but the property stores a NullableBool while callers
    /// see bool?.
    /// </summary>
    public sealed class IndexPropertySetter_NullableBool {
        public BindableProperty Property { get; set; }

        public IndexPropertySetter_NullableBool (BindableProperty property) => this.Property = property;

        /// <summary>
        /// Only Unknown maps to null and only False maps to false; True and any other enum value
        /// read as true.
        /// </summary>
        bool? _convert (NullableBool a) {
            switch (a) {
                case NullableBool.Unknown:
                    return null;
                case NullableBool.False:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Maps null to Unknown, false to False and true to True, so a value round-trips through
        /// the getter unchanged.
        /// </summary>
        NullableBool _convert (bool? a) {
            if (!a.HasValue) return NullableBool.Unknown;
            if (!a.Value) return NullableBool.False;
            return NullableBool.True;
        }

        public bool? this[BindableObject a] {
            get => this._convert (this._getValue (a));
            set => this._setValue (this._convert (value), a);
        }

        public bool? this[params BindableObject[] a] {
            set => this._setValue (this._convert (value), a);
        }

        void _setValue (NullableBool value, params BindableObject[] bindables) =>
            Array.ForEach (bindables,
                b => b?.SetValue (this.Property, value));

        /// <summary>
        /// The cast requires the property to hold a NullableBool, so a null element or another
        /// stored type throws.
        /// </summary>
        NullableBool _getValue (BindableObject bindable) => (NullableBool) bindable.GetValue (this.Property);
    }
}
