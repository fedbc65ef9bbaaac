/*
 * Asks before closing; only on confirmation sets CanClose and runs the base ContentPage
 * back-button handling.
 */
namespace DormeTo.Coletor.Views {
    using DormeTo.Coletor.Resources;
    using Xamarin.Forms;
    
    
    public partial class CollectionsPage : ContentPage {
        
        private async void ConfirmClose() {
            if (await DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel)) {
                CanClose = true;
                base.OnBackButtonPressed();
            }
        }
    }
}
