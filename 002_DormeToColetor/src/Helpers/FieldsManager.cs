/*
 * Builds Xamarin.Forms input controls for a Field, one factory per kind of value. Each creates the
 * control, binds one of its properties by name to the matching Field property and sets the Field
 * as BindingContext, so edits flow back into that Field object. The numeric entry goes through
 * NullableDecimalConverter, and the picker takes its items from the Field's semicolon-separated
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Model;
using Xamarin.Forms;

namespace DormeTo.Coletor.Helpers
{
    public class FieldsManager
    {
        public static Entry CreateNumericField(Field field)
        {
            var view = new Entry
            {
                Keyboard = Keyboard.Numeric
            };
            // TwoWay with the converter turns typed text into a nullable decimal and back, so text
            // that cannot be parsed leaves ValueNumeric null.
            view.SetBinding(Entry.TextProperty, nameof(Field.ValueNumeric), BindingMode.TwoWay, new NullableDecimalConverter());
            view.BindingContext = field;
            return view;
        }
        public static Entry CreateTextField(Field field)
        {
            var view = new Entry
            {
                Keyboard = Keyboard.Default
            };
            view.SetBinding(Entry.TextProperty, nameof(Field.ValueText));
            view.BindingContext = field;
            return view;
        }
        public static DatePicker CreateDateField(Field field)
        {
            var view = new DatePicker();
            view.SetBinding(DatePicker.DateProperty, nameof(Field.ValueDate));
            view.BindingContext = field;
            return view;
        }
        public static Picker CreateListField(Field field)
        {
            var view = new Picker();

            // Items is split on ';' with empty pieces dropped, and each piece is then trimmed; for
            // "A; B;;C" the picker shows the placeholder followed by A, B and C.
            List<string> itens = field.AditionalField.Items
                                    .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                    .ToList();

            for (int i = 0; i < itens.Count; i++)
            {
                itens[i] = itens[i].Trim();
            }

            itens.Insert(0, Resources.AppResources.NoItemSelected);

            // A blank ValueItem is overwritten in the Field itself with the placeholder, so the
            // picker starts on index 0.
            if (string.IsNullOrWhiteSpace(field.ValueItem)) { 
                field.ValueItem = Resources.AppResources.NoItemSelected;
            }

            view.ItemsSource = itens;

            view.SetBinding(Picker.SelectedItemProperty, nameof(Field.ValueItem));

            view.BindingContext = field;
            return view;
        }

        public static Label CreateLabelIsRequired(Field field)
        {
            var view = new Label
            {
                TextColor = Color.FromHex("#A94442")
            };

            // This initial false is replaced by the IsEmpty binding once BindingContext is set.
            view.IsVisible = false;
            view.FontSize = 12;
            view.Text = Resources.AppResources.RequiredCannotEmpty;
            view.SetBinding(Label.IsVisibleProperty, nameof(Field.IsEmpty));
            view.BindingContext = field;
            return view;
        }

        public static AngleText CreateAngleField(Field field)
        {
            var view = new AngleText();
            // Binds ValueAngle, the value the required-field checks read, without a converter.
            view.SetBinding(AngleText.ValueProperty, nameof(Field.ValueAngle));
            view.BindingContext = field;
            return view;
        }
    }
}
