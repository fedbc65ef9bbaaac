namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// The kind of a column of a calibration table; stored in reg_columns.Type and sent by the server as a number.
    /// </summary>
    public enum EColumnType
    {
        Text = 1,
        SMC = 2,
        SMP = 3,
        Result = 4
    }
}
