namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// Where a service order is executed; 0 means not set.
    /// </summary>
    public enum EExecutionPlace
    {
        Laboratory = 1,
        Field = 2
    }
}
