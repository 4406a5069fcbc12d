/*
 * Listing page whose refresh handler pulls inspection records through a server API path while a
 * spinner shows, then reloads the list.
 */
using System;
using EvriDor.DataModel;

namespace PelroDex.Screens.CDCustodialRefresh {
    
    public partial class CDListRefresh : global::EvriDor.UI.MIVATIXListingPage {
        public CDListRefresh() {
            InitializeComponent();
        }

        public async void RefreshCDCustodialInspectionsClicked(object o, EventArgs e)
        {
            await DoSpinner("Loading Inspections", async () =>
            {
                await VStatic.For<DataModel.TMACDInspectionRefresh>().PullFromServerWithAPIPath("/Execute/CDCustodialInspectionListPull", true);
                // Runs only after the awaited pull completes, so the list redraws with the pulled
                // records.
                ListingView.ReloadData();
            });
        }
    }
}
