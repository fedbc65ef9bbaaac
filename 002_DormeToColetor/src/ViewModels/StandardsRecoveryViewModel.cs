/*
 * Lists the standards marked as removed for the current user's unit and lets the user restore the
 * selected ones. The constructor loads them from the local database, sorted by code and then
 * instrument type name. SearchText filters them into VisibleStandards. ExecuteRecoverCommand asks
 * for confirmation, clears the Removed flag on each selected standard, saves it, sends "RELOAD"
 * and closes the page. IsFirst and IsLast mark the ends of whatever list is visible.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels;

[Preserve(AllMembers = true)]
public class StandardsRecoveryViewModel : BaseViewModel
{
    private ObservableCollection<object> _selectedItems;
    private string _searchText;
    public List<Standard> Standards { get; set; }
    public ObservableCollection<Standard> VisibleStandards { get; set; }
    public ObservableCollection<object> SelectedItems
    {
        get => _selectedItems;
        set => SetProperty(ref _selectedItems, value);
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            SetProperty(ref _searchText, value);
            SearchExecute(value);
        }
    }

    public Command RecoverCommand { get; }

    public StandardsRecoveryViewModel()
    {
        Standards = new List<Standard>();
        VisibleStandards = new ObservableCollection<Standard>();
        SelectedItems = new ObservableCollection<object>();
        RecoverCommand = new Command(ExecuteRecoverCommand);
        // Reads the database synchronously, so the view model holds its list as soon as it is
        // constructed.
        LoadItems();
    }

    public async void ExecuteRecoverCommand()
    {
        // ToList fixes the selection before the confirmation dialog is awaited.
        var selectedStandards = SelectedItems.Cast<Standard>().ToList();

        if (selectedStandards.Any())
        {
            var response = await Application.Current.MainPage.DisplayAlert(AppResources.Attention,
                                                                AppResources.UnhideStandards,
                                                                AppResources.Yes, AppResources.No);

            // Nothing changes if the user answers No.
            if (response)
            {
                using (var connection = new Database().GetConnection())
                {
                    foreach (var standard in selectedStandards)
                    {
                        // Only Removed is changed in memory before each row is written back on the
                        // shared connection.
                        standard.Removed = false;
                        connection.Update(standard);
                    }
                }

                // Subscribers are told to reload before the page is left.
                MessagingCenter.Send(this, "RELOAD");

                await ((FlyoutPage)Application.Current.MainPage as MainPage).Detail.Navigation.PopAsync();
            }
        }
        else
        {
            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectionProblem, AppResources.Ok);
        }
    }

    private void LoadItems()
    {
        IsBusy = true;

        Standards.Clear();

        using (var connection = new Database().GetConnection())
        {
            // Only removed standards of the current unit are read.
            Standards = Standard.GetRemovedStandards(connection, App.CurrentUser.UnitId)
                .OrderBy(s => s.Code).ThenBy(s => s.InstrumentType.Name).ToList();
        }

        if (Standards.Any())
        {
            // Marks the ends of the full list so its first and last rows carry the edge flags.
            Standards.First().IsFirst = true;
            Standards.Last().IsLast = true;
        }

        VisibleStandards = new ObservableCollection<Standard>(Standards);
        OnPropertyChanged("VisibleStandards");

        IsBusy = false;
    }

    private void SearchExecute(string search)
    {
        // With nothing loaded there is nothing to filter.
        if (!Standards.Any())
        {
            return;
        }

        var searchResult = new List<Standard>();

        if (!string.IsNullOrWhiteSpace(search))
        {
            search = search.ToLower();
            // Case-insensitive substring match on code or instrument type name; the sorted order
            // is kept.
            searchResult = Standards.Where(t => t.Code.ToLower().Contains(search) || t.InstrumentType.Name.ToLower().Contains(search))
                .ToList();
        }
        else
        {
            // A blank search shows every loaded standard.
            searchResult = Standards;
        }

        Device.BeginInvokeOnMainThread(() =>
        {
            // The same collection is cleared and refilled, so its own change events update the
            // view without OnPropertyChanged.
            VisibleStandards.Clear();

            if (searchResult.Any())
            {
                searchResult.ForEach(item =>
                {
                    // Every item's flags are reset as it is added, then only the ends are set,
                    // e.g. with results A, B, C, A gets IsFirst and C gets IsLast, even if B was
                    // an end of the previous result.
                    item.IsLast = false;
                    item.IsFirst = false;
                    VisibleStandards.Add(item);
                });
                searchResult.First().IsFirst = true;
                searchResult.Last().IsLast = true;
            }
        });
    }
}
