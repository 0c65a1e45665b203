using System;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridSelectControl : ContentView, IDataGridPopupControl
    {
        /// <summary>
        /// Configuration afor the DataGridSelectControl
        /// </summary>
        public sealed class Configuration
        {
            /// <summary>
            /// The DataGrid which is show in the control
            /// </summary>
            public readonly DataGridControl Grid;
            /// <summary>
            /// The Command for updating.
            /// </summary>
            public Command<DataGridPopupUpdateEventArgs> UpdateCommand;
            /// <summary>
            /// The Command for selection a row.
            /// </summary>
            public Command<(object row_context, object row_selected)> SelectCommand;
            /// <summary>
            /// The height of the popup window for short lists
            /// </summary>
            public int HeightRequest = 175;

            /// <summary>
            /// Construcor for initialising the grid
            /// </summary>
            public Configuration(IWindowContext window_context)
            {
                Grid = new DataGridControl(window_context);
            }
        }


        /// <summary>
        /// Factory class for creating DataGridSelectControl when a popup cell starts editing
        /// </summary>
        public sealed class Factory : DataGridPopupControlFactory
        {
            private readonly Action<Configuration> _config_func;
            /// <summary>
            /// The Contructor for initialising the Popup with default values.
            /// </summary>
            /// <param name="config_func">the config that is beeing executed when the popup opens</param>
            public Factory(Action<Configuration> config_func)
            {
                _config_func = config_func;
            }

            /// <summary>
            /// Creates the popupcontrols on invocation
            /// </summary>
            /// <param name="owner">The grid cellrenderer which shows the combobox</param>
            public override IDataGridPopupControl Create(IWindowContext window_context, IDataGridPopupOwningRenderer owner)
            {
                var config = new Configuration(window_context);
                _config_func(config);
                // Width is the grid's total column width plus 5, while height stays fixed at
                // HeightRequest whatever the row count.
                return new DataGridSelectControl(window_context, config, owner)
                {
                    WidthRequest    = config.Grid.Columns.GetWidthMax() + 5f,
                    HeightRequest   = config.HeightRequest,
                };
            }
        }

        private readonly Configuration _config;
        private readonly HoveringContentControl _hovering_control;
        private readonly IDataGridPopupOwningRenderer _owner;

        public DataGridSelectControl(IWindowContext window_context, Configuration config, IDataGridPopupOwningRenderer owner)
        {
            _config             = config;
            _owner              = owner;
            _hovering_control   = new HoveringContentControl(window_context, this);
            // make own combobox
            var grid            = _config.Grid;
            grid.Margin         = 2d;
            // A single click first passes the edited cell's row context and the picked row to
            // SelectCommand. The owner then reloads the row text and stops editing, which closes
            // this popup.
            grid.CommandSingleClick = new Command<object>(row_selected =>
            {
                _config.SelectCommand?.Execute((_owner.GetRowContextByPopup(), row_selected));
                _owner.SendValueUpdatedByPopup();
            });
            Content             = grid;
            // other
            BackgroundColor     = HardcodedStyles.ColorDataGridCellBorderNormal;
        }

        IElementModel IDataGridPopupControl.GetElementModel()                   => ElementModel.ToElementModel(this);

        View IDataGridPopupControl.GetView()                                    => this;
        bool IDataGridPopupControl.Open()                                       => _hovering_control.Open();
        void IDataGridPopupControl.Close()                                      => _hovering_control.Close();
        HoveringBaseControl IDataGridPopupControl.GetHoveringControl()          => _hovering_control;
        /// <summary>
        /// Forwards the text typed in the cell; with no UpdateCommand, it is ignored.
        /// </summary>
        void IDataGridPopupControl.SendUpdate(DataGridPopupUpdateEventArgs e)   => _config.UpdateCommand?.Execute(e);
    }
}
