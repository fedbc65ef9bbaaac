namespace DormeTo.Coletor.Resources
{
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal partial class AppResources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("DormeTo.Coletor.Resources.AppResources", typeof(AppResources).Assembly);
				}
				return resourceMan;
			}
		}

		public static readonly string ActionAddInstruments = AppResources.ResourceManager.GetString("ActionAddInstruments", AppResources.resourceCulture);

		public static readonly string ActionClientData = AppResources.ResourceManager.GetString("ActionClientData", AppResources.resourceCulture);

		public static readonly string ActionCollection = AppResources.ResourceManager.GetString("ActionCollection", AppResources.resourceCulture);

		public static readonly string ActionContinueCal = AppResources.ResourceManager.GetString("ActionContinueCal", AppResources.resourceCulture);

		public static readonly string ActionDownloadInstruments = AppResources.ResourceManager.GetString("ActionDownloadInstruments", AppResources.resourceCulture);

		public static readonly string ActionDownloadServiceOrder = AppResources.ResourceManager.GetString("ActionDownloadServiceOrder", AppResources.resourceCulture);

		public static readonly string ActionEdit = AppResources.ResourceManager.GetString("ActionEdit", AppResources.resourceCulture);

		public static readonly string ActionEditBand = AppResources.ResourceManager.GetString("ActionEditBand", AppResources.resourceCulture);

		public static readonly string ActionEditInstrument = AppResources.ResourceManager.GetString("ActionEditInstrument", AppResources.resourceCulture);

		public static readonly string ActionFinishCal = AppResources.ResourceManager.GetString("ActionFinishCal", AppResources.resourceCulture);

		public static readonly string ActionHide = AppResources.ResourceManager.GetString("ActionHide", AppResources.resourceCulture);

		public static readonly string ActionImportWithQRCode = AppResources.ResourceManager.GetString("ActionImportWithQRCode", AppResources.resourceCulture);

		public static readonly string ActionKeep = AppResources.ResourceManager.GetString("ActionKeep", AppResources.resourceCulture);

		public static readonly string ActionNotNow = AppResources.ResourceManager.GetString("ActionNotNow", AppResources.resourceCulture);

		public static readonly string ActionRegisterNew = AppResources.ResourceManager.GetString("ActionRegisterNew", AppResources.resourceCulture);

		public static readonly string ActionRemove = AppResources.ResourceManager.GetString("ActionRemove", AppResources.resourceCulture);

		public static readonly string ActionRemoveBand = AppResources.ResourceManager.GetString("ActionRemoveBand", AppResources.resourceCulture);

		public static readonly string ActionRemoveOs = AppResources.ResourceManager.GetString("ActionRemoveOs", AppResources.resourceCulture);

		public static readonly string ActionRemoveStandard = AppResources.ResourceManager.GetString("ActionRemoveStandard", AppResources.resourceCulture);

		public static readonly string ActionResync = AppResources.ResourceManager.GetString("ActionResync", AppResources.resourceCulture);

		public static readonly string ActionReview = AppResources.ResourceManager.GetString("ActionReview", AppResources.resourceCulture);

		public static readonly string ActionReviewInstrument = AppResources.ResourceManager.GetString("ActionReviewInstrument", AppResources.resourceCulture);

		public static readonly string ActionSearchInList = AppResources.ResourceManager.GetString("ActionSearchInList", AppResources.resourceCulture);

		public static readonly string ActionSelectionStandard = AppResources.ResourceManager.GetString("ActionSelectionStandard", AppResources.resourceCulture);

		public static readonly string ActionSelectionStandardBand = AppResources.ResourceManager.GetString("ActionSelectionStandardBand", AppResources.resourceCulture);

		public static readonly string ActionSync = AppResources.ResourceManager.GetString("ActionSync", AppResources.resourceCulture);

		public static readonly string ActionUpdate = AppResources.ResourceManager.GetString("ActionUpdate", AppResources.resourceCulture);

		public static readonly string ActionViewInstruments = AppResources.ResourceManager.GetString("ActionViewInstruments", AppResources.resourceCulture);

		public static readonly string AddBand = AppResources.ResourceManager.GetString("AddBand", AppResources.resourceCulture);

		public static readonly string AddNewPoint = AppResources.ResourceManager.GetString("AddNewPoint", AppResources.resourceCulture);

		public static readonly string AddSample = AppResources.ResourceManager.GetString("AddSample", AppResources.resourceCulture);

		public static readonly string AddTables = AppResources.ResourceManager.GetString("AddTables", AppResources.resourceCulture);

		public static readonly string Address = AppResources.ResourceManager.GetString("Address", AppResources.resourceCulture);

		public static readonly string AditionalFields = AppResources.ResourceManager.GetString("AditionalFields", AppResources.resourceCulture);

		public static readonly string All = AppResources.ResourceManager.GetString("All", AppResources.resourceCulture);

		public static readonly string AllDay = AppResources.ResourceManager.GetString("AllDay", AppResources.resourceCulture);

		public static readonly string AnyTable = AppResources.ResourceManager.GetString("AnyTable", AppResources.resourceCulture);

		public static readonly string ApiProblem = AppResources.ResourceManager.GetString("ApiProblem", AppResources.resourceCulture);

		public static readonly string April = AppResources.ResourceManager.GetString("April", AppResources.resourceCulture);

		public static readonly string Asynced = AppResources.ResourceManager.GetString("Asynced", AppResources.resourceCulture);

		public static readonly string AsyncedCollection = AppResources.ResourceManager.GetString("AsyncedCollection", AppResources.resourceCulture);

		public static readonly string AsyncedCollections = AppResources.ResourceManager.GetString("AsyncedCollections", AppResources.resourceCulture);

		public static readonly string AtmosphericPressure = AppResources.ResourceManager.GetString("AtmosphericPressure", AppResources.resourceCulture);

		public static readonly string Attention = AppResources.ResourceManager.GetString("Attention", AppResources.resourceCulture);

		public static readonly string August = AppResources.ResourceManager.GetString("August", AppResources.resourceCulture);

		public static readonly string BandValuesProblem = AppResources.ResourceManager.GetString("BandValuesProblem", AppResources.resourceCulture);

		public static readonly string Bands = AppResources.ResourceManager.GetString("Bands", AppResources.resourceCulture);

		public static readonly string BtnClean = AppResources.ResourceManager.GetString("BtnClean", AppResources.resourceCulture);

		public static readonly string BtnClearFilter = AppResources.ResourceManager.GetString("BtnClearFilter", AppResources.resourceCulture);

		public static readonly string BtnConfirDownload = AppResources.ResourceManager.GetString("BtnConfirDownload", AppResources.resourceCulture);

		public static readonly string BtnFilter = AppResources.ResourceManager.GetString("BtnFilter", AppResources.resourceCulture);

		public static readonly string CalibrationType = AppResources.ResourceManager.GetString("CalibrationType", AppResources.resourceCulture);

		public static readonly string Call = AppResources.ResourceManager.GetString("Call", AppResources.resourceCulture);

		public static readonly string CameraRequest = AppResources.ResourceManager.GetString("CameraRequest", AppResources.resourceCulture);

		public static readonly string Cancel = AppResources.ResourceManager.GetString("Cancel", AppResources.resourceCulture);

		public static readonly string ChangeUser = AppResources.ResourceManager.GetString("ChangeUser", AppResources.resourceCulture);

		public static readonly string City = AppResources.ResourceManager.GetString("City", AppResources.resourceCulture);

		public static readonly string CleanSMC = AppResources.ResourceManager.GetString("CleanSMC", AppResources.resourceCulture);

		public static readonly string CleanSMP = AppResources.ResourceManager.GetString("CleanSMP", AppResources.resourceCulture);

		public static readonly string ClearGlobalAmbientConditionSettings = AppResources.ResourceManager.GetString("ClearGlobalAmbientConditionSettings", AppResources.resourceCulture);

		public static readonly string ClientAlert = AppResources.ResourceManager.GetString("ClientAlert", AppResources.resourceCulture);

		public static readonly string Close = AppResources.ResourceManager.GetString("Close", AppResources.resourceCulture);

		public static readonly string CloseApp = AppResources.ResourceManager.GetString("CloseApp", AppResources.resourceCulture);

		public static readonly string Cnpj = AppResources.ResourceManager.GetString("Cnpj", AppResources.resourceCulture);

		public static readonly string Code = AppResources.ResourceManager.GetString("Code", AppResources.resourceCulture);

		public static readonly string CodeCannotBeEmpty = AppResources.ResourceManager.GetString("CodeCannotBeEmpty", AppResources.resourceCulture);

		public static readonly string CollectDate = AppResources.ResourceManager.GetString("CollectDate", AppResources.resourceCulture);

		public static readonly string CollectDuplicateMessage = AppResources.ResourceManager.GetString("CollectDuplicateMessage", AppResources.resourceCulture);

		public static readonly string CollectPlaceName = AppResources.ResourceManager.GetString("CollectPlaceName", AppResources.resourceCulture);

		public static readonly string CollectTime = AppResources.ResourceManager.GetString("CollectTime", AppResources.resourceCulture);

		public static readonly string CollectionData = AppResources.ResourceManager.GetString("CollectionData", AppResources.resourceCulture);

		public static readonly string CollectionParameters = AppResources.ResourceManager.GetString("CollectionParameters", AppResources.resourceCulture);

		public static readonly string Collections = AppResources.ResourceManager.GetString("Collections", AppResources.resourceCulture);

		public static readonly string Collector = AppResources.ResourceManager.GetString("Collector", AppResources.resourceCulture);

		public static readonly string ColletionWithInstrument = AppResources.ResourceManager.GetString("ColletionWithInstrument", AppResources.resourceCulture);

		public static readonly string ConnectionProblem = AppResources.ResourceManager.GetString("ConnectionProblem", AppResources.resourceCulture);

		public static readonly string Contact = AppResources.ResourceManager.GetString("Contact", AppResources.resourceCulture);

		public static readonly string Continue = AppResources.ResourceManager.GetString("Continue", AppResources.resourceCulture);

		public static readonly string Customer = AppResources.ResourceManager.GetString("Customer", AppResources.resourceCulture);

		public static readonly string CustomerSector = AppResources.ResourceManager.GetString("CustomerSector", AppResources.resourceCulture);

		public static readonly string DateFormat = AppResources.ResourceManager.GetString("DateFormat", AppResources.resourceCulture);

		public static readonly string DateTimeFormated = AppResources.ResourceManager.GetString("DateTimeFormated", AppResources.resourceCulture);

		public static readonly string December = AppResources.ResourceManager.GetString("December", AppResources.resourceCulture);

		public static readonly string Description = AppResources.ResourceManager.GetString("Description", AppResources.resourceCulture);

		public static readonly string DeviceCode = AppResources.ResourceManager.GetString("DeviceCode", AppResources.resourceCulture);

		public static readonly string Discard = AppResources.ResourceManager.GetString("Discard", AppResources.resourceCulture);

		public static readonly string DiscardChanges = AppResources.ResourceManager.GetString("DiscardChanges", AppResources.resourceCulture);

		public static readonly string Domain = AppResources.ResourceManager.GetString("Domain", AppResources.resourceCulture);

		public static readonly string Download = AppResources.ResourceManager.GetString("Download", AppResources.resourceCulture);

		public static readonly string DownloadAllData = AppResources.ResourceManager.GetString("DownloadAllData", AppResources.resourceCulture);

		public static readonly string DownloadData = AppResources.ResourceManager.GetString("DownloadData", AppResources.resourceCulture);

		public static readonly string DownloadDataDialog = AppResources.ResourceManager.GetString("DownloadDataDialog", AppResources.resourceCulture);

		public static readonly string EditLocalInstrumet = AppResources.ResourceManager.GetString("EditLocalInstrumet", AppResources.resourceCulture);

		public static readonly string EditReference = AppResources.ResourceManager.GetString("EditReference", AppResources.resourceCulture);

		public static readonly string EmptyBandERP = AppResources.ResourceManager.GetString("EmptyBandERP", AppResources.resourceCulture);

		public static readonly string End = AppResources.ResourceManager.GetString("End", AppResources.resourceCulture);

		public static readonly string External = AppResources.ResourceManager.GetString("External", AppResources.resourceCulture);

		public static readonly string February = AppResources.ResourceManager.GetString("February", AppResources.resourceCulture);

		public static readonly string FillSMC = AppResources.ResourceManager.GetString("FillSMC", AppResources.resourceCulture);

		public static readonly string FillSMP = AppResources.ResourceManager.GetString("FillSMP", AppResources.resourceCulture);

		public static readonly string ForWeek = AppResources.ResourceManager.GetString("ForWeek", AppResources.resourceCulture);

		public static readonly string FrequencyInvalid = AppResources.ResourceManager.GetString("FrequencyInvalid", AppResources.resourceCulture);

		public static readonly string FrequencyRequired = AppResources.ResourceManager.GetString("FrequencyRequired", AppResources.resourceCulture);

		public static readonly string FrontCamera = AppResources.ResourceManager.GetString("FrontCamera", AppResources.resourceCulture);

		public static readonly string FrontFacingCamera = AppResources.ResourceManager.GetString("FrontFacingCamera", AppResources.resourceCulture);

		public static readonly string GeneralData = AppResources.ResourceManager.GetString("GeneralData", AppResources.resourceCulture);

		public static readonly string GeneralError = AppResources.ResourceManager.GetString("GeneralError", AppResources.resourceCulture);

		public static readonly string GlobalAmbientConditionSettings = AppResources.ResourceManager.GetString("GlobalAmbientConditionSettings", AppResources.resourceCulture);

		public static readonly string GoToListOf = AppResources.ResourceManager.GetString("GoToListOf", AppResources.resourceCulture);

		public static readonly string HasCollectNotSync = AppResources.ResourceManager.GetString("HasCollectNotSync", AppResources.resourceCulture);

		public static readonly string HasCollectsNotSync = AppResources.ResourceManager.GetString("HasCollectsNotSync", AppResources.resourceCulture);

		public static readonly string HideStandards = AppResources.ResourceManager.GetString("HideStandards", AppResources.resourceCulture);

		public static readonly string Humidity = AppResources.ResourceManager.GetString("Humidity", AppResources.resourceCulture);

		public static readonly string ImportingAccreditationArea = AppResources.ResourceManager.GetString("ImportingAccreditationArea", AppResources.resourceCulture);

		public static readonly string ImportingAditionalFields = AppResources.ResourceManager.GetString("ImportingAditionalFields", AppResources.resourceCulture);

		public static readonly string ImportingCalibrationTypes = AppResources.ResourceManager.GetString("ImportingCalibrationTypes", AppResources.resourceCulture);

		public static readonly string ImportingConfigurations = AppResources.ResourceManager.GetString("ImportingConfigurations", AppResources.resourceCulture);

		public static readonly string ImportingEProcedures = AppResources.ResourceManager.GetString("ImportingEProcedures", AppResources.resourceCulture);

		public static readonly string ImportingInstrumentTypes = AppResources.ResourceManager.GetString("ImportingInstrumentTypes", AppResources.resourceCulture);

		public static readonly string ImportingManufacturers = AppResources.ResourceManager.GetString("ImportingManufacturers", AppResources.resourceCulture);

		public static readonly string ImportingMeasurementUnits = AppResources.ResourceManager.GetString("ImportingMeasurementUnits", AppResources.resourceCulture);

		public static readonly string ImportingSchedule = AppResources.ResourceManager.GetString("ImportingSchedule", AppResources.resourceCulture);

		public static readonly string ImportingSectors = AppResources.ResourceManager.GetString("ImportingSectors", AppResources.resourceCulture);

		public static readonly string ImportingStandards = AppResources.ResourceManager.GetString("ImportingStandards", AppResources.resourceCulture);

		public static readonly string ImportingUsers = AppResources.ResourceManager.GetString("ImportingUsers", AppResources.resourceCulture);

		public static readonly string Instrument = AppResources.ResourceManager.GetString("Instrument", AppResources.resourceCulture);

		public static readonly string InstrumentData = AppResources.ResourceManager.GetString("InstrumentData", AppResources.resourceCulture);

		public static readonly string InstrumentDuplicateCode = AppResources.ResourceManager.GetString("InstrumentDuplicateCode", AppResources.resourceCulture);

		public static readonly string InstrumentDuplicateTitle = AppResources.ResourceManager.GetString("InstrumentDuplicateTitle", AppResources.resourceCulture);

		public static readonly string InstrumentModel = AppResources.ResourceManager.GetString("InstrumentModel", AppResources.resourceCulture);

		public static readonly string InstrumentModelAlreadyExists = AppResources.ResourceManager.GetString("InstrumentModelAlreadyExists", AppResources.resourceCulture);

		public static readonly string InstrumentModelData = AppResources.ResourceManager.GetString("InstrumentModelData", AppResources.resourceCulture);

		public static readonly string InstrumentNotUpdated = AppResources.ResourceManager.GetString("InstrumentNotUpdated", AppResources.resourceCulture);

		public static readonly string InstrumentType = AppResources.ResourceManager.GetString("InstrumentType", AppResources.resourceCulture);

		public static readonly string InstrumentTypeHasNoAditionalField = AppResources.ResourceManager.GetString("InstrumentTypeHasNoAditionalField", AppResources.resourceCulture);

		public static readonly string Instruments = AppResources.ResourceManager.GetString("Instruments", AppResources.resourceCulture);

		public static readonly string Internal = AppResources.ResourceManager.GetString("Internal", AppResources.resourceCulture);

		public static readonly string InvalidCode = AppResources.ResourceManager.GetString("InvalidCode", AppResources.resourceCulture);

		public static readonly string InvalidQRCode = AppResources.ResourceManager.GetString("InvalidQRCode", AppResources.resourceCulture);

		public static readonly string January = AppResources.ResourceManager.GetString("January", AppResources.resourceCulture);

		public static readonly string July = AppResources.ResourceManager.GetString("July", AppResources.resourceCulture);

		public static readonly string June = AppResources.ResourceManager.GetString("June", AppResources.resourceCulture);

		public static readonly string LastSync = AppResources.ResourceManager.GetString("LastSync", AppResources.resourceCulture);

		public static readonly string LblAddInstrument = AppResources.ResourceManager.GetString("LblAddInstrument", AppResources.resourceCulture);

		public static readonly string LblClearStandards = AppResources.ResourceManager.GetString("LblClearStandards", AppResources.resourceCulture);

		public static readonly string LblCollectedAfter = AppResources.ResourceManager.GetString("LblCollectedAfter", AppResources.resourceCulture);

		public static readonly string LblCollectedUntil = AppResources.ResourceManager.GetString("LblCollectedUntil", AppResources.resourceCulture);

		public static readonly string LblCurrentReferenceValue = AppResources.ResourceManager.GetString("LblCurrentReferenceValue", AppResources.resourceCulture);

		public static readonly string LblFrequency = AppResources.ResourceManager.GetString("LblFrequency", AppResources.resourceCulture);

		public static readonly string LblInstrumentInsertInServiceOrder = AppResources.ResourceManager.GetString("LblInstrumentInsertInServiceOrder", AppResources.resourceCulture);

		public static readonly string LblInstrumentTypes = AppResources.ResourceManager.GetString("LblInstrumentTypes", AppResources.resourceCulture);

		public static readonly string LblMakeCall = AppResources.ResourceManager.GetString("LblMakeCall", AppResources.resourceCulture);

		public static readonly string LblMonths = AppResources.ResourceManager.GetString("LblMonths", AppResources.resourceCulture);

		public static readonly string LblNextRow = AppResources.ResourceManager.GetString("LblNextRow", AppResources.resourceCulture);

		public static readonly string LblNoStandardToList = AppResources.ResourceManager.GetString("LblNoStandardToList", AppResources.resourceCulture);

		public static readonly string LblPreviousRow = AppResources.ResourceManager.GetString("LblPreviousRow", AppResources.resourceCulture);

		public static readonly string LblReferenceValue = AppResources.ResourceManager.GetString("LblReferenceValue", AppResources.resourceCulture);

		public static readonly string LblSectors = AppResources.ResourceManager.GetString("LblSectors", AppResources.resourceCulture);

		public static readonly string LblServiceOrder = AppResources.ResourceManager.GetString("LblServiceOrder", AppResources.resourceCulture);

		public static readonly string LblServiceOrders = AppResources.ResourceManager.GetString("LblServiceOrders", AppResources.resourceCulture);

		public static readonly string LblStatus = AppResources.ResourceManager.GetString("LblStatus", AppResources.resourceCulture);

		public static readonly string LblSyncCollections = AppResources.ResourceManager.GetString("LblSyncCollections", AppResources.resourceCulture);

		public static readonly string LblSynchronization = AppResources.ResourceManager.GetString("LblSynchronization", AppResources.resourceCulture);

		public static readonly string LblTargetSector = AppResources.ResourceManager.GetString("LblTargetSector", AppResources.resourceCulture);

		public static readonly string LblTraceRoute = AppResources.ResourceManager.GetString("LblTraceRoute", AppResources.resourceCulture);

		public static readonly string LogIn = AppResources.ResourceManager.GetString("LogIn", AppResources.resourceCulture);

		public static readonly string LogOutIntention = AppResources.ResourceManager.GetString("LogOutIntention", AppResources.resourceCulture);

		public static readonly string LoginProblem = AppResources.ResourceManager.GetString("LoginProblem", AppResources.resourceCulture);

		public static readonly string Manufacturer = AppResources.ResourceManager.GetString("Manufacturer", AppResources.resourceCulture);

		public static readonly string March = AppResources.ResourceManager.GetString("March", AppResources.resourceCulture);

		public static readonly string MaxValue = AppResources.ResourceManager.GetString("MaxValue", AppResources.resourceCulture);

		public static readonly string May = AppResources.ResourceManager.GetString("May", AppResources.resourceCulture);

		public static readonly string MeasurementUnit = AppResources.ResourceManager.GetString("MeasurementUnit", AppResources.resourceCulture);

		public static readonly string Menu = AppResources.ResourceManager.GetString("Menu", AppResources.resourceCulture);

		public static readonly string Message = AppResources.ResourceManager.GetString("Message", AppResources.resourceCulture);

		public static readonly string MinValue = AppResources.ResourceManager.GetString("MinValue", AppResources.resourceCulture);

		public static readonly string Model = AppResources.ResourceManager.GetString("Model", AppResources.resourceCulture);

		public static readonly string MsgCombinationBands = AppResources.ResourceManager.GetString("MsgCombinationBands", AppResources.resourceCulture);

		public static readonly string MsgCombinationBandsNotFound = AppResources.ResourceManager.GetString("MsgCombinationBandsNotFound", AppResources.resourceCulture);

		public static readonly string MsgFinish = AppResources.ResourceManager.GetString("MsgFinish", AppResources.resourceCulture);

		public static readonly string MsgNewVersion = AppResources.ResourceManager.GetString("MsgNewVersion", AppResources.resourceCulture);

		public static readonly string MsgNewVersionDesciption = AppResources.ResourceManager.GetString("MsgNewVersionDesciption", AppResources.resourceCulture);

		public static readonly string MsgNoItemsToList = AppResources.ResourceManager.GetString("MsgNoItemsToList", AppResources.resourceCulture);

		public static readonly string MsgRemoveStandard = AppResources.ResourceManager.GetString("MsgRemoveStandard", AppResources.resourceCulture);

		public static readonly string MsgResync = AppResources.ResourceManager.GetString("MsgResync", AppResources.resourceCulture);

		public static readonly string MsgSearchingInstruments = AppResources.ResourceManager.GetString("MsgSearchingInstruments", AppResources.resourceCulture);

		public static readonly string MsgSelectCustomerToListInstruments = AppResources.ResourceManager.GetString("MsgSelectCustomerToListInstruments", AppResources.resourceCulture);

		public static readonly string MsgSelectServiceOrder = AppResources.ResourceManager.GetString("MsgSelectServiceOrder", AppResources.resourceCulture);

		public static readonly string MsgSelectTablesEpr = AppResources.ResourceManager.GetString("MsgSelectTablesEpr", AppResources.resourceCulture);

		public static readonly string MsgSelectTargetSector = AppResources.ResourceManager.GetString("MsgSelectTargetSector", AppResources.resourceCulture);

		public static readonly string MsgSendNoFinish = AppResources.ResourceManager.GetString("MsgSendNoFinish", AppResources.resourceCulture);

		public static readonly string Name = AppResources.ResourceManager.GetString("Name", AppResources.resourceCulture);

		public static readonly string NameCantBeEmpty = AppResources.ResourceManager.GetString("NameCantBeEmpty", AppResources.resourceCulture);

		public static readonly string Neighborhood = AppResources.ResourceManager.GetString("Neighborhood", AppResources.resourceCulture);

		public static readonly string New = AppResources.ResourceManager.GetString("New", AppResources.resourceCulture);

		public static readonly string No = AppResources.ResourceManager.GetString("No", AppResources.resourceCulture);

		public static readonly string NoAddressError = AppResources.ResourceManager.GetString("NoAddressError", AppResources.resourceCulture);

		public static readonly string NoAsyncedCollections = AppResources.ResourceManager.GetString("NoAsyncedCollections", AppResources.resourceCulture);

		public static readonly string NoBands = AppResources.ResourceManager.GetString("NoBands", AppResources.resourceCulture);

		public static readonly string NoCollectToSync = AppResources.ResourceManager.GetString("NoCollectToSync", AppResources.resourceCulture);

		public static readonly string NoCollections = AppResources.ResourceManager.GetString("NoCollections", AppResources.resourceCulture);

		public static readonly string NoCustomerSector = AppResources.ResourceManager.GetString("NoCustomerSector", AppResources.resourceCulture);

		public static readonly string NoItemSelected = AppResources.ResourceManager.GetString("NoItemSelected", AppResources.resourceCulture);

		public static readonly string NoLoadedInstruments = AppResources.ResourceManager.GetString("NoLoadedInstruments", AppResources.resourceCulture);

		public static readonly string NoLoadedSamples = AppResources.ResourceManager.GetString("NoLoadedSamples", AppResources.resourceCulture);

		public static readonly string NoPhoneError = AppResources.ResourceManager.GetString("NoPhoneError", AppResources.resourceCulture);

		public static readonly string NoRecoverStandards = AppResources.ResourceManager.GetString("NoRecoverStandards", AppResources.resourceCulture);

		public static readonly string NoServiceOrder = AppResources.ResourceManager.GetString("NoServiceOrder", AppResources.resourceCulture);

		public static readonly string NoTablesAvailable = AppResources.ResourceManager.GetString("NoTablesAvailable", AppResources.resourceCulture);

		public static readonly string NoTablesInCollection = AppResources.ResourceManager.GetString("NoTablesInCollection", AppResources.resourceCulture);

		public static readonly string NoTablesSelected = AppResources.ResourceManager.GetString("NoTablesSelected", AppResources.resourceCulture);

		public static readonly string NoneSelected = AppResources.ResourceManager.GetString("NoneSelected", AppResources.resourceCulture);

		public static readonly string NotInformed = AppResources.ResourceManager.GetString("NotInformed", AppResources.resourceCulture);

		public static readonly string NothingScheduled = AppResources.ResourceManager.GetString("NothingScheduled", AppResources.resourceCulture);

		public static readonly string November = AppResources.ResourceManager.GetString("November", AppResources.resourceCulture);

		public static readonly string October = AppResources.ResourceManager.GetString("October", AppResources.resourceCulture);

		public static readonly string Ok = AppResources.ResourceManager.GetString("Ok", AppResources.resourceCulture);

		public static readonly string OneBandERP = AppResources.ResourceManager.GetString("OneBandERP", AppResources.resourceCulture);

		public static readonly string Parameters = AppResources.ResourceManager.GetString("Parameters", AppResources.resourceCulture);

		public static readonly string Password = AppResources.ResourceManager.GetString("Password", AppResources.resourceCulture);

		public static readonly string PhSearch = AppResources.ResourceManager.GetString("PhSearch", AppResources.resourceCulture);

		public static readonly string Precision = AppResources.ResourceManager.GetString("Precision", AppResources.resourceCulture);

		public static readonly string Preferences = AppResources.ResourceManager.GetString("Preferences", AppResources.resourceCulture);

		public static readonly string QRLogin = AppResources.ResourceManager.GetString("QRLogin", AppResources.resourceCulture);

		public static readonly string RearCamera = AppResources.ResourceManager.GetString("RearCamera", AppResources.resourceCulture);

		public static readonly string RecoverStandards = AppResources.ResourceManager.GetString("RecoverStandards", AppResources.resourceCulture);

		public static readonly string ReferenceOptions = AppResources.ResourceManager.GetString("ReferenceOptions", AppResources.resourceCulture);

		public static readonly string Remove = AppResources.ResourceManager.GetString("Remove", AppResources.resourceCulture);

		public static readonly string RemoveBand = AppResources.ResourceManager.GetString("RemoveBand", AppResources.resourceCulture);

		public static readonly string RemoveCollection = AppResources.ResourceManager.GetString("RemoveCollection", AppResources.resourceCulture);

		public static readonly string RemoveReference = AppResources.ResourceManager.GetString("RemoveReference", AppResources.resourceCulture);

		public static readonly string RemoveRow = AppResources.ResourceManager.GetString("RemoveRow", AppResources.resourceCulture);

		public static readonly string RemoveStandards = AppResources.ResourceManager.GetString("RemoveStandards", AppResources.resourceCulture);

		public static readonly string RemoveTable = AppResources.ResourceManager.GetString("RemoveTable", AppResources.resourceCulture);

		public static readonly string ReplaceInstrument = AppResources.ResourceManager.GetString("ReplaceInstrument", AppResources.resourceCulture);

		public static readonly string Report = AppResources.ResourceManager.GetString("Report", AppResources.resourceCulture);

		public static readonly string ReportBug = AppResources.ResourceManager.GetString("ReportBug", AppResources.resourceCulture);

		public static readonly string RequiredCannotEmpty = AppResources.ResourceManager.GetString("RequiredCannotEmpty", AppResources.resourceCulture);

		public static readonly string ResyncData = AppResources.ResourceManager.GetString("ResyncData", AppResources.resourceCulture);

		public static readonly string RetrievingDataFromServer = AppResources.ResourceManager.GetString("RetrievingDataFromServer", AppResources.resourceCulture);

		public static readonly string Routes = AppResources.ResourceManager.GetString("Routes", AppResources.resourceCulture);

		public static readonly string Sample = AppResources.ResourceManager.GetString("Sample", AppResources.resourceCulture);

		public static readonly string SampleClass = AppResources.ResourceManager.GetString("SampleClass", AppResources.resourceCulture);

		public static readonly string SampleClassHasNoAditionalField = AppResources.ResourceManager.GetString("SampleClassHasNoAditionalField", AppResources.resourceCulture);

		public static readonly string SampleData = AppResources.ResourceManager.GetString("SampleData", AppResources.resourceCulture);

		public static readonly string SampleExpirationDate = AppResources.ResourceManager.GetString("SampleExpirationDate", AppResources.resourceCulture);

		public static readonly string Samples = AppResources.ResourceManager.GetString("Samples", AppResources.resourceCulture);

		public static readonly string Save = AppResources.ResourceManager.GetString("Save", AppResources.resourceCulture);

		public static readonly string SaveBandsMessage = AppResources.ResourceManager.GetString("SaveBandsMessage", AppResources.resourceCulture);

		public static readonly string ScheduleDateFormated = AppResources.ResourceManager.GetString("ScheduleDateFormated", AppResources.resourceCulture);

		public static readonly string ScheduledServices = AppResources.ResourceManager.GetString("ScheduledServices", AppResources.resourceCulture);

		public static readonly string Search = AppResources.ResourceManager.GetString("Search", AppResources.resourceCulture);

		public static readonly string Sector = AppResources.ResourceManager.GetString("Sector", AppResources.resourceCulture);

		public static readonly string SelectBand = AppResources.ResourceManager.GetString("SelectBand", AppResources.resourceCulture);

		public static readonly string SelectCalibrationType = AppResources.ResourceManager.GetString("SelectCalibrationType", AppResources.resourceCulture);

		public static readonly string SelectCamera = AppResources.ResourceManager.GetString("SelectCamera", AppResources.resourceCulture);

		public static readonly string SelectCustomerSectorWarning = AppResources.ResourceManager.GetString("SelectCustomerSectorWarning", AppResources.resourceCulture);

		public static readonly string SelectEPRDistinct = AppResources.ResourceManager.GetString("SelectEPRDistinct", AppResources.resourceCulture);

		public static readonly string SelectStandard = AppResources.ResourceManager.GetString("SelectStandard", AppResources.resourceCulture);

		public static readonly string SelectStandards = AppResources.ResourceManager.GetString("SelectStandards", AppResources.resourceCulture);

		public static readonly string SelectTables = AppResources.ResourceManager.GetString("SelectTables", AppResources.resourceCulture);

		public static readonly string SelectedTables = AppResources.ResourceManager.GetString("SelectedTables", AppResources.resourceCulture);

		public static readonly string SelectionProblem = AppResources.ResourceManager.GetString("SelectionProblem", AppResources.resourceCulture);

		public static readonly string Send = AppResources.ResourceManager.GetString("Send", AppResources.resourceCulture);

		public static readonly string September = AppResources.ResourceManager.GetString("September", AppResources.resourceCulture);

		public static readonly string SequentialCollection = AppResources.ResourceManager.GetString("SequentialCollection", AppResources.resourceCulture);

		public static readonly string SerialNumber = AppResources.ResourceManager.GetString("SerialNumber", AppResources.resourceCulture);

		public static readonly string ServiceOrder = AppResources.ResourceManager.GetString("ServiceOrder", AppResources.resourceCulture);

		public static readonly string ServiceOrderNeeded = AppResources.ResourceManager.GetString("ServiceOrderNeeded", AppResources.resourceCulture);

		public static readonly string ServiceOrderSelection = AppResources.ResourceManager.GetString("ServiceOrderSelection", AppResources.resourceCulture);

		public static readonly string ServiceOrders = AppResources.ResourceManager.GetString("ServiceOrders", AppResources.resourceCulture);

		public static readonly string ServiceUnavailable = AppResources.ResourceManager.GetString("ServiceUnavailable", AppResources.resourceCulture);

		public static readonly string SetServiceOrderFinished = AppResources.ResourceManager.GetString("SetServiceOrderFinished", AppResources.resourceCulture);

		public static readonly string ShowAll = AppResources.ResourceManager.GetString("ShowAll", AppResources.resourceCulture);

		public static readonly string ShowColected = AppResources.ResourceManager.GetString("ShowColected", AppResources.resourceCulture);

		public static readonly string ShowInstruments = AppResources.ResourceManager.GetString("ShowInstruments", AppResources.resourceCulture);

		public static readonly string ShowMore = AppResources.ResourceManager.GetString("ShowMore", AppResources.resourceCulture);

		public static readonly string ShowNotColected = AppResources.ResourceManager.GetString("ShowNotColected", AppResources.resourceCulture);

		public static readonly string SomeCollectionsNotSynchornizes = AppResources.ResourceManager.GetString("SomeCollectionsNotSynchornizes", AppResources.resourceCulture);

		public static readonly string SpecifyStandardRange = AppResources.ResourceManager.GetString("SpecifyStandardRange", AppResources.resourceCulture);

		public static readonly string Standard = AppResources.ResourceManager.GetString("Standard", AppResources.resourceCulture);

		public static readonly string Standards = AppResources.ResourceManager.GetString("Standards", AppResources.resourceCulture);

		public static readonly string StartIn = AppResources.ResourceManager.GetString("StartIn", AppResources.resourceCulture);

		public static readonly string Supplier = AppResources.ResourceManager.GetString("Supplier", AppResources.resourceCulture);

		public static readonly string SupplierAlreadyExists = AppResources.ResourceManager.GetString("SupplierAlreadyExists", AppResources.resourceCulture);

		public static readonly string SupplierData = AppResources.ResourceManager.GetString("SupplierData", AppResources.resourceCulture);

		public static readonly string Sync = AppResources.ResourceManager.GetString("Sync", AppResources.resourceCulture);

		public static readonly string SyncConfirmDialog = AppResources.ResourceManager.GetString("SyncConfirmDialog", AppResources.resourceCulture);

		public static readonly string SyncFailed = AppResources.ResourceManager.GetString("SyncFailed", AppResources.resourceCulture);

		public static readonly string Synced = AppResources.ResourceManager.GetString("Synced", AppResources.resourceCulture);

		public static readonly string SyncedCollections = AppResources.ResourceManager.GetString("SyncedCollections", AppResources.resourceCulture);

		public static readonly string TableParameters = AppResources.ResourceManager.GetString("TableParameters", AppResources.resourceCulture);

		public static readonly string Tables = AppResources.ResourceManager.GetString("Tables", AppResources.resourceCulture);

		public static readonly string TagAll = AppResources.ResourceManager.GetString("TagAll", AppResources.resourceCulture);

		public static readonly string TemperatureC = AppResources.ResourceManager.GetString("TemperatureC", AppResources.resourceCulture);

		public static readonly string TitleConfirmDownloadInstruments = AppResources.ResourceManager.GetString("TitleConfirmDownloadInstruments", AppResources.resourceCulture);

		public static readonly string TitleEditReferenceValue = AppResources.ResourceManager.GetString("TitleEditReferenceValue", AppResources.resourceCulture);

		public static readonly string TitleFilter = AppResources.ResourceManager.GetString("TitleFilter", AppResources.resourceCulture);

		public static readonly string TitleNewReferenceValue = AppResources.ResourceManager.GetString("TitleNewReferenceValue", AppResources.resourceCulture);

		public static readonly string TitleSelectStandards = AppResources.ResourceManager.GetString("TitleSelectStandards", AppResources.resourceCulture);

		public static readonly string TitleStandardOptions = AppResources.ResourceManager.GetString("TitleStandardOptions", AppResources.resourceCulture);

		public static readonly string Today = AppResources.ResourceManager.GetString("Today", AppResources.resourceCulture);

		public static readonly string TotalInstruments = AppResources.ResourceManager.GetString("TotalInstruments", AppResources.resourceCulture);

		public static readonly string TotalSamples = AppResources.ResourceManager.GetString("TotalSamples", AppResources.resourceCulture);

		public static readonly string TxtAccuracyOf = AppResources.ResourceManager.GetString("TxtAccuracyOf", AppResources.resourceCulture);

		public static readonly string TxtManyBandsOf = AppResources.ResourceManager.GetString("TxtManyBandsOf", AppResources.resourceCulture);

		public static readonly string TxtManyStandards = AppResources.ResourceManager.GetString("TxtManyStandards", AppResources.resourceCulture);

		public static readonly string TxtOneBandOf = AppResources.ResourceManager.GetString("TxtOneBandOf", AppResources.resourceCulture);

		public static readonly string TxtOneStandard = AppResources.ResourceManager.GetString("TxtOneStandard", AppResources.resourceCulture);

		public static readonly string TxtOnlyFinished = AppResources.ResourceManager.GetString("TxtOnlyFinished", AppResources.resourceCulture);

		public static readonly string TxtOnlyInProgress = AppResources.ResourceManager.GetString("TxtOnlyInProgress", AppResources.resourceCulture);

		public static readonly string TxtOnlyNotSynced = AppResources.ResourceManager.GetString("TxtOnlyNotSynced", AppResources.resourceCulture);

		public static readonly string TxtOnlySynced = AppResources.ResourceManager.GetString("TxtOnlySynced", AppResources.resourceCulture);

		public static readonly string TxtTo = AppResources.ResourceManager.GetString("TxtTo", AppResources.resourceCulture);

		public static readonly string UnhideStandards = AppResources.ResourceManager.GetString("UnhideStandards", AppResources.resourceCulture);

		public static readonly string UntagAll = AppResources.ResourceManager.GetString("UntagAll", AppResources.resourceCulture);

		public static readonly string Username = AppResources.ResourceManager.GetString("Username", AppResources.resourceCulture);

		public static readonly string Values = AppResources.ResourceManager.GetString("Values", AppResources.resourceCulture);

		public static readonly string Vehicle = AppResources.ResourceManager.GetString("Vehicle", AppResources.resourceCulture);

		public static readonly string Version = AppResources.ResourceManager.GetString("Version", AppResources.resourceCulture);

		public static readonly string WarningInstrumentType = AppResources.ResourceManager.GetString("WarningInstrumentType", AppResources.resourceCulture);

		public static readonly string WarningSector = AppResources.ResourceManager.GetString("WarningSector", AppResources.resourceCulture);

		public static readonly string WeekDateFormat = AppResources.ResourceManager.GetString("WeekDateFormat", AppResources.resourceCulture);

		public static readonly string Yes = AppResources.ResourceManager.GetString("Yes", AppResources.resourceCulture);
	}
}
