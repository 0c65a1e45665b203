/*
 * Shows the plan's title for editing, whether the plan is the operation group's active plan, and a
 * button to make it active. _operation_group and _plan are read from _context.Rollout on each
 * access. _init clears and rebuilds all controls: the constructor calls it, and the confirm
 * handler calls it again after the group is saved, so the status text and the button follow the
 * new state. The layout has four fixed 32-pixel rows and four star columns in a 2:3:2:3 ratio.
 */
using Xamarin.Forms;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Retail.Tourplanner.Globalization;
using ALVITIA.Retail.Tourplanner;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class RolloutPlanView : RolloutBaseView
    {
        private readonly RolloutRightView @_parent;

        /// <summary>
        /// Not cached: each access goes through _context.Rollout, so a rebuild picks up whichever
        /// group and plan the rollout holds at that moment.
        /// </summary>
        private OperationGroupModel _operation_group
        {
            get
            {
                return _context.Rollout.OperationGroup;
            }
        }

        private TourplannerPlanModel _plan
        {
            get
            {
                return _context.Rollout.Plan;
            }
        }

        public RolloutPlanView(
            IWindowContext window_context,
            RolloutRightView parent,
            TourplannerContext context) : base(window_context, context)
        {
            _parent = parent;
            Padding = 20;
            RowSpacing = 10;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            _init();
        }

        /// <summary>
        /// Children.Clear comes first because _init runs again after confirmation; without it a
        /// second set of controls would be stacked over the first.
        /// </summary>
        private void _init()
        {
            Children.Clear();

            // A plan is final when the group's stored plan id equals the plan's id. For example, a
            // group id of 7 and a plan id of 7 give true, while a group id of 5 gives false.
            bool is_final = _operation_group.operation_group_tourplanner_plan_id == _plan.id;

            int index_row = 0;

            var title_label = new TextControl(_window_context) {
                Text = "Name der Planung:",
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetRow(title_label, index_row);
            Grid.SetColumn(title_label, 0);
            Children.Add(title_label);
            // Each keystroke writes the new text straight into the plan model. Nothing is saved
            // here.
            var title_entry = new TextEditControl(_window_context)
            {
                Text = _plan.tourplanner_plan_title,
                TextChangedCommand = new Command<TextChangedEventArgs>((_)=> { _plan.tourplanner_plan_title = _.NewTextValue; })
            };
            Grid.SetRow(title_entry, index_row);
            Grid.SetColumn(title_entry, 1);
            Children.Add(title_entry);

            var final_state_label = new TextControl(_window_context)
            {
                LineBreakMode = LineBreakMode.WordWrap
            };
            if (is_final)
            {
                final_state_label.Text = string.Format("Die Planung ist die aktive Planung des Rollouts (ID {0}).", _plan.id);
            }
            else
            {
                final_state_label.Text = "Die Planung ist NICHT die aktive Planung des Rollouts.";
            }
            Grid.SetRow(final_state_label, index_row);
            Grid.SetColumn(final_state_label, 2);
            Grid.SetColumnSpan(final_state_label, 2);
            Children.Add(final_state_label);

            // The button appears only for a plan that is not active, at the fixed cell of row 1,
            // column 1, below the title editor.
            if (!is_final)
            {
                var make_final_button = new TextButton(_window_context)
                {
                    Text = "Als final markieren",
                    ClickedCommand = new Command(() => _onMakePlanFinal())
                };
                Grid.SetRow(make_final_button, 1);
                Grid.SetColumn(make_final_button, 1);
                Children.Add(make_final_button);
            }

            ++index_row;
        }

        /// <summary>
        /// Cancelling the dialog changes nothing. Confirming sets the group's plan id, saves the
        /// group and rebuilds the view.
        /// </summary>
        private void _onMakePlanFinal()
        {
            var parameter = new ConfirmDialogParameters(_window_context)
            {
                Title = "Planung erstellen",
                Message = "Sind Sie sicher, dass Sie die Planung '" + _plan.tourplanner_plan_title + "' zur finalen Planung machen wollen?",
                ButtonConfirm = TapNavigationStrings.Get("#yes"),
                ButtonCancel = TapNavigationStrings.Get("#cancel"),
                HandleResult = (res) =>
                {
                    if (res)
                    {
                        // The id is set before Save so the stored group points at this plan. _init
                        // runs after it, so is_final becomes true, the status text changes and the
                        // button is gone.
                        _operation_group.operation_group_tourplanner_plan_id = _plan.id;
                        _operation_group.Save();
                        _init();
                    }
                }
            };

            Dialogs.OpenConfirmDialog(parameter);
        }
    }
}
