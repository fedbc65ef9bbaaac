/*
 * Lets the user move a collection's calibration tables from the instrument it currently references
 * to the instrument named by its validate identifier, then saves that switch. Construction loads
 * the collection and both instruments from SQLite. It then starts a band check that may assign the
 * target's single band to every table, or move the current instrument's bands onto the target.
 * Tapping a table opens a picker of the target's bands and writes the choice into that table.
 * Saving refuses while any table still points at a band of the current instrument; otherwise it
 * repoints the collection, flags the old instrument removed and persists everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using DormeTo.Coletor.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DormeTo.Coletor.Controls;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using DormeTo.Coletor.Db;
using Xamarin.CommunityToolkit.ObjectModel;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Stops the linker from stripping members that are reached through data binding.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ReviseInstrumentBandsViewModel : BaseViewModel
    {
        Model.Collection _collection;
        /// <summary>
        /// Instrument the collection currently references; the ERP one below is the target picked
        /// by the collection's validate identifier, and it takes this one's place on save.
        /// </summary>
        Model.Instrument _actualInstrumet;
        Model.Instrument _erpInstrument;

        ObservableCollection<CalRegTable> _tables;

        /// <summary>
        /// Rebuilt from _collection.Tables after every band change. The new instance raises a
        /// property change so bound lists redraw, while its items are the same table objects that
        /// the save writes.
        /// </summary>
        public ObservableCollection<CalRegTable> Tables
        {
            get { return _tables; }
            set { SetProperty(ref _tables, value); }
        }

        public ObservableCollection<InstrumentTypeParameter> Parameters { get; set; }

        public Command SaveCommand { get; set; }

        CalRegTable _tableSelected;

        public CalRegTable TableSelected
        {
            get { return _tableSelected; }
            // Setting a table runs SelectCommand. Resetting to null after a choice clears the list
            // selection without running it again, so the same row can be tapped again.
            set 
            {
                SetProperty(ref _tableSelected, value);
                if (_tableSelected != null)
                {
                    SelectCommand.Execute(_tableSelected);
                }
                
            }
        }

        public Command<CalRegTable> SelectCommand { get; set; }


        /// <summary>
        /// LoadData must run first because IsOneBand reads _erpInstrument. IsOneBand is not
        /// awaited, so the constructor returns at its first prompt.
        /// </summary>
        public ReviseInstrumentBandsViewModel(Model.Collection collection)
        {
            PageName = DormeTo.Coletor.Resources.AppResources.ActionReview;
            LoadData(collection);
            IsOneBand();
            SaveCommand = new Command(SaveExecute);
            SelectCommand = new Command<CalRegTable>(ExecuteSelectCommand);
        }

        /// <summary>
        /// With several target bands, each becomes a picker item keyed by its identifier. The
        /// answer arrives in Page_SelectionIndexChanged, which relies on TableSelected still
        /// holding the tapped table.
        /// </summary>
        async void ExecuteSelectCommand(CalRegTable table)
        {
            if(_erpInstrument.InstrumentBands.Count() > 1)
            {
                ObservableCollection<PopupItem> items = new ObservableCollection<PopupItem>();
                _erpInstrument.InstrumentBands.ForEach(ib =>
                {
                    PopupItem item = new PopupItem()
                        {
                            Identifier = ib.Identifier,
                            Text = ib.NameFormated
                        };
                    items.Add(item);
                });

                PopUpPicker popupPicker = new PopUpPicker(items, DormeTo.Coletor.Resources.AppResources.SelectBand);
                popupPicker.SelectionIndexChanged += Page_SelectionIndexChanged;
                await (Application.Current.MainPage as MainPage).Detail.Navigation.PushPopupAsync(popupPicker);
            }else
            {
                // With no back-office band there is nothing to assign, so no prompt is shown.
                if(_erpInstrument.InstrumentBands.Count() == 1 && await Application.Current.MainPage.DisplayAlert(DormeTo.Coletor.Resources.AppResources.Attention,DormeTo.Coletor.Resources.AppResources.OneBandERP, DormeTo.Coletor.Resources.AppResources.Yes, DormeTo.Coletor.Resources.AppResources.No))
                {
                    SwichOneBandsinTables();
                }
                // Cleared here because the picker branch clears it only once a band has been
                // chosen.
                TableSelected = null;
            }

           
            
        }

        /// <summary>
        /// The picker passes the chosen band identifier as sender. The tapped table is found in
        /// _collection.Tables by identifier and gets the matching target band and its identifier,
        /// and Tables is then rebuilt to show it; for example, choosing band B on table T1 sets
        /// T1.BandIdentifier to B.
        /// </summary>
        void Page_SelectionIndexChanged(object sender, EventArgs e)
        {
            string identifier = sender as string;
            _collection.Tables.FirstOrDefault(av => av.Identifier == TableSelected.Identifier).Band = _erpInstrument.InstrumentBands.FirstOrDefault(i => i.Identifier == identifier);
            _collection.Tables.FirstOrDefault(av => av.Identifier == TableSelected.Identifier).BandIdentifier = _collection.Tables.FirstOrDefault(av => av.Identifier == TableSelected.Identifier)?.Band.Identifier;
            Tables = new ObservableCollection<CalRegTable>(_collection.Tables);
            TableSelected = null;
        }

        /// <summary>
        /// Order matters: confirm, validate, repoint the collection and mark the old instrument
        /// removed in memory, then write both instruments, the collection and each table over one
        /// connection before leaving. Navigation back happens only when the main page is a
        /// MainPage.
        /// </summary>
        async void SaveExecute(object obj)
        {
            if (await Application.Current.MainPage.DisplayAlert(DormeTo.Coletor.Resources.AppResources.Save, DormeTo.Coletor.Resources.AppResources.SaveBandsMessage, DormeTo.Coletor.Resources.AppResources.Yes, DormeTo.Coletor.Resources.AppResources.No))
            {
                if (IsValid())
                {
                    _collection.InstrumentIdentifier = _erpInstrument.Identifier;
                    _collection.Instrument = _erpInstrument;
                    _collection.StatusValidate = Enums.EStatusColectValidate.OK;
                    _actualInstrumet.Removed = true;
                    using (SQLiteConnection conn = new Database().GetConnection())
                    {
                        conn.Update(_actualInstrumet);
                        conn.Update(_erpInstrument);
                        conn.Update(_collection);
                        _collection.Tables.ForEach(av => { conn.Update(av); });
                    }
                    MainPage mainPage = Application.Current.MainPage as MainPage;
                    if (mainPage != null)
                    {
                        await mainPage.Detail.Navigation.PopAsync();
                    }

                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(DormeTo.Coletor.Resources.AppResources.Attention, DormeTo.Coletor.Resources.AppResources.AnyTable, DormeTo.Coletor.Resources.AppResources.Ok);
                }
            }

        }

        /// <summary>
        /// A table fails while its BandIdentifier matches any band of the current instrument.
        /// Example: with current bands A and B, tables on A and C give false, and tables on C and D
        /// give true. Once SwitchBandsToErpInstrument has emptied the current list, every table
        /// passes.
        /// </summary>
        bool IsValid()
        {
            var valid = true;

            _collection.Tables.ForEach(av =>
            {
                if (_actualInstrumet.InstrumentBands.Any(b => b.Identifier == av.BandIdentifier))
                {
                    valid = false;
                }
            });
            return valid;
        }

        void LoadData(Model.Collection collection)
        {
            using (SQLiteConnection conn = new Database().GetConnection())
            {
                _collection = Model.Collection.GetCollection(conn, collection.Identifier);
                // Both instruments are picked by identifier from this one list, which is filtered
                // by the user's unit and the collection's service order.
                List<Instrument> instruments = Instrument.GetInstruments(conn, App.CurrentUser.UnitId, _collection.ServiceOrderIdentifier, false);
                _actualInstrumet = instruments.FirstOrDefault(i => i.Identifier == _collection.InstrumentIdentifier);
                _erpInstrument = instruments.FirstOrDefault(i => i.Identifier == _collection.InstrumentIdentifierValidate);
                // The target inherits sector, change flag and collections from the current
                // instrument so that it can replace it.
                _erpInstrument.CurrentSector = _actualInstrumet.CurrentSector;
                _erpInstrument.CurrentSectorIdentifier = _actualInstrumet.CurrentSectorIdentifier;
                _erpInstrument.IsChanged = _actualInstrumet.IsChanged;
                _erpInstrument.Collections = _actualInstrumet.Collections;
            }
            Tables = new ObservableCollection<CalRegTable>(_collection.Tables);
        }

        /// <summary>
        /// Carrega por padrão todos os instrumentos que exigem somente uma banda
        /// </summary>
        async Task IsOneBand()
        {

            // A single target band can be applied to every table at once, after confirmation.
            if (_erpInstrument.InstrumentBands.Count() == 1)
            {
                if (await Application.Current.MainPage.DisplayAlert(DormeTo.Coletor.Resources.AppResources.Attention, DormeTo.Coletor.Resources.AppResources.OneBandERP, DormeTo.Coletor.Resources.AppResources.Yes, DormeTo.Coletor.Resources.AppResources.No))
                {
                    SwichOneBandsinTables();
                }
            }
            // With no target bands, the user may move the current instrument's bands onto the
            // target instead.
            if (_erpInstrument.InstrumentBands == null || !_erpInstrument.InstrumentBands.Any())
            {
                if (await Application.Current.MainPage.DisplayAlert(DormeTo.Coletor.Resources.AppResources.Attention, DormeTo.Coletor.Resources.AppResources.EmptyBandERP, DormeTo.Coletor.Resources.AppResources.Yes, DormeTo.Coletor.Resources.AppResources.No))
                {
                    SwitchBandsToErpInstrument();
                }
            }
        }

        /// <summary>
        /// Reparents each current band by rewriting its instrument identifier, appends it to the
        /// target's list and writes it at once. Afterwards the current instrument holds an empty
        /// list and both instruments are flagged changed. Nothing is flagged when the current
        /// instrument has no bands.
        /// </summary>
        void SwitchBandsToErpInstrument()
        {
            if (!_actualInstrumet.InstrumentBands.Any()) return;
            using (SQLiteConnection conn = new Database().GetConnection())
            {
                _actualInstrumet.InstrumentBands.ForEach(i =>
                {
                    i.InstrumentIdentifier = _erpInstrument.Identifier;
                    _erpInstrument.InstrumentBands.Add(i);
                    conn.Update(i);
                });
            }
            _actualInstrumet.IsChanged = true;
            _actualInstrumet.InstrumentBands = new ObservableRangeCollection<InstrumentBand>();
            _erpInstrument.IsChanged = true;
        }

        /// <summary>
        /// Writes the target's first band and its identifier into every table. Both callers invoke
        /// it only when that list holds exactly one band.
        /// </summary>
        void SwichOneBandsinTables()
        {
            _collection.Tables.ForEach(t =>
            {
                t.BandIdentifier = _erpInstrument.InstrumentBands.FirstOrDefault()?.Identifier;
                t.Band = _erpInstrument.InstrumentBands.FirstOrDefault();
            });
            Tables = new ObservableCollection<CalRegTable>(_collection.Tables);
        }

    }
}
