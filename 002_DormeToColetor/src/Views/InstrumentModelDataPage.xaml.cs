/*
 * Lets the user view and change the instrument type of an instrument model. The constructor builds
 * a view model from the given type and binds the page to it. A tap opens a searchable popup
 * listing the view model's instrument types. The chosen item's identifier is then matched back to
 * an instrument type on the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.ObjectModel;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Controls;
using System.Linq;
using Rg.Plugins.Popup.Extensions;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstrumentModelDataPage : ContentPage
    {
        private ViewModels.InstrumentModelDataViewModel ViewModel;
        public InstrumentModelDataPage(Model.InstrumentType instrumentType)
        {
            // Must run first, so the named labels exist before their text is set.
            InitializeComponent();
            this.ViewModel = new ViewModels.InstrumentModelDataViewModel(instrumentType);
            this.BindingContext = this.ViewModel;
            this.Title = DormeTo.Coletor.Resources.AppResources.InstrumentModelData;
            this.lblInstrumentType.Text = DormeTo.Coletor.Resources.AppResources.InstrumentType;
            this.lblName.Text = DormeTo.Coletor.Resources.AppResources.Name;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ObservableCollection<PopupItem> instrumentTypeList = new ObservableCollection<PopupItem>();
            foreach (InstrumentType instrumentType in this.ViewModel.InstrumentTypes)
            {
                // Copying the identifier lets the selection handler find the matching instrument
                // type again.
                instrumentTypeList.Add(new PopupItem()
                {
                    Text = instrumentType.Name,
                    Identifier = instrumentType.Identifier
                });
            }
            SearchPicker popup = new SearchPicker(instrumentTypeList, false, null, null);
            popup.SelectionChanged += PopupInstrumentType_SelectionChanged;
            this.Navigation.PushPopupAsync(popup);
        }

        void PopupInstrumentType_SelectionChanged(object sender, EventArgs e)
        {
            // The sender here is the chosen PopupItem, not the picker.
            string itemIdentifier = (sender as PopupItem).Identifier;
            // If several types share an identifier, the first one wins; if none match, the view
            // model's type becomes null.
            InstrumentType instrumentType = this.ViewModel.InstrumentTypes.FirstOrDefault(it => it.Identifier == itemIdentifier);
            this.ViewModel.InstrumentType = instrumentType;
        }
    }
}
