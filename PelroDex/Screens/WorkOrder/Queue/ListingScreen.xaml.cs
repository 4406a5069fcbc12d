/*
 * A XAML-compiled listing page whose click handler pulls the work order task queue from the server
 * while showing a loading spinner.
 */
using System;
using System.Collections.Generic;

using EvriDor.UI;
using EvriDor.DataModel;
using EvriDor;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.WorkOrder.Queue
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListingScreen : MIVATIXListingPage
	{
		public ListingScreen ()
		{
			InitializeComponent ();
		}

		async public void RefreshedWorkOrderTaskQueueClicked (object o, EventArgs e)
		{
			await this.DoSpinner ("Loading Work Orders", async () => {
				await VStatic.For<MIVATIXWorkOrderTaskQueue> ().PullFromServerWithAPIPath ("/Execute/WorkOrderListPullTaskQueue", true);
				// Runs only after the awaited pull, so the list reloads with the refreshed queue.
				ListingView.ReloadData();
			});
		}
	}
}
