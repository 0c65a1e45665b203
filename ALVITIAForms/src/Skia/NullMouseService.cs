using ALVITIA.Forms;

namespace ALVITIA.Skia {
    /// <summary>
    /// Implementation of <see cref="IMouseService"/> that does basically nothing
    /// </summary>
    public sealed class NullMouseService : BaseService, IMouseService {

        /// <summary>
        /// The state is always None and setting it has no effect.
        /// </summary>
        MouseCursorState IMouseService.GetMouseCursorState() {
            return MouseCursorState.None;
        }

        void IMouseService.SetMouseCursorState( MouseCursorState value ) { }

    }

}
