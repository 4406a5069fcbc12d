using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;

using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.UtilityMeter
{
    /// <summary>
    /// Listing page that displays the utility meter readings.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListingScreen : MIVATIXListingPage
    {
        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public ListingScreen()
        {
            // Initialize the component.
            this.InitializeComponent();

            // Set the defaults of newly inserted meter readings.
            this.ListingView.PostInsertionModificationAction = new Action<MIVATIXBusinessObject>((obj) =>
            {
                // The action receives any inserted business object; the cast yields null for other
                // types, which are left unchanged.
                var reading = obj as MIVATIXMeterReading;
                if (reading != null)
                {
                    // Local device time, not UTC.
                    reading.MeterDate = DateTime.Now;
                    reading.MeterWkId = MIVATIXUtility.WkId;
                    // -1 marks the reading as having no item type.
                    reading.MeterItemTypeId = -1;
                }
            });
        }

        #endregion
    }
}
