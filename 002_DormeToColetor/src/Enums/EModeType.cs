namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// How a table's reference values are given.
    /// </summary>
    public enum EModeType
    {
        PercentEndScale = 2
    }
}
