/*
 * Code-behind for a listing of part inventory counts with a save-all action that walks every
 * queried row. Rows without a record code are deleted, and the rest are flagged for push and
 * saved.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.DataModel;
using EvriDor.UI;
using EvriDor;
using PelroDex.DataModel;

namespace PelroDex.Screens.PartInventory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class ListingScreen : MIVATIXListingPage
	{
		public ListingScreen()
		{
			InitializeComponent ();
		}

        public async void SaveAllClicked(object o, EventArgs eventArgs)
        {
            foreach (var t in ListingView.QueriedObjects)
            {
                var partInvCount = t as MIVATIXPartInventory;
                if (partInvCount != null)
                {
                    // Empty and whitespace-only codes both count as missing.
                    if (string.IsNullOrWhiteSpace(partInvCount.InvRecordCode))
                    {
                        // The flag and quantity are cleared before deletion, and the list reloads
                        // after each delete.
                        partInvCount.PushRequested = false; //in case this was previously pushed 
                        partInvCount.InvQuantityOnHand = null;
                        partInvCount.DeleteBusinessObject();
                        ListingView.ReloadData();
                    }
                    else
                    {
                        // Flagged rows no longer match the detail screen's merge lookup, which
                        // only takes PushRequested false.
                        partInvCount.PushRequested = true;
                        partInvCount.SaveBusinessObject(true);
                    }
                }
            }
        }
	}
}
