/*
 * Gives a list view a filter that keeps only records whose completion date falls in the 90 days
 * before the moment the filter runs.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            InitializeComponent();
            this.listing_view.AdditionalConstraintsGeneralFunction = (lv) =>
            {
                // Reading the clock once keeps both bounds consistent, so a filter run at noon
                // spans from noon 90 days earlier to that noon.
                var currentDateTime = DateTime.Now;
                var retVal = new Dictionary<string, object>();
                retVal.Add(">=WoCompletionDate", currentDateTime.AddDays(-90));
                retVal.Add("<=WoCompletionDate", currentDateTime);

                return retVal;
            };
        }
    }
}
