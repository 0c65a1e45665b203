/*
 * Defines the parse tree: TreeToken is a leaf holding one Token, and TreeCall is a named node with
 * an ordered list of child nodes. Both render as indented debug text, four spaces per level,
 * padded to 100 columns and followed by a type or call marker.
 */
using System;
using System.Collections.Immutable;

namespace ALVITIA.Expressions.Parser
{
    public abstract class TreeObject
    {
        public abstract string FormatForDebugging(int indent = 0);
    }

    public sealed class TreeToken : TreeObject
    {
        public readonly Token _token;
        public Token Token => _token;

        public TreeToken(Token token)
        {
            _token = token;
        }

        public override string FormatForDebugging(int indent = 0)
        {
            return (new string(' ', indent * 4) + _token.ToFormattedText()).PadRight(100, ' ') + (_token.Type != TypeOfToken.Unknown ? " // " + _token.Type.ToString() : string.Empty) + "\n";
        }
    }

    public sealed class TreeCall : TreeObject
    {
        public readonly string _operator;
        public string Operator => _operator ?? string.Empty;
        public ImmutableArray<TreeObject> _children;
        public ImmutableArray<TreeObject> Children => _children;

        /// <summary>
        /// This constructor upper-cases the operator, while the one-argument constructor keeps it
        /// as given, so a name becomes upper-case only once a call is rebuilt. A null operator
        /// reads back as empty through Operator.
        /// </summary>
        public TreeCall(string op, ImmutableArray<TreeObject> children)
        {
            _operator = op?.ToUpper();
            _children = children;
        }

        public TreeCall(string op)
        {
            _operator = op;
            _children = ImmutableArray<TreeObject>.Empty;
        }

        /// <summary>
        /// Children are held in an immutable array, so AddChild and RemoveLastChild swap a new
        /// array into this same node.
        /// </summary>
        public void AddChild(TreeObject value)
        {
            _children = _children.Add(value);
        }

        public bool RemoveLastChild(out TreeObject value)
        {
            if (_children.Length > 0)
            {
                value = _children[_children.Length - 1];
                _children = _children.RemoveAt(_children.Length - 1);
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public override string FormatForDebugging(int indent = 0)
        {
            string ret = (new string(' ', indent * 4) + _operator).PadRight(100, ' ') + " // call! \n";
            foreach (var child in _children)
            {
                ret += child.FormatForDebugging(indent + 1);
            }
            return ret;
        }
    }
}
