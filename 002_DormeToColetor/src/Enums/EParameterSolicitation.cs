namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// When a parameter of an instrument type is asked for.
    /// </summary>
    public enum EParameterSolicitation
    {
        ToEachCalibration = 1,
        ToEachAssay = 2,
        ToEachBand = 3
    }
}
