using System;

namespace ALVITIA.Skia
{
	public sealed class ElementModelEventArgs : EventArgs
	{
		public IElementModel Model { get; }

		public ElementModelEventArgs(IElementModel model)
		{
			Model = model;
		}
	}
}
