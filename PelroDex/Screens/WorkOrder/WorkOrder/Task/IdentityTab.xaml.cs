using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using PelroDex.DataModel;
using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.UI;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	public partial class IdentityTab : EvriDor.UI.MIVATIXDetailPage
	{
		/// <summary>
		/// Set just before this page changes a checkbox itself. The checkbox handler that then
		/// fires sees it, clears it and skips recomputing dates. Any path that ends up changing
		/// nothing must clear it too, or the user's next real click gets swallowed.
		/// </summary>
		private bool chkBoxToggledProgrammatically;
		private bool closeReloaded;
		private bool finishReloaded;

		public IdentityTab()
		{
			InitializeComponent();

			checksReqImage.Source = ImageSource.FromFile("ChecksReqd48.png");
		}

		/// <summary>
		/// Visibility comes first because EnableCloseFinishDatesCheckboxes reads the same
		/// labor-required flags to decide which date pickers stay editable.
		/// </summary>
		protected override void PageInitialization()
		{
			base.PageInitialization();

			// Determine whether or not some boolean gauges are visible.

			HandleBooleanViews();
			EnableCloseFinishDatesCheckboxes();
			SetupLPO();
		}

		/// <summary>
		/// Re-run after every task or trade change, since the labor-required flags behind the labor
		/// view can change with the selection.
		/// </summary>
		private void HandleBooleanViews()
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;

			// What's hidden and what isn't?

			EvriDor.UI.MIVATIXBooleanView arrivalNotif = shutdownNotification;
			EvriDor.UI.MIVATIXBooleanView checksReq = bv_checksReq;
			EvriDor.UI.MIVATIXBooleanView assignedToSelfNotif = bv_assignedToSelf;

			arrivalNotif.IsVisible = tsk.HideNotification;
			assignedToSelfNotif.IsVisible = tsk.OriginatedOnDevice;

			// The labor view shows when labor blocks either the finish or the close, and those
			// same flags disable the matching date picker.
			bv_laborRequired.IsVisible = tsk.ShowLaborRequired;
		}

		/// <summary>
		/// WillSave runs before the sync flags are computed, so UpdateSyncStatus works on the
		/// task's prepared state.
		/// </summary>
		public override void PageWillAppear()
		{
			base.PageWillAppear();
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;

			tsk.WillSave();

			// Save the status and current dirty flags.

			UpdateSyncStatus();
		}

		/// <summary>
		/// Dates copied from the inspection result are applied only after the pickers' enabled
		/// state has been worked out again, because that copy is skipped for disabled pickers.
		/// </summary>
		public override void PageWillReappear()
		{
			base.PageWillReappear();

			// Determine whether or not some boolean gauges are visible.

			HandleBooleanViews();
			EnableCloseFinishDatesCheckboxes();
			HandleCloseFinishDatesFromGI();
		}

		/// <summary>
		/// Copies completion and finish dates from the general inspection result into the task. An
		/// inspection date is copied only when the task has no date of its own, so returning to the
		/// page never overwrites what the user picked.
		/// </summary>
		private void HandleCloseFinishDatesFromGI()
		{
			// With both pickers locked there is nothing to fill, and the task's dates are left as
			// they are.
			if (!closeDT.IsEnabled && !finishDT.IsEnabled)
			{
				// Only attempt change these values from GI if they're actually open for editing!

				return;
			}

			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXGenInspectionResult gir = tsk.GeneralInspectionResult;

			if (gir != null)
			{
				if (gir.WorkOrderTask.WotaskCompletionDate.HasValue && closeDT.IsEnabled)
				{
					// Only change this datepicker's value once from the GIR - if we somehow run into
					// it a second time, we'd otherwise blow away the user's selection, and nobody wants that.

					if (!tsk.WotaskCompletionDate.HasValue)
					{
						tsk.WotaskCompletionDate = gir.WorkOrderTask.WotaskCompletionDate;

						// Reload the picker so it reflects the new datetime setting, and
						// then change the value of its selected date's checkbox.

						closeDT.ReloadControl();
						// The checkbox follows the copied date, so a filled date shows as checked.
						SynchronizeCheckboxesWithValues(closeDT, tsk);
					}
				}

				if (gir.WorkOrderTask.WotaskFinishDate.HasValue && finishDT.IsEnabled)
				{
					// Only change this datepicker's value once from the GIR - if we somehow run into
					// it a second time, we'd otherwise blow away the user's selection, and nobody wants that.

					if (!tsk.WotaskFinishDate.HasValue)
					{
						tsk.WotaskFinishDate = gir.WorkOrderTask.WotaskFinishDate;

						// Reload the picker so it reflects the new datetime setting, and
						// then change the value of its selected date's checkbox.

						finishDT.ReloadControl();
						SynchronizeCheckboxesWithValues(finishDT, tsk);
					}
				}
			}
		}

		/// <summary>
		/// A picker is editable only when labor isn't required for that step and the task allows
		/// setting that date. When the finish picker is locked, the finish flag and date are
		/// cleared only for a new task (negative Id). A locked close picker likewise clears the close
		/// flag and completion date only for a new task.
		/// </summary>
		private void EnableCloseFinishDatesCheckboxes()
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;

			finishDT.IsEnabled = !tsk.ShowLaborRequiredForFinish && tsk.CanSetFinishDateOnTask;
			closeDT.IsEnabled = !tsk.ShowLaborRequiredForClose && tsk.CanSetCloseDateOnTask;

			if (finishDT.IsEnabled)
			{
				finishChkBox.IsEnabled = true;
			}
			else
			{
				finishChkBox.IsEnabled = false;

				// Negative Id marks a task not yet stored on the server, such as a freshly created
				// corrective one.
				if (tsk.Id < 0)
				{
					// Only change the checkbox when this is a new task (e.g. canned corrective action), as we don't want to change a 
					// closed task's finish date!

					tsk.WotaskFinishTask = false;
					tsk.WotaskFinishDate = null;
				}
			}

			if (closeDT.IsEnabled)
			{
				closeChkBox.IsEnabled = true;
			}
			else
			{
				closeChkBox.IsEnabled = false;

				if (tsk.Id < 0)
				{
					tsk.WotaskCloseTask = false;
					tsk.WotaskCompletionDate = null;
				}
			}

			// Both checkboxes are brought in line with the dates, which may just have been cleared
			// above.
			SynchronizeCheckboxesWithValues(closeDT, tsk);
			SynchronizeCheckboxesWithValues(finishDT, tsk);
		}

		/// <summary>
		/// Stamps the local time and the current worker, then saves at once, so acknowledging
		/// doesn't wait for the Save button.
		/// </summary>
		public void Acknowledge_Clicked(System.Object o, EventArgs e)
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;

			tsk.WotaskAcknowledgedDate = DateTime.Now;
			tsk.WotaskAcknowledgedById = MIVATIXUtility.WkId;

			tsk.SaveBusinessObject();

			BusinessObjectDidChange();
		}

		public override void SaveClicked(System.Object o, System.EventArgs evtargs)
		{
			// Sync flags must be set before the base save writes the records, or they won't be
			// persisted.
			BeforeObjectSave();
			base.SaveClicked(o, evtargs);
		}

		/// <summary>
		/// Sync status values used here: "0" unchanged, "1" new, "2" updated. A new task (negative
		/// Id) is always "1", and its work order becomes "2" only when the work order already
		/// exists on the server. An existing task moves from "0" to "2" and marks its work order
		/// "2" as well.
		/// </summary>
		private void BeforeObjectSave()
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

			if (tsk.HasChanges || (tsk.Id < 0))
			{
				// WO get sync status of 2 when tsk is in 2 state, or 1 is in a 1 state

				if (tsk.Id < 0)
				{
					tsk.SyncStatus = "1";

					if (wo.Id > 0)
					{
						wo.SyncStatus = "2";
					}
				}
				else if (tsk.SyncStatus.Equals("0"))
				{
					tsk.SyncStatus = "2";

					if (wo.SyncStatus.Equals("0") || wo.Id > 0)
					{
						wo.SyncStatus = "2";
					}
				}
			}

			// A new or edited comment also pushes its task and work order into the updated state,
			// even when the task fields themselves are unchanged.
			foreach (MIVATIXWorkOrderTaskComment comment in tsk.TaskComments)
			{
				// Check for sync status.  If it's 1 or 2 (new or updated), set the work order's status, too.

				if (comment.SyncStatus.Equals("2") || comment.SyncStatus.Equals("1"))
				{
					// Update the work order's sync status based on work order task's sync status.

					if (tsk.Id < 0)
					{
						if (wo.Id > 0)
						{
							wo.SyncStatus = "2";
						}
					}
					else if (tsk.SyncStatus.Equals("0"))
					{
						tsk.SyncStatus = "2";

						if (wo.SyncStatus.Equals("0") || wo.Id > 0)
						{
							wo.SyncStatus = "2";
						}
					}
				}
			}
		}

		public void TradeLookupValueChanged(object o, EventArgs e)
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;

			// Only runs when IsRefresh is set, so loading the lookup's value doesn't rewrite the
			// trade record.
			if (MIVATIXUtility.IsRefresh)
			{
				if (singleTradeLookup.SelectedObject != null)
				{
					MIVATIXDbConnection dbInstance = MIVATIXUtility.SharedDbConnection;

					// Find or create a relevant join record for this trade.

					MIVATIXTrade t = (MIVATIXTrade)singleTradeLookup.SelectedObject;

					List<MIVATIXWorkOrderTaskTrade> trades = dbInstance.QueryForRecords<MIVATIXWorkOrderTaskTrade>(new Dictionary<string, object>
					{
						{ "WotradeWoTaskId", tsk.Id}
					});
					// Each task keeps at most one trade join record here. The first match is
					// reused, and a new one is created only when none exists.
					MIVATIXWorkOrderTaskTrade wot = trades.Count == 0 ? MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskTrade>() : trades[0];

					wot.WotradeFtrId = t.Id;
					wot.WotradeWotaskId = tsk.Id;
					wot.FtrCode = t.FtrCode;
					// Read after WotradeFtrId is set, so the description comes from the newly
					// chosen trade.
					wot.FtrDescription = wot.Trade?.FtrDescription;

					tsk.WotaskFtrId = t.Id;
					tsk.FtrCode = t.FtrCode;

					dbInstance.Update(wot);
				}
				else
				{
					// What if we didn't select a trade?

					tsk.WotaskFtrId = null;
					tsk.FtrCode = null;
					singleTradeLookup.SelectedObject = null;
					singleTradeLookup.SelectedValue = null;
					singleTradeLookup.SelectedLabel = null;
					singleTradeLookup.ReloadControl();
				}
			}
		}

		/// <summary>
		/// Applies a chosen job library entry: it saves the task and its trade record, fills the
		/// trade lookup, and may fill action requested and due date. Clearing the job clears both
		/// trade lookups. The pickers are always reloaded at the end, because the labor flags may
		/// have changed.
		/// </summary>
		public void TaskLookupValueChanged(object o, EventArgs e)
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

			if (taskLookup.SelectedObject != null)
			{
				// Figure out what we need to change based on the selected object.

				MIVATIXJobLibrary job = (MIVATIXJobLibrary)taskLookup.SelectedObject;

				// First, Save the record to the database NOW so we don't get a circular reference
				// or accidentally try and update a record that DNE, like the auto-created trade stuff 
				// below does.

				if (MIVATIXUtility.IsRefresh)
				{
					// The task is saved before the join record is written so that the record
					// refers to a task row that already exists.
					tsk.SaveBusinessObject();

					// Create or update a MIVATIXWorkOrderTaskTrade object for the library item's trade and save it to the database.

					MIVATIXDbConnection dbInstance = MIVATIXUtility.SharedDbConnection;

					// Find or create a relevant join record for this trade.

					List<MIVATIXWorkOrderTaskTrade> trades = dbInstance.QueryForRecords<MIVATIXWorkOrderTaskTrade>(new Dictionary<string, object>
					{
						{ "WotradeWoTaskId", tsk.Id}
					});
					// The first existing join record for the task is reused, so selecting another
					// job swaps the trade instead of adding a second one.
					MIVATIXWorkOrderTaskTrade wot = trades.Count == 0 ? MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskTrade>() : trades[0];

					wot.WotradeFtrId = job.FoFtrID;
					wot.WotradeWotaskId = tsk.Id;
					wot.FtrCode = job.FtrCode;
					wot.FtrDescription = wot.Trade?.FtrDescription;

					tsk.WotaskFtrId = job.FoFtrID;
					tsk.FtrCode = job.FtrCode;

					// We need to save this sometime - I don't want to get wrapped up in all the issues with the line of business object class's save method,
					// so we're gonna brute force it ourselves until we can make time to look into what's going on there.

					dbInstance.Update(wot);
				}

				// Check to see what trades are associated with the library item.

				if (!tsk.IsTaskMultiTrade)
				{
					// Is single trade - the setter will automatically spit out all the relevant values we need.

					singleTradeLookup.SelectedValue = job.FoFtrID;
					singleTradeLookup.SelectedLabel = job.FtrCode;
					singleTradeLookup.ReloadControl();
				}

				// Action requested is filled only when it is blank, and only if the job requires
				// it or technician preference 1032 is above zero.
				if (string.IsNullOrWhiteSpace(wo.WoActionRequested) && (job.FoRequireActionRequested > 0 || MIVATIXTechnicianPref.GetPreferenceById(1032)?.IntValue > 0))
				{
					// Only set this if it doesn't have anything relevant in it ('cause don't overwrite) and this config value is on.

					wo.WoActionRequested = job.FoDescription;
				}

				// Check for the Due Date and for the existence of Due Wait times on the associated work order priority object.

				if (!tsk.WotaskDueDate.HasValue && wo.WoPriId.HasValue && wo.Priority.PriDueIntervalType != null && wo.Priority.PriDueInterval != null)
				{
					// Set only when the task has no due date yet and the priority defines both a
					// due interval and its type. The interval is added to the work order's request
					// date.
					tsk.WotaskDueDate = wo.Priority.AddPriorityTime(wo.WoRequestDate);
				}
			}
			else
			{
				// Clear the task's trade.

				if (MIVATIXUtility.IsRefresh)
				{
					tsk.WotaskFtrId = null;
					tsk.FtrCode = null;
				}

				// Remove the associated trade.

				singleTradeLookup.SelectedObject = null;
				singleTradeLookup.SelectedValue = null;
				singleTradeLookup.SelectedLabel = null;
				singleTradeLookup.ReloadControl();

				// Clear the multi-trade selection.

				multiTradeLookup.SelectedObjects = null;
				multiTradeLookup.SelectedObject = null;
				multiTradeLookup.ReloadControl();
			}

			// There are a bunch of reasons to visit this function, so we need to ensure that we still handle the show/hide
			// logic associated with the labor required (for close date).

			HandleBooleanViews();

			// Lastly, reload the datepicker controls to incorporate the changes made in here.

			finishDT.ReloadControl();
			closeDT.ReloadControl();
			// Must run after the reloads so the checkbox enable state and cleared dates match the
			// pickers as they now stand.
			EnableCloseFinishDatesCheckboxes();
		}

		public async void FinishDateValueChanged(System.Object o, System.EventArgs e)
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

			// Check to see if we've reloaded this piece of code for some reason or another
			// This is important because there's a few things going on with the datepicker overall:

			// 1) The fiddle-de-dee with the Price Before LPO function
			// 2) The fact that the control resets before we're allowed to save it off
			// 3) If they pick a datetime, hit 'cancel', and then resave the records, they'll get wiped

			// Checking like so allows us to come in, provide the alerts, and then keep our current determination
			// without overwriting it.

			if (!finishReloaded)
			{
				// The alerts are skipped while finishReloaded is set, so a reload of the picker
				// keeps the current checkbox state.
				await SaveControlsToDb(o, wo, tsk);
			}
		}

		public async void FinishChkBoxValueChanged(System.Object o, System.EventArgs e)
		{
			if (!chkBoxToggledProgrammatically)
			{
				// If we clicked the checkbox without it being done programmatically, then we set the finish/completion dates accordingly.

				MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
				MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

				if (tsk.WotaskFinishTask)
				{
					// Checking keeps any date already picked and falls back to now only when the
					// date is empty. Unchecking always clears the date.
					tsk.WotaskFinishDate = tsk.WotaskFinishDate.HasValue ? tsk.WotaskFinishDate : DateTime.Now;
				}
				else
				{
					tsk.WotaskFinishDate = null;
				}

				// Perform tasks associated with the alerts.

				await SaveControlsToDb(o, wo, tsk);
			}
			else
			{
				// This change came from code, so the flag is consumed and no dates are touched.
				chkBoxToggledProgrammatically = false;
			}
		}

		public async void CloseDateValueChanged(System.Object o, System.EventArgs e)
		{
			MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

			// Check to see if we've reloaded this piece of code for some reason or another
			// This is important because there's a few things going on with the datepicker overall:

			// 1) The fiddle-de-dee with the Price Before LPO function
			// 2) The fact that the control resets before we're allowed to save it off
			// 3) If they pick a datetime, hit 'cancel', and then resave the records, they'll get wiped

			// Checking like so allows us to come in, provide the alerts, and then keep our current determination
			// without overwriting it.

			if (!closeReloaded)
			{
				await SaveControlsToDb(o, wo, tsk);
				// Close changes also get the account class warning, which finish changes do not.
				await ShowOpenDistribAlert(wo, tsk);
			}
		}

		public async void CloseChkBoxValueChanged(System.Object o, System.EventArgs e)
		{
			if (!chkBoxToggledProgrammatically)
			{
				// If we clicked the checkbox without it being done programmatically, then we set the finish/completion dates accordingly.

				MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
				MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

				if (tsk.WotaskCloseTask)
				{
					tsk.WotaskCompletionDate = tsk.WotaskCompletionDate.HasValue ? tsk.WotaskCompletionDate : DateTime.Now;
				}
				else
				{
					tsk.WotaskCompletionDate = null;
				}

				// Perform tasks associated with the alerts.

				await SaveControlsToDb(o, wo, tsk);

				await ShowOpenDistribAlert(wo, tsk);
			}
			else
			{
				chkBoxToggledProgrammatically = false;
			}
		}

		/// <summary>
		/// Returns true when the work order has labor. The cached flags are tried first; if they
		/// don't apply, the local labor table is queried. When a work order not yet on the server
		/// turns out to have labor, the flag is cached on it for the next visit.
		/// </summary>
		private bool HasLabor(MIVATIXWorkOrderTask tsk)
		{
			MIVATIXDbConnection dbInstance = MIVATIXUtility.SharedDbConnection;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

			// Because we create a new WO as soon as we finish the above-mentioned query if they need one now, we need
			// to ensure that record is stored somewhere accessible between visits.

			bool hasLaborToSaveForNewWO = wo.HasLaborToSaveForNewWO.GetValueOrDefault();
			bool hasSavedLaborOnServer = wo.HasSavedLaborOnServer.GetValueOrDefault();
			
			// Only the flag that fits the work order's state counts: the new-work-order flag for
			// negative Ids and the server flag for positive ones.
			if (!((wo.Id < 0 && hasLaborToSaveForNewWO) || (wo.Id > 0 && hasSavedLaborOnServer)))
			{
				if (dbInstance.QueryForRecords<MIVATIXWorkOrderLabor>(new Dictionary<string, object>
				{
					{"FworWoId", tsk.WotaskWoId}
				}).Count == 0)
				{
					return false;
				}
				else
				{
					// Only save to local db whenever labor to save for wo has changed

					if (wo.Id < 0)
					{
						wo.HasLaborToSaveForNewWO = true;
					}
				}
			}

			return true;
		}

		// Note:  The annoying part about this function is that once the user has a pop up
		// tell them an action has been taken without their permission, we run into the scenario
		// where the user saves, the form resets, and then the user isn't notified properly.  Thus, when
		// we actually save the records, we need a way to differentiate between us not doing anything with
		// the repeated save in PrePriceBeforeLPO and the user hitting the reset button.  That's what this
		// function helps us do.

		private async System.Threading.Tasks.Task HandleCloseAndFinishAlerts(System.Object o, MIVATIXWorkOrder wo, MIVATIXWorkOrderTask tsk)
		{
			// Section for handling date changes with accompanying alert while/parallel showing the appropriate checkboxes



			// =========================================================
			// Section for the Completion Date section and it's alerts =
			// =========================================================

			if ((o.Equals(closeDT) || o.Equals(closeChkBox)))
			{
				// Whenever we deviate from the programmatic defined flow, spit this flag out so we don't jump into some recursion issue.
				chkBoxToggledProgrammatically = true;

				// Check for the existence of a close date, and see what else we need to do on this front.

				if (tsk.WotaskCompletionDate == null && closeChkBox.IsChecked)
				{
					// As soon as this happens, we need to uncheck the checkbox, but we only bring that alert up when we attempt to save the record.

					// Checked the checkbox, yet there's a lack of datetime here.

					closeChkBox.CheckboxControl.IsChecked = false;
				}
				else if (tsk.WotaskCompletionDate != null && !closeChkBox.IsChecked)
				{
					// Inverse of the above.

					closeChkBox.CheckboxControl.IsChecked = true;
				}
				else
				{
					// Nothing was changed, so no checkbox event will fire to clear the flag. It is
					// cleared here instead.
					chkBoxToggledProgrammatically = false;
				}
			}

			// ====================================================
			// Section for the Finish Date section and it's alerts=
			// ====================================================

			if ((o.Equals(finishDT) || o.Equals(finishChkBox)) && finishDT.IsEnabled)
			{
				// Whenever we deviate from the programmatic defined flow, spit this flag out so we don't jump into some recursion issue.
				chkBoxToggledProgrammatically = true;

				// Check for the existence of a close date, and see what else we need to do on this front.

				if (tsk.WotaskFinishDate == null && finishChkBox.IsChecked)
				{
					// As soon as this happens, we need to uncheck the checkbox, but we only bring that alert up when we attempt to save the record.

					// Checked the checkbox, yet there's a lack of datetime here.

					finishChkBox.CheckboxControl.IsChecked = false;
				}
				else if (tsk.WotaskFinishDate != null && !finishChkBox.IsChecked)
				{
					// Inverse of the above.

					finishChkBox.CheckboxControl.IsChecked = true;
				}
				else
				{
					chkBoxToggledProgrammatically = false;
				}
			}

		}

		// Note:  The following two functions deviate from how the original app performs the update, where if there's a Close Task update
		// dialog, the alert popup fires several times.

		private void SynchronizeCheckboxesWithValues(object o, MIVATIXWorkOrderTask tsk)
		{
			// ============================================
			// Merge the datepicker with the associated box
			// ============================================

			// Close date section.

			if (o.Equals(closeDT) || o.Equals(closeChkBox))
			{
				// Keep track of programmatic stuff so we don't get locked in recursion limbo.

				chkBoxToggledProgrammatically = true;

				if (tsk.WotaskCompletionDate == null && closeChkBox.IsChecked)
				{
					// As soon as this happens, we need to uncheck the checkbox, but we only bring that alert up when we attempt to save the record.

					// Checked the checkbox, yet there's a lack of datetime here.

					closeChkBox.CheckboxControl.IsChecked = false;
				}
				else if (tsk.WotaskCompletionDate != null && !closeChkBox.IsChecked)
				{
					// Inverse of the above.

					closeChkBox.CheckboxControl.IsChecked = true;
				}
				else
				{
					chkBoxToggledProgrammatically = false;
				}
			}

			// Finish date section.

			if (o.Equals(finishDT) || o.Equals(finishChkBox))
			{
				// Keep track of programmatic stuff so we don't get locked in recursion limbo.

				chkBoxToggledProgrammatically = true;

				if (tsk.WotaskFinishDate == null && finishChkBox.IsChecked)
				{
					// As soon as this happens, we need to uncheck the checkbox, but we only bring that alert up when we attempt to save the record.

					// Checked the checkbox, yet there's a lack of datetime here.

					finishChkBox.CheckboxControl.IsChecked = false;
				}
				else if (tsk.WotaskFinishDate != null && !finishChkBox.IsChecked)
				{
					// Inverse of the above.

					finishChkBox.CheckboxControl.IsChecked = true;
				}
				else
				{
					chkBoxToggledProgrammatically = false;
				}
			}
		}

		/// <summary>
        /// Method to update sync status based on state of self and associated WO
        /// </summary>
        private void UpdateSyncStatus()
		{
			// Runs on every appearance. A new task is forced to "1". An existing task whose status
			// is "0" is set to "2", and its work order is lifted from "0" to "2".
			var wot = BusinessObject as MIVATIXWorkOrderTask;
			var wo = wot.CurrentWorkOrder;
			// See if anything has changed in this WOT
			if (wot.HasChanges || (wot.Id < 0))
			{
				// WO get sync status of 2 when wot is in 2 state, or 1 is in a 1 state
				// keep sync status of wot at 1 if that's what it was from the load of the record
				if (wot.Id < 0)
				{
					wot.SyncStatus = "1";
					if (wo.Id > 0)
						wo.SyncStatus = "2";
				}
				else if (wot.SyncStatus.Equals("0"))
				{
					wot.SyncStatus = "2";

					if (wo.SyncStatus.Equals("0"))
					{
						wo.SyncStatus = "2";
					}
				}
			}
		}

		/// <summary>
		/// A corrective work order is offered only for a failure code that allows it, and only when
		/// the work order's type is designated 2. When the type has a parent, the parent type's
		/// designation decides instead of the type's own.
		/// </summary>
		private async void FailureLookupChanged(System.Object o, EventArgs e)
		{
			MIVATIXWorkOrder wo = (this.BusinessObject as MIVATIXWorkOrderTask).CurrentWorkOrder;
			// Get the associated failure object.

			MIVATIXFailureCode failureCode = failureLookup.SelectedObject as MIVATIXFailureCode;

			// Check to see if we can initialize corrective actions.

			if (failureCode != null && failureCode.CanGenerateCorrectiveWorkOrder)
			{
				// Check to see whether the submission type is one of the corrective varieties.
				// First, get the parent WO Type for this B.O.

				if (wo.WorkOrderType.WcParentId != null)
				{
					MIVATIXDbConnection dbInstance = MIVATIXUtility.SharedDbConnection;
					List<MIVATIXWorkOrderType> woTypeList = dbInstance.QueryForRecords<MIVATIXWorkOrderType>(new Dictionary<string, object> { { "Id", wo.WorkOrderType.WcParentId } });

					if (woTypeList.Count > 0 && woTypeList[0].WcDesignated == 2)
					{
						// Create the new corrective task.

						await this.GenerateCorrectiveWO(failureCode);
					}
				}
				else if (wo.WorkOrderType.WcDesignated == 2)
				{
					// Create the new corrective task.

					await this.GenerateCorrectiveWO(failureCode);
				}
			}
		}

		private async System.Threading.Tasks.Task GenerateCorrectiveWO(MIVATIXFailureCode fc)
		{
			MIVATIXWorkOrderTask task = this.BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder parentWorkOrder = task.CurrentWorkOrder;

			// Create new work order

			MIVATIXWorkOrder newWorkOrder = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrder>();

			// Populate new work order

			parentWorkOrder.CopyBasicDetailsToWorkOrder(newWorkOrder);
			// Marked after the copy, so the device-origin settings are the last ones applied to
			// the new work order.
			newWorkOrder.MarkAsDeviceOriginated();

			// Create new task

			MIVATIXWorkOrderTask newTask = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTask>();

			// Links the new task to the new work order through the Id assigned when the work order
			// was created. Both exist only in memory until the corrective screen saves them.
			newTask.WotaskWoId = newWorkOrder.Id;
			newTask.WoNumber = newWorkOrder.WoNumber;
			newTask.MarkAsDeviceOriginated();

			// The failure code fills both records after the basic links are in place, so it can
			// build on the copied details.
			fc.AutofillCorrectiveWorkOrder(newWorkOrder, newTask);

			// Then, push the corrective task screen

			var detailScreen = new CorrectiveWorkOrderDetailScreen
			{
				BusinessObject = newWorkOrder
			};

			detailScreen.InitializeFromCorrectiveTask(newTask);

			await this.Navigation.PushAsync(detailScreen);
		}

		/// <summary>
		/// Prevents weird race conditions by storing all the necessary data to allow the user to
		/// go back to the tile screen when they hit nonadjusted labor from the price before LPO screen.
		/// </summary>
		/// <param name="tsk">Tsk.</param>
		public void PreSaveBeforeLPO(MIVATIXWorkOrderTask tsk)
		{
			// Call all the relevant save methods

			tsk.CurrentWorkOrder.SaveBusinessObject();
			// The work order is saved before the task, so the task is stored against a work order
			// that already exists.
			tsk.SaveBusinessObject();

			// NOTE: Write the saved off record for the single trade to it's own separate table in the DB

			MIVATIXDbConnection dbInstance = MIVATIXUtility.SharedDbConnection;

			// Only create a trade record when the task has none yet.

			List<MIVATIXWorkOrderTaskTrade> trades = dbInstance.QueryForRecords<MIVATIXWorkOrderTaskTrade>(new Dictionary<string, object>
			{
				{ "WotradeWoTaskId", tsk.Id}
			});
			// The trade record comes from the job library and is written only when the task has
			// none, so a trade the user picked is never replaced here.
			if (trades.Count == 0)
			{
				var wott = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskTrade>();

				wott.WotradeFtrId = tsk.JobLibrary?.FoFtrID;
				wott.WotradeWotaskId = tsk.Id;
				wott.FtrCode = tsk.JobLibrary?.FtrCode;

				wott.SaveBusinessObject();
			}
		}
	}
}
