/*
 * Backs a weekly schedule screen. It keeps a Sunday-to-Saturday window, fills seven ScheduleDay
 * entries from schedules in the local database, and moves the window one week at a time through
 * two commands. When a move leaves the span around today, that week is first fetched through
 * ApiSync and saved locally. ReloadSchedule refetches the span around today, guarded by
 * IsDownloading, and shows an alert when offline or when the fetch fails. Each rebuild ends with a
 * "RELOAD_ITEMS" message so the view can redraw. GetScheduleCards then renders one day into a
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class ScheduleViewModel : BaseViewModel
    {
        /// <summary>
        /// Both week commands shift StartDate and EndDate together by 7 days, so the window always
        /// stays seven days long.
        /// </summary>
        public Command NextWeekCommand { get; set; }
        public Command PreviousWeekCommand { get; set; }
        /// <summary>
        /// Set once in the constructor from DateTime.Now, so it keeps the time of day. ScheduleDay
        /// reads DateTime.Today on its own instead.
        /// </summary>
        public DateTime Today { get; set; }

        private DateTime startDate;
        /// <summary>
        /// Inherits the time of day from Today, which is why every comparison below goes through
        /// .Date.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set => SetProperty(ref startDate, value);
        }
        private DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set => SetProperty(ref endDate, value);
        }
        private bool _isDownloading;
        /// <summary>
        /// Paired with IsNotDownloading for binding. ReloadSchedule sets both together; the week
        /// commands set only this one.
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set => SetProperty(ref _isDownloading, value);
        }

        private bool _isNotDownloading;
        public bool IsNotDownloading
        {
            get { return _isNotDownloading; }
            set => SetProperty(ref _isNotDownloading, value);
        }
        private string dateFormated;
        /// <summary>
        /// WeekDateFormat receives StartDate as argument 0 and EndDate as argument 1.
        /// </summary>
        public string DateFormated
        {
            get { return dateFormated; }
            set => SetProperty(ref dateFormated, value);
        }

        /// <summary>
        /// Cleared and refilled in place by SetDateDay, so bindings keep the same collection
        /// instance.
        /// </summary>
        public ObservableCollection<ScheduleDay> WeekDays { get; set; }

        /// <summary>
        /// WeekDays must exist before SetDates runs, because SetDates ends in SetDateDay, which
        /// fills it.
        /// </summary>
        public ScheduleViewModel()
        {
            Today = DateTime.Now;
            WeekDays = new ObservableCollection<ScheduleDay>();
            NextWeekCommand = new Command(ExecuteNextWeekCommand);
            PreviousWeekCommand = new Command(ExecutePreviousWeekCommand);

            SetDates(Today);

            IsDownloading = false;
            IsNotDownloading = !IsDownloading;
        }

        /// <summary>
        /// The window and label change before the await, so the header updates at once. When
        /// offline, or after a caught fetch or save error, the week is still built from whatever is
        /// stored locally. Example with day offsets from today (a Wednesday, week -3..+3): two
        /// presses give 11..17, which needs no fetch. A third press gives 18..24, and 24 &gt; 21,
        /// so that week is downloaded.
        /// </summary>
        private async void ExecuteNextWeekCommand()
        {
            StartDate = StartDate.AddDays(7);
            EndDate = EndDate.AddDays(7);
            DateFormated = string.Format(AppResources.WeekDateFormat, StartDate, EndDate);

            // Only weeks ending more than 21 days ahead, past the downloaded window, are fetched
            // from the server. Nearer weeks are read from the local store alone.
            if (EndDate.Date > (DateTime.Now.AddDays(21)).Date)
            {
                IsDownloading = true;

                if (TestConnection())
                {
                    try
                    {
                        // The second date is passed as null. The backing field holds the same
                        // value as StartDate.
                        List<Schedule> list = await ApiSync.GetSchedule(App.Token, startDate, null);

                        // A single connection serves every save and is disposed by the using
                        // block.
                        using (var conn = new Database().GetConnection())
                        {
                            foreach (Schedule i in list)
                            {
                                i.SaveSchedule(conn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }

                // Reached after success, after a caught error, and when offline, so the busy flag
                // does not stay set.
                IsDownloading = false;
            }

            SetDateDay();
        }

        /// <summary>
        /// Example with the same offsets: one press from the current week gives -10..-4. Since -10
        /// &lt; -7, even the first backward step triggers a fetch.
        /// </summary>
        private async void ExecutePreviousWeekCommand()
        {
            StartDate = StartDate.AddDays(-7);
            EndDate = EndDate.AddDays(-7);
            DateFormated = string.Format(AppResources.WeekDateFormat, StartDate, EndDate);

            // Only weeks starting more than 7 days back, before the downloaded window, are
            // fetched. This mirrors the forward threshold in ExecuteNextWeekCommand.
            if (StartDate.Date < (DateTime.Now.AddDays(-7).Date))
            {
                IsDownloading = true;

                if (TestConnection())
                {
                    try
                    {
                        List<Schedule> list = await ApiSync.GetSchedule(App.Token, startDate, null);

                        using (var conn = new Database().GetConnection())
                        {
                            foreach (Schedule i in list)
                            {
                                i.SaveSchedule(conn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }

                IsDownloading = false;
            }

            SetDateDay();
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0. For a Wednesday (3), StartDate is date-3, a Sunday, and
        /// EndDate is date+3, a Saturday.
        /// </summary>
        private void SetDates(DateTime date)
        {
            int diaSemanaAtual = (int)date.DayOfWeek;

            StartDate = date.AddDays(0 - diaSemanaAtual);
            EndDate = date.AddDays(6 - diaSemanaAtual);
            DateFormated = string.Format(AppResources.WeekDateFormat, StartDate, EndDate);

            SetDateDay();
        }

        /// <summary>
        /// Reads the week from local storage only, rebuilds WeekDays as seven consecutive days from
        /// StartDate, and then notifies the view.
        /// </summary>
        private void SetDateDay()
        {
            List<Schedule> list = new List<Schedule>();

            using (var conn = new Database().GetConnection())
            {
                // The query range is padded by 15 days on each side. The per-day filters below
                // keep only the entries whose span covers each day.
                list = Schedule.GetScheduleByDate(conn, StartDate.AddDays(-15), EndDate.AddDays(15));
            }

            List<Schedule> result;

            WeekDays.Clear();
            DateTime date = StartDate;
            // An entry appears on every date from BeginDate's date through EndDate's date,
            // inclusive. Sorting uses the starting hour only, so entries at 9:10 and 9:45 are tied
            // and ordered by Name. ToList runs the query immediately, so the lambda reads date
            // before it is reassigned.
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            // The same block repeats for each following day, seven in total, ending on the
            // Saturday that matches EndDate.
            date = date.AddDays(1);
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            date = date.AddDays(1);
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            date = date.AddDays(1);
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            date = date.AddDays(1);
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            date = date.AddDays(1);
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            date = date.AddDays(1);
            result = list.Where(s => s.BeginDate.Date <= date.Date && date.Date <= s.EndDate.Date).OrderBy(s => s.BeginDate.Hour).ThenBy(s => s.Name).ToList();
            WeekDays.Add(new ScheduleDay()
            {
                Date = date,
                Schedules = new ObservableCollection<Schedule>(result)
            });

            // Sent only after all seven days are in place, so a subscriber never sees a partial
            // week.
            MessagingCenter.Send(this, "RELOAD_ITEMS");
        }

        /// <summary>
        /// Any EConnection value other than the two offline states counts as reachable.
        /// </summary>
        public bool TestConnection()
        {
            ApiSync sync = new ApiSync();
            EConnection connection = sync.IsOnline();

            if (connection == EConnection.InternetOffline || connection == EConnection.ApiOffline)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns at once while a download is running, which blocks overlapping reloads. The
        /// fetched span, 7 days back to 21 days ahead, matches the thresholds the week commands use
        /// to decide when to download.
        /// </summary>
        public async void ReloadSchedule()
        {
            if (IsDownloading)
            {
                return;
            }

            IsDownloading = true;
            IsNotDownloading = !IsDownloading;

            ApiSync sync = new ApiSync();
            var connection = sync.IsOnline();

            // Each offline branch resets both flags before returning, so the screen leaves its
            // busy state.
            if (connection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ConnectionProblem, AppResources.Close);

                IsDownloading = false;
                IsNotDownloading = !IsDownloading;

                return;
            }
            else if (connection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, AppResources.Close);

                IsDownloading = false;
                IsNotDownloading = !IsDownloading;

                return;
            }

            List<Schedule> list = null;
            try
            {
                // Any exception is recorded and leaves list null, which takes the GeneralError
                // branch below.
                list = await ApiSync.GetSchedule(App.Token, DateTime.Today.AddDays(-7), DateTime.Today.AddDays(21));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // An empty list counts as success: nothing is saved, but the week is still rebuilt.
            if (list != null)
            {
                var count = 0;

                using (var conn = new Database().GetConnection())
                {
                    foreach (Schedule i in list)
                    {
                        i.SaveSchedule(conn);
                        count++;
                    }
                }

                // SetDateDay already sends RELOAD_ITEMS, so on this path subscribers receive it
                // twice.
                SetDateDay();
                MessagingCenter.Send(this, "RELOAD_ITEMS");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.GeneralError, AppResources.Close);
            }

            IsDownloading = false;
            IsNotDownloading = !IsDownloading;
        }

        /// <summary>
        /// Appends to layout without clearing it, so the caller must empty the layout before
        /// reusing it. A day with no schedules gets a single centred placeholder label instead of
        /// cards.
        /// </summary>
        public void GetScheduleCards(ScheduleDay day, Xamarin.Forms.StackLayout layout)
        {
            if (day.Schedules.Count > 0)
            {
                foreach (Schedule schedule in day.Schedules)
                {
                    var card = new Controls.ScheduleCard(schedule, day.Date);
                    // Each card's ShowDetails event is routed to this view model's handler, which
                    // opens the detail page.
                    card.ShowDetails += ShowDetails;
                    layout.Children.Add(card);
                }
            }
            else
            {
                var label = new Label
                {
                    Text = AppResources.NothingScheduled,
                    FontSize = 20,
                    TextColor = Color.FromHex("#B0B0B0"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                layout.Children.Add(label);
            }

            layout.ForceLayout();
        }

        /// <summary>
        /// The cast expects ScheduleCard to raise ShowDetails with the Schedule itself as sender.
        /// Navigation is pushed onto the Detail page of the app's MainPage.
        /// </summary>
        private async void ShowDetails(object sender, EventArgs e)
        {
            Schedule schedule = (sender as Schedule);

            await (Xamarin.Forms.Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new ScheduleDetailPage(schedule));
        }
    }

    /// <summary>
    /// Holds one day of the week view: its date, the schedules covering it, and display values
    /// derived from the date.
    /// </summary>
    public class ScheduleDay : Model.Base
    {
        private DateTime date;
        public DateTime Date
        {
            get { return date; }
            // Raises change notices for the properties derived from Date. DayOfWeekName is not
            // among them.
            set
            {
                SetProperty(ref date, value);
                OnPropertyChanged("IsToday");
                OnPropertyChanged("TextColor");
                OnPropertyChanged("NothingScheduled");
            }
        }
        public bool IsToday
        {
            get
            {
                // Compared against DateTime.Today each time it is read, so it can change after
                // midnight without any notification.
                return Date.Date == DateTime.Today;
            }
        }

        public string TextColor
        {
            get
            {
                // The highlight colour marks today; every other date uses the grey value.
                if (Date.Date == DateTime.Today)
                {
                    return "#009CEB";
                }
                else
                {
                    return "#707070";
                }
            }
        }

        public string DayOfWeekName
        {
            get
            {
                // "ddd" gives the current culture's abbreviated day name. The first letter is
                // uppercased because some cultures return it lowercase, for example "seg" becomes
                // "Seg".
                string day = Date.ToString("ddd");

                return $"{char.ToUpper(day[0])}{day.Substring(1)}";
            }
        }
        public string NothingScheduledText
        {
            get
            {
                return AppResources.NothingScheduled;
            }
        }
        public bool NothingScheduled
        {
            get
            {
                // True for an empty collection. Because Schedules has a public setter, replacing
                // it does not raise a change notice for this property.
                return Schedules.Count == 0;
            }
        }
        public ObservableCollection<Schedule> Schedules { get; set; }

        /// <summary>
        /// Starts with an empty collection, so NothingScheduled is true until schedules are
        /// supplied.
        /// </summary>
        public ScheduleDay()
        {
            Schedules = new ObservableCollection<Schedule>();
        }
    }
}
