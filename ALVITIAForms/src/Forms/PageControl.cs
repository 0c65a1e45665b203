/*
 * Abstract page base that passes its window context and title unchanged to BasePageControl.
 */
namespace ALVITIA.Forms
{
    public abstract class PageControl : BasePageControl
    {
        protected PageControl(IWindowContext window_context, string title) : base(window_context, title)
        {
        }
    }
}
