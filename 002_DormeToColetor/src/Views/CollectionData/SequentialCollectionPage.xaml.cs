/*
 * Xamarin.Forms page for a sequential collection: it builds a SequentialCollectionViewModel from
 * the given collection and optional column item, binds to it, and hands the page-appearing and
 * close-button events to it.
 */
namespace DormeTo.Coletor.Views.CollectionData
{
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using DormeTo.Coletor.Model;
    using DormeTo.Coletor.Resources;
    using DormeTo.Coletor.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SequentialCollectionPage : ContentPage
    {
        #region [ Properties ]

        public SequentialCollectionViewModel ViewModel { get; set; }

        #endregion [ Properties ]

        #region [ Constructor ]

        public SequentialCollectionPage(Collection collection, ColumnItem item = null)
        {
            InitializeComponent();

            // The view model must exist before it is set as BindingContext; item stays null when
            // the caller passes no column item.
            ViewModel = new SequentialCollectionViewModel(collection, item);
            BindingContext = ViewModel;

            Title = AppResources.SequentialCollection;

            btnClose.Text = AppResources.Close;
            btnClose.Clicked += this.BtnClose_Clicked;
        }

        #endregion [ Constructor ]

        #region [ Methods ]

        protected override void OnAppearing()
        {
            // OnAppearing runs every time the page becomes visible, so SetReference is called
            // again when the user returns to this page.
            ViewModel.SetReference();
        }

        #endregion [ Methods ]

        private void BtnClose_Clicked(object sender, System.EventArgs e)
        {
            // The view model handles closing.
            ViewModel.Close();
        }
    }
}
