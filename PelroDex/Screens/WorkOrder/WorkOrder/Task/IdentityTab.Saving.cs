using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvriDor.UI;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;


namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	public partial class IdentityTab : MIVATIXDetailPage
	{

		//Save all data in page to the local Db
		private async System.Threading.Tasks.Task SaveControlsToDb(object o, MIVATIXWorkOrder wo, MIVATIXWorkOrderTask tsk)
		{
			String alert = "";

			//Clicked on CloseDateField
			if (o.Equals(closeDT) || o.Equals(closeChkBox))
			{
				// A completion date earlier than the request date is allowed only if the user
				// confirms; when either date is null, the date is instead processed against the
				// work order.
				if (tsk.WotaskCompletionDate != null && wo.WoRequestDate != null && DateTime.Compare(tsk.WotaskCompletionDate.Value, wo.WoRequestDate.Value) < 0)
				{
					//display an alert allowing them to continue, or cancel to clear the completion date, returns true on cancel
					bool tempBool = await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleConfirm", "Confirm"),
						MIVATIXUtility.Translate("iPadSystemMessages/msgEndBeforeStartDateContinue", "Completion date precedes the Request date. Choose Cancel to clear Completion date or OK to continue."),
						MIVATIXUtility.CANCEL_BUTTON_TITLE, MIVATIXUtility.OK_BUTTON_TITLE);

					// This is true when the Cancel button was pressed, because Cancel is passed as
					// the accept button.
					if (tempBool)
					{
						tsk.WotaskCompletionDate = null;
						await HandleCloseAndFinishAlerts(closeDT, wo, tsk);
					}
				}
				else
					tsk.ProcessCompletionDateWithWorkOrderObject(wo);

				if (tsk.WotaskCompletionDate != null)
				{

					// A running work order timer on this task always blocks completion, before the
					// labor rule is considered.
					if (MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsTimerActiveOnObject(tsk))
					{
						// Only the last alert set is shown, once, after both the close and finish
						// blocks have run.
						alert = MIVATIXUtility.Translate("mGOWorkOrderTask/msgTimerRunningForWO", "Work orders cannot be completed when a timer is running.");
						//alert user and clear completion date
						tsk.WotaskCompletionDate = null;
						wo.WoCompletionDate = null;
						tsk.WotaskCloseTask = false;
						await HandleCloseAndFinishAlerts(closeDT, wo, tsk);
					}
					else if ((MIVATIXTechnicianPref.GetPreferenceById(1434)?.IntValue ?? 0) > 0 && !HasLabor(tsk)//there is no labor attached to this task
					   && tsk.WotaskCompletionDate != null)
					{ //you can save it as uncompleted, but you cannot say complete without labor present.
						alert = MIVATIXUtility.Translate("iPadSystemMessages/msgLaborRequiredToClosedWO", "Work order cannot be closed without labor.");
						//alert user and clear completion date
						tsk.WotaskCompletionDate = null;
						wo.WoCompletionDate = null;
						tsk.WotaskCloseTask = false;
						await HandleCloseAndFinishAlerts(closeDT, wo, tsk);
					}
				}
				else
				{
					// With no completion date, the close flag and the work order completion date
					// are cleared together so they stay consistent.
					tsk.WotaskCloseTask = false;
					wo.WoCompletionDate = null;
				}
			}

			//Clicked on FinishDateField
			if (o.Equals(finishDT) || o.Equals(finishChkBox))
			{
				if (tsk.WotaskFinishDate != null && wo.WoRequestDate != null && DateTime.Compare(tsk.WotaskFinishDate.Value, wo.WoRequestDate.Value) < 0)
				{
					//display an alert allowing them to continue, or cancel to clear the finish date, returns true on cancel
					bool tempBool = await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleConfirm", "Confirm"),
						MIVATIXUtility.Translate("iPadSystemMessages/msgEndBeforeStartDateFinishContinue", "Finish date precedes the Request date. Choose Cancel to clear Completion date or OK to continue."),
						MIVATIXUtility.CANCEL_BUTTON_TITLE, MIVATIXUtility.OK_BUTTON_TITLE);

					if (tempBool)
					{
						tsk.WotaskFinishDate = null;
						await HandleCloseAndFinishAlerts(finishDT, wo, tsk);
					}
				}
				else
					tsk.ProcessCompletionDateWithWorkOrderObject(wo);

				if (tsk.WotaskFinishDate != null)
				{
					if (MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsTimerActiveOnObject(tsk))
					{
						alert = MIVATIXUtility.Translate("mGOWorkOrderTask/msgTimerRunningForWO", "Work orders cannot be finished when a timer is running");
						//alert user and clear finish date
						tsk.WotaskFinishDate = null;
						wo.WoFinishDate = null;
						tsk.WotaskFinishTask = false;
						await HandleCloseAndFinishAlerts(finishDT, wo, tsk);
					}
					else if ((MIVATIXTechnicianPref.GetPreferenceById(1433)?.IntValue ?? 0) > 0 && !HasLabor(tsk)//there is no labor attached to this task
					   && tsk.WotaskFinishDate != null)
					{ //you can save it as unfinished, but you cannot say finished without labor present.
						alert = MIVATIXUtility.Translate("iPadSystemMessages/msgLaborRequiredToFinishWO", "Work order cannot be finished without labor.");
						//alert user and clear finish date
						tsk.WotaskFinishDate = null;
						wo.WoFinishDate = null;
						tsk.WotaskFinishTask = false;
						await HandleCloseAndFinishAlerts(finishDT, wo, tsk);
					}
				}
				else
				{
					// With no finish date, the finish flag and the work order finish date are
					// cleared together.
					tsk.WotaskFinishTask = false;
					wo.WoFinishDate = null;
				}
			}

			// This alert appears only after the close and finish handling, so the user sees it
			// once the values are already cleared.
			if (!string.IsNullOrWhiteSpace(alert))
			{
				//display critical alert
				await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleErrorSaving", "Error Saving Task"),
					alert,
					MIVATIXUtility.OK_BUTTON_TITLE);
			}

			//check for autofill generic inspections
			await HandleGenInspectionChecks(wo, tsk);

			//Reset reloaded High-Priority control flags
			closeReloaded = true;
			// Both flags stay true only while the two ReloadControl calls run, then are reset, so
			// the reload sees them set.
			finishReloaded = true;


			// The controls reload after every check above, so whatever a check cleared is what
			// ends up on screen.
			closeDT.ReloadControl();
			finishDT.ReloadControl();

			//Reset reloaded High-Priority control flags
			closeReloaded = false;
			finishReloaded = false;


			//Synchronize controls with saved values, avoid abnormal display conditions on tablet leaving values on screen
			SynchronizeCheckboxesWithValues(o, tsk);

			UpdateSyncStatus();
		}

		//Utility method to do autofill checks for Generic Inspections connected with WOT
		private async System.Threading.Tasks.Task HandleGenInspectionChecks(MIVATIXWorkOrder wo, MIVATIXWorkOrderTask tsk)
		{
			// Tasks with no linked inspection skip every inspection check.
			if (tsk.GinId != null)
			{

				// The lookup is by Id, so at most the first match is used.
				List<MIVATIXGenInspectionResult> foundList = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXGenInspectionResult>(
					new Dictionary<string, object> { { "Id", tsk.GinId } });

				if (foundList.Count > 0)
				{
					MIVATIXGenInspectionResult gir = foundList[0];

					// A checked-out inspection only produces an alert here; it does not by itself
					// clear any dates.
					if (gir.GinCheckedOut)
					{
						await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleCannotCloseFinishWOUntilCheckin", "Cannot Close/Finish"),
							MIVATIXUtility.Translate("iPadSystemMessages/msgCannotCloseFinishWOUntilChecking", "The work order task cannot be closed/finished until the inspection has been checked in."),
							MIVATIXUtility.OK_BUTTON_TITLE);
					}

					//evaluation time
					//flag set when an inspection check is incomplete
					bool evalFailed = false;
					// When this preference is zero no inspection checks are evaluated and the
					// completion date is recomputed from the work order; any other value requires
					// every check result below to be complete.
					if ((MIVATIXTechnicianPref.GetPreferenceById(1417)?.IntValue ?? 0) == 0)
					{
						tsk.ProcessCompletionDateWithWorkOrderObject(wo);
					}
					else//otherwise every inspection check result must be complete
					{
						// The evalFailed flag stops all three loops at the first incomplete check,
						// so one failing check is enough to clear both close and finish.
						foreach (MIVATIXGenInspectionSectionResult gisr in gir.SectionResults)
						{
							//break on flag
							if (evalFailed) break;

							foreach (MIVATIXGenInspectionItemResult giir in gisr.ItemResults)
							{
								//break on flag
								if (evalFailed) break;

								//eval item results check results
								foreach (MIVATIXGenInspectionCheckResult gicr in giir.CheckResults)
								{
									// A pass/fail check counts as incomplete when it is not marked
									// not-applicable and its result is null or 2.
									if (gicr.GcrHasPassFail &&
										(gicr.GcrNotApplicable == null || (bool)gicr.GcrNotApplicable == false) &&
										(gicr.GcrPassed == null || gicr.GcrPassed == 2))
									{
										evalFailed = true;
										break;
									}

									if (gicr.GcrHasValue && (String.IsNullOrWhiteSpace(gicr.GcrValue)) && gicr.GcrNotApplicable != true)
									{
										evalFailed = true;
										break;
									}

									if (gicr.GcrHasComment && (String.IsNullOrWhiteSpace(gicr.GcrComments)) && gicr.GcrNotApplicable != true)
									{
										evalFailed = true;
										break;
									}
								}
							}
						}
					}

					//test evalFailed, and take your actions
					if (evalFailed)
					{
						//clear completion member of WOT and WO
						tsk.WotaskCompletionDate = null;
						wo.WoCompletionDate = null;
						tsk.WotaskCloseTask = false;
						//clear finish member of WOT and WO
						tsk.WotaskFinishDate = null;
						wo.WoFinishDate = null;
						tsk.WotaskFinishTask = false;

						//display alert
						await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleCannotCloseWO", "Cannot Close/Finish"),
						MIVATIXUtility.Translate("iPadSystemMessages/msgCannotCloseWO", "The work order task cannot be closed/finished until all inspection points have been completed."),
						MIVATIXUtility.OK_BUTTON_TITLE);
					}

					gir = null;
				}
			}

		}

		//Generate a corrective task when the selected failure code allows it and the work order type (or its parent type) is designated for it
		private async void HandleFailureCodeSelection(object sender, EventArgs e)
		{

			// The page's business object is expected to be a work order task; the failure code is
			// read from the lookup's current selection.
			MIVATIXWorkOrder parentWO = (BusinessObject as MIVATIXWorkOrderTask).CurrentWorkOrder;

			MIVATIXFailureCode failCode = failureLookup.SelectedObject as MIVATIXFailureCode;

			if (failCode != null && failCode.CanGenerateCorrectiveWorkOrder)
			{
				// When the work order type has a parent, the parent type's designation decides and
				// the type's own designation is ignored.
				if (parentWO.WorkOrderType.WcParentId != null)
				{
					List<MIVATIXWorkOrderType> parentTypes = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderType>(
						new Dictionary<string, object> { { "Id", parentWO.WorkOrderType.WcParentId } });

					// A parent type id with no matching record generates nothing.
					if (parentTypes.Count > 0 && parentTypes[0].WcDesignated == 2)
					{
						await GenerateCorrectiveWO(failCode);
					}
				}
				else if (parentWO.WorkOrderType.WcDesignated == 2)
				{
					await GenerateCorrectiveWO(failCode);
				}
			}
		}

	}
}
