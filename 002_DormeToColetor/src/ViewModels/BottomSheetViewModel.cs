/*
 * Holds the data for a popup bottom sheet: a title, the options to list, whether any option shows
 * an icon, and a height of 65 per option. Choosing an item closes the topmost popup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DormeTo.Coletor.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class BottomSheetViewModel : BaseViewModel
    {
        private int _height;
        private bool _iconSpace;

        public ObservableCollection<BottomSheetItem> Options { get; set; }
        public object ExtraParams { get; set; }

        public int Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }
        public bool IconSpace
        {
            get => _iconSpace;
            set => SetProperty(ref _iconSpace, value);
        }

        public BottomSheetViewModel(string title, List<BottomSheetItem> options)
        {
            Options = new ObservableCollection<BottomSheetItem>();

            PageName = title;

            foreach (var option in options)
            {
                // IconSpace turns true once any option has a non-blank icon, and it is never set
                // back to false here.
                if (!string.IsNullOrWhiteSpace(option.Icon))
                    IconSpace = true;
                Options.Add(option);
            }
            // For example, three options give a Height of 195.
            Height = Options.Count * 65;
        }

        /// <summary>
        /// Pops the topmost popup page from the main page's navigation.
        /// </summary>
        public async Task SelectItem(BottomSheetItem item)
        {
            await Application.Current.MainPage.Navigation.PopPopupAsync();
        }
    }

    public class BottomSheetItem
    {
        public string Icon { get; set; }
        public string Name { get; set; }
    }
}
