namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// The direction in which sequential entry moves after a column; stored in reg_columns.Order.
    /// </summary>
    public enum EColumnOrder
    {
        None = 0,
        ToDown = 1,
        ToUp = 2,
        ToSide = 3,
        ToBackSide = 4
    }
}
