/*
 * Defines the node kinds of a doubly linked text chain and the operations that splice it. Start
 * and stop markers bracket the chain and only steer indentation in its printout; the selection
 * source and target mark the selection, and the source also draws the cursor. Character nodes draw
 * their glyph, with a highlight behind it when selected. Append, Prepend and Remove relink
 * neighbours in place, and the move and range helpers build on them.
 */
using ALVITIA.Forms;
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace ALVITIA.Skia.Text
{
	public abstract class TextNodeBase
	{
		/// <summary>
		/// Set only by character nodes; HasCharacter is how other code tells them apart from
		/// markers.
		/// </summary>
		protected TextCharacter? _character;

		protected TextNodeBase? _node_next;
		protected TextNodeBase? _node_previous;

		public abstract string Print();

		public bool IsSelected { get; internal set; }

		public TextCharacter? GetCharacter() => _character;
		public bool HasCharacter() => _character is not null;

		public TextNodeBase? Next() => _node_next;
		public TextNodeBase? Previous() => _node_previous;

		internal abstract void Draw(ICanvas canvas, DrawPoint origin, TextDrawConstraints draw_constraints);

		public virtual int GetIndent() => 0;

		/// <summary>
		/// Inserts value directly after this and returns it, which lets calls chain. Value's old
		/// neighbours are not relinked, so a node already in a chain must be removed first, as the
		/// move helpers do.
		/// </summary>
		public TextNodeBase? Append(TextNodeBase? value)
		{
			if (value is null)
				return default;

			value._node_next = _node_next;

			if (value._node_next != null)
				value._node_next._node_previous = value;

			_node_next = value;
			value._node_previous = this;

			return value;
		}

		/// <summary>
		/// Mirror of Append: inserts value directly before this and returns it.
		/// </summary>
		public TextNodeBase? Prepend(TextNodeBase? value)
		{
			if (value is null)
				return default;

			value._node_previous = _node_previous;
				
			if (value._node_previous != null)
				value._node_previous._node_next = value;

			_node_previous = value;
			value._node_next = this;

			return value;
		}

		/// <summary>
		/// Joins the neighbours to each other and detaches this node; a node with no neighbours is
		/// left as it was.
		/// </summary>
		public void Remove()
		{
			if (_node_previous != null)
				_node_previous._node_next = _node_next;

			if (_node_next != null)
				_node_next._node_previous = _node_previous;

			_node_previous = null;
			_node_next = null;
		}

		/// <summary>
		/// Walks backwards and, at the first node move_over accepts, moves this node in front of
		/// it: with A B C this and a test matching B, the chain becomes A this B C. No match leaves
		/// it in place.
		/// </summary>
		internal void MoveFront(Predicate<TextNodeBase> move_over)
		{
			TextNodeBase? current = _node_previous;
			int i = 0;

			while (current is not null)
			{
				if (move_over(current))
				{
					Log.RemoveLater($"MoveFront: move over n = {current}, remove this = {this} and prepend this before n");
					Remove();
					current.Prepend(this);

					return;
				}

				i++;
				current = current.Previous();
			}
		}

		/// <summary>
		/// Forward twin of MoveFront: with this A B C and a test matching C, the chain becomes A B
		/// C this.
		/// </summary>
		internal void MoveBack(Predicate<TextNodeBase> move_over)
		{
			TextNodeBase? current = _node_next;
			int i = 0;

			while (current is not null)
			{
				if (move_over(current))
				{
					Log.RemoveLater($"MoveBack: move over n = {current}, remove this = {this} and append this after n");
					Remove();
					current.Append(this);

					return;
				}

				i++;
				current = current.Next();
			}
		}

		internal void RemoveUpTo(TextNodeSelectionBase node_stop, Predicate<TextNodeBase> predicate)
			=> DoUpTo(node_stop, predicate, n => n.Remove());

		internal int CountUpTo(TextNodeSelectionBase node_stop, Predicate<TextNodeBase> predicate)
		{
			int counter = 0;
			DoUpTo(node_stop, predicate, n => counter++);

			return counter;
		}

		/// <summary>
		/// Visits the nodes after this one, excluding both this and node_stop; a null or absent
		/// stop runs to the end of the chain.
		/// </summary>
		internal void DoUpTo(TextNodeSelectionBase? node_stop, Predicate<TextNodeBase> predicate, Action<TextNodeBase> action)
		{
			TextNodeBase? node_next = _node_next;

			while (node_next is not null && node_next != node_stop)
			{
				var current = node_next;
				// The next node is read before the action runs, so an action that removes current,
				// as RemoveUpTo does, does not cut the walk short.
				node_next = current.Next();

				if (predicate(current))
					action(current);
			}
		}

		public override string ToString() => $"[{GetType().Name} {Print()}]";
	}

	public sealed class TextNodeStart : TextNodeBase
	{
		public override int GetIndent() => +1;

		public override string Print() => "[START]";

		internal override void Draw(ICanvas canvas, DrawPoint origin, TextDrawConstraints draw_constraints) { }
	}

	public sealed class TextNodeStop : TextNodeBase
	{
		public override int GetIndent() => -1;

		public override string Print() => "[STOP]";

		internal override void Draw(ICanvas canvas, DrawPoint origin, TextDrawConstraints draw_constraints) { }
	}

	public abstract class TextNodeSelectionBase : TextNodeBase
	{
		protected TextNodeSelectionBase() : base()
		{
		}
	}

	public sealed class TextNodeSelectionSource : TextNodeSelectionBase, IRenderableTextNode
	{
		private TextCharacterLayout? _layout;
		private TextPaint? _paint;

		public override string Print() => "[SELECTION_BEGIN]";

		internal override void Draw(ICanvas canvas, DrawPoint origin, TextDrawConstraints draw_constraints)
		{
			if (draw_constraints.IsCursorDrawn)
			{
				// The cursor shows only for an empty selection, when source and target are
				// adjacent; it needs SetLayout to have run first, which TextLayout does for every
				// renderable node.
				if (_node_previous is TextNodeSelectionTarget || _node_next is TextNodeSelectionTarget)
				{
					var cursor_color_base = HardcodedStyles.ColorTextCursor;
					var cursor_color = new Color(cursor_color_base.R, cursor_color_base.G, cursor_color_base.B, draw_constraints.CursorPulseIntensity);

					canvas.DrawTextCursor(origin + _layout!.Value.Rect.Location, _paint!, (DrawColor)cursor_color);
				}
			}
		}

		float IRenderableTextNode.GetWidth() => 2f;

		void IRenderableTextNode.SetLayout(TextCharacterLayout layout, TextPaint paint)
		{
			_layout = layout;
			_paint = paint;
		}
	}

	public sealed class TextNodeSelectionTarget : TextNodeSelectionBase
	{
		public override string Print() => "[SELECTION_END]";

		internal override void Draw(ICanvas canvas, DrawPoint origin, TextDrawConstraints draw_constraints) { }
	}

	public sealed class TextNodeCharacter : TextNodeBase
	{
		public TextNodeCharacter(TextCharacter c)
		{
			_character = c;
		}

		public override string Print() => $"[CHAR '{_character!.Print()}' {(IsSelected ? ", selected" : "")}]";

		internal override void Draw(ICanvas canvas, DrawPoint origin, TextDrawConstraints draw_constraints)
		{
			var character = _character;
			if (character is null)
				return;

			// The highlight is filled before the glyph so the text stays visible on top of it.
			if (IsSelected)
			{
				var background_color = HardcodedStyles.ColorTextSelectionBackground;
				var background_rect = character.Layout.Rect;
				background_rect.Offset(origin);

				canvas.DrawRectFill(background_rect, (DrawColor)background_color);
			}

			// The cell size is passed as max_size, which the native Skia canvas uses to centre the
			// baseline in the line height.
			canvas.DrawText(character.String, origin + character.Layout.Rect.Location, character.Layout.Rect.Size, character.Paint, LineBreakMode.NoWrap, TextAlignment.Start);
		}
	}
}
