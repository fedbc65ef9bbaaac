namespace DormeTo.Coletor.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class CollectionsPage : global::Xamarin.Forms.ContentPage {
        
        private async void ConfirmClose() {
            if (await DisplayAlert(null, DormeTo.Coletor.Resources.AppResources.CloseApp, DormeTo.Coletor.Resources.AppResources.Close, DormeTo.Coletor.Resources.AppResources.Cancel)) {
                CanClose = true;
                base.OnBackButtonPressed();
            }
        }
    }
}
