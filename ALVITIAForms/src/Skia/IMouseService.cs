namespace ALVITIA.Skia
{
	public interface IMouseService : IService
	{
		MouseCursorState GetMouseCursorState();
		void SetMouseCursorState(MouseCursorState value);
	}
}
