/*
 * Refreshes the on-hand quantity of each required part on the page's work order task, using a live
 * inventory search for the selected warehouse, then closes the page. The lookups and saves run
 * inside a loading modal, and the page closes once that awaited call returns.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;
using System.Collections.Generic;
using EvriDor;
using PelroDex.DataModel;
using PelroDex.UI;
using EvriDor.DataModel;
using System.Threading.Tasks;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RequiredPartAvailabilityCheckScreen : MIVATIXDetailPage
	{
		public RequiredPartAvailabilityCheckScreen()
		{
			InitializeComponent();
		}
		public void Cancel_Clicked(object o, System.EventArgs e)
		{
			Navigation.PopAsync();
		}
		public async void ShowAvailability_Clicked(object o, System.EventArgs e)
		{
			await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.LOADING_MESSAGE, async () => {
				// If the business object is not a work order task, nothing is searched or saved,
				// but the page still closes.
				var boWorkOrderTask = BusinessObject as MIVATIXWorkOrderTask;
				if (boWorkOrderTask != null) {
					MIVATIXDbConnection conn = MIVATIXUtility.SharedDbConnection;
					MIVATIXPartInventory partinv_vs = VStatic.For<MIVATIXPartInventory>();
					foreach (MIVATIXWorkOrderRequiredPart part in boWorkOrderTask.RequiredParts) {
						// Parts without a part id are skipped and keep their previous quantity.
						if (part.WoreqpaPaId != null) {
							Dictionary<string, object> predicate = new Dictionary<string, object>();
							predicate.Add("InvWhId", warehouse_lookup.SelectedValue);
							predicate.Add("InvPaId", part.WoreqpaPaId);
                            List<MIVATIXBusinessObject> partInventories = await partinv_vs.LiveSearch(predicate, null);
                            // Only the first match is used. A part with no inventory row in the
                            // chosen warehouse gets a quantity of 0.
                            if(partInventories.Count > 0)
    							part.PaQuantityOnHand = (partInventories[0] as MIVATIXPartInventory).InvQuantityOnHand;
                            else
                                part.PaQuantityOnHand = 0;
							// Saves the updated part to the shared local database by id.
							conn.InsertOrReplaceById(part);						
						}
					}
				}
			});
			await Navigation.PopAsync();
		}

	}
}
