using System;
using ALVITIA.Skia;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One pointer's touch on an EmbeddedSkiaControl; a handler sets Handled to consume it.
	/// </summary>
	public class EmbeddedSkiaTouchEventArgs : EventArgs
	{
		public EmbeddedSkiaTouchEventArgs(long id, DrawTouchAction action_type, DrawPoint location, bool in_contact)
		{
			Id = id;
			ActionType = action_type;
			Location = location;
			InContact = in_contact;
		}

		public long Id { get; }

		public DrawTouchAction ActionType { get; }

		public DrawPoint Location { get; }

		/// <summary>
		/// True while the pointer is down.
		/// </summary>
		public bool InContact { get; }

		public bool Handled { get; set; }
	}
}
