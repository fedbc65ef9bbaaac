/*
 * Stand-in for IntelliAbb.Xamarin.Controls, which no registry serves: the Checkbox that
 * Views/Collections/AsyncedCollection.xaml and SyncedCollection.xaml use, as a plain ContentView.
 * A tap toggles IsChecked (bound two-way), and each change of IsChecked raises IsCheckedChanged.
 * Design, Shape and the colours only describe the drawing, which the headless platform does not do.
 */
using System;
using Xamarin.Forms;

namespace IntelliAbb.Xamarin.Controls
{
    public enum Design
    {
        Unified,
        Native
    }

    public enum Shape
    {
        Circle,
        Rectangle
    }

    public class Checkbox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Checkbox)bindable).IsCheckedChanged?.Invoke(bindable, new TappedEventArgs(newValue)));

        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(Checkbox), Color.Default);

        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(Checkbox), Color.Default);

        public static readonly BindableProperty DesignProperty =
            BindableProperty.Create(nameof(Design), typeof(Design), typeof(Checkbox), Design.Unified);

        public static readonly BindableProperty ShapeProperty =
            BindableProperty.Create(nameof(Shape), typeof(Shape), typeof(Checkbox), Shape.Circle);

        public event EventHandler<TappedEventArgs> IsCheckedChanged;

        public Checkbox()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Design Design
        {
            get { return (Design)GetValue(DesignProperty); }
            set { SetValue(DesignProperty, value); }
        }

        public Shape Shape
        {
            get { return (Shape)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }
    }
}
