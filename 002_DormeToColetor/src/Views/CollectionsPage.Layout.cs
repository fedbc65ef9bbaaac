/*
 * Builds the collections page in code: a search bar with a filter button, a wrapping row of
 * removable filter chips, and a pull-to-refresh list under a sync button. Each control binds by
 * path to the view model in the page's BindingContext (SearchText, Filter, VisibleCollections,
 * Selected and the commands). Colors come from application resources read once, when the page is
 * built.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using DormeTo.Coletor.Converters;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.ViewModels;

using DormeTo.Coletor.Model;
using LorleLix.UI.Controls;

using Application = Xamarin.Forms.Application;
using SearchBar = Xamarin.Forms.SearchBar;

namespace DormeTo.Coletor.Views {
	public partial class CollectionsPage : ContentPage {
		#region Variables
		/// <summary>
		/// Both are empty when the page is built and go into Resources by value, so a later change
		/// to these fields is not seen there.
		/// </summary>
		string NotFinish;
		string NotSync;
		SearchBar SearchBar;
		Button BtnFilter;
		CollectionView CollectionView;
		Label LblEmpty;
		Label LblSyncCollections;
		#endregion

		#region Methods
		void OnItemTapped(object sender, EventArgs e) {
			// Only a ListView sender whose selected item is a Collection gets through; any other
			// tap does nothing.
			if(sender is Xamarin.Forms.ListView collections && collections.SelectedItem is Collection item) {
				// Clearing the selection first lets the same item be tapped again, since selecting
				// an already selected item raises no change.
				collections.SelectedItem = null;

				ViewModel.ItemTappedCommand.Execute(item);
			}
		}

		/// <summary>
		/// The list spans both rows of its grid, so the sync button floats over the bottom 80 units
		/// of it.
		/// </summary>
		void InitializeComponent() {
			NotFinish = "";
			NotSync = "";

			Resources = new ResourceDictionary {
				{ "statustoString", new StatusToString() },
				{ "notFinishText", NotFinish },
				{ "notSyncText", NotSync },
				{ "editvisible", new EditStatusVisible() }
			};

			On<iOS>().SetUseSafeArea(true);
			BackgroundColor = GetColor("PageBackgroundColor");

			var filterItem = new ToolbarItem();
			filterItem.SetBinding(MenuItem.CommandProperty, "FilterCommand");
			filterItem.SetDynamicResource(MenuItem.IconImageSourceProperty, "FilterIcon");
			ToolbarItems.Add(filterItem);

			// Search bar and filter button
			SearchBar = new SearchBar {
				BackgroundColor = Color.Transparent,
				CancelButtonColor = GetColor("PrimaryTextColor"),
				Keyboard = Keyboard.Plain,
				PlaceholderColor = GetColor("SecondaryTextColor"),
				TextColor = GetColor("PrimaryTextColor"),
				VerticalOptions = LayoutOptions.Center,
				StyleId = "SearchBar"
			};
			SearchBar.SetBinding(SearchBar.TextProperty, "SearchText");

			BtnFilter = new Button {
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.End,
				Text = "FILTER",
				TextColor = Color.FromRgb(75, 174, 158),
				VerticalOptions = LayoutOptions.Center,
				StyleId = "BtnFilter"
			};
			BtnFilter.SetBinding(Button.CommandProperty, "FilterCommand");
			Grid.SetColumn(BtnFilter, 1);

			var searchGrid = new Grid {
				Padding = new Thickness(8, 0),
				ColumnSpacing = 0,
				RowDefinitions = {
					new RowDefinition { Height = 40 }
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = 80 }
				},
				Children = { SearchBar, BtnFilter }
			};

			// Active filters
			var filters = new FlexLayout {
				Padding = new Thickness(8, 0),
				VerticalOptions = LayoutOptions.Start,
				Wrap = FlexWrap.Wrap,
				Children = {
					CreateFilterChip("Filter.SyncStatusText", "RemoveSyncStatusCommand"),
					CreateFilterChip("Filter.StatusText", "RemoveStatusCommand"),
					CreateFilterChip("Filter.StartDateText", "RemoveStartDateCommand"),
					CreateFilterChip("Filter.EndDateText", "RemoveEndDateCommand")
				}
			};
			filters.SetBinding(IsVisibleProperty, "Filter.HasFilter");

			// Collections list
			LblEmpty = new Label {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				StyleId = "LblEmpty"
			};
			LblEmpty.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

			CollectionView = new CollectionView {
				Margin = new Thickness(0),
				SelectionMode = SelectionMode.Single,
				ItemTemplate = new DataTemplate(LoadDataTemplate),
				EmptyView = new StackLayout {
					Children = { LblEmpty }
				},
				StyleId = "CollectionView"
			};
			CollectionView.SetBinding(ItemsView.ItemsSourceProperty, "VisibleCollections");
			CollectionView.SetBinding(SelectableItemsView.SelectedItemProperty, "Selected", BindingMode.TwoWay);
			CollectionView.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "ItemTappedCommand");
			CollectionView.SetBinding(SelectableItemsView.SelectionChangedCommandParameterProperty, ".");

			var refreshView = new RefreshView {
				Content = CollectionView
			};
			refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing", BindingMode.TwoWay);
			refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "Accent");
			Grid.SetRowSpan(refreshView, 2);

			// Sync button
			var syncIcon = new BMImage {
				Source = "cloud_upload"
			};
			syncIcon.SetValue(BMImage.TintColorProperty, Color.White);

			LblSyncCollections = new Label {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "SYNC COLLECTIONS",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				StyleId = "LblSyncCollections"
			};

			var syncTap = new TapGestureRecognizer();
			syncTap.SetBinding(TapGestureRecognizer.CommandProperty, "SyncCollectionsCommand");

			var syncContent = new StackLayout {
				Padding = 5,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = {
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Orientation = StackOrientation.Horizontal,
						Children = { syncIcon, LblSyncCollections }
					}
				}
			};
			syncContent.GestureRecognizers.Add(syncTap);

			var syncButton = new ShadowFrame {
				Margin = new Thickness(0, 0, 0, 20),
				Padding = 10,
				BackgroundColor = Color.FromRgb(75, 174, 158),
				CornerRadius = 29,
				HasShadow = false,
				HeightRequest = 48,
				HorizontalOptions = LayoutOptions.Center,
				ShadowOpacity = 0.8f,
				ShadowRadius = 3f,
				WidthRequest = 280,
				Content = syncContent
			};
			Grid.SetRow(syncButton, 1);

			var collectionsGrid = new Grid {
				RowDefinitions = {
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = 80 }
				},
				Children = { refreshView, syncButton }
			};

			Content = new StackLayout {
				Padding = new Thickness(0, 8),
				Spacing = 8,
				Children = { searchGrid, filters, collectionsGrid }
			};
		}

		/// <summary>
		/// The chip's label and remove tap bind to paths on the page's BindingContext, so both must
		/// exist on the view model.
		/// </summary>
		Frame CreateFilterChip(string textPath, string removeCommandPath) {
			var text = new Label {
				Margin = new Thickness(8, 0, 0, 0),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = GetColor("PrimaryTextColor"),
				VerticalOptions = LayoutOptions.Center
			};
			text.SetBinding(Label.TextProperty, textPath);

			var remove = new BMImage {
				Margin = new Thickness(0, 0, 8, 0),
				HeightRequest = 24,
				WidthRequest = 24,
				Source = "close_circle"
			};
			remove.SetValue(BMImage.TintColorProperty, Color.FromRgb(112, 112, 112));

			var removeTap = new TapGestureRecognizer();
			// The command path is resolved on the chip's inherited binding context; a path the
			// view model lacks leaves the tap doing nothing.
			removeTap.SetBinding(TapGestureRecognizer.CommandProperty, removeCommandPath);
			remove.GestureRecognizers.Add(removeTap);

			var chip = new Frame {
				Margin = new Thickness(0, 0, 4, 0),
				Padding = new Thickness(2),
				BackgroundColor = Color.FromRgb(208, 228, 224),
				CornerRadius = 16,
				HasShadow = false,
				HeightRequest = 32,
				Content = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					Children = { text, remove }
				}
			};
			// A chip shows only while its bound text is non-empty, so removing a filter hides its
			// chip without rebuilding the layout.
			chip.SetBinding(IsVisibleProperty, new Binding(textPath, converter: new InverseEmptyToBoolConverter()));

			return chip;
		}

		/// <summary>
		/// Throws if the key is missing from the application resources or holds a non-Color value;
		/// the value is read once, so later theme changes are not picked up.
		/// </summary>
		static Color GetColor(string key) => (Color)Application.Current.Resources[key];
		#endregion
	}
}
