namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Which list the open bottom sheet acts on.
    /// </summary>
    public enum ESheetContext
    {
        ServiceOrder,
        Instrument
    }
}
