/*
 * Collects a name for a new instrument model and the instrument type it belongs to, then stores it
 * as a local database row. The constructor loads the current user's unit instrument types into a
 * bindable list, then points the selected type at the matching list entry. Saving opens its own
 * short-lived connection. It checks the name, inserts the row, broadcasts the new model and then
 * leaves the page.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class InstrumentModelDataViewModel : BaseViewModel
    {
        /// <summary>
        /// MessagingCenter key for the new-model broadcast; a subscriber receives it only if it
        /// uses this key, this sender type and InstrumentModel as the argument type.
        /// </summary>
        public const string CHANGE_PICKER = "CHANGE_PICKER";

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public ObservableCollection<InstrumentType> InstrumentTypes { get; set; }


        private InstrumentType _instrumentType;
        public InstrumentType InstrumentType
        {
            get { return _instrumentType; }
            set { SetProperty(ref _instrumentType, value); }
        }

        public Command SaveCommand { get; set; }

        public InstrumentModelDataViewModel(InstrumentType instrumentType)
        {
            InstrumentType = instrumentType;

            SaveCommand = new Command(ExecuteSaveCommand);

            using (var db = new Database().GetConnection())
            {
                InstrumentTypes = new ObservableCollection<InstrumentType>(InstrumentType.GetInstrumentTypes(db, App.CurrentUser.UnitId, false));
            }
            // Re-selects the passed type by Identifier so the bound value is an item of
            // InstrumentTypes itself; if none was passed or no loaded type matches, InstrumentType
            // becomes null and must be picked before saving.
            InstrumentType = InstrumentTypes.FirstOrDefault(it => it.Identifier == InstrumentType?.Identifier);
        }

        private async void ExecuteSaveCommand()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.NameCantBeEmpty, "OK");
                return;
            }

            if (InstrumentType == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.WarningInstrumentType, "OK");
                return;
            }

            using (var db = new Database().GetConnection())
            {
                // Duplicates are checked only within the selected type and ignore case, so "Abc"
                // against an existing "aBC" compares "abc" to "abc" and is rejected.
                if (InstrumentModel.GetInstrumentModels(db, InstrumentType.Identifier).ToList().Where(t => t.Name.ToLower() == Name.ToLower()).ToList().Count > 0)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.InstrumentModelAlreadyExists, "OK");
                    return;
                }

                var insrtrumentModel = new InstrumentModel
                {
                    Identifier = Util.GetIdentifier(),
                    InstrumentType = InstrumentType,
                    InstrumentTypeIdentifier = InstrumentType.Identifier,
                    Name = Name,
                    IsChanged = true
                };
                db.Insert(insrtrumentModel);

                // Sent after the insert, so subscribers receive a model already saved in the
                // database.
                Xamarin.Forms.MessagingCenter.Send<InstrumentModelDataViewModel, InstrumentModel>(this, CHANGE_PICKER, insrtrumentModel);
            }
            // Reached only after a successful save; the validation failures return early and keep
            // the page open.
            App.PopAsync();
        }
    }
}
