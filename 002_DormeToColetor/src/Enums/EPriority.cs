namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// The priority of a scheduled visit.
    /// </summary>
    public enum EPriority
    {
        Low = 1,
        Medium = 2,
        High = 3
    }
}
