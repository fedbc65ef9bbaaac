/*
 * The entry form of the current cell of a sequential collection: header, reference value with its
 * options, the value entry (plain or angle) and the cell's standards. It binds to the page's
 * SequentialCollectionViewModel. When the view model moves to another cell (ColumnIndex or
 * RowIndex change), the form sends "UPDATE" so the view model reloads the cell it shows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SequentialCollectFormView : ContentView
    {
        public static readonly BindableProperty ColumnIndexProperty =
            BindableProperty.Create(nameof(ColumnIndex), typeof(int), typeof(SequentialCollectFormView), 0, propertyChanged: CellChanged);

        public static readonly BindableProperty RowIndexProperty =
            BindableProperty.Create(nameof(RowIndex), typeof(int), typeof(SequentialCollectFormView), 0, propertyChanged: CellChanged);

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

        public SequentialCollectFormView()
        {
            InitializeComponent();
        }

        static void CellChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MessagingCenter.Send((SequentialCollectFormView)bindable, "UPDATE");
        }
    }
}
