/*
 * Defines a self test that checks how a SelectBox's render state and options change as its option
 * source is swapped. Two option sources built from the same five key=title pairs are each paired
 * with their own control. For each pair, a visual test is yielded whose steps alternate between
 * assigning a source and asserting, through the executor, that the render state or the joined
 * option list matches the expected value.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Ioc.Attributes;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Std.Attributes;
using Xamarin.Forms;
using static ALVITIA.StandardCollectionExtensions;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Name, the flags and the expected outcome are not overridden here, so they come from
    /// SelfTest_FormsControls_Base.
    /// </summary>
    internal class SelfTest_FormsControls_SelectBoxRenderState : SelfTest_FormsControls_Base
    {
        public SelfTest_FormsControls_SelectBoxRenderState(IWindowContext window_context)
            : base(window_context)
        {
        }

        public override string Description => "Check that the SelectBox's RenderState changes correctly";

        /// <summary>
        /// A fixed 60-second limit; as a getter-only auto-property initializer it is set once per
        /// instance and never changes afterwards.
        /// </summary>
        public override int TimoutSeconds { get; } = 60;

        /// <summary>
        /// Being an iterator, this method runs nothing until it is enumerated, so each SelectBox is
        /// created only when its test is reached. Each literal is split on '=' into a two-element
        /// array, so "A=Character A" becomes key "A" with title "Character A". Formatting the
        /// control's options back as key=title therefore reproduces the hard-coded strings the
        /// assertions compare against.
        /// </summary>
        protected override IEnumerable<VisualTestPage.VisualTest> _getVisualTests()
        {
            // Both sources give the same five options and differ only in the fallback key from the
            // second factory ("" versus "0"), so each sequence runs against both.
            var sources = new[]
            {
                OptionSource.Create(
                    () => new[] { "1=one", "2=two", "3=three", "A=Character A", "B=Character B" }
                        .Select(a => a.Split('='))
                    , () => Option.From("", "")
                    , a => Option.From(a[0], a[1])),
                OptionSource.Create(
                    () => new[] { "1=one", "2=two", "3=three", "A=Character A", "B=Character B" }
                        .Select(a => a.Split('='))
                    , () => Option.From("0", "")
                    , a => Option.From(a[0], a[1])),
            };

            // The indexed Select turns the sources into (0, first) and (1, second); the index is
            // used only in the test title.
            foreach (var (index, source_beginning) in sources.Select((o, i)=>(i,o)))
            {
                // A new control per source so the first assertion always sees a freshly created
                // box.
                var control = new SelectBox(_window_context);

                // Steps run in order on the same control: new box disabled, then normal with
                // options, then disabled when emptied, then the options restored when the original
                // source is assigned again.
                yield return new VisualTestPage.VisualTest
                {
                    Title = $"SelectBox 1: source index {index}",
                }
                .AddStep(executor => executor.AssertEqualAsync("Newly created select box should have render state disabled."
                        , () => RenderState.Disabled.ToString()
                        , () => ViewProperties.GetRenderState(control).ToString()))
                .AddStep(executor => control.Source = source_beginning)
                .AddStep(executor => executor.AssertEqualAsync("Immediately after assigning the original option source, the options in the select box should be the same as the in the option source."
                    , () => source_beginning.Refresh(false).Item1.Select(o => $"{o.Key}={o.Title}").Join(";")
                    , () => control.Options.Select(o => $"{o.Key}={o.Title}").Join(";")))
                .AddStep(executor=> executor.AssertEqualAsync("The select box should have render state normal."
                        , () => RenderState.Normal.ToString()
                        , () => ViewProperties.GetRenderState(control).ToString()))
                .AddStep(executor => executor.AssertEqualAsync("Immediately after assigning the original option source, the options in the select box should be the expected hardcoded options (this verifies that the option source is working)."
                    , () => new[] { "1=one", "2=two", "3=three", "A=Character A", "B=Character B" }.Join(";")
                    , () => control.Options.Select(o => $"{o.Key}={o.Title}").Join(";")))
                .AddStep(executor => control.Source =
                    OptionSource.Create(()=>ImmutableArray<Option>.Empty, ()=>OptionKey.Empty))
                .AddStep(executor => executor.AssertEqualAsync("Empty select box should have render state disabled."
                        , () => RenderState.Disabled.ToString()
                        , () => ViewProperties.GetRenderState(control).ToString()))
                .AddStep(executor => control.Source = source_beginning)
                .AddStep(executor => executor.AssertEqualAsync("After clearing the select box and re-assigning the original option source, the options in the select box should be the expected hardcoded options (this verifies that the option source is working)."
                    , () => new[] { "1=one", "2=two", "3=three", "A=Character A", "B=Character B" }.Join(";")
                    , () => control.Options.Select(o => $"{o.Key}={o.Title}").Join(";")))
                ;
            }
        }
    }

}
