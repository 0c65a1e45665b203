/*
 * Extends the FFImageLoading cached image so that images are set through ImageResource values
 * rather than raw ImageSource objects. Each of the three resource properties has a change callback
 * that converts the new resource using the window context's Wrapper. The callback writes the
 * result to the matching base property: Source, LoadingPlaceholder or ErrorPlaceholder. Plain
 * setter methods expose the base loading options to XAML. The raw source properties are hidden and
 * marked obsolete to steer callers toward the resource properties.
 */
using ALVITIA.Forms.Properties;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class CachedImageControl : CachedImage
	{
		/// <summary>
		/// Provides the Wrapper that every resource change callback uses to turn an ImageResource
		/// into an ImageSource.
		/// </summary>
		protected readonly IWindowContext _window_context;

		public CachedImageControl(IWindowContext window_context)
		{
			this._window_context = window_context;
		}

		/// <summary>
		/// A change of Resource always replaces Source; a null resource clears it.
		/// </summary>
		public static readonly BindableProperty ResourceProperty = BindableProperty.Create(nameof(Resource), typeof(ImageResource), typeof(CachedImageControl), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => ((CachedImageControl)bindable).OnResourceChanged((ImageResource)oldValue, (ImageResource)newValue));

		public ImageResource Resource
		{
			get => (ImageResource)this.GetValue(ResourceProperty);
			set => this.SetValue(ResourceProperty, value);
		}

		/// <summary>
		/// Works like Resource: a change is converted into LoadingPlaceholder, and a null value
		/// clears it.
		/// </summary>
		public static readonly BindableProperty LoadingPlaceholderResourceProperty = BindableProperty.Create(nameof(LoadingPlaceholderResource), typeof(ImageResource), typeof(CachedImageControl), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => ((CachedImageControl)bindable).OnLoadingPlaceholderResourceChanged((ImageResource)oldValue, (ImageResource)newValue));

		public ImageResource LoadingPlaceholderResource
		{
			get => (ImageResource)this.GetValue(LoadingPlaceholderResourceProperty);
			set => this.SetValue(LoadingPlaceholderResourceProperty, value);
		}

		/// <summary>
		/// A change is converted into ErrorPlaceholder, and a null value clears the error image.
		/// </summary>
		public static readonly BindableProperty ErrorPlaceholderResourceProperty = BindableProperty.Create(nameof(ErrorPlaceholderResource), typeof(ImageResource), typeof(CachedImageControl), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) => ((CachedImageControl)bindable).OnErrorPlaceholderResourceChanged((ImageResource)oldValue, (ImageResource)newValue));

		public ImageResource ErrorPlaceholderResource
		{
			get => (ImageResource)this.GetValue(ErrorPlaceholderResourceProperty);
			set => this.SetValue(ErrorPlaceholderResourceProperty, value);
		}

		/// <summary>
		/// Reuses the attached BorderLength property from ColorProperties, so this field and the
		/// accessors below read and write the same stored value.
		/// </summary>
		public static readonly BindableProperty BorderLengthProperty = ColorProperties.BorderLengthProperty;

		public double BorderLength
		{
			get => ColorProperties.GetBorderLength(this);
			set => ColorProperties.SetBorderLength(this, value);
		}

		private void OnResourceChanged(ImageResource oldValue, ImageResource newValue)
		{
			// The old value is unused. A non-null resource requires a window context whose Wrapper
			// it can be converted against.
			this.Source = newValue?.ToImageSource(_window_context.Wrapper);
		}

		private void OnLoadingPlaceholderResourceChanged(ImageResource oldValue, ImageResource newValue)
		{
			this.LoadingPlaceholder = newValue?.ToImageSource(this._window_context.Wrapper);
		}

		private void OnErrorPlaceholderResourceChanged(ImageResource oldValue, ImageResource newValue)
		{
			this.ErrorPlaceholder = newValue?.ToImageSource(this._window_context.Wrapper);
		}

		#region Xamarin.Forms: Must be called "Xaml" to avoid masking a superclass method!

		/// <summary>
		/// Each setter in this region only forwards its argument to the inherited FFImageLoading
		/// property of the same name.
		/// </summary>
		public void SetDownsampleToViewSizeFromXaml(Boolean value)
		{
			this.DownsampleToViewSize = value;
		}

		public void SetBitmapOptimizationsFromXaml(bool value)
		{
			this.BitmapOptimizations = value;
		}

		public void SetRetryCountFromXaml(int value)
		{
			this.RetryCount = value;
		}

		public void SetRetryDelayFromXaml(int value)
		{
			this.RetryDelay = value;
		}

		public void SetLoadingPriorityFromXaml(LoadingPriority value)
		{
			this.LoadingPriority = value;
		}

		public void SetDownsampleWidthFromXaml(double value)
		{
			this.DownsampleWidth = value;
		}

		public void SetDownsampleHeightFromXaml(double value)
		{
			this.DownsampleHeight = value;
		}

		/// <summary>
		/// Hidden with new and marked obsolete so that direct callers get a warning. It still reads
		/// and writes the base Source, which the Resource callback also writes, so whichever
		/// assignment comes last wins.
		/// </summary>
		[Obsolete("Use Resource.")]
		public new ImageSource Source
		{
			get => base.Source;
			set => base.Source = value;
		}

		[Obsolete("Use LoadingPlaceholderResource.")]
		public new ImageSource LoadingPlaceholder
		{
			get => base.LoadingPlaceholder;
			set => base.LoadingPlaceholder = value;
		}

		[Obsolete("Use ErrorPlaceholderResource.")]
		public new ImageSource ErrorPlaceholder
		{
			get => base.ErrorPlaceholder;
			set => base.ErrorPlaceholder = value;
		}

		#endregion
	}
}
