/*
 * Registers a new supplier for the current unit from a name and a CNPJ typed on a form. Saving
 * rejects an empty name or a name the unit already uses, inserts a locally created supplier,
 * broadcasts it under CHANGE_PICKER and then pops the page.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class SupplierDataViewModel : BaseViewModel
    {
        /// <summary>
        /// Message key; subscribers receive the new Supplier as the argument, with this view model
        /// as the sender.
        /// </summary>
        public const string CHANGE_PICKER = "CHANGE_PICKER";
        private string _name;
        private string _cnpj;

        #region Properties

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Cnpj
        {
            get => _cnpj;
            set => SetProperty(ref _cnpj, value);
        }

        public Command SaveCommand { get; set; }

        #endregion


        public SupplierDataViewModel()
        {
            SaveCommand = new Command(ExecuteSaveCommand);
        }

        private async void ExecuteSaveCommand()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.NameCantBeEmpty, "OK");
                return;
            }

            using (var db = new Database().GetConnection())
            {
                var suppliers = Supplier.GetSuppliers(db, App.CurrentUser.UnitId).ToList();
                // The comparison ignores case, so "Acme" and "ACME" count as the same name, but
                // surrounding spaces are not trimmed.
                if (suppliers.Where(t => t.Name.ToLower() == Name.ToLower()).ToList().Count > 0)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SupplierAlreadyExists, "OK");
                    return;
                }

                var supplier = new Supplier()
                {
                    Identifier = Util.GetIdentifier(),
                    Name = Name,
                    Cnpj = Cnpj,
                    UnitId = App.CurrentUser.UnitId,
                    Unit = App.CurrentUser.Unit,
                    IsChanged = true
                };

                db.Insert(supplier);
                // The message is sent after the insert, so receivers get a supplier that is
                // already saved before the page closes.
                MessagingCenter.Send(this, CHANGE_PICKER, supplier);
            }

            App.PopAsync();
        }
    }
}
