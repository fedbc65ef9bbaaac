/*
 * Shows the synced collections on a Xamarin.Forms page bound to a CollectionSyncViewModel, and
 * reloads the list when the page appears, when the month or year picker changes, and on each
 * "UPDATE" message from that view model type. Event subscriptions are made in OnAppearing and
 * removed in OnDisappearing, so they are active only while the page is visible. In selection mode
 * a tap toggles a collection's IsSelected flag; otherwise it opens the collection for editing. The
 * sync toolbar item is added or removed as the selection count moves between zero and one.
 * Pressing back asks for confirmation before closing the app through a platform service.
 */
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AppResources = DormeTo.Coletor.Resources.AppResources;

namespace DormeTo.Coletor.Views.Collections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncedCollection : ContentPage
    {
        CollectionSyncViewModel ViewModel { get; set; }
        /// <summary>
        /// Stays false until the user confirms the close dialog, which makes the next back press
        /// close the app instead of asking again.
        /// </summary>
        bool CanClose { get; set; }

        public SyncedCollection()
        {
            this.InitializeComponent();

            this.ViewModel = new CollectionSyncViewModel(true);

            this.BindingContext = this.ViewModel;
            this.Title = AppResources.Synced;
            // The sync item starts hidden and is added back only once a collection is selected.
            this.ToolbarItems.Remove(this.SyncCollections);
        }

        #region Métodos

        #region Private

        private void ClickList(object sender, ItemTappedEventArgs e)
        {
            this.LstCollections.SelectedItem = null;

            if (this.ViewModel.IsSelectionEnabled)
            {
                (e.Item as Collection).IsSelected = !(e.Item as Collection).IsSelected;

                // Raises CanExecuteChanged, which SyncCommand_CanExecuteChanged uses to show or
                // hide the sync toolbar item.
                this.ViewModel.SyncCommand.ChangeCanExecute();
            }
            else
                this.ViewModel.EditCollection((e.Item as Collection).Identifier);
        }

        #endregion

        #region Protected

        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.SubscribeEvents();

            this.ViewModel.ExecuteGetListCommand();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.UnsubscribeEvents();
        }

        #endregion

        #region Events

        private void SubscribeEvents()
        {
            // Subscribing here and unsubscribing in OnDisappearing keeps handlers from piling up
            // when the page appears more than once.
            MessagingCenter.Subscribe<CollectionSyncViewModel>(this, "UPDATE", (sender) =>
            {
                this.ViewModel.ExecuteGetListCommand();
            });

            this.ViewModel.SyncCommand.CanExecuteChanged += this.SyncCommand_CanExecuteChanged;

            this.LstCollections.ItemTapped += this.ClickList;
        }

        private void UnsubscribeEvents()
        {
            this.LstCollections.ItemTapped -= this.ClickList;

            MessagingCenter.Unsubscribe<CollectionSyncViewModel>(this, "UPDATE");

            this.ViewModel.SyncCommand.CanExecuteChanged -= this.SyncCommand_CanExecuteChanged;
        }

        private void SyncCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            // A toolbar count of 2 means the sync item is present and 1 means it is absent.
            // Selecting a first item (1 selected, count 1) adds it, a second selection (2
            // selected) changes nothing, and clearing every selection (0 selected, count 2)
            // removes it.
            if (this.ViewModel.CollectionList.Select(x => x).Where(x => x.IsSelected).Count() == 0 && this.ToolbarItems.Count == 2)
                this.ToolbarItems.Remove(this.SyncCollections);
            else if (this.ViewModel.CollectionList.Select(x => x).Where(x => x.IsSelected).Count() == 1 && this.ToolbarItems.Count == 1)
                this.ToolbarItems.Add(this.SyncCollections);
        }

        #endregion
        
        #region Control

        private void btnEdit_Clicked(object sender, EventArgs e)
        {
            this.LstCollections.SelectedItem = null;

            // The button's CommandParameter carries the collection identifier, passed on as text.
            this.ViewModel.EditCollection((sender as ImageButton)?.CommandParameter.ToString());
        }

        private void btnRemove_Clicked(object sender, EventArgs e)
        {
            this.LstCollections.SelectedItem = null;

            this.ViewModel.RemoveCollection((sender as ImageButton)?.CommandParameter.ToString());
        }

        private void pkrMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewModel.ExecuteGetListCommand();
        }

        private void pkrYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewModel.ExecuteGetListCommand();
        }

        private void SelectCollections_Clicked(object sender, EventArgs e)
        {
            this.ViewModel.IsSelectionEnabled = !this.ViewModel.IsSelectionEnabled;
        }

        private void SyncCollections_Clicked(object sender, EventArgs e)
        {
            // Takes the selected items into a separate list before the flags are cleared below.
            var selectAuxList = this.ViewModel.CollectionList.Select(x => x).Where(x => x.IsSelected).ToList();

            this.ViewModel.SyncCommand.Execute(selectAuxList);

            this.ViewModel.IsSelectionEnabled = false;

            foreach (var item in this.ViewModel.CollectionList)
                item.IsSelected = false;

            // Removed directly, since clearing the flags here does not call ChangeCanExecute.
            this.ToolbarItems.Remove(this.SyncCollections);
        }

        private void btnSyncSelect_CheckedChanged(object sender, EventArgs e)
        {
            this.ViewModel.SyncCommand.ChangeCanExecute();
        }
        #endregion

        #region Android

        protected override bool OnBackButtonPressed()
        {
            if (!this.CanClose)
            {
                // The dialog runs without being awaited; returning true stops the default back
                // navigation meanwhile.
                this.MessageAsync();
                return true;
            }

            base.OnBackButtonPressed();
            DependencyService.Get<IAndroidMethods>().CloseApp();
            return false;
        }

        private async void MessageAsync()
        {
            if (await this.DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel))
            {
                this.CanClose = true;
                // Runs again with CanClose set, so this time it takes the branch that closes the
                // app.
                this.OnBackButtonPressed();
            }
        }
        #endregion

        #endregion
    }
}
