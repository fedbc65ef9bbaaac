/*
 * Lets the user edit a signed angle as separate degree, minute and second entries, and exposes it
 * as a two-way bindable decimal Value in decimal degrees. Any change to Value reaches
 * OnPropertyChanged, which uses SetText to split it into the three texts. Per-keystroke filters
 * revert invalid input. Only when an entry loses focus does Fill parse all three texts and write
 * the combined decimal back to Value, which then redraws the entries in normalized form. Writing
 * the texts never calls Fill, so SetText does not feed back into Value.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DormeTo.Coletor.Model;

namespace DormeTo.Coletor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AngleText : ContentView
    {
		/// <summary>
		/// The default binding mode is two-way, so values computed by Fill flow back to the bound
		/// source.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(decimal?), typeof(AngleText), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ValuePropertyChanged);

		static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var ele = ((AngleText)bindable);
			ele.Value = newValue == null ? (decimal?)null : Convert.ToDecimal(newValue);
		}
		#region Properties
		public decimal? Value
		{
			get { return (decimal?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public RegColumn Column { get; set; }
		#endregion

		#region Constructors
		public AngleText()
        {
            this.InitializeComponent();

			this.txtAngle.TextChanged += TxtAngle_TextChanged;
			this.txtAngle.Unfocused += TxtAngle_Unfocused;
			this.txtMinute.TextChanged += TxtMinute_TextChanged;
			this.txtMinute.Unfocused += TxtMinute_Unfocused;

			this.txtSeconds.TextChanged += TxtSecounds_TextChanged;
			this.txtSeconds.Unfocused += TxtSeconds_Unfocused;
		}
		#endregion

		#region Overrides
		protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			
			if (propertyName == ValueProperty.PropertyName)
			{
				// Runs on every Value change, including the ones Fill makes, so the entries always
				// show what Value holds.
				SetText(Value);
			}

			if (propertyName == BackgroundColorProperty.PropertyName)
			{
				// Copies the control's background to each entry so the whole control shows one
				// color.
				this.txtAngle.BackgroundColor = this.BackgroundColor;
				this.txtMinute.BackgroundColor = this.BackgroundColor;
				this.txtSeconds.BackgroundColor = this.BackgroundColor;
			}
		}
		#endregion

		/// <summary>
		/// The three unfocus handlers all call Fill, so Value changes only when the user leaves an
		/// entry, not on each keystroke.
		/// </summary>
		private void TxtSeconds_Unfocused(object sender, FocusEventArgs e)
		{
			Fill();
		}

		private void TxtMinute_Unfocused(object sender, FocusEventArgs e)
		{
			Fill();
		}

		private void TxtAngle_Unfocused(object sender, FocusEventArgs e)
		{
			Fill();
		}

		private void TxtSecounds_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.txtSeconds.Text = GetValidTextValue(this.txtSeconds.Text, e.OldTextValue);
		}

		private void TxtAngle_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Whole degrees only, with a leading minus for the sign; anything else reverts to the
			// previous text.
			if (!string.IsNullOrWhiteSpace(e.NewTextValue) && e.NewTextValue.Trim() != "-" && !int.TryParse(e.NewTextValue, out _))
				this.txtAngle.Text = e.OldTextValue;
		}

		private void TxtMinute_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.txtMinute.Text = GetValidTextValue(this.txtMinute.Text, e.OldTextValue);
		}

		/// <summary>
		/// Shared filter for minutes and seconds. It strips minus signs, commas and dots so only an
		/// unsigned whole number remains, then reverts to the previous text if the number exceeds
		/// 59. Empty text passes through unchanged.
		/// </summary>
		private string GetValidTextValue(string textValue, string oldValue)
		{
			if (textValue.Contains("-") || textValue.Contains(",") || textValue.Contains("."))
			{
				textValue = textValue.Replace("-", "").Replace(",", "").Replace(".", "");
			}

			if (!string.IsNullOrWhiteSpace(textValue) && Convert.ToInt32(textValue) > 59)
			{
				textValue = oldValue;
			}

			return textValue;
		}

		/// <summary>
		/// Converts unsigned degrees, minutes and seconds to decimal degrees, carrying a 60 in
		/// seconds or minutes up one place first. For example, 10, 30, 36 gives 10 + 30/60 +
		/// 36/3600 = 10.51.
		/// </summary>
		private double AngleToDedimal(object hours, object minutes, object seconds)
		{
			var sHours = Convert.ToInt32(hours);
			var nMinutes = Convert.ToInt32(minutes);
			var nSeconds = Convert.ToInt32(seconds);

			//se passado dos 60 segundos soma um minuto
			if (nSeconds >= 60)
			{
				nMinutes++;
				nSeconds = nSeconds - 60;
			}

			//se passado dos 60 minutos soma uma hora
			if (nMinutes >= 60)
			{
				sHours++;
				nMinutes = nMinutes - 60;
			}

			return (sHours + (Convert.ToDouble(nMinutes) / 60) + (Convert.ToDouble(nSeconds) / 60 / 60));

		}

		private void Fill()
		{

			//zera o valor quando todos os campos estão em branco
			if (string.IsNullOrWhiteSpace(this.txtAngle.Text)
				&& string.IsNullOrWhiteSpace(this.txtMinute.Text)
				&& string.IsNullOrWhiteSpace(this.txtSeconds.Text))
			{
				Value = 0;
			}


			// The sign comes from the degree text, and the magnitude is built from absolute
			// values, so minutes and seconds add to it before negation: -10° 30' gives -10.5, not
			// -9.5. A degree text of "-0" still yields a negative value for angles under one
			// degree.
			var negative = !string.IsNullOrWhiteSpace(this.txtAngle.Text) && this.txtAngle.Text.Trim().StartsWith("-");
			// A lone minus counts as 0 degrees.
			int.TryParse(this.txtAngle.Text, out var hours);
			var minutes = !string.IsNullOrWhiteSpace(this.txtMinute.Text) ? Convert.ToInt32(this.txtMinute.Text) : 0;
			var seconds = !string.IsNullOrWhiteSpace(this.txtSeconds.Text) ? Convert.ToInt32(this.txtSeconds.Text) : 0;
			hours = Math.Abs(hours);

			//se passado dos 60 segundos soma um minuto
			if (seconds >= 60)
			{
				minutes++;
				seconds = seconds - 60;
			}

			//se passado dos 60 minutos soma uma hora
			if (minutes >= 60)
			{
				hours++;
				minutes = minutes - 60;
			}

			var result = (decimal)AngleToDedimal(hours, minutes, seconds);
			Value = negative ? -result : result;

		}


		private void SetText(decimal? value)
		{
			
			// A null Value is shown as zero in all three entries.
			if (value == null)
			{
				this.txtAngle.Text = "0";
				this.txtMinute.Text = "0";
				this.txtSeconds.Text = "0";

				return;
			}

			// Only the degree text carries the sign, matching what Fill reads back. For example,
			// -0.5 is shown as "-0", 30, 0.
			var signal = value >= 0;
			value = Math.Abs((decimal)value);

			decimal Hours = Math.Floor((decimal)value);
			// Minutes are rounded to two places before flooring, so a value a hair under a whole
			// minute counts as that minute. For 10.99999 the raw 59.9994 rounds to 60.00; a 60 in
			// minutes or seconds is carried over, giving 11° 0' 0".
			decimal Minutes = Math.Floor(Math.Round((((decimal)value - Hours) * 60), 2));
			// Seconds are the remainder after whole degrees and minutes, rounded to whole seconds.
			// Tracing 10.51: 10 degrees, minutes floor(30.6) = 30, seconds (10.51 − 10 − 0.5) ×
			// 3600 = 36.
			decimal Seconds = Math.Round(((decimal)value - Hours - (Minutes / 60)) * 60 * 60);

			if (Seconds >= 60)
			{
				Minutes++;
				Seconds = Seconds - 60;
			}

			if (Minutes >= 60)
			{
				Hours++;
				Minutes = Minutes - 60;
			}

			this.txtAngle.Text = (signal ? null : "-") + Convert.ToString(Hours);
			this.txtMinute.Text = Convert.ToString(Minutes);
			this.txtSeconds.Text = Convert.ToString(Seconds);
		}
	}
}
