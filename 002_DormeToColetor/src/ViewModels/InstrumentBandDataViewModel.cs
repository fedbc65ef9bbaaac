/*
 * Backs a form that adds or edits one InstrumentBand inside a list owned by the caller. The
 * constructor loads every measurement unit from the database synchronously. When the given band
 * has no Identifier, it swaps that band for a new blank one. The unit is picked on SelectItemPage;
 * InitializeAsync reads the returned "SelectedItemId", applies it to the band and clears the
 * navigation parameters. Saving checks name and unit, then either appends the band with a new
 * Identifier or replaces the list entry that shares its Identifier, and pops the page.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class InstrumentBandDataViewModel : BaseViewModel, IInitialize
    {
        #region Properties
        private INavigationService _navigationService { get; set; }

        public ObservableRangeCollection<MeasurementUnit> Units { get; set; }
        /// <summary>
        /// The caller's list reference; saving changes that list directly.
        /// </summary>
        private List<InstrumentBand> InstrumentBands { get; set; }

        private InstrumentBand _band;
        public InstrumentBand Band
        {
            get => _band;
            set => SetProperty(ref _band, value);
        }

        public ICommand SaveBandCommand { get; }
        public ICommand SelectUnitCommand { get; set; }
        #endregion

        #region Construtor
        public InstrumentBandDataViewModel(List<InstrumentBand> instrumentBands, InstrumentBand band, INavigationService navigationService)
        {
            InstrumentBands = instrumentBands;
            _navigationService = navigationService;

            SaveBandCommand = new Command(ExecuteSaveBandCommand);
            SelectUnitCommand = new Command(ExecuteSelectUnit);

            Units = new ObservableRangeCollection<MeasurementUnit>();
            Band = band;

            // Runs in the constructor so Units is filled before InitializeAsync looks up a
            // returned unit.
            LoadData();
        }
        #endregion

        public async Task InitializeAsync()
        {
            await GetParameters();
        }

        async Task GetParameters()
        {
            //para receber o retorno da tela de seleção de itens:
            var parameters = _navigationService.GetParameters();
            string selectedItemId = parameters.ContainsKey("SelectedItemId") ? parameters["SelectedItemId"] as string : null;

            SetValue(selectedItemId);
            // Cleared so that a later InitializeAsync does not apply the same choice again.
            _navigationService.SetParameters(null);
        }

        void SetValue(string selectedItemId)
        {
            if (string.IsNullOrWhiteSpace(selectedItemId))
                return;

            Band.MeasurementUnitIdentifier = selectedItemId;
            // An identifier with no matching unit still sets MeasurementUnitIdentifier but leaves
            // MeasurementUnit null.
            Band.MeasurementUnit = Units.FirstOrDefault(u => u.Identifier == selectedItemId);
        }

        async void ExecuteSelectUnit()
        {
            var parameters = new Dictionary<string, object>
            {
                { "SelectedItemId", Band.MeasurementUnitIdentifier },
                { "OptionsType", "MeasuresUnits" },
                { "ListItems", Units },
            };

            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        void ExecuteSaveBandCommand()
        {
            if (IsInvalid())
            {
                // The alert is not awaited; the method returns at once without saving.
                Application.Current.MainPage.DisplayAlert(AppResources.Attention,
                    AppResources.BandValuesProblem,
                    AppResources.Close);
                return;
            }

            if (string.IsNullOrEmpty(Band.Identifier))
            {
                Band.Identifier = Util.GetIdentifier();
                Band.MeasurementUnit = string.IsNullOrEmpty(Band.MeasurementUnitIdentifier) ? null : Band.MeasurementUnit;
                // RowIndex is the zero-based position the band takes: with three bands already in
                // the list, it gets 3.
                Band.RowIndex = InstrumentBands.Count;
                this.InstrumentBands.Add(Band);
            }
            else
            {
                // Relies on a band with the same Identifier being in the list. This IndexOf is the
                // predicate overload from Xamarin.Forms.Internals.
                int index = InstrumentBands.IndexOf(b => b.Identifier == Band.Identifier);
                InstrumentBands[index] = Band;
            }

            App.PopAsync();
        }

        bool IsInvalid()
        {
            // A band needs a non-empty Name and a unit identifier. A whitespace-only Name passes,
            // but a whitespace-only unit identifier fails.
            return string.IsNullOrEmpty(Band.Name) || string.IsNullOrWhiteSpace(Band.MeasurementUnitIdentifier);
        }

        void LoadData()
        {
            using (var conn = new Database().GetConnection())
            {
                if (Units.Any()) Units.Clear();

                var measureUnits = conn.Table<MeasurementUnit>().Select(u => u).ToList();
                Units.AddRange(measureUnits, NotifyCollectionChangedAction.Add);

                // A band that already has an Identifier is being edited and is kept. Otherwise
                // even a band passed in by the caller is replaced with a new one whose range runs
                // from 0 to 0.
                if (!string.IsNullOrWhiteSpace(Band.Identifier)) return;

                Band = new InstrumentBand
                {
                    MinValue = 0,
                    MaxValue = 0,
                    MeasurementUnit = null
                };

            }
        }
    }
}
