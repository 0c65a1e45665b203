namespace ALVITIA.Forms
{
    using Xamarin.Forms;

    public class ImageControl : Image
    {
        public ImageResource Resource
        {
            get => (ImageResource)GetValue(ResourceProperty);
            set => SetValue(ResourceProperty, value);
        }
        public static readonly BindableProperty ResourceProperty =
            BindableProperty.Create("Resource", typeof(ImageResource), typeof(ImageControl), default(ImageResource),
                propertyChanged: (bindable, oldValue, newValue) => ((ImageControl)bindable).OnResourceChanged((ImageResource)oldValue, (ImageResource)newValue));
        void OnResourceChanged(ImageResource oldValue, ImageResource newValue)
        {
            // Every non-null resource change rebuilds Source through the window context's Wrapper,
            // and a null resource clears Source; the
            // context is held only for this conversion.
            Source = newValue?.ToImageSource(_window_context.Wrapper);
        }

        public ImageControl(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        readonly IWindowContext _window_context;
    }
}
