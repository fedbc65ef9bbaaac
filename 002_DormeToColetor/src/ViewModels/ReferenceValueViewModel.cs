/*
 * Edits one reference-value row of a calibration register table, treating a row with a blank
 * Identifier as new. Saving a new row assigns an identifier and adds it to Table.Rows. Every save
 * sends an "UPDATE" message from this view model and then pops the page; this class itself writes
 * nothing to the database.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using SQLite;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class ReferenceValueViewModel : BaseViewModel
    {
        private string _referenceTitle;
        public string ReferenceTitle { get => _referenceTitle; set => SetProperty(ref _referenceTitle, value, nameof(ReferenceTitle)); }

        private CalRegTable _table;
        public CalRegTable Table { get => _table; set => SetProperty(ref _table, value, nameof(Table)); }

        private CalRegRow _row;
        public CalRegRow Row { get => _row; set => SetProperty(ref _row, value, nameof(Row)); }

        public ICommand SaveCommand { get; set; }

        public ReferenceValueViewModel(CalRegRow row, CalRegTable table) : base()
        {
            Table = table;
            Row = row;
            // For a new row the title and label are generic. For an existing row the label
            // includes the current value, for example "<label>: 12.5".
            if (string.IsNullOrWhiteSpace(Row.Identifier))
            {
                PageName = AppResources.TitleNewReferenceValue;
                ReferenceTitle = AppResources.LblReferenceValue;
            }
            else
            {
                PageName = AppResources.TitleEditReferenceValue;
                ReferenceTitle = $"{AppResources.LblCurrentReferenceValue}: {Row.ReferenceValue}";
            }

            SaveCommand = new Command(ExecuteSaveCommand);
        }

        private void ExecuteSaveCommand()
        {
            // The identifier is assigned only while it is blank, so saving an already-identified
            // row never adds it to Table.Rows a second time.
            if (string.IsNullOrWhiteSpace(Row.Identifier))
            {
                Row.Identifier = Util.GetIdentifier();
                // Adiciona na lista em memoria.
                Table.Rows.Add(Row);
            }
            // Atualiza a lista.
            MessagingCenter.Send(this, "UPDATE");
            // The message is sent before the pop, and PopAsync is not awaited.
            App.PopAsync();
        }

      


    }
}
