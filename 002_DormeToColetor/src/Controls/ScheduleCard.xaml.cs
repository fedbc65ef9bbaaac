/*
 * Fills a card with one schedule as seen on one given day. The constructor sets the named XAML
 * controls from the schedule, colours the priority bar and formats the time range against that
 * day. Both the show-more button and a tap on the card raise ShowDetails.
 */
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleCard : ContentView 
    {
        public Schedule Schedule { get; set; }
        public DateTime Date { get; set; }
        public event EventHandler ShowDetails;

        public ScheduleCard (Schedule schedule, DateTime date)
        {
            // Must run before anything else, because it creates btnShowMore, lblName and the other
            // named controls used below.
            InitializeComponent ();
            Schedule = schedule;
            Date = date;

            btnShowMore.Text = AppResources.ShowMore;
            lblName.Text = Schedule.Name;

            lblDescription.Text = Schedule.Description;
            if (String.IsNullOrWhiteSpace(Schedule.Description))
                lblDescription.IsVisible = false;

            // This grey stays when the priority is none of High, Medium or Low.
            var color = "#D7D7D7";
            if (Schedule.Priority == EPriority.High) color = "#DC4A4A";
            if (Schedule.Priority == EPriority.Medium) color = "#DFD931";
            if (Schedule.Priority == EPriority.Low) color = "#59B368";

            bxPriority.Color = Color.FromHex(color);

            lblCustomer.Text = Schedule.Customer?.Name;

            var formatedTime = "";
            // A schedule from 10:00 on day 1 to 18:00 on day 2 shows "10:00 ~" on day 1 and "~
            // 18:00" on day 2. On a single day it shows "10:00 - 18:00".
            if (Schedule.BeginDate.Date < Date.Date && Schedule.EndDate.Date > Date.Date)
                lblDate.Text = AppResources.AllDay;
            else
            {
                formatedTime += Schedule.BeginDate.Date == Date.Date ? Schedule.BeginDate.ToString("HH:mm") : "~";
                formatedTime += Schedule.BeginDate.Date == Schedule.EndDate.Date ? " - " : " ";
                formatedTime += Schedule.EndDate.Date == Date.Date ? Schedule.EndDate.ToString("HH:mm") : "~";
                lblDate.Text = formatedTime;
            }

            btnShowMore.Clicked += ShowMoreClicked;
        }


        private void ShowMoreClicked(object sender, EventArgs e)
        {
            // The sender is the Schedule, not the card.
            ShowDetails?.Invoke(Schedule, new EventArgs());
        }

        private void StlScheduleClicked(object sender, EventArgs e)
        {
            ShowDetails?.Invoke(Schedule, new EventArgs());
        }

    }
}
