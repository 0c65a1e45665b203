/*
 * Shared base for the menu bar and the popup menu box. Items form a tree, and Build must run after
 * items are added. It sets the parent links and levels and adds every view, at every depth, as a
 * flat child of this layout, so submenus are positioned by LayoutSubitems, not by nesting.
 * Visibility is decided by predicates run over the whole tree. ShowItem and ShowSubItems build
 * ancestor sets and show items whose parent is in the set. Subclasses define what hiding
 * everything means.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Logging;

using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public abstract class DesktopMenuBaseLayout : Layout<View>, IDesktopMenuItemContainer
    {
        /// <summary>
        /// Global switch for the menu debug logging below.
        /// </summary>
        public static bool DEBUG = false;
        
        /// <summary>
        /// Delegates supplied within the assembly. While they are null, focus requests do nothing
        /// and IsFocusedFromRenderer returns false.
        /// </summary>
        internal Action RequestFocusFunc;
        internal Func<bool> IsFocusedFunc;
        
        protected DesktopMenuBaseLayout()
        {
            IsClippedToBounds = false;
        }

        /// <summary>
        /// The layout is the root of the item tree: Parent is always null and setting it is
        /// ignored, which ends every upward walk.
        /// </summary>
        IDesktopMenuItemContainer IDesktopMenuItemContainer.Parent { get => null; set {} }
        List<DesktopMenuItem> IDesktopMenuItemContainer.Items => Items;

        public List<DesktopMenuItem> Items { get; set; } = new List<DesktopMenuItem>();

        public void Add(DesktopMenuItem child)
        {
            Items.Add(child);
        }

        public void AddView(IDesktopMenuItemView child_view)
        {
            Items.Add(new DesktopMenuItem
            {
                View = child_view
            });
        }

        /// <summary>
        /// Top-level items get this layout as Parent and level 1, deeper items get increasing
        /// levels, and afterwards only level-1 items are shown.
        /// </summary>
        public void Build()
        {
            foreach (var i in Items)
            {
                i.Parent = this;
                _build(i, level: 1);
            }

            SetVisibility(i => i.Level == 1);
        }

        private void _build(DesktopMenuItem item, int level)
        {
            // An item with no view is skipped together with its whole subtree.
            if (item == null || item.View == null)
                return;
            
            item.Layout = this;
            item.View.Item = item;
            item.Level = level;

            Children.Add((Xamarin.Forms.View) item.View);
            
            foreach (var i in item.Items)
            {
                i.Parent = item;
                _build(i, level + 1);
            }
        }

        public void SetVisibility(Predicate<DesktopMenuItem> predicate)
        {
            foreach (var item in Items)
                _setVisibility(item, predicate);
        }

        /// <summary>
        /// Depth-first: the predicate is applied to every node, whether or not its parent is
        /// visible.
        /// </summary>
        private void _setVisibility(DesktopMenuItem item, Predicate<DesktopMenuItem> predicate)
        {
            var visible = predicate(item);

            if (DEBUG)
            {
                Log.Debug($"[MENU] Set visibility of item: {item} to {visible}");
            }
            
            item.SetVisibility(visible);
            
            foreach (var child_item in item.Items)
            {
                _setVisibility(child_item, predicate);
            }
        }

        /// <summary>
        /// Shows the siblings of the item and of each of its ancestors. For an item under top-level
        /// item A, the set is {A, layout}, so A's children and all top-level items are shown.
        /// </summary>
        public static void ShowItem(DesktopMenuItem item)
        {
            if (DEBUG)
            {
                Log.Debug($"[MENU] Show item: {item}");
            }
            
            var base_layout = _getBaseLayout(item);

            if (base_layout == null)
                return;
            
            var ancestors = new HashSet<IDesktopMenuItemContainer>();
            
            for (var c = item.Parent; c != null; c = c.Parent)
                ancestors.Add(c);
            
            base_layout.SetVisibility(i => ancestors.Contains(i.Parent));
        }
        
        /// <summary>
        /// Like ShowItem, but the set also holds the item itself, so its own children become
        /// visible too, opening its submenu.
        /// </summary>
        public static void ShowSubItems(DesktopMenuItem item)
        {
            if (DEBUG)
            {
                Log.Debug($"[MENU] Show sub items of: {item}");
            }
            
            var base_layout = _getBaseLayout(item);

            if (base_layout == null)
                return;

            var ancestors_and_me = new HashSet<IDesktopMenuItemContainer>();
            
            for (var c = (IDesktopMenuItemContainer) item; c != null; c = c.Parent)
                ancestors_and_me.Add(c);
            
            base_layout.SetVisibility(i => ancestors_and_me.Contains(i.Parent));
        }

        public static void HideAllItems(DesktopMenuItem item)
        {
            if (DEBUG)
            {
                Log.Debug($"[MENU] Hide all items: {item}");
            }
            
            var base_layout = _getBaseLayout(item);

            if (base_layout == null)
                return;
            
            base_layout._hideAllItems();
        }

        protected abstract void _hideAllItems();

        public void SendUnfocusedFromRenderer()
        {
            _hideAllItems();
        }

        public void SendFocusedFromRenderer()
        {
            RequestFocusFunc?.Invoke();
        }

        public bool IsFocusedFromRenderer()
        {
            return IsFocusedFunc?.Invoke() ?? false;
        }
        
        /// <summary>
        /// Starts at the item itself and follows Parent until it reaches a base layout. Returns
        /// null if the item is not linked to one, for example before Build.
        /// </summary>
        private static DesktopMenuBaseLayout _getBaseLayout(DesktopMenuItem item)
        {
            for (var c = (IDesktopMenuItemContainer) item; c != null; c = c.Parent)
            {
                if (c is DesktopMenuBaseLayout b)
                    return b;
            }

            return null;
        }
    }
}
