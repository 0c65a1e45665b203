/*
 * Holds the call frames of expression evaluation in an immutable array that is replaced on each
 * push or pop, with the last element as the top. It starts with one root frame whose expression is
 * null, so Count is 1 right after construction.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Immutable;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Expressions
{
  // **************************************************

  public sealed class FunctionStack
  {
    #region Private Member Variables

    private ImmutableArray<FunctionFrame> _frames = ImmutableArray<FunctionFrame>.Empty;

    #endregion

    #region Constructores

    public FunctionStack()
    {
      var frame = new FunctionFrame(null);
      _frames = _frames.Add(frame);
    }

    #endregion

    #region Properties

    public int Count => _frames.Length;

    #endregion

    #region Methods

    /// <summary>
    /// Negative indexes count from the top. With 3 frames, -1 gives index 2, and -4 wraps to -1 and
    /// then to 2. Indexes out of range give null.
    /// </summary>
    public FunctionFrame GetFrame(int index)
    {
      while (Count != 0 && index < 0)
      {
        index += Count;
      }

      if (index >= 0 && index < Count)
      {
        return _frames[index];
      }
      return null;
    }

    /// <summary>
    /// Returns the top frame first, the reverse of the order ToString uses.
    /// </summary>
    public IEnumerable<FunctionFrame> GetAllFrames()
    {
      return _frames.Reverse();
    }

    public FunctionFrame PushFrame(FunctionFrame value)
    {
      _frames = _frames.Add(value);
      return value;
    }

    /// <summary>
    /// Always removes the top frame, even when it is not should_be_frame; a mismatch is only logged
    /// at debug level. On an empty stack it returns null, and the root frame can be popped like any
    /// other.
    /// </summary>
    public FunctionFrame PopFrame(FunctionFrame should_be_frame)
    {
      FunctionFrame frame;
      if (_frames.Length > 0)
      {
        frame = _frames[_frames.Length - 1];

        _frames = _frames.RemoveAt(_frames.Length - 1);
      }
      else
      {
        frame = null;
      }

      if (frame != null && frame != should_be_frame)
      {
        Log.Debug("Stack inconsistency: Removed frame is not the one it should be.");
        Log.Debug("Frame is:");
        Log.Debug($"{frame}");
        Log.Debug("Frame should be:");
        Log.Debug($"{should_be_frame}");
      }
      return frame;
    }

    public override string ToString()
    {
      return ToString(0);
    }

    /// <summary>
    /// Lists frames from the bottom (root) up, each prefixed with the indent before its own
    /// indented text.
    /// </summary>
    public string ToString(int indent)
    {
      var ret = new StringBuilder();

      foreach (var frame in _frames)
      {
        ret.Append(ExpressionHelper.GetIndent(indent));
        ret.Append(frame.ToString(indent));
      }

      return ret.ToString();
    }

    #endregion
  }

  // **************************************************
}
