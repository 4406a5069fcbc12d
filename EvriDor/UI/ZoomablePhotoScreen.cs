/*
 * Shows a zoomable photo as a full page on a black background, titled with the photo's name.
 * MIVATIXZoomField pairs a record field name with a zoom field name.
 */
using Xamarin.Forms;

namespace EvriDor.UI
{
    public class MIVATIXZoomField
    {
        public string RecordFieldName { get; set; }
        public string ZoomFieldName { get; set; }

    }

    public class ZoomablePhotoScreen : ContentPage
    {
        private readonly MIVATIXZoomablePhoto Zoomable;

        public ZoomablePhotoScreen(MIVATIXZoomablePhoto zoomable)
        {
            Zoomable = zoomable;
            Title = Zoomable.PhotoName;
            BackgroundColor = Color.Black;
            Content = Zoomable;
        }
    }
}
