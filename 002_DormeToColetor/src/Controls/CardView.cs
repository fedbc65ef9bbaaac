using Xamarin.Forms;

namespace DormeTo.Coletor.Controls
{
    /// <summary>
    /// The rounded white card that list rows are drawn on.
    /// </summary>
    public class CardView : Frame
    {
        public CardView()
        {
            BackgroundColor = Color.White;
            HasShadow = false;
        }
    }
}
