/*
 * Lets the user pick standards from the server's list and download the chosen ones into the local
 * database. ExecuteGetStandardsCommand fetches and sorts the full list into Standards, and
 * SearchText filters it into VisibleStandards. ExecuteConfirmCommand joins the selected
 * identifiers and passes them to DownloadStandards, which stores each standard with its instrument
 * type, bands and measurements. InitDownload links the confirm and fetch paths: once a confirm
 * starts, the next fetch call only clears the flag and does not download the list again. IsFirst
 * and IsLast mark the ends of whatever list is currently visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels;

[Preserve(AllMembers = true)]
public class StandardSelectionViewModel : BaseViewModel
{
    /// <summary>
    /// Message name sent through MessagingCenter, with false as its argument, once a confirmed
    /// download has finished.
    /// </summary>
    public const string REFRESH = "REFRESH";
    private ObservableCollection<object> _selectedItems;
    private string _searchText;
    public Command GetStandardsCommand { get; set; }
    public Command ConfirmCommand { get; set; }
    public Command SearchCommand { get; set; }

    /// <summary>
    /// Set by ExecuteConfirmCommand; while it is true, ExecuteGetStandardsCommand skips one fetch
    /// and resets it.
    /// </summary>
    private bool InitDownload { get; set; }

    /// <summary>
    /// Full sorted list from the server; searches filter it into VisibleStandards and never reorder
    /// or shrink it.
    /// </summary>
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
            // Every assignment reruns the filter, so binding to SearchText is enough to refresh
            // VisibleStandards.
            SearchExecute(value);
        }
    }

    public StandardSelectionViewModel()
    {
        Standards = new List<Standard>();
        InitDownload = false;
        VisibleStandards = new ObservableCollection<Standard>();
        SelectedItems = new ObservableCollection<object>();
        GetStandardsCommand = new Command(ExecuteGetStandardsCommand);
        ConfirmCommand = new Command(ExecuteConfirmCommand);
    }

    public async void ExecuteGetStandardsCommand()
    {
        // A call that follows a confirm consumes the flag and returns without any request.
        if (InitDownload)
        {
            IsBusy = false;
            InitDownload = false;
            return;
        }

        IsBusy = true;
        await App.ValidateToken();
        var token = App.Token;

        try
        {
            var standards = await ApiSync.GetStandards(token, null);
            Standards.Clear();
            // Sorted by code, then by instrument type name; the null-conditional keeps a standard
            // without a type in the list, sorted as a null name.
            Standards = standards.OrderBy(s => s.Code).ThenBy(s => s.InstrumentType?.Name).ToList();

            if (Standards.Any())
            {
                // Flags the ends of the full list, e.g. with three standards only the first gets
                // IsFirst and only the third gets IsLast.
                Standards.First().IsFirst = true;
                Standards.Last().IsLast = true;
            }

            // A new collection is assigned instead of being filled, so the property change is
            // raised by hand.
            VisibleStandards = new ObservableCollection<Standard>(Standards);
            OnPropertyChanged("VisibleStandards");
        }
        catch (Exception e)
        {
            // A failed request only shows its message; Standards and VisibleStandards keep their
            // previous contents because they are replaced only after the request succeeds.
            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, e.Message, "OK");
        }

        IsBusy = false;
    }

    private async void ExecuteConfirmCommand()
    {
        // Set before anything else so that a later ExecuteGetStandardsCommand call skips its
        // fetch.
        InitDownload = true;
        IsBusy = true;
        var connection = new ApiSync().IsOnline();
        var selectedItems = SelectedItems.Cast<Standard>();
        // Downloads only when something is selected and the API answered OK; otherwise a single
        // alert names the reason: nothing selected, no internet, or API offline.
        if (selectedItems.Any() && connection == EConnection.OK)
        {
            var identifiers = selectedItems.Concat(s => s.Identifier, "::", null, null, true);

            await App.ValidateToken();

            // The download and the database writes run on a worker thread; the refresh message is
            // sent and the page is popped only after they finish.
            await Task.Run(() => DownloadStandards(identifiers));

            MessagingCenter.Send(this, REFRESH, false);
            await ((FlyoutPage)Application.Current.MainPage as MainPage).Detail.Navigation.PopAsync();
        }
        else if (connection == EConnection.OK)
        {
            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectionProblem, "OK");
        }
        else if (connection == EConnection.InternetOffline)
        {
            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ConnectionProblem, "OK");
        }
        else if (connection == EConnection.ApiOffline)
        {
            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
        }

        IsBusy = true;
    }

    private void SearchExecute(string search)
    {
        // Before the first fetch there is nothing to filter.
        if (!Standards.Any())
        {
            return;
        }

        var searchResult = new List<Standard>();

        if (!string.IsNullOrWhiteSpace(search))
        {
            search = search.ToLower();
            // Case-insensitive substring match on code or instrument type name, e.g. "ab" matches
            // code "XAB-1"; the sorted order is kept.
            searchResult = Standards.Where(t => t.Code.ToLower().Contains(search) || t.InstrumentType.Name.ToLower().Contains(search))
                                    .ToList();
        }
        else
        {
            // A blank search shows the whole list; searchResult refers to Standards itself, not a
            // copy.
            searchResult = Standards;
        }

        // The bound collection is changed on the main thread.
        Device.BeginInvokeOnMainThread(() =>
        {
            if (VisibleStandards.Any())
            {
                // Old edge flags are cleared first, since a standard can be an end of one result
                // and sit in the middle of the next.
                VisibleStandards.First().IsFirst = false;
                VisibleStandards.Last().IsLast = false;
            }

            VisibleStandards.Clear();

            // With no matches, VisibleStandards is left empty.
            if (searchResult.Any())
            {
                searchResult.First().IsFirst = true;
                searchResult.Last().IsLast = true;
                VisibleStandards = new ObservableCollection<Standard>(searchResult);
                OnPropertyChanged("VisibleStandards");
            }
        });
    }

    /// <summary>
    /// Downloads the standards with these identifiers (joined by "::") with their types, bands and
    /// units, and stores them; the schedule's visits download theirs the same way.
    /// </summary>
    public static async Task DownloadStandards(string identifiers)
    {
        var standards = await ApiSync.GetStandards(App.Token, identifiers);
        var unitId = App.CurrentUser.UnitId;

        using (var connection = new Database().GetConnection())
        {
            foreach (var standard in standards)
            {
                // Every stored standard and instrument type is stamped with the current user's
                // unit.
                standard.UnitId = unitId;
                // Copies nested identifiers into the link fields and writes each referenced row
                // (instrument type, measurement) before the row that refers to it; InsertOrReplace
                // overwrites rows that were downloaded before.
                standard.InstrumentTypeIdentifier = standard.InstrumentType.Identifier;
                standard.InstrumentType.UnitId = unitId;
                connection.InsertOrReplace(standard.InstrumentType);
                connection.InsertOrReplace(standard);

                foreach (var b in standard.Bands)
                {
                    b.StandardIdentifier = standard.Identifier;
                    b.MeasurementIdentifier = b.Measurement.Identifier;
                    connection.InsertOrReplace(b.Measurement);
                    connection.InsertOrReplace(b);
                }
            }
        }
    }
}
