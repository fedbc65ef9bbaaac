using System;
using Xamarin.Forms;

namespace DormeTo.Coletor.Controls
{
    /// <summary>
    /// A DatePicker whose date may be empty: NullableDate null shows a blank field (the format
    /// "''", an empty quoted text), and picking a date sets NullableDate.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
                propertyChanged: NullableDatePropertyChanged);

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        public NullableDatePicker()
        {
            Format = "''";
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }

        static void NullableDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (NullableDatePicker)bindable;
            var date = (DateTime?)newValue;
            if (date.HasValue)
                picker.Date = date.Value;
            picker.Format = date.HasValue ? "d" : "''";
        }
    }
}
