namespace DormeTo.Coletor.Resources
{
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal partial class AppResources
	{
		public static readonly string BtnConfirDownload = AppResources.ResourceManager.GetString("BtnConfirDownload", AppResources.resourceCulture);

		public static readonly string LblInstrumentInsertInServiceOrder = AppResources.ResourceManager.GetString("LblInstrumentInsertInServiceOrder", AppResources.resourceCulture);

		public static readonly string LblServiceOrder = AppResources.ResourceManager.GetString("LblServiceOrder", AppResources.resourceCulture);

		public static readonly string LblTargetSector = AppResources.ResourceManager.GetString("LblTargetSector", AppResources.resourceCulture);

		public static readonly string TitleConfirmDownloadInstruments = AppResources.ResourceManager.GetString("TitleConfirmDownloadInstruments", AppResources.resourceCulture);
	}
}
