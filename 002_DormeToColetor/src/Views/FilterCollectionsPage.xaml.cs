/*
 * Code-behind for the collection filter page. The constructor fills the title and labels from
 * localized resources, builds a FilterCollectionsViewModel with the navigation service resolved
 * through DependencyService and makes it the binding context. Each appearance asks that view model
 * to initialize. Tapping a date field fills an empty start or end date with the current month's
 * bounds before focusing its picker.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.ViewModels;
using System;
using System.Threading.Tasks;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterCollectionsPage : ContentPage
    {
        /// <summary>
        /// Kept as a typed reference so the tap handlers can read and set the dates without casting
        /// BindingContext.
        /// </summary>
        private FilterCollectionsViewModel _viewModel;

        public FilterCollectionsPage()
        {
            InitializeComponent();

            Title = AppResources.TitleFilter;

            LblSync.Text = AppResources.LblSynchronization;
            LblStatus.Text = AppResources.LblStatus;
            LblCollectedAfter.Text = AppResources.LblCollectedAfter;
            BtnCleanStartDate.Text = AppResources.BtnClean;
            LblCollectedUntil.Text = AppResources.LblCollectedUntil;
            BtnCleanEndDate.Text = AppResources.BtnClean;

            BtnCleanFilter.Text = AppResources.BtnClearFilter;

            var navigationService = DependencyService.Get<INavigationService>();

            _viewModel = new FilterCollectionsViewModel(navigationService);
            BindingContext = _viewModel;

            // Only on iOS do the two date containers get a one-unit grey border; nothing changes
            // here on other platforms.
            if (Device.RuntimePlatform == Device.iOS)
            {
                pkvStartDate.Border = new Xamarin.Forms.PancakeView.Border { Thickness = 1, Color = Color.FromHex("#D7D7D7") };
                pkvEndDate.Border = new Xamarin.Forms.PancakeView.Border { Thickness = 1, Color = Color.FromHex("#D7D7D7") };
            }
        }

        /// <summary>
        /// Runs on every appearance, so the view model is initialized again each time the page
        /// comes back into view.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // Initialization is skipped when the binding context does not implement IInitialize.
            if (BindingContext is IInitialize viewModel)
            {
                await viewModel.InitializeAsync();
            }
        }

        void StartDateTapped(object sender, EventArgs e)
        {
            // Only an unset date is filled in, so an existing choice is kept; the default is day 1
            // of the current month.
            if (_viewModel.StartDate == null)
            {
                var today = DateTime.Today;
                _viewModel.StartDate = new DateTime(today.Year, today.Month, 1);
            }

            DpkStartDate.Focus();
        }

        void EndDateTapped(object sender, EventArgs e)
        {
            // The default end is the month's last day, for example 29 for a leap-year February,
            // since DaysInMonth supplies the day.
            if (_viewModel.EndDate == null)
            {
                var today = DateTime.Today;
                _viewModel.EndDate = new DateTime(today.Year,
                                                  today.Month,
                                                  DateTime.DaysInMonth(today.Year, today.Month));
            }

            DpkEndDate.Focus();
        }
    }
}
