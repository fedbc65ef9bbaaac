namespace DormeTo.Coletor.Controls
{
    /// <summary>
    /// One row of PopUpPicker and SearchPicker: the text shown and the identifier of what it
    /// stands for.
    /// </summary>
    public class PopupItem
    {
        public string Text { get; set; }
        public string Identifier { get; set; }
    }
}
