/*
 * Calls the non-public static Forms.SendViewInitialized through reflection, looked up once on
 * first use. If the method is not found the call does nothing, and a native_view that is not an
 * Android view throws InvalidCastException.
 */
using System;
using System.Reflection;

namespace ALVITIA.Forms
{
	public static class FormsExtensions
	{
		private static Lazy<MethodInfo> _reflectionSendViewInitialized = new Lazy<MethodInfo>(() => typeof(Xamarin.Forms.Forms).GetMethod("SendViewInitialized", BindingFlags.NonPublic | BindingFlags.Static));

		public static void SendViewInitialized(this Xamarin.Forms.VisualElement element, object native_view)
		{
			var android_view = (Android.Views.View)native_view;
			_reflectionSendViewInitialized.Value?.Invoke(null, new object[] { element, android_view });
		}
	}
}
