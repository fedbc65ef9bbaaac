/*
 * Shows one instrument's data by binding the page to a view model built from the given instrument.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;

namespace DormeTo.Coletor.Views
{
    public partial class ShowInstrumentDataPage : ContentPage
    {
        public ShowInstrumentDataPage(Instrument instrument)
        {
            InitializeComponent();

            this.BindingContext = new ShowInstrumentDataViewModel(instrument);
        }
    }
}
