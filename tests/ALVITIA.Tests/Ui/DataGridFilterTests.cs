using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class DataGridFilterTests
    {
        public sealed class Person
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Text typed into a NORMAL filter cell keeps the rows whose cell contains it, ignoring case.
        /// </summary>
        [Fact]
        public async Task TypingIntoTheFilterCellKeepsOnlyTheRowsThatContainTheText()
        {
            FormsTestPlatform.Init();
            var grid = await Device.InvokeOnMainThreadAsync(() =>
            {
                var g = new DataGridControl(null);
                g.Columns.Add(new DataGridTextColumn
                {
                    Header = new[] { "Name" },
                    Filter = new[] { new DataGridFilterDefinition { Type = DataGridFilterType.NORMAL } },
                    PropertyValue = new DataGridPropertyAccess<string, Person> { Load = p => p.Name },
                });
                g.SetDataSource(new[] { "Anna", "Bert", "Johanna" }.Select(n => new Person { Name = n }));
                g.Rows.Refresh();
                return g;
            });
            // With a filter column the rows are filtered on the thread pool and set on the main thread.
            for (var i = 0; i < 100 && grid.Rows.GetRowsRendered().Length != 3; i++)
                await Task.Delay(20);
            Assert.Equal(3, grid.Rows.GetRowsRendered().Length);

            await Device.InvokeOnMainThreadAsync(() =>
            {
                ITextEditorTextAdapter cell = grid.Columns.GetFilterRows().Single().GetFilterCells().Single();
                cell.SetTextByEditor("ANNA");
                cell.SendTextChanged();
            });
            for (var i = 0; i < 100 && grid.Rows.GetRowsRendered().Length == 3; i++)
                await Task.Delay(20);

            Assert.Equal(new[] { "Anna", "Johanna" }, grid.Rows.GetRowsRendered().Select(r => r.Cells[0].CellModel.LoadTextForEdit()));
        }
    }
}
