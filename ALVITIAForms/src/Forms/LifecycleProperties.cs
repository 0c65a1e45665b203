/*
 * Attached bindable properties hold commands to run when a view is attached to or detached from
 * its native view. SendAttached and SendDetached hand the event to the view itself when it
 * implements ILifecycleView. Otherwise they execute the stored command, if any, with the view as
 * its parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public static class LifecycleProperties
	{
		/// <summary>
		/// The default is null, so a view with no command set ignores these events.
		/// </summary>
		public static readonly BindableProperty AttachedCommandProperty = BindableProperty.Create(
			propertyName: "AttachedCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(LifecycleProperties),
			defaultValue: default(ICommand));
    
		public static ICommand GetAttachedCommand(BindableObject bindable) => (ICommand) bindable.GetValue(AttachedCommandProperty);
		public static void SetAttachedCommand(BindableObject bindable, ICommand value) => bindable.SetValue(AttachedCommandProperty, value);
	
	
	
		public static readonly BindableProperty DetachedCommandProperty = BindableProperty.Create(
			propertyName: "DetachedCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(LifecycleProperties),
			defaultValue: default(ICommand));
	
		public static ICommand GetDetachedCommand(BindableObject bindable) => (ICommand) bindable.GetValue(DetachedCommandProperty);
		public static void SetDetachedCommand(BindableObject bindable, ICommand value) => bindable.SetValue(DetachedCommandProperty, value);
	
	
	
		public static void SendAttached(BindableObject bindable, object native_view)
		{
			// An ILifecycleView takes precedence; any command set on it is then not executed.
			if(bindable is ILifecycleView)
			{
				((ILifecycleView) bindable).Attached(native_view);
			}
			else
			{
				// The command receives the bindable, not the native view.
				GetAttachedCommand(bindable)?.Execute(bindable);
			}
		}
	
	
		public static void SendDetached(BindableObject bindable, object native_view)
		{
			if(bindable is ILifecycleView)
			{
			((ILifecycleView) bindable).Detached(native_view);
			}
			else
			{
				GetDetachedCommand(bindable)?.Execute(bindable);
			}
		}
	}
}
