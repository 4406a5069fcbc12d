/*
 * Lists the group items of the work order held in BusinessObject and, when a technician preference
 * is positive, reconciles that order's check-off records against those items. The listing runs
 * RetrieveGroupItemInformation as its query, and the first call runs SetupGroupItemCheckoffs. That
 * method keeps one check-off per group item for the current technician, creates any missing ones,
 * soft-deletes the stale ones, and queues all of them on the work order's ObjectsPendingSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class GroupItemsListingScreen : MIVATIXListingPage
	{
		public List<Object> GroupItemCheckOffsForDisplay { get; set; }

		public GroupItemsListingScreen ()
		{
			InitializeComponent ();
			// The listing fills itself from this method rather than a default query.
			ListingView.CustomQueryFunction = RetrieveGroupItemInformation;
		}
		
		protected override void PageInitialization ()
		{
			base.PageInitialization ();
			
		}

		protected List<Object> RetrieveGroupItemInformation()
		{
			if (BusinessObject == null)
			{
				return new List<Object>();
			}
			
			// Once setup has assigned the display list, later reloads skip reconciliation, so
			// records are not recreated on each refresh.
			if (GroupItemCheckOffsForDisplay == null)
			{
				var optCheckGroupItems = MIVATIXTechnicianPref.GetPreferenceById(96);	// Check Group Items
				if (optCheckGroupItems?.IntValue > 0) {
					SetupGroupItemCheckoffs();
				}
			}

			// The listing always shows the group items themselves, not the check-off records.
			return ((BusinessObject as MIVATIXWorkOrder).GroupItems).Cast<object>().ToList();
		}

		public void SetupGroupItemCheckoffs()
		{
			var currentWorkOrder = BusinessObject as MIVATIXWorkOrder;
			var groupItems = currentWorkOrder.GroupItems;
			// Check-offs with SyncStatus "3" are left out of reconciliation entirely.
			var previousCheckoffs = currentWorkOrder.GroupItemCheckOffMembers.Where(tmpchk => tmpchk.SyncStatus != "3");
			var tempCheckOffs = new Dictionary<long, MIVATIXWorkOrderGroupItemCheckOffMember>();
			var oldCheckOffs = new List<MIVATIXWorkOrderGroupItemCheckOffMember>();
			foreach (var chk in previousCheckoffs)
			{
				bool foundGrpItem = false;
				foreach (var grpitem in groupItems)
				{
					if (grpitem.Id == chk.WogrpclPglId)
					{
						foundGrpItem = true;
						// Matching check-offs that belong to other technicians are neither kept
						// nor deleted.
						if (chk.WogrpclWkId == MIVATIXUtility.WkId)
						{
							if (tempCheckOffs.ContainsKey(grpitem.Id))
							{
								// snap collision
								var existingCheck = tempCheckOffs[grpitem.Id];
								// The higher Id wins: with Ids 5 and 9 on one item, 9 is kept and
								// 5 is marked stale.
								if (existingCheck.Id > chk.Id)
								{
									oldCheckOffs.Add(chk);
								}
								else
								{
									oldCheckOffs.Add(existingCheck);
									tempCheckOffs[grpitem.Id] = chk;
								}
							}
							else
							{
								tempCheckOffs.Add(grpitem.Id, chk);
							}
						}
					}
				}

				// A check-off whose group item is gone from the order is stale, whatever its
				// technician.
				if (!foundGrpItem)
				{
					oldCheckOffs.Add(chk);
				}
			}

			// Finally, create any new checkoffs
			foreach (var grpitem in groupItems)
			{
				// Only items with no surviving check-off get a new, unchecked record.
				if (!tempCheckOffs.ContainsKey(grpitem.Id))
				{
					var newCheck = VStatic.For<MIVATIXWorkOrderGroupItemCheckOffMember>().CreateBusinessObject() as MIVATIXWorkOrderGroupItemCheckOffMember;
					newCheck.WogrpclWoId = currentWorkOrder.Id;
					newCheck.WogrpclPglId = grpitem.Id;
					newCheck.WogrpclWkId = MIVATIXUtility.WkId;

					newCheck.PglItemTypeName = grpitem.PglItemTypeName;
					newCheck.PglTagName = grpitem.PglTagName;
					newCheck.PglTagDescription = grpitem.PglTagDescription;
					newCheck.PglLocation = grpitem.PglLocation;
					newCheck.PglSublocation = grpitem.PglSubLocation;

					newCheck.WogrpclChecked = false;
					newCheck.SyncStatus = "0";
					tempCheckOffs.Add(grpitem.Id, newCheck);
				}
			}

			// Soft delete any stale checkoffs
			foreach (var check in oldCheckOffs)
			{
				check.SoftDeleteBusinessObject(false);
			}

			// Send listing display a "sorted" List of the table of checkoffs
			GroupItemCheckOffsForDisplay = tempCheckOffs.OrderBy(tmpchk => tmpchk.Value.PglTagName).Select(tmpchk => tmpchk.Value).Cast<object>().ToList();
			// Kept, new and stale records are all queued, so they persist only when the work order
			// is saved.
			currentWorkOrder.ObjectsPendingSave.AddRange(GroupItemCheckOffsForDisplay.Cast<MIVATIXBusinessObject>());
			currentWorkOrder.ObjectsPendingSave.AddRange(oldCheckOffs.Cast<MIVATIXBusinessObject>());
		}

		public void GroupItemCheckClicked(object o, EventArgs ea)
		{
			ListingView.ReloadData();
		}
	}
}
