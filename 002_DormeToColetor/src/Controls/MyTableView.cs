/*
 * The table of a sequential collection as a grid: a header row with the value columns (SMC/SMP,
 * in index order, each with its colour and direction arrow) and one row per reference with the
 * values collected so far. The current cell (ColumnIndex = position among the value columns,
 * RowIndex) is highlighted. The grid is rebuilt whenever the collection or the cell changes.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System.Linq;
using Xamarin.Forms;

namespace DormeTo.Coletor.Controls
{
    public class MyTableView : ContentView
    {
        public static readonly BindableProperty CollectionProperty =
            BindableProperty.Create(nameof(Collection), typeof(Collection), typeof(MyTableView), null, propertyChanged: TableChanged);

        public static readonly BindableProperty ColumnIndexProperty =
            BindableProperty.Create(nameof(ColumnIndex), typeof(int), typeof(MyTableView), 0, propertyChanged: TableChanged);

        public static readonly BindableProperty RowIndexProperty =
            BindableProperty.Create(nameof(RowIndex), typeof(int), typeof(MyTableView), 0, propertyChanged: TableChanged);

        public Collection Collection
        {
            get { return (Collection)GetValue(CollectionProperty); }
            set { SetValue(CollectionProperty, value); }
        }

        public int ColumnIndex
        {
            get { return (int)GetValue(ColumnIndexProperty); }
            set { SetValue(ColumnIndexProperty, value); }
        }

        public int RowIndex
        {
            get { return (int)GetValue(RowIndexProperty); }
            set { SetValue(RowIndexProperty, value); }
        }

        /// <summary>
        /// All three properties share this callback, so a change to any one of them rebuilds the
        /// whole grid from scratch.
        /// </summary>
        static void TableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MyTableView)bindable).Build();
        }

        private void Build()
        {
            var table = Collection?.SelectedTable;
            // With no collection, no selected table or no columns, the view shows nothing rather
            // than an old grid.
            if (table?.Table?.Columns == null)
            {
                Content = null;
                return;
            }

            // Only SMC and SMP columns are shown, ordered by Index. ColumnIndex is a position in
            // this list, not a Column.Index value.
            var columns = table.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).OrderBy(c => c.Index).ToList();
            var grid = new Grid { ColumnSpacing = 1, RowSpacing = 1, BackgroundColor = Color.LightGray };

            // Grid column 0 of the header row holds the reference heading, so value column i lands
            // in grid column i + 1.
            grid.Children.Add(Cell(AppResources.LblReferenceValue, Color.White, null), 0, 0);
            for (var i = 0; i < columns.Count; i++)
            {
                grid.Children.Add(Cell(columns[i].Header, columns[i].GetBackgroundColor(), columns[i].GetArrowImage()), i + 1, 0);
            }

            var line = 1;
            // Rows are sorted by RowIndex, but grid lines simply count up from 1 under the header.
            // Gaps in RowIndex therefore leave no empty lines.
            foreach (var row in table.Rows.OrderBy(r => r.RowIndex))
            {
                grid.Children.Add(Cell(row.ReferenceValueWithMeasurementUnit, Color.White, null), 0, line);
                for (var i = 0; i < columns.Count; i++)
                {
                    // For example, with ColumnIndex 0 and RowIndex 3, only the first value column
                    // of the row whose RowIndex is 3 is highlighted.
                    var current = i == ColumnIndex && row.RowIndex == RowIndex;
                    // The application resources must define "AccentHighLight" as a Color, because
                    // the lookup happens for every cell, highlighted or not.
                    var background = current ? (Color)Application.Current.Resources["AccentHighLight"] : Color.White;
                    // The row is asked for value number i + 1, counting from 1 for the first value
                    // column. A null value gives a label with no text.
                    grid.Children.Add(Cell(row.GetValue(i + 1)?.ToString(), background, null), i + 1, line);
                }
                line++;
            }

            // The grid sits in a horizontal ScrollView, so a table with many value columns scrolls
            // sideways instead of squeezing.
            Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = grid };
        }

        private static View Cell(string text, Color background, string arrow)
        {
            var cell = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(8, 4),
                BackgroundColor = background,
                Children = { new Label { Text = text, FontSize = 13, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center } }
            };
            // Only header cells pass an arrow; value cells pass null, so they get no image.
            if (!string.IsNullOrEmpty(arrow))
                cell.Children.Add(new Image { Source = arrow, HeightRequest = 16, WidthRequest = 16 });
            return cell;
        }
    }
}
