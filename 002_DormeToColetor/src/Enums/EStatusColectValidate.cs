namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// The validation state of a collection; raw SQL writes OK as 1.
    /// </summary>
    public enum EStatusColectValidate
    {
        NOTVALIDATE = 0,
        OK = 1,
        INSTRUMENT_DUPLICATE = 2,
        COLECT_DUPLICATE = 3
    }
}
