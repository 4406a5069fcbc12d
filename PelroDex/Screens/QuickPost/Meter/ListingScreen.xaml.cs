using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.Meter
{
    /// <summary>
    /// Listing of meter readings
    /// </summary>
    public partial class ListingScreen : MIVATIXListingPage
    {
        /// <summary>
        /// Main constructor sets ListingView values programmatically
        /// </summary>
        public ListingScreen()
        {
            InitializeComponent();

            // Stamps each newly inserted reading with the current work order.
            ListingView.PostInsertionModificationAction = (obj) =>
            {
                var reading = obj as MIVATIXMeterReading;

                // Anything that is not a MIVATIXMeterReading, including null, is left untouched.
                if (reading != null)
                {
                    reading.MeterWkId = EvriDor.MIVATIXUtility.WkId;
                    // Local device time, not UTC.
                    reading.MeterDate = System.DateTime.Now;
                }
            };
        }
    }
}
