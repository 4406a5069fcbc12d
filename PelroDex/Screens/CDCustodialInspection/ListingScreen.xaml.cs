/*
 * Lists custodial inspection records and, when the refresh handler is clicked, pulls the records
 * from the server and then reloads the list, all under a "Loading Inspections" spinner.
 */
using System;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelroDex.DataModel;


namespace PelroDex.Screens.CDCustodialInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            InitializeComponent();
        }

        public async void RefreshCDCustodialInspectionsClicked(object o, EventArgs e)
        {
            await DoSpinner("Loading Inspections", async () =>
            {
                // Awaited, so the reload below only runs after this pull completes.
                await VStatic.For<TMACDCustodialInspection>().PullFromServerWithAPIPath("/Execute/CDCustodialInspectionListPull", true);

                // Redraws the list from the data the pull just fetched.
                ListingView.ReloadData();
            });
        }
    }
}
