/*
 * Groups nested survey fields into one outlined block. The constructor builds the frame and inner
 * stack at once. Initialize then adds an optional bold header and creates a child control, one
 * depth level deeper, for each entry in the field's data. The child views are gathered into one
 * padded stack whose background comes from Param_1 when it is a hex color. This control stores no
 * value of its own: load and save do nothing, Values is empty, and the created child controls are
 * exposed through Children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class FmsLinearLayout : FmsControl
    {
        /// <summary>
        /// The frame is added in the constructor, so this control's view exists before Initialize
        /// fills _layout.
        /// </summary>
        public FmsLinearLayout(IWindowContext window_context, FmsJsonData data, int depth, IReadOnlyDictionary<string, object> reference_data) : base(window_context, data, depth)
        {
            _reference_data = reference_data;
            // With the outline color as background, a 1-unit padding and spacing leaves 1-unit
            // lines of that color around and between the sections.
            _layout = new StackLayout() { Padding = 1, Spacing = 1, BackgroundColor = AppStyle.FmsOutlineColor };
            _addView(new FrameControl(_window_context) { Padding = 0, BorderColor = AppStyle.FmsOutlineColor, Content = _layout }, false);
        }
        readonly StackLayout _layout;
        readonly IReadOnlyDictionary<string, object> _reference_data;
        public override FmsControl[] Children { get { return _childControls.ToArray(); } }
        /// <summary>
        /// Filled only by Initialize; before that, Children returns an empty array.
        /// </summary>
        readonly List<FmsControl> _childControls = new List<FmsControl>();
        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            if (!string.IsNullOrWhiteSpace(_data.Header))
            {
                var label = new TextControl(_window_context)
                {
                    Text = _data.Header,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                };
                _layout.Children.Add(new ContentView() { BackgroundColor = AppStyle.FmsHeaderBackgroundColor, Content = label, Padding = 15 });
            }
            if (_data.Data != null && _data.Data.Length != 0)
            {
                foreach (var childData in _data.Data)
                {
                    // Each child gets the same window context, survey action and reference data,
                    // and a depth one greater than this block.
                    _childControls.Add(childData.GetControl(_window_context, fms_survey_action, _depth + 1, _reference_data));
                }
                // The child controls' views are flattened into one list, so a child that
                // contributes several views adds all of them, in order.
                var childViews = _childControls.SelectMany(cc => cc.Views).ToArray();
                Color backgroundColor;
                // Param_1 is used only when it starts with "#", for example "#FFEEDD"; any other
                // value uses the fallback color.
                if (!string.IsNullOrWhiteSpace(_data.Param_1) && _data.Param_1.StartsWith("#"))
                {
                    backgroundColor = Color.FromHex(_data.Param_1);
                }
                else if (_depth == 0)
                {
                    backgroundColor = AppStyle.FmsBlockFallbackBackgroundColor;
                }
                else
                {
                    backgroundColor = AppStyle.FmsBlockFallbackBackgroundColor;
                }
                var stack = new StackLayout() { BackgroundColor = backgroundColor, Spacing = 15, Padding = 15 };
                foreach (var childView in childViews)
                {
                    stack.Children.Add(childView);
                }
                _layout.Children.Add(stack);
            }
        }
        /// <summary>
        /// Returns at once and reads nothing.
        /// </summary>
        public override Task LoadAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }
        public override Task SaveAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Always empty, because this control holds no value.
        /// </summary>
        public override string[] Values { get { return new string[0]; } }
    }
}
