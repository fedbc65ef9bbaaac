/*
 * Frame subclass that loads its content from markup and carries two shadow values screens can set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.CustomRenderers
{
    public partial class ShadowFrame : Frame
    {
        /// <summary>
        /// Plain auto-properties, so changing them raises no property-changed notification.
        /// </summary>
        public float ShadowRadius { get; set; }
        public float ShadowOpacity { get; set; }

        public ShadowFrame()
        {
            InitializeComponent();
        }
    }
}
