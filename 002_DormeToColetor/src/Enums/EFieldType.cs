namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// The kind of value of a parameter or an additional field; stored and sent as a number.
    /// </summary>
    public enum EFieldType
    {
        Text = 1,
        Numeric = 2,
        Date = 3,
        List = 4,
        Angle = 5
    }
}
