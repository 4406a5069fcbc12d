/*
 * Debug screen that shows and flips three shared flags on MIVATIXUtility: background queue pause,
 * database debugging and network debugging. Each toggle handler inverts one flag and then calls
 * RedrawScreen, so the labels match the shared state after every click. A fourth button opens the
 * language string listing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;

namespace PelroDex.Screens.Debug
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainDebugPage : ContentPage
	{
		public MainDebugPage ()
		{
			InitializeComponent ();
            // Fills the labels at construction so they show the current flag values before any
            // click.
            RedrawScreen();
        }

		public async void Langstring_Clicked(object o, EventArgs eventArgs) {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                await Navigation.PushAsync(new Langstrings.ListingScreen());
            }, 100);
        }

        /// <summary>
        /// Reads every flag fresh on each call, so a change made elsewhere appears at the next
        /// redraw.
        /// </summary>
        private void RedrawScreen() {
            BGQueueStatus.Text = MIVATIXUtility.BackgroundQueue.IsPaused ? "Background Queue: Paused" : "Background Queue: Active";
            DBDebugStatus.Text = MIVATIXUtility.DebugDatamodel ? "Database Debugging: On" : "Database Debugging: Off";
            NetDebugStatus.Text = MIVATIXUtility.DebugNetworking ? "Network Debugging: On" : "Network Debugging: Off";
        }

        private async void BGQToggle_Clicked(object o, EventArgs eventArgs) {
            MIVATIXUtility.BackgroundQueue.IsPaused = !MIVATIXUtility.BackgroundQueue.IsPaused;
            RedrawScreen();
        }

        private async void DBDebug_Clicked(object o, EventArgs eventArgs) {
            MIVATIXUtility.DebugDatamodel = !MIVATIXUtility.DebugDatamodel;
            RedrawScreen();
        }

        private async void NetDebug_Clicked(object o, EventArgs eventArgs) {
            MIVATIXUtility.DebugNetworking = !MIVATIXUtility.DebugNetworking;
            RedrawScreen();
        }
    }
}
