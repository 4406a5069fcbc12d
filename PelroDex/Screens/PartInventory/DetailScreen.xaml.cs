/*
 * Code-behind for a detail page that edits one part inventory count. Both save paths first try to
 * merge a new count into an existing unpushed count with the same record code and warehouse. When
 * that works, the new count is never saved as its own row. Save-and-add then starts a fresh count
 * in the same warehouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.DataModel;
using EvriDor.UI;
using EvriDor;
using PelroDex.DataModel;

namespace PelroDex.Screens.PartInventory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class DetailScreen : MIVATIXDetailPage
	{
		public DetailScreen()
		{
			InitializeComponent ();
		}

        public void SaveAndAddWasClicked(object o, EventArgs e)
        {
            var partInvQty = BusinessObject as MIVATIXPartInventory;
            
            // After a merge, this object is not saved, so no duplicate row is created.
            if (!SaveSomewhereElseIfNeeded())
            {
                partInvQty.SaveBusinessObject(true);
            }
            var newPartInvCount = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXPartInventory>();

            // Only the warehouse carries over, so repeated entries in one warehouse need no
            // re-selection.
            newPartInvCount.InvWhId = partInvQty.InvWhId;
            newPartInvCount.WhName = partInvQty.WhName;
            BusinessObject = newPartInvCount;
            ResetupFields();
        }
        public override void SaveClicked(object o, EventArgs evtargs)
        {
            if (SaveSomewhereElseIfNeeded())
            {
                // After a merge, the base save is skipped and the page simply closes.
                Navigation.PopAsync();
                return;
            }
            base.SaveClicked(o, evtargs);
        }
        public bool SaveSomewhereElseIfNeeded()
        {
            var partInvCount = BusinessObject as MIVATIXPartInventory;

            var partCode = partInvCount.InvRecordCode;
            // Counts already stored locally are saved normally; only new ones can merge.
            if (!partInvCount.IsInLocalDatabase)
            {
                var db = MIVATIXUtility.SharedDbConnection;
                var crit = new Dictionary<string,object>();
                crit.Add("InvRecordCode", partCode);
                crit.Add("PushRequested", false);
                crit.Add("InvWhId", partInvCount.InvWhId);
                var matchingParts = db.QueryForRecords<MIVATIXPartInventory>(crit);
                if (matchingParts.Count > 0)
                {
                    var otherPartInvCount = matchingParts.First();
                    // Example: a stored 5 plus an entered 3 saves 8 on the existing record.
                    otherPartInvCount.InvQuantityOnHand = otherPartInvCount.InvQuantityOnHand + partInvCount.InvQuantityOnHand;
                    otherPartInvCount.SaveBusinessObject(true);
                    return true;
                }
            }
			return false;
        }
	}
}
