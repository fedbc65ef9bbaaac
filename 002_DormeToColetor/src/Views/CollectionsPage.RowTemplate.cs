/*
 * Builds, in code, the visual tree for one row of the collections list: a vertical stack with a
 * rounded top cap, a horizontal row of bound labels, a thin separator and a rounded bottom cap.
 * The caps and the separator switch on the item's IsFirst and IsLast flags, so the first row shows
 * the top rounding, the last row shows the bottom rounding, and every row but the last ends with a
 * gray line. Labels bind to the row's binding context. Styles and converters come from
 * GetResource, which checks the page's resources before the application's.
 */
using DormeTo.Coletor.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.Views
{
    public partial class CollectionsPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new tree, so every row gets its own controls, and all bindings
        /// resolve against whatever BindingContext that row is given.
        /// </summary>
        private View LoadDataTemplate()
        {
            var mainLayout = new StackLayout
            {
                StyleId = "MainLayout",
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Only three elements are registered in this scope (MainLayout, BoxViewHeader,
            // BoxViewFooter), so FindByName on the root finds only those.
            var nameScope = new NameScope();
            NameScope.SetNameScope(mainLayout, nameScope);
            ((INameScope)nameScope).RegisterName("MainLayout", mainLayout);

            var boxViewHeader = new BoxView
            {
                StyleId = "BoxViewHeader",
                CornerRadius = new CornerRadius(20, 20, 0, 0),
                HeightRequest = 15
            };
            ((INameScope)nameScope).RegisterName("BoxViewHeader", boxViewHeader);
            // A dynamic resource follows later changes to the "BackgroundColor" entry. The styles
            // fetched through GetResource are read only once, when the row is built.
            boxViewHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            boxViewHeader.SetBinding(VisualElement.IsVisibleProperty, "IsFirst");
            mainLayout.Children.Add(boxViewHeader);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            // The row and the content stack use the same dynamic color as the caps, so the caps
            // and the body show as one colored block.
            rowLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(16, 0, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            contentLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            // A 4-unit spacer at the top, matched by the one at the bottom, pads the text inside
            // the colored block.
            contentLayout.Children.Add(new BoxView
            {
                HeightRequest = 4
            });

            var codeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4
            };
            var codeLabel = new Label
            {
                Style = GetResource<Style>("LabelTitle"),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };
            codeLabel.SetBinding(Label.TextProperty, "CodeFormated");
            codeLayout.Children.Add(codeLabel);

            var notSyncLabel = new Label
            {
                Style = GetResource<Style>("LabelTitle"),
                TextColor = Color.Red,
                VerticalTextAlignment = TextAlignment.Center
            };
            // InverseBoolConverter makes this red label appear only when IsSynced is false.
            notSyncLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSynced", converter: new InverseBoolConverter());
            // The path indexes the item's own Resources property, so the text comes from the bound
            // object, not from the page's resource dictionary.
            notSyncLabel.SetBinding(Label.TextProperty, "Resources[LblNotSync]");
            codeLayout.Children.Add(notSyncLabel);
            contentLayout.Children.Add(codeLayout);

            var instrumentLabel = new Label
            {
                Style = GetResource<Style>("LabelTitle")
            };
            // This is a dotted path. If Instrument, OrderService or Customer is null, the binding
            // cannot resolve and the label keeps its default empty text.
            instrumentLabel.SetBinding(Label.TextProperty, "Instrument.CodeFormated");
            contentLayout.Children.Add(instrumentLabel);

            var orderLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var orderLabel = new Label
            {
                Style = GetResource<Style>("LabelSubtitle")
            };
            orderLabel.SetBinding(Label.TextProperty, "Instrument.OrderService.Code");
            orderLayout.Children.Add(orderLabel);
            // The bullet is a literal, not bound, so it stays visible even when the order code or
            // the customer name is empty.
            orderLayout.Children.Add(new Label
            {
                Text = " • "
            });
            var customerLabel = new Label
            {
                Style = GetResource<Style>("LabelSubtitle")
            };
            customerLabel.SetBinding(Label.TextProperty, "Instrument.Customer.Name");
            orderLayout.Children.Add(customerLabel);
            contentLayout.Children.Add(orderLayout);

            var dateLabel = new Label
            {
                Style = GetResource<Style>("LabelDescription")
            };
            dateLabel.SetBinding(Label.TextProperty, "FormatedDate");
            contentLayout.Children.Add(dateLabel);

            var notFinishedLabel = new Label
            {
                Style = GetResource<Style>("LabelDescription"),
                TextColor = Color.Red
            };
            notFinishedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFinished", converter: new InverseBoolConverter());
            notFinishedLabel.SetBinding(Label.TextProperty, "Resources[LblNotFinished]");
            contentLayout.Children.Add(notFinishedLabel);

            var statusLabel = new Label
            {
                Style = GetResource<Style>("LabelDescription"),
                TextColor = Color.Red
            };
            // Both visibility and text come from StatusValidate through the converters keyed
            // "editvisible" and "statustoString". Those keys must exist in the page or application
            // resources, or GetResource fails.
            statusLabel.SetBinding(VisualElement.IsVisibleProperty, "StatusValidate", converter: GetResource<IValueConverter>("editvisible"));
            statusLabel.SetBinding(Label.TextProperty, "StatusValidate", converter: GetResource<IValueConverter>("statustoString"));
            contentLayout.Children.Add(statusLabel);

            contentLayout.Children.Add(new BoxView
            {
                HeightRequest = 4
            });

            rowLayout.Children.Add(contentLayout);
            mainLayout.Children.Add(rowLayout);

            var separator = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The separator is hidden on the last row, where the rounded footer closes the block
            // instead.
            separator.SetBinding(VisualElement.IsVisibleProperty, "IsLast", converter: new InverseBoolConverter());
            mainLayout.Children.Add(separator);

            var boxViewFooter = new BoxView
            {
                StyleId = "BoxViewFooter",
                CornerRadius = new CornerRadius(0, 0, 20, 20),
                HeightRequest = 15
            };
            ((INameScope)nameScope).RegisterName("BoxViewFooter", boxViewFooter);
            boxViewFooter.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            boxViewFooter.SetBinding(VisualElement.IsVisibleProperty, "IsLast");
            mainLayout.Children.Add(boxViewFooter);

            return mainLayout;
        }

        /// <summary>
        /// GetResource looks in the page's Resources first and falls back to
        /// Application.Current.Resources. In both cases the stored object is cast to T, which
        /// throws if its type doesn't match.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            // The application indexer is used without a check, so a key missing from both
            // dictionaries raises an exception.
            return (T)Application.Current.Resources[key];
        }
    }
}
