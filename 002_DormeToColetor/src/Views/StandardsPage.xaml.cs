/*
 * Shows the standards list bound to a new StandardsViewModel and reloads it when the recovery or
 * selection view models send messages. On selection changes it swaps the toolbar between the
 * options menu and the hide menu. Pressing back first clears any selection. With nothing selected,
 * it asks for confirmation, then closes the app through a platform dependency service.
 */
using System.Linq;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class StandardsPage : ContentPage
    {
        public StandardsViewModel ViewModel { get; set; }
        public bool CanClose { get; private set; }

        public StandardsPage()
        {
            InitializeComponent();
            ViewModel = new StandardsViewModel();
            BindingContext = ViewModel;
            txtEmpty.Text = AppResources.LblNoStandardToList;
            MnuHide.Text = AppResources.ActionHide;
            // The page starts with only MnuOptions showing, and ShowHideMenus reads the first
            // toolbar item to tell which menu is current.
            ToolbarItems.Remove(MnuHide);

            MessagingCenter.Subscribe<StandardsRecoveryViewModel>(this, "RELOAD", e => { ViewModel.LoadItems(); });
            MessagingCenter.Subscribe<StandardSelectionViewModel, bool>(this, "REFRESH", (sender, change) => { ViewModel.LoadItems(); });
            MessagingCenter.Subscribe<StandardsViewModel>(this, "SelectionChanged", e => { ShowHideMenus(); });
        }

        private void ShowHideMenus()
        {
            // A swap happens only when the shown menu doesn't match the selection state, so
            // repeated SelectionChanged messages change nothing.
            ToolbarItem selectedMenu = ToolbarItems[0];

            if (ViewModel.SelectedItems.Any() && selectedMenu == MnuOptions)
            {
                ToolbarItems.Remove(MnuOptions);
                ToolbarItems.Add(MnuHide);
                return;
            }

            if (!ViewModel.SelectedItems.Any() && selectedMenu == MnuHide)
            {
                ToolbarItems.Remove(MnuHide);
                ToolbarItems.Add(MnuOptions);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (!ViewModel.Standards.Any(x => x.IsSelected))
            {
                if (!CanClose)
                {
                    // MessageAsync is async void, so back is consumed at once and the dialog's
                    // answer acts later.
                    MessageAsync();
                    return true;
                }

                base.OnBackButtonPressed();
                var androidMethods = DependencyService.Get<IAndroidMethods>();
                androidMethods.CloseApp();
                return false;
            }

            // With items selected, back only clears the selection and keeps the page open by
            // returning true.
            foreach (Standard standard in ViewModel.Standards)
            {
                standard.IsSelected = false;
            }

            return true;
        }

        private async void MessageAsync()
        {
            var action = await DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel);

            if (!action)
                return;

            // CanClose must be set before re-entering OnBackButtonPressed so the second pass takes
            // the close path. It is never reset.
            CanClose = true;
            OnBackButtonPressed();
        }
    }
}
