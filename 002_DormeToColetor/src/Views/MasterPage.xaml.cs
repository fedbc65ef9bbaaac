/*
 * Builds the side menu page: a view model made from the current user becomes the binding context,
 * and the user's name, role and, when present, unit are shown as white labels in a stack inside
 * the card layout. The preferences handler closes the menu, then opens the preferences page unless
 * it is already the current detail page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using DormeTo.Coletor.ViewModels;
using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Exposes the XAML-named list to code outside the page.
        /// </summary>
        public ListView ListView { get { return listView; } }

        public MasterViewModel ViewModel { get; set; }
        public MasterPage()
        {
            // Must run first, because it creates the XAML-named elements such as lytCard and
            // btnChangeUser that the rest of the constructor uses.
            InitializeComponent();
            Title = AppResources.Menu;
            ViewModel = new MasterViewModel(App.CurrentUser);
            // XAML bindings on this page resolve against this view model.
            BindingContext = ViewModel;
            // The -170 top margin pulls the stack upward within the card. The label insertions
            // below take the first child whose exact type is StackLayout, so they land in the
            // first such child lytCard holds.
            lytCard.Children.Add(new StackLayout
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, -170, 0, 0)
            });
         
            (lytCard.Children.First(v => v.GetType() == typeof(StackLayout)) as StackLayout).Children.Add(new Label()
            {
                Text = ViewModel.UserName,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            });


            (lytCard.Children.First(v => v.GetType() == typeof(StackLayout)) as StackLayout).Children.Add(new Label()
            {
                Text = ViewModel.RoleName,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            });

            // Name and role labels are always added; the unit label only when UnitName has visible
            // text.
            if (!string.IsNullOrWhiteSpace(ViewModel.UnitName))
            {
                (lytCard.Children.First(v => v.GetType() == typeof(StackLayout)) as StackLayout).Children.Add(new Label()
                {
                    Text = ViewModel.UnitName,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14
                });
            }
            btnChangeUser.Text = AppResources.ChangeUser;
        }

        async void Preferences_ClickedAsync(object sender, EventArgs e)
        {
            (Application.Current.MainPage as MainPage).IsPresented = false;
            // Returning here keeps a second preferences page from being stacked on top of an open
            // one.
            if ((((Application.Current.MainPage as MainPage).Detail as NavigationPage).CurrentPage is PreferencesPage))
                return;

            await App.PushAsync(new PreferencesPage());
        }
    }
}
