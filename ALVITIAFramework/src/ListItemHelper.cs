/*
 * Turns grouped or plain sequences into one flat list of Item objects. The grouped overloads emit
 * each group's HeaderItem before that group's entries, so headers and their rows follow in group
 * order. They differ only in how entries become items: Model rows are wrapped as TableItem, a
 * caller function maps arbitrary values, or ready-made items are copied in as they are. Ungrouped
 * lists of Model rows or searchable values are wrapped one by one, with no headers.
 */
using ALVITIA.Collections;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Framework
{
    public static class ListItemHelper
    {
        public static List<Item> UnWrapGroupedList<THeader, TRow>(this IEnumerable<Grouping<THeader, TRow>> grouped)
            where TRow : Model
        {
            List<Item> items = new List<Item>();
            foreach (Grouping<THeader, TRow> group in grouped)
            {
                // A group with no rows still yields its header: groups A [r1, r2] and B [] give
                // Header A, r1, r2, Header B.
                items.Add(new HeaderItem<THeader>(group.Key));
                items.AddRange(group.Select(t => new TableItem<TRow>(t)));
            }
            return items;
        }

        public static List<Item> UnWrapGroupedList<THeader, TValue>(IEnumerable<Grouping<THeader, TValue>> grouped, Func<TValue, Item> listItemFunc)
        {
            List<Item> items = new List<Item>();
            foreach (Grouping<THeader, TValue> group in grouped)
            {
                // Lazy: listItemFunc runs once per value inside AddRange, after the header has
                // been added, so the order stays header first.
                IEnumerable<Item> values = group.Select(listItemFunc);
                items.Add(new HeaderItem<THeader>(group.Key));
                items.AddRange(values);
            }
            return items;
        }

        public static List<Item> UnWrapGroupedList<THeader>(IEnumerable<Grouping<THeader, Item>> grouped)
        {
            List<Item> items = new List<Item>();
            foreach (Grouping<THeader, Item> group in grouped)
            {
                IEnumerable<Item> values = group;
                items.Add(new HeaderItem<THeader>(group.Key));
                items.AddRange(values);
            }
            return items;
        }

        public static List<Item> UnWrapList<TRow>(this IEnumerable<TRow> list)
            where TRow : Model
        {
            List<Item> items = new List<Item>();
            // A null list gives an empty result instead of an exception.
            if (list != null)
            {
                items.AddRange(list.Select(t => new TableItem<TRow>(t)));
            }
            return items;
        }

        public static List<Item> UnWrapNonTableList<TValue>(IEnumerable<TValue> list)
            where TValue : ISearchableValue
        {
            List<Item> items = new List<Item>();
            items.AddRange(list.Select(t => new NonTableItem<TValue>(t)));
            return items;
        }
    }
}
