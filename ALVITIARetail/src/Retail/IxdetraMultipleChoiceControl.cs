/*
 * Shows a bold header and one labelled checkbox per choice, laid out in equal-height rows and
 * bound to an IxdetraCodedChoice in which each choice's Index slot holds 1 when checked.
 * Initialize rebuilds all children from the choices and source and reads IsEditable, so that flag
 * must be set before the call. In editable mode, each checkbox writes 1 or 0 back into its slot.
 * In read-only mode, checkboxes only display values, and the whole control is left without
 * children and marked invisible when nothing is checked.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using System.Linq;
using Xamarin.Forms;
using CheckedChangedEventArgs = ALVITIA.Forms.CheckedChangedEventArgs;

namespace ALVITIA.Retail
{
    public class IxdetraMultipleChoiceControl : Layout<View>, ISimplifiedMeasureControl
    {
        private readonly IWindowContext _window_context;
        public TextControl HeaderTextControl { get; set; }
        public int ExpectedSize { get; set; } = 3;
        public bool IsEditable { get; set; } = true;
        /// <summary>
        /// Starts as an empty array so IsEmpty can be read before Initialize: with no choices its
        /// predicate never touches the still-null Source.
        /// </summary>
        public IxdetraChoice[] Choices { get; private set; } = new IxdetraChoice[0];
        public IxdetraMultipleChoiceControl(IWindowContext window_context)
        {
            _window_context = window_context;
            this.HeaderTextControl = new TextControl(_window_context)
            {
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Initialize clears the children and adds the header again only if the control is to
            // be shown.
            this.Children.Add(this.HeaderTextControl);
        }
        public string HeaderText
        {
            get
            {
                return this.HeaderTextControl.Text;
            }
            set
            {
                this.HeaderTextControl.Text = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Only a read-only control can be empty; an editable one always shows, even with
                // nothing checked.
                return !this.IsEditable && this.Choices.None(c => this.Source[c.Index] == 1);
            }
        }
        public IxdetraCodedChoice Source { get; private set; }
        public void Initialize(IxdetraChoice[] choices, IxdetraCodedChoice source)
        {
            Children.Clear();
            Choices = choices;
            Source = source;
            // Builds rows when editable or when at least one slot equals 1; otherwise the control
            // keeps no children at all, header included.
            if (this.IsEditable || choices.Any(c => source[c.Index] == 1))
            {
                this.Children.Add(this.HeaderTextControl);
                for (int i = 0; i < choices.Length; i++)
                {
                    IxdetraChoice choice = choices[i];
                    bool isChecked = source[choice.Index] == 1;
                    if (IsEditable)
                    {
                        var checkbox = new LabeledCheckBoxControl(_window_context)
                        {
                            Text = choice.Text.Translate(),
                            Checked = isChecked,
                            CheckedChangedCommand = new Command<CheckedChangedEventArgs>(e =>
                            {
                                // The choice variable is declared inside the loop, so each closure
                                // writes to its own slot: checked stores 1, unchecked stores 0.
                                source[choice.Index] = e.NewValue ? 1 : (uint)0;
                            })
                        };
                        this.Children.Add(checkbox);
                    }
                    else
                    {
                        var checkbox = new LabeledCheckBoxControl(_window_context)
                        {
                            Text = choice.Text.Translate(),
                            Checked = isChecked,
                        };
                        this.Children.Add(checkbox);
                    }

                }
            }
            // Publishes visibility through the validation scope, so empty read-only groups are
            // hidden.
            ValidationScope.IsVisible[this] = !this.IsEmpty;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            int currentRow = 0;
            int elemCount = this.Children.Count;
            // Row height is the available height split evenly and truncated, e.g. height 100 with
            // 3 children gives 33 each, leaving 1 unit unused at the bottom.
            int elemHeight = (int)(height / elemCount);
            foreach (var child in this.Children)
            {
                child.Layout(new Rectangle(x, y + currentRow * elemHeight, width, elemHeight));
                currentRow++;
            }
        }

        public double SimplifiedMeasureWidth => 300;

        /// <summary>
        /// Assumes 36 units per child, header included, e.g. header plus 3 checkboxes gives 144.
        /// </summary>
        public double SimplifiedMeasureHeight => Children.Count * 36;
    }
}
