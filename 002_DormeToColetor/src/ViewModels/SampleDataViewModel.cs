/*
 * Backs the screen for creating or editing one instrument record (called a sample here) and saves
 * it to the local database. The constructor loads the lookup lists for the current user's unit. A
 * blank Identifier marks a new record, which gets default values; otherwise the saved row is
 * reloaded and its related objects are matched by identifier. The constructor then builds the
 * additional-field controls into the StackLayout the view passes in. The save command validates in
 * a fixed order and sends CHANGE_TAB so the view can switch to the tab holding the problem. When
 * every check passes it writes the record and its fields, recounts the service order's samples,
 * sends "UPDATE" and pops the page.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Keeps every member through the Xamarin linker, since bindings reach these properties only by
    /// name.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SampleDataViewModel : BaseViewModel
    {
        private Instrument _sample;
        public Instrument Sample
        {
            get { return _sample; }
            set { SetProperty(ref _sample, value); }
        }

        /// <summary>
        /// Sent with a tab index: 0 for code or service-order errors, 2 for missing required
        /// additional fields.
        /// </summary>
        public const string CHANGE_TAB = "CHANGE_TAB";

        private string _code;
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        private bool _isNew;
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }


        /// <summary>
        /// Filled in the constructor. The CHANGE_PICKER handler later replaces SampleClasses with a
        /// new instance instead of refilling the existing one.
        /// </summary>
        public ObservableCollection<InstrumentType> SampleClasses { get; set; }
        public ObservableCollection<Sector> Sectors { get; set; }
        public ObservableCollection<ServiceOrder> ServiceOrders { get; set; }
        public ObservableCollection<State> States { get; set; }
        public ObservableCollection<City> Cities { get; set; }
        public ObservableCollection<Neighborhood> Neighborhoods { get; set; }

        /// <summary>
        /// LoadAditionalFields clears and rebuilds this container's children each time it runs.
        /// </summary>
        public StackLayout StlAditionalFields { get; set; }

        private bool _hasNoAditionalFields;
        public bool HasNoAditionalFields
        {
            get { return _hasNoAditionalFields; }
            set { SetProperty(ref _hasNoAditionalFields, value); }
        }

        private string _colorDisabled;
        public string ColorDisabled
        {
            get { return _colorDisabled; }
            set { SetProperty(ref _colorDisabled, value); }
        }

        /// <summary>
        /// Goes true the first time LoadAditionalFields gets a class whose identifier differs from
        /// the stored InstrumentTypeIdentifier. Nothing here resets it, so every later load also
        /// clears Sample.Fields.
        /// </summary>
        public bool SampleClassChanged { get; set; }
        public InstrumentType SampleClassSelected { get; internal set; }

        public Command SaveCommand { get; set; }

        private DateTime? _collectionDate;
        public DateTime? CollectionDate
        {
            get { return _collectionDate; }
            set { SetProperty(ref _collectionDate, value); }
        }

        /// <summary>
        /// Holds the time of day apart from CollectionDate; ExecuteSaveCommand adds the two
        /// together.
        /// </summary>
        private TimeSpan _collectionTime;
        public TimeSpan CollectionTime
        {
            get { return _collectionTime; }
            set { SetProperty(ref _collectionTime, value); }
        }

        /// <summary>
        /// Needs a non-null sample and App.CurrentUser to be set, because both are read before any
        /// check.
        /// </summary>
        public SampleDataViewModel(Instrument sample, StackLayout stlAditionalFields)
        {
            StlAditionalFields = stlAditionalFields;

            SaveCommand = new Command(ExecuteSaveCommand);

            SampleClassSelected = new InstrumentType();

            Sample = sample;
            // Splits the stored timestamp into a date and an hour-and-minute time and drops the
            // seconds, so 14:37:52 comes back as 14:37:00 after a save.
            if (Sample.CollectDate.HasValue)
            {
                CollectionDate = Sample.CollectDate.Value.Date;
                CollectionTime = new TimeSpan(Sample.CollectDate.Value.Hour, Sample.CollectDate.Value.Minute, 0);
            }
            else
            {
                // With no stored date the time starts at zero, so a date picked later saves as
                // midnight unless a time is also picked.
                CollectionTime = new TimeSpan();
            }

            using (var conn = new Database()
                .GetConnection())
            {
                SampleClasses = new ObservableCollection<InstrumentType>(InstrumentType.GetInstrumentTypes(conn, App.CurrentUser.UnitId, true));
                Sectors = new ObservableCollection<Sector>(Sector.GetSectors(conn, App.CurrentUser.UnitId));
                ServiceOrders = new ObservableCollection<ServiceOrder>(ServiceOrder.GetServiceOrders(conn, App.CurrentUser.UnitId));
                States = new ObservableCollection<State>(State.GetStates(conn));
                Cities = new ObservableCollection<City>(City.GetCities(conn));
                Neighborhoods = new ObservableCollection<Neighborhood>(Neighborhood.GetNeighborhoods(conn));

                Sample = sample;

                // A blank Identifier means a new record. It gets a generated identifier and the
                // first entry of each list as its default, which is null when that list is empty.
                if (String.IsNullOrWhiteSpace(Sample.Identifier))
                {
                    IsNew = true;
                    // Black for a new record and light grey for an existing one; the view reads
                    // this through binding.
                    ColorDisabled = "#000000";

                    Sample.UnitId = App.CurrentUser.UnitId;
                    Sample.Identifier = Util.GetIdentifier();
                    Sample.InstrumentType = SampleClasses.FirstOrDefault();
                    this.SampleClassSelected = Sample.InstrumentType;
                    Sample.CurrentSector = Sectors.FirstOrDefault();

                    // A preset service-order identifier is matched exactly. If nothing matches,
                    // OrderService stays null and the save stops with the ServiceOrderNeeded
                    // alert.
                    if (!string.IsNullOrWhiteSpace(Sample.ServiceOrderIdentifier))
                    {
                        Sample.OrderService = ServiceOrders.FirstOrDefault(s => s.Identifier == this.Sample.ServiceOrderIdentifier);
                    }
                    else
                    {
                        Sample.OrderService = ServiceOrders.FirstOrDefault();
                    }

                    Sample.Fields = new List<Field>();
                }
                else
                {
                    IsNew = false;
                    ColorDisabled = "#ccc";

                    // Replaces the passed object with the row stored under the same key. Each
                    // related object is then matched by its stored identifier and is null if it is
                    // not in the lists.
                    Sample = conn.Get<Instrument>(Sample.Identifier);
                    Sample.InstrumentType = SampleClasses.FirstOrDefault(it => it.Identifier == Sample.InstrumentTypeIdentifier);
                    this.SampleClassSelected = Sample.InstrumentType;
                    Sample.CurrentSector = Sectors.FirstOrDefault(s => s.Identifier == Sample.CurrentSectorIdentifier);
                    Sample.OrderService = ServiceOrders.FirstOrDefault(s => s.Identifier == Sample.ServiceOrderIdentifier);
                    Sample.Fields = Field.GetFields(conn, Sample.Identifier);
                }
            }

            // When InstrumentModelDataViewModel sends CHANGE_PICKER, the types are reloaded and
            // the current type is looked up again by identifier. This makes Sample.InstrumentType
            // point at an object from the new list.
            MessagingCenter.Subscribe<InstrumentModelDataViewModel, InstrumentModel>(this, "CHANGE_PICKER", (s, e) =>
            {
                SampleClasses.Clear();
                using (var connection = new Database().GetConnection())
                {
                    SampleClasses = new ObservableCollection<InstrumentType>(InstrumentType.GetInstrumentTypes(connection, App.CurrentUser.UnitId, true));
                }

                Sample.InstrumentType = this.SampleClasses.FirstOrDefault(it => it.Identifier == Sample.InstrumentType?.Identifier);
            });

            HasNoAditionalFields = false;

            // For an existing record the class matches the stored identifier, so any saved field
            // values are kept and shown.
            LoadAditionalFields(Sample.InstrumentType);
        }

        public void ExecuteSaveCommand()
        {
            if (CollectionDate != null)
            {
                // Adds the picked time as minutes to midnight of the picked date; for example,
                // 09:30 adds 570 minutes.
                Sample.CollectDate = ((DateTime)CollectionDate).Date.AddMinutes(CollectionTime.TotalMinutes);
            }
            else
            {
                Sample.CollectDate = null;
            }

            // Checks run in this order and stop at the first failure: empty code, missing service
            // order, then a duplicate code.
            if (string.IsNullOrWhiteSpace(Sample.Code))
            {
                Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.CodeCannotBeEmpty, "OK");
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            if (Sample.OrderService == null)
            {
                Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceOrderNeeded, "OK");
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            // The code must be unique only among records of the service order's customer.
            if (!ValidateCode(Sample.OrderService.CustomerIdentifier))
            {
                Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.InvalidCode, "OK");
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            // No alert here: ValidateAditionalFields sets IsEmpty on each required field, and the
            // view switches to tab 2.
            if (!ValidateAditionalFields())
            {
                MessagingCenter.Send(this, CHANGE_TAB, 2);
                return;
            }

            // Copies the identifiers of the related objects into the stored columns; CurrentSector
            // and InstrumentType must not be null at this point. The record's field rows are then
            // all deleted and the current list inserted, so fields dropped after a class change
            // leave no rows behind.
            using (var conn = new Database().GetConnection())
            {
                Sample.IsChanged = true;
                Sample.InstrumentTypeIdentifier = Sample.InstrumentType.Identifier;
                Sample.ServiceOrderIdentifier = Sample.OrderService.Identifier;
                Sample.CustomerIdentifier = Sample.OrderService.CustomerIdentifier;
                Sample.CurrentSectorIdentifier = Sample.CurrentSector.Identifier;
                conn.InsertOrReplace(Sample);
                conn.Execute("delete from fields where FkIdentifier=?", Sample.Identifier);

                // Runs after the record is written, so the count includes this record when it is a
                // sample. Removed rows and non-sample rows are not counted.
                var serviceOrder = conn.Table<ServiceOrder>().FirstOrDefault(so => so.Identifier == Sample.ServiceOrderIdentifier);
                var totalSamples = conn.Table<Instrument>().Count(s => s.ServiceOrderIdentifier == serviceOrder.Identifier &&
                                                              s.IsSample && !s.Removed);
                serviceOrder.TotalSamples = totalSamples;
                conn.Update(serviceOrder);


                conn.InsertAll(Sample.Fields, true);
            }

            // Lets subscribers refresh their lists before the page is popped.
            MessagingCenter.Send(this, "UPDATE");

            App.PopAsync();
        }

        /// <summary>
        /// Compares codes without regard to case, among records of the same customer that are not
        /// removed, leaving out this record. For example, "ab1" clashes with a saved "AB1". Any
        /// match returns false.
        /// </summary>
        private bool ValidateCode(string customerIdentifier)
        {
            List<Instrument> list;
            using (var conn = new Database().GetConnection())
            {
                list = conn.Table<Instrument>()
                    .Where(i => i.Code.ToLower() == Sample.Code.ToLower() &&
                                i.CustomerIdentifier == customerIdentifier &&
                               !i.Removed &&
                                i.Identifier != Sample.Identifier
                          ).ToList();

            }

            if (list.Count > 0)
            {
                return false;
            }

            return true;
        }

        private bool ValidateAditionalFields()
        {
            // Only required fields are checked. With none, the method passes without setting any
            // IsEmpty flag.
            var fieldsRequired = Sample.Fields.Where(f => f.AditionalField.IsRequired).ToList(); ;

            if (fieldsRequired.Count == 0)
                return true;

            // Every required field gets its IsEmpty flag set before the result is worked out, so
            // the view can mark all missing values at once. A list field also counts as empty
            // while it shows the NoItemSelected placeholder. Types with no branch of their own are
            // checked by their text value.
            foreach (var field in fieldsRequired)
            {
                if (field.AditionalField.FieldType == EFieldType.Angle)
                    field.IsEmpty = field.ValueAngle == null;
                else if (field.AditionalField.FieldType == EFieldType.Date)
                    field.IsEmpty = field.ValueDate == null;
                else if (field.AditionalField.FieldType == EFieldType.List)
                    field.IsEmpty = string.IsNullOrWhiteSpace(field.ValueItem) || field.ValueItem == AppResources.NoItemSelected;
                else if (field.AditionalField.FieldType == EFieldType.Numeric)
                    field.IsEmpty = field.ValueNumeric == null;
                else
                    field.IsEmpty = string.IsNullOrWhiteSpace(field.ValueText);
            }

            var hasError = fieldsRequired.Any(f => f.IsEmpty);

            return !hasError;
        }

        public void LoadAditionalFields(InstrumentType sampleClass)
        {
            // Compares against the stored class identifier, not the class shown before, so
            // changing away and back again still counts as a change.
            if (SampleClassChanged == false && sampleClass.Identifier != Sample.InstrumentTypeIdentifier)
            {
                SampleClassChanged = true;
            }

            if (SampleClassChanged) { Sample.Fields.Clear(); }

            StlAditionalFields.Children.Clear();

            var aditionalFields = new List<AditionalField>();

            using (var conn = new Database().GetConnection())
            {
                aditionalFields = AditionalField.GetAditionalFields(conn, sampleClass.Identifier);
            }

            HasNoAditionalFields = aditionalFields.Count == 0;
            // Goes through the definitions in Sequence order. An existing Field with the same
            // definition identifier is reused, so entered values survive. Otherwise a new one is
            // created, tied to this record's Identifier and added to Sample.Fields.
            foreach (var aditionalField in aditionalFields.OrderBy(af => af.Sequence))
            {
                var field = Sample.Fields.FirstOrDefault(f => f.AditionalFieldIdentifier == aditionalField.Identifier);
                if (field == null)
                {
                    field = aditionalField.GetField();
                    field.FkIdentifier = Sample.Identifier;
                    Sample.Fields.Add(field);
                }

                // Links the definition to the field because validation and the FieldsManager
                // builders read its type, name and IsRequired flag.
                field.AditionalField = aditionalField;

                // Each field gets a bold label, then its input control, then a required marker
                // when needed. The "LabelData" style must exist in the application resources.
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    Text = field.AditionalField.Name,
                    Style = (Style)Application.Current.Resources["LabelData"]
                };
                StlAditionalFields.Children.Add(label);

                // A field type without a case here gets only its label and no input control.
                switch (field.AditionalField.FieldType)
                {
                    case EFieldType.Numeric:
                        StlAditionalFields.Children.Add(FieldsManager.CreateNumericField(field));
                        break;
                    case EFieldType.Angle:
                        StlAditionalFields.Children.Add(FieldsManager.CreateAngleField(field));
                        break;
                    case EFieldType.Text:
                        StlAditionalFields.Children.Add(FieldsManager.CreateTextField(field));
                        break;
                    case EFieldType.Date:
                        StlAditionalFields.Children.Add(FieldsManager.CreateDateField(field));
                        break;
                    case EFieldType.List:
                        StlAditionalFields.Children.Add(FieldsManager.CreateListField(field));
                        break;
                }

                if (field.AditionalField.IsRequired)
                {
                    StlAditionalFields.Children.Add(FieldsManager.CreateLabelIsRequired(field));
                }
            }
        }
    }
}
