/*
 * Keeps a text run as a doubly linked chain: a start marker, one node per character, two selection
 * markers and a stop marker. The first selection marker met while walking opens the selection and
 * the second closes it; characters between are selected, and adjacent markers mean an empty
 * selection, a cursor. The list caches its plain text and the nodes' selected flags, which
 * HandleUpdated recomputes, so it must run after nodes are moved or removed. Only characters
 * marked real count toward plain or selected text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALVITIA.Skia.Text
{
	public sealed class TextCharacterList
	{
		/// <summary>
		/// Indent source for Print: two spaces per level, enough for 50 levels.
		/// </summary>
		private static readonly string _spaces = new string(' ', 100);

		private readonly TextRenderingContext _context;
		private readonly TextPaint _paint;
		private readonly TextNodeStart _node_start;

		/// <summary>
		/// Set by the constructor's HandleUpdated call, so it is not null once the list exists.
		/// </summary>
		private string? _plaintext;

		private TextCharacterList(TextRenderingContext context, TextPaint paint, TextNodeStart node_start)
		{
			_context = context;
			_paint = paint;
			_node_start = node_start;

			HandleUpdated();
		}

		public TextPaint Paint => _paint;
		public string? PlainText => _plaintext;
		public TextNodeStart NodeStart => _node_start;

		public void HandleUpdated()
		{
			_updateSelectionFlags();
			_updatePlainText();
		}

		private void _updateSelectionFlags()
		{
			var selection = GetSelection();
			var sel_from = selection.Item1;
			var sel_to = selection.Item2;

			// Clears every node after the start marker (a null stop walks to the end), then flags
			// only the nodes strictly between the two selection markers; neither marker itself is
			// flagged.
			_node_start.DoUpTo(default, _ => true, n => n.IsSelected = false);
			sel_from.DoUpTo(sel_to, _ => true, n => n.IsSelected = true);
		}

		private void _updatePlainText()
		{
			var sb = new StringBuilder();

			foreach (var (_, _, character) in EnumerateCharacterNodes())
				if (character.IsReal)
					sb.Append(character.Character);

			_plaintext = sb.ToString();
		}

		public bool MatchesPlainText(TextPaint paint, string value)
			=> _paint == paint && _plaintext == value;

		public static TextCharacterList Empty(TextRenderingContext context, TextPaint paint)
		{
			var node_start = new TextNodeStart();
			node_start.Append(new TextNodeSelectionSource())
				.Append(new TextNodeSelectionTarget())
				.Append(new TextNodeStop());

			return new TextCharacterList(context, paint, node_start);
		}

		/// <summary>
		/// A null value is treated as empty, giving the same chain as Empty. For "ab" the chain is
		/// START, a, b, SELECTION_BEGIN, SELECTION_END, STOP, so the cursor starts after the last
		/// character.
		/// </summary>
		public static TextCharacterList FromPlainText(TextRenderingContext context, TextPaint paint, string value)
		{
			if (value is null)
				value = string.Empty;

			var string_characters = value.ToCharArray();

			var node_start = new TextNodeStart();
			TextNodeBase node_current = node_start;

			foreach (var string_character in string_characters)
			{
				var character = new TextCharacter(string_character, paint, context, is_real: true);
				var node_new = new TextNodeCharacter(character);

				node_current = node_current.Append(node_new)!;
			}

			node_current.Append(new TextNodeSelectionSource())
				.Append(new TextNodeSelectionTarget())
				.Append(new TextNodeStop());

			return new TextCharacterList(context, paint, node_start);
		}

		/// <summary>
		/// Index counts character nodes only, so markers between characters do not shift it;
		/// EnumerateNodes counts every node.
		/// </summary>
		public IEnumerable<(int Index, TextNodeBase Node, TextCharacter Character)> EnumerateCharacterNodes()
		{
			TextNodeBase? current = _node_start;
			int i = 0;

			while (current is not null)
			{
				if (current.HasCharacter())
				{
					var character = current.GetCharacter();
					if (character is not null)
						yield return (i++, current, character);
				}

				current = current.Next();
			}
		}

		public IEnumerable<(int Index, TextNodeBase Node)> EnumerateNodes()
		{
			TextNodeBase? current = _node_start;
			int i = 0;

			while (current is not null)
			{
				yield return (i++, current);
				current = current.Next();
			}
		}

		public string Print()
		{
			var sb = new StringBuilder();
			int indent_level = 0;

			foreach (var (i, node) in EnumerateNodes())
			{
				if (i != 0)
					sb.Append("\n");

				// A closing node is outdented before it prints and an opening node indents only
				// after, so STOP lines up with START and the characters between sit two spaces in.
				int indent_change = node.GetIndent();
				if (indent_change < 0)
					indent_level += indent_change;

				sb.Append(_spaces, 0, indent_level * 2);
				sb.Append(node.Print());

				if (indent_change > 0)
					indent_level += indent_change;
			}

			return sb.ToString();
		}

		internal TNode? FindNode<TNode>(Predicate<TNode>? predicate = default)
			where TNode : TextNodeBase
		{
			predicate ??= (n => true);

			// Wraps the caller's test in a type check, so the result is the first node of type
			// TNode that passes, or null.
			var node = FindNode(n => n is TNode node_typed && predicate(node_typed));
			return node as TNode;
		}

		internal TextNodeBase? FindNode(Predicate<TextNodeBase> predicate)
		{
			TextNodeBase? current = _node_start;
			int i = 0;

			while (current is not null)
			{
				if (predicate(current))
					return current;

				i++;
				current = current.Next();
			}

			return default;
		}

		internal (TextNodeSelectionBase?, TextNodeSelectionBase?, string) GetSelection()
		{
			TextNodeSelectionBase? sel_node_from = null;
			TextNodeSelectionBase? sel_node_to = null;
			bool sel_node_enable = false;
			var sel_plaintext = new StringBuilder();

			TextNodeBase? current = _node_start;

			while (current is not null)
			{
				// Only the first two selection markers are used; any later marker is ignored.
				if (current is TextNodeSelectionBase current_sel)
				{
					if (sel_node_from is null)
					{
						sel_node_from = current_sel;
						sel_node_enable = true;
					}
					else if (sel_node_to is null)
					{
						sel_node_to = current_sel;
						sel_node_enable = false;
					}
				}

				// Characters are collected only while the selection is open, so with no closing
				// marker everything to the end counts as selected.
				if (sel_node_enable && current.HasCharacter())
				{
					var character = current.GetCharacter();
					if (character is not null)
					{
						if (character.IsReal)
							sel_plaintext.Append(character.Character);
					}
				}

				current = current.Next();
			}

			var selected_text = sel_plaintext.ToString();

			return (sel_node_from, sel_node_to, selected_text);
		}
	}
}
