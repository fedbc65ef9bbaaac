/*
 * Shows a week of scheduled services as seven day rows built in code, each bound by index to the
 * view model's WeekDays and filled with service cards by the view model. ReloadSchedules rebuilds
 * every row when the page appears and whenever a ScheduleViewModel sends "RELOAD_ITEMS". The
 * reload button only asks the view model to ReloadSchedule. The back button asks for confirmation
 * first; once confirmed, CanClose lets the next pass through close the app.
 */
using System;
using System.Linq;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class SchedulePage : ContentPage
    {
        public ScheduleViewModel ViewModel { get; set; }
        public bool CanClose { get; private set; }

        public SchedulePage()
        {
            this.InitializeComponent();
            this.Title = AppResources.ScheduledServices;
            this.lblForWeek.Text = AppResources.ForWeek;
            this.ViewModel = new ScheduleViewModel();
            this.BindingContext = ViewModel;

            // The rows are rebuilt from scratch on each message rather than updated in place.
            MessagingCenter.Subscribe<ScheduleViewModel>(this, "RELOAD_ITEMS", (sender) =>
            {
                ReloadSchedules();
            });
        }

        /// <summary>
        /// Builds one day row: a 90-wide column of date labels beside an empty stack that later
        /// holds the cards, with a grey separator below every day except index 6. The bindings are
        /// indexer paths resolved against the page's BindingContext, so day must be a valid
        /// WeekDays index; for example, day 2 binds the large number to WeekDays[2].Date.Day.
        /// </summary>
        private void SetDay(int day)
        {
            // Stack todo o dia
            var foundation = new StackLayout()
            {
                Padding = new Thickness(15, 0, 15, 0)
            };

            // Stack em Horizontal
            var horizontal = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            // Stack da Data
            var Stack_Date = new StackLayout()
            {
                WidthRequest = 90,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // Label "Hoje"
            var lblToday = new Label() { Text = AppResources.Today, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center };
            lblToday.SetBinding(Label.TextColorProperty, $"WeekDays[{day}].TextColor");
            lblToday.SetBinding(Label.IsVisibleProperty, $"WeekDays[{day}].IsToday");

            // Label com Dia do mês
            var lblDay = new Label() { FontSize = 30, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center };
            lblDay.SetBinding(Label.TextColorProperty, $"WeekDays[{day}].TextColor");
            lblDay.SetBinding(Label.TextProperty, $"WeekDays[{day}].Date.Day");

            // Label com Nome do Dia
            var lblDayOfWeek = new Label() { FontSize = 20, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center };
            lblDayOfWeek.SetBinding(Label.TextColorProperty, $"WeekDays[{day}].TextColor");
            lblDayOfWeek.SetBinding(Label.TextProperty, $"WeekDays[{day}].DayOfWeekName");

            Stack_Date.Children.Add(lblToday);
            Stack_Date.Children.Add(lblDay);
            Stack_Date.Children.Add(lblDayOfWeek);

            // Stack da Lista de Agendamentos
            var Stack_List = new StackLayout() { Padding = 5d, Spacing = 15d, HorizontalOptions = LayoutOptions.FillAndExpand };
            // ReloadSchedules finds the card stack as the last child of this horizontal stack, so
            // Stack_List must stay added after Stack_Date.
            horizontal.Children.Add(Stack_Date);
            horizontal.Children.Add(Stack_List);

            foundation.Children.Add(horizontal);

            if (day != 6)
                foundation.Children.Add(new Xamarin.Forms.BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1,
                    Margin = new Thickness(0, 10, 0, 0),
                    Color = Xamarin.Forms.Color.FromHex("#D7D7D7"),
                });

            this.lytDays.Children.Add(foundation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.ReloadSchedules();
        }

        /// <summary>
        /// Returning true consumes the press while the confirmation dialog is shown. Once CanClose
        /// is set, the app close call runs and false is returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!this.CanClose)
            {
                MessageAsync();
                return true;
            }
            else
            {
                base.OnBackButtonPressed();
                DependencyService.Get<IAndroidMethods>().CloseApp();
                return false;
            }
        }

        /// <summary>
        /// Runs fire-and-forget from the synchronous back handler. On Close it sets CanClose and
        /// calls OnBackButtonPressed again, which then takes the closing branch.
        /// </summary>
        private async void MessageAsync()
        {
            if (await this.DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel))
            {
                this.CanClose = true;
                this.OnBackButtonPressed();
            }
        }

        void ReloadSchedules()
        {
            // Clearing first makes child index i in the loop below match day i.
            this.lytDays.Children.Clear();
            this.lytDays.ForceLayout();

            for (var i = 0; i < 7; i++)
            {
                this.SetDay(i);

                // Walks from foundation to its first child (the horizontal stack) and then to that
                // stack's last child (the card list). This depends on the child order that SetDay
                // creates.
                var stack_List = ((this.lytDays.Children[i] as StackLayout).Children.First() as StackLayout).Children.Last() as StackLayout;
                stack_List.Children.Clear();

                // Requires WeekDays to have at least seven entries, and it passes in the stack
                // that the cards go into.
                ViewModel.GetScheduleCards(ViewModel.WeekDays[i], stack_List);
            }

            this.lytDays.ForceLayout();
        }

        private void btnReload_Clicked(object sender, EventArgs e)
        {
            ViewModel.ReloadSchedule();
        }
    }
}
