/*
 * Shows the view model's collection list and lets the user either open a collection for editing or
 * switch to selection mode, mark several collections and pass them to the view model's sync
 * command. List, messaging and command handlers are attached when the page appears and detached
 * when it disappears, so they only run while the page is visible. Each change to the selection
 * calls ChangeCanExecute, whose CanExecuteChanged handler adds or removes the Sync toolbar item.
 * The back button first clears marks, then leaves selection mode, and only then asks before
 * closing the app.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DormeTo.Coletor.ViewModels;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.CustomRenderers;
using System.Collections.Generic;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Enums;

namespace DormeTo.Coletor.Views.Collections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AsyncedCollection : ContentPage
    {
        CollectionSyncViewModel ViewModel { get; set; }

        /// <summary>
        /// Stays false until the user confirms the close dialog; the next back press then closes
        /// the app instead of asking again.
        /// </summary>
        bool CanClose { get; set; }
        public AsyncedCollection()
        {
            InitializeComponent();
            ViewModel = new CollectionSyncViewModel(false);
            BindingContext = ViewModel;
            Title = AppResources.Asynced;
            // The Sync item starts hidden and only returns through SyncCommand_CanExecuteChanged
            // once a collection is marked.
            ToolbarItems.Remove(SyncCollections);
            lblNoContent.Text = AppResources.NoAsyncedCollections;
            tagAll.Text = AppResources.TagAll;
            untagAll.Text = AppResources.UntagAll;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SubscribeEvents();
            // The list is reloaded on every appearance, not only on first load.
            ViewModel.ExecuteGetListCommand();
        }

        private void SubscribeEvents()
        {
            LstCollections.ItemTapped += ClickList;
            // Any "UPDATE" message from a CollectionSyncViewModel reloads the list while this page
            // is subscribed.
            MessagingCenter.Subscribe<CollectionSyncViewModel>(this, "UPDATE", sender =>
            {
                ViewModel.ExecuteGetListCommand();
            });

            ViewModel.SyncCommand.CanExecuteChanged += SyncCommand_CanExecuteChanged;
        }
       
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UnsubscribeEvents();
        }

        private void UnsubscribeEvents()
        {
            LstCollections.ItemTapped -= ClickList;
            MessagingCenter.Unsubscribe<CollectionSyncViewModel>(this, "UPDATE");
            ViewModel.SyncCommand.CanExecuteChanged -= SyncCommand_CanExecuteChanged;
        }

        private void ClickList(object sender, ItemTappedEventArgs e)
        {

            // Clearing the selection keeps the tapped row from staying highlighted.
            LstCollections.SelectedItem = null;
            if (ViewModel.IsSelectionEnabled)
            {
                ((Collection)e.Item).IsSelected = !((Collection)e.Item).IsSelected;
                // Raises CanExecuteChanged, which shows or hides the Sync item to match the new
                // marks.
                ViewModel.SyncCommand.ChangeCanExecute();
            }
            else
            {
                ViewModel.EditCollection((e.Item as Collection)?.Identifier);
            }
        }

        private void SyncCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            // The counts assume the toolbar holds one item without Sync and two with it. With one
            // item and a first mark, Sync is added; with two items and no marks, it is removed.
            // This keeps Sync from being added twice.
            if (!ViewModel.CollectionList.Any(x => x.IsSelected) && ToolbarItems.Count == 2)
            {
                ToolbarItems.Remove(SyncCollections);
            }
            else if (ViewModel.CollectionList.Any(x => x.IsSelected) && ToolbarItems.Count == 1)
            {
                ToolbarItems.Add(SyncCollections);
            }
        }

        private void btnEdit_Clicked(object sender, EventArgs e)
        {
            LstCollections.SelectedItem = null;
            ViewModel.EditCollection((sender as ImageButton)?.CommandParameter.ToString());
        }

        private void btnRemove_Clicked(object sender, EventArgs e)
        {

            LstCollections.SelectedItem = null;
            ViewModel.RemoveCollection((sender as ImageButton)?.CommandParameter.ToString());
        }

        private void SelectCollections_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsSelectionEnabled = !ViewModel.IsSelectionEnabled;
        }

        private void SyncCollections_Clicked(object sender, EventArgs e)
        {
            // Takes the selected items before their flags are cleared below.
            var list = ViewModel.CollectionList.Select(x => x).Where(x => x.IsSelected).ToList();
            ViewModel.SyncCommand.Execute(list);

            ViewModel.IsSelectionEnabled = false;
            foreach (var item in ViewModel.CollectionList)
            {
                item.IsSelected = false;
            }

            // Hidden directly because clearing the flags above raises no CanExecuteChanged.
            ToolbarItems.Remove(SyncCollections);
        }

        private void btnSyncSelect_CheckedChanged(object sender, EventArgs e)
        {
            ViewModel.SyncCommand.ChangeCanExecute();
        }

        protected override bool OnBackButtonPressed()
        {
            // With marks present, a back press only clears them. A second press leaves selection
            // mode, and a third reaches the close prompt.
            if (ViewModel.CollectionList.Any(x => x.IsSelected) && ViewModel.IsSelectionEnabled)
            {
                foreach (var item in ViewModel.CollectionList)
                {
                    item.IsSelected = false;
                }
                ViewModel.SyncCommand.ChangeCanExecute();
                return true;
            }
            else if (ViewModel.IsSelectionEnabled)
            {
                ViewModel.IsSelectionEnabled = false;
                ViewModel.SyncCommand.ChangeCanExecute();
                return true;
            }
            else
            {
                // Outside selection mode, the first press shows the confirmation dialog and
                // consumes the press.
                if (!CanClose)
                {
                    MessageAsync();
                    return true;
                }

                base.OnBackButtonPressed();
                // Closing the app goes through the platform service resolved from
                // DependencyService.
                DependencyService.Get<IAndroidMethods>().CloseApp();
                return false;
            }
        }

        async void MessageAsync()
        {
            if (await DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel))
            {
                CanClose = true;
                // Runs the back logic again with CanClose now true, so it reaches the close path.
                OnBackButtonPressed();
            }
        }

        private void untagAll_Clicked(object sender, EventArgs e)
        {
            foreach (var item in ViewModel.CollectionList)
            {
                item.IsSelected = false;
            }
            ViewModel.SyncCommand.ChangeCanExecute();
        }

        private void BtnReviseCollection(object sender, EventArgs e)
        {
            var collection = (sender as Button)?.CommandParameter as Collection;
            // Duplicate collections are accepted; any other status, or a null parameter, goes to
            // instrument editing.
            if (collection != null && collection.StatusValidate == EStatusColectValidate.COLECT_DUPLICATE)
            {
                ViewModel.AcceptCollectionExecute(collection);
            }
            else
            {
                ViewModel.EditInstrumentExecute(collection);
            }
        }

        private void tagAll_Clicked(object sender, EventArgs e)
        {
            foreach (var item in ViewModel.CollectionList)
            {
                item.IsSelected = true;
            }
            // Raising the change lets the Sync item appear once everything is marked.
            ViewModel.SyncCommand.ChangeCanExecute();
        }
    }
}
