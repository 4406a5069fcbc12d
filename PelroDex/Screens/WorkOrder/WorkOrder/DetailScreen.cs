/*
 * Event handlers for a tabbed work order detail page that keep the bound MIVATIXWorkOrder and its
 * on-screen controls in step. Most handlers cast BusinessObject to the work order, write fields on
 * it, then call ReloadControl on the affected controls so they show the new values. The item
 * lookup handlers share one sequence: WarrantyCheck, then MWICheck, sometimes ClearLocationData,
 * then RefreshLocationFields. CompletionDateWasModified sets closeTasksOnSave and
 * clearOpenDistributionsOnClose, which UpdateTaskCompletionWhenSaving reads later, so the
 * completion date handler must run before that save step. ShowItemConditionView snapshots the
 * inventory values into the orig fields, and ToggleInventoryConditionFields restores them when the
 * checkbox is cleared.
 */
using System;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using PelroDex.DataModel;
using PelroDex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
	public partial class DetailScreen : MIVATIXTabbedPage
	{
		/// <summary>
		/// Opens the work order's MwiMatterportLink with the platform. When the network is not
		/// reachable, the method returns without showing any message.
		/// </summary>
		public void ViewInVR_Clicked(object o, EventArgs e)
		{
			var bo = BusinessObject as MIVATIXWorkOrder;
			if (MIVATIXUtility.IsNetworkReachable())
				{
				var vrViewerLink = bo.MwiMatterportLink;
				Uri vrViewerUri;
				// An absolute URI is required, so a relative string such as "tour/1" fails
				// TryCreate and shows the alert instead of reaching Device.OpenUri.
				if (string.IsNullOrWhiteSpace(vrViewerLink) || !Uri.TryCreate(vrViewerLink, UriKind.Absolute, out vrViewerUri))
				{
					MIVATIXUtility.FindContainingPage(this).DisplayAlert(MIVATIXUtility.ERROR_TITLE, MIVATIXUtility.Translate("iPadSystemMessages", "msgInvalidVRViewerLink", "Unable to open VR Viewer link"), MIVATIXUtility.OK_BUTTON_TITLE);
				}
				else
				{
					Device.OpenUri(vrViewerUri);
				}
			}
		}

		public async void ShowOnMap_Clicked(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			// The work order's own coordinates are tried first. A null page from that call falls
			// back to the building's coordinates, and only when a building is attached.
			var mapPg = await MIVATIXUtility.ShowOnMap(wo.WoNumber, wo.WoXCoordinate, wo.WoYCoordinate);
			if (mapPg == null && wo.Building != null)
			{
				var building = wo.Building;
				// Builds a three-line label: street, then "city, state zip", then country.
				var bldgAddress = building.FbAddress1 + "\n" + building.FbCity + ", " + building.FbStateCode + " " + building.FbZip + "\n" + building.CountryName;
				mapPg = await MIVATIXUtility.ShowOnMap(building.FbName, building.FbXCoordinate, building.FbYCoordinate, bldgAddress);
			}
			if (mapPg != null)
			{
				await Navigation.PushAsync(mapPg);
			}
		}

		public async void TakeSignature_Clicked(object o, EventArgs e)
		{
			await MIVATIXSignaturePage.TakeSignatureForBusinessObject(this, BusinessObject);
		}

		public void ShowAlertView(object o, EventArgs e)
		{
			// Reloads every flag label before the toggle so the labels match values that
			// AreaFieldChanged or BiomedLookupChanged may have just copied onto the work order.
			asbestosLabel.ReloadControl();
			moldLabel.ReloadControl();
			leadLabel.ReloadControl();
			hazmatLabel.ReloadControl();

			hippaStoresLabel.ReloadControl();
			hippaCreatesLabel.ReloadControl();
			hippaTransmitsLabel.ReloadControl();
			criticalAlarmLabel.ReloadControl();
			lockoutLabel.ReloadControl();

			alertView.IsVisible = !alertView.IsVisible;
		}

		private void StatusChanged(object o, EventArgs e)
		{
			var statusLookup = o as MIVATIXTextFieldLookup;
			// Returns without doing anything when the sender is not a text field lookup or nothing
			// is selected.
			if (statusLookup != null && statusLookup.SelectedObject != null)
			{
				var wo = BusinessObject as MIVATIXWorkOrder;
				var newStatus = statusLookup.SelectedObject as MIVATIXStatus;
				// Copies both the id and the description so the stored status and the displayed
				// status text agree.
				wo.WoSsId = newStatus.Id;
				wo.WoStatus = newStatus.SsDescription;
			}
		}
		public void StaticLookupSelectionChanged(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			// Location is cleared only for item type ids 3 and 5. Other item types keep their
			// location values.
			if (wo.WoItemTypeId == 3 || wo.WoItemTypeId == 5)
			{
				ClearLocationData();
			}
			// The tag is always cleared because it was chosen under the previous item type.
			wo.WoTagId = null;
			wo.WoTagNumber = null;
			wo.WoTagDescription = null;
			WoTagDescriptionField.ReloadControl();

			// Only entries whose child control implements ITMADataControl are reloaded. Other
			// entries are skipped.
			foreach (var entry in itemTypeStaticLookup.Entries)
			{
				var stackLayout = entry.ChildControl;
				var dataView = stackLayout as ITMADataControl;
				if (dataView != null)
				{
					dataView.ReloadControl();
				}
			}
			RefreshLocationFields();
		}

		public void FacilityFieldChanged(object o, EventArgs e)
		{
			RefreshLocationFields();
		}

		public void AreaFieldChanged(object o, EventArgs e)
		{

			// Copies the area's hazard flags onto the work order. A null selection leaves the
			// flags as they were, but the toggle is still reloaded.
			var newArea = area_field.SelectedObject as MIVATIXArea;

			if (newArea != null)
			{
				var wo = BusinessObject as MIVATIXWorkOrder;
				wo.FuAsbestos = newArea.FuAsbestos;
				wo.FuHazardousMaterial = newArea.FuHazardousMaterial;
				wo.FuLead = newArea.FuLead;
				wo.FuMold = newArea.FuMold;
			}

			alertViewToggle.ReloadControl();
		}

		public void BuildingFieldChanged(object o, EventArgs e)
		{
			var building = building_field.SelectedObject as MIVATIXBuilding;

			if (building != null)
			{
				var wo = BusinessObject as MIVATIXWorkOrder;
				// The department comes from the building only when the work order has no
				// department name yet and the building has an FbDpId, so an existing department is
				// kept.
				if (wo != null && string.IsNullOrEmpty(wo.DpName))
				{
					if (building.FbDpId != null)
					{

						wo.DpName = building.DpName;
						wo.WoDpId = building.FbDpId;
						departmentField.ReloadControl();
					}
				}
			}
		}

		#region CE Methods
		/// <summary>
		/// Equipment, asset, tool, vehicle and IT changes keep the location values. Entity and
		/// group changes clear them first.
		/// </summary>
		public void EquipmentLookupChanged(object o, EventArgs e)
		{
			// WarrantyCheck is async void and is not awaited, so MWICheck and
			// RefreshLocationFields run before the user answers any warranty prompt.
			WarrantyCheck(o, e);
			MWICheck();
			RefreshLocationFields();
		}

		public void AssetLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();
			RefreshLocationFields();
		}

		public void EntityLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();
			ClearLocationData();
			RefreshLocationFields();
		}

		public void GroupLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();
			ClearLocationData();
			RefreshLocationFields();
		}
		public void ToolLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();
			RefreshLocationFields();
		}

		public void VehicleLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();
			RefreshLocationFields();
		}

		public void ITEquipmentLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();
			RefreshLocationFields();
		}

		public void BiomedLookupChanged(object o, EventArgs e)
		{
			WarrantyCheck(o, e);
			MWICheck();

			// Copies the HIPAA and critical alarm flags from the selected biomed item, then
			// reloads the alert toggle so it reflects them.
			var biomed = biomedLookup.SelectedObject as TMACEEquipment;
			if (biomed != null)
			{
				var wo = BusinessObject as MIVATIXWorkOrder;
				wo.CeHippaTransmits = biomed.CeHippaTransmits;
				wo.CeHippaCreates = biomed.CeHippaCreates;
				wo.CeHippaStores = biomed.CeHippaStores;
				wo.CeCriticalAlarm = biomed.CeCriticalAlarm;
			}
			alertViewToggle.ReloadControl();
			RefreshLocationFields();
		}
		#endregion

		public async void ShowItemConditionView(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			// The snapshot is taken only when the view is opening. A later cancel, meaning the
			// checkbox is unchecked, restores these values.
			if (!itemConditionView.IsVisible)
			{
				//if the user cannot update the inventory condition, we will hold onto the original values
				//and set them back to their original values if the user cancels.  The user must explicitly
				//update WoCanUpdateInvCond to be allowed to change the condition and this must be true (if disabled, checkbox is not visible)
				origLastInvDate = wo.InventoryLastDate;
				origLastLocation = wo.InventoryLastLocation;
				origInvConditionId = wo.InventoryIncId;
				origInvCondition = wo.InventoryCondition;
				origInvTechId = wo.InventoryWkId;
				origInvTechFullName = wo.InventoryWkFullName;
				ToggleInventoryConditionFields(o, e);
			}
			itemConditionView.IsVisible = !itemConditionView.IsVisible;
			if (itemConditionView.IsVisible)
			{
				// Scrolls so the condition button sits 5 units below the top of the scroll view.
				await woScrollView.ScrollToAsync(0, itemConditionButton.Y - 5, false);
			}
		}

		public void ToggleInventoryConditionFields(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
				// The date is set to now first. An unchecked box then overwrites it with the saved
				// original, so the new date survives only when the box is checked.
				wo.InventoryLastDate = DateTime.Now;
			if(!invCanUpdateCondCheckbox.IsChecked)
			{
				wo.InventoryLastDate = origLastInvDate;
				wo.InventoryLastLocation = origLastLocation;
				wo.InventoryIncId = origInvConditionId;
				wo.InventoryCondition = origInvCondition;
				wo.InventoryWkId = origInvTechId;
				wo.InventoryWkFullName = origInvTechFullName;
				invTechIdField.ReloadControl();
				invLocationField.ReloadControl();
				invCondIdField.ReloadControl();
				invTechIdField.IsEnabled = false;
				invLocationField.IsEnabled = false;
				invCondIdField.IsEnabled = false;
			}
			else
			{
				invTechIdField.IsEnabled = true;
				invLocationField.IsEnabled = true;
				invCondIdField.IsEnabled = true;
			}
			invCondLastDateField.ReloadControl();
		}

		public async void ShowAlertWarrantyView(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			await DisplayAlert(wo.AlertWarrantyTitle, wo.AlertWarrantyInfoMessage, MIVATIXUtility.OK_BUTTON_TITLE);

		}

		public async void WarrantyCheck(object o, EventArgs e)
		{
			// Only a selected item that implements ITMAMWI and has a non-null MWIWarrantyExpires
			// triggers the prompt.
			var itemTypeLookup = itemTypeStaticLookup.DependentControl as MIVATIXTextFieldLookup;

			if (itemTypeLookup != null)
			{
				var item = itemTypeLookup.SelectedObject;

				var mwi = item as ITMAMWI;
				if(mwi != null)
				{
					if (mwi.MWIWarrantyExpires != null)
					{
						var wo = BusinessObject as MIVATIXWorkOrder;
						// Cancel pops this page off the navigation stack. OK stores the expiration
						// on the work order and reloads the warranty toggle.
						if (!await DisplayAlert(wo.AlertWarrantyTitle, wo.AlertWarrantyMessage, MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE))
						{
							await Navigation.PopAsync();
						}
						else
						{
							wo.WoWarrantyExpiration = mwi.MWIWarrantyExpires;
							alertWarrantyViewToggle.ReloadControl();
						}
					}
				}
			}

		}

		public void ShowServiceInterruptAlertView(object o, EventArgs e)
		{
			// Both views flip together, so if they start with opposite visibility, exactly one of
			// them shows at a time.
			serviceInterruptView.IsVisible = !serviceInterruptView.IsVisible;
			serviceInterruptAlertView.IsVisible = !serviceInterruptAlertView.IsVisible;
		}

		public void MWICheck()
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			// The visibility of this language-string entry decides whether the MWI button can
			// appear at all.
			var mwiButton = MIVATIXUtility.GetLangstring("mGOWorkOrderIdentity", "btnExpandMWIView");

			if (mwiButton.IsVisible) // is the MWI enabled?
			{
				// A negative Id hides the button and stops the check.
				if (wo.Id < 0)
				{
					showMWIButton.IsVisible = false;
					return;
				}

				if (wo.IsOnMWI) // MWI W/O
				{
					// When the tag number changes on a work order that is on MWI, its MWI fields
					// are cleared and the button is hidden.
					if (wo.TagNumberChanged()) // MWI Tag Changed
					{
						// clear MWI fields
						wo.ClearMWIFields();
						showMWIButton.IsVisible = false;
					}
				}
				// Item type null, 3, or 7 through 10 hides the button; for example, type 8 hides
				// it. Other types show it only when IsOnMWI is true, and otherwise leave it
				// unchanged.
				if(wo.WoItemTypeId == null || wo.WoItemTypeId == 3 ||
				   (wo.WoItemTypeId >= 7 && wo.WoItemTypeId <= 10))
				{
					showMWIButton.IsVisible = false;
					return;
				}

				if(wo.IsOnMWI)
				{
					showMWIButton.IsVisible = true;
				}
			}
			else
			{
				showMWIButton.IsVisible = false;
			}
		}

		public void ShowExpandedMWIAreaView(object o, EventArgs e)
		{
			expandedMWIAreaView.IsVisible = !expandedMWIAreaView.IsVisible;
			// ScrollToAsync is not awaited, so the method returns before scrolling finishes.
			woScrollView.ScrollToAsync(0, MWIButtonStackLayout.Y - 5, false);
		}
		#region Task Completion
		/// <summary>
		/// Needs a priority with a due interval, an interval type and a request date. Otherwise
		/// nothing changes, including the work center fields.
		/// </summary>
		public void UpdateDueDatesForPriority(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			var priority = wo.Priority;

			if (priority != null && priority.PriDueInterval != null && priority.PriDueIntervalType != null && wo.WoRequestDate != null)
			{
				var requestDate = wo.WoRequestDate.Value;

				var tasks = wo.WorkOrderTasks;
				foreach (var wta in tasks)
				{
					// Every task gets the same due date, computed from the request date, and is
					// saved right away.
					wta.WotaskDueDate = priority.AddPriorityTime(requestDate);
					wta.SaveBusinessObject(true);
				}

				//if user did not select a repair center (which belong to a work center) we should clear these out
				if (repCenterLookup.SelectedObject == null || (repCenterLookup.SelectedObject as MIVATIXRepairCenter).RcWcId == null)
				{
					// Clears the work center type when there is no repair center or the repair
					// center has no RcWcId.
					typeField.SelectedObject = null;
					wo.WoWcCombinedId = null;
					wo.WcDescription = null;
					typeField.ReloadControl();
				}
			} 
		}

		/// <summary>
		/// Runs at save time. Only tasks with no completion date take the work order's date, and
		/// only those tasks receive the clear-distributions flag.
		/// </summary>
		public void UpdateTaskCompletionWhenSaving()
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			if (closeTasksOnSave)
			{
				var tasks = wo.WorkOrderTasks;
				foreach (var wta in tasks)
				{
					if (!wta.WotaskCompletionDate.HasValue)
					{
						wta.WotaskCompletionDate = wo.WoCompletionDate;
						if (clearOpenDistributionsOnClose)
						{
							wta.ClearOpenDistributionsOnClose = true;
						}
					}
				}
			}
		}

		public async void CompletionDateWasModified(object o, EventArgs e)
		{
			var wo = BusinessObject as MIVATIXWorkOrder;

			if (wo.WoCompletionDate == null)
			{
				//user is clearing the work order completion date, do not push date down to child tasks
				closeTasksOnSave = false;
			}
			else
			{
				closeTasksOnSave = true; //WO moved to closed status, set any tasks that are not closed as closed

				var tasks = wo.WorkOrderTasks;
				// Any single task with open distributions is enough to prompt the user.
				bool hasOpenDistributions = false;
				foreach (var wta in tasks)
				{
					if (wta.HasOpenDistributions)
					{
						hasOpenDistributions = true;
					}
				}

				if (hasOpenDistributions)
				{
					// When closing with distributions is allowed, the user picks clear, leave or
					// cancel. Otherwise the user can only clear all of them or cancel.
					if (wo.AllowDistribCloseWorkOrders)
					{
						var title = MIVATIXUtility.Translate("iPadSystemMessages", "lblOpenDistributions", "Open Distributions");
						var message = MIVATIXUtility.Translate("iPadSystemMessages", "msgOpenDistributionsSomeTasks", "Some tasks may have open distributions pending. What would you like to do with these distributions?");
						var btnLeave = MIVATIXUtility.Translate("iPadSystemMessages", "titleLeaveDistributionsOpen", "Leave distributions open.");
						var btnClear = MIVATIXUtility.Translate("iPadSystemMessages", "lblClearDistributions", "Clear Distributions");
						var response = await DisplayActionSheet(title, message, btnClear, new string[] { btnLeave, "Cancel" });
						if (response == btnClear)
						{
							clearOpenDistributionsOnClose = true;
						}
						else if (response == btnLeave)
						{
							clearOpenDistributionsOnClose = false;
							//do nothing but let WO completion continue
						}
						else
						{
							// Any response other than the clear or leave button undoes the
							// completion by nulling the date and turning off both flags.
							clearOpenDistributionsOnClose = false;
							closeTasksOnSave = false;
							wo.WoCompletionDate = null;
						}
					}
					else
					{
						var title = MIVATIXUtility.Translate("iPadSystemMessages", "titleOpenDistributions", "Open Distributions");
						var message = MIVATIXUtility.Translate("iPadSystemMessages", "msgOpenDistributionsClearAll", "This task may have open distributions and cannot be completed.  Would you like to clear all distributions?");
						var clearAll = await DisplayAlert(title, message, MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE);

						if (clearAll)
						{
							clearOpenDistributionsOnClose = true;
						}
						else
						{
							// Declining to clear the distributions reverts the completion the same
							// way as a cancel.
							clearOpenDistributionsOnClose = false;
							closeTasksOnSave = false;
							wo.WoCompletionDate = null;
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Nulls both the id and the display name at each of the four location levels, so the
		/// lookups show empty.
		/// </summary>
		public void ClearLocationData()
		{
			var wo = BusinessObject as MIVATIXWorkOrder;
			wo.WoFuId = null;
			wo.FuUnitNumber = null;
			wo.WoFfId = null;
			wo.FfCode = null;
			wo.WoFbId = null;
			wo.FbName = null;
			wo.WoFdId = null;
			wo.FdName = null;
		}
		/// <summary>
		/// Reloads the five location controls from the work order's current values.
		/// </summary>
		public void RefreshLocationFields()
		{
			location_field.ReloadControl();
			facility_field.ReloadControl();
			building_field.ReloadControl();
			floor_field.ReloadControl();
			area_field.ReloadControl();
		}
	}
}
