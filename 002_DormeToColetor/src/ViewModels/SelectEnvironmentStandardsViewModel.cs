/*
 * Lists the standard bands of the current user's unit so one can be picked, with a text filter
 * over them. The load command reads the bands from the local SQLite database on a background
 * thread into StandardBands, then runs Search on the main thread to build VisibleStandardBands
 * from that master list. Picking an item sends it through MessagingCenter under the message name
 * given to the constructor and closes the page, so a receiver must subscribe with that same
 * string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class SelectEnvironmentStandardsViewModel : BaseViewModel
    {
        private StandardBand selectedItem;
        private List<StandardBand> StandardBands { get; set; }

        public ObservableCollection<StandardBand> VisibleStandardBands { get; set; }

        public ICommand LoadItemsCommand { get; set; }
        public ICommand SelectCommand { get; set; }

        private string searchText;
        private string searchPlaceholder;

        public SelectEnvironmentStandardsViewModel(string type)
        {
            Type = type;
            StandardBands = new List<StandardBand>();
            VisibleStandardBands = new ObservableCollection<StandardBand>();

            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            SelectCommand = new Command(ExecuteSelectCommand);
            PageName = AppResources.Standards;
            SearchPlaceholder = AppResources.Search;
        }

        public StandardBand SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);
                // Every change of the text refilters the master list at once; nothing is reloaded
                // from the database here.
                Search();
            }
        }

        public string SearchPlaceholder
        {
            get => searchPlaceholder;
            set => SetProperty(ref searchPlaceholder, value);
        }

        private string Type;

        private async Task ExecuteLoadItemsCommand()
        {
            // A second load started while one is running is dropped, and finally resets IsBusy
            // even when the load fails.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                StandardBands.Clear();
                await Task.Run(async () =>
                {
                    using (SQLiteConnection conn = new Database().GetConnection())
                    {
                        // The list is replaced rather than appended to, so the Clear above only
                        // shows if this read throws.
                        StandardBands = StandardBand.GetBands(conn, App.CurrentUser.UnitId, null);
                    }
                    // VisibleStandardBands is bound to the list view, so Search runs on the main
                    // thread.
                    await Device.InvokeOnMainThreadAsync(Search);
                }).ConfigureAwait(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteSelectCommand()
        {
            var item = SelectedItem;
            // SelectedItem is sent as it stands, which is null if nothing was selected.
            MessagingCenter.Send(this, Type, item);
            App.PopAsync();
        }

        private void Search()
        {
            VisibleStandardBands.Clear();
            List<StandardBand> results;
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Matching is case-insensitive: a band matches if the text appears in its
                // formatted standard code, its formatted name, or, when it has a Measurement, that
                // measurement's abbreviation or name.
                var query = SearchText.ToLower();
                results = StandardBands.Where(s => s.Standard.CodeFormated.ToLower().Contains(query) || (s.Measurement != null && (s.Measurement.Abbreviation.ToLower().Contains(query) || s.Measurement.Name.ToLower().Contains(query))) || s.NameFormated.ToLower().Contains(query))
                .ToList()
                .OrderBy(sb => sb.Standard.Code)
                .ThenBy(sb => sb.RowIndex)
                .ToList();

                // Flags are reset on every result before the ends are marked, so a band that ended
                // an earlier list loses its flag; with one result that band gets both IsFirst and
                // IsLast.
                if (results.Any())
                {
                    results.ForEach(sr =>
                    {
                        sr.IsLast = false;
                        sr.IsFirst = false;
                    });

                    results.First().IsFirst = true;
                    results.Last().IsLast = true;
                }

                // A new collection is assigned, so PropertyChanged is raised by hand for the bound
                // list.
                VisibleStandardBands = new ObservableCollection<StandardBand>(results);
                OnPropertyChanged(nameof(VisibleStandardBands));
                return;
            }

            // With no search text every band is shown, in the same order and with the same end
            // flags as a filtered result.
            results = StandardBands.OrderBy(sb => sb.Standard.Code)
                .ThenBy(sb => sb.RowIndex)
                .ToList();

            if (results.Any())
            {
                results.ForEach(sr =>
                {
                    sr.IsLast = false;
                    sr.IsFirst = false;
                });

                results.First().IsFirst = true;
                results.Last().IsLast = true;
            }

            VisibleStandardBands = new ObservableCollection<StandardBand>(results);
            OnPropertyChanged(nameof(VisibleStandardBands));
        }
    }
}
