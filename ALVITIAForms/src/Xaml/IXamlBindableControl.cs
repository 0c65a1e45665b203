using System;
using ALVITIA.Xaml.Extensions;

namespace ALVITIA.Xaml
{
	/// <summary>
	/// A control that loads its value from the page's binding context when asked
	/// (BasePageControl triggers it when the binding context changes).
	/// </summary>
	public interface IXamlBindableLoadControl
	{
		void XamlTriggerLoadValue();
	}

	/// <summary>
	/// A control that loads its value (as text) through the handler XamlBinding gives it.
	/// </summary>
	public interface IXamlBindableLoadControl<T> : IXamlBindableLoadControl
	{
		void XamlSetValueLoadHandler(Func<XamlStringValue> handler);
	}

	/// <summary>
	/// A control that reports each change of its value to the handler XamlBinding gives it.
	/// </summary>
	public interface IXamlBindableSaveControl<T>
	{
		void XamlSetValueChangedHandler(Action<XamlValueChangedEventArgs<T>> handler);
	}

	/// <summary>
	/// A control whose value XAML binds both ways.
	/// </summary>
	public interface IXamlBindableControl<T> : IXamlBindableLoadControl<T>, IXamlBindableSaveControl<T>
	{
	}
}
