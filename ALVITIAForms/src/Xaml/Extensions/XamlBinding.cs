/*
 * Wires a XAML-bindable control to a binding context through caller-supplied getter and setter
 * delegates. Each method checks its arguments, then registers closures on the control: a change
 * handler that hands old and new values, wrapped as XamlStringValue, to the setter, and a load
 * handler that returns the getter's result. The context is fetched again on every handler call,
 * and a null context is logged as fatal. The Load and Save variants register only one of the two
 * handlers.
 */
using Xamarin.Forms;

namespace ALVITIA.Xaml.Extensions
{
	public static class XamlBinding
	{
		/// <summary>
		/// Logs the control's StyleId, or "none" when the control is not an Element or has no
		/// StyleId, plus the stack trace of the handler call. For a value-type TBindingContext the
		/// null comparison is never true.
		/// </summary>
		private static void _checkBindingContext<TBindingContext>(TBindingContext binding_context, object control) 
		{
			if (binding_context == null)
				Log.Fatal("Binding Context is null: element id = " + ((control as Element)?.StyleId ?? "none") + " \n\n" + System.Environment.StackTrace);
		}

		public static void BindProperty<TBindingContext>(System.Func<TBindingContext> binding_context_func, IXamlBindableControl<string> control, System.Func<TBindingContext, XamlStringValue> getter, System.Action<TBindingContext, XamlValueChangedEventArgs<XamlStringValue>> setter)
		{
			// All checks run before any handler is registered, so a null argument throws
			// ArgumentNullException and leaves the control untouched.
			if (control == null) throw new System.ArgumentNullException(nameof(control));
			if (binding_context_func == null) throw new System.ArgumentNullException(nameof(binding_context_func));
			if (getter == null) throw new System.ArgumentNullException(nameof(getter));
			if (setter == null) throw new System.ArgumentNullException(nameof(setter));
			
			control.XamlSetValueChangedHandler(e =>
			{
				// Resolved per change rather than at bind time, so a context assigned or replaced
				// after binding is the one written to.
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				// The setter always receives XamlStringValue wrappers, whatever value type the
				// control uses.
				setter(binding_context, new XamlValueChangedEventArgs<XamlStringValue>(new XamlStringValue(e.OldValue), new XamlStringValue(e.NewValue)));
			});
			
			control.XamlSetValueLoadHandler(() =>
			{
				// Resolves the context the same way and returns the getter's result unchanged.
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				return getter(binding_context);
			});
		}
		
		/// <summary>
		/// Same wiring for a UnixTimestamp control; the delegates still work in XamlStringValue,
		/// whose UnixTimestamp conversion reads the seconds back.
		/// </summary>
		public static void BindProperty<TBindingContext>(System.Func<TBindingContext> binding_context_func, IXamlBindableControl<UnixTimestamp> control, System.Func<TBindingContext, XamlStringValue> getter, System.Action<TBindingContext, XamlValueChangedEventArgs<XamlStringValue>> setter)
		{
			if (control == null) throw new System.ArgumentNullException(nameof(control));
			if (binding_context_func == null) throw new System.ArgumentNullException(nameof(binding_context_func));
			if (getter == null) throw new System.ArgumentNullException(nameof(getter));
			if (setter == null) throw new System.ArgumentNullException(nameof(setter));
			
			control.XamlSetValueChangedHandler(e =>
			{
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				setter(binding_context, new XamlValueChangedEventArgs<XamlStringValue>(new XamlStringValue(e.OldValue), new XamlStringValue(e.NewValue)));
			});
			
			control.XamlSetValueLoadHandler(() =>
			{
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				return getter(binding_context);
			});
		}
		
		/// <summary>
		/// Same wiring again, for OptionKey controls.
		/// </summary>
		public static void BindProperty<TBindingContext>(System.Func<TBindingContext> binding_context_func, IXamlBindableControl<OptionKey> control, System.Func<TBindingContext, XamlStringValue> getter, System.Action<TBindingContext, XamlValueChangedEventArgs<XamlStringValue>> setter)
		{
			if (control == null) throw new System.ArgumentNullException(nameof(control));
			if (binding_context_func == null) throw new System.ArgumentNullException(nameof(binding_context_func));
			if (getter == null) throw new System.ArgumentNullException(nameof(getter));
			if (setter == null) throw new System.ArgumentNullException(nameof(setter));
			
			control.XamlSetValueChangedHandler(e =>
			{
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				setter(binding_context, new XamlValueChangedEventArgs<XamlStringValue>(new XamlStringValue(e.OldValue), new XamlStringValue(e.NewValue)));
			});
			
			control.XamlSetValueLoadHandler(() =>
			{
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				return getter(binding_context);
			});
		}
		
		/// <summary>
		/// Registers only the load handler, so the control is filled from the context but this
		/// binding writes nothing back.
		/// </summary>
		public static void BindPropertyLoad<TBindingContext>(System.Func<TBindingContext> binding_context_func, IXamlBindableControl<UnixTimestamp> control, System.Func<TBindingContext, XamlStringValue> getter)
		{
			if (control == null) throw new System.ArgumentNullException(nameof(control));
			if (binding_context_func == null) throw new System.ArgumentNullException(nameof(binding_context_func));
			if (getter == null) throw new System.ArgumentNullException(nameof(getter));
			
			control.XamlSetValueLoadHandler(() =>
			{
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				return getter(binding_context);
			});
		}

		/// <summary>
		/// Registers only the change handler on a save-control interface, so changes reach the
		/// context but this binding supplies no initial value.
		/// </summary>
		public static void BindPropertySave<TBindingContext>(System.Func<TBindingContext> binding_context_func, IXamlBindableSaveControl<OptionKey> control, System.Action<TBindingContext, XamlValueChangedEventArgs<XamlStringValue>> setter)
		{
			if (control == null) throw new System.ArgumentNullException(nameof(control));
			if (binding_context_func == null) throw new System.ArgumentNullException(nameof(binding_context_func));
			if (setter == null) throw new System.ArgumentNullException(nameof(setter));
			
			control.XamlSetValueChangedHandler(e =>
			{
				var binding_context = binding_context_func();
				_checkBindingContext(binding_context, control);
				
				setter(binding_context, new XamlValueChangedEventArgs<XamlStringValue>(new XamlStringValue(e.OldValue), new XamlStringValue(e.NewValue)));
			});
		}
	}
}
