using System.Text;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Immutable;
using ALVITIA.Expressions;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Provides an interface to a stack of BlockFrame objects.
	/// </summary>
	public sealed class BlockStack
	{
		private ImmutableArray<BlockFrame> _frames = ImmutableArray<BlockFrame>.Empty;

		/// <summary>
		/// Creates a stack of BlockFrame objects.
		/// </summary>
		/// <param name="frame"></param>
		public BlockStack(BlockFrame frame) {
			this._frames = this._frames.Add(frame);
		}

		/// <summary>
		/// Gets the number of BlockFrame currently in the stack.
		/// </summary>
		public int Count {
			get {
				return this._frames.Length;
			}
		}

		/// <summary>
		/// Gets the BlockFrame at the given index, or null if none exists.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public BlockFrame? GetFrame(int index) {
			// Checked before the wrap loop, which would never end when Count is zero.
			if(this.Count == 0) {
				return null;
			}
			// Negative indices count from the top of the stack: with three frames, -1 gives index
			// 2 and -4 gives index 2 as well, since the loop wraps repeatedly.
			while(index < 0) {
				index += this.Count;
			}

			// An index at or past Count yields null rather than throwing.
			if(index < this.Count) {
				return this._frames[index];
			}
			return null;
		}

		/// <summary>
		/// Gets an IEnumerable storing all BlockFrame objects, 
		/// in the order from the most nested block to the least nested block.
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerable<BlockFrame> GetAllFrames() {
			// Index 0 is the first frame pushed, so reversing yields the innermost block first.
			var reversed = this._frames.Reverse();
			return reversed;
		}

		/// <summary>
		/// Adds a new BlockFrame at the end of the list.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public BlockFrame PushFrame(BlockFrame value) {
			this._frames = this._frames.Add(value);
			return value;
		}

		/// <summary>
		/// Removes the latest BlockFrame from the frame list and returns it.
		/// </summary>
		/// <param name="should_be_frame"></param>
		/// <returns></returns>
		public BlockFrame PopFrame(BlockFrame should_be_frame) {
			// Popping an empty stack returns null instead of throwing.
			BlockFrame ret;
			if(this._frames.Length > 0) {
				ret = this._frames[this._frames.Length - 1];
				this._frames = this._frames.RemoveAt(this._frames.Length - 1);
			} else {
				ret = null;
			}

			// A mismatch is only logged; the top frame is still removed and returned, so the stack
			// stays unbalanced for the caller to notice.
			if(ret is not null && !object.ReferenceEquals(ret, should_be_frame)) {
				Log.Debug($"Stack inconsistency: Removed frame is not the one it should be.");
				Log.Debug($"Frame is:");
				Log.Debug($"{ret}");
				Log.Debug($"Frame should be:");
				Log.Debug($"{should_be_frame}");
			}
			return ret;
		}

		public override string ToString() {
			return this.ToString(0);
		}

		public string ToString(int indent) {
			var sb = new StringBuilder();
			// Frames print from outermost to innermost, the opposite order of GetAllFrames.
			foreach(var frame in this._frames) {
				sb.Append(ExpressionHelper.GetIndent(indent));
				sb.Append(frame.ToString(indent));
			}
			return sb.ToString();
		}
	}
}
