/*
 * Renders a two-page layout in which a Detail page fills the element and a Master page overlays
 * its left side while IsPresented is true. Both pages are laid out whenever the element's size
 * changes. Drawing is done explicitly in Detail-then-Master order, with child bounds translated
 * into the parent's coordinates and clipped to them. Any deferred draw functions from the children
 * are collected. Hit testing goes to exactly one page: Master while presented, otherwise Detail.
 */
using System;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaMasterDetail2PageRenderer : SkiaVisualElementRenderer<MasterDetail2Page>
    {
        public SkiaMasterDetail2PageRenderer(SkiaPlatform platform, MasterDetail2Page element)
            : base(platform, element)
        {
            // The handler stays subscribed for the element's lifetime, and the immediate call lays
            // out pages that already exist at construction.
            element.SizeChanged += (s, e) => _onSizeChanged();
            _onSizeChanged();
        }

        protected override void _initRegisterChildren()
        {
            if (!(Element.Detail is null))
            {
                // Detail is added before Master, each appended at the end of the child list.
                var em = Element.Detail.ToElementModel();
                _registerChild(em);
                _addChild(em, -1);
            }
            if (!(Element.Master is null))
            {
                var em = Element.Master.ToElementModel();
                _registerChild(em);
                _addChild(em, -1);
            }
        }

        /// <summary>
        /// This is left empty on purpose, because z-order comes from the fixed draw order in
        /// _drawChildren rather than from child order.
        /// </summary>
        protected override void EnsureZIndex()
        {

        }

        private void _onSizeChanged()
        {
            if (!(Element.Detail is null))
            {
                // Detail gets the full size. The Master layout is nested under the Detail check,
                // so without a Detail the Master is never laid out here.
                Rectangle bounds = new Rectangle(0, 0, Element.Bounds.Width, Element.Bounds.Height);
                Element.Detail.Layout(bounds);
                if (!(Element.Master is null))
                {
                    // The Master is capped at 300 wide. A 1024-wide element gives it 300, and a
                    // 250-wide element gives it 250.
                    var r = new Rectangle(bounds.X, bounds.Y, Math.Min(bounds.Width, 300), bounds.Height);
                    Element.Master.Layout(r);
                }
            }
        }

        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            _drawChildPage(canvas, draw_info, bounds, Element.Detail);

            // The Master is drawn after the Detail, so it covers the Detail only while presented.
            if (Element.IsPresented)
            {
                _drawChildPage(canvas, draw_info, bounds, Element.Master);
            }
        }

        private void _drawChildPage(ICanvas canvas, DrawInfo draw_info, DrawRect bounds, Page child_page)
        {
            if (child_page is null)
            {
                return;
            }
            var renderer = SkiaRegistrar.GetRenderer(child_page.ToElementModel());
            DrawRect child_bounds = renderer.Model.Bounds.ToDrawRect();
            // Child bounds are stored relative to this page, so they are shifted by the parent's
            // top-left and cut to the parent's area before drawing.
            child_bounds.Offset(bounds.Left, bounds.Top);
            child_bounds.Intersect(bounds);
            renderer.SendDraw(canvas, draw_info, child_bounds);

            var subdraw = renderer.GetDeferredDrawFunc();
            if (!(subdraw is null))
            {
                // Children's deferred draw functions are chained onto this renderer's own, so they
                // run together with it.
                _deferred_draw_func += subdraw;
            }
        }

        protected override void _doHitTestChildren(IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth)
        {
            // Only one page is tested. While the Master is presented, the Detail receives no hit
            // tests.
            if (Element.IsPresented)
            {
                _doHitTestChildPage(purposes, p, res, depth, Element.Master);
            }
            else
            {
                _doHitTestChildPage(purposes, p, res, depth, Element.Detail);
            }
        }

        private void _doHitTestChildPage(IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth, Page child_page)
        {
            if (child_page is null)
            {
                return;
            }
            // The depth is increased by one for the child page.
            SkiaRegistrar.GetRenderer(child_page.ToElementModel()).DoHitTest(purposes, p, res, depth + 1);
        }
    }
}
