/*
 * Renders one CMS news entry as a tappable framed card and sends taps to a detail page. The
 * constructor builds a formatted string from the heading, the first space-separated token of the
 * localized date, and a body. The body holds the sub-heading and, for "HIGH" priority entries
 * only, the content, each turned from Markdown into plain text by _formatMarkdown. Touch callbacks
 * set _isPressed, repaint through GetBackgroundColor, and on release call the static
 * HandleClicked, which other code can also call without a control instance.
 * SimplifiedMeasureHeight reports a height measured against the current page width.
 */
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Network;
using Markdig;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class CmsControl : FrameControl, ITouchEffectEvents, IStyledControl, ISimplifiedMeasureControl
    {
        /// <summary>
        /// The entry given to the constructor, kept so a release can pass it to HandleClicked.
        /// </summary>
        private readonly CmsModel _cms;
        /// <summary>
        /// True between a press and the matching release or cancel; _updateColors reads it to
        /// choose the pressed background.
        /// </summary>
        private bool _isPressed;

        public CmsControl(IWindowContext window_context, CmsModel cms) : base(window_context)
        {
            _cms = cms;

            // Each part added below is prefixed with two CRLFs, so the body always opens with a
            // blank line after the heading and date; with both parts present they are also
            // separated by one.
            var txt = string.Empty;

            if (!string.IsNullOrWhiteSpace(cms.cms_sub_heading))
            {
                txt += "\r\n\r\n" + _formatMarkdown(cms.cms_sub_heading);
            }
            // The comparison is an exact, case-sensitive match on "HIGH"; other entries show only
            // the heading, date and sub-heading on the card.
            if (!string.IsNullOrWhiteSpace(cms.cms_content) && cms.cms_prio == "HIGH")
            {
                txt += "\r\n\r\n" + _formatMarkdown(cms.cms_content);
            }

            FormattedString formatted_string = new FormattedString();
            formatted_string.Spans.Add(new Span() { Text = cms.cms_heading, ForegroundColor = AppStyle.NewsHeadlineColor, FontSize = 12 });
            formatted_string.Spans.Add(new Span() { Text = "  " });
            // Only the text before the first space of the localized date string is kept, so any
            // time part after a space is dropped.
            formatted_string.Spans.Add(new Span() { Text = cms.cms_date.FormatLocal().Split(' ')[0], ForegroundColor = AppStyle.NewsDateColor, FontSize = 12 });
            formatted_string.Spans.Add(new Span() { Text = txt });

            // Touches pass through the text to the frame, which carries the touch effect.
            FormattedTextControl text = new FormattedTextControl(_window_context)
            {
                FontAttributes = FontAttributes.None,
                FormattedText = formatted_string,
                BackgroundColor = Color.White,
                LineBreakMode = LineBreakMode.WordWrap,
                InputTransparent = true
            };

            // The effect reports touches back through the ITouchEffectEvents members below.
            Effects.Add(Effect.Resolve("ALVITIA.TouchEffect"));
            BorderColorType = FrameBorderColorType.DoubleLine;

            Padding = new Thickness(10);
            BorderColor = AppStyle.FmsOutlineColor;
            Content = text;
        }

        private void _updateColors()
        {
            // Only the pressed flag is set, so the hovered branches of GetBackgroundColor are
            // never taken from here.
            BackgroundColor = GetBackgroundColor(new ControlInteractionState { IsMouseLeftDown = _isPressed });
        }

        /// <summary>
        /// Entries with content or a sub-heading open the web view page; entries with neither open
        /// the file list, which receives the button text as both of its last two arguments.
        /// </summary>
        public static void HandleClicked(IWindowContext window_context, CmsModel cms)
        {
            window_context.Wrapper.Get<CmsFileService>().GetBy(cms.server_id, f => f.cms_file_cms_id == cms.id);

            if (!string.IsNullOrWhiteSpace(cms.cms_content) || !string.IsNullOrWhiteSpace(cms.cms_sub_heading))
            { 
                window_context.GetNavigation().NavigateTo(new NewsWebviewPage(window_context, cms));
            }
            else 
            {
                window_context.GetNavigation().NavigateTo(new CmsFileListPage(window_context, cms, cms.cms_app_button_text, cms.cms_app_button_text));
            }
            
        }

        private void _handleClicked()
        {
            HandleClicked(_window_context, _cms);
        }

        private static string _formatMarkdown(string markdown)
        {
            // Null becomes empty and LF becomes CRLF before Markdig renders HTML. List tags are
            // then swapped so items read as "- item" lines, and the non-greedy regex deletes every
            // remaining tag, e.g. "<p><strong>Hi</strong></p>" leaves "Hi". Entities in the HTML,
            // such as &amp;, are not decoded.
            return Regex.Replace(Markdig.Markdown.ToHtml((markdown ?? string.Empty).Replace("\n", "\r\n"), _markdownPipeline.Value)
                                 .Replace("<li>", "- ")
                                 .Replace("</li>", "")
                                 .Replace("<ul>", "")
                                 .Replace("</ul>", "")
                                 .Replace("<ol>", "")
                                 .Replace("</ol>", ""),
                                 "<.*?>",
                                 string.Empty
                                 );
        }

        private double? _pageWidth = 0;
        private double? _simplifiedMeasureHeight = 0;
        /// <summary>
        /// Measures at the current page width with a height limit of 1000; a new measure is taken
        /// when either stored value is missing or the stored width differs from the current one by
        /// more than 1.
        /// </summary>
        double ISimplifiedMeasureControl.SimplifiedMeasureHeight
        {
            get
            {
                var width = _window_context.GetPageBounds().Width;
                if (!_simplifiedMeasureHeight.HasValue || !_pageWidth.HasValue || Math.Abs(_pageWidth.GetValueOrDefault() - width) > 1)
                {
                    _simplifiedMeasureHeight = Measure(width, 1000).Request.Height;
                }
                return (double)_simplifiedMeasureHeight;
              
            }
        }
        double ISimplifiedMeasureControl.SimplifiedMeasureWidth
        {
            get
            {
                // The width used for simplified measuring is fixed at 200 whatever the content.
                return 200;
            }
        }

        bool ITouchEffectEvents.SendPressed(Point p)
        {
            _isPressed = true;
            _updateColors();
            return true;
        }
        /// <summary>
        /// Every release the effect reports clears the pressed look and then navigates.
        /// </summary>
        bool ITouchEffectEvents.SendReleased(Point p)
        {
            _isPressed = false;
            _updateColors();
            _handleClicked();
            return true;
        }
        /// <summary>
        /// A cancel restores the normal look without navigating and returns false, unlike press and
        /// release.
        /// </summary>
        bool ITouchEffectEvents.SendCanceled(Point p)
        {
            _isPressed = false;
            _updateColors();
            return false;
        }

        /// <summary>
        /// Transparent mode ignores state entirely. TransparentNormal shows a color only while
        /// disabled, pressed or hovered. Normal and any unlisted mode fall back to the normal
        /// color. In both colored modes, disabled wins over pressed, and pressed wins over hovered.
        /// </summary>
        public virtual Color GetBackgroundColor(ControlInteractionState state)
        {
            switch (this.GetTransparency())
            {
                case ControlTransparency.Transparent:
                    return Color.Transparent;
                case ControlTransparency.TransparentNormal:
                    if (!IsEnabled)
                        return this.GetBackgroundColorDisabled();
                    else if (state.IsMouseLeftDown)
                        return this.GetBackgroundColorNormal().ToPressedColor();
                    else if (state.IsHovering)
                        return this.GetBackgroundColorNormal().ToHoveredColor();
                    else
                        return Color.Transparent;
                case ControlTransparency.Normal:
                default:
                    if (!IsEnabled)
                        return this.GetBackgroundColorDisabled();
                    else if (state.IsMouseLeftDown)
                        return this.GetBackgroundColorNormal().ToPressedColor();
                    else if (state.IsHovering)
                        return this.GetBackgroundColorNormal().ToHoveredColor();
                    else
                        return this.GetBackgroundColorNormal();
            }
        }
        public Color GetTextColor(ControlInteractionState state)
        {
            return Color.Black;
        }
        public virtual Color GetBorderColor(ControlInteractionState state)
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Static and lazy, so the pipeline is built on the first _formatMarkdown call and shared
        /// by all instances; Lazy&lt;T&gt; by default builds it once even across threads.
        /// </summary>
        private static Lazy<MarkdownPipeline> _markdownPipeline = new Lazy<MarkdownPipeline>(
            () => new MarkdownPipelineBuilder()
                  .UseAdvancedExtensions()
                  .Build());
    }
}
