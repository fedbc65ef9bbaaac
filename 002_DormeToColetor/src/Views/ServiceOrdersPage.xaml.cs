/*
 * Shows service orders as two bottom tabs, internal and external, bound to a shared view model
 * that initializes each time the page appears. On construction it sends removed codes and
 * subscribes to two messages: one toggles both tabs' busy state during downloads, the other
 * refreshes both tabs after a download. The back button asks for confirmation before the app
 * closes.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ServiceOrdersPage : TabbedPage
    {
        /// <summary>
        /// Message keys; senders must publish with these exact strings or the handlers below never
        /// run.
        /// </summary>
        private const string DOWNLOADING = "DOWNLOADING";
        private const string REFRESH = "REFRESH";
        private ServiceOrdersViewModel ViewModel { get; set; }

        /// <summary>
        /// Stays false until the user confirms the close dialog, so the first back press always
        /// shows the dialog.
        /// </summary>
        private bool CanClose { get; set; }



        public ServiceOrdersPage()
        {
            InitializeComponent();
            App.IsRootPage = true;
            this.Title = AppResources.ServiceOrders;

            this.ViewModel = new ServiceOrdersViewModel();

            this.BindingContext = this.ViewModel;

            this.Children.Add(new ServiceOrderListTemplate(false) { IconImageSource = "ic_internal" });
            this.Children.Add(new ServiceOrderListTemplate(true) { IconImageSource = "ic_external" });

            Collection.SendRemovedCodes();

            MessagingCenter.Subscribe<ServiceOrdersFilterViewModel, bool>(this, DOWNLOADING, (sender, change) =>
            {
                // Guard so the casts only run once both tabs exist; index 0 is the internal tab
                // and 1 the external one.
                if (this.Children == null || this.Children.Count < 2)
                    return;
                ((ServiceOrdersFilterViewModel)this.Children[0].BindingContext).IsRunning = change;
                ((ServiceOrdersFilterViewModel)this.Children[1].BindingContext).IsRunning = change;
            });

            MessagingCenter.Subscribe<BaseViewModel, bool>(this, REFRESH, (sender, change) =>
            {
                if (this.Children == null || this.Children.Count < 2)
                    return;
                ((ServiceOrdersFilterViewModel)this.Children[0].BindingContext).UpdateProps();
                ((ServiceOrdersFilterViewModel)this.Children[1].BindingContext).UpdateProps();
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            if (this.BindingContext is IInitialize initializable)
                await initializable.InitializeAsync();
        }

        /// <summary>
        /// Returning true consumes the press while the dialog is still open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!this.CanClose)
            {
                MessageAsync();
                return true;
            }

            base.OnBackButtonPressed();

            DependencyService.Get<IAndroidMethods>().CloseApp();

            return false;
        }
       
        private async void MessageAsync()
        {
            bool result = await this.DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel);

            if (!result)
                return;

            // Set before calling again so the second call skips the dialog and closes the app.
            CanClose = true;
            OnBackButtonPressed();
        }
    
    }
}
