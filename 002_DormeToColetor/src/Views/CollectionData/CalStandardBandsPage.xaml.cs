/*
 * Builds the page's view model from the given Collection and makes it the binding context. Each
 * time the page appears it reloads the bands. If any bands exist and no footer is set yet, it puts
 * a tappable red label in the footer of collection that clears the standards.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    public partial class CalStandardBandsPage : ContentPage
    {
        private CalStandardBandsViewModel _viewModel;

        public CalStandardBandsPage(Collection collection)
        {
            InitializeComponent();
            
            _viewModel = new CalStandardBandsViewModel(collection);
            BindingContext = _viewModel;

        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Refresh is awaited first because the footer check below reads Bands.
            await _viewModel.Refresh();

            // The null Footer test stops later appearances from adding a second footer. A null or
            // empty Bands adds no footer.
            if (collection.Footer == null && _viewModel.Bands != null && _viewModel.Bands.Any())
            {
                StackLayout stackFooter = new StackLayout
                {
                    Padding = 16,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Label footerLabel = new Label
                {
                    Text = AppResources.LblClearStandards,
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += TapClear;
                footerLabel.GestureRecognizers.Add(tap);

                stackFooter.Children.Add(footerLabel);
                collection.Footer = stackFooter;
            }
        }
        /// <summary>
        /// Handles a tap on the footer label by running the view model's clear-standard command.
        /// </summary>
        private async void TapClear(object sender, EventArgs e)
        {

            await _viewModel.ExecuteClearStandardCommand();

        }
    }
}
