/*
 * Drives the room inspection listing: refresh pulls inspections from a server API path, clear
 * deletes local inspection and area-link rows, each inside a spinner and followed by reloading
 * ListingView.
 */
using System;
using Xamarin.Forms;
using PelroDex.DataModel;
using EvriDor.UI;
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.Screens.RoomInspection
{
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            // InitializeComponent must run first, since it creates ListingView before the clear
            // action is assigned to it.
            InitializeComponent();
            // Wire up the clear button action
            ListingView.CustomClearAction = ClearRoomInspectionsClicked;
        }

        // Refresh the listing button handler
        public async void RefreshRoomInspectionsClicked(object o, EventArgs e)
        {
            await this.DoSpinner("Loading Inspections", async () => {
                await VStatic.For<MIVATIXRoomInspection>().PullFromServerWithAPIPath("/Execute/RoomInspectionListPull", true);
                // Runs only after the pull is awaited, so the list shows the newly pulled rows.
                ListingView.ReloadData();
            });
        }

        // Implement the custom clearing for room inspections
        public async void ClearRoomInspectionsClicked()
        {
            await this.DoSpinner("Clearing Inspections", async () => {
                MIVATIXUtility.SharedDbConnection.DeleteAll<MIVATIXRoomInspection>();
                MIVATIXUtility.SharedDbConnection.DeleteAll<MIVATIXRoomInspectionAreaLink>();
                ListingView.ReloadData();
            });
        }
    }
}
