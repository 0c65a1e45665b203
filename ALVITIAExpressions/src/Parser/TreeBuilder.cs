/*
 * Turns the flat token list into a tree of TreeCall and TreeToken nodes. _makeTree nests tokens
 * with a stack of open calls, where brackets and name( openings decide each call's operator.
 * _preProcessTree then rewrites the tree in a fixed order: it moves comments into blocks, folds
 * binary operators by precedence, makes leftover operators prefix calls, and resolves member
 * calls, assignments and redundant wrappers. Every pass after _makeTree rebuilds each call through
 * the two-argument TreeCall constructor, which upper-cases operator names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Expressions.Parser
{
    public static class TreeBuilder
    {
        #region Tree Building

        /// <summary>
        /// Builds the raw tree in one scan. cur is the call being filled; an opening bracket or
        /// name( pushes cur and starts a new call, and a closer pops the parent and appends the
        /// finished call to it. Example: MAX ( a , b ) gives a call MAX with children a and b.
        /// Commas and semicolons add nothing, so arguments and statements are separated only by
        /// position.
        /// </summary>
        public static TreeObject _makeTree(ImmutableArray<Token> tokens)
        {
            Stack<TreeCall> stack = new Stack<TreeCall>();
            TreeCall cur = new TreeCall(";");
            for (int i = 0; i < tokens.Length; i++)
            {
                var cur_tok = tokens[i];
                Token next_tok = (i + 1 < tokens.Length) ? tokens[i + 1] : new Token();
                Token next_next_token = (i + 2 < tokens.Length) ? tokens[i + 2] : new Token();

                bool cur_is_symbol = (cur_tok.Type == TypeOfToken.String) ? false : true;
                bool next_is_symbol = (next_tok.Type == TypeOfToken.String) ? false : true;
                bool next_next_is_token = (next_next_token.Type == TypeOfToken.String) ? false : true;

                // Any of the three closers ends the innermost open call, whatever bracket opened
                // it. A closer with nothing open raises an ExpressionException.
                if (cur_is_symbol && (cur_tok.Text == ")" || cur_tok.Text == "}" || cur_tok.Text == "]"))
                {
                    if (stack.Count > 0 && stack.Pop() is var parent && parent != null)
                    {
                        parent.AddChild(cur);
                        cur = parent;
                        // pop from stack as cur was (or will be) added to the parent on the stack
                    }
                    else
                    {
                        throw new ExpressionException("Code could not be compiled, probably superflous token (\"" + cur_tok.Text + "\") at the end: \n" + TokenExtensions.MakeCode(tokens));
                    }
                }
                else if (cur_is_symbol && cur_tok.Text == "{")
                {
                    stack.Push(cur);
                    cur = new TreeCall(";");
                }
                else if (cur_is_symbol && cur_tok.Text == "[")
                {
                    stack.Push(cur);
                    cur = new TreeCall("DICTSHORT");
                }
                else if (cur_is_symbol && cur_tok.Text == "(")
                {
                    stack.Push(cur);
                    cur = new TreeCall("EXEC");
                }
                else if (cur_is_symbol && cur_tok.Text == ",")
                {
                    // do nothing
                }
                else if(cur_tok.Text.IsNone("+", "-", "*", "/", "=", "==") 
                    && next_is_symbol
                    && next_tok.Text == "(")
                {
                    stack.Push(cur);
                    cur = new TreeCall(cur_tok.Text);
                    // skip next token as it is used for the call
                    i++;
                }
                else
                {
                    if(cur_is_symbol && cur_tok.Text == ";")
                    {
                        // do nothing!
                    }
                    else
                    {
                        cur.AddChild(new TreeToken(cur_tok));
                    }
                }
            }
            // Calls still open at the end mean a closer is missing.
            if (stack.Count > 0)
            {
                throw new ExpressionException("Code could not be compiled, probably missing braces at the end: \n" + TokenExtensions.MakeCode(tokens));
            }
            return cur;
        }

        #endregion

        #region Tree Optimization

        /// <summary>
        /// Folds every occurrence of one binary operator within a call, searching again from the
        /// left after each fold so that chains group left to right: a - b - c becomes -(-(a, b),
        /// c). Children are then processed recursively, including the calls just built.
        /// </summary>
        static TreeObject _detectInfixOperators(TreeObject obj, string op)
        {
            if (obj is TreeCall call)
            {
                while (_detectInfixOperatorsInCall(call.Children, op, out var out_call_children))
                {
                    call = new TreeCall(call.Operator, out_call_children);
                }
                call = new TreeCall(call.Operator,
                    call.Children.Select(child => _detectInfixOperators(child, op)).ToImmutableArray());
                return call;
            }
            return obj;
        }

        static bool _detectInfixOperatorsInCall(ImmutableArray<TreeObject> call_children, string op, out ImmutableArray<TreeObject> out_call_children)
        {
            for (int i=0; i<call_children.Length; i++)
            {
                if(call_children[i] is TreeToken token)
                {
                    if(token.Token.Text == op)
                    {
                        if(token.Token.Type == TypeOfToken.Operator)
                        {
                            // An operator without a neighbour on both sides is left for
                            // _detectLooseOperators.
                            if(i + 1 < call_children.Length && i - 1 >= 0)
                            {
                                var left = call_children[i - 1];
                                var right = call_children[i + 1];

                                TreeCall call = new TreeCall(token.Token.Text);
                                call.AddChild(left);
                                call.AddChild(right);

                                List<TreeObject> list = new List<TreeObject>();
                                for(int j=0; j<i-1; j++)
                                {
                                    list.Add(call_children[j]);
                                }
                                list.Add(call);
                                for(int j=i+2; j<call_children.Length; j++)
                                {
                                    list.Add(call_children[j]);
                                }
                                out_call_children = list.ToImmutableArray();
                                return true;
                            }
                        }
                    }
                }
            }
            out_call_children = default;
            return false;
        }

        /// <summary>
        /// Turns each remaining operator token into a prefix call on the child to its right. It
        /// scans from the right so that nested prefixes resolve inside out: - - a becomes -(-(a)).
        /// An operator with nothing after it becomes a call with no children. Built calls are not
        /// tokens, so the loop ends once no operator token remains.
        /// </summary>
        static TreeObject _detectLooseOperators(TreeObject obj)
        {
            if (obj is TreeCall call)
            {
                while (_detectLooseOperatorsInCall(call.Children, out var call_children))
                {
                    call = new TreeCall(call.Operator, call_children);
                }
                call = new TreeCall(call.Operator, call.Children.Select(child => _detectLooseOperators(child)).ToImmutableArray());
                return call;
            }
            return obj;
        }

        static bool _detectLooseOperatorsInCall(ImmutableArray<TreeObject> call_children, out ImmutableArray<TreeObject> out_call_children)
        {
            for (int i = call_children.Length - 1; i >= 0; i--)
            {
                if (call_children[i] is TreeToken token)
                {
                    if (token.Token.Type == TypeOfToken.Operator)
                    {
                        TreeCall call = new TreeCall(token.Token.Text);
                        if (i + 1 < call_children.Length)
                        {
                            var right = call_children[i + 1];
                            call.AddChild(right);
                        }

                        var list = new List<TreeObject>();
                        for (int j = 0; j < i; j++)
                        {
                            list.Add(call_children[j]);
                        }
                        list.Add(call);
                        for (int j = i + 2; j < call_children.Length; j++)
                        {
                            list.Add(call_children[j]);
                        }
                        out_call_children = list.ToImmutableArray();
                        return true;
                    }
                }
            }
            out_call_children = default;
            return false;
        }

        /// <summary>
        /// Moves each COMMENT call out of its parent into the nearest enclosing ';' block, through
        /// pull_func, which each ';' level rebinds to append to its own new child list. All
        /// children are processed before the block's list is filled, so comments pulled up from
        /// deeper calls land ahead of the block's statements: ;( f(a, COMMENT(x)), g ) becomes ;(
        /// COMMENT(x), f(a), g ). The top call receives a null pull_func, so its root must be a ';'
        /// call.
        /// </summary>
        static TreeObject _pullCommentsToSemicolon(TreeObject obj, Action<TreeObject> pull_func)
        {
            if (obj is TreeCall call)
            {
                var ret = new List<TreeObject>();
                if (call.Operator == ";")
                {
                    // this is the new pull function
                    pull_func = o => ret.Add(o);
                }
                foreach(var child in call.Children.Select(c => _pullCommentsToSemicolon(c, pull_func)).ToArray())
                {
                    if(child is TreeCall c && c.Operator == "COMMENT")
                    {
                        pull_func(c);
                    }
                    else
                    {
                        ret.Add(child);
                    }
                }
                return new TreeCall(call.Operator, ret.ToImmutableArray());
            }
            return obj;
        }

        /// <summary>
        /// Rewrites member calls bottom-up. A '.', '-&gt;', '?.' or '?-&gt;' call with exactly two
        /// children, whose right child is a call other than ';' or GETVARIABLE, becomes that call
        /// with the object inserted as its first argument: .(GETVARIABLE(p), LEN(1)) becomes
        /// LEN(GETVARIABLE(p), 1). For CALLFUNCTION and CALLMETHOD the object goes after their
        /// first child instead. A plain right token, as in p.Name, is left unchanged.
        /// </summary>
        static TreeObject _resolveMethodCalls(TreeObject obj)
        {
            if (obj is TreeCall call)
            {
                TreeCall ret = null;
                string op = call.Operator;
                var child = call.Children
                    .Select(c => _resolveMethodCalls(c)).ToImmutableArray();
                if(op.IsAny(".", "->", "?.", "?->") && child.Length == 2) // p => p.Name, p => p->Name
                {
                    if(child[1] is TreeCall methodCall && methodCall.Operator.IsNone(";", "GETVARIABLE"))
                    {
                        var object_inst = child[0];
                        var method_name = methodCall.Operator;
                        if (method_name.IsAny("CALLFUNCTION", "CALLMETHOD"))
                        {
                            ret = new TreeCall(method_name, methodCall.Children.Take(1).Concat(new[] { object_inst }).Concat(methodCall.Children.Skip(1)).ToImmutableArray());
                        }
                        else
                        {
                            ret = new TreeCall(method_name, new[] { object_inst }.Concat(methodCall.Children).ToImmutableArray());
                        }
                    }
                }
                if(ret == null)
                {
                    ret = new TreeCall(op, child);
                }
                return ret;
            }
            return obj;
        }

        /// <summary>
        /// Rewrites '=' calls bottom-up, keeping only their first two children. A GETVARIABLE(x)
        /// target gives SETVARIABLE(x, value), and a bare token target gives SETVARIABLE(token,
        /// value). A member access, GETFIELD or GETPROPERTY target with at least two children gives
        /// SETFIELD(object, member, value); any other target stays an '=' call. Example:
        /// =(GETVARIABLE(a), 5) becomes SETVARIABLE(a, 5).
        /// </summary>
        static TreeObject _resolveAssignments(TreeObject obj)
        {
            if (obj is TreeCall call)
            {
                string op = call.Operator;
                var child = call.Children
                    .Select(c => _resolveAssignments(c)).ToImmutableArray();
                if(op == "=" && child.Length >= 2)
                {
                    // only allow 2 parameters
                    child = (new[] { child[0], child[1] }).ToImmutableArray();
                    if(child[0] is TreeCall call0)
                    {
                        var children0 = call0.Children;
                        if(call0.Operator == "GETVARIABLE")
                        {
                            if(children0.Length >= 1)
                            {
                                // $symbol = value
                                op = "SETVARIABLE";
                                child = (new[] { children0[0], child[1] }).ToImmutableArray();
                            }
                        }
                        else if(call0.Operator.IsAny(".", "->", "?.", "?->", "GETFIELD", "GETPROPERTY"))
                        {
                            if (children0.Length >= 2)
                            {
                                // obj1.obj2 = value
                                op = "SETFIELD";
                                child = (new[] { children0[0], children0[1], child[1] }).ToImmutableArray();
                            }
                        }
                    }
                    else if(child[0] is TreeToken)
                    {
                        op = "SETVARIABLE";
                    }
                }
                return new TreeCall(op, child);
            }
            return obj;
        }

        /// <summary>
        /// Removes redundant single-child wrappers bottom-up: ;(;(x)) becomes ;(x), EXEC(EXEC(x))
        /// becomes EXEC(x), and EXEC(;(x)) takes the inner operator to become ;(x). Because
        /// children are reduced first, ((( a ))) collapses level by level to EXEC(a).
        /// </summary>
        static TreeObject _resolveMultipleBlocks(TreeObject obj)
        {
            if (obj is TreeCall call)
            {
                string op = call.Operator;
                var child = call.Children
                    .Select(c => _resolveMultipleBlocks(c)).ToImmutableArray();
                if (child.Length == 1 && op == ";")
                {
                    if(child[0] is TreeCall child_call)
                    {
                        if(child_call.Children.Length == 1 && child_call.Operator == ";")
                        {
                            child = child.SetItem(0, child_call.Children[0]);
                        }
                    }
                }
                else if (child.Length == 1 && op == "EXEC")
                {
                    if (child[0] is TreeCall child_call)
                    {
                        if (child_call.Children.Length == 1 && child_call.Operator.IsAny(";", "EXEC"))
                        {
                            op = child_call.Operator;
                            child = child.SetItem(0, child_call.Children[0]);
                        }
                    }
                }
                return new TreeCall(op, child);
            }
            return obj;
        }

        static TreeCall _makeSureRootIsSemicolon(TreeObject tree)
        {
            if(tree is TreeCall call && call.Operator == ";")
            {
                return call;
            }
            call = new TreeCall(";");
            call.AddChild(tree);
            return call;
        }

        /// <summary>
        /// The first root wrap gives _pullCommentsToSemicolon a block to collect into, and the last
        /// one gives the TreeCall result. Each operator in OperatorPrecedence gets its own full
        /// folding pass in list order, so of two different operators the one listed first binds
        /// tighter wherever they meet. If * were listed before +, a + b * c would become +(a, *(b,
        /// c)).
        /// </summary>
        static TreeCall _preProcessTree(TreeObject tree)
        {
            tree = _pullCommentsToSemicolon(_makeSureRootIsSemicolon(tree), null);
            foreach (var op in ExpressionHelper.OperatorPrecedence)
            {
                tree = _detectInfixOperators(tree, op);
            }
            tree = _detectLooseOperators(tree);
            tree = _resolveMethodCalls(tree);
            tree = _resolveAssignments(tree);
            tree = _resolveMultipleBlocks(tree);
            return _makeSureRootIsSemicolon(tree);
        }

        #endregion

        public static TreeCall BuildTree(ImmutableArray<Token> tokens)
        {
            return _preProcessTree(_makeTree(tokens));
        }
    }
}
