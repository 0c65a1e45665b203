/*
 * Collects diagnostic text lines, each prefixed with four spaces per current Indent level; callers
 * pair AddIndent and RemoveIndent around nested output sections.
 */
using System;

using System.Collections.Generic;


namespace ALVITIA.Retail
{
    public sealed class PostoolLayoutDiagnostics
    {
        public void Add(Func<string> value)
        {
            Lines.Add(new String(' ', 4 * Indent) + value());
        }

        public void AddIndent()
        {
            Indent++;
        }

        public void RemoveIndent()
        {
            Indent--;
        }

        public int Indent { get; set; } = 0;

        public List<string> Lines { get; } = new List<string>();
    }
}
